/*
 * Turns the results of one kinetic fit into the display strings for a single compartment row of a
 * sequence summary report. The constructor does all the work: it checks the model type against the
 * compartment and formats the rate parameters and flow fractions. Unless the compartment is absent
 * from the fit's data results, it then formats the chi-squared error, the decay times, a
 * representative DT50 and a statistical assessment. Static helpers share the formatting rules.
 * Numbers in the range 1000 to below 10000 are rounded to integers, NaN becomes a missing-value
 * label, and decay times above the threshold are capped as ">threshold".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Com.Norritor.Cake.CakeApp.Execution;
using Com.Norritor.Cake.CakeApp.Model.Reports;
using Com.Norritor.Cake.CakeApp.Utilities;

namespace Com.Norritor.Cake.CakeApp.Model
{
    /// <summary>
    /// Holds formatted, read-only-after-construction text for one compartment; every value is
    /// computed once in the constructor.
    /// </summary>
    public class FitSequenceCompartmentSummaryData
    {
        /// <summary>
        /// Bounds for the fitted g parameter; a value strictly below 0.3 or above 0.7 adds a line
        /// to the statistical assessment, while exactly 0.3 or 0.7 does not.
        /// </summary>
        private const double MinGValue = 0.3;
        private const double MaxGValue = 0.7;

        public string FitName { get; set; } = string.Empty;

        public string ModelType { get; set; } = string.Empty;

        public bool? ExtraSolver { get; set; }

        public string ChiSq { get; set; } = string.Empty;

        public string RateParametersEstimateAndProbability { get; set; } = string.Empty;

        /// <summary>
        /// Only set at the end of the constructor, so it stays 0 when the compartment is missing
        /// from the fit results.
        /// </summary>
        public int DecayTimeThreshold { get; }

        public string Dt50 { get; set; } = string.Empty;

        public string Dt90 { get; set; } = string.Empty;

        public string RepresentativeDt50 { get; set; } = string.Empty;

        /// <summary>
        /// Up to three "Source to Compartment: value" strings in sorted order, with missing slots
        /// filled by the not-applicable label.
        /// </summary>
        public (string FlowFraction1, string FlowFraction2, string FlowFraction3) FlowFractions { get; }

        /// <summary>
        /// Names of flow fraction parameters marked implicit in the fit initials, filled as a side
        /// effect of GetFlowFractions.
        /// </summary>
        public IList<string> ImplicitFlowFractions { get; }

        /// <summary>
        /// Left null when the compartment is missing from the fit results, because the constructor
        /// returns before computing it.
        /// </summary>
        public string StatisticalAssessment { get; }

        public bool CompartmentMissingFromFitResults { get; }

        /// <summary>
        /// Kept only when the compartment has data results; otherwise it stays null.
        /// </summary>
        private FitResults FitResults { get; }

        /// <summary>
        /// Order matters here: rate parameters and flow fractions are built before the
        /// missing-compartment check, so they are filled even for a missing compartment. The
        /// remaining fields need DataResults[compartment] and are skipped in that case.
        /// </summary>
        public FitSequenceCompartmentSummaryData(string fitName, Compartment initialModelState, FitResults fitResults, ModelType compartmentModelType, string compartment, int decayTimeThreshold)
        {
            // Only the "Parent" compartment may use any model type; other compartments are limited
            // to SFO, DFOP and the two water-sediment SFO variants. For example, compartment "M1"
            // with FOMC throws here.
            if (compartment != "Parent" && !new[] { Com.Norritor.Cake.CakeApp.Model.ModelType.SFO, Com.Norritor.Cake.CakeApp.Model.ModelType.DFOP, Com.Norritor.Cake.CakeApp.Model.ModelType.WS_SFO_Mod, Com.Norritor.Cake.CakeApp.Model.ModelType.WS_SFO_Reg }.Contains(compartmentModelType))
            {
                throw new ArgumentException($"The given model type {compartmentModelType} is not compatible with the given compartment {compartment}");
            }

            // A compartment with no data results is still listed, marked with a dagger after the
            // fit name and filled with not-applicable values.
            CompartmentMissingFromFitResults = !fitResults.DataResults.ContainsKey(compartment);
            FitName = fitName + (CompartmentMissingFromFitResults ? "†" : string.Empty);

            ModelType = compartmentModelType.ToString();

            // Copied as-is from the fit results, so a null there stays null.
            ExtraSolver = fitResults.UsedExtraSolver;

            (string RateParameter, string RateParameterWarnings) =
                GetRateParametersText(fitResults, compartmentModelType, compartment);
            RateParametersEstimateAndProbability = RateParameter;

            // Created before the call so GetFlowFractions can add implicit parameter names to it.
            ImplicitFlowFractions = new List<string>();
            FlowFractions =
                GetFlowFractions(fitResults, initialModelState, compartment, ImplicitFlowFractions);

            // Early exit: FitResults, StatisticalAssessment and DecayTimeThreshold keep their
            // defaults on this path.
            if (CompartmentMissingFromFitResults)
            {
                ChiSq = StringFormatter.ToReportString(MissingValueType.NotApplicable);
                Dt50 = StringFormatter.ToReportString(MissingValueType.NotApplicable);
                Dt90 = StringFormatter.ToReportString(MissingValueType.NotApplicable);
                RepresentativeDt50 = StringFormatter.ToReportString(MissingValueType.NotApplicable);
                return;
            }

            FitResults = fitResults;

            // For the Parent_Total compartment name the whole-fit chi-squared is reported instead
            // of the per-compartment one.
            Chi2 chi2 = compartment == CompartmentNames.Parent_Total.ToString() ? fitResults.Chi2 : fitResults.DataResults[compartment].Chi2;
            ChiSq = FormatNumberAsString(chi2.Error, chi2.MissingValueType);

            // Water-sediment models report degradation and dissipation times together in one
            // string. An example is "DegT50: 12.3 DisT50: 8.1", with each part capped at the
            // threshold on its own.
            if (ModelTypeHelper.IsWaterSedimentStudyModel(compartmentModelType))
            {
                Dt50 = "DegT50: " + FormatDecayTimeAsString(fitResults.DataResults[compartment].Dt50, MissingValueType.NotDetermined, decayTimeThreshold);
                Dt90 = "DegT90: " + FormatDecayTimeAsString(fitResults.DataResults[compartment].Dt90, MissingValueType.NotDetermined, decayTimeThreshold);
                Dt50 += " DisT50: " + FormatDecayTimeAsString(fitResults.DataResults[compartment].Dist50, MissingValueType.NotDetermined, decayTimeThreshold);
                Dt90 += " DisT90: " + FormatDecayTimeAsString(fitResults.DataResults[compartment].Dist90, MissingValueType.NotDetermined, decayTimeThreshold);
            }
            else
            {
                Dt50 = FormatDecayTimeAsString(fitResults.DataResults[compartment].Dt50, MissingValueType.NotDetermined, decayTimeThreshold);
                Dt90 = FormatDecayTimeAsString(fitResults.DataResults[compartment].Dt90, MissingValueType.NotDetermined, decayTimeThreshold);
            }


            // Uses the per-compartment chi-squared, times and decay times, plus the t-test
            // warnings collected above.
            StatisticalAssessment = GetStatisticalAssessment(fitResults, compartment, compartmentModelType, RateParameterWarnings);

            // The representative value goes through the same NaN and threshold handling, so a zero
            // rate that yields infinity is shown as ">threshold".
            RepresentativeDt50 = FormatDecayTimeAsString(GetRepresentativeDt50(fitResults, compartmentModelType, compartment),
                                                         MissingValueType.NotDetermined,
                                                         decayTimeThreshold);

            DecayTimeThreshold = decayTimeThreshold;
        }

        /// <summary>
        /// The threshold is written as-is when p is below it, so p = 0.004 with threshold 0.01
        /// gives "&lt; 0.01". A NaN p fails the comparison and falls through to the missing-value
        /// label.
        /// </summary>
        protected static string DisplayPValue(double p, double threshold, MissingValueType missingValueType)
        {
            return p < threshold 
                ? $"< {threshold}" 
                : $"= {FormatNumberAsString(p, missingValueType)}";
        }

        /// <summary>
        /// False when the parameter has no entry in the initials, not only when it is present and
        /// free.
        /// </summary>
        protected static bool ParameterWasFixed(FitResults fitResults, string parameterName)
        {
            return fitResults.Initials.ContainsKey(parameterName) && fitResults.Initials[parameterName].IsFixed;
        }

        /// <summary>
        /// The interval bounds are read under parameterName, while the fixed check uses
        /// initialsParameterName, because fitted and initial names can differ. An example is
        /// "alpha" versus "alpha_Parent".
        /// </summary>
        protected static string DisplayConfidenceInterval(
            string parameterName,
            string initialsParameterName,
            double singularValue,
            FitResults fitResults)
        {
            // Absent bounds become NaN so the check below treats them as undetermined.
            double Get(Dictionary<string, double> dict) =>
                dict.TryGetValue(parameterName, out var val) ? val : double.NaN;

            double lower90CI = Get(fitResults.FittedLower90CI);
            double lower95CI = Get(fitResults.FittedLower95CI);
            double upper90CI = Get(fitResults.FittedUpper90CI);
            double upper95CI = Get(fitResults.FittedUpper95CI);

            // Listed from the outermost lower bound to the outermost upper bound, so a valid set
            // must already be ascending. Equal neighbours still count as ordered.
            var ciList = new[] { lower95CI, lower90CI, upper90CI, upper95CI };

            // Any missing bound, or bounds out of order, means no interval statement can be made.
            // The label then depends on whether the parameter was held fixed.
            if (ciList.Any(double.IsNaN) || !ciList.SequenceEqual(ciList.OrderBy(x => x)))
            {
                return ParameterWasFixed(fitResults, initialsParameterName)
                    ? $"CIs {StringFormatter.ToReportString(MissingValueType.NotApplicable)}"
                    : $"CIs {StringFormatter.ToReportString(MissingValueType.NotDetermined)}";
            }
            else if (singularValue > upper95CI || singularValue < lower95CI)
                return $"95th %ile CI does not contain {singularValue}";
            else if (singularValue > upper90CI || singularValue < lower90CI)
                return $"95th %ile CI contains {singularValue}";
            else
                return $"90th %ile CI contains {singularValue}";
        }
        /// <summary>
        /// Example: 1234.5 becomes "1235", rounded away from zero. NaN gives the label for the
        /// given missing-value type, and all other values, including negatives and values of 10000
        /// or more, go through StringFormatter.Num.
        /// </summary>
        protected static string FormatNumberAsString(double value, MissingValueType missingValueType)
        {
            if (double.IsNaN(value))
            {
                return StringFormatter.ToReportString(missingValueType);
            }

            if (value >= 1000 && value < 10000)
            {
                return Math.Round(value, 0, MidpointRounding.AwayFromZero).ToString(System.Globalization.CultureInfo.CurrentCulture);
            }

            return StringFormatter.Num(value, System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The threshold check comes before the integer rounding. With threshold 1000, the value
        /// 1500 gives "&gt;1,000" in a culture that groups with commas, while exactly 1000 is not
        /// capped and prints "1000".
        /// </summary>
        protected static string FormatDecayTimeAsString(double value, MissingValueType missingValueType, int decayTimeThreshold)
        {
            if (double.IsNaN(value))
            {
                return StringFormatter.ToReportString(missingValueType);
            }

            if (value > decayTimeThreshold)
            {
                return ">" + decayTimeThreshold.ToString("N0");
            }

            if (value >= 1000 && value < 10000)
            {
                return Math.Round(value, 0, MidpointRounding.AwayFromZero).ToString(System.Globalization.CultureInfo.CurrentCulture);
            }

            return StringFormatter.Num(value, System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The fitted mean wins; if there is none, a fixed initial value is used; otherwise NaN,
        /// which the formatters show as not determined.
        /// </summary>
        protected static double GetParameterValue(string parameterName, string fittedParameterName, FitResults fitResults)
        {
            if (fitResults.FittedMeans.TryGetValue(parameterName, out double value))
            {
                return value;
            }
            else if (fitResults.Initials.TryGetValue(fittedParameterName, out ModelParam parameter) && ParameterWasFixed(fitResults, fittedParameterName))
            {
                return parameter.InitialValue;
            }

            return double.NaN;
        }

        /// <summary>
        /// Group 1 captures the source and group 2 the target compartment. With compartment "M1",
        /// the key "f_Parent_to_M1" gives group 1 "Parent".
        /// </summary>
        protected static string GetFlowFractionRegexString(string compartment)
            => $@"^f_(.+)_to_({compartment})$";

        /// <summary>
        /// Gets the text representation of the rate parameters that appear in a sequence compartment summary subreport
        /// </summary>
        /// <param name="fitResults">The fit results of the fit for the selected compartment.</param>
        /// <param name="modelType">The model type of the fit for the selected compartment.</param>
        /// <param name="compartment">The compartment being summarised.</param>
        private static (string RateParameters, string RateParameterWarnings) GetRateParametersText(FitResults fitResults, ModelType modelType, string compartment)
        {
            StringBuilder ratesBuilder = new StringBuilder();
            StringBuilder rateWarningsBuilder = new StringBuilder();

            (string text, bool warning) ProcessPValue(string parameterName, string parameterInitialsName)
            {
                // A parameter counts as fixed under either name; fixed parameters show "not
                // applicable" instead of "not tested" when no p-value exists.
                MissingValueType notTestedMissingValueType = fitResults.Initials.ContainsKey(parameterName) && fitResults.Initials[parameterName].IsFixed ||
                                          ParameterWasFixed(fitResults, parameterInitialsName)
                                              ? MissingValueType.NotApplicable
                                              : MissingValueType.NotTested;

                // Worked cases: p = 0.005 shows "p < 0.01" with no warning; p = 0.03 shows "p =
                // 0.03" with no warning; p = 0.2 shows "p = 0.2" and raises a warning, since only
                // p above 0.05 warns.
                if (fitResults.FittedTTests.TryGetValue(parameterName, out double pValue))
                {
                    return ("p " + DisplayPValue(pValue, 0.01, notTestedMissingValueType), pValue > 0.05);
                }

                // With no t-test result there is never a warning.
                return ($"p = {StringFormatter.ToReportString(notTestedMissingValueType)}", false);
            }

            // Every case returns from inside its block, and any model type not listed throws in
            // the default branch.
            switch (modelType)
            {
                case Com.Norritor.Cake.CakeApp.Model.ModelType.SFO:
                    {
                        string parameterName = $@"k_{compartment}";
                        ratesBuilder.Append($"k: {FormatNumberAsString(GetParameterValue(parameterName, parameterName, fitResults), MissingValueType.NotDetermined)}, ");
                        (string k1Value, bool k1Warning) = ProcessPValue(parameterName, parameterName);
                        ratesBuilder.Append(k1Value);
                        // Append with a null argument adds nothing, so a passing parameter leaves
                        // the warnings empty.
                        rateWarningsBuilder.Append(k1Warning ? $@"{parameterName} fails the t-test at 5% significance" : null); ;
                        return (ratesBuilder.ToString(), rateWarningsBuilder.ToString());
                    }

                case Com.Norritor.Cake.CakeApp.Model.ModelType.DFOP:
                    {
                        string parameterName1 = $@"k1_{compartment}";
                        string parameterName2 = $@"k2_{compartment}";
                        ratesBuilder.Append($"k1: {FormatNumberAsString(GetParameterValue(parameterName1, parameterName1, fitResults), MissingValueType.NotDetermined)}, ");
                        (string k1Value, bool k1Warning) = ProcessPValue(parameterName1, parameterName1);
                        ratesBuilder.AppendLine(k1Value);
                        // AppendLine with null still adds a newline, so the warnings can hold
                        // blank lines; GetStatisticalAssessment trims them before use.
                        rateWarningsBuilder.AppendLine(k1Warning ? parameterName1 + " fails the t-test at 5% significance" : null);
                        ratesBuilder.Append($"k2: {FormatNumberAsString(GetParameterValue(parameterName2, parameterName2, fitResults), MissingValueType.NotDetermined)}, ");
                        (string k2Value, bool k2Warning) = ProcessPValue(parameterName2, parameterName2);
                        ratesBuilder.Append(k2Value);
                        rateWarningsBuilder.AppendLine(k2Warning ? parameterName2 + " fails the t-test at 5% significance" : null);
                        return (ratesBuilder.ToString(), rateWarningsBuilder.ToString());
                    }

                case Com.Norritor.Cake.CakeApp.Model.ModelType.HS:
                    {
                        // HS looks up the fitted mean and t-test under the bare name "k1", but the
                        // fixed initial under the compartment-suffixed name.
                        ratesBuilder.Append($"k1: {FormatNumberAsString(GetParameterValue("k1", $"k1_{compartment}", fitResults), MissingValueType.NotDetermined)}, ");
                        (string k1Value, bool k1Warning) = ProcessPValue("k1", $"k1_{compartment}");
                        ratesBuilder.AppendLine(k1Value);
                        rateWarningsBuilder.Append(k1Warning ? "k1 fails the t-test at 5% significance" : null);
                        ratesBuilder.Append($"k2: {FormatNumberAsString(GetParameterValue("k2", $"k2_{compartment}", fitResults), MissingValueType.NotDetermined)}, ");
                        (string k2Value, bool k2Warning) = ProcessPValue("k2", $"k2_{compartment}");
                        ratesBuilder.Append(k2Value);
                        rateWarningsBuilder.Append(k2Warning ? "k2 fails the t-test at 5% significance" : null);
                        return (ratesBuilder.ToString(), rateWarningsBuilder.ToString());
                    }

                case Com.Norritor.Cake.CakeApp.Model.ModelType.FOMC:
                    {
                        ratesBuilder.Append($"α: {FormatNumberAsString(GetParameterValue("alpha", $"alpha_{compartment}", fitResults), MissingValueType.NotDetermined)}, ");
                        // Instead of a t-test, alpha is judged by whether its confidence interval
                        // contains 0.
                        ratesBuilder.AppendLine(DisplayConfidenceInterval("alpha", $"alpha_{compartment}", 0, fitResults));
                        ratesBuilder.Append($"β: {FormatNumberAsString(GetParameterValue("beta", $"beta_{compartment}", fitResults), MissingValueType.NotDetermined)}, ");
                        ratesBuilder.Append(DisplayConfidenceInterval("beta", $"beta_{compartment}", 0, fitResults));
                        return (ratesBuilder.ToString(), rateWarningsBuilder.ToString());
                    }

                case Com.Norritor.Cake.CakeApp.Model.ModelType.IORE:
                    {
                        ratesBuilder.Append($"N: {FormatNumberAsString(GetParameterValue("N", $"N_{compartment}", fitResults), MissingValueType.NotDetermined)}, ");
                        // N is checked against 1 rather than 0, reported through its confidence
                        // interval.
                        ratesBuilder.AppendLine(DisplayConfidenceInterval("N", $"N_{compartment}", 1, fitResults));
                        string parameterName = $@"k_{compartment}";
                        ratesBuilder.Append($"k: {FormatNumberAsString(GetParameterValue(parameterName, parameterName, fitResults), MissingValueType.NotDetermined)}, ");
                        (string kValue, bool kWarning) = ProcessPValue(parameterName, parameterName);
                        ratesBuilder.Append(kValue);
                        rateWarningsBuilder.Append(kWarning ? $@"{parameterName} fails the t-test at 5% significance" : null);
                        return (ratesBuilder.ToString(), rateWarningsBuilder.ToString());
                    }

                case Com.Norritor.Cake.CakeApp.Model.ModelType.WS_SFO_Reg:
                    {
                        // Exchange rates between the water and sediment parent compartments are
                        // always reported, whichever compartment is summarised.
                        string alphaWToS = "alpha_Parent_W_to_Parent_S", alphaSToW = "alpha_Parent_S_to_Parent_W";

                        // A single compartment shows its own k; the Parent_Total compartment lists
                        // both the water and the sediment k values.
                        if (compartment != CompartmentNames.Parent_Total.ToString())
                        {
                            string kName = $@"k_{compartment}";
                            ratesBuilder.Append($"{kName}: {FormatNumberAsString(GetParameterValue(kName, kName, fitResults), MissingValueType.NotDetermined)}, ");
                            (string kValue, bool kWarning) = ProcessPValue(kName, kName);
                            ratesBuilder.AppendLine(kValue);
                            rateWarningsBuilder.AppendLine(kWarning ? $"{kName} fails the t-test at 5% significance" : null);
                        }
                        else
                        {
                            var ks = new List<string> { "k_Parent_W", "k_Parent_S" };

                            foreach (var k in ks)
                            {
                                ratesBuilder.Append($"{k}: {FormatNumberAsString(GetParameterValue(k, k, fitResults), MissingValueType.NotDetermined)}, ");
                                (string kValue, bool kWarning) = ProcessPValue(k, k);
                                ratesBuilder.AppendLine(kValue);
                                rateWarningsBuilder.AppendLine(kWarning ? $"{k} fails the t-test at 5% significance" : null);
                            }
                        }

                        foreach (var alphaName in new List<string> { alphaWToS, alphaSToW })
                        {
                            ratesBuilder.Append($"{alphaName}: {FormatNumberAsString(GetParameterValue(alphaName, alphaName, fitResults), MissingValueType.NotDetermined)}, ");
                            (string alphaValue, bool alphaWarning) = ProcessPValue(alphaName, alphaName);
                            ratesBuilder.AppendLine(alphaValue);
                            rateWarningsBuilder.AppendLine(alphaWarning ? $"{alphaName} fails the t-test at 5% significance" : null);
                        }

                        // Trailing newline characters left by AppendLine are removed so the rate
                        // text ends on its last value.
                        return (ratesBuilder.ToString().TrimEnd(Environment.NewLine.ToCharArray()), rateWarningsBuilder.ToString());
                    }

                case Com.Norritor.Cake.CakeApp.Model.ModelType.WS_SFO_Mod:
                    {
                        string alphaSName = "alpha_Parent_S";
                        // Read once because it is shown directly and also used to derive alpha_W.
                        double alphaSToAlphaW = GetParameterValue(alphaSName, alphaSName, fitResults);

                        if (compartment != CompartmentNames.Parent_Total.ToString())
                        {
                            string kName = $@"k_{compartment}";
                            ratesBuilder.Append($"{kName}: {FormatNumberAsString(GetParameterValue(kName, kName, fitResults), MissingValueType.NotDetermined)}, ");
                            (string kValue, bool kWarning) = ProcessPValue(kName, kName);
                            ratesBuilder.AppendLine(kValue);
                            rateWarningsBuilder.AppendLine(kWarning ? $"{kName} fails the t-test at 5% significance" : null);
                        }
                        else
                        {
                            var ks = new List<string> { "k_Parent_W", "k_Parent_S" };

                            foreach (var k in ks)
                            {
                                ratesBuilder.Append($"{k}: {FormatNumberAsString(GetParameterValue(k, k, fitResults), MissingValueType.NotDetermined)}, ");
                                (string kValue, bool kWarning) = ProcessPValue(k, k);
                                ratesBuilder.AppendLine(kValue);
                                rateWarningsBuilder.AppendLine(kWarning ? $"{k} fails the t-test at 5% significance" : null);
                            }
                        }

                        ratesBuilder.Append($"alpha_S: {FormatNumberAsString(alphaSToAlphaW, MissingValueType.NotDetermined)}, ");
                        (string alphaSValue, bool alphaSWarning) = ProcessPValue(alphaSName, alphaSName);
                        ratesBuilder.AppendLine(alphaSValue);
                        rateWarningsBuilder.Append(alphaSWarning ? $"{alphaSName} fails the t-test at 5% significance" : null);
                        // alpha_W is not fitted; it is alpha_S times the system Beta, so alpha_S
                        // 0.02 with Beta 3 gives 0.06. It has no p-value, and NaN in either factor
                        // shows as not determined.
                        ratesBuilder.Append($"alpha_W: {FormatNumberAsString(alphaSToAlphaW * fitResults.SystemParameters.Beta, MissingValueType.NotDetermined)}, ");

                        return (ratesBuilder.ToString().TrimEnd(Environment.NewLine.ToCharArray()), rateWarningsBuilder.ToString());
                    }

                default:
                    throw new ArgumentException("Argument modelType not a valid instance of ModelType");
            }
        }

        /// <summary>
        /// DFOP takes the slower of its two rates. With k1 = 0.5 and k2 = 0.05 the result is ln 2 /
        /// 0.05 ≈ 13.86; if either rate is NaN, Math.Min gives NaN.
        /// </summary>
        private static double GetRepresentativeDt50(FitResults fitResults, ModelType modelType, string compartment)
        {
            switch (modelType)
            {
                case Com.Norritor.Cake.CakeApp.Model.ModelType.SFO:
                    return fitResults.DataResults[compartment].Dt50;

                case Com.Norritor.Cake.CakeApp.Model.ModelType.DFOP:
                    return Math.Log(2) / Math.Min(GetParameterValue("k1_" + compartment, "k1_" + compartment, fitResults),
                                                 GetParameterValue("k2_" + compartment, "k2_" + compartment, fitResults));

                case Com.Norritor.Cake.CakeApp.Model.ModelType.HS:
                    // HS uses only the second rate, again looked up under the bare fitted name.
                    return Math.Log(2) / GetParameterValue("k2", "k2_" + compartment, fitResults);

                case Com.Norritor.Cake.CakeApp.Model.ModelType.FOMC:
                    return fitResults.FomcRepresentativeHalfLife;

                case Com.Norritor.Cake.CakeApp.Model.ModelType.IORE:
                    return fitResults.IoreRepresentativeHalfLife;

                case Com.Norritor.Cake.CakeApp.Model.ModelType.WS_SFO_Reg:
                    return fitResults.DataResults[compartment].Dt50;

                case Com.Norritor.Cake.CakeApp.Model.ModelType.WS_SFO_Mod:
                    return fitResults.DataResults[compartment].Dt50;

                default:
                    throw new ArgumentException("Argument modelType not a valid instance of ModelType");
            }
        }

        private static (string FlowFraction1, string FlowFraction2, string FlowFraction3) GetFlowFractions
        (FitResults fitResults, Compartment initialModelState, string compartment, IList<string> implicitFlowFractionNames)
        {
            // Collects every initials key of the form f_<source>_to_<compartment>, valued by
            // fitted mean, then fixed initial, then NaN.
            Dictionary<Match, double> flowFractionParameters =
                fitResults.Initials.Keys.Select(k => Regex.Match(k, GetFlowFractionRegexString(compartment))).Where(x => x.Success).ToDictionary(
                    x => x,
                    x => GetParameterValue(x.Value, x.Value, fitResults));

            IDictionary<string, IEnumerable<string>> implicitFlowFractions = initialModelState.ImplicitFlowFractionsMap;

            // ToList copies the keys first, because the loop writes back into the same dictionary
            // and would break enumeration otherwise.
            foreach (Match match in flowFractionParameters.Keys.Where(match => fitResults.Initials[match.Value].IsImplicit).ToList())
            {
                string name = match.Value;
                // Every implicit fraction is recorded, even when its value is not recalculated
                // below.
                implicitFlowFractionNames.Add(name);
                bool isNotFixed = !ParameterWasFixed(fitResults, name);
                bool valueWasNotFitted = !fitResults.FittedMeans.ContainsKey(name);
                bool isInImplicitFlowFractionMap = implicitFlowFractions.ContainsKey(name);

                //only recalculate the value if the parameter was not fixed and the value wasn't fitted and it's in the implicit fractions map. In other cases we want to use the value that was fit already
                if (isNotFixed && valueWasNotFitted && isInImplicitFlowFractionMap)
                {
                    // Worked example: if the other fractions mapped to this one are 0.3 (fitted)
                    // and 0.2 (fixed), the value is 1 - 0.5 = 0.5. Single throws if one of those
                    // is neither fitted nor fixed.
                    double value = 1 - implicitFlowFractions[name].Sum(x =>
                                                                         fitResults.FittedMeans.TryGetValue(x, out double value) ? value : fitResults.Initials.Single(y => y.Key == x && y.Value.IsFixed).Value.InitialValue);
                    flowFractionParameters[match] = value;
                }
            }

            // Sorted by the source name in group 1 using ParentThenAlphabeticallyComparer, then
            // formatted as "Source to Compartment: value".
            List<string> flowFractionValues = flowFractionParameters.OrderBy(x => x.Key.Groups[1].Value, new ParentThenAlphabeticallyComparer()).Select(x => FormatFlowFraction(x.Key) + ": " +
                FormatNumberAsString(x.Value, MissingValueType.NotDetermined)).ToList();

            // Only three slots exist: a fourth or later fraction is dropped, and empty slots get
            // the not-applicable label.
            return (flowFractionValues.Count > 0 ? flowFractionValues[0] : StringFormatter.ToReportString(MissingValueType.NotApplicable),
                    flowFractionValues.Count > 1 ? flowFractionValues[1] : StringFormatter.ToReportString(MissingValueType.NotApplicable),
                    flowFractionValues.Count > 2 ? flowFractionValues[2] : StringFormatter.ToReportString(MissingValueType.NotApplicable));
        }

        private static string FormatFlowFraction(Match match)
        {
            return match.Groups[1].Value + " to " + match.Groups[2].Value;
        }

        /// <summary>
        /// Builds one line per failed check, then appends the t-test warnings, trimmed, at the end.
        /// </summary>
        private static string GetStatisticalAssessment(FitResults fitResults, string compartment, ModelType compartmentModelType, string rateParameterWarnings)
        {
            StringBuilder builder = new StringBuilder();

            double chiSq = fitResults.DataResults[compartment].Chi2.Error;
            // The error value is compared with 15 directly as a percentage, and NaN is skipped.
            if (!double.IsNaN(chiSq) && chiSq > 15)
            {
                builder.AppendLine("Chi-Squared > 15%");
            }

            // Empty time lists give NaN bounds. Every comparison with NaN is false, so neither DT
            // message can appear then, and a NaN DT50 or DT90 is also never flagged.
            double minDouble = fitResults.DataResults[compartment].Times.Count > 0
                ? fitResults.DataResults[compartment].Times.Min()
                : double.NaN;
            double maxDouble = fitResults.DataResults[compartment].Times.Count > 0
                ? fitResults.DataResults[compartment].Times.Max()
                : double.NaN;

            double dt50 = fitResults.DataResults[compartment].Dt50;

            if (dt50 < minDouble || dt50 > maxDouble)
            {
                builder.AppendLine("DT50 is outside of modelled data");
            }

            double dt90 = fitResults.DataResults[compartment].Dt90;

            if (dt90 < minDouble || dt90 > maxDouble)
            {
                builder.AppendLine("DT90 is outside of modelled data");
            }

            string gCompartment = $"g_{compartment}";
            double g = fitResults.FittedMeans.ContainsKey(gCompartment) 
                ? fitResults.FittedMeans[gCompartment] 
                : double.NaN;
            // The g check only applies when a g_<compartment> mean was fitted.
            if (!double.IsNaN(g) && g is < MinGValue or > MaxGValue)
            {
                builder.AppendLine($"g value is outside of the range of {MinGValue}-{MaxGValue}");
            }

            // Applies only to the literal "Parent" compartment fitted with FOMC.
            if (compartment == @"Parent" && compartmentModelType == Com.Norritor.Cake.CakeApp.Model.ModelType.FOMC)
            {
                var observed = fitResults.GetObserved(compartment);

                // Points at time 0 and at the latest time are each averaged, so replicates count
                // once per time.
                IEnumerable<PointD> firstPoints = observed.Where(p => p.X == 0);
                IEnumerable<PointD> lastPoints = observed.Where(p => p.X == observed.Select(m => m.X).Max());
                if (firstPoints.Any() && lastPoints.Any())
                {
                    double firstValue = firstPoints.Average(p => p.Y);
                    double lastValue = lastPoints.Average(p => p.Y);
                    // Example: a mean of 100 at time 0 and 12 at the last time gives 12 > 10, so
                    // the 10% level was not reached.
                    if (lastValue > 0.1 * firstValue)
                    {
                        builder.AppendLine("10% initially measured concentration not reached within experimental period");
                    }
                }
            }

            // The warnings are trimmed before appending and the whole text is trimmed at the end,
            // which removes the trailing newline from the last check line.
            return builder.Append(rateParameterWarnings.Trim()).ToString().TrimEnd();
        }
    }
}
