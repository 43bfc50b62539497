/*
 * Pairs a fit sequence identifier with one fit step, both settable.
 */
namespace Com.Norritor.Cake.CakeApp.Execution
{
    public class FitStepIdentifier
    {
        public FitSequenceIdentifier Id { get; set; }
        public FitStep Step { get; set; }
    }
}
