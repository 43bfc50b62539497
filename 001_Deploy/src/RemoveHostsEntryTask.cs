/*
 * Removes the given hostname from the hosts file named by the service abstraction. The file text
 * goes through HostsBuilder, and the rebuilt text is written back only when it differs from the
 * original. That comparison is also what tells a removal apart from no entry being found.
 */
using Cake.Common.Diagnostics;
using Cake.Core;
using Cake.Frosting;
using Telbezo.Deploy;

namespace Deploy
{
    [TaskName("RemoveHostsEntry")]
    public class RemoveHostsEntryTask : AsyncFrostingTask
    {
        public override async Task RunAsync(ICakeContext context)
        {
            var hostname = context.Arguments.GetArgument("hostname") ?? string.Empty;

            if (string.IsNullOrEmpty(hostname))
            {
                context.Error("Hostname must be provided as argument");
                return;
            }

            context.Verbose("Remove Hosts Entries with hostname: " + hostname);

            var hosts = await context.GetServiceAbstraction().GetHostsFilename();

            if (string.IsNullOrEmpty(hosts))
            {
                context.Error("Failed to read hosts!");
                return;
            }

            var content = File.ReadAllText(hosts);

            var builder = new HostsBuilder(content);
            builder.Remove(hostname);
            var newContent = builder.Build();

            // Unchanged text is reported as no entry found, which covers any Remove that had
            // nothing to match.
            if (!string.Equals(content, newContent))
            {
                File.WriteAllText(hosts, newContent);
                context.Information("Hosts entry '" + hostname + "' was removed.");
            }
            else
            {
                context.Information("No entry for '" + hostname + "' found.");
            }

        }
    }
}
