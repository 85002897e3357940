using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Lib.Quadatec.Desktop.FindMyPort;
using Xunit;

namespace Quadatec.Desktop.FindMyPorts.Tests
{
    public class PortsTests
    {
        [Fact]
        public void FilterMatchesBracketsWildcardsAndQuotesLiterally()
        {
            var reporter = new PortsReporter();
            // Values go in column order, with App/Service last.
            reporter.Data.Rows.Add("80", "TCP", "0.0.0.0:80", "0.0.0.0:0", "LISTENING", "a[b]*%'c");
            reporter.Data.Rows.Add("81", "TCP", "0.0.0.0:81", "0.0.0.0:0", "LISTENING", "ab");

            reporter.FilterData("[b]*%'");

            Assert.Equal("a[b]*%'c", Assert.Single(reporter.Data.DefaultView.Cast<System.Data.DataRowView>())["App/Service"]);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)] // its process is not in the map, as one started after the task list was taken
        public async Task RefreshListsAnOpenListenerWithItsPortAndProcessName(bool mapped)
        {
            Stubs.Start();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            var reporter = new PortsReporter { TasksPIDMap = mapped ? await new TaskListExtractor().GetCurrentTasksAsync() : new Dictionary<string, string>() };
            var errors = new List<string>();
            var refreshed = new ManualResetEventSlim();
            reporter.PortReportingErrorOccurred += (s, e) => errors.Add(e.Error);
            reporter.PortsDataRefreshed += (s, e) => refreshed.Set();

            reporter.RefreshPorts();

            Assert.True(refreshed.Wait(TimeSpan.FromSeconds(20)));
            // The listener stays open until the refresh is done, so that it is listed.
            listener.Stop();
            Assert.Empty(errors);
            var row = Assert.Single(reporter.Data.Select("[Port Num] = '" + port + "' AND State = 'LISTENING'"));
            Assert.Equal("TCP", row["Porto"]);
            Assert.Equal("127.0.0.1:" + port, row["Address (Local)"]);
            // /proc/self/comm holds this process's name, which the map gives for the listener's
            // PID.
            Assert.Equal(mapped ? File.ReadAllText("/proc/self/comm").Trim() : "", row["App/Service"]);
        }

        [Fact]
        public async Task ARefreshThatOverlapsAnotherLeavesEachRowOnce()
        {
            Stubs.Start();
            var reporter = new PortsReporter { TasksPIDMap = await new TaskListExtractor().GetCurrentTasksAsync() };
            var errors = new List<string>();
            // Both refreshes must signal, the inner one and the outer one.
            var refreshed = new CountdownEvent(2);
            reporter.PortReportingErrorOccurred += (s, e) => errors.Add(e.Error);
            reporter.PortsDataRefreshed += (s, e) => refreshed.Signal();
            // At the first row of the first refresh a second one starts, and is given time to fill the table.
            DataRowChangeEventHandler overlap = null;
            overlap = (s, e) =>
            {
                // The handler removes itself first, so the second refresh's rows do not start a
                // third.
                reporter.Data.RowChanged -= overlap;
                reporter.RefreshPorts();
                // This waits up to 2 seconds for the second refresh to finish while the first is
                // still filling the table.
                SpinWait.SpinUntil(() => refreshed.CurrentCount < 2, TimeSpan.FromSeconds(2));
            };
            reporter.Data.RowChanged += overlap;

            reporter.RefreshPorts();

            Assert.True(refreshed.Wait(TimeSpan.FromSeconds(20)));
            Assert.Empty(errors);
            var rows = reporter.Data.Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray)).ToList();
            // No row may appear twice after the overlap.
            Assert.Equal(rows.Distinct(), rows);
        }

        [Fact]
        public async Task ErrorsAreRaisedAndTheRefreshStillFollowsWhenTasklistAndNetstatCannotRun()
        {
            var path = Environment.GetEnvironmentVariable("PATH");
            var extractor = new TaskListExtractor();
            var events = new List<string>();
            var refreshed = new ManualResetEventSlim();
            extractor.TaskListExtractorErrorOccurred += (s, e) => events.Add("tasklist: " + e.Error);
            // An empty new folder as PATH means neither tasklist nor netstat can be found.
            Environment.SetEnvironmentVariable("PATH", Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName);
            try
            {
                var reporter = new PortsReporter { TasksPIDMap = await extractor.GetCurrentTasksAsync() };
                reporter.PortReportingErrorOccurred += (s, e) => events.Add("netstat: " + e.Error);
                reporter.PortsDataRefreshed += (s, e) => { events.Add("refreshed"); refreshed.Set(); };

                reporter.RefreshPorts();

                Assert.True(refreshed.Wait(TimeSpan.FromSeconds(20)));
                // A failed extraction gives an empty map, not null.
                Assert.Empty(reporter.TasksPIDMap);
                // Each error is raised once and in this order, and PortsDataRefreshed still
                // follows the netstat failure.
                Assert.Collection(events,
                    e => Assert.StartsWith("tasklist: ", e),
                    e => Assert.StartsWith("netstat: ", e),
                    e => Assert.Equal("refreshed", e));
            }
            finally
            {
                // PATH belongs to the whole process, so it is restored even when an assertion
                // fails.
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }
    }
}
