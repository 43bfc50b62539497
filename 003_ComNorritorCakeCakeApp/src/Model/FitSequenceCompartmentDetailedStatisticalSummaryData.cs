using Com.Norritor.Cake.CakeApp.Execution;
using Com.Norritor.Cake.CakeApp.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Com.Norritor.Cake.CakeApp.Model
{
    /// <summary>
    /// One column of the detailed statistical summary export for a single compartment of one fit:
    /// each parameter with its value, standard error and probability, row by row.
    /// </summary>
    public class FitSequenceCompartmentDetailedStatisticalSummaryData : FitSequenceCompartmentSummaryData
    {
        /// <summary>
        /// The generator merges this many rows under the rate-parameter header.
        /// </summary>
        private const int RateParameterRows = 3;

        private const string Separator = " / ";

        public FitSequenceCompartmentDetailedStatisticalSummaryData(FitResults fitResults, Compartment initialModelState, ModelType modelType, string compartment, string fitName, int decayTimeThreshold)
            : base(fitName, initialModelState, fitResults, modelType, compartment, decayTimeThreshold)
        {
            // The output location, the visual assessments and the FOCUS decision steps are the
            // assessor's to fill in, so those rows are left empty.
            List<string> exportColumn = new List<string>
            {
                FitName,
                ModelType,
                string.Empty,
                string.Empty,
                string.Empty,
                ChiSq,
                GetInitialValueText(fitResults, compartment, CompartmentMissingFromFitResults),
            };
            exportColumn.AddRange(GetRateParameterRows(fitResults, modelType, compartment));
            exportColumn.Add(Dt50);
            exportColumn.Add(Dt90);
            exportColumn.Add(string.Empty);
            exportColumn.Add(RepresentativeDt50);

            // The generator uses the parent layout only for the compartment named exactly
            // "Parent"; every other compartment has the three formation-fraction rows.
            if (compartment != "Parent")
            {
                exportColumn.AddRange(GetFormationFractionRows(fitResults, compartment));
            }

            exportColumn.Add(string.Empty);
            ExportColumn = exportColumn;
        }

        /// <summary>
        /// The row values in the order of the generator's row headers, with one value per row (the
        /// rate parameters take three).
        /// </summary>
        public IEnumerable<string> ExportColumn { get; }

        /// <summary>
        /// "value / (obs. range) / standard error", for example "99.8 / (98.1 - 101.2) / 0.61",
        /// where the observed range is that of the observations at the earliest sampling time.
        /// </summary>
        private static string GetInitialValueText(FitResults fitResults, string compartment, bool compartmentMissingFromFitResults)
        {
            double value;
            string standardError;
            switch (compartment)
            {
                case "Parent_W":
                    value = GetParameterValue(parameterName: "Parent_0", fittedParameterName: "Parent_0", fitResults: fitResults);
                    standardError = GetStandardErrorText(fitResults, "Parent_0", "Parent_0");
                    break;
                case "Parent_S":
                    value = GetParameterValue(parameterName: "M0sed_Parent", fittedParameterName: "M0sed_Parent", fitResults: fitResults);
                    standardError = GetStandardErrorText(fitResults, "M0sed_Parent", "M0sed_Parent");
                    break;
                // The total is the sum of the two phases and has no standard error of its own.
                case "Parent_Total":
                    value = GetParameterValue(parameterName: "Parent_0", fittedParameterName: "Parent_0", fitResults: fitResults) +
                        GetParameterValue(parameterName: "M0sed_Parent", fittedParameterName: "M0sed_Parent", fitResults: fitResults);
                    standardError = StringFormatter.ToReportString(MissingValueType.NotDetermined);
                    break;
                default:
                    value = GetParameterValue(parameterName: compartment + "_0", fittedParameterName: compartment + "_0", fitResults: fitResults);
                    standardError = GetStandardErrorText(fitResults, compartment + "_0", compartment + "_0");
                    break;
            }

            string observedRange = StringFormatter.ToReportString(MissingValueType.NotApplicable);
            if (!compartmentMissingFromFitResults)
            {
                List<PointD> observed = fitResults.GetObserved(compartment).Where(p => !double.IsNaN(p.Y)).ToList();
                if (observed.Any())
                {
                    double firstTime = observed.Min(p => p.X);
                    List<double> firstValues = observed.Where(p => p.X == firstTime).Select(p => p.Y).ToList();
                    observedRange = $"({FormatNumberAsString(firstValues.Min(), MissingValueType.NotDetermined)} - {FormatNumberAsString(firstValues.Max(), MissingValueType.NotDetermined)})";
                }
            }

            return FormatNumberAsString(value, MissingValueType.NotDetermined) + Separator + observedRange + Separator + standardError;
        }

        /// <summary>
        /// Exactly three rows of "name: value / standard error / probability". Models with fewer
        /// parameters leave rows empty; the water-sediment total, with four, shares the last row.
        /// FOMC alpha and beta and IORE N show their confidence intervals instead of a probability,
        /// as in the summary table.
        /// </summary>
        private static List<string> GetRateParameterRows(FitResults fitResults, ModelType modelType, string compartment)
        {
            List<string> parameters = new List<string>();

            switch (modelType)
            {
                case Com.Norritor.Cake.CakeApp.Model.ModelType.SFO:
                    parameters.Add(GetParameterText(fitResults, "k", "k_" + compartment, "k_" + compartment));
                    break;

                case Com.Norritor.Cake.CakeApp.Model.ModelType.DFOP:
                    parameters.Add(GetParameterText(fitResults, "k1", "k1_" + compartment, "k1_" + compartment));
                    parameters.Add(GetParameterText(fitResults, "k2", "k2_" + compartment, "k2_" + compartment));
                    parameters.Add(GetParameterText(fitResults, "g", "g_" + compartment, "g_" + compartment));
                    break;

                // HS, FOMC and IORE fit their parameters under bare names, but the initials carry
                // the compartment suffix.
                case Com.Norritor.Cake.CakeApp.Model.ModelType.HS:
                    parameters.Add(GetParameterText(fitResults, "k1", "k1", "k1_" + compartment));
                    parameters.Add(GetParameterText(fitResults, "k2", "k2", "k2_" + compartment));
                    parameters.Add(GetParameterText(fitResults, "tb", "tb", "tb_" + compartment));
                    break;

                case Com.Norritor.Cake.CakeApp.Model.ModelType.FOMC:
                    parameters.Add(GetParameterText(fitResults, "α", "alpha", "alpha_" + compartment, 0));
                    parameters.Add(GetParameterText(fitResults, "β", "beta", "beta_" + compartment, 0));
                    break;

                case Com.Norritor.Cake.CakeApp.Model.ModelType.IORE:
                    parameters.Add(GetParameterText(fitResults, "k", "k_" + compartment, "k_" + compartment));
                    parameters.Add(GetParameterText(fitResults, "N", "N", "N_" + compartment, 1));
                    break;

                case Com.Norritor.Cake.CakeApp.Model.ModelType.WS_SFO_Reg:
                    foreach (string k in GetWaterSedimentRates(compartment))
                    {
                        parameters.Add(GetParameterText(fitResults, k, k, k));
                    }

                    parameters.Add(GetParameterText(fitResults, "alpha_Parent_W_to_Parent_S", "alpha_Parent_W_to_Parent_S", "alpha_Parent_W_to_Parent_S"));
                    parameters.Add(GetParameterText(fitResults, "alpha_Parent_S_to_Parent_W", "alpha_Parent_S_to_Parent_W", "alpha_Parent_S_to_Parent_W"));
                    break;

                case Com.Norritor.Cake.CakeApp.Model.ModelType.WS_SFO_Mod:
                    foreach (string k in GetWaterSedimentRates(compartment))
                    {
                        parameters.Add(GetParameterText(fitResults, k, k, k));
                    }

                    parameters.Add(GetParameterText(fitResults, "alpha_S", "alpha_Parent_S", "alpha_Parent_S"));
                    // alpha_W is alpha_S times the system Beta, so its standard error scales by
                    // Beta as well and its probability is that of alpha_S.
                    parameters.Add(GetParameterText(fitResults, "alpha_W", "alpha_Parent_S", "alpha_Parent_S", scale: fitResults.SystemParameters.Beta));
                    break;

                default:
                    throw new ArgumentException($"Argument {nameof(modelType)} not a valid instance of ModelType");
            }

            List<string> rows = parameters.Take(RateParameterRows - 1).ToList();
            rows.Add(string.Join(Environment.NewLine, parameters.Skip(RateParameterRows - 1)));
            while (rows.Count < RateParameterRows)
            {
                rows.Add(string.Empty);
            }

            return rows;
        }

        /// <summary>
        /// The total lists the rates of both phases; a phase lists its own.
        /// </summary>
        private static IEnumerable<string> GetWaterSedimentRates(string compartment)
        {
            return compartment == "Parent_Total"
                ? new[] { "k_Parent_W", "k_Parent_S" }
                : new[] { "k_" + compartment };
        }

        /// <summary>
        /// The three formation-fraction rows, "source to compartment: value / standard error /
        /// probability", in the order of the base class's FlowFractions. An implicit fraction is
        /// not fitted, so it has neither standard error nor probability.
        /// </summary>
        private List<string> GetFormationFractionRows(FitResults fitResults, string compartment)
        {
            List<string> names = fitResults.Initials.Keys
                .Select(x => Regex.Match(x, GetFlowFractionRegexString(compartment)))
                .Where(x => x.Success)
                .OrderBy(x => x.Groups[1].Value, new ParentThenAlphabeticallyComparer())
                .Select(x => x.Value)
                .ToList();

            List<string> rows = new List<string> { FlowFractions.FlowFraction1, FlowFractions.FlowFraction2, FlowFractions.FlowFraction3 };
            for (int i = 0; i < rows.Count && i < names.Count; i++)
            {
                string notApplicable = StringFormatter.ToReportString(MissingValueType.NotApplicable);
                rows[i] += ImplicitFlowFractions.Contains(names[i])
                    ? Separator + notApplicable + Separator + notApplicable
                    : Separator + GetStandardErrorText(fitResults, names[i], names[i]) + Separator + GetProbabilityText(fitResults, names[i], names[i]);
            }

            return rows;
        }

        /// <summary>
        /// "label: value / standard error / probability". With a reference value the last part
        /// says whether the confidence intervals contain it. A scale multiplies the value and the
        /// standard error of a parameter derived from another.
        /// </summary>
        private static string GetParameterText(FitResults fitResults, string label, string parameterName, string initialsParameterName, double? referenceValue = null, double scale = 1)
        {
            string value = FormatNumberAsString(GetParameterValue(parameterName, initialsParameterName, fitResults) * scale, MissingValueType.NotDetermined);
            string standardError = GetStandardErrorText(fitResults, parameterName, initialsParameterName, scale);
            string probability = referenceValue.HasValue
                ? DisplayConfidenceInterval(parameterName, initialsParameterName, referenceValue.Value, fitResults)
                : GetProbabilityText(fitResults, parameterName, initialsParameterName);

            return $"{label}: {value}{Separator}{standardError}{Separator}{probability}";
        }

        /// <summary>
        /// A fixed parameter has no standard error (N/A); a fitted one without it is not
        /// determined.
        /// </summary>
        private static string GetStandardErrorText(FitResults fitResults, string parameterName, string initialsParameterName, double scale = 1)
        {
            if (fitResults.FittedErrors.TryGetValue(parameterName, out double standardError))
            {
                return FormatNumberAsString(standardError * scale, MissingValueType.NotDetermined);
            }

            return StringFormatter.ToReportString(ParameterWasFixed(fitResults, initialsParameterName) ? MissingValueType.NotApplicable : MissingValueType.NotDetermined);
        }

        /// <summary>
        /// The t-test probability shown against 0.01 as in the summary table, e.g. "p &lt; 0.01" or
        /// "p = 0.2"; N/A for a fixed parameter.
        /// </summary>
        private static string GetProbabilityText(FitResults fitResults, string parameterName, string initialsParameterName)
        {
            MissingValueType missingValueType = ParameterWasFixed(fitResults, initialsParameterName) ? MissingValueType.NotApplicable : MissingValueType.NotDetermined;
            return fitResults.FittedTTests.TryGetValue(parameterName, out double pValue)
                ? "p " + DisplayPValue(pValue, 0.01, missingValueType)
                : "p = " + StringFormatter.ToReportString(missingValueType);
        }
    }
}
