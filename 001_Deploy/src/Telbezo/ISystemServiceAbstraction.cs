namespace Telbezo.Deploy.Abstractions
{
    /// <summary>
    /// Controls the services of the operating system the deploy tool runs on.
    /// </summary>
    public interface ISystemServiceAbstraction
    {
        Task StartService(string serviceName);

        Task StopService(string serviceName);

        Task RestartService(string serviceName);

        Task<bool> IsElevated();

        Task<string> GetHostsFilename();

        /// <summary>
        /// Process id of the running service, or 0 when it has none.
        /// </summary>
        Task<int> GetProcessId(string serviceName);
    }
}
