/*
 * Removes the private-key access of a service's virtual account for the certificate named by
 * --thumb, on Windows only. The identity is always derived from the name parsed out of the service
 * base directory. No identityName or serviceName argument is read here.
 */
using System.Runtime.InteropServices;
using Cake.Common.Diagnostics;
using Cake.Core;
using Cake.Frosting;
using Microsoft.Extensions.Logging.Abstractions;
using Telbezo.Deploy;
using Telbezo.Deploy.Helper;

namespace Deploy;

[TaskName("RevokePrivateKeyAccessForService")]
public class RevokePrivateKeyAccessForService : FrostingTask<DeployContext>
{
    public override void Run(DeployContext context)
    {
        // Non-Windows platforms only get a warning and the task returns.
        if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            context.Warning("Not implemented: SetPrivateKeyAccess");
            return;
        }
        var strat = new PrivateKeyPermissionStrategy(new CakeLoggerWrapper(context));
        var thumbprint = context.Arguments.GetArgument("thumb");
        if (string.IsNullOrEmpty(thumbprint))
        {
            context.Error("Thumbprint of certificate has to be provided as '--thumb'");
            return;
        }

        // search service profile
        var artifactDir = new DirectoryInfo(context.GetServiceBaseDir().FullPath).ParseDirectory();
        var serviceName = RegexHelpers.GetName(artifactDir.Item1, artifactDir.Item2, artifactDir.Item3, artifactDir.Item4, artifactDir.Item5, artifactDir.Item6, "");

        // The identity is the service's virtual account: NT SERVICE\ followed by the parsed name.
        var value = $"NT SERVICE\\" + serviceName;

        strat.Revoke(thumbprint, value);
    }
}
