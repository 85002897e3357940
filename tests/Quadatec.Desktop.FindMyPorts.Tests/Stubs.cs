using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// The tests share PATH, the web proxy and the display: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Quadatec.Desktop.FindMyPorts.Tests
{
    /// <summary>
    /// The stand-ins of stubs/ first on PATH, as the start command puts them, and its update server
    /// on a free port of 127.0.0.1 for the whole run.
    /// </summary>
    public static class Stubs
    {
        private static string folder;
        private static int serverPort;
        private static Process server;

        /// <summary>Puts stubs/ on PATH and starts the update server, once; returns the folder.</summary>
        public static string Start()
        {
            if (folder != null) return folder;
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs"))) dir = Path.GetDirectoryName(dir);
            folder = Path.Combine(dir, "stubs");
            Environment.SetEnvironmentVariable("PATH", folder + ":" + Environment.GetEnvironmentVariable("PATH"));
            serverPort = FreePort();
            // This process trusts the server's certificate, made in a folder of its own, as the start command does.
            var trust = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", trust);
            // The server stops when this process goes, however it ends: its input pipe closes then.
            // The field holds the pipe open until that time.
            server = Process.Start(new ProcessStartInfo("sh", "-c \"python3 \\\"$0\\\" $1 $2 & read x; kill $!\" \"" + Path.Combine(folder, "update-server") + "\" " + serverPort + " " + trust)
            {
                UseShellExecute = false,
                RedirectStandardInput = true
            });
            for (var i = 0; i < 100 && !Answers(serverPort); i++) Thread.Sleep(100);
            return folder;
        }

        /// <summary>Points web requests at the update server, or at a port where nothing answers.</summary>
        public static void Proxy(bool answering)
        {
            Start();
            // Mono's HttpClient reads https_proxy for each new client; WebClient keeps the default proxy it read once.
            var proxy = "http://127.0.0.1:" + (answering ? serverPort : FreePort());
            Environment.SetEnvironmentVariable("https_proxy", proxy);
            WebRequest.DefaultWebProxy = new WebProxy(proxy);
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static bool Answers(int port)
        {
            try
            {
                using (new TcpClient("127.0.0.1", port)) return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }
}
