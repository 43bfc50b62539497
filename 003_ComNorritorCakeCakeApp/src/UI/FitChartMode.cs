namespace Com.Norritor.Cake.CakeApp.UI
{
    /// <summary>
    /// What a fit chart plots. The values index FitChart's series-per-compartment table.
    /// </summary>
    public enum FitChartMode
    {
        /// <summary>
        /// Observed points and the fitted curve: two series per compartment.
        /// </summary>
        ObservedAndFit = 0,

        /// <summary>
        /// Residuals only: one series per compartment.
        /// </summary>
        Residuals = 1,

        /// <summary>
        /// The name PiiFitChart uses for the two-series-per-compartment layout, that is the
        /// observed and fitted curves.
        /// </summary>
        AllCurves = ObservedAndFit
    }
}
