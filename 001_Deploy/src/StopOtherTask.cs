/*
 * Stops running services of the same profile and display name that are other versions of the
 * artifact in this executable's directory, then clears the services cache. A directory that lacks
 * a display name or profile is rejected with an error.
 */
using Cake.Common.Diagnostics;
using Cake.Frosting;
using Telbezo.Deploy;
using Telbezo.Deploy.Helper;
using Telbezo.Deploy.Worker.WindowsService;

namespace Deploy;

[TaskName("StopOther")]
public class StopOtherTask : AsyncFrostingTask<DeployContext>
{
    public override async Task RunAsync(DeployContext context)
    {
        var dir = new DirectoryInfo(context.GetServiceExecutable());
        var artifactDir = dir.ParseDirectory();
        if (string.IsNullOrEmpty(artifactDir.DisplayName) || string.IsNullOrEmpty(artifactDir.Profile))
        {
            context.Error("Verzeichnis ist ungültig: {0}", dir);
            return;
        }

        // Only services in the Running state are collected into the list of candidates to stop.
        var serviceList = (await context.GetTdServices(artifactDir.Profile, artifactDir.DisplayName, "*", artifactDir.Canary)).Where(x => x.state == ServiceState.Running).Select(x => x.serviceName).ToList();
        foreach (var item in serviceList)
        {
            var servicePart = item.ParseArtifactName();
            var sv = servicePart.Version;

            // Skips the service with this directory's version and any service whose canary value
            // differs, so only other versions with the same canary value are stopped.
            if (servicePart.Canary != artifactDir.Canary || sv == artifactDir.Version)
            {
                continue;
            }

            await context.GetServiceAbstraction().StopService(item);
        }

        context.ClearServicesCache();
    }
}
