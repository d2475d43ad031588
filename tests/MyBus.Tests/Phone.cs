using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace MyBus.Tests
{
    /// <summary>
    /// Runs the built phone (stubs/Phone) as its own process with MyBus, against one bus server
    /// stand-in (stubs/BusServer) started for the whole test run on a free port.
    /// </summary>
    public static class Phone
    {
        private static readonly Lazy<int> ServerPort = new Lazy<int>(StartServer);

        // Beside the tests when built with --artifacts-path, else in the project's own bin folder.
        private static string Built(string project)
        {
            DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
            string beside = Path.Combine(dir.Parent.Parent.FullName, project, dir.Name, project + ".dll");
            if (File.Exists(beside))
                return beside;
            DirectoryInfo root = dir;
            while (!File.Exists(Path.Combine(root.FullName, "MyBus.sln")))
                root = root.Parent;
            return Path.Combine(root.FullName, "stubs", project, "bin", dir.Parent.Name, dir.Name, project + ".dll");
        }

        private static int StartServer()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            info.ArgumentList.Add(Built("BusServer"));
            info.ArgumentList.Add("--port");
            info.ArgumentList.Add(port.ToString());
            Process server = Process.Start(info);
            server.OutputDataReceived += delegate { };
            server.BeginOutputReadLine();
            AppDomain.CurrentDomain.ProcessExit += delegate { server.Kill(); };
            for (int i = 0; i < 200; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Close();
                    return port;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException("the bus server did not start");
        }

        public static string NewStore()
        {
            string store = Path.Combine(Path.GetTempPath(), "mybus-store-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(store);
            return store;
        }

        /// <summary>
        /// Starts the phone on the store, types the lines one by one, and returns all it printed.
        /// </summary>
        public static string Run(string store, params string[] lines)
        {
            ProcessStartInfo info = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            info.ArgumentList.Add(Built("Phone"));
            info.Environment["PHONE_STORE"] = store;
            info.Environment["http_proxy"] = "http://127.0.0.1:" + ServerPort.Value;
            using (Process phone = Process.Start(info))
            {
                var output = phone.StandardOutput.ReadToEndAsync();
                var errors = phone.StandardError.ReadToEndAsync();
                foreach (string line in lines)
                    phone.StandardInput.WriteLine(line);
                phone.StandardInput.Close();
                if (!phone.WaitForExit(120000))
                    phone.Kill();
                return output.Result + errors.Result;
            }
        }

        /// <summary>
        /// The screen printed after the n-th time the action was typed.
        /// </summary>
        public static string After(string output, string action, int n = 0)
        {
            int at = -1;
            for (int i = 0; i <= n; i++)
                at = output.IndexOf("> " + action + "\n", at + 1, StringComparison.Ordinal);
            Assert.True(at >= 0, "no action " + action);
            return output.Substring(at, output.IndexOf("[Screen end]", at, StringComparison.Ordinal) - at);
        }

        /// <summary>
        /// A store where 厦门市 has been chosen and its stations synced.
        /// </summary>
        public static string XiamenStore()
        {
            string store = NewStore();
            Run(store, "pick lbCityList 厦门市");
            return store;
        }
    }
}
