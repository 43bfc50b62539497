/*
 * Fills a copy of a workbook template with up to three single-compartment fit results in the NAFTA
 * layout. Each public entry point checks its input and wraps each fit in a
 * FitResultsForSpreadsheet, which carries the fit, a label and an optional model type.
 * GenerateSpreadsheet then checks that all fits share the same observed data and drops any missing
 * fits. It reorders the rest by model type, because each writer treats list position as the
 * template slot. It then writes the "Summary", "Residual Charts", "Data" and "Predicted Curve
 * Data" sheets and forces a full recalculation when the workbook is opened. The returned
 * ExcelPackage is neither saved nor disposed here.
 */
using System.Text.RegularExpressions;

using OfficeOpenXml;

using Com.Norritor.Cake.CakeApp.Execution;
using Com.Norritor.Cake.CakeApp.Utilities;

using OfficeOpenXml.Drawing.Chart;
using System.Xml;

namespace Com.Norritor.Cake.CakeApp.Model.Reports {
/// <summary>
/// Produces the workbook from a template file that must already contain the four named sheets and
/// the charts whose placeholder titles are replaced below.
/// </summary>
internal class NaftaSpreadsheetGenerator : INaftaSpreadsheetGenerator {
    /// <summary>
    /// Only the file reference is stored; the template is opened again for each generated
    /// spreadsheet.
    /// </summary>
    public NaftaSpreadsheetGenerator(FileInfo template) {
        this.template = template;
    }

    /// <summary>
    /// Accepts one sequence of exactly three EPA fit steps; each step becomes one result slot.
    /// </summary>
    public ExcelPackage GenerateNaftaSpreadsheet(CompletedFitSequence naftaFitSequence) {
        if (naftaFitSequence is null) { throw new ArgumentNullException(nameof(naftaFitSequence)); }

        // The EPA check runs before the count check, so an empty step list passes it and is then
        // rejected by the count check.
        if (naftaFitSequence.Steps.Any(x => !x.IsEpaFit)) { throw new ArgumentException("Not a valid NAFTA fit sequence."); }
        if (naftaFitSequence.Steps.Count != 3) { throw new ArgumentException("Unexpected number of fit steps in NAFTA fit sequence."); }

        // Steps are wrapped with the FitResults constructor, which leaves ModelType null.
        // Canonical ordering therefore leaves them in step order, and the summary rows are matched
        // by step name.
        return GenerateSpreadsheet(naftaFitSequence.DisplayName,
                                   new FitResultsForSpreadsheet(naftaFitSequence.Steps[0]),
                                   new FitResultsForSpreadsheet(naftaFitSequence.Steps[1]),
                                   new FitResultsForSpreadsheet(naftaFitSequence.Steps[2]));
    }

    /// <summary>
    /// Combines one to three separate sequences that each hold exactly one step. The second and
    /// third may be null and are then simply left out.
    /// </summary>
    public ExcelPackage GenerateCustomNaftaSpreadsheet(CompletedFitSequence firstFitSequence, CompletedFitSequence secondFitSequence = null, CompletedFitSequence thirdFitSequence = null) {
        if (firstFitSequence is null) { throw new ArgumentNullException(nameof(firstFitSequence)); }

        if (firstFitSequence.Steps.Count != 1 ||
            (secondFitSequence is not null && secondFitSequence.Steps.Count != 1) ||
            (thirdFitSequence is not null && thirdFitSequence.Steps.Count != 1)) { throw new ArgumentException("Not a valid NAFTA fit sequence."); }

        // The title drops the trailing parenthesised part of the first sequence's name: "Soil A
        // (SFO)" gives "Soil A". A name with no " (...)" is used unchanged.
        Match match = Regex.Match(firstFitSequence.DisplayName, "(.*) \\(.*\\)");
        string spreadSheetTitle = match.Success ? match.Groups[1].Value : firstFitSequence.DisplayName;

        return GenerateSpreadsheet(spreadSheetTitle,
                                   new FitResultsForSpreadsheet(firstFitSequence),
                                   secondFitSequence is null ? null : new FitResultsForSpreadsheet(secondFitSequence),
                                   thirdFitSequence is null ? null : new FitResultsForSpreadsheet(thirdFitSequence));
    }

