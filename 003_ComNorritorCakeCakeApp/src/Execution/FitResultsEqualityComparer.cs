/*
 * Treats two fit results as equal when their names and MCMC seeds match and their original data
 * sets match both by name and by Equals. Missing data on both sides counts as a match. The hash is
 * built from the same four values, with zero standing in for missing data.
 */
using System;
using System.Collections.Generic;
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.Execution
{
    public class FitResultsEqualityComparer : IEqualityComparer<FitResults>
    {
        public bool Equals(FitResults x, FitResults y)
        {
            // Exactly one side lacking data means unequal; both lacking data falls through and
            // compares name and seed only.
            if ((x.OriginalData == null && y.OriginalData != null) ||
                (y.OriginalData == null && x.OriginalData != null))
            {
                return false;
            }

            // Names are compared culture-invariantly. The check above guarantees that y's data is
            // present whenever x's is, so y.OriginalData is only dereferenced when it exists.
            return x.Name.Equals(y.Name, StringComparison.InvariantCulture) &&
                (x.OriginalData == null || x.OriginalData.Name.Equals(y.OriginalData.Name, StringComparison.InvariantCulture)) &&
                x.MCMCSeed == y.MCMCSeed &&
                (x.OriginalData == null || x.OriginalData.Equals(y.OriginalData));
        }

        public int GetHashCode(FitResults fitResults)
        {
            unchecked
            {
                // Starts at 17 and multiplies by 23 before adding each field, inside unchecked, so
                // overflow wraps instead of throwing. For example, a name hash of 5 gives 17 * 23
                // + 5 = 396 after the first step.
                int hashCode = 17;
                hashCode = (hashCode * 23) + fitResults.Name.GetHashCode();
                hashCode = (hashCode * 23) + (fitResults.OriginalData == null ? 0 : fitResults.OriginalData.Name.GetHashCode());
                hashCode = (hashCode * 23) + fitResults.MCMCSeed.GetHashCode();
                hashCode = (hashCode * 23) + (fitResults.OriginalData == null ? 0 : fitResults.OriginalData.GetHashCode());
                return hashCode;
            }
        }
    }
}
