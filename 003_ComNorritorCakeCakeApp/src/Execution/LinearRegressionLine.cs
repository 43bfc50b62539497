using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.Execution
{
    /// <summary>
    /// The least-squares straight line y = Gradient * x + Intercept through a set of points.
    /// </summary>
    public class LinearRegressionLine
    {
        public LinearRegressionLine(IEnumerable<PointD> points)
        {
            var list = points.ToList();
            var meanX = list.Average(p => p.X);
            var meanY = list.Average(p => p.Y);
            var sxy = list.Sum(p => (p.X - meanX) * (p.Y - meanY));
            var sxx = list.Sum(p => (p.X - meanX) * (p.X - meanX));
            Gradient = sxy / sxx;
            Intercept = meanY - Gradient * meanX;
        }

        public double Gradient { get; }

        public double Intercept { get; }

        public double Evaluate(double x) => Gradient * x + Intercept;

        /// <summary>
        /// The x at which the line reaches y.
        /// </summary>
        public double InverseEvaluate(double y) => (y - Intercept) / Gradient;
    }
}