    /// <summary>
    /// Pairs a fit with the label shown on the sheets and, when known, its model type.
    /// ImposeCanonicalOrdering and WriteSummarySheet use the type to place the fit.
    /// </summary>
    private class FitResultsForSpreadsheet {
        /// <summary>
        /// Used for the steps of a single sequence; the label is the step's own name and ModelType
        /// stays null.
        /// </summary>
        public FitResultsForSpreadsheet(FitResults fitResults) {
            FitResults = fitResults;
            ResultsDisplayName = fitResults.Name;
        }

        /// <summary>
        /// Single throws unless the sequence has exactly one step.
        /// </summary>
        public FitResultsForSpreadsheet(CompletedFitSequence completedFitSequence) {
            FitResults = completedFitSequence.Steps.Single();

            // Keeps only the text inside the last " (...)": "Soil A (SFO)" gives the label "SFO".
            // Otherwise the whole display name is the label.
            Match match = Regex.Match(completedFitSequence.DisplayName, ".* \\((.*)\\)");
            ResultsDisplayName = match.Success ? match.Groups[1].Value : completedFitSequence.DisplayName;
            // Taken from the initial model state, so a known type drives ordering and summary
            // placement instead of the label text.
            ModelType = completedFitSequence.InitialModelState.Model.Type;
        }

        public FitResults FitResults { get; private set; }
        public string ResultsDisplayName { get; private set; }
        public ModelType? ModelType { get; private set; }
    }

    /// <summary>
    /// Each supplied fit must have exactly one compartment. The second and third fits' observed
    /// (time, value) series must equal the first one's point by point. This matters because only
    /// the first fit's observations are written, and every fit's predicted and residual rows are
    /// laid against them.
    /// </summary>
    private static void ValidateFitResultsForSpreadsheet(FitResults firstFitResults, FitResults secondFitResults, FitResults thirdFitResults) {
        if (firstFitResults is null) { throw new ArgumentNullException(nameof(firstFitResults)); }

        if (firstFitResults.DataResults.Count != 1 ||
            (secondFitResults is not null && secondFitResults.DataResults.Count != 1) ||
            (thirdFitResults is not null && thirdFitResults.DataResults.Count != 1)) { throw new ArgumentException("Wrong number of compartments."); }

        CompartmentResults firstFitCompartmentResults = firstFitResults.DataResults.Single().Value;
        // Times[i] is paired with Observed[i], so Observed needs at least as many entries as
        // Times. The list is built once because it is compared up to twice.
        List<PointD> firstFitData =
        [
            .. firstFitCompartmentResults.Times
                                         .Select((t, i) => new PointD(t, firstFitCompartmentResults.Observed[i]))
        ];

        if (secondFitResults is not null) {
            CompartmentResults secondFitCompartmentResults = secondFitResults.DataResults.Single().Value;
            IEnumerable<PointD> secondFitData = secondFitCompartmentResults.Times
                                                                           .Select((t, i) => new PointD(t, secondFitCompartmentResults.Observed[i]));

            if (!firstFitData.SequenceEqual(secondFitData)) { throw new ArgumentException("Second and first data sets do not match."); }
        }

        if (thirdFitResults is not null) {
            CompartmentResults thirdFitCompartmentResults = thirdFitResults.DataResults.Single().Value;
            IEnumerable<PointD> thirdFitData = thirdFitCompartmentResults.Times
                                                                         .Select((t, i) => new PointD(t, thirdFitCompartmentResults.Observed[i]));

            if (!firstFitData.SequenceEqual(thirdFitData)) { throw new ArgumentException("Third and first data sets do not match."); }
        }
    }

