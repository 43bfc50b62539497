using Cake.Core;
using Cake.Core.IO;
using Deploy;
using Telbezo.Deploy.Abstractions;
using Telbezo.Deploy.Helper;
using Telbezo.Deploy.Worker.WindowsService;

namespace Telbezo.Deploy
{
    /// <summary>
    /// Cake aliases of the deploy tool: the service of the current artifact folder, its
    /// installation and state, and running processes.
    /// </summary>
    public static class DeployAliases
    {
        private static readonly Dictionary<string, List<(string serviceName, string displayName, ServiceState state)>> ServicesCache = new(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, string[]> PortsCache = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The service implementation of the running operating system.
        /// </summary>
        public static ISystemServiceAbstraction GetServiceAbstraction(this ICakeContext context)
        {
            return GetService(context);
        }

        /// <summary>
        /// The artifact folder of the service: "--serviceBaseDir" or else the folder the deploy
        /// tool runs from (it is shipped inside the artifact folder).
        /// </summary>
        public static DirectoryPath GetServiceBaseDir(this ICakeContext context)
        {
            var dir = context.Arguments.HasArgument("serviceBaseDir") ? context.Arguments.GetArgument("serviceBaseDir") : null;
            return new DirectoryPath(string.IsNullOrEmpty(dir) ? AppContext.BaseDirectory : dir).MakeAbsolute(context.Environment);
        }

        /// <summary>
        /// The account the service runs as, from "--username" and "--password"; empty means the
        /// default account.
        /// </summary>
        public static (string username, string password) GetUsernameAndPassword(this ICakeContext context)
        {
            return (GetArgument(context, "username"), GetArgument(context, "password"));
        }

        /// <summary>
        /// Installs (or updates) the service for the executable; its display name is the artifact
        /// name of the executable's folder. With stopOther the running services of other versions
        /// of the same profile and name stop.
        /// </summary>
        public static async Task InstallTdService(this ICakeContext context, string executable, string serviceName, bool stopOther, string? username, string? password, bool start)
        {
            var service = GetService(context);
            var info = new DirectoryInfo(executable).ParseDirectory();
            var displayName = info.GetName();

            Cake.Common.Diagnostics.LoggingAliases.Information(context, "installing service {0} ({1})", serviceName, displayName);
            await service.InstallService(executable, serviceName, displayName, username, password);

            if (stopOther)
            {
                ClearServicesCache(context);
                var others = (await GetTdServices(context, info.Profile, info.DisplayName, "*", info.Canary))
                    .Where(x => x.state == ServiceState.Running && !string.Equals(x.serviceName, serviceName, StringComparison.OrdinalIgnoreCase) && x.displayName.ParseArtifactName().Version != info.Version);
                foreach (var other in others)
                {
                    await service.StopService(other.serviceName);
                }
            }

            if (start)
            {
                await service.StartService(serviceName);
            }
        }

        public static void ClearServicesCache(this ICakeContext context)
        {
            ServicesCache.Clear();
            PortsCache.Clear();
        }

        /// <summary>
        /// Services whose display name is an artifact name of the profile.
        /// </summary>
        public static async Task<IEnumerable<(string serviceName, string displayName, ServiceState state)>> GetAllServicesCached(this ICakeContext context, string profile)
        {
            if (!ServicesCache.TryGetValue(profile, out var services))
            {
                services = (await GetService(context).GetServices())
                    .Where(x => string.Equals(x.displayName.ParseArtifactName().Profile, profile, StringComparison.OrdinalIgnoreCase))
                    .ToList();
                ServicesCache[profile] = services;
            }
            return services;
        }

        /// <summary>
        /// Services of the profile with the display name and canary flag, whose version matches
        /// the pattern ("*" and "?" as wildcards).
        /// </summary>
        public static async Task<IEnumerable<(string serviceName, string displayName, ServiceState state)>> GetTdServices(this ICakeContext context, string profile, string displayName, string versionPattern, bool canary)
        {
            var pattern = "^" + System.Text.RegularExpressions.Regex.Escape(versionPattern).Replace("\\*", ".*").Replace("\\?", ".") + "$";
            return (await GetAllServicesCached(context, profile)).Where(x =>
            {
                var info = x.displayName.ParseArtifactName();
                return string.Equals(info.DisplayName, displayName, StringComparison.OrdinalIgnoreCase)
                    && info.Canary == canary
                    && System.Text.RegularExpressions.Regex.IsMatch(info.Version, pattern);
            }).ToList();
        }

        public static async Task<string[]> GetServicePortsCached(this ICakeContext context, string serviceName)
        {
            if (!PortsCache.TryGetValue(serviceName, out var ports))
            {
                ports = await GetService(context).GetPorts(serviceName);
                PortsCache[serviceName] = ports;
            }
            return ports;
        }

        public static Task<(bool success, string stdOut, string stdErr)> RunProcess(this ICakeContext context, RunProcessConfig config)
        {
            return new ExecuteStrategy(new CakeLoggerWrapper(context)).RunProcess(config);
        }

        private static SystemServiceAbstraction GetService(ICakeContext context)
        {
            var logger = new CakeLoggerWrapper(context);
            return OperatingSystem.IsWindows() ? new WindowsServiceAbstraction(logger) : new LinuxServiceAbstraction(logger);
        }

        private static string GetArgument(ICakeContext context, string name)
        {
            return context.Arguments.HasArgument(name) ? context.Arguments.GetArgument(name) ?? string.Empty : string.Empty;
        }
    }
}
