using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace KNmDisprBD.Tests
{
    /// <summary>
    /// Runs the stand-in application server with mono on a free localhost port, and keeps the
    /// lines that it prints since it was last started.
    /// </summary>
    public sealed class AppServerProcess : IDisposable
    {
        public const string User = "admin";
        public const string Password = "secret";
        public readonly string Port = FreePort();
        private readonly List<string> lines = new List<string>();
        private Process process;

        public AppServerProcess()
        {
            Start();
        }

        public static string FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port.ToString();
        }

        public void Start()
        {
            lock (lines)
                lines.Clear();
            string exe = Path.Combine(AppContext.BaseDirectory, "AppServer", "AppServer.exe");
            process = new Process { StartInfo = new ProcessStartInfo("mono", $"{exe} {Port} {User} {Password}") { RedirectStandardOutput = true } };
            process.OutputDataReceived += (sender, e) => { lock (lines) { if (e.Data != null) lines.Add(e.Data); } };
            process.Start();
            process.BeginOutputReadLine();
            Assert.True(Printed("AppServer listening on net.tcp://localhost:" + Port + "/"));
        }

        public void Kill()
        {
            process.Kill();
            process.WaitForExit();
        }

        /// <summary>
        /// Sends the server a signal, such as STOP, which pauses it.
        /// </summary>
        public void Signal(string signal)
        {
            Process.Start("kill", $"-{signal} {process.Id}").WaitForExit();
        }

        public void Dispose()
        {
            Kill();
        }

        /// <summary>
        /// Waits up to 20 seconds for the server to print the line.
        /// </summary>
        public bool Printed(string line)
        {
            for (int i = 0; i < 200; i++)
            {
                lock (lines)
                {
                    if (lines.Contains(line))
                        return true;
                }
                Thread.Sleep(100);
            }
            return false;
        }

        public string[] Lines
        {
            get
            {
                lock (lines)
                    return lines.ToArray();
            }
        }

        /// <summary>
        /// A KNmDispr connected to this server and logged in, as a COM caller sets it up.
        /// </summary>
        public KNmDispr Connect()
        {
            var dispatcher = new KNmDispr();
            dispatcher.Set_Appserver("localhost", Port);
            Assert.Equal(0, dispatcher.ProgramLogin(new object[] { User, Password }, out _, out _));
            return dispatcher;
        }
    }
}
