/*
 * Carries the text of an error raised while reading the port list.
 */
using System;


namespace Lib.Quadatec.Desktop.FindMyPort
{
    public class PortReportingErrorEventArgs : EventArgs
    {
        public string Error { get; set; }
    }
}
