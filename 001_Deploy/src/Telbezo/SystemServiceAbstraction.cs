using Microsoft.Extensions.Logging;
using Telbezo.Deploy.Worker.WindowsService;

namespace Telbezo.Deploy.Abstractions
{
    /// <summary>
    /// What both service implementations share. Besides the interface it lists, installs and
    /// inspects services for the Cake aliases.
    /// </summary>
    public abstract class SystemServiceAbstraction : ISystemServiceAbstraction
    {
        /// <summary>
        /// Setting that points the hosts tasks at another hosts file.
        /// </summary>
        public const string HostsFileVariable = "DEPLOY_HOSTS_FILE";

        protected SystemServiceAbstraction(ILogger logger)
        {
            Logger = logger;
        }

        protected ILogger Logger { get; }

        public abstract Task StartService(string serviceName);

        public abstract Task StopService(string serviceName);

        public abstract Task RestartService(string serviceName);

        public abstract Task<int> GetProcessId(string serviceName);

        /// <summary>
        /// All services with their display names and states.
        /// </summary>
        public abstract Task<List<(string serviceName, string displayName, ServiceState state)>> GetServices();

        /// <summary>
        /// Creates or updates the service so that it runs the executable, starting with the system.
        /// </summary>
        public abstract Task InstallService(string executable, string serviceName, string displayName, string? username, string? password);

        /// <summary>
        /// TCP ports the service's process listens on.
        /// </summary>
        public abstract Task<string[]> GetPorts(string serviceName);

        protected abstract string DefaultHostsFilename { get; }

        public Task<bool> IsElevated()
        {
            return Task.FromResult(Environment.IsPrivilegedProcess);
        }

        public Task<string> GetHostsFilename()
        {
            var hosts = Environment.GetEnvironmentVariable(HostsFileVariable);
            return Task.FromResult(string.IsNullOrEmpty(hosts) ? DefaultHostsFilename : hosts);
        }

        /// <summary>
        /// Runs a command and returns its stdout; a failure is logged as an error.
        /// </summary>
        protected async Task<(bool success, string output)> Run(string fileName, string arguments)
        {
            var (success, stdOut, stdErr) = await new ExecuteStrategy(Logger).RunProcess(new RunProcessConfig(fileName, arguments) { ReturnMessages = true });
            if (!success)
            {
                Logger.LogError("{0} {1} failed: {2}", fileName, arguments, (stdErr + stdOut).Trim());
            }
            return (success, stdOut);
        }
    }
}
