/*
 * Turns one compartment's fit results into a row of display strings: initial value, labelled
 * fitted parameters, p-values, lower and upper 95% confidence bounds, plus values the base class
 * supplies. The constructor does all the work, and every value is a string, some spanning several
 * lines. GetFittedValues writes one "name: value" line per parameter.
 * GetParameterValuesFromDictionary is called once for each of the three statistics dictionaries
 * and writes the matching values, unlabelled, in the same line order, so each statistics line
 * belongs to the fitted line at the same position. Both methods end with three flow-fraction lines
 * taken from the inherited FlowFractions, so the line counts stay equal.
 */
using Com.Norritor.Cake.CakeApp.Execution;
using Com.Norritor.Cake.CakeApp.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;



namespace Com.Norritor.Cake.CakeApp.Model
{
    /// <summary>
    /// Each property below is get-only and set once in the constructor, so an instance is a fixed
    /// snapshot of the fit results it was built from.
    /// </summary>
    public class FitSequenceCompartmentSimpleStatisticalSummaryData : FitSequenceCompartmentSummaryData
    {
        /// <summary>
        /// The compartment string picks the initial-value parameter and is also the suffix of most
        /// parameter names, such as k_ plus the compartment. An unsupported model type makes the
        /// helper methods throw ArgumentException, so no instance is created.
        /// </summary>
        public FitSequenceCompartmentSimpleStatisticalSummaryData(FitResults fitResults, Compartment initialModelState, ModelType modelType, string compartment, string fitName, int decayTimeThreshold)
            : base(fitName, initialModelState, fitResults, modelType, compartment, decayTimeThreshold)
        {
            // Prefixes the inherited model label with the compartment. For example, compartment
            // Parent_W and an inherited value SFO give "Parent_W: SFO". This runs before ExportRow
            // is built, so the row shows the prefixed label.
            ModelType = compartment + ": " + ModelType;

            // Water and sediment use different initial-value parameters, Parent_0 and
            // M0sed_Parent. Every other compartment uses its own name plus "_0".
            switch (compartment)
            {
                case "Parent_W":
                    InitialValue = FormatNumberAsString(GetParameterValue(parameterName: "Parent_0", fittedParameterName: "Parent_0", fitResults: fitResults), MissingValueType.NotDetermined);
                    break;
                case "Parent_S":
                    InitialValue = FormatNumberAsString(GetParameterValue(parameterName: "M0sed_Parent", fittedParameterName: "M0sed_Parent", fitResults: fitResults), MissingValueType.NotDetermined);
                    break;
                case "Parent_Total":
                    // The total compartment's initial value is the water and sediment initial
                    // values added together. For example, 80 and 20 give 100, which is then
                    // formatted.
                    InitialValue = FormatNumberAsString(GetParameterValue(parameterName: "Parent_0", fittedParameterName: "Parent_0", fitResults: fitResults) +
                        GetParameterValue(parameterName: "M0sed_Parent", fittedParameterName: "M0sed_Parent", fitResults: fitResults), MissingValueType.NotDetermined);
                    break;
                default:
                    // For example, a compartment named A1 is looked up as A1_0.
                    InitialValue = FormatNumberAsString(GetParameterValue(parameterName: compartment + "_0", fittedParameterName: compartment + "_0", fitResults: fitResults), MissingValueType.NotDetermined);
                    break;
            }
            // The fitted values carry the labels. The three statistics columns below follow the
            // same line order without labels.
            FittedValues = GetFittedValues(fitResults, modelType, compartment);
            // Only the p-value column passes true. That makes missing non-k parameters use
            // MsSpecified instead of NotDetermined.
            PValues = GetParameterValuesFromDictionary(fitResults.FittedTTests, fitResults, modelType, compartment, true);
            LowerCI = GetParameterValuesFromDictionary(fitResults.FittedLower95CI, fitResults, modelType, compartment, false);
            UpperCI = GetParameterValuesFromDictionary(fitResults.FittedUpper95CI, fitResults, modelType, compartment, false);
            // The list order is the cell order of the exported row. It is built last, so every
            // value it reads is already computed. FitName, ChiSq, Dt50 and Dt90 come from the base
            // class.
            ExportRow = new List<string>
                {
                    FitName,
                    ModelType,
                    InitialValue,
                    FittedValues,
                    ChiSq,
                    PValues,
                    LowerCI,
                    UpperCI,
                    Dt50,
                    Dt90
                };
        }

