/*
 * Starts the stub WMS server as a child dotnet process and tells the code under test where to find
 * it. The constructor picks a loopback port and launches the built dll with that port as its
 * argument. It collects every stdout and stderr line into a shared log under a lock and waits up
 * to 60 seconds for a line containing "listening" before publishing the address. Build finds and
 * compiles the stub project the first time any instance needs it. Start strips MSBuild variables
 * from each child's environment.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace control_inventario_ce.Tests
{
    // The replacement WMS server (stubs/wms-server) on a free 127.0.0.1 port, fresh from its seed, with
    // WMS_SERVER pointing at it. Built once per run; killed on Dispose and, failing that, when the run ends.
    public sealed class WmsServer : IDisposable
    {
        /// <summary>
        /// Lazy runs Build on first access and shares the resulting path among all instances. With
        /// the default mode, a failed build is cached and rethrown on later accesses.
        /// </summary>
        private static readonly Lazy<string> Dll = new Lazy<string>(Build);
        private readonly Process process;
        private readonly List<string> log = new List<string>();

        public WmsServer()
        {
            int port = FreePort();
            var ready = new ManualResetEventSlim();
            process = Start("dotnet", "\"" + Dll.Value + "\" " + port);
            // The handlers are attached before the asynchronous reads begin, so no early line,
            // including the ready line, is missed. A null Data marks the end of the stream.
            process.OutputDataReceived += (s, e) =>
            {
                if (e.Data == null) return;
                lock (log) log.Add(e.Data);
                if (e.Data.Contains("listening")) ready.Set();
            };
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (log) log.Add(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Dispose();
            if (!ready.Wait(TimeSpan.FromSeconds(60)))
            {
                Dispose();
                throw new Exception("wms-server did not start:\n" + string.Join("\n", Log));
            }
            // This is set only after the server reports that it is ready, so a failed start leaves
            // WMS_SERVER as it was.
            Environment.SetEnvironmentVariable("WMS_SERVER", "127.0.0.1:" + port);
        }

        // The server's console: the "listening" line, then one line per request ("POST /path -> 200").
        public string[] Log
        {
            get { lock (log) return log.ToArray(); }
        }

        public void Dispose()
        {
            try
            {
                // InvalidOperationException is swallowed so that Dispose can run both explicitly
                // and again at process exit without throwing.
                if (!process.HasExited)
                {
                    process.Kill();
                    process.WaitForExit(5000);
                }
            }
            catch (InvalidOperationException)
            {
            }
        }

        private static string Build()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            // The search walks up from the test output folder. At the root, GetDirectoryName
            // returns null and the throw ends the search.
            while (!Directory.Exists(Path.Combine(folder, "stubs")))
            {
                folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar))
                    ?? throw new Exception("no stubs folder above " + AppDomain.CurrentDomain.BaseDirectory);
            }
            string project = Path.Combine(folder, "stubs", "wms-server");
            // Node reuse and shared compilation are turned off so that the nested build does not
            // leave worker processes running after it finishes.
            using (var build = Start("dotnet", "build \"" + project + "\" -nologo -v:q -nodeReuse:false -p:UseSharedCompilation=false"))
            {
                string output = build.StandardOutput.ReadToEnd() + build.StandardError.ReadToEnd();
                build.WaitForExit();
                if (build.ExitCode != 0) throw new Exception("dotnet build stubs/wms-server failed:\n" + output);
            }
            return Path.Combine(project, "bin", "Debug", "net10.0", "wms-server.dll");
        }

        private static Process Start(string file, string arguments)
        {
            var info = new ProcessStartInfo(file, arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // The test host runs under `dotnet test`, whose MSBuild settings must not leak into the nested build.
            foreach (string name in new List<string>(Keys(info)))
            {
                if (name.StartsWith("MSBuild", StringComparison.OrdinalIgnoreCase) || name.StartsWith("MSBUILD", StringComparison.Ordinal))
                {
                    info.EnvironmentVariables.Remove(name);
                }
            }
            return Process.Start(info);
        }

        private static IEnumerable<string> Keys(ProcessStartInfo info)
        {
            foreach (string key in info.EnvironmentVariables.Keys) yield return key;
        }

        private static int FreePort()
        {
            // Port 0 lets the system choose a free port. The listener is stopped at once so the
            // server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