    /// <summary>
    /// Moves an SFO fit to slot 0, DFOP to slot 1 and IORE to slot 2 by swapping, whenever the
    /// current occupant has a known, different type. A slot whose occupant has a null type is left
    /// alone. Example: [IORE, SFO, DFOP] becomes [SFO, IORE, DFOP] after the first step and [SFO,
    /// DFOP, IORE] after the second.
    /// </summary>
    private static void ImposeCanonicalOrdering(IList<FitResultsForSpreadsheet> resultsForSpreadsheet) {
        // No count check is needed here because the list always holds at least the first fit.
        if (resultsForSpreadsheet[0].ModelType is not null && resultsForSpreadsheet[0].ModelType != ModelType.SFO) {
            FitResultsForSpreadsheet sfoResults = resultsForSpreadsheet.FirstOrDefault(x => x.ModelType == ModelType.SFO);
            if (sfoResults is not null) { resultsForSpreadsheet.Swap(0, resultsForSpreadsheet.IndexOf(sfoResults)); }
        }

        // An earlier slot can be pulled back: [DFOP, IORE] has no SFO, so DFOP swaps from slot 0
        // to slot 1, giving [IORE, DFOP].
        if (resultsForSpreadsheet.Count > 1 && resultsForSpreadsheet[1].ModelType is not null && resultsForSpreadsheet[1].ModelType != ModelType.DFOP) {
            FitResultsForSpreadsheet dfopResults = resultsForSpreadsheet.FirstOrDefault(x => x.ModelType is not null && x.ModelType == ModelType.DFOP);
            if (dfopResults is not null) { resultsForSpreadsheet.Swap(1, resultsForSpreadsheet.IndexOf(dfopResults)); }
        }

        if (resultsForSpreadsheet.Count > 2 && resultsForSpreadsheet[2].ModelType is not null && resultsForSpreadsheet[2].ModelType != ModelType.IORE) {
            FitResultsForSpreadsheet iOReResults = resultsForSpreadsheet.FirstOrDefault(x => x.ModelType is not null && x.ModelType == ModelType.IORE);
            if (iOReResults is not null) { resultsForSpreadsheet.Swap(2, resultsForSpreadsheet.IndexOf(iOReResults)); }
        }
    }

    /// <summary>
    /// Finds the first chart whose title exactly matches the placeholder and renames it. First
    /// throws if no chart matches, so each placeholder can be replaced only once per package.
    /// </summary>
    private static void SetChartTitle(ExcelWorksheet worksheet, string currentTitle, string newTitle) {
        worksheet.Drawings
                 .OfType<ExcelChart>()
                 .First(x => x.Title.Text.Equals(currentTitle, StringComparison.InvariantCulture))
                 .Title.Text = newTitle;
    }

    /// <summary>
    /// Writes times down one column and observed concentrations down another, starting at the given
    /// cells.
    /// </summary>
    private static void WriteObservations(FitResults fitResults, ExcelWorksheet sheet, ExcelRange timeColumnStartingCell, ExcelRange concentrationColumnStartingCell) {
        int row = timeColumnStartingCell.Start.Row;
        int column = timeColumnStartingCell.Start.Column;

        int chartRow = concentrationColumnStartingCell.Start.Row;
        int chartColumn = concentrationColumnStartingCell.Start.Column;

        CompartmentResults compartmentResults = fitResults.DataResults.Single().Value;

        List<PointD> seriesValues =
        [
            .. compartmentResults.Times
                                 .Select((t, i) => new PointD(t, compartmentResults.Observed[i]))
        ];
        foreach (PointD point in seriesValues) {
            sheet.Cells[row, column               ].Value = point.X;

            // NaN concentrations leave the cell empty rather than writing NaN, but both rows still
            // advance so later times and values stay aligned.
            if (!double.IsNaN(point.Y)) { sheet.Cells[chartRow, chartColumn].Value = point.Y; }

            // Advance row. We should never advance the column, because we want a single column of time values followed by a single column of concentration values.
            row++;
            chartRow++;
        }
    }
    
