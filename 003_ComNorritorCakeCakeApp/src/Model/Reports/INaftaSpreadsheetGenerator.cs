using OfficeOpenXml;

namespace Com.Norritor.Cake.CakeApp.Model.Reports
{
    /// <summary>
    /// Fills the NAFTA spreadsheet template with the results of completed EPA fits.
    /// </summary>
    public interface INaftaSpreadsheetGenerator
    {
        ExcelPackage GenerateNaftaSpreadsheet(CompletedFitSequence naftaFitSequence);

        ExcelPackage GenerateCustomNaftaSpreadsheet(CompletedFitSequence firstFitSequence, CompletedFitSequence? secondFitSequence = null, CompletedFitSequence? thirdFitSequence = null);
    }
}
