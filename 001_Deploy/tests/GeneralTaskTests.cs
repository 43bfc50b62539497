/*
 * Runs the built Deploy tool and checks its log file or console text for the general targets.
 * These cover the default version line, the split of log levels between file and console, the
 * elevation and runtime reports, the ACL and lodctr targets off Windows, and the errors for
 * missing arguments.
 */
using Xunit;

namespace Deploy.Tests
{
    public class GeneralTaskTests
    {
        [Fact]
        public void Default_PrintsVersion()
        {
            // With no target, the default run must log the assembly version 1.0.0.0.
            Assert.Contains("Version 1.0.0.0", DeployRunner.Run());
        }

        [Fact]
        public void Logging_WritesEveryLevelToLogFile_AndNormalLevelsToConsole()
        {
            var log = DeployRunner.Run("--target=Logging");
            // The log file receives the Debug level; the console run below must not show it.
            Assert.Contains("[DEB] Debug", log);
            Assert.Contains("[ERR] Error", log);

            // RunConsole captures both stdout and stderr, so Error text from either stream counts.
            var console = DeployRunner.RunConsole("--target=Logging");
            Assert.Contains("Information", console);
            Assert.Contains("Error", console);
            Assert.DoesNotContain("Debug", console);
        }

        [Fact]
        public void IsElevated_And_DotnetInfo_Report()
        {
            // The expected value follows this test process's own privilege, since the tool runs as
            // the same user.
            Assert.Contains("IsElevated: " + (Environment.IsPrivilegedProcess ? "true" : "false"), DeployRunner.Run("--target=IsElevated"));

            var info = DeployRunner.Run("--target=DotnetInfo");
            Assert.Contains("[INF] Microsoft.NETCore.App", info);
            // For example, a runtime with major version 8 must produce the text "[INF]  - 8.".
            Assert.Contains($"[INF]  - {Environment.Version.Major}.", info);
        }

        [Fact]
        public void WindowsOnlyTasks_TakeTheirOtherBranch()
        {
            var dir = Path.Combine(DeployRunner.TempRoot, "acl", "dir");
            var file = Path.Combine(DeployRunner.TempRoot, "acl", "sub", "file.txt");

            // Off Windows these targets log "Not implemented", yet the Exists checks show they
            // still create the directory or file.
            Assert.Contains("Not implemented: AddDirectorySecurity", DeployRunner.Run("--target=GrantDirectoryAccess", "--directory=" + dir, "--account=svc"));
            Assert.True(Directory.Exists(dir));
            Assert.Contains("Not implemented: RemoveDirectorySecurity", DeployRunner.Run("--target=RevokeDirectoryAccess", "--directory=" + dir, "--account=svc"));
            Assert.Contains("Not implemented: AddFileSecurity", DeployRunner.Run("--target=GrantFileAccess", "--file=" + file, "--account=svc"));
            Assert.True(File.Exists(file));
            Assert.Contains("Not implemented: RemoveFileSecurity", DeployRunner.Run("--target=RevokeFileAccess", "--file=" + file, "--account=svc"));
            Assert.Contains("Not implemented: SetPrivateKeyAccess", DeployRunner.Run("--target=GrantPrivateKeyAccessForService", "--thumb=AB"));
            Assert.Contains("Not implemented: SetPrivateKeyAccess", DeployRunner.Run("--target=RevokePrivateKeyAccessForService", "--thumb=AB"));

            // lodctr is expected to fail off Windows; the test only looks for its name and an
            // error-level line.
            var lodctr = DeployRunner.Run("--target=Lodctr");
            Assert.Contains("lodctr", lodctr);
            Assert.Contains("[ERR]", lodctr);
        }

        [Fact]
        public void MissingArguments_GiveTheTasksMessages()
        {
            // RunConsole asserts exit code 0, so a missing or bad argument is a logged error and
            // not a failed run.
            Assert.Contains("[ERR] Directory must be provided as argument", DeployRunner.Run("--target=GrantDirectoryAccess", "--account=svc"));
            Assert.Contains("[ERR] File /nonexistent/x does not exist", DeployRunner.Run("--target=RevokeFileAccess", "--file=/nonexistent/x", "--account=svc"));
            Assert.Contains("[ERR] Ip must be provided as argument", DeployRunner.Run("--target=EnsureHostsEntry", "--hostname=a"));
            Assert.Contains("[ERR] Hostname must be provided as argument", DeployRunner.Run("--target=RemoveHostsEntry"));
            Assert.Contains("[ERR] no server-address provided!", DeployRunner.Run("--target=InitCerts"));
        }
    }
}
