/*
 * Reads the hosts file named by the service abstraction and prints each parsed entry as its value
 * followed by its key. A separator line closes the list.
 */
using Cake.Common.Diagnostics;
using Cake.Core;
using Cake.FileHelpers;
using Cake.Frosting;
using Telbezo.Deploy;

namespace Deploy
{
    [TaskName("ListHostsEntries")]
    public class ListHostsEntriesTask : AsyncFrostingTask
    {
        public override async Task RunAsync(ICakeContext context)
        {
            var hosts = await context.GetServiceAbstraction().GetHostsFilename();

            // Entries are parsed with lowercase set to true.
            var entries = new HostsBuilder(context.FileReadText(hosts)).GetEntries(lowercase: true);

            // When no entries are found, only a notice is printed and the separator line is
            // skipped.
            if (entries.Count == 0)
            {
                context.Information("No entries found!");
                return;
            }

            foreach (var row in entries)
            {
                context.Information(row.Value + " " + row.Key);
            }

            context.Information("==========================================");
        }
    }
}
