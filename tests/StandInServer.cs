using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace KFdPrivonixBD.Tests
{
    /// <summary>
    /// Runs the stand-in application server (mono AppServer.exe PORT) on a free loopback port.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        private Process process;

        public string Port { get; private set; }

        public StandInServer()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            Start();
        }

        private void Start()
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "AppServer.exe " + Port)
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            process = Process.Start(start);
            string line = process.StandardOutput.ReadLine();
            if (line == null || !line.Contains("listening"))
            {
                throw new InvalidOperationException("AppServer did not start: " + line);
            }
            // Drains the line that the stand-in prints for each call, so its output pipe never fills.
            process.StandardOutput.BaseStream.CopyToAsync(Stream.Null);
        }

        public void Restart()
        {
            Dispose();
            Start();
        }

        public void Dispose()
        {
            Process.GetProcessById(process.Id).Kill();
            process.WaitForExit();
        }
    }
}
