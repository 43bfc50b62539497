/*
 * Installs the service from the current executable directory under the resolved service name and
 * credentials. It then clears the services cache so that later status lookups query the services
 * again.
 */
using Cake.Common.Diagnostics;
using Cake.Frosting;
using Telbezo.Deploy;

namespace Deploy;

[TaskName("Deploy")]
public class DeployTask : AsyncFrostingTask<DeployContext>
{
    public override async Task RunAsync(DeployContext context)
    {
        context.Information("Version {0}", GetType().Assembly.GetName().Version?.ToString());

        var serviceName = StatusTask.GetServiceName(context);
        // An empty name means the directory did not parse into a display name and profile;
        // GetServiceName has already logged the error.
        if (string.IsNullOrEmpty(serviceName))
        {
            context.Error("Could not determine the name of the service!");
            return;
        }
        context.Debug("using Servicename '{0}'", serviceName);
        var (username, pass) = context.GetUsernameAndPassword();
        if (!string.IsNullOrEmpty(username))
        {
            context.Verbose("using user '{0}'", string.IsNullOrEmpty(username) ? "default" : username);
        }
        var stopOther = context.Arguments.HasArgument("stopOther");
        // Stopping other versions is switched off when the target is the deploy worker service
        // itself.
        if (stopOther && serviceName.Contains("Telbezo.Deploy.Worker"))
        {
            // should not happen on normal deployment
            context.Warning("Telbezo.Deploy.Worker should not contain stopOther!");
            stopOther = false;
        }
        var skipStart = context.Arguments.HasArgument("skipStart");
        // The service is started after install unless skipStart is passed.
        await context.InstallTdService(context.GetServiceExecutable(), serviceName, stopOther, username, pass, !skipStart);

        context.ClearServicesCache();
    }
}
