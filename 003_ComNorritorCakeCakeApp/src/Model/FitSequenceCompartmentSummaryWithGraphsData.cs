using Com.Norritor.Cake.CakeApp.Execution;
using Com.Norritor.Cake.CakeApp.Model.Reports;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms.DataVisualization.Charting;

namespace Com.Norritor.Cake.CakeApp.Model
{
    /// <summary>
    /// One column of the summary with graphs export for a single compartment of one fit: the
    /// report-ready values, row by row, and the fit and residual charts of that compartment.
    /// </summary>
    public class FitSequenceCompartmentSummaryWithGraphsData : FitSequenceCompartmentSummaryData
    {
        public FitSequenceCompartmentSummaryWithGraphsData(FitResults fitResults, Compartment initialModelState, ModelType modelType, string compartment, DataModel model, string fitName, int decayTimeThreshold)
            : base(fitName, initialModelState, fitResults, modelType, compartment, decayTimeThreshold)
        {
            string initialValue = FormatNumberAsString(GetInitialValue(fitResults, compartment), MissingValueType.NotDetermined);

            // The rate parameters span two rows: the first line of the rate text, then the rest
            // (the second rate of DFOP and HS, beta of FOMC, k of IORE, the exchange rates of the
            // water-sediment models), so single-rate models leave the second row empty.
            string[] rateLines = RateParametersEstimateAndProbability.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            string firstRate = rateLines[0];
            string otherRates = string.Join(Environment.NewLine, rateLines.Skip(1));

            // The "Visual Fit" and "FOCUS decision step" rows are the assessor's judgement and are
            // left empty for them to fill in.
            List<string> exportColumn = new List<string>
            {
                FitName,
                ModelType,
                string.Empty,
                initialValue,
                ChiSq,
                firstRate,
                otherRates,
                GetBreakParameterText(fitResults, modelType, compartment),
                Dt50,
                Dt90,
                RepresentativeDt50,
            };

            // The generator uses the parent layout only for the compartment named exactly
            // "Parent"; every other compartment has the three formation-fraction rows.
            if (compartment != "Parent")
            {
                exportColumn.Add(FlowFractions.FlowFraction1);
                exportColumn.Add(FlowFractions.FlowFraction2);
                exportColumn.Add(FlowFractions.FlowFraction3);
            }

            exportColumn.Add(string.Empty);
            ExportColumn = exportColumn;

            Charts = GetCharts(model, fitResults, compartment, CompartmentMissingFromFitResults);
        }

        /// <summary>
        /// The row values in the order of the generator's row headers, with one value per row (the
        /// rate parameters take two).
        /// </summary>
        public IEnumerable<string> ExportColumn { get; }

        /// <summary>
        /// PNG images of the observed and fitted values and of the residuals. Both streams are
        /// empty when the charts could not be made, for example when the compartment is missing
        /// from the fit results.
        /// </summary>
        public (MemoryStream FitGraph, MemoryStream ResidualGraph) Charts { get; }

        /// <summary>
        /// The starting amount: Parent_0 for the water phase, M0sed_Parent for the sediment phase,
        /// their sum for the total, and "&lt;compartment&gt;_0" otherwise.
        /// </summary>
        private static double GetInitialValue(FitResults fitResults, string compartment)
        {
            switch (compartment)
            {
                case "Parent_W":
                    return GetParameterValue(parameterName: "Parent_0", fittedParameterName: "Parent_0", fitResults: fitResults);
                case "Parent_S":
                    return GetParameterValue(parameterName: "M0sed_Parent", fittedParameterName: "M0sed_Parent", fitResults: fitResults);
                case "Parent_Total":
                    return GetParameterValue(parameterName: "Parent_0", fittedParameterName: "Parent_0", fitResults: fitResults) +
                        GetParameterValue(parameterName: "M0sed_Parent", fittedParameterName: "M0sed_Parent", fitResults: fitResults);
                default:
                    return GetParameterValue(parameterName: compartment + "_0", fittedParameterName: compartment + "_0", fitResults: fitResults);
            }
        }

        /// <summary>
        /// g for DFOP and the breakpoint tb for HS; the other models have neither.
        /// </summary>
        private static string GetBreakParameterText(FitResults fitResults, ModelType modelType, string compartment)
        {
            switch (modelType)
            {
                case Com.Norritor.Cake.CakeApp.Model.ModelType.DFOP:
                    return "g: " + FormatNumberAsString(GetParameterValue(parameterName: "g_" + compartment, fittedParameterName: "g_" + compartment, fitResults: fitResults), MissingValueType.NotDetermined);
                case Com.Norritor.Cake.CakeApp.Model.ModelType.HS:
                    return "tb: " + FormatNumberAsString(GetParameterValue(parameterName: "tb", fittedParameterName: "tb_" + compartment, fitResults: fitResults), MissingValueType.NotDetermined);
                default:
                    return StringFormatter.ToReportString(MissingValueType.NotApplicable);
            }
        }

        /// <summary>
        /// Draws the compartment's fit and residual charts without extra metabolite curves. The
        /// chart generator draws every chart on one shared control, so each image is saved before
        /// the next chart is made.
        /// </summary>
        private static (MemoryStream FitGraph, MemoryStream ResidualGraph) GetCharts(DataModel model, FitResults fitResults, string compartment, bool compartmentMissingFromFitResults)
        {
            MemoryStream fitGraph = new MemoryStream();
            MemoryStream residualGraph = new MemoryStream();

            if (compartmentMissingFromFitResults)
            {
                return (fitGraph, residualGraph);
            }

            try
            {
                ChartGenerator chartGenerator = new ChartGenerator(model, fitResults);
                chartGenerator.GetMainChart(compartment, new List<FitMetCurve>()).mainChart.Chart.SaveImage(fitGraph, ChartImageFormat.Png);
                chartGenerator.GetResidualChart(compartment, new List<FitMetCurve>()).Chart.SaveImage(residualGraph, ChartImageFormat.Png);
            }
            catch (Exception)
            {
                // A fit that cannot be charted still gets its column; the empty streams tell the
                // generator to warn that some charts are missing.
                fitGraph.SetLength(0);
                residualGraph.SetLength(0);
            }

            fitGraph.Position = 0;
            residualGraph.Position = 0;
            return (fitGraph, residualGraph);
        }
    }
}
