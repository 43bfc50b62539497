/*
 * Builds service folders whose executable is a shell script holding a loopback socket open, and
 * deploys them through the tool. Each lifecycle step is checked by reading the "Status: ..." line
 * of a Status run and the PID files under the state folder. One test takes two versions through
 * deploy, start, StopOther, stop, Restart and Restart2. The other test checks a folder that does
 * not fit the naming scheme.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Deploy.Tests
{
    /// <summary>
    /// Two built versions of one service of profile "prod", driven through systemctl (the
    /// stand-in here). Each service listens on a loopback port.
    /// </summary>
    public class ServiceTaskTests
    {
        private static string BuildService(string version)
        {
            // The folder name prod_TestSvc_1.0.0 is the unit name that the Deploy log is expected
            // to report.
            var dir = Path.Combine(DeployRunner.TempRoot, "artifacts", $"prod_TestSvc_{version}");
            DeployRunner.Script(Path.Combine(dir, "TestSvc"),
                "exec perl -MIO::Socket::INET -e '$s=IO::Socket::INET->new(LocalAddr=>\"127.0.0.1\",LocalPort=>0,Listen=>5) or die; sleep 1 while 1'");
            return "--serviceBaseDir=" + dir;
        }

        private static string Status(string dir)
        {
            // Keeps only the first "Status: ..." text up to the line end.
            return Regex.Match(DeployRunner.Run("--target=Status", dir), @"Status: .*").Value;
        }

        [Fact]
        public void DeployStatusStopStartRestart()
        {
            var v1 = BuildService("1.0.0");
            var v2 = BuildService("2.0.0");
            try
            {
                Assert.Contains("installing service prod_TestSvc_1.0.0 (prod_TestSvc_1.0.0)", DeployRunner.Run("--target=Deploy", v1));
                // Gives the process time to start before its status, with the PID in parentheses,
                // is checked.
                Thread.Sleep(300);
                Assert.Matches(@"^Status: Running prod_TestSvc_1\.0\.0 \(\d+\)$", Status(v1));

                // A second version, deployed without starting, then started with --stopOther.
                DeployRunner.Run("--target=Deploy", v2, "--skipStart");
                // --skipStart installs v2 but leaves it stopped.
                Assert.Equal("Status: Stopped prod_TestSvc_2.0.0", Status(v2));
                DeployRunner.Run("--target=Start", v2, "--stopOther");
                Assert.StartsWith("Status: Running prod_TestSvc_2.0.0", Status(v2));
                // Starting v2 with --stopOther has stopped v1.
                Assert.Equal("Status: Stopped prod_TestSvc_1.0.0", Status(v1));

                // StopOther stops the older version that runs beside the newer one.
                DeployRunner.Run("--target=Start", v1);
                Assert.StartsWith("Status: Running", Status(v1));
                DeployRunner.Run("--target=StopOther", v2);
                Assert.Equal("Status: Stopped prod_TestSvc_1.0.0", Status(v1));
                Assert.StartsWith("Status: Running", Status(v2));

                Assert.Contains("stopping prod_TestSvc_2.0.0 (Running)", DeployRunner.Run("--target=Stop", v2));
                Assert.Equal("Status: Stopped prod_TestSvc_2.0.0", Status(v2));
                Assert.Contains("already is stopped", DeployRunner.Run("--target=Stop", v2));

                DeployRunner.Run("--target=Restart", v2);
                Assert.StartsWith("Status: Running", Status(v2));

                // The state folder holds <unit>.service.pid; a different PID afterwards shows that
                // the process was replaced.
                var pid = File.ReadAllText(Path.Combine(DeployRunner.TempRoot, "state", "prod_TestSvc_2.0.0.service.pid"));
                Assert.Contains("Service is running, invoke restart", DeployRunner.Run("--target=Restart2", v2));
                Assert.NotEqual(pid, File.ReadAllText(Path.Combine(DeployRunner.TempRoot, "state", "prod_TestSvc_2.0.0.service.pid")));
                Assert.StartsWith("Status: Running", Status(v2));

                // Restart of a running service stops it once and starts it again.
                pid = File.ReadAllText(Path.Combine(DeployRunner.TempRoot, "state", "prod_TestSvc_2.0.0.service.pid"));
                var restartLog = DeployRunner.Run("--target=Restart", v2);
                // Exactly one "stopping" or "restarting" line, so the running service is not
                // stopped twice.
                Assert.Single(Regex.Matches(restartLog, "stopping|restarting"));
                Assert.NotEqual(pid, File.ReadAllText(Path.Combine(DeployRunner.TempRoot, "state", "prod_TestSvc_2.0.0.service.pid")));
                Assert.StartsWith("Status: Running", Status(v2));
            }
            finally
            {
                // Stops both versions so that the socket-holding processes do not outlive the
                // test.
                DeployRunner.Run("--target=Stop", v1);
                DeployRunner.Run("--target=Stop", v2);
            }
        }

        [Fact]
        public void Status_OfAFolderOutsideTheNamingScheme_FindsNoService()
        {
            // TempRoot does not follow the profile_service_version pattern, so Status names no
            // unit.
            Assert.Equal("Status: Stopped", Status("--serviceBaseDir=" + DeployRunner.TempRoot));
        }
    }
}
