/*
 * Runs lodctr /r with sudo through the shared process helper. The returned result is discarded, so
 * the task reports nothing about the outcome.
 */
using Cake.Frosting;
using Telbezo.Deploy;

namespace Deploy
{
    [TaskName("Lodctr")]
    public class LodctrTask : AsyncFrostingTask
    {
        public override async Task RunAsync(Cake.Core.ICakeContext context)
        {
            _ = await context.RunProcess(
                new RunProcessConfig("lodctr", "/r")
                    .WithSudo()
                );
        }
    }
}
