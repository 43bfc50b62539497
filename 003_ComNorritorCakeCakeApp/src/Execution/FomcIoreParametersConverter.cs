/*
 * Converts between FOMC and IORE parameter sets. Fitted FOMC means (parent0, alpha, beta) become
 * IORE initial values (parent0, k, N), and IORE model parameters (M0, N) become FOMC model
 * parameters whose alpha and beta bounds follow the limits of N. Both public methods return null
 * instead of throwing when a required key is missing.
 */
using System;
using System.Collections.Generic;
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.Execution
{
    class FomcIoreParametersConverter
    {
        public static Dictionary<string,double> ConvertFomcFittedMeansToIoreInitials(Dictionary<string,double> fittedMeans)
        {
            double parent0, alpha, beta;
            try
            {
                parent0 = fittedMeans[FitResultsParameterNames.Parent0];
                alpha = fittedMeans[FitResultsParameterNames.Alpha];
                beta = fittedMeans[FitResultsParameterNames.Beta];
            }
            catch (KeyNotFoundException)
            {
                // A missing key gives null rather than a partial dictionary.
                return null;
            }

            return new Dictionary<string,double>
            {
                { FitResultsParameterNames.Parent0, parent0 },
                { FitResultsParameterNames.ParentK, ConvertToK(parent0, alpha, beta) },
                { FitResultsParameterNames.N, ConvertToN(alpha) }
            };
        }

        public static Dictionary<string,ModelParam> CreateFomcModelParamsFromIore(Dictionary<string, ModelParam> parameters)
        {
            ModelParam parent0, lowerParam;
            try
            {
                parent0 = parameters[ModelParameterNames.M0];
                lowerParam = parameters[ModelParameterNames.N];
            }
            catch (KeyNotFoundException)
            {
                return null;
            }

            // A negative M0 initial value or upper limit gives no FOMC parameters at all.
            if ((parent0.InitialValue < 0) || ((parent0.UpperLimit != null) && (parent0.UpperLimit.Value < 0)))
            {
                return null;
            }

            double alphaInitialValue = 0.1;
            double beta_val = 0.01;
            double? alpha_lower_bound = null;
            double? alpha_upper_bound = null;
            // If N's range sits at or below 1, alpha and beta start negative and are capped at 0.
            // If it sits at or above 1, they start positive and are floored at 0. A range
            // straddling 1, or a null limit that makes the tests false, leaves them unbounded.
            if (lowerParam.LowerLimit < 1 && lowerParam.UpperLimit <= 1)
            {
                alpha_upper_bound = 0;
                alphaInitialValue = -alphaInitialValue;
                beta_val = -beta_val;
            }
            else if (lowerParam.LowerLimit >= 1 && lowerParam.UpperLimit > 1)
            {
                alpha_lower_bound = 0;
            }

            ModelParam alpha = new ModelParam(alphaInitialValue, alpha_lower_bound, alpha_upper_bound);
            // Beta reuses alpha's bounds, so both always keep the same sign constraint.
            ModelParam beta = new ModelParam(beta_val, alpha_lower_bound, alpha_upper_bound);

            return new Dictionary<string,ModelParam>
            {
                [ModelParameterNames.M0] = parent0,
                [ModelParameterNames.alpha] = alpha,
                [ModelParameterNames.beta] = beta
            };
        }

        private static double ConvertToN(double alpha)
        {
            // For example, alpha 0.5 gives N = 2 + 1 = 3.
            return (1 / alpha + 1);
        }

        private static double ConvertToK(double m0, double alpha, double beta)
        {
            // For example, m0 100, alpha 0.5 and beta 2 give 0.5 × 100^-2 / 2 = 0.000025.
            return alpha * Math.Pow(m0, -1 / alpha) / beta;
        }
    }
}
