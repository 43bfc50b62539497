namespace Com.Norritor.Cake.CakeApp.Execution
{
    /// <summary>
    /// Raised by a <see cref="FitRunner"/> when a fit step starts or completes.
    /// </summary>
    public delegate void FitRunnerStepEventHandler(FitRunner source, FitStepIdentifier step);
}
