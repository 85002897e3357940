using System;

namespace Lib.Quadatec.Desktop.FindMyPort.Updater
{
    public class UpdateCheckedEventArgs : EventArgs
    {
        public bool NewRelease { get; set; }

        public bool StartUpdatePermisiion { get; set; }

        public string Error { get; set; }
    }
}
