/*
 * Restarts the service. On Windows, or when the service isn't running, it hands off to
 * RestartTask's stop, wait and start loop; otherwise the service abstraction restarts it in place.
 */
using Cake.Common;
using Cake.Common.Diagnostics;
using Cake.Frosting;
using Telbezo.Deploy;
using Telbezo.Deploy.Worker.WindowsService;

namespace Deploy;

[TaskName("Restart2")]
public class Restart2Task : AsyncFrostingTask<DeployContext>
{
    public override async Task RunAsync(DeployContext context)
    {
        if (context.IsRunningOnWindows())
        {
            context.Information("running on windows, calling RestartTask");
            await new RestartTask().RunAsync(context);
            return;
        }

        var (serviceName, state, _, _, _) = await StatusTask.GetStatusInfo(context);

        // Only a Running service gets the direct restart; any other state goes through the full
        // RestartTask path, which ends by starting the service.
        if (state == ServiceState.Running)
        {
            context.Information("Service is running, invoke restart");
            await context.GetServiceAbstraction().RestartService(serviceName);
        }
        else
        {
            context.Information("Service is not running, invoke full restart");
            await new RestartTask().RunAsync(context);
        }

    }
}
