/*
 * Carries an error message as event data.
 */
using System;

namespace Lib.Quadatec.Desktop.FindMyPort
{
    public class TaskListExtractorEventArgs : EventArgs
    {
        public string Error { get; set; }
    }
}
