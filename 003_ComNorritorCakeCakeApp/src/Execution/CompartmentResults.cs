/*
 * Collects the fit output for one compartment: the time, observed, fitted, residual and modelled
 * series, together with decay times, goodness-of-fit statistics and a Chi2 record.
 */
namespace Com.Norritor.Cake.CakeApp.Execution
{
    public class CompartmentResults : IResultsWithStatistics
    {
        public string Name { get; private set; }
        public string ExportName { get; private set; }
        public bool Completed { get; set; }
        public List<double> Times { get; private set; }
        public List<double> Observed { get; private set; }
        public List<double> Fitted { get; private set; }
        public List<double> Residuals { get; private set; }
        public Chi2 Chi2 { get; set; }
        public double Dt50 { get; set; }
        public double Dt90 { get; set; }

        public double Dt50K1 { get; set; }

        public double Dt50K2 { get; set; }

        public double Dist50 { get; set; } = double.NaN;
        public double Dist90 { get; set; } = double.NaN;
        public double ObservedPredictedR2 { get; set; }
        public double ModelEfficiency { get; set; }
        public List<double> Modelled { get; private set; }
        /// <summary>
        /// True for a compartment that has no observed values.
        /// </summary>
        public bool IsGhostCompartment { get { return !Observed.Any(); } }

        public CompartmentResults(string name, string exportName)
        {
            Name = name;
            ExportName = exportName;
            Completed = false;
            Times = new List<double>();
            Observed = new List<double>();
            Fitted = new List<double>();
            Residuals = new List<double>();
            Modelled = new List<double>();
            // Decay times start as NaN so that an unset value is not mistaken for zero; Dist50 and
            // Dist90 are already NaN from their initializers.
            Dt50K1 = Dt50K2 = Dt90 = Dt50 = double.NaN;
            Chi2 = new Chi2();
        }
    }
}
