/*
 * Prints whether the current process runs with elevated rights, as reported by the service
 * abstraction, as the text true or false.
 */
using Cake.Common.Diagnostics;
using Cake.Core;
using Cake.Frosting;
using Telbezo.Deploy;

namespace Deploy
{
    [TaskName("IsElevated")]
    public class IsElevatedTask : AsyncFrostingTask
    {
        public override async Task RunAsync(ICakeContext context)
        {
            var elevated = await context.GetServiceAbstraction().IsElevated();
            context.Information("IsElevated: " + (elevated ? "true" : "false"));
        }
    }
}
