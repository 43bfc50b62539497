using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.DataBinding
{
    /// <summary>
    /// Utility class containing functions for analyzing the relationship between
    /// completed fits and the current model state.
    /// </summary>
    public static class TopologyFitMatcher
    {
        /// <summary>
        /// Determines whether or not the structure of a given whole model tree
        /// completely matches the topology associated with a given set of fitsteps.
        /// </summary>
        public static bool FitSequenceMatchesCurrentTopology(
            CompletedFitSequence completedFitSequence,
            Compartment currentParentCompartment)
        {
            if (completedFitSequence?.InitialModelState == null)
            {
                return false;
            }
            List<Compartment> originalFlattenedTree =
                completedFitSequence.InitialModelState.FlattenedTree;

            if (currentParentCompartment is null || originalFlattenedTree == null)
            {
                return false;
            }

            List<Compartment> currentFlattenedTree = currentParentCompartment.FlattenedTree;

            List<Compartment> fitSequenceCompartments =
                completedFitSequence.InitialModelState.FlattenedTree;
            
            // Do ultimate check on each pair of corresponding current and fit sequence compartments
            if (currentFlattenedTree.Count != fitSequenceCompartments.Count
                || currentFlattenedTree.Any(x =>
                        !fitSequenceCompartments.Any(y => y.Name == x.Name)))
            {
                return false;
            }

            // Each compartment must agree with its first same-named counterpart on whether it has
            // metabolites and on the metabolite count and names.
            foreach (Compartment currentCompartment in currentFlattenedTree)
            {
                Compartment fitSequenceCompartment = fitSequenceCompartments
                    .First(x => x.Name == currentCompartment.Name);

                if (currentCompartment.HasMetabolites != fitSequenceCompartment.HasMetabolites)
                {
                    return false;
                }
                if (currentCompartment.HasMetabolites)
                {
                    if (currentCompartment.Metabolites.Count != fitSequenceCompartment.Metabolites.Count
                        || currentCompartment.Metabolites.Any(x => !fitSequenceCompartment.Metabolites.Any(y => y.Name == x.Name)))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
