/*
 * Builds a NAFTA workbook from the template next to the test binaries, either from the EPA
 * sequence or from three single fits, saves it to a temporary file and reopens it with EPPlus. The
 * test then compares chart titles and fixed template cells with the fit results of the matching
 * steps, and deletes the file in every case.
 */
using Com.Norritor.Cake.CakeApp.Model.Reports;
using OfficeOpenXml;
using OfficeOpenXml.Drawing.Chart;

namespace Com.Norritor.Cake.CakeApp.Tests.Reports;

public class NaftaSpreadsheetTests
{
    /// <summary>
    /// The NAFTA spreadsheet of the EPA sequence (Fit Reports tab) and the Advanced NAFTA
    /// spreadsheet of three single fits (Fit menu), from the template shipped next to the exe, as
    /// ReportsControl and AdvancedNaftaSpreadsheetForm make and save them.
    /// </summary>
    [Theory]
    [InlineData(false, "Soil A (NAFTA Process)")]
    [InlineData(true, "Soil A")]
    public void SpreadsheetHoldsTheFitValuesAndRetitledCharts(bool advanced, string title)
    {
        var model = ReportStudies.Load("soil.csf");
        INaftaSpreadsheetGenerator generator = new NaftaSpreadsheetGenerator(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NAFTATemplate.xlsx")));
        var nafta = model.Sequence("Soil A (NAFTA Process)");
        string file = ReportStudies.TempFile(".xlsx");
        try
        {
            // The generated package is disposed right after SaveAs, so the file is complete before
            // it is reopened.
            using (var package = advanced
                       ? generator.GenerateCustomNaftaSpreadsheet(model.Sequence("Soil A (IORE)"), model.Sequence("Soil A (SFO)"), model.Sequence("Soil A (DFOP)"))
                       : generator.GenerateNaftaSpreadsheet(nafta))
            {
                package.SaveAs(new FileInfo(file));
            }

            // The checks read the workbook back from disk, so they cover what was written rather
            // than the in-memory package.
            using var saved = new ExcelPackage(new FileInfo(file));
            var sheets = saved.Workbook.Worksheets;
            var summary = sheets["Summary"];
            // The advanced spreadsheet keeps the data set title, while the EPA one keeps the
            // sequence name.
            Assert.Equal(title, summary.Drawings.OfType<ExcelChart>().Single().Title.Text);
            Assert.Equal(["SFO", "DFOP", "IORE"], sheets["Residual Charts"].Drawings.OfType<ExcelChart>().Select(c => c.Title.Text));
            // SFO, DFOP and IORE rows of the results table: DT50, k, k2 and N.
            var (sfo, dfop, iore) = advanced
                ? (model.Sequence("Soil A (SFO)").Steps[0], model.Sequence("Soil A (DFOP)").Steps[0], model.Sequence("Soil A (IORE)").Steps[0])
                : (nafta.Steps[0], nafta.Steps[1], nafta.Steps[2]);
            // Template rows 26, 27 and 28 hold SFO, DFOP and IORE in that order, so each step is
            // checked against its own row.
            Assert.Equal(sfo.DataResults["Parent"].Dt50, (double)summary.Cells["E26"].Value, 1e-4);
            Assert.Equal(sfo.FittedMeans["k_Parent"], (double)summary.Cells["I26"].Value, 1e-6);
            Assert.Equal(dfop.FittedMeans["k2_Parent"], (double)summary.Cells["L27"].Value, 1e-6);
            Assert.Equal(iore.FittedMeans["N"], (double)summary.Cells["J28"].Value, 1e-6);
            var parent = sfo.DataResults["Parent"];
            // These copied values are compared without a tolerance.
            Assert.Equal(parent.Observed[0], (double)summary.Cells["B4"].Value);
            Assert.Equal(parent.Residuals[1], (double)sheets["Data"].Cells["D4"].Value);
            Assert.Equal("IORE", sheets["Predicted Curve Data"].Cells["E1"].Value);
            Assert.Equal(iore.ModelTimes[2], (double)sheets["Predicted Curve Data"].Cells["E5"].Value);
        }
        finally
        {
            // Runs even when an assertion fails, so temporary workbooks do not pile up.
            File.Delete(file);
        }
    }
}
