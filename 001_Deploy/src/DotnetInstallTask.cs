/*
 * Installs an ASP.NET Core runtime package with apt-get on Linux, chosen from the dotnetversion
 * argument. The version is cut down to its major number and mapped to a package name. Then apt-get
 * update and apt-get install run one after the other through the same ExecuteStrategy. Each step
 * must succeed before the next starts, and any failure is logged and ends the task without
 * throwing.
 */
using Cake.Common.Diagnostics;
using Cake.Core;
using Cake.Frosting;
using Telbezo.Deploy;

namespace Deploy
{
    [TaskName("DotnetInstall")]
    public class DotnetInstallTask : AsyncFrostingTask
    {
        public override async Task RunAsync(ICakeContext context)
        {
            if (!System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux))
            {
                context.Error("only linux is supported");
                return;
            }

            // Only the major part is kept: 8.0.1 becomes 8, and 10.0 becomes 10. A single
            // character such as 8 is left as it is.
            var version = context.Arguments.GetArgument("dotnetversion") ?? string.Empty;
            if (version.Length > 1)
            {
                version = version.Split('.')[0];
            }

            // A missing or empty argument selects 10.0. Any major number not listed maps to an
            // empty name and is rejected below.
            var packageName = version switch
            {
                "6" => "aspnetcore-runtime-6.0",
                "7" => "aspnetcore-runtime-7.0",
                "8" => "aspnetcore-runtime-8.0",
                "9" => "aspnetcore-runtime-9.0",
                "10" => "aspnetcore-runtime-10.0",
                "" => "aspnetcore-runtime-10.0",
                _ => "",
            };
            if (string.IsNullOrEmpty(packageName))
            {
                context.Error("Invalid version: " + version);
                return;
            }
            context.Information("installing " + packageName);

            var logger = new CakeLoggerWrapper(context);

            // The update runs first so that apt-get install works from refreshed package lists.
            var configUpdate = new RunProcessConfig("apt-get", "update")
            {
                ReturnMessages = true,
                SkipWaitForExit = true,
                AsSudo = true
            };
            var es = new ExecuteStrategy(logger);
            var (result, stdMsg, errorMsg) = await es.RunProcess(configUpdate);

            // A step counts as successful only when the call reports success, stderr is empty and
            // stdout is not. Text on stderr alone is enough to stop the task.
            if (!result || !string.IsNullOrEmpty(errorMsg) || string.IsNullOrEmpty(stdMsg))
            {
                context.Error($"Fehler update: " + errorMsg + stdMsg);
                return;
            }

            var configInstall = new RunProcessConfig("apt-get", "install -y " + packageName)
            {
                ReturnMessages = true,
                SkipWaitForExit = true,
                AsSudo = true
            };
            (result, stdMsg, errorMsg) = await es.RunProcess(configInstall);

            if (!result || !string.IsNullOrEmpty(errorMsg) || string.IsNullOrEmpty(stdMsg))
            {
                context.Error($"Fehler install: " + errorMsg + stdMsg);
                return;
            }

            context.Information("done");
        }
    }
}
