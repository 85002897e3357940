/*
 * Runs the tasklist command with CSV output on a thread-pool thread and builds a map from each
 * process ID to its image name, the form PortsReporter.TasksPIDMap looks up by netstat's last
 * column. A repeated PID makes Add throw, which stops parsing and keeps the entries read so far.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lib.Quadatec.Desktop.FindMyPort
{
    public class TaskListExtractor
    {
        public async Task<Dictionary<string, string>> GetCurrentTasksAsync()
        {
            return await Task.Run(() =>
            {
                var tasks = new Dictionary<string, string>();

                try
                {
                    var p = new Process
                    {
                        StartInfo = new ProcessStartInfo
                        {
                            FileName = "tasklist",
                            Arguments = "/fo csv",
                            CreateNoWindow = true,
                            UseShellExecute = false,
                            RedirectStandardOutput = true
                        }
                    };

                    p.Start();

                    // Removing every double quote turns each CSV row into plain comma-separated
                    // fields, with field 0 the image name and field 1 the PID.
                    var output = p.StandardOutput.ReadToEnd().Replace("\"", "").Trim();
                    p.Dispose();

                    var lines = output.Split('\n');

                    // Starts at 1 to skip the CSV header row.
                    for (var i = 1; i < lines.Length; i++)
                        tasks.Add(lines[i].Split(',')[1], lines[i].Split(',')[0]);
                }
                catch (Exception ex)
                {
                    // Errors are reported through the event, not thrown; the caller still gets a
                    // possibly empty or partial map.
                    OnTaskListExtractorError(ex.Message);
                }

                return tasks;
            });
        }
        #region Events

        /// <summary>
        /// Raised on the worker thread with only the exception message, so handlers that touch UI
        /// must marshal back themselves.
        /// </summary>
        public event TaskListExtractorErrorEventHandler TaskListExtractorErrorOccurred;

        private void OnTaskListExtractorError(string error)
        {
            TaskListExtractorErrorOccurred?.Invoke(this, new TaskListExtractorEventArgs
            {
                Error = error
            });
        }

        public delegate void TaskListExtractorErrorEventHandler(object sender, TaskListExtractorEventArgs e);

        #endregion
    }
}
