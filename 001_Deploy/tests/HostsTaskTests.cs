/*
 * Points the tool at a temporary hosts file through DEPLOY_HOSTS_FILE. One hostname is then taken
 * through ensure, repeat-ensure, list, move to a new address and remove, with the exact file text
 * checked after each edit.
 */
using Xunit;

namespace Deploy.Tests
{
    public class HostsTaskTests
    {
        [Fact]
        public void EnsureListRemove_EditTheHostsFileFromTheSetting()
        {
            var hosts = Path.Combine(DeployRunner.TempRoot, "hosts");
            const string original = "127.0.0.1\tlocalhost\n# comment\n";
            File.WriteAllText(hosts, original);
            // Set before any run so that each child Deploy process inherits it.
            Environment.SetEnvironmentVariable("DEPLOY_HOSTS_FILE", hosts);
            try
            {
                Assert.Contains("was created", DeployRunner.Run("--target=EnsureHostsEntry", "--ip=127.0.0.2", "--hostname=Svc.Test"));
                // The entry is appended as "ip<TAB>hostname", and the existing lines and comment
                // are kept byte for byte.
                Assert.Equal(original + "127.0.0.2\tSvc.Test\n", File.ReadAllText(hosts));
                Assert.Contains("already exists", DeployRunner.Run("--target=EnsureHostsEntry", "--ip=127.0.0.2", "--hostname=Svc.Test"));

                var list = DeployRunner.Run("--target=ListHostsEntries");
                Assert.Contains("127.0.0.1 localhost", list);
                // Listing lowercases the hostname: "Svc.Test" was written, but "svc.test" is
                // listed.
                Assert.Contains("127.0.0.2 svc.test", list);

                // A new address moves the hostname.
                DeployRunner.Run("--target=EnsureHostsEntry", "--ip=127.0.0.3", "--hostname=svc.test");
                // The hostname matches regardless of case, so the Svc.Test line is replaced rather
                // than joined by a second line.
                Assert.Equal(original + "127.0.0.3\tsvc.test\n", File.ReadAllText(hosts));

                Assert.Contains("was removed", DeployRunner.Run("--target=RemoveHostsEntry", "--hostname=svc.test"));
                Assert.Equal(original, File.ReadAllText(hosts));
                Assert.Contains("No entry for 'svc.test' found.", DeployRunner.Run("--target=RemoveHostsEntry", "--hostname=svc.test"));
            }
            finally
            {
                // Cleared in finally so that later runs do not inherit the temporary file.
                Environment.SetEnvironmentVariable("DEPLOY_HOSTS_FILE", null);
            }
        }
    }
}
