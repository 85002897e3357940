/*
 * Carries an update check's result: the new-release flag, the start permission, or the error text.
 */
using System;

namespace Lib.Quadatec.Desktop.FindMyPort.Updater
{
    public class UpdateCheckedEventArgs : EventArgs
    {
        public bool NewRelease { get; set; }

        public bool StartUpdatePermission { get; set; }

        public string Error { get; set; }
    }
}
