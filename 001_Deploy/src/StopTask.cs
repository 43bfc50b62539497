/*
 * Stops the service unless its status already reads Stopped, then clears the services cache.
 */
using Cake.Common.Diagnostics;
using Cake.Frosting;
using Telbezo.Deploy;
using Telbezo.Deploy.Worker.WindowsService;

namespace Deploy;

[TaskName("Stop")]
public class StopTask : AsyncFrostingTask<DeployContext>
{
    public override async Task RunAsync(DeployContext context)
    {
        var (serviceName, state, _, _, _) = await StatusTask.GetStatusInfo(context);
        // Any state other than Stopped, not only Running, leads to a stop request.
        if (state != Telbezo.Deploy.Worker.WindowsService.ServiceState.Stopped)
        {
            context.Information($"stopping {serviceName} ({state})");
            await context.GetServiceAbstraction().StopService(serviceName);
        }
        else
        {
            context.Information("stopping " + serviceName + " already is stopped!");
        }

        context.ClearServicesCache();
    }
}