    /// <summary>
    /// Walks the Fitted series and takes Residuals[i] at the same index, writing predicted values
    /// and residuals into two parallel columns.
    /// </summary>
    private static void WritePredictedValuesAndResiduals(FitResults fitResults, ExcelWorksheet sheet, ExcelRange predictedValueColumnStartingCell, ExcelRange residualColumnStartingCell) {
        int row = predictedValueColumnStartingCell.Start.Row;
        int column = predictedValueColumnStartingCell.Start.Column;
        int residualRow = residualColumnStartingCell.Start.Row;
        int residualColumn = residualColumnStartingCell.Start.Column;

        CompartmentResults compartmentResults = fitResults.DataResults.Single().Value;

        List<PointD> seriesValues =
        [
            .. compartmentResults.Fitted
                                 .Select((x, i) => new PointD(x, compartmentResults.Residuals[i]))
        ];

        foreach (PointD point in seriesValues) {
            // Each NaN is skipped on its own, so a row can hold a residual without a predicted
            // value, or the other way round.
            if (!double.IsNaN(point.X)) { sheet.Cells[row, column].Value = point.X; }
            if (!double.IsNaN(point.Y)) { sheet.Cells[residualRow, residualColumn].Value = point.Y; }

            // Advance row. We should never advance the column, because we expect two "columns", each containing a single series.
            row++;
            residualRow++;
        }
    }
    
    /// <summary>
    /// Uses the model time grid in ModelTimes, not the observation times. Its length sets how many
    /// rows are written, and Modelled is indexed by the same position.
    /// </summary>
    private static void WritePredictedCurveData(FitResults fitResults, ExcelWorksheet sheet, ExcelRange timeColumnStartingCell, ExcelRange valueColumnStartingCell) {
        int row = timeColumnStartingCell.Start.Row;
        int column = timeColumnStartingCell.Start.Column;
        int valueRow = valueColumnStartingCell.Start.Row;
        int valueColumn = valueColumnStartingCell.Start.Column;

        CompartmentResults compartmentResults = fitResults.DataResults.Single().Value;

        List<PointD> seriesValues =
        [
            .. fitResults.ModelTimes
                         .Select((x, i) => new PointD(x, compartmentResults.Modelled[i]))
        ];

        foreach (PointD point in seriesValues) {
            sheet.Cells[row, column].Value = point.X;
            if (!double.IsNaN(point.Y)) { sheet.Cells[valueRow, valueColumn].Value = point.Y; }

            // Advance row. We should never advance the column, because we expect two "columns", each containing a single series.
            row++;
            valueRow++;
        }
    }

