using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.Execution
{
    /// <summary>
    /// Estimates start values from the observed parent data.
    /// </summary>
    public interface IParameterEstimator
    {
        double FindEstimatedIoreExponent(IEnumerable<PointD> observations);

        double FindEstimatedHockeyStickBreakPoint(IEnumerable<PointD> observations);
    }
}
