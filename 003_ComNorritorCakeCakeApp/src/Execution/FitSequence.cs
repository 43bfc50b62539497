using System;
using System.Collections.Generic;
using System.Linq;
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.Execution
{
    /// <summary>
    /// Fits one parent and its metabolites in stages, fixing earlier results as later compartments
    /// are added.
    /// </summary>
    public class FitSequence : AbstractFitSequence
    {
        private Compartment rootCompartment;

        public FitSequence(Compartment root)
        {
            this.rootCompartment = root;
            ConstructFitSequence();
        }

        public Compartment RootCompartment
        {
            get => rootCompartment;
            // Setting the compartment rebuilds all fit steps, so it is refused during a fit.
            set
            {
                if (Running)
                {
                    throw new InvalidOperationException("Cannot change the compartment while a fit is running");
                }

                rootCompartment = value;
                ConstructFitSequence();
            }
        }

        protected override void PrepareFitSteps()
        {
            // Walks the tree level by level: a compartment becomes eligible only once all
            // compartments that feed it have been added.
            List<Compartment> remainingCompartments = new List<Compartment> { this.rootCompartment };
            List<Compartment> alreadyAdded = new List<Compartment>();
            var allCompartments = this.rootCompartment.GetCompartmentListIncludingAllMetabolites();

            while (remainingCompartments.Any())
            {
                //Alphabetical sort of metabolites
                var list = remainingCompartments.OrderBy(x => x.Name).ToList();

                //Do invidual fits on any metabolites
                foreach (var compartment in list)
                {
                    // The first level (the root alone) gets no individual step; only the
                    // simultaneous fit below.
                    if (alreadyAdded.Any())
                    {
                        //Set all previously fitted metabolites to FIXED
                        var snippetSetting = alreadyAdded.ToDictionary(x => x.Name, x => FitState.FIXED);
                        //Set this metabolite to be fitted
                        snippetSetting.Add(compartment.Name, FitStateForCompartment(compartment, alreadyAdded.Concat(new[] { compartment })));
                        // Each newly reached compartment is fitted alone first, with everything
                        // fitted before held fixed.
                        FitSteps.Add(new FitStep(this.rootCompartment, snippetSetting, false));
                    }
                }

                //Add all metabolites that have now been done to "already added"
                alreadyAdded.AddRange(list);

                //Do simultaneous fit on all added and previously added
                var fitStep = alreadyAdded.ToDictionary(x => x.Name, x => FitStateForCompartment(x, alreadyAdded));
                // Then all compartments added so far are fitted together.
                FitSteps.Add(new FitStep(this.rootCompartment, fitStep, false));

                //Add any remaining compartments not currently done.
                remainingCompartments = allCompartments
                    .Where(x => !alreadyAdded.Contains(x)).ToList().Select(remainingCompartment =>
                            new { remainingCompartment, unfittedParents = allCompartments
                            .Where(x => x.HasMetabolites && x.Metabolites.Contains(remainingCompartment) && !alreadyAdded.Contains(x)) })
                            .Where(a => !a.unfittedParents.Any()).Select(a => a.remainingCompartment).ToList();               
            }
        }

        /// <summary>
        /// A compartment whose metabolites are none of them in the step yet sends its whole
        /// outflow to the sink; otherwise it is fitted with the metabolites that are.
        /// </summary>
        private FitState FitStateForCompartment(Compartment compartment, IEnumerable<Compartment> compartmentsInStep)
        {
            return compartment.HasMetabolites && !compartment.Metabolites.Any(compartmentsInStep.Contains)
                ? FitState.FIT_TO_SINK
                : FitState.ACTIVE;
        }

        protected override void ApplyInitialValues(int stepNumber)
        {
            // Implicit flow fractions are derived, so any initial values for them are dropped
            // before the base class applies the rest.
            var missingValues = RootCompartment.FlattenedTree
                .SelectMany(x => x.ImplicitFlowFractionsMap.Keys).Distinct();
            foreach (var missingValue in missingValues)
            {
                InitialValues.Remove(missingValue);
            }

            base.ApplyInitialValues(stepNumber);
        }
    }
}
