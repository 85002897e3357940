using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Quadatec.Desktop.FindMyPorts.Tests
{
    /// <summary>The main window as Program runs it, under the display that the test command gives.</summary>
    public class MainSceneTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port, which is read back below.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly MainScene scene;
        private readonly DataGridView grid;
        private readonly string port;

        public MainSceneTests()
        {
            // The silent check at start finds no server, so no question stops the window.
            Stubs.Proxy(false);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            scene = new MainScene();
            grid = (DataGridView)scene.Controls["grdPorts"];
            scene.Show();
            // Each test starts only after the first refresh has filled the grid, up to 20 seconds.
            Assert.True(Until(() => grid.Rows.Count > 0));
        }

        public void Dispose()
        {
            scene.Dispose();
            listener.Stop();
        }

        [Fact]
        public void AfterLoadTheGridListsThisMachinesPorts()
        {
            // The test's own listener must appear with its port and the LISTENING state.
            Assert.Contains(Rows(), r => Equals(r.Cells["Port Num"].Value, port) && Equals(r.Cells["State"].Value, "LISTENING"));
        }

        [Fact]
        public void TypingInTheFilterNarrowsTheGridToMatchingRows()
        {
            var all = grid.Rows.Count;

            // The filter works on the loaded table, without a new refresh.
            scene.Controls["txtFilter"].Text = port;

            Assert.True(Until(() => grid.Rows.Count < all));
            // A row stays if the text is in any of these four columns.
            Assert.All(Rows(), r => Assert.Contains(port, string.Concat(r.Cells["Port Num"].Value, r.Cells["Address (Local)"].Value,
                r.Cells["Address (Foreign)"].Value, r.Cells["App/Service"].Value)));
            Assert.NotEmpty(Rows());
        }

        private DataGridViewRow[] Rows()
        {
            return grid.Rows.Cast<DataGridViewRow>().ToArray();
        }

        /// <summary>
        /// Pumps messages while waiting, so Invoke calls from worker threads can finish. Sleeping
        /// alone would block them. It gives up after 20 seconds and returns the last check.
        /// </summary>
        private static bool Until(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.Elapsed < TimeSpan.FromSeconds(20))
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return done();
        }
    }
}
