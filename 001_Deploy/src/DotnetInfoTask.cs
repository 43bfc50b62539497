/*
 * Queries the installed .NET runtimes and prints each runtime group followed by its versions. A
 * Cake-backed logger is passed in so the query's own messages reach the build log.
 */
using Cake.Common.Diagnostics;
using Cake.Core;
using Cake.Frosting;
using Telbezo.Deploy;

namespace Deploy
{
    [TaskName("DotnetInfo")]
    public class DotnetInfoTask : AsyncFrostingTask
    {
        public override async Task RunAsync(ICakeContext context)
        {
            var dotnetInfo = await DotnetInfo.GetDotnetInfoResponse(new CakeLoggerWrapper(context));
            // Only the first union case is printed; any other result ends the task with no output.
            // Underscores in a key are shown as dots, so a key of A_B prints as A.B.
            if (dotnetInfo.IsT0)
            {
                foreach (var runtime in dotnetInfo.AsT0.Runtimes)
                {
                    context.Information(runtime.Key.ToString().Replace("_", ".") ?? "");
                    foreach (var r in runtime.Value)
                    {
                        context.Information($" - {r}");
                    }
                }
            }
        }
    }
}
