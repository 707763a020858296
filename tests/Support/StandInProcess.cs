using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// The tests share one configuration, one database and fixed loopback addresses: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>A stand-in program (stubs/) started on a loopback address; its console output is kept.</summary>
    public sealed class StandInProcess : IDisposable
    {
        readonly Process _process;
        public readonly ConcurrentQueue<string> Output = new ConcurrentQueue<string>();

        public StandInProcess(string exe, params string[] args)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException(exe + " is not built", path);
            }
            _process = new Process { StartInfo = new ProcessStartInfo("mono", "\"" + path + "\" " + string.Join(" ", args)) { UseShellExecute = false, RedirectStandardOutput = true } };
            _process.OutputDataReceived += (s, e) => { if (e.Data != null) Output.Enqueue(e.Data); };
            _process.Start();
            _process.BeginOutputReadLine();
        }

        /// <summary>Waits until the program listens on addr:port.</summary>
        public static void WaitForPort(string addr, int port)
        {
            for (int i = 0; ; i++)
            {
                try { using (new TcpClient(addr, port)) return; }
                catch (SocketException) when (i < 100) { Thread.Sleep(100); }
            }
        }

        /// <summary>Waits for an output line that matches and returns it (empty when none came).</summary>
        public string WaitFor(Func<string, bool> match)
        {
            string line = null;
            for (int i = 0; i < 100 && (line = Output.LastOrDefault(match)) == null; i++)
            {
                Thread.Sleep(100);
            }
            return line ?? string.Empty;
        }

        public void WaitFor(string text)
        {
            Assert.Contains(text, WaitFor(l => l.Contains(text)));
        }

        public void Dispose()
        {
            if (!_process.HasExited)
            {
                _process.Kill();
            }
            _process.WaitForExit();
        }
    }
}
