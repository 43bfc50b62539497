/*
 * Stops the service, waits until it reports Stopped, then starts it and clears the services cache.
 */
using Cake.Frosting;
using Telbezo.Deploy;
using Telbezo.Deploy.Worker.WindowsService;

namespace Deploy;

[TaskName("Restart")]
public class RestartTask : AsyncFrostingTask<DeployContext>
{
    public override async Task RunAsync(DeployContext context)
    {
        var (serviceName, state, _, _, _) = await StatusTask.GetStatusInfo(context);
        var retry = 0;

        // Polls at most 10 times, sleeping 500 ms times the attempt (500, 1000 … 5000 ms, about
        // 27.5 s in all). The start call runs even if Stopped was never reached.
        while (state != ServiceState.Stopped && retry < 10)
        {
            retry++;
            if (state == ServiceState.Running)
            {
                await context.GetServiceAbstraction().StopService(serviceName);
            }
            System.Threading.Thread.Sleep(500 * retry);

            // The cache is cleared before reading the status again; otherwise the old state would
            // be returned.
            context.ClearServicesCache();
            (_, state, _, _, _) = await StatusTask.GetStatusInfo(context);
        }

        await context.GetServiceAbstraction().StartService(serviceName);

        context.ClearServicesCache();
    }
}
