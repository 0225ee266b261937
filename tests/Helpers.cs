using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

// the windows of these tests share one display
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    internal static class Helpers
    {
        public static string NewFolder()
        {
            // Each call gets its own temp folder so tests don't share files. The folders are left
            // behind.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Runs a worker to its end and returns its error.</summary>
        public static Exception Run(BackgroundWorker Worker)
        {
            Exception error = null;
            ManualResetEvent done = new ManualResetEvent(false);
            // Subscribing before RunWorkerAsync means a fast completion isn't missed.
            Worker.RunWorkerCompleted += (sender, e) => { error = e.Error; done.Set(); };
            Worker.RunWorkerAsync();
            Assert.True(done.WaitOne(30000));
            return error;
        }

        // Mono's WinForms hands worker events only to the first thread that made a window, so all windows live on one thread
        private static readonly BlockingCollection<Action> windowWork = StartWindowThread();

        private static BlockingCollection<Action> StartWindowThread()
        {
            BlockingCollection<Action> work = new BlockingCollection<Action>();
            // As a background thread it doesn't keep the test process alive. Actions run one at a
            // time, in the order they were added.
            Thread thread = new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); }) { IsBackground = true };
            // WinForms windows need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return work;
        }

        /// <summary>Runs a test's windows on the one window thread and passes its failure on.</summary>
        public static void OnWindowThread(Action Body)
        {
            ExceptionDispatchInfo error = null;
            ManualResetEvent done = new ManualResetEvent(false);
            windowWork.Add(() =>
            {
                try { Body(); }
                catch (Exception exception) { error = ExceptionDispatchInfo.Capture(exception); }
                done.Set();
            });
            // There is no timeout here: a body that never returns blocks the caller.
            done.WaitOne();
            error?.Throw();
        }
    }

    /// <summary>The update server stand-in (stubs/UpdateServer) on a free port of 127.0.0.1.</summary>
    internal sealed class UpdateServer : IDisposable
    {
        private readonly Process process;

        public UpdateServer(string Folder, string Version)
        {
            // Walk up from the output folder to the first ancestor that holds stubs/UpdateServer.
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs", "UpdateServer"))) root = Path.GetDirectoryName(root);

            // Port 0 lets the server pick a free port. Its first output line must name it, as
            // "port N".
            string arguments = string.Format("\"{0}\" --port 0 --folder \"{1}\" --version {2} --success-message \"\"", Path.Combine(root, "stubs", "UpdateServer", "update_server.py"), Folder, Version);
            this.process = Process.Start(new ProcessStartInfo("python3", arguments) { UseShellExecute = false, RedirectStandardOutput = true });
            // For example, a first line ending "port 41234" gives a Root ending ":41234".
            this.Root = "http://127.0.0.1:" + Regex.Match(this.process.StandardOutput.ReadLine(), @"port (\d+)").Groups[1].Value;
        }

        public string Root { get; }

        public string UpdateCheckUrl => this.Root + "/update";

        /// <summary>
        /// The server is killed, not asked to stop.
        /// </summary>
        public void Dispose() => this.process.Kill();
    }
}
