/*
 * Holds a named fitted value with its sigma, t-test and 90% and 95% interval bounds.
 */
namespace Com.Norritor.Cake.CakeApp.Model.Reports
{
    internal class EstimatedValue
    {
        private double sigma;

        private double tTest;

        private double lower90Ci;
        private double upper90Ci;
        private double lower95Ci;
        private double upper95Ci;

        public string Name { get; set; }

        public double Value { get; set; }

        /// <summary>
        /// When IsImplicit is true, every statistic reads as NaN while the stored fields keep their
        /// values, so clearing the flag restores them; Name and Value are unaffected.
        /// </summary>
        public double Sigma { get => IsImplicit ? double.NaN : sigma; set => sigma = value; }

        public double TTest { get => IsImplicit ? double.NaN : tTest; set => tTest = value; }

        public double Lower90CI { get => IsImplicit ? double.NaN : lower90Ci; set => lower90Ci = value; }
        public double Upper90CI { get => IsImplicit ? double.NaN : upper90Ci; set => upper90Ci = value; }
        public double Lower95CI { get => IsImplicit ? double.NaN : lower95Ci; set => lower95Ci = value; }
        public double Upper95CI { get => IsImplicit ? double.NaN : upper95Ci; set => upper95Ci = value; }

        public bool IsImplicit { get; set; }
    }
}
