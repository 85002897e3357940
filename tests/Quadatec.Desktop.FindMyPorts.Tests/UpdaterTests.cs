using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using Lib.Quadatec.Desktop.FindMyPort.Updater;
using Xunit;

namespace Quadatec.Desktop.FindMyPorts.Tests
{
    public class UpdaterTests
    {
        [Fact]
        public void CheckReportsTheServersNewReleaseAndLinkOverHttps()
        {
            Stubs.Proxy(true);
            var updater = new UpdateCenter("FindMyPorts") { CurrentVersion = "1.0" };
            UpdateCheckedEventArgs checkedArgs = null;
            var done = new ManualResetEventSlim();
            updater.UpdateCheckedSuccessful += (s, a) => { checkedArgs = a; done.Set(); };

            updater.CheckUpdate(false);

            // A hung check fails here after 20 seconds instead of blocking the run.
            Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
            Assert.True(checkedArgs.NewRelease);
            Assert.Equal("1.1", updater.NewRelease);
            Assert.Equal("https://repository.example/FindMyPorts.msi", updater.AppLink);
        }

        [Fact]
        public void FailureIsRaisedWhenAskedAndSilentWhenAuto()
        {
            // With Proxy(false) the checks are expected to fail.
            Stubs.Proxy(false);
            var failed = new List<string>();
            var done = new ManualResetEventSlim();
            var asked = new UpdateCenter("FindMyPorts") { CurrentVersion = "1.0" };
            var auto = new UpdateCenter("FindMyPorts") { CurrentVersion = "1.0" };
            asked.UpdateCheckedFailed += (s, a) => { failed.Add("asked: " + a.Error); done.Set(); };
            auto.UpdateCheckedFailed += (s, a) => failed.Add("auto");
            auto.UpdateCheckedSuccessful += (s, a) => failed.Add("auto succeeded");

            auto.CheckUpdate(true);
            asked.CheckUpdate(false);

            Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
            // The pause gives the automatic check time to raise an event. Without it, a late
            // "auto" entry would land after the assertion and go unnoticed.
            Thread.Sleep(1000);
            // Exactly one entry means the automatic check raised neither a failure nor a success
            // event.
            Assert.StartsWith("asked: ", Assert.Single(failed));
        }

        [Fact]
        public void DownloadSavesTheLinkedFileAndReportsProgress()
        {
            // Start returns the stub root; the downloaded file must match its
            // repository/FindMyPorts.msi byte for byte.
            var stubs = Stubs.Start();
            Stubs.Proxy(true);
            // A fresh Guid name keeps parallel or repeated runs from sharing one file.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".msi");
            var progressed = false;
            AsyncCompletedEventArgs completed = null;
            var done = new ManualResetEventSlim();
            var downloader = new DownloadCenter
            {
                FileDownloadProgressChanged = (s, e) => progressed = true,
                FileDownloadCompleted = (s, e) => { completed = e; done.Set(); }
            };

            downloader.DownloadTheApp("https://repository.example/FindMyPorts.msi", path);

            Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
            Assert.Null(completed.Error);
            Assert.True(progressed);
            Assert.Equal(File.ReadAllBytes(Path.Combine(stubs, "repository", "FindMyPorts.msi")), File.ReadAllBytes(path));
            File.Delete(path);
        }
    }
}
