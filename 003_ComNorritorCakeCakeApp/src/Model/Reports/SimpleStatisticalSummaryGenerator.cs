/*
 * Builds a Word (.docx) report with one statistics table per compartment label, then opens the
 * saved file. The labels are gathered from every input dictionary, deduplicated and sorted with
 * ParentThenAlphabeticallyComparer. Each label gets a heading, then a table with one row per
 * dictionary that holds that label, and a note when any of those rows is flagged
 * CompartmentMissingFromFitResults. Every table after the first starts on a new page. The document
 * is saved and closed before the shell is asked to open it.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Com.Norritor.Cake.CakeApp.UI;
using Com.Norritor.Cake.CakeApp.Utilities;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Com.Norritor.Cake.CakeApp.Model.Reports;

public static class SimpleStatisticalSummaryGenerator
{
    /// <summary>
    /// Each dictionary maps a compartment label to one summary row, so a label present in three
    /// dictionaries produces a three-row table. The timeUnits text appears only in the DT50 and
    /// DT90 column headers.
    /// </summary>
    public static void GenerateSimpleStatisticalSummaryDocument(IEnumerable<Dictionary<string, FitSequenceCompartmentSimpleStatisticalSummaryData>> summaryData, string fileName, string timeUnits, string securityClassifier)
    {
        using WordprocessingDocument wordDocument = WordprocessingDocument.Create(fileName, DocumentFormat.OpenXml.WordprocessingDocumentType.Document);
        var mainPart = wordDocument.AddMainDocumentPart();

        OpenXmlDocumentBuildingHelper.AddHeadingStyleToDocument(wordDocument);

        mainPart.Document = new Document(new Body());

        // Sort the sequences by system name, hierarchically, alphabetically.
        var orderedCompartmentLabels = summaryData
            .SelectMany(x => x.Keys)
            .Distinct()
            .OrderBy(x => x, new ParentThenAlphabeticallyComparer());

        // The function for creating the footer requires the mainPart to have a Document assigned, so it must be done after the document is initialised.
        OpenXmlDocumentBuildingHelper.CreateFooter(mainPart, securityClassifier, "securityClassifierFooter");

        // This counter is used only to leave out the page break before the first compartment's
        // heading.
        int numberOfTablesAlready = 0;

        foreach (string compartment in orderedCompartmentLabels)
        {
            if (numberOfTablesAlready > 0)
            {
                OpenXmlDocumentBuildingHelper.NewPage(mainPart.Document.Body!);
            }

            mainPart.Document.Body!.AppendChild(OpenXmlDocumentBuildingHelper.MakeHeading(compartment));

            // This query is lazy and is enumerated twice: once to build the table and once by Any
            // below. Rows keep the order of summaryData, and dictionaries without this label add
            // no row.
            var exports = summaryData.Where(x => x.ContainsKey(compartment)).Select(x => x[compartment]);

            AddSummaryDataTableToDocument(exports, mainPart, timeUnits);
            // The note is added at most once per table, directly under it, however many of its
            // rows are flagged.
            if (exports.Any(x => x.CompartmentMissingFromFitResults))
            {
                Paragraph paragraph = new Paragraph(new Run(new DocumentFormat.OpenXml.Wordprocessing.Text("Note: some exported fits did not complete successfully. These are indicated by a \"\u2020\".")));
                mainPart.Document.Body!.AppendChild(paragraph);
            }

            numberOfTablesAlready++;
        }

        // The package is saved and closed before the process starts, so the file is fully written
        // and not held open when another application reads it.
        mainPart.Document.Save();
        wordDocument.Dispose();

        // Open the document.
        Process fileopener = new Process();

        fileopener.StartInfo.FileName = fileName;
        // With shell execution the operating system opens the .docx in its registered application
        // instead of trying to run it as a program.
        fileopener.StartInfo.UseShellExecute = true;
        fileopener.StartDocument();

    }

    /// <summary>
    /// Each row is the summary's ExportRow string list, and every row gets the same column widths
    /// taken from GetColumnHeaders. The header row is appended first with the header flag set to
    /// true.
    /// </summary>
    private static void AddSummaryDataTableToDocument(IEnumerable<FitSequenceCompartmentSimpleStatisticalSummaryData> summaryData, MainDocumentPart mainPart, string timeUnits)
    {
        List<List<string>> data = summaryData.Select(x => x.ExportRow).ToList();

        Table table = OpenXmlDocumentBuildingHelper.StartNewFormattedTable();
        var columnHeaders = GetColumnHeaders(timeUnits);

        OpenXmlDocumentBuildingHelper.AppendRowToTable(table, columnHeaders.Keys, true, columnHeaders.Values);

        foreach (var row in data)
        {
            OpenXmlDocumentBuildingHelper.AppendRowToTable(table, row, false, columnHeaders.Values);
        }

        mainPart.Document.Body!.AppendChild(table);
    }

    /// <summary>
    /// Keys are header texts and values are column widths, in the units AppendRowToTable expects.
    /// The column order follows the order of the entries, and each ExportRow is laid out against
    /// these columns in that order. For example, timeUnit "days" gives the headers "DT50 (days)"
    /// and "DT90 (days)".
    /// </summary>
    private static Dictionary<string, int> GetColumnHeaders(string timeUnit)
    {
        return new Dictionary<string, int>()
        {
            { "System", 1500 },
            { "Kinetic Model", 1500 },
            { "M0", 500 },
            { "Parameter (k, k1, k2, g, tb, α, β)", 2000 },
            { "Chi-sq error (%)", 750 },
            { "Prob >t", 750 },
            { "Lower 95% CI", 750 },
            { "Upper 95% CI", 750 },
            { "DT50 (" + timeUnit + ")", 500},
            { "DT90 (" + timeUnit + ")", 500},
        };
    }
}
