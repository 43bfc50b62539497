/*
 * Sheet names and fixed cell anchors for a spreadsheet export; each three-entry list holds one
 * anchor per result slot.
 */
namespace Com.Norritor.Cake.CakeApp.Model.Reports
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    internal class NaftaSpreadsheetConstants
    {
        internal const string MainSheetName = "Summary";
        internal const string ResidualChartsSheetName = "Residual Charts";
        internal const string DataSheetName = "Data";
        internal const string PredictedDataSheetName = "Predicted Curve Data";
        /// <summary>
        /// Observations start on row 4 of the Summary sheet but on row 3 of the Data sheet.
        /// </summary>
        internal const string MainSheetObservationsTimeColumnStartingCell = "A4";
        internal const string MainSheetObservationsConcentrationColumnStartingCell = "B4";
        internal const string MainSheetMainChartTitle = "<DATA SET>";
        /// <summary>
        /// Three residual chart titles, one for each of the three result slots in the lists below.
        /// </summary>
        internal static readonly IList<string> ResidualsChartTitles = new ReadOnlyCollection<string>(
            ["<FIRST RESIDUALS>", "<SECOND RESIDUALS>", "<THIRD RESIDUALS>"]);
        internal const string MainSheetLowerTableStartingCell = "E26";
        internal const string DataSheetObservationsTimeColumnStartingCell = "A3";
        internal const string DataSheetObservationsConcentrationColumnStartingCell = "B3";
        /// <summary>
        /// On the Data sheet each slot takes a column pair: names at C1, E1 and G1, predicted
        /// values from C3, E3 and G3, and residuals from D3, F3 and H3. Slot 0 therefore fills
        /// columns C and D, next to the observations in A and B.
        /// </summary>
        internal static readonly IList<string> DataSheetResultsNames = new ReadOnlyCollection<string>(
            ["C1", "E1", "G1"]);
        internal static readonly IList<string> DataSheetPredictedValuesStartingCells = new ReadOnlyCollection<string>(
            ["C3", "E3", "G3"]);
        internal static readonly IList<string> DataSheetResidualsStartingCells = new ReadOnlyCollection<string>(
            ["D3", "F3", "H3"]);
        /// <summary>
        /// On the predicted-curve sheet the pairs start at column A: slot 1 has its name at C1, its
        /// times from C3 and its values from D3.
        /// </summary>
        internal static readonly IList<string> PredictedSheetResultsNames = new ReadOnlyCollection<string>(
            ["A1", "C1", "E1"]);
        internal static readonly IList<string> PredictedDataTimeStartingCells = new ReadOnlyCollection<string>(
            ["A3", "C3", "E3"]);
        internal static readonly IList<string> PredictedDataValueValueStartingCells = new ReadOnlyCollection<string>(
            ["B3", "D3", "F3"]);
    }
}
