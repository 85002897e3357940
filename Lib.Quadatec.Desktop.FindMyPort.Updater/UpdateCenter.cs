/*
 * Fetches a remote JSON version list, reads the version and download link stored under the
 * application's key, and raises a success or failure event. Set CurrentVersion before calling
 * CheckUpdate, because the new-release flag is a plain string inequality. Failures are reported
 * only for manual checks.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;

namespace Lib.Quadatec.Desktop.FindMyPort.Updater
{
    public class UpdateCenter
    {
        public event UpdateCheckEventHandler UpdateCheckedSuccessful; //When The Check Finished Without Problem

        public event UpdateCheckEventHandler UpdateCheckedFailed; //When The Check Fails Unintentionally

        public string CurrentVersion { get; set; }

        public string NewRelease { get; private set; }

        public string JsonApplicationName { get; }

        public delegate void UpdateCheckEventHandler(UpdateCenter sender, UpdateCheckedEventArgs args);

        public string AppLink { get; private set; }

        public UpdateCenter(string jsonApplicationName)
        {
            JsonApplicationName = jsonApplicationName;
        }

        /// <summary>
        /// Because this method is async void, callers cannot await it, and results arrive only
        /// through the events or customFinishAction.
        /// </summary>
        public async void CheckUpdate(bool auto, Action customFinishAction = null)
        {
            using (HttpClient client = new HttpClient())
            {
                try
                {
                    var response = await client.GetAsync("https://repository.example/versions.json");

                    var itemContent = await response.Content.ReadAsStringAsync();

                    JObject versions = JObject.Parse(itemContent);

                    // For the key "App", the path read is "App.version". If the key is missing,
                    // this yields null, and the ToString call throws into the catch.
                    NewRelease = versions.SelectToken(JsonApplicationName + ".version").ToString();

                    AppLink = versions.SelectToken(JsonApplicationName + ".link").ToString();

                    // Any difference counts as a new release, so a current "1.1" against a listed
                    // "1.0" still yields true.
                    OnUpdateCheckedSuccessful(CurrentVersion != NewRelease, customFinishAction);
                }
                catch (Exception ex)
                {
                    if (!auto) OnUpdateCheckFailed(ex.Message);
                }
            }
        }

        private void OnUpdateCheckFailed(string error)
        {
            UpdateCheckedFailed?.Invoke(this, new UpdateCheckedEventArgs() { Error = error, NewRelease = false });
        }

        private void OnUpdateCheckedSuccessful(bool newRelease, Action customAction = null)
        {
            // Update permission is granted only when no custom action is given, and the action
            // runs after the handlers.
            UpdateCheckedSuccessful?.Invoke(this, new UpdateCheckedEventArgs() { NewRelease = newRelease, StartUpdatePermission = customAction == null });

            if (customAction != null) customAction();
        }
    }
}
