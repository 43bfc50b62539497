/*
 * Adds an IP-to-hostname line to the system hosts file, whose path comes from the service
 * abstraction. Both arguments are required. The file text is parsed into a HostsBuilder, the pair
 * is added, and the rebuilt text is written back only when it differs from what was read. Running
 * the task again with the same pair therefore leaves the file untouched.
 */
using Cake.Common.Diagnostics;
using Cake.Core;
using Cake.Frosting;
using Telbezo.Deploy;

namespace Deploy
{
    [TaskName("EnsureHostsEntry")]
    public class EnsureHostsEntryTask : AsyncFrostingTask
    {
        public override async Task RunAsync(ICakeContext context)
        {
            var ip = context.Arguments.GetArgument("ip") ?? string.Empty;
            var hostname = context.Arguments.GetArgument("hostname") ?? string.Empty;

            if (string.IsNullOrEmpty(ip))
            {
                context.Error("Ip must be provided as argument");
                return;
            }
            if (string.IsNullOrEmpty(hostname))
            {
                context.Error("Hostname must be provided as argument");
                return;
            }

            context.Verbose($"Ensure that Hosts Entry with IP:{ip} and hostname: {hostname} does exist");

            var hosts = await context.GetServiceAbstraction().GetHostsFilename();

            if (string.IsNullOrEmpty(hosts))
            {
                context.Error("Failed to read hosts!");
                return;
            }

            var content = File.ReadAllText(hosts);

            var builder = new HostsBuilder(content);
            builder.Add(ip, hostname);
            var newContent = builder.Build();

            // Comparing the whole texts decides both whether to write and which message to log. An
            // Add that changes nothing is reported as an existing entry.
            if (!string.Equals(content, newContent))
            {
                File.WriteAllText(hosts, newContent);
                context.Information($"Hosts entry with ip:{ip} and hostname: {hostname} was created.");
            }
            else
            {
                context.Information($"Hosts entry with ip:{ip} and hostname: {hostname} already exists.");
            }

        }
    }
}
