/*
 * Holds a chi-squared error together with its parameter count and degrees of freedom, all NaN
 * until they are set.
 */
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.Execution
{
    public class Chi2
    {
        public double Error { get; set; } = double.NaN;
        public double Parameters { get; set; } = double.NaN;
        public double DegreesOfFreedom { get; set; } = double.NaN;

        /// <summary>
        /// NotApplicable only when DegreesOfFreedom is a number below 1 (e.g. 0); NaN or 1 and
        /// above give NotDetermined.
        /// </summary>
        public MissingValueType MissingValueType => !((double.IsNaN(DegreesOfFreedom)) || DegreesOfFreedom >= 1) ? MissingValueType.NotApplicable : MissingValueType.NotDetermined;

        public Chi2() 
        { 
        }
    }
}
