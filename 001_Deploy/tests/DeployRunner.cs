using Xunit;

// The jobs share process-wide settings (environment variables, PATH), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Deploy.Tests
{
    /// <summary>
    /// Runs the built deploy tool as a user does, with its log written to a file, the systemctl
    /// stand-in first on PATH and unit files and service state in a temp folder. Settings made
    /// with Environment.SetEnvironmentVariable reach the tool.
    /// </summary>
    internal static class DeployRunner
    {
        public static readonly string TempRoot = Directory.CreateTempSubdirectory("deploy-tests").FullName;

        static DeployRunner()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "stubs", "deploy", "bin", "systemctl")))
            {
                dir = dir.Parent!;
            }
            PrependPath(Path.Combine(dir.FullName, "stubs", "deploy", "bin"));
            Environment.SetEnvironmentVariable("DEPLOY_UNIT_DIR", Path.Combine(TempRoot, "units"));
            Environment.SetEnvironmentVariable("SYSTEMCTL_UNIT_DIR", Path.Combine(TempRoot, "units"));
            Environment.SetEnvironmentVariable("SYSTEMCTL_STATE_DIR", Path.Combine(TempRoot, "state"));
            AppDomain.CurrentDomain.ProcessExit += (_, _) => Directory.Delete(TempRoot, true);
        }

        /// <summary>
        /// Runs a target and returns its log file.
        /// </summary>
        public static string Run(params string[] args)
        {
            var log = Path.Combine(TempRoot, Guid.NewGuid() + ".log");
            RunConsole([.. args, "--logFile", log]);
            return File.ReadAllText(log);
        }

        /// <summary>
        /// Runs a target and returns what it writes to the console.
        /// </summary>
        public static string RunConsole(params string[] args)
        {
            var start = new System.Diagnostics.ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "Deploy"), args)
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using var process = System.Diagnostics.Process.Start(start)!;
            var error = process.StandardError.ReadToEndAsync();
            var output = process.StandardOutput.ReadToEnd() + error.Result;
            process.WaitForExit();
            Assert.True(process.ExitCode == 0, output);
            return output;
        }

        public static void PrependPath(string dir)
        {
            Environment.SetEnvironmentVariable("PATH", dir + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        /// <summary>
        /// Writes an executable shell script.
        /// </summary>
        public static string Script(string path, string body)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
            File.SetUnixFileMode(path, (UnixFileMode)0b111_101_101);
            return path;
        }
    }
}