    /// <summary>
    /// Sets the summary chart title and writes the first fit's observations at A4 and B4. It then
    /// fills one table row per model, starting at E26.
    /// </summary>
    private static void WriteSummarySheet(ExcelPackage excelPackage, string displayName, IList<FitResultsForSpreadsheet> resultsForSpreadsheet) {
        ExcelWorksheet summarySheet = excelPackage.Workbook.Worksheets["Summary"];

        // Set title.
        SetChartTitle(summarySheet, "<DATA SET>", displayName);

        // Write data points into the summary sheet.
        ExcelRange timePointsStart = summarySheet.Cells["A4"];
        ExcelRange concentrationsStart = summarySheet.Cells["B4"];
        WriteObservations(resultsForSpreadsheet.First().FitResults, summarySheet, timePointsStart, concentrationsStart);

        // Write estimated values into table in summary sheet.
        ExcelRange summaryResults = summarySheet.Cells["E26"];
        int rowSummaryResults = summaryResults.Start.Row;
        int columnSummaryResultsMin1 = summaryResults.Start.Column - 1;

        // When the type is known it decides the match. Otherwise the label must contain "SFO" as a
        // case-sensitive substring, because && binds tighter than ||. When no fit matches, the row
        // keeps the template's contents.
        FitResults sfoFitResults = resultsForSpreadsheet.Where(x => !x.ModelType.HasValue && x.ResultsDisplayName.Contains("SFO") ||
                                                                      x.ModelType.HasValue && x.ModelType.Value == ModelType.SFO
                                                         ).Select(x => x.FitResults).FirstOrDefault();

        FitResults dfopFitResults = resultsForSpreadsheet.Where(x => !x.ModelType.HasValue && x.ResultsDisplayName.Contains("DFOP") ||
                                                                       x.ModelType.HasValue && x.ModelType.Value == ModelType.DFOP
                                                          ).Select(x => x.FitResults).FirstOrDefault();

        FitResults iOReFitResults = resultsForSpreadsheet.Where(x => !x.ModelType.HasValue && x.ResultsDisplayName.Contains("IORE") ||
                                                                      x.ModelType.HasValue && x.ModelType.Value == ModelType.IORE
                                                          ).Select(x => x.FitResults).FirstOrDefault();

        if (sfoFitResults is not null) {
            CompartmentResults sfoCompartmentResults = sfoFitResults.DataResults.Single().Value;
            summarySheet.Cells[rowSummaryResults,     columnSummaryResultsMin1 + 1].Value = sfoCompartmentResults.Dt50;
            summarySheet.Cells[rowSummaryResults,     columnSummaryResultsMin1 + 2].Value = sfoCompartmentResults.Dt90;
            // A missing Chi2 writes a null value into the cell.
            summarySheet.Cells[rowSummaryResults,     columnSummaryResultsMin1 + 3].Value = sfoCompartmentResults.Chi2?.Error;
            summarySheet.Cells[rowSummaryResults,     columnSummaryResultsMin1 + 4].Value = TryGetParameterValue(sfoFitResults, FitResultsParameterNames.Parent0);
            summarySheet.Cells[rowSummaryResults,     columnSummaryResultsMin1 + 5].Value = TryGetParameterValue(sfoFitResults, FitResultsParameterNames.ParentK);
        }

        if (dfopFitResults is not null) {
            CompartmentResults dfopCompartmentResults = dfopFitResults.DataResults.Single().Value;
            summarySheet.Cells[rowSummaryResults + 1, columnSummaryResultsMin1 + 1].Value = dfopCompartmentResults.Dt50;
            summarySheet.Cells[rowSummaryResults + 1, columnSummaryResultsMin1 + 2].Value = dfopCompartmentResults.Dt90;
            summarySheet.Cells[rowSummaryResults + 1, columnSummaryResultsMin1 + 3].Value = dfopCompartmentResults.Chi2?.Error;
            summarySheet.Cells[rowSummaryResults + 1, columnSummaryResultsMin1 + 4].Value = TryGetParameterValue(dfopFitResults, FitResultsParameterNames.Parent0);
            summarySheet.Cells[rowSummaryResults + 1, columnSummaryResultsMin1 + 7].Value = TryGetParameterValue(dfopFitResults, FitResultsParameterNames.ParentK1);
            summarySheet.Cells[rowSummaryResults + 1, columnSummaryResultsMin1 + 8].Value = TryGetParameterValue(dfopFitResults, FitResultsParameterNames.ParentK2);
            summarySheet.Cells[rowSummaryResults + 1, columnSummaryResultsMin1 + 9].Value = TryGetParameterValue(dfopFitResults, FitResultsParameterNames.ParentG);
        }

        if (iOReFitResults is not null) {
            CompartmentResults iOReCompartmentResults = iOReFitResults.DataResults.Single().Value;
            summarySheet.Cells[rowSummaryResults + 2, columnSummaryResultsMin1 + 1].Value = iOReCompartmentResults.Dt50;
            summarySheet.Cells[rowSummaryResults + 2, columnSummaryResultsMin1 + 2].Value = iOReCompartmentResults.Dt90;
            summarySheet.Cells[rowSummaryResults + 2, columnSummaryResultsMin1 + 3].Value = iOReCompartmentResults.Chi2?.Error;
            summarySheet.Cells[rowSummaryResults + 2, columnSummaryResultsMin1 + 4].Value = TryGetParameterValue(iOReFitResults, FitResultsParameterNames.Parent0);
            summarySheet.Cells[rowSummaryResults + 2, columnSummaryResultsMin1 + 5].Value = TryGetParameterValue(iOReFitResults, FitResultsParameterNames.ParentK);
            summarySheet.Cells[rowSummaryResults + 2, columnSummaryResultsMin1 + 6].Value = TryGetParameterValue(iOReFitResults, FitResultsParameterNames.N);
        }
    }

