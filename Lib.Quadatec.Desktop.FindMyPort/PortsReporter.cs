/*
 * Fills a six-column string table from the output of `netstat /aon`, run on a worker thread, and
 * lets callers narrow its default view with a substring filter. RefreshPorts clears and refills
 * the rows. It then raises PortsDataRefreshed, whether or not it succeeded; a failure first raises
 * PortReportingErrorOccurred with the exception message. Both events fire on the worker thread.
 * TasksPIDMap, if set before a refresh, turns each line's process id into the App/Service text.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;


namespace Lib.Quadatec.Desktop.FindMyPort
{
    public class PortsReporter
    {
        /// <summary>
        /// Columns are added without a type, so they hold strings, in the same order RefreshPorts
        /// passes values to Rows.Add.
        /// </summary>
        public PortsReporter()
        {
            Data = new DataTable();
            Data.Columns.AddRange(new[]
            {
                new DataColumn("Port Num"), new DataColumn("Porto"), new DataColumn("Address (Local)"),
                new DataColumn("Address (Foreign)"), new DataColumn("State"), new DataColumn("App/Service")
            });
        }

        #region Properties
        public DataTable Data { get; private set; }
        /// <summary>
        /// Keyed by process id as text; when it is null or has no entry, App/Service is left empty.
        /// </summary>
        public Dictionary<string, string> TasksPIDMap { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Returns before the work ends, so callers learn of completion only through
        /// PortsDataRefreshed.
        /// </summary>
        public async void RefreshPorts()
        {
            await Task.Run(() =>
            {
                try
                {
                    var p = new Process
                    {
                        StartInfo = new ProcessStartInfo
                        {
                            FileName = "netstat",
                            Arguments = "/aon",
                            CreateNoWindow = true,
                            UseShellExecute = false,
                            RedirectStandardOutput = true
                        }
                    };

                    p.Start();

                    var output = p.StandardOutput.ReadToEnd().Replace("  ", ";").Trim();
                    p.Dispose();

                    while (output.Contains(";;")) output = output.Replace(";;", ";");

                    var lines = output.Split('\n');

                    // Rows are cleared and refilled from a worker thread, under a lock on Data that
                    // FilterData takes too, so one refresh or filter at a time touches the table. A
                    // view bound to a control sees the rows change off the UI thread, so its owner
                    // unbinds it until PortsDataRefreshed.
                    lock (Data)
                    {
                        Data.Rows.Clear();

                        // Starts at index 3, skipping the first three lines, which are not
                        // connection rows.
                        for (var i = 3; i < lines.Length; i++)
                        {
                            // A leading ';' yields an empty entry that is dropped, so parts[0] is
                            // the protocol; a line with too few fields throws and ends the refresh
                            // through the catch.
                            var parts = lines[i].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                            // The port is taken after the last ':', so "[::]:135" gives "135".
                            var port = parts[1].Split(':');
                            // Five fields mean a State column is present; four-field lines get an
                            // empty State. The last field is trimmed to shed the '\r' left by
                            // splitting on '\n'.
                            Data.Rows.Add(
                                port[port.Length - 1],
                                parts[0],
                                parts[1],
                                parts[2],
                                parts.Length == 5 ? parts[3] : "",
                                TasksPIDMap != null && TasksPIDMap.TryGetValue(parts[parts.Length - 1].Trim(), out var task) ? task : "");
                        }
                    }
                }
                catch (Exception ex)
                {
                    OnPortReportingError(ex.Message);
                }

                OnPortsDataRefreshed();
            });
        }

        public void FilterData(string filter)
        {
            // The four columns are joined and matched as a substring; a null or empty filter gives
            // '%%', which shows every row.
            lock (Data) Data.DefaultView.RowFilter =
            "[Port Num] + [Address (Local)] + [Address (Foreign)] + [App/Service] LIKE '%" + EscapeLikeValue(filter) + "%'";
        }

        /// <summary>
        /// Makes the text literal inside a DataView LIKE pattern: "a%b" becomes "a[%]b", and a
        /// quote is doubled so it cannot end the string literal.
        /// </summary>
        private static string EscapeLikeValue(string value)
        {
            if (string.IsNullOrEmpty(value)) return value;

            var sb = new StringBuilder(value.Length);
            foreach (var c in value)
            {
                switch (c)
                {
                    case '[':
                    case ']':
                    case '*':
                    case '%':
                        sb.Append('[').Append(c).Append(']');
                        break;
                    case '\'':
                        sb.Append("''");
                        break;
                    default:
                        sb.Append(c);
                        break;
                }
            }

            return sb.ToString();
        }


        #endregion

        #region Events

        public event PortReportingErrorEventHandler PortReportingErrorOccurred;
        public event PortsDataRefreshEventHandler PortsDataRefreshed;

        private void OnPortReportingError(string error)
        {
            PortReportingErrorOccurred?.Invoke(this, new PortReportingErrorEventArgs
            {
                Error = error
            });
        }

        private void OnPortsDataRefreshed()
        {
            PortsDataRefreshed?.Invoke(this, EventArgs.Empty);
        }

        public delegate void PortReportingErrorEventHandler(object sender, PortReportingErrorEventArgs e);

        public delegate void PortsDataRefreshEventHandler(object sender, EventArgs e);

        #endregion
    }
}