        /// <summary>
        /// The ten cells of this compartment's row, in the order fixed by the constructor.
        /// </summary>
        public List<string> ExportRow { get; }
        public string InitialValue { get; }
        /// <summary>
        /// A multi-line string with one "name: value" line per fitted parameter, followed by three
        /// flow-fraction lines.
        /// </summary>
        public string FittedValues { get; }
        public string PValues { get; }
        public string LowerCI { get; }
        public string UpperCI { get; }

        /// <summary>
        /// Builds the labelled parameter lines for the given model, then appends the flow
        /// fractions. Each value goes through GetParameterValue and is formatted with NotDetermined
        /// as its missing-value type.
        /// </summary>
        private string GetFittedValues(FitResults fitResults, ModelType modelType, string compartment)
        {
            string modelSpecificValues;

            // The enum is written out in full in each case because, inside this class, the short
            // name ModelType is the inherited string property assigned in the constructor.
            switch (modelType)
            {
                case Com.Norritor.Cake.CakeApp.Model.ModelType.SFO:
                    string sfoK = FormatNumberAsString(GetParameterValue(parameterName: "k_" + compartment, fittedParameterName: "k_" + compartment, fitResults: fitResults), MissingValueType.NotDetermined);
                    modelSpecificValues = $"k: {sfoK}";
                    break;

                case Com.Norritor.Cake.CakeApp.Model.ModelType.DFOP:
                    string dfopK1 = FormatNumberAsString(GetParameterValue(parameterName: "k1_" + compartment, fittedParameterName: "k1_" + compartment, fitResults: fitResults), MissingValueType.NotDetermined);
                    string dfopK2 = FormatNumberAsString(GetParameterValue(parameterName: "k2_" + compartment, fittedParameterName: "k2_" + compartment, fitResults: fitResults), MissingValueType.NotDetermined);
                    string dfopG = FormatNumberAsString(GetParameterValue(parameterName: "g_" + compartment, fittedParameterName: "g_" + compartment, fitResults: fitResults), MissingValueType.NotDetermined);
                    modelSpecificValues = $"k1: {dfopK1}{Environment.NewLine}k2: {dfopK2}{Environment.NewLine}g: {dfopG}";
                    break;

                case Com.Norritor.Cake.CakeApp.Model.ModelType.HS:
                    // HS, FOMC and IORE pass an unsuffixed name as parameterName and the
                    // compartment-suffixed name as fittedParameterName. SFO and DFOP pass the same
                    // suffixed name for both.
                    string hsK1 = FormatNumberAsString(GetParameterValue(parameterName: "k1", fittedParameterName: "k1_" + compartment, fitResults: fitResults), MissingValueType.NotDetermined);
                    string hsK2 = FormatNumberAsString(GetParameterValue(parameterName: "k2", fittedParameterName: "k2_" + compartment, fitResults: fitResults), MissingValueType.NotDetermined);
                    string hsTb = FormatNumberAsString(GetParameterValue(parameterName: "tb", fittedParameterName: "tb_" + compartment, fitResults: fitResults), MissingValueType.NotDetermined);
                    modelSpecificValues = $"k1: {hsK1}{Environment.NewLine}k2: {hsK2}{Environment.NewLine}tb: {hsTb}";
                    break;

                case Com.Norritor.Cake.CakeApp.Model.ModelType.FOMC:
                    string fomcAlpha = FormatNumberAsString(GetParameterValue(parameterName: "alpha", fittedParameterName: "alpha_" + compartment, fitResults: fitResults), MissingValueType.NotDetermined);
                    string fomcBeta = FormatNumberAsString(GetParameterValue(parameterName: "beta", fittedParameterName: "beta_" + compartment, fitResults: fitResults), MissingValueType.NotDetermined);
                    modelSpecificValues = $"α: {fomcAlpha}{Environment.NewLine}β: {fomcBeta}";
                    break;

                case Com.Norritor.Cake.CakeApp.Model.ModelType.IORE:
                    string ioreK = FormatNumberAsString(GetParameterValue(parameterName: "k_" + compartment, fittedParameterName: "k_" + compartment, fitResults: fitResults), MissingValueType.NotDetermined);
                    string ioreN = FormatNumberAsString(GetParameterValue(parameterName: "N", fittedParameterName: "N_" + compartment, fitResults: fitResults), MissingValueType.NotDetermined);
                    modelSpecificValues = $"k: {ioreK}{Environment.NewLine}N: {ioreN}";
                    break;

                case Com.Norritor.Cake.CakeApp.Model.ModelType.WS_SFO_Reg:
                    Dictionary<string, string> sfoRegKFitted = new Dictionary<string, string>();
                    Dictionary<string, string> sfoRegAlphaFitted = new Dictionary<string, string>();

                    modelSpecificValues = string.Empty;

                    // The total compartment shows both the water and the sediment rate constants.
                    // Any other compartment shows only its own k.
                    if (compartment == "Parent_Total")
                    {
                        sfoRegKFitted.Add("k_Parent_W", FormatNumberAsString(GetParameterValue(parameterName: "k_Parent_W", fittedParameterName: "k_Parent_W", fitResults: fitResults), MissingValueType.NotDetermined));
                        sfoRegKFitted.Add("k_Parent_S", FormatNumberAsString(GetParameterValue(parameterName: "k_Parent_S", fittedParameterName: "k_Parent_S", fitResults: fitResults), MissingValueType.NotDetermined));
                    }
                    else
                    {
                        sfoRegKFitted.Add("k_" + compartment, FormatNumberAsString(GetParameterValue(parameterName: "k_" + compartment, fittedParameterName: "k_" + compartment, fitResults: fitResults), MissingValueType.NotDetermined));
                    }

                    // Both transfer parameters are listed whichever compartment is shown.
                    List<string> sfoRegAlphaParameters = new List<string>
                    {
                    "alpha_Parent_W_to_Parent_S",
                    "alpha_Parent_S_to_Parent_W"
                    };
                    foreach (string parameter in sfoRegAlphaParameters)
                    {
                        sfoRegAlphaFitted.Add(parameter, FormatNumberAsString(GetParameterValue(parameterName: parameter, fittedParameterName: parameter, fitResults: fitResults), MissingValueType.NotDetermined));
                    }

                    // The k lines come before the alpha lines, and each line ends with a newline.
                    // This order has to match the same case in GetParameterValuesFromDictionary.
                    foreach (KeyValuePair<string, string> kvp in sfoRegKFitted)
                    {
                        modelSpecificValues += kvp.Key + ": " + kvp.Value + Environment.NewLine;
                    }

                    foreach (KeyValuePair<string, string> kvp in sfoRegAlphaFitted)
                    {
                        modelSpecificValues += kvp.Key + ": " + kvp.Value + Environment.NewLine;
                    }

                    break;

                case Com.Norritor.Cake.CakeApp.Model.ModelType.WS_SFO_Mod:
                    Dictionary<string, string> sfoModKFitted = new Dictionary<string, string>();
                    Dictionary<string, string> sfoModAlphaFitted = new Dictionary<string, string>();

                    modelSpecificValues = string.Empty;

                    if (compartment == "Parent_Total")
                    {
                        sfoModKFitted.Add("k_Parent_W", FormatNumberAsString(GetParameterValue(parameterName: "k_Parent_W", fittedParameterName: "k_Parent_W", fitResults: fitResults), MissingValueType.NotDetermined));
                        sfoModKFitted.Add("k_Parent_S", FormatNumberAsString(GetParameterValue(parameterName: "k_Parent_S", fittedParameterName: "k_Parent_S", fitResults: fitResults), MissingValueType.NotDetermined));
                    }
                    else
                    {
                        sfoModKFitted.Add("k_" + compartment, FormatNumberAsString(GetParameterValue(parameterName: "k_" + compartment, fittedParameterName: "k_" + compartment, fitResults: fitResults), MissingValueType.NotDetermined));
                    }

                    // The same derivation as in the statistics columns: alpha_Parent_W =
                    // alpha_Parent_S * Beta. Its key is added before alpha_Parent_S, so the water
                    // value is listed first, here as in GetParameterValuesFromDictionary.
                    sfoModAlphaFitted.Add("alpha_Parent_W", FormatNumberAsString(GetParameterValue(parameterName: "alpha_Parent_S", fittedParameterName: "alpha_Parent_S", fitResults: fitResults) * fitResults.SystemParameters.Beta, MissingValueType.NotDetermined));
                    sfoModAlphaFitted.Add("alpha_Parent_S", FormatNumberAsString(GetParameterValue(parameterName: "alpha_Parent_S", fittedParameterName: "alpha_Parent_S", fitResults: fitResults), MissingValueType.NotDetermined));

                    foreach (KeyValuePair<string, string> kvp in sfoModKFitted)
                    {
                        modelSpecificValues += kvp.Key + ": " + kvp.Value + Environment.NewLine;
                    }

                    foreach (KeyValuePair<string, string> kvp in sfoModAlphaFitted)
                    {
                        modelSpecificValues += kvp.Key + ": " + kvp.Value + Environment.NewLine;
                    }

                    break;

                default:
                    throw new ArgumentException($"Argument {nameof(modelType)} not a valid instance of ModelType");
            }

            // An "N/A" flow fraction becomes an empty string, but its line is still appended. For
            // example, SFO with all three "N/A" gives "k: 0.1" followed by three newlines, which
            // keeps the line count the same as in the statistics columns.
            string anm2fl = FlowFractions.Item1 == "N/A" ? string.Empty : FlowFractions.Item1;
            string anm2hS = FlowFractions.Item2 == "N/A" ? string.Empty : FlowFractions.Item2;
            string anm2S = FlowFractions.Item3 == "N/A" ? string.Empty : FlowFractions.Item3;
            modelSpecificValues += $"{Environment.NewLine}{anm2fl}{Environment.NewLine}{anm2hS}{Environment.NewLine}{anm2S}";
            return modelSpecificValues;
        }

