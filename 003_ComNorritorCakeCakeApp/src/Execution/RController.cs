/*
 * Runs Rterm as a child process with redirected standard streams and sends it command text through
 * SendToR. Starting launches three threads: one forwards each stdout line to OutputParser, one
 * appends stderr lines to Errors, and one waits for the exit. On exit the waiting thread raises
 * ProcessExited and informs the parser. It then clears the process field, and if StopAndRestart
 * requested it, launches R again and resends the initial commands. FindR locates an R binary
 * directory under a given root.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime;
using System.Runtime.Versioning;
using System.Threading;

namespace Com.Norritor.Cake.CakeApp.Execution
{
    /// <summary>
    /// Runs R (Rterm) as a child process, sends commands to its standard input
    /// and reads its standard output and error streams.
    /// </summary>
    public class RController : IRController, IDisposable
    {
        private readonly string initCommands;
        private readonly string initCommandsPath;
        private readonly string initCommandsWorkingDirectory;
        private Process process;
        private ProcessStartInfo processStartInfo;
        private readonly string rLibsDirectory;

        /// <summary>
        /// The parser for output from the R process
        /// </summary>
        public IROutputParser OutputParser { get; set; }

        /// <summary>
        /// Initilizes a new instance of the RController class
        /// </summary>
        /// <param name="path"></param>
        /// <param name="initCommands"></param>
        public RController(string path, string initCommands, string workingDirectory, string rUserLibDir)
        {
            string baseDir = Path.GetDirectoryName(AppContext.BaseDirectory) ?? ".";

            this.initCommands = initCommands;
            // Relative paths are resolved against the application's base directory; Path.Combine
            // keeps an absolute path as given. A blank argument gives null.
            initCommandsPath = string.IsNullOrWhiteSpace(path) ? null : Path.GetFullPath(Path.Combine(baseDir, path));
            initCommandsWorkingDirectory = workingDirectory;
            rLibsDirectory = string.IsNullOrWhiteSpace(rUserLibDir) ? null : Path.GetFullPath(Path.Combine(baseDir, rUserLibDir));

            // Constructing the controller launches R immediately and sends initCommands.
            Start();
        }

        readonly object lockObject = new object();

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (process != null)
                    process.Dispose();
            }
        }

        private void Start()
        {
            // A process already held means R is considered running, so Start does nothing.
            if (process != null) return;

            // The --vanilla and --slave options make R skip profiles and saved workspaces and
            // print minimal output, leaving mostly command output on stdout.
            processStartInfo = new ProcessStartInfo(initCommandsPath + "/Rterm.exe")
            {
                Arguments = "--vanilla --slave",
                UseShellExecute = false,
                ErrorDialog = true,
                CreateNoWindow = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                WorkingDirectory = initCommandsWorkingDirectory
            };
            if (!string.IsNullOrWhiteSpace(rLibsDirectory))
            {
                processStartInfo.EnvironmentVariables.Add("R_LIBS_USER", rLibsDirectory);
            }

            // The parser is reset on every start, including restarts, so output arriving before a
            // caller assigns a new parser is dropped.
            OutputParser = null;
            Errors = new List<string>();
            StartR();
            // The initial commands are sent on every start, so a restarted R gets the same setup.
            SendToR(initCommands);

        }

        protected void StartR()
        {
            if (process == null)
            {
                Console.WriteLine("Starting R.");
                // The field is set only once the process has started, so IsRRunning never reports
                // a process whose standard input SendToR cannot write to yet.
                var startedProcess = new Process { StartInfo = processStartInfo };
                startedProcess.Start();
                process = startedProcess;

                try
                {
                    // Raising priority can fail depending on permissions; the failure is ignored
                    // and R keeps running at its default priority.
                    process.PriorityClass = ProcessPriorityClass.AboveNormal;
                }
                catch { }
                

                //start thread to read stdout
                Thread tOut = new Thread(new ThreadStart(() => ReadStdOut(process.StandardOutput)));
                // Each reader thread ends when its stream returns null from ReadLine, which
                // happens once R closes the stream.
                tOut.Start();

                //start thread to read stderr
                Errors.Clear();
                Thread tErr = new Thread(new ThreadStart(() => ReadStdErr(process.StandardError, Errors)));
                tErr.Start();

                Thread twaitForExit = new Thread(new ThreadStart(WaitForExit));
                twaitForExit.Start();

                Console.WriteLine("R was started.");
            }
        }

        private void NotifyClosed()
        {
            // Listeners are told first, then the parser, which happens before any restart
            // decision.
            ProcessExited?.Invoke(this, new EventArgs());

            OutputParser?.ProcessClosed();
        }

        /// <summary>
        /// runs in a different thread, reads async stdout
        /// </summary>
        void ReadStdOut(StreamReader stream)
        {
            string ln;
            while ((ln = stream.ReadLine()) != null)
            {
                OutputParser?.ParseText(ln);
            }
        }

        /// <summary>
        /// runs in a different thread, reads async stderr
        /// </summary>
        static void ReadStdErr(StreamReader stream, List<string> errors)
        {
            string ln;
            while ((ln = stream.ReadLine()) != null)
            {
                errors.Add(ln);
                Console.WriteLine("StdErr: " + ln);
            }
        }

        private static int TryGetProcessId(Process processToQuery)
        {
            try
            {
                // Returns -1 for a null process and -2 when the Id cannot be read, so two
                // unreadable processes compare as equal.
                return processToQuery?.Id ?? -1;
            }
            catch (InvalidOperationException)
            {
                return -2;
            }
        }

        public void WaitForExit()
        {
            Process localProcess = process;

            if (localProcess != null)
            {
                Console.WriteLine("Starting wait for R exit.");
                localProcess.WaitForExit();
                Console.WriteLine("R has exited.");
                NotifyClosed();

                // With auto-restart suppressed, the field is left pointing at the exited process.
                // IsRRunning therefore stays true, and Start will not launch a new R.
                if (SuppressAutoRestart) return;

                lock (lockObject)
                {
                    // Only the thread watching the process still held in the field clears it and
                    // may restart. The lock serialises this with other waiting threads.
                    if (TryGetProcessId(process) == TryGetProcessId(localProcess))
                    {
                        process = null;
                        if (Restarting)
                        {
                            Console.WriteLine("R will be restarted.");
                            Restarting = false;
                            // Start runs on this waiting thread and spawns a fresh set of reader
                            // and wait threads for the new process.
                            Start();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes to the R process stardard input stream.
        /// </summary>
        /// <param name="cmd">The string containing the command or script to send to R</param>
        public void SendToR(string cmd)
        {
            Console.WriteLine("---- START OF COMMANDS SENT TO R ----");
            Console.WriteLine(cmd);
            Console.WriteLine("---- END OF COMMANDS SENT TO R ------");
            // When no process is held, the command is only echoed to the console and never reaches
            // R.
            process?.StandardInput.WriteLine(cmd);
        }

        /// <summary>
        /// Kill the R process immediately
        /// </summary>
        public void Stop()
        {
            Process localProcess = process;
            if (localProcess != null)
            {
                try
                {
                    // Kill failures, such as the process having already exited, are ignored. Exit
                    // handling and any restart happen on the WaitForExit thread.
                    localProcess.Kill();
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Kills the R process and restarts it
        /// </summary>
        public void StopAndRestart()
        {
            // Restarting must be set before killing so the waiting thread sees it once the process
            // exits.
            Restarting = true;
            Stop();
        }

        public bool IsRRunning
        {
            get { return process != null; }
        }

        public List<string> Errors { get; private set; }

        public bool Restarting { get; private set; }
        public bool SuppressAutoRestart { get; set; }

        public event EventHandler ProcessExited;

        /// <summary>
        /// The candidate subfolders depend on whether this process is 64-bit, so the R binaries
        /// found match its bitness.
        /// </summary>
        static readonly string[] RSubPaths = Environment.Is64BitProcess ? new string[] { "x64", @"bin\x64" } : new string[] { "i386", @"bin\i386" };

        public static string FindR(string userPath)
        {
            if (!string.IsNullOrEmpty(userPath))
            {
                string found = FindRIn(userPath);
                if (found != null) return found;
            }
            // A blank path and a root with no match both end in this exception; no other location
            // is searched.
            throw new InvalidOperationException("Unable to locate R");
        }

        private static string FindRIn(string rRoot)
        {
            // Only immediate subdirectories of the root are examined, each under every subpath in
            // RSubPaths.
            if (!Directory.Exists(rRoot)) return null;

            string[] rDirs = Directory.GetDirectories(rRoot);
            string bestDir = null;
            DateTime bestisoDate = DateTime.MinValue;
            foreach (string rDir in rDirs)
            {
                foreach (string t in RSubPaths)
                {
                    string subDir = Path.Combine(rDir, t);
                    string path = Path.Combine(subDir, @"rterm.exe");

                    // The directory whose rterm.exe has the latest creation time wins. Because the
                    // comparison is strict, the first one found keeps a tie. For example, two
                    // versions both under bin\x64 give the newer-created one.
                    if (File.Exists(path)
                        && File.GetCreationTime(path) > bestisoDate)
                    {
                        bestDir = subDir;
                        bestisoDate = File.GetCreationTime(path);
                    }
                }
            }
            // The result is the directory holding rterm.exe, not the executable path, or null if
            // nothing matched.
            return bestDir;
        }

    }


}
