namespace Com.Norritor.Cake.CakeApp.Execution
{
    /// <summary>
    /// Marks results that carry fit statistics (the whole fit and each compartment).
    /// </summary>
    public interface IResultsWithStatistics
    {
    }
}