    /// <summary>
    /// Renames the three residual chart placeholders after the slot labels. Unused slots get an
    /// empty title, so the template must still contain all three placeholders or SetChartTitle
    /// throws.
    /// </summary>
    private static void WriteResidualChartsSheet(ExcelPackage excelPackage, IList<FitResultsForSpreadsheet> resultsForSpreadsheet) {
        ExcelWorksheet residualChartsSheet = excelPackage.Workbook.Worksheets["Residual Charts"];

        for (int i = 0; i < 3; i++) {
            SetChartTitle(residualChartsSheet, NaftaSpreadsheetConstants.ResidualsChartTitles[i], i < resultsForSpreadsheet.Count ? resultsForSpreadsheet[i].ResultsDisplayName : string.Empty);
        }
    }

    /// <summary>
    /// Observations go at A3 and B3. Each of the three slots then gets its label, predicted values
    /// and residuals at the cells listed in NaftaSpreadsheetConstants.
    /// </summary>
    private static void WriteDataSheet(ExcelPackage excelPackage, IList<FitResultsForSpreadsheet> resultsForSpreadsheet) {
        ExcelWorksheet dataSheet = excelPackage.Workbook.Worksheets["Data"];

        // Write data points.
        ExcelRange observationsTimePointsStart = dataSheet.Cells["A3"];
        ExcelRange observationsConcentrationsStart = dataSheet.Cells["B3"];
        WriteObservations(resultsForSpreadsheet.First().FitResults, dataSheet, observationsTimePointsStart, observationsConcentrationsStart);

        // Write predicted values and residuals.
        for (int i = 0; i < 3; i++) {
            ExcelRange predictedValuesStart = dataSheet.Cells[NaftaSpreadsheetConstants.DataSheetPredictedValuesStartingCells[i]];
            ExcelRange residualsStart = dataSheet.Cells[NaftaSpreadsheetConstants.DataSheetResidualsStartingCells[i]];
            ExcelRange resultsName = dataSheet.Cells[NaftaSpreadsheetConstants.DataSheetResultsNames[i]];
            if (i < resultsForSpreadsheet.Count) {
                resultsName.Value = resultsForSpreadsheet[i].ResultsDisplayName;
                WritePredictedValuesAndResiduals(resultsForSpreadsheet[i].FitResults, dataSheet, predictedValuesStart, residualsStart);
            }
            else {
                // An unused slot only has its label blanked; its value columns keep whatever the
                // template holds.
                resultsName.Value = string.Empty;
            }
        }
    }

    /// <summary>
    /// Same slot pattern as the Data sheet, but writes each fit's curve on its own model time grid.
    /// </summary>
    private static void WritePredictedCurvesSheet(ExcelPackage excelPackage, IList<FitResultsForSpreadsheet> resultsForSpreadsheet) {
        ExcelWorksheet predictedCurvesSheet = excelPackage.Workbook.Worksheets["Predicted Curve Data"];

        for (int i = 0; i < 3; i++) {
            ExcelRange timeValuesStart = predictedCurvesSheet.Cells[NaftaSpreadsheetConstants.PredictedDataTimeStartingCells[i]];
            ExcelRange predictedValuesStart = predictedCurvesSheet.Cells[NaftaSpreadsheetConstants.PredictedDataValueValueStartingCells[i]];
            ExcelRange resultsName = predictedCurvesSheet.Cells[NaftaSpreadsheetConstants.PredictedSheetResultsNames[i]];
            if (i < resultsForSpreadsheet.Count) {
                resultsName.Value = resultsForSpreadsheet[i].ResultsDisplayName;
                WritePredictedCurveData(resultsForSpreadsheet[i].FitResults, predictedCurvesSheet, timeValuesStart, predictedValuesStart);
            }
            else {
                resultsName.Value = string.Empty;
            }
        }
    }

