namespace Telbezo.Deploy.Worker.WindowsService
{
    /// <summary>
    /// State of an installed service, named after the service control manager states. Linux
    /// services report through the same values. Stopped is the zero value, so a service that was
    /// not found reads as stopped.
    /// </summary>
    public enum ServiceState
    {
        Stopped,
        StartPending,
        StopPending,
        Running,
        ContinuePending,
        PausePending,
        Paused,
    }
}
