/*
 * Dispatches one line of a fit section by its keyword onto the reader's current state. While the
 * initial topology is being read, every line goes to the model reader. Otherwise a Step line opens
 * a new FitResults on the current sequence, and a CompartmentResults line opens a compartment
 * within that step. Later lines fill whichever of these is current, so a Step line must come
 * before the step's fields, and a CompartmentResults line before the per-compartment lists. Chi2,
 * OvP_r2 and ModelEfficiency go to the open compartment if there is one, and to the step
 * otherwise; keywords without a case are ignored.
 */
using Com.Norritor.Cake.CakeApp.Execution;
using Com.Norritor.Cake.CakeApp.Model;
using System;
using System.Collections.Generic;

namespace Com.Norritor.Cake.CakeApp.IO
{
    /// <summary>
    /// Reads the lines FitWriter writes inside a sequence: the initial state (handed to a
    /// ModelReader), the fit options, and each step with its statistics, dictionaries and
    /// compartment results.
    /// </summary>
    public partial class FitReader
    {
        public const string ChunkName = "Fit";

        /// <summary>
        /// The caller supplies the keyword, the parts split from the line and the colon's position;
        /// originalLine is the text used where a parser needs the whole line rather than the split
        /// parts.
        /// </summary>
        private void ParseNonStructuralElement(string line, string originalLine, string keyword, string[] parts, int colonIndex)
        {
            // Topology lines are passed on whole and never matched against the keywords below, so
            // a keyword such as Step inside the topology does not open a fit.
            if (readingTopology)
            {
                modelReader.ReadLine(originalLine);
                return;
            }

            // Correlation matrix lines are tried before the keyword switch, and a recognised one
            // is consumed here with nothing else done.
            if (TryParseParameterCorrelationMatrix(line, keyword, parts))
            {
                return;
            }

            switch (keyword)
            {
                case "FitOptions":
                    ParseFitOptions(parts);
                    break;
                case "Step":
                    // A step without a model type field, or with an empty one, has no root model type.
                    ModelType? rootModelType = parts.Length > 1 && parts[1].Length > 0 ? (ModelType)Enum.Parse(typeof(ModelType), parts[1]) : null;
                    // The step gets the DFOP metabolite names of the sequence's initial state, or
                    // an empty list when no initial state has been read.
                    currentFit = new FitResults(rootModelType, parts[0], null, false,
                        currentSequence.InitialModelState?.GetDfopMetaboliteNames() ?? [], null);
                    currentSequence.Steps.Add(currentFit);
                    // Clearing the compartment makes the following Chi2, OvP_r2 and
                    // ModelEfficiency lines apply to the new step until its first
                    // CompartmentResults line.
                    currentCompartment = null;
                    break;
                case "UsedExtraSolver":
                    // bool.Parse accepts only True or False, ignoring case, and throws on any
                    // other text.
                    currentFit.UsedExtraSolver = bool.Parse(parts[0]);
                    break;
                case "UsedFomcModelForIoreFit":
                    currentFit.UsedFomcModelForIoreFit = bool.Parse(parts[0]);
                    break;
                case "UsedFomcFittedMeansForIoreInitials":
                    currentFit.UsedFomcFittedMeansForIoreInitials = bool.Parse(parts[0]);
                    break;
                case "UsedExtraSolverWhenFittingPrecursorModel":
                    currentFit.UsedExtraSolverWhenFittingPrecursorModel = bool.Parse(parts[0]);
                    break;
                case "FlowFractionsNormalized":
                    currentFit.FlowFractionsNormalized = bool.Parse(parts[0]);
                    break;
                case "DfopParametersTransformed":
                    currentFit.DfopParametersHaveBeenTransformed = bool.Parse(parts[0]);
                    break;
                case "IsEpaFit":
                    currentFit.IsEpaFit = bool.Parse(parts[0]);
                    break;
                case "Chi2":
                    // Chi2 lines after a CompartmentResults line belong to that compartment.
                    var chi2 = new Chi2
                    {
                        Error = IoUtils.ReadNumber(parts[0]),
                        Parameters = IoUtils.ReadNumber(parts[1]),
                        DegreesOfFreedom = IoUtils.ReadNumber(parts[2])
                    };
                    if (currentCompartment != null)
                        currentCompartment.Chi2 = chi2;
                    else
                        currentFit.Chi2 = chi2;
                    break;
                case "SumSquaredResiduals":
                    currentFit.SumOfSquaredResiduals = IoUtils.ReadNumber(parts[0]);
                    break;
                case "DOF":
                    // The cast to int drops any fraction, so a stored 12.7 becomes 12.
                    currentFit.DegreesOfFreedom = (int)IoUtils.ReadNumber(parts[0]);
                    break;
                case "ResidualError":
                    currentFit.ResidualStandardError = IoUtils.ReadNumber(parts[0]);
                    break;
                case "OvP_r2":
                    if (currentCompartment != null)
                        currentCompartment.ObservedPredictedR2 = IoUtils.ReadNumber(parts[0]);
                    else
                        currentFit.ObservedPredictedR2 = IoUtils.ReadNumber(parts[0]);
                    break;
                case "ModelEfficiency":
                    if (currentCompartment != null)
                        currentCompartment.ModelEfficiency = IoUtils.ReadNumber(parts[0]);
                    else
                        currentFit.ModelEfficiency = IoUtils.ReadNumber(parts[0]);
                    break;
                case "IoreRepresentativeHalfLife":
                    currentFit.IoreRepresentativeHalfLife = IoUtils.ReadNumber(parts[0]);
                    break;
                case "FomcRepresentativeHalfLife":
                    currentFit.FomcRepresentativeHalfLife = IoUtils.ReadNumber(parts[0]);
                    break;
                case "ModelTimes":
                    // ModelTimes and the dictionary lines below are read into collections the step
                    // already owns rather than into new ones.
                    IoUtils.ReadList(parts, currentFit.ModelTimes);
                    break;
                case "Initials":
                    IoUtils.ReadDict(parts, currentFit.Initials);
                    break;
                case "FittedMeans":
                    IoUtils.ReadDict(parts, currentFit.FittedMeans);
                    break;
                case "FittedErrors":
                    IoUtils.ReadDict(parts, currentFit.FittedErrors);
                    break;
                case "FittedTTests":
                    IoUtils.ReadDict(parts, currentFit.FittedTTests);
                    break;
                case "FittedLower90CI":
                    IoUtils.ReadDict(parts, currentFit.FittedLower90CI);
                    break;
                case "FittedUpper90CI":
                    IoUtils.ReadDict(parts, currentFit.FittedUpper90CI);
                    break;
                case "FittedLower95CI":
                    IoUtils.ReadDict(parts, currentFit.FittedLower95CI);
                    break;
                case "FittedUpper95CI":
                    IoUtils.ReadDict(parts, currentFit.FittedUpper95CI);
                    break;
                case "Penalties":
                    IoUtils.ReadDict(parts, currentFit.Penalties);
                    break;
                case "ExtraModelResults":
                    IoUtils.ReadDict(parts, currentFit.ExtraDataResults);
                    break;
                case "CompartmentResults":
                    // The display name falls back to the compartment name when the line has one
                    // field; "CompartmentResults: Parent_W" gives Parent_W for both.
                    currentCompartment = new CompartmentResults(parts[0], parts.Length > 1 ? parts[1] : parts[0]);
                    // The indexer stores by compartment name, so a repeated name replaces the
                    // earlier entry in DataResults, while currentCompartment points at the new
                    // one.
                    currentFit.DataResults[parts[0]] = currentCompartment;
                    break;
                case "DT50/DT90":
                    // Decay times are parsed from the whole line at the colon position rather than
                    // from the split parts.
                    ParseDt50Dt90(originalLine, colonIndex);
                    break;
                case "Observed":
                    // These per-compartment lists dereference currentCompartment, so a
                    // CompartmentResults line must precede them within the step.
                    IoUtils.ReadList(parts, currentCompartment.Observed);
                    break;
                case "Times":
                    IoUtils.ReadList(parts, currentCompartment.Times);
                    break;
                case "Residuals":
                    IoUtils.ReadList(parts, currentCompartment.Residuals);
                    break;
                case "Modelled":
                    IoUtils.ReadList(parts, currentCompartment.Modelled);
                    break;
                case "Fitted":
                    IoUtils.ReadList(parts, currentCompartment.Fitted);
                    break;
                case "System Parameters":
                    // A SystemParameters object is created only when the step has none, so several
                    // System Parameters lines fill the same one; the text after the colon is
                    // parsed.
                    currentFit.SystemParameters ??= new SystemParameters();
                    ParseSystemParameters(originalLine.Substring(colonIndex + 1));
                    break;
            }
        }
    }
}