    /// <summary>
    /// Turns on automatic calculation and sets fullCalcOnLoad and forceFullCalc to true on the
    /// workbook's calcPr element. This makes the template's formulas and charts recompute from the
    /// written values when the file is opened.
    /// </summary>
    private static void EnsureRecalculationOnLoad(ExcelPackage excelPackage) {
        excelPackage.Workbook.CalcMode = ExcelCalcMode.Automatic;

        // Relies on the workbook element being the second child of the workbook XML. First throws
        // if no calcPr element exists.
        XmlNode calcNode = excelPackage.Workbook.WorkbookXml.ChildNodes[1].ChildNodes.OfType<XmlNode>().First(x => x.Name == "calcPr");
        // Existing attributes are removed before the new ones are appended, so each attribute ends
        // up on the element only once.
        calcNode.Attributes.Remove(calcNode.Attributes["fullCalcOnLoad"]);
        calcNode.Attributes.Remove(calcNode.Attributes["forceFullCalc"]);

        XmlAttribute fullCalcOnLoadNode = excelPackage.Workbook.WorkbookXml.CreateAttribute("fullCalcOnLoad");
        XmlAttribute forceFullCalcNode = excelPackage.Workbook.WorkbookXml.CreateAttribute("forceFullCalc");
        fullCalcOnLoadNode.Value = "true";
        forceFullCalcNode.Value = "true";

        calcNode.Attributes.Append(fullCalcOnLoadNode);
        calcNode.Attributes.Append(forceFullCalcNode);
    }
    
    /// <summary>
    /// All writers depend on the validated, ordered list, so validation and ordering must come
    /// before anything is written.
    /// </summary>
    private ExcelPackage GenerateSpreadsheet(string displayName, FitResultsForSpreadsheet firstFitResults, FitResultsForSpreadsheet secondFitResults = null, FitResultsForSpreadsheet thirdFitResults = null) {
        // Validate fit data is compatible with NAFTA spreadsheets.
        ValidateFitResultsForSpreadsheet(firstFitResults.FitResults, secondFitResults?.FitResults, thirdFitResults?.FitResults);

        // Build list of FitResults skipping nulls.
        List<FitResultsForSpreadsheet> resultsForSpreadsheet =
        [
            .. (new[] { firstFitResults, secondFitResults, thirdFitResults })
               .Where(x => x is not null)
        ];
        
        // Ordering must happen before writing because every writer maps list index 0 to 2 onto the
        // template's three slots.
        ImposeCanonicalOrdering(resultsForSpreadsheet);

        // Open template.
        var excelPackage = new ExcelPackage(template, useStream: true);

        // Only the first entry's observations are written; validation has already ensured the
        // others are identical.
        WriteSummarySheet(excelPackage, displayName, resultsForSpreadsheet);
        WriteResidualChartsSheet(excelPackage, resultsForSpreadsheet);
        WriteDataSheet(excelPackage, resultsForSpreadsheet);
        WritePredictedCurvesSheet(excelPackage, resultsForSpreadsheet);

        // Ensure recalculation.
        EnsureRecalculationOnLoad(excelPackage);
        return excelPackage;
    }
    /// <summary>
    /// Looks up a parameter first among the fitted means, then among the initial values marked
    /// fixed. Only for the key "N" does it also try "N_Parent" in the same order. It returns null
    /// when nothing is found, leaving the summary cell empty.
    /// </summary>
    private static double? TryGetParameterValue(FitResults fitResults, string fitResultsKey) {
        // Try to get a fitted value with the given key.
        if (fitResults.FittedMeans.TryGetValue(fitResultsKey, out double fitValue)) { return fitValue; }

        // Try to get a fixed initial value with the given key.
        if (fitResults.Initials.TryGetValue(fitResultsKey, out ModelParam initValue) && initValue.IsFixed) { return initValue.InitialValue; }

        // If the key is N, the sometimes need to use the Parent key.
        if (fitResultsKey.Equals("N")) {
            // The suffixed key is checked only after the plain key has failed in both
            // dictionaries.
            if (fitResults.FittedMeans.ContainsKey(fitResultsKey + "_Parent"))                                            { return fitResults.FittedMeans[fitResultsKey + "_Parent"];   }
            if (fitResults.Initials.ContainsKey(fitResultsKey + "_Parent") && 
                fitResults.Initials[fitResultsKey + "_Parent"].IsFixed)                                                   { return fitResults.Initials[fitResultsKey + "_Parent"].InitialValue; }
        }

        return null;
    }
    /// <summary>
    /// Only read when a package is opened in GenerateSpreadsheet.
    /// </summary>
    private readonly FileInfo template;
}
}
