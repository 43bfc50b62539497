/*
 * Controls Windows services by running sc.exe and reading its text output, and finds a service's
 * listening TCP ports through netstat. Start, stop and restart each issue one sc.exe command.
 * GetProcessId parses the PID from "queryex", and GetPorts then keeps only the netstat rows owned
 * by that PID. GetServices walks the "query" output block by block. InstallService first probes
 * with "sc query" to choose between updating and creating the service.
 */
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging;
using Telbezo.Deploy.Worker.WindowsService;

namespace Telbezo.Deploy.Abstractions
{
    /// <summary>
    /// Windows service control manager, driven through sc.exe; ports come from netstat.
    /// </summary>
    public class WindowsServiceAbstraction : SystemServiceAbstraction
    {
        public WindowsServiceAbstraction(ILogger logger) : base(logger)
        {
        }

        /// <summary>
        /// Built from the System special folder plus drivers\etc\hosts.
        /// </summary>
        protected override string DefaultHostsFilename => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "drivers", "etc", "hosts");

        public override async Task StartService(string serviceName)
        {
            Logger.LogInformation("starting {0}", serviceName);
            // The name is quoted so a name with spaces reaches sc.exe as one argument; the success
            // flag from Run is not checked here.
            await Run("sc.exe", $"start \"{serviceName}\"");
        }

        public override async Task StopService(string serviceName)
        {
            Logger.LogInformation("stopping {0}", serviceName);
            await Run("sc.exe", $"stop \"{serviceName}\"");
        }

        /// <summary>
        /// The service control manager has no restart: the service is only asked to stop. On
        /// Windows, Restart and Restart2 go through RestartTask, which waits for Stopped and
        /// starts it again.
        /// </summary>
        public override async Task RestartService(string serviceName)
        {
            Logger.LogInformation("restarting {0}", serviceName);
            await Run("sc.exe", $"stop \"{serviceName}\"");
        }

        public override async Task<int> GetProcessId(string serviceName)
        {
            var (_, output) = await Run("sc.exe", $"queryex \"{serviceName}\"");
            // Multiline lets ^ match at every line start, so the PID line is found anywhere in the
            // output; for example "  PID : 1234" gives 1234.
            var match = Regex.Match(output, @"^\s*PID\s*:\s*(\d+)", RegexOptions.Multiline);
            // 0 stands for "no PID found", which GetPorts treats as "no process".
            return match.Success ? int.Parse(match.Groups[1].Value) : 0;
        }

        public override async Task<List<(string serviceName, string displayName, ServiceState state)>> GetServices()
        {
            var services = new List<(string, string, ServiceState)>();
            // sc.exe needs the space after each "=", so "type= service" cannot be written as
            // "type=service".
            var (success, output) = await Run("sc.exe", "query type= service state= all");
            if (!success)
            {
                // A failed query gives an empty list rather than an exception.
                return services;
            }

            // Blocks of "SERVICE_NAME: x", "DISPLAY_NAME: y", "STATE : 4  RUNNING", ...
            string? name = null;
            string displayName = string.Empty;
            // TrimEntries strips the indentation and any trailing \r, so the StartsWith checks
            // match.
            foreach (var line in output.Split('\n', StringSplitOptions.TrimEntries))
            {
                if (line.StartsWith("SERVICE_NAME:"))
                {
                    name = line["SERVICE_NAME:".Length..].Trim();
                    // Reset so that a block without a DISPLAY_NAME line does not inherit the
                    // previous service's name.
                    displayName = string.Empty;
                }
                else if (line.StartsWith("DISPLAY_NAME:"))
                {
                    displayName = line["DISPLAY_NAME:".Length..].Trim();
                }
                else if (name != null && line.StartsWith("STATE"))
                {
                    // Takes the first number after a colon; for example "STATE : 4  RUNNING" gives
                    // 4.
                    var match = Regex.Match(line, @":\s*(\d+)");
                    // A STATE line without a number counts as code 1, which maps to Stopped.
                    var code = match.Success ? int.Parse(match.Groups[1].Value) : 1;
                    // SCM codes run from 1 (STOPPED) to 7 (PAUSED) in the order of ServiceState.
                    var state = code is >= 1 and <= 7 ? (ServiceState)(code - 1) : ServiceState.Stopped;
                    services.Add((name, displayName, state));
                    // A service is added only when a STATE line follows its SERVICE_NAME; clearing
                    // the name makes any later stray STATE line be ignored.
                    name = null;
                }
            }
            return services;
        }

        public override async Task InstallService(string executable, string serviceName, string displayName, string? username, string? password)
        {
            // The "sc query" succeeds only for an existing service, which decides between "config"
            // and "create" below.
            var (exists, _, _) = await new ExecuteStrategy(Logger).RunProcess(new RunProcessConfig("sc.exe", $"query \"{serviceName}\"") { ReturnMessages = true });
            // The escaped inner quotes keep an executable path with spaces quoted inside binPath.
            var arguments = $"\"{serviceName}\" binPath= \"\\\"{executable}\\\"\" DisplayName= \"{displayName}\" start= auto";
            if (!string.IsNullOrEmpty(username))
            {
                // The account is set only when a username is given; a null password interpolates
                // as an empty string.
                arguments += $" obj= \"{username}\" password= \"{password}\"";
            }
            Logger.LogDebug("{0} service {1}", exists ? "updating" : "creating", serviceName);
            await Run("sc.exe", (exists ? "config " : "create ") + arguments);
        }

        public override async Task<string[]> GetPorts(string serviceName)
        {
            var pid = await GetProcessId(serviceName);
            // No PID means no running process, so there are no ports.
            if (pid <= 0)
            {
                return [];
            }

            // Lines look like: TCP 0.0.0.0:5000 0.0.0.0:0 LISTENING 1234
            var (_, output) = await Run("netstat", "-ano -p TCP");
            // Only 5-field LISTENING rows for this PID are kept. The port is taken after the last
            // colon, so "[::]:5000" gives 5000. Distinct merges a port that appears on both IPv4
            // and IPv6 rows.
            return output.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                         .Select(x => x.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                         .Where(x => x.Length == 5 && x[3] == "LISTENING" && x[4] == pid.ToString())
                         .Select(x => x[1][(x[1].LastIndexOf(':') + 1)..])
                         .Distinct()
                         .ToArray();
        }
    }
}
