/*
 * Reports a service's state and listening ports, plus CPU and private memory when asked. It also
 * supplies the name and status lookups that the other tasks reuse. GetStatusInfo parses the base
 * directory into artifact parts and picks the matching entry from the cached service list for that
 * profile. Ports and counters are fetched only once a service is found. Lookups go through
 * per-context caches, so tasks that change a service clear the cache afterwards.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Cake.Common.Diagnostics;
using Cake.Core;
using Cake.Core.Diagnostics;
using Cake.Frosting;
using Telbezo.Deploy;
using Telbezo.Deploy.Abstractions;
using Telbezo.Deploy.Helper;
using Telbezo.Deploy.Worker.WindowsService;

namespace Deploy;

[TaskName("Status")]
public class StatusTask : AsyncFrostingTask<DeployContext>
{
    public override async Task RunAsync(DeployContext context)
    {
        var (serviceName, state, ports, cpu, mem) = await GetStatusInfo(context);

        context.Verbose(string.IsNullOrEmpty(serviceName) ? "no service found" : "service found");

        // GetStatusInfo is called without options here, so CPU and memory stay 0 and are not
        // printed. A typical line is "Status: Running MySvc (5000,5001)".
        var sb = new System.Text.StringBuilder();
        sb.Append($"Status: {state} ");
        if (!string.IsNullOrEmpty(serviceName))
        {
            sb.Append($"{serviceName} ");
            if (ports.Length > 0)
            {
                sb.Append($"({string.Join(",", ports)}) ");
            }
            if (cpu != 0 || mem != 0)
            {
                sb.Append($"{cpu}% ");
                sb.Append($"{mem}MB ");
            }
        }
        context.Information(sb.ToString().TrimEnd());
    }

    /// <summary>
    /// An explicit --serviceName argument wins; otherwise the name is built from the parsed
    /// directory parts. Returns an empty string after logging an error when the directory lacks a
    /// display name or profile.
    /// </summary>
    internal static string GetServiceName(DeployContext context)
    {
        var dir = new DirectoryInfo(context.GetServiceExecutable());
        var artifactDir = dir.ParseDirectory();
        if (string.IsNullOrEmpty(artifactDir.DisplayName) || string.IsNullOrEmpty(artifactDir.Profile))
        {
            context.Error("Verzeichnis ist ungültig: {0}", dir);
            return string.Empty;
        }

        var serviceName = context.Arguments.GetArgument("serviceName");
        serviceName = string.IsNullOrEmpty(serviceName) ? artifactDir.GetName() : serviceName;

        return serviceName;
    }

    /// <summary>
    /// Uses options.ServiceBaseDir if set, else the context's base directory. When no service
    /// matches, ports stay empty and cpu and mem stay 0.
    /// </summary>
    internal static async Task<(string serviceName, ServiceState state, string[] ports, double cpu, double mem)> GetStatusInfo(DeployContext context, StatusOptions? options = null)
    {
        var dir = options?.ServiceBaseDir ?? new DirectoryInfo(context.GetServiceBaseDir().FullPath);
        var info = dir.ParseDirectory();
        var artifactName = info.GetName();

        context.Verbose("looking for service '{0}' ({1}).", info.DisplayName, info.Version);

        // Matches the artifact name case-insensitively and prefers a Running entry when several
        // services share that name.
        var service = (await context.GetAllServicesCached(info.Profile)).Where(x => artifactName.Equals(x.Item2, StringComparison.OrdinalIgnoreCase)).OrderBy(x => x.state == ServiceState.Running ? 0 : 1).FirstOrDefault();

        var serviceName = service.serviceName;
        var state = service.state;

        context.Verbose("got service '{0}', state is ({1}).", info.DisplayName, state);

        var ports = Array.Empty<string>();
        var processName = string.Empty;
        double cpu = 0;
        double mem = 0;
        var collectCpu = options?.WithCpu ?? false;
        // CPU and memory are sampled only when requested and only on Windows.
        collectCpu = collectCpu && RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
        PerformanceCounter? cpuCounter = null;
        if (!string.IsNullOrEmpty(serviceName))
        {
            if (collectCpu)
            {
                context.Debug("With PerformanceCounter");
                ISystemServiceAbstraction serviceAbstraction = context.GetServiceAbstraction();
                new PerformanceCounterCategory("Process");

                var pid = await serviceAbstraction.GetProcessId(serviceName);
                if (pid > 0)
                {
                    var proc = Process.GetProcessById(pid);
                    processName = proc.ProcessName;
                    var runningInstancesWithSameName = Process.GetProcessesByName(processName);
                    // Process counters are addressed by process name, so they are used only when
                    // exactly one process has that name; with more, the instance would be
                    // ambiguous.
                    collectCpu = runningInstancesWithSameName.Length == 1;
                    if (collectCpu)
                    {
                        try
                        {
                            cpuCounter = new PerformanceCounter("Process", "% Processor Time", processName);
                            // The first NextValue of a rate counter is only a baseline. The real
                            // reading is taken after the port lookup, which gives the counter an
                            // interval to measure.
                            cpuCounter.NextValue();
                        }
                        catch (Exception ex)
                        {
                            context.Log.Information("cpuCounter failed: " + ex.Message);
                            cpuCounter?.Dispose();
                            cpuCounter = null;
                        }
                    }
                }
            }
            if (state == ServiceState.Running)
            {
                ports = await context.GetServicePortsCached(serviceName);
            }
            if (cpuCounter != null)
            {
                // % Processor Time sums across cores, so it is divided by the core count; for
                // example, 150 on 4 cores gives 37.5.
                cpu = Math.Round(cpuCounter.NextValue() / Environment.ProcessorCount, 2);
                if (cpu != 0)
                {
                    context.Debug("With PerformanceCounter {0}", cpu);
                }

                cpuCounter.Dispose();
            }

            if (collectCpu && !string.IsNullOrEmpty(processName))
            {
                if (options?.WithCpu ?? false)
                {
                    try
                    {
                        // The '\Process(_Total)\Working Set' counter represents private, shareable, and mapped memory.
                        using var memCounter = new PerformanceCounter("Process", "Working Set - Private", processName);
                        mem = memCounter.NextValue(); // get initial value from the counter... only works the 2nd time, but before WaitForExit and after...
                        // Converts bytes to MB rounded to two places; for example, 125829120 bytes
                        // gives 120.
                        mem = Math.Round(memCounter.NextValue() / (1024f * 1024), 2);
                    }
                    catch (Exception ex)
                    {
                        context.Log.Information("memCounter failed: " + ex.Message);
                    }
                }
            }
        }
        return (serviceName, state, ports, cpu, mem);
    }

    /// <summary>
    /// Optional inputs to GetStatusInfo: WithCpu turns on CPU and memory sampling, and
    /// ServiceBaseDir replaces the context's base directory.
    /// </summary>
    public class StatusOptions
    {
        public bool WithCpu { get; set; } = false;

        public DirectoryInfo? ServiceBaseDir { get; set; }
    }
}
