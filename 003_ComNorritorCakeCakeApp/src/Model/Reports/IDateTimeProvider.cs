namespace Com.Norritor.Cake.CakeApp.Model.Reports
{
    /// <summary>
    /// Supplies the time stamp written into reports.
    /// </summary>
    public interface IDateTimeProvider
    {
        DateTime GetCurrentDateTime();
    }
}