        /// <summary>
        /// Formats the values from one statistics dictionary (t-test, lower or upper 95% bound),
        /// keyed by parameter name, in the same line order as GetFittedValues. A missing entry is
        /// shown as Fixed if the parameter was fixed in the fit. Otherwise, k parameters show
        /// NotDetermined, and other parameters show MsSpecified when onlyKParametersRequired is
        /// true and NotDetermined when it is false.
        /// </summary>
        private string GetParameterValuesFromDictionary(Dictionary<string, double> dict, FitResults fitResults, ModelType modelType, string compartment, bool onlyKParametersRequired)
        {
            string modelTypeValues;
            List<string> flows;

            switch (modelType)
            {
                case Com.Norritor.Cake.CakeApp.Model.ModelType.SFO:
                    // A rate constant never gets MsSpecified. Only Fixed or NotDetermined can
                    // apply to it.
                    modelTypeValues = GetValueFromDictionary(dict, "k_" + compartment, ParameterWasFixed(fitResults, "k_" + compartment) ? MissingValueType.Fixed : MissingValueType.NotDetermined) ?? "";
                    break;

                case Com.Norritor.Cake.CakeApp.Model.ModelType.DFOP:
                    string dfopK1 = GetValueFromDictionary(dict, "k1_" + compartment, ParameterWasFixed(fitResults, "k1_" + compartment) ? MissingValueType.Fixed : MissingValueType.NotDetermined);
                    string dfopK2 = GetValueFromDictionary(dict, "k2_" + compartment, ParameterWasFixed(fitResults, "k2_" + compartment) ? MissingValueType.Fixed : MissingValueType.NotDetermined);
                    // For example, in the p-value column a g_ value that is absent and not fixed
                    // is shown as MsSpecified. In the confidence-bound columns it is shown as
                    // NotDetermined.
                    string dfopG = GetValueFromDictionary(dict, "g_" + compartment, ParameterWasFixed(fitResults, "g_" + compartment) ? MissingValueType.Fixed : (onlyKParametersRequired ? MissingValueType.MsSpecified : MissingValueType.NotDetermined));
                    modelTypeValues = $"{dfopK1}{Environment.NewLine}{dfopK2}{Environment.NewLine}{dfopG}";
                    break;

                case Com.Norritor.Cake.CakeApp.Model.ModelType.HS:
                    // HS statistics are read under the bare names k1, k2 and tb. Either the bare
                    // or the compartment-suffixed name being fixed counts as fixed.
                    string hsK1 = GetValueFromDictionary(dict, "k1", ParameterWasFixed(fitResults, "k1") || ParameterWasFixed(fitResults, "k1_" + compartment) ? MissingValueType.Fixed : MissingValueType.NotDetermined);
                    string hsK2 = GetValueFromDictionary(dict, "k2", ParameterWasFixed(fitResults, "k2") || ParameterWasFixed(fitResults, "k2_" + compartment) ? MissingValueType.Fixed : MissingValueType.NotDetermined);
                    string hsTb = GetValueFromDictionary(dict, "tb", ParameterWasFixed(fitResults, "tb") || ParameterWasFixed(fitResults, "tb_" + compartment) ? MissingValueType.Fixed : (onlyKParametersRequired ? MissingValueType.MsSpecified : MissingValueType.NotDetermined));
                    modelTypeValues = $"{hsK1}{Environment.NewLine}{hsK2}{Environment.NewLine}{hsTb}";
                    break;

                case Com.Norritor.Cake.CakeApp.Model.ModelType.FOMC:
                    // FOMC statistics are read under the bare names alpha and beta, but the fixed
                    // check uses only the suffixed names.
                    string fomcAlpha = GetValueFromDictionary(dict, "alpha", ParameterWasFixed(fitResults, "alpha_" + compartment) ? MissingValueType.Fixed : (onlyKParametersRequired ? MissingValueType.MsSpecified : MissingValueType.NotDetermined));
                    string fomcBeta = GetValueFromDictionary(dict, "beta", ParameterWasFixed(fitResults, "beta_" + compartment) ? MissingValueType.Fixed : (onlyKParametersRequired ? MissingValueType.MsSpecified : MissingValueType.NotDetermined));
                    modelTypeValues = fomcAlpha + Environment.NewLine + fomcBeta;
                    break;

                case Com.Norritor.Cake.CakeApp.Model.ModelType.IORE:
                    string ioreK = GetValueFromDictionary(dict, "k_" + compartment, ParameterWasFixed(fitResults, "k_" + compartment) ? MissingValueType.Fixed : MissingValueType.NotDetermined);
                    // k is read with the compartment suffix and N without it. N counts as fixed
                    // under either name.
                    string ioreN = GetValueFromDictionary(dict, "N", ParameterWasFixed(fitResults, "N") || ParameterWasFixed(fitResults, "N_" + compartment) ? MissingValueType.Fixed : (onlyKParametersRequired ? MissingValueType.MsSpecified : MissingValueType.NotDetermined));
                    modelTypeValues = ioreK + Environment.NewLine + ioreN;
                    break;

                case Com.Norritor.Cake.CakeApp.Model.ModelType.WS_SFO_Reg:
                    List<string> sfoRegK = new List<string>();
                    List<string> sfoRegAlpha = new List<string>();

                    modelTypeValues = string.Empty;

                    // Same k and alpha line order as the WS_SFO_Reg case of GetFittedValues, but
                    // without labels.
                    if (compartment == "Parent_Total")
                    {
                        sfoRegK.Add(GetValueFromDictionary(dict, "k_Parent_W", ParameterWasFixed(fitResults, "k_Parent_W") ? MissingValueType.Fixed : MissingValueType.NotDetermined));
                        sfoRegK.Add(GetValueFromDictionary(dict, "k_Parent_S", ParameterWasFixed(fitResults, "k_Parent_S") ? MissingValueType.Fixed : MissingValueType.NotDetermined));
                    }
                    else
                    {
                        sfoRegK.Add(GetValueFromDictionary(dict, "k_" + compartment, ParameterWasFixed(fitResults, "k_" + compartment) ? MissingValueType.Fixed : MissingValueType.NotDetermined));
                    }

                    List<string> sfoRegAlphaParameters = new List<string>
                    {
                    "alpha_Parent_W_to_Parent_S",
                    "alpha_Parent_S_to_Parent_W"
                    };
                    foreach (string parameter in sfoRegAlphaParameters)
                    {
                        sfoRegAlpha.Add(GetValueFromDictionary(dict, parameter, ParameterWasFixed(fitResults, parameter) ? MissingValueType.Fixed : MissingValueType.NotDetermined));
                    }

                    foreach (string value in sfoRegK)
                    {
                        modelTypeValues += value + Environment.NewLine;
                    }

                    foreach (string value in sfoRegAlpha)
                    {
                        modelTypeValues += value + Environment.NewLine;
                    }

                    break;

                case Com.Norritor.Cake.CakeApp.Model.ModelType.WS_SFO_Mod:
                    List<string> sfoModK = new List<string>();
                    List<string> sfoModAlpha = new List<string>();

                    modelTypeValues = string.Empty;

                    if (compartment == "Parent_Total")
                    {
                        sfoModK.Add(GetValueFromDictionary(dict, "k_Parent_W", ParameterWasFixed(fitResults, "k_Parent_W") ? MissingValueType.Fixed : MissingValueType.NotDetermined));
                        sfoModK.Add(GetValueFromDictionary(dict, "k_Parent_S", ParameterWasFixed(fitResults, "k_Parent_S") ? MissingValueType.Fixed : MissingValueType.NotDetermined));
                    }
                    else
                    {
                        sfoModK.Add(GetValueFromDictionary(dict, "k_" + compartment, ParameterWasFixed(fitResults, "k_" + compartment) ? MissingValueType.Fixed : MissingValueType.NotDetermined));
                    }

                    // The sediment alpha is added first. The derived water alpha is then inserted
                    // at index 0, which puts it first.
                    string alphaSChar = GetValueFromDictionary(dict, "alpha_Parent_S", ParameterWasFixed(fitResults, "alpha_Parent_S") ? MissingValueType.Fixed : MissingValueType.NotDetermined);
                    sfoModAlpha.Add(alphaSChar);

                    string alphaWChar;
                    // The water-side alpha is derived rather than fitted: alpha_Parent_S scaled by
                    // the system Beta, for example 0.02 * 5 = 0.1, so its confidence bounds scale
                    // by Beta too and its p-value is that of alpha_Parent_S. A missing
                    // alpha_Parent_S becomes NaN, so the result is formatted as a missing value.
                    bool valueFound = dict.TryGetValue("alpha_Parent_S", out double result);
                    // The derived value takes its fixed status from alpha_Parent_S, because it has
                    // no parameter of its own. It is listed first, as in GetFittedValues.
                    alphaWChar = FormatNumberAsString((valueFound ? result : double.NaN) * (dict == fitResults.FittedTTests ? 1 : fitResults.SystemParameters.Beta), ParameterWasFixed(fitResults, "alpha_Parent_S") ? MissingValueType.Fixed : MissingValueType.NotDetermined);
                    sfoModAlpha.Insert(0, alphaWChar);

                    foreach (string value in sfoModK)
                    {
                        modelTypeValues += value + Environment.NewLine;
                    }

                    foreach (string value in sfoModAlpha)
                    {
                        modelTypeValues += value + Environment.NewLine;
                    }

                    break;

                default:
                    throw new ArgumentException($"Argument {nameof(modelType)} not a valid instance of ModelType");
            }

            // Finds the flow-fraction parameters for this compartment among the keys of
            // fitResults.Initials. It keeps the keys matching the compartment's regex, sorts them
            // by the first capture group with the parent first and then alphabetically, and uses
            // the matched text as the lookup key. Implicit flow fractions count as fixed.
            flows = fitResults.Initials.Keys.Select(x => Regex.Match(x, GetFlowFractionRegexString(compartment))).Where(x => x.Success).OrderBy(x => x.Groups[1].Value, new ParentThenAlphabeticallyComparer()).Select(x => GetValueFromDictionary(dict, x.Value, ImplicitFlowFractions.Contains(x.Value) || ParameterWasFixed(fitResults, x.Value) ? MissingValueType.Fixed : (onlyKParametersRequired ? MissingValueType.MsSpecified : MissingValueType.NotDetermined))).ToList();
            // The three positions in flows must line up with the three FlowFractions items. For
            // example, if only Item1 is "N/A", Item2 and Item3 still read flows[1] and flows[2],
            // so at least three matches are needed, or ElementAt throws
            // ArgumentOutOfRangeException.
            string anm2fl = FlowFractions.Item1 == "N/A" ? string.Empty : flows.ElementAt(0);
            string anm2hS = FlowFractions.Item2 == "N/A" ? string.Empty : flows.ElementAt(1);
            string anm2S = FlowFractions.Item3 == "N/A" ? string.Empty : flows.ElementAt(2);
            modelTypeValues += $"{Environment.NewLine}{anm2fl}{Environment.NewLine}{anm2hS}{Environment.NewLine}{anm2S}";
            return modelTypeValues;
        }

        /// <summary>
        /// A missing key becomes NaN. FormatNumberAsString then writes the text for the given
        /// missing-value type in place of a number.
        /// </summary>
        private static string GetValueFromDictionary(Dictionary<string, double> dict, string parameterName, MissingValueType missingValueType)
        {
            bool valueFound = dict.TryGetValue(parameterName, out double result);
            return FormatNumberAsString(valueFound ? result : double.NaN, missingValueType);
        }
    }
}
