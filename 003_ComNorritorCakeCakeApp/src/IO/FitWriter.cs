/*
 * Serialises every completed fit in the data model into line-based, tab-separated text. Write
 * walks the model's completed fits in order. For each fit it emits a sequence header, the stored
 * initial model state rendered by ModelWriter, one line of fit options, and then one block per fit
 * step. Step blocks list scalar statistics, optional flags and collections, and call
 * AddCompartmentResults once per compartment so that compartment lines nest under the step. Values
 * that are NaN, null or empty are left out, except inside the fixed-width DT and system-parameter
 * rows, and numbers are formatted with the invariant culture.
 */
using System.Globalization;
using System.Linq;
using System.Text;
using Com.Norritor.Cake.CakeApp.Execution;
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.IO
{
    /// <summary>
    /// Writes the results of a fit process to a string.
    /// </summary>
    public class FitWriter : IWriter
    {
        /// <summary>
        /// Initializes an instance of the <see cref="FitWriter"/> class.
        /// </summary>
        /// <param name="model">The model containing the results to be written.</param>
        public FitWriter(DataModel model)
        {
            Model = model;
        }

        /// <summary>
        /// Gets the model containing the results of interest.
        /// </summary>
        public DataModel Model { get; }

        /// <summary>
        /// Exports the fit results to a string of text.
        /// </summary>
        /// <returns>A string containing the results of the fit calculations.</returns>
        public string Write()
        {
            // One builder collects the whole output, so nothing is returned until every fit and
            // step has been appended; an empty CompletedFits collection yields an empty string.
            var sb = new StringBuilder();
            foreach (var completedFits in Model.CompletedFits)
            {
                // The sequence header puts the display name, the RVersion value and the
                // GeneratorCakeVersion value after the label, separated by tabs.
                sb.Append("NewSequence:\t ");
                sb.Append(completedFits.DisplayName);
                sb.Append('\t');
                sb.Append(completedFits.RVersion);
                sb.Append('\t');
                sb.Append(completedFits.GeneratorCakeVersion);
                sb.AppendLine();

                sb.AppendLine(" BeginInitialState");
                // A fresh ModelWriter over the same model renders the state captured in this fit's
                // InitialModelState between the BeginInitialState and EndInitialState markers.
                var modelWriter = new ModelWriter(Model);
                sb.Append(modelWriter.GetCompartmentText(completedFits.InitialModelState, 2));
                sb.AppendLine(" EndInitialState");

                // Fit options go on one line as positional tab-separated fields, so the order of
                // these appends fixes the column layout and reordering any of them shifts every
                // later column.
                sb.Append(" FitOptions:\t");
                sb.Append(completedFits.Options.OptimiserType);
                sb.Append('\t');
                sb.Append(completedFits.Options.FitStepIterations.ToString(CultureInfo.InvariantCulture));
                sb.Append('\t');
                sb.Append(completedFits.Options.ConvergenceTolerance.ToString(CultureInfo.InvariantCulture));
                sb.Append('\t');
                sb.Append(completedFits.Options.IrlsMaxIterations.ToString(CultureInfo.InvariantCulture));
                sb.Append('\t');
                sb.Append(completedFits.Options.IrlsTolerance.ToString(CultureInfo.InvariantCulture));
                sb.Append('\t');
                sb.Append(IoUtils.WriteNumber(completedFits.Options.McmcRandomSeed));
                sb.Append('\t');
                sb.Append(completedFits.Options.McmcIterations.ToString(CultureInfo.InvariantCulture));
                sb.Append('\t');
                // The extra-solver setting appears twice: here as True only for UseAlways and
                // False for any other value, and two columns later as the enum's integer value,
                // which keeps the full setting.
                sb.Append(completedFits.Options.UseExtraSolver == ExtraSolverOptions.UseAlways ? bool.TrueString : bool.FalseString);
                sb.Append('\t');
                // This column is always the literal 10000, not a value taken from the fit options.
                sb.Append(10000.ToString(CultureInfo.InvariantCulture));
                sb.Append('\t');
                sb.Append(((int)completedFits.Options.UseExtraSolver).ToString(CultureInfo.InvariantCulture));
                sb.Append('\t');
                sb.Append(completedFits.Options.UseAutomaticHockeyStickBreakPoint.ToString(CultureInfo.InvariantCulture));
                sb.Append('\t');
                sb.Append(completedFits.Options.UseAutomaticIoreParameters.ToString(CultureInfo.InvariantCulture));
                sb.AppendLine();

                foreach (var results in completedFits.Steps)
                {
                    // A missing root model type becomes an empty string, so the step line still
                    // ends with a tab, e.g. "Step: Step1\t".
                    var rootModelType = results.RootModelType.HasValue ? $"{results.RootModelType.Value}" : string.Empty;
                    sb.AppendLine("Step: " + results.Name + "\t" + rootModelType);
                    // Each flag line is emitted only when the nullable flag has a value; see
                    // AppendBoolProperty.
                    AppendBoolProperty(sb, nameof(results.UsedExtraSolver), results.UsedExtraSolver);
                    AppendBoolProperty(sb, nameof(results.UsedFomcModelForIoreFit), results.UsedFomcModelForIoreFit);
                    AppendBoolProperty(sb, nameof(results.UsedFomcFittedMeansForIoreInitials), results.UsedFomcFittedMeansForIoreInitials);
                    AppendBoolProperty(sb, nameof(results.UsedExtraSolverWhenFittingPrecursorModel), results.UsedExtraSolverWhenFittingPrecursorModel);
                    AppendBoolProperty(sb, nameof(results.FlowFractionsNormalized), results.FlowFractionsNormalized);

                    // These two flags are plain booleans and are written for every step, unlike
                    // the nullable flags above.
                    sb.AppendLine($" DfopParametersTransformed: {results.DfopParametersHaveBeenTransformed.ToString(CultureInfo.InvariantCulture)}");
                    sb.AppendLine($" IsEpaFit: {results.IsEpaFit.ToString(CultureInfo.InvariantCulture)}");

                    // NaN marks a statistic with no value; each scalar line from here down to the
                    // half-lives is skipped when its value is NaN, so a step without a chi-squared
                    // result simply has no Chi2 line.
                    if (!double.IsNaN(results.Chi2.Error))
                    {
                        sb.AppendLine(" Chi2: " + IoUtils.WriteNumberInvariant(results.Chi2.Error) + "\t" + IoUtils.WriteNumberInvariant(results.Chi2.Parameters) + "\t" + IoUtils.WriteNumberInvariant(results.Chi2.DegreesOfFreedom));
                    }

                    if (!double.IsNaN(results.SumOfSquaredResiduals))
                    {
                        sb.AppendLine(" SumSquaredResiduals: " + IoUtils.WriteNumberInvariant(results.SumOfSquaredResiduals));
                    }

                    if (!double.IsNaN(results.DegreesOfFreedom))
                    {
                        sb.AppendLine(" DOF: " + IoUtils.WriteNumberInvariant(results.DegreesOfFreedom));
                    }

                    if (!double.IsNaN(results.ResidualStandardError))
                    {
                        sb.AppendLine(" ResidualError: " + IoUtils.WriteNumberInvariant(results.ResidualStandardError));
                    }

                    if (!double.IsNaN(results.ObservedPredictedR2))
                    {
                        sb.AppendLine(" OvP_r2: " + IoUtils.WriteNumberInvariant(results.ObservedPredictedR2));
                    }

                    if (!double.IsNaN(results.ModelEfficiency))
                    {
                        sb.AppendLine(" ModelEfficiency: " + IoUtils.WriteNumberInvariant(results.ModelEfficiency));
                    }

                    if (!double.IsNaN(results.IoreRepresentativeHalfLife))
                    {
                        sb.AppendLine(" IoreRepresentativeHalfLife: " + IoUtils.WriteNumberInvariant(results.IoreRepresentativeHalfLife));
                    }

                    if (!double.IsNaN(results.FomcRepresentativeHalfLife))
                    {
                        sb.AppendLine(" FomcRepresentativeHalfLife: " + IoUtils.WriteNumberInvariant(results.FomcRepresentativeHalfLife));
                    }

                    // Collections are written only when they have entries, so an empty collection
                    // and an absent one produce the same text.
                    if (results.ModelTimes.Count > 0)
                    {
                        sb.AddList(" ModelTimes", results.ModelTimes);
                    }

                    if (results.Initials.Count > 0)
                    {
                        sb.AddDictionary(" Initials", results.Initials);
                    }

                    if (results.FittedMeans.Count > 0)
                    {
                        sb.AddDictionary(" FittedMeans", results.FittedMeans);
                    }

                    if (results.FittedErrors.Count > 0)
                    {
                        sb.AddDictionary(" FittedErrors", results.FittedErrors);
                    }

                    if (results.FittedTTests.Count > 0)
                    {
                        sb.AddDictionary(" FittedTTests", results.FittedTTests);
                    }

                    if (results.FittedLower90CI.Count > 0)
                    {
                        sb.AddDictionary(" FittedLower90CI", results.FittedLower90CI);
                    }

                    if (results.FittedUpper90CI.Count > 0)
                    {
                        sb.AddDictionary(" FittedUpper90CI", results.FittedUpper90CI);
                    }

                    if (results.FittedLower95CI.Count > 0)
                    {
                        sb.AddDictionary(" FittedLower95CI", results.FittedLower95CI);
                    }

                    if (results.FittedUpper95CI.Count > 0)
                    {
                        sb.AddDictionary(" FittedUpper95CI", results.FittedUpper95CI);
                    }

                    if (results.Penalties.Count > 0)
                    {
                        sb.AddDictionary(" Penalties", results.Penalties);
                    }

                    // Each correlation entry becomes its own dictionary block whose label has the
                    // entry key appended, e.g. key "k1" gives the label " ParamCorrelation_k1".
                    foreach (var param in results.ParamCorrelations)
                    {
                        sb.AddDictionary(" ParamCorrelation_" + param.Key, param.Value);
                    }

                    // Compartment blocks follow the step's own collections; their detail lines use
                    // a two-space indent, which nests them under the step's one-space lines.
                    foreach (var compResults in results.DataResults)
                    {
                        AddCompartmentResults(sb, compResults.Key, compResults.Value);
                    }

                    if (results.ExtraDataResults.Count > 0)
                    {
                        sb.AddDictionary(" ExtraModelResults", results.ExtraDataResults);
                    }

                    // Five system values are formatted into fixed positions. The sixth, water pore
                    // volume, is appended only if it was provided and is otherwise replaced by the
                    // text NaN, so the row always has six tab-separated values.
                    if (results.SystemParameters != null)
                    {
                        sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "  System Parameters:{0}\t{1}\t{2}\t{3}\t{4}",
                            IoUtils.WriteNumberInvariant(results.SystemParameters.SedimentMass),
                            IoUtils.WriteNumberInvariant(results.SystemParameters.ColumnSedRatio),
                            IoUtils.WriteNumberInvariant(results.SystemParameters.WaterColumnVolume),
                            IoUtils.WriteNumberInvariant(results.SystemParameters.OrganicCarbon),
                            IoUtils.WriteNumberInvariant(results.SystemParameters.Koc))
                            + (results.SystemParameters.IsWaterPoreVolumeProvided ? "\t" + IoUtils.WriteNumberInvariant(results.SystemParameters.WaterPoreVolume) : "\tNaN"));
                    }
                }

                // A blank line ends each completed fit's block.
                sb.AppendLine();
            }

            return sb.ToString();
        }

        /// <summary>
        /// Writes " Name: True" or " Name: False" for a flag that has a value and nothing for null,
        /// so an unset flag is told apart from false by the missing line.
        /// </summary>
        private static void AppendBoolProperty(StringBuilder sb, string propertyName, bool? propertyValue)
        {
            if (propertyValue is not null)
            {
                sb.AppendLine($" {propertyName}: {propertyValue.Value.ToString(CultureInfo.InvariantCulture)}");
            }
        }

        private static void AddCompartmentResults(StringBuilder outputStringBuilder, string compartmentName, CompartmentResults compartmentResults)
        {
            // The header line carries the dictionary key and the compartment's ExportName,
            // separated by a tab.
            outputStringBuilder.AppendLine($" CompartmentResults: " + compartmentName + "\t" + compartmentResults.ExportName);

            if (!double.IsNaN(compartmentResults.Chi2.Error))
            {
                outputStringBuilder.AppendLine(
                    $" Chi2: {IoUtils.WriteNumberInvariant(compartmentResults.Chi2.Error)}\t{IoUtils.WriteNumberInvariant(compartmentResults.Chi2.Parameters)}\t{IoUtils.WriteNumberInvariant(compartmentResults.Chi2.DegreesOfFreedom)}");
            }

            // The DT row is written when at least one of its six values is a number. Once written,
            // all six are included even if some are NaN, which keeps each value in a fixed column.
            // For example, if only Dt50 is set, the row still holds six fields, five of them NaN
            // values passed through WriteNumberInvariant.
            if (!double.IsNaN(compartmentResults.Dt50) || !double.IsNaN(compartmentResults.Dt90) ||
                !double.IsNaN(compartmentResults.Dt50K1) || !double.IsNaN(compartmentResults.Dt50K2) ||
                !double.IsNaN(compartmentResults.Dist50) || !double.IsNaN(compartmentResults.Dist90))
            {
                outputStringBuilder.AppendLine(
                    $"  DT50/DT90:{IoUtils.WriteNumberInvariant(compartmentResults.Dt50)}\t{IoUtils.WriteNumberInvariant(compartmentResults.Dt90)}\t{IoUtils.WriteNumberInvariant(compartmentResults.Dt50K1)}\t{IoUtils.WriteNumberInvariant(compartmentResults.Dt50K2)}\t{IoUtils.WriteNumberInvariant(compartmentResults.Dist50)}\t{IoUtils.WriteNumberInvariant(compartmentResults.Dist90)}");
            }

            if (!double.IsNaN(compartmentResults.ObservedPredictedR2))
            {
                outputStringBuilder.AppendLine("  OvP_r2: " + IoUtils.WriteNumberInvariant(compartmentResults.ObservedPredictedR2));
            }

            if (!double.IsNaN(compartmentResults.ModelEfficiency))
            {
                outputStringBuilder.AppendLine("  ModelEfficiency: " + IoUtils.WriteNumberInvariant(compartmentResults.ModelEfficiency));
            }

            // Per-compartment lists are skipped when empty, matching the step-level rule.
            if (compartmentResults.Observed.Count > 0)
            {
                outputStringBuilder.AddList("  Observed", compartmentResults.Observed);
            }

            if (compartmentResults.Times.Count > 0)
            {
                outputStringBuilder.AddList("  Times", compartmentResults.Times);
            }

            if (compartmentResults.Residuals.Count > 0)
            {
                outputStringBuilder.AddList("  Residuals", compartmentResults.Residuals);
            }

            if (compartmentResults.Modelled.Count > 0)
            {
                outputStringBuilder.AddList("  Modelled", compartmentResults.Modelled);
            }

            if (compartmentResults.Fitted.Count > 0)
            {
                outputStringBuilder.AddList("  Fitted", compartmentResults.Fitted);
            }
        }
    }
}
