/*
 * Holds a fixed set of flags that pick solver and model choices for a fit step and record which
 * preparation steps were already done.
 */
namespace Com.Norritor.Cake.CakeApp.Execution
{
    public class FitStepOptions
    {
        /// <summary>
        /// The three "Did" flags default to false, so a caller passing only the two required flags
        /// records no earlier work.
        /// </summary>
        public FitStepOptions(bool useExtraSolver, bool useFomcModelForIoreFit,
            bool didUseFomcFittedMeansForIoreInitials = false, bool didUseExtraSolverWhenFittingPrecursorModel=false,
            bool didNormaliseFlowFractionsAlready = false)
        {
            UseExtraSolver = useExtraSolver;
            UseFomcModelForIoreFit = useFomcModelForIoreFit;
            DidUseFomcFittedMeansForIoreInitials = didUseFomcFittedMeansForIoreInitials;
            DidUseExtraSolverWhenFittingPrecursorModel = didUseExtraSolverWhenFittingPrecursorModel;
            DidNormaliseFlowFractionsAlready = didNormaliseFlowFractionsAlready;
        }

        /// <summary>
        /// Leaves every flag false; the properties are get-only, so they can only be set through a
        /// constructor.
        /// </summary>
        private FitStepOptions()
        { }

        public bool UseExtraSolver { get; }
        public bool UseFomcModelForIoreFit { get; }
        public bool DidUseFomcFittedMeansForIoreInitials { get; }
        public bool DidUseExtraSolverWhenFittingPrecursorModel { get; }
        public bool DidNormaliseFlowFractionsAlready { get; }
    }
}
