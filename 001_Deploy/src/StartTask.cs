/*
 * Starts the service when its status reads Stopped, optionally stopping other running versions
 * first, then clears the services cache.
 */
using Cake.Frosting;
using Telbezo.Deploy;

namespace Deploy;

[TaskName("Start")]
public class StartTask : AsyncFrostingTask<DeployContext>
{
    public override async Task RunAsync(DeployContext context)
    {
        var stopOther = context.Arguments.HasArgument("stopOther");
        var serviceName = StatusTask.GetServiceName(context);
        // With --stopOther, other running versions are stopped first, except when the target is
        // the deploy worker service.
        if (stopOther && !serviceName.Contains("Telbezo.Deploy.Worker"))
        {
            await new StopOtherTask().RunAsync(context);
        }
        var (_, state, _, _, _) = await StatusTask.GetStatusInfo(context);
        if (state == Telbezo.Deploy.Worker.WindowsService.ServiceState.Stopped)
        {
            await context.GetServiceAbstraction().StartService(serviceName);
        }

        context.ClearServicesCache();
    }
}
