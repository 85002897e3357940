/*
 * Starts an asynchronous file download from a link to a local path and forwards completion and
 * progress to the handlers the caller assigned to the two properties.
 */
using System;
using System.ComponentModel;
using System.Net;

namespace Lib.Quadatec.Desktop.FindMyPort.Updater
{
    public class DownloadCenter
    {
        public AsyncCompletedEventHandler FileDownloadCompleted { set; get; }
        public DownloadProgressChangedEventHandler FileDownloadProgressChanged { set; get; }
        
        /// <summary>
        /// Both handler properties are read and attached on each call, so set them before calling.
        /// </summary>
        public void DownloadTheApp(string link,string path)
        {
            using (WebClient client = new WebClient())
            {
                client.DownloadFileCompleted += FileDownloadCompleted; //Download finished
                client.DownloadProgressChanged += FileDownloadProgressChanged; //Showing progress
                client.DownloadFileAsync(new Uri(link), path); //Start download...
            }
        }
    }
}
