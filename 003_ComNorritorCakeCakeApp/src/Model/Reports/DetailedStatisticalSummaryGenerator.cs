/*
 * Writes a Word report of fit statistics and then opens it. Compartment names are gathered from
 * every input dictionary, and each compartment gets a heading followed by tables. Fits whose name
 * occurs once for that compartment share one run of tables, while each name occurring several
 * times gets its own run with a merged header. AddSummaryDataTablesToDocument splits a run into
 * tables of at most FitsPerPage fits, each starting from a row-label column built by
 * StartNewStatsTable, with page breaks between tables and between compartments.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using System.Diagnostics;
using Com.Norritor.Cake.CakeApp.UI;

namespace Com.Norritor.Cake.CakeApp.Model.Reports
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Com.Norritor.Cake.CakeApp.Utilities;

    public static class DetailedStatisticalSummaryGenerator
    {
        /// <summary>
        /// Caps the fits per table and also sets how many vertically merged rows the rate-parameter
        /// label takes, so the two stay equal.
        /// </summary>
        private const int FitsPerPage = 3;
        private const int WideCellWidth = 3000;
        private const int NarrowCellWidth = 2500;

        public static void GenerateDetailedStatisticalSummaryDocument(IEnumerable<IDictionary<string, FitSequenceCompartmentDetailedStatisticalSummaryData>> summaryData, string fileName, string timeUnits, string securityClassifier)
        {
            using (var doc = WordprocessingDocument.Create(fileName, WordprocessingDocumentType.Document))
            {
                // add a main document part
                MainDocumentPart mainPart = doc.AddMainDocumentPart();
                OpenXmlDocumentBuildingHelper.AddHeadingStyleToDocument(doc);

                // create the document content structure
                mainPart.Document = new Document(
                    new Body());

                // Distinct keys across all dictionaries: inputs {Parent, M1} and {Parent, M2} give
                // three compartments, each listed once.
                IOrderedEnumerable<string> compartmentList = summaryData.SelectMany(x => x.Keys).Distinct().OrderBy(x => x, new ParentThenAlphabeticallyComparer());
                OpenXmlDocumentBuildingHelper.CreateFooter(mainPart, securityClassifier, "securityClassifierFooter");

                int compartmentCount = 0;
                foreach (string compartment in compartmentList)
                {
                    // The page break goes before every compartment except the first, so the
                    // document does not open on a blank page.
                    if (compartmentCount > 0)
                    {
                        OpenXmlDocumentBuildingHelper.NewPage(mainPart.Document.Body);
                    }

                    mainPart.Document.Body.AppendChild(OpenXmlDocumentBuildingHelper.MakeHeading(compartment));

                    // Collects this compartment's entry from each dictionary that has it and
                    // groups the entries by fit name; ordering by group size puts the single
                    // entries first. The query is deferred, so each Any, Count and foreach below
                    // runs it again.
                    IOrderedEnumerable<IGrouping<string, FitSequenceCompartmentDetailedStatisticalSummaryData>> compartmentSummaryData = summaryData
                        .Where(x => x.ContainsKey(compartment))
                        .Select(x => x[compartment]).GroupBy(x => x.FitName).OrderBy(x => x.Count());

                    // Names seen once are flattened into one list that shares tables; names seen
                    // more than once stay grouped, with one table run per name.
                    IEnumerable<FitSequenceCompartmentDetailedStatisticalSummaryData> singleFitsSummaryData = compartmentSummaryData.Where(x => x.Count() == 1).SelectMany(x => x);
                    IEnumerable<IGrouping<string, FitSequenceCompartmentDetailedStatisticalSummaryData>> multipleFitsSummaryData = compartmentSummaryData.Where(x => x.Count() > 1);

                    // non-sequential fits all fit on a single table.
                    // we then add a separate table after this for every sequential fit
                    if (singleFitsSummaryData.Any())
                    {
                        AddSummaryDataTablesToDocument(singleFitsSummaryData, mainPart, compartment, timeUnits, false);

                        // Breaks only when sequential tables follow, so no blank page ends the
                        // compartment.
                        if (multipleFitsSummaryData.Any())
                        {
                            OpenXmlDocumentBuildingHelper.NewPage(mainPart.Document.Body);
                        }
                    }

                    int multipleTablesCount = multipleFitsSummaryData.Count();
                    int multipleTableIndex = 0;
                    foreach (var fitFSequencialCompartmentData in multipleFitsSummaryData)
                    {
                        AddSummaryDataTablesToDocument(fitFSequencialCompartmentData, mainPart, compartment, timeUnits, true);

                        // No break after the last group; the next compartment adds its own.
                        if (multipleTableIndex < multipleTablesCount - 1)
                        {
                            OpenXmlDocumentBuildingHelper.NewPage(mainPart.Document.Body);
                        }
                        multipleTableIndex++;
                    }

                    compartmentCount++;
                }

                mainPart.Document.Save();
            }
            // The file path is launched with shell execution, which opens it in the program
            // registered for its file type; this runs after the using block has disposed the
            // package, so the file is fully written and closed by then.
            new Process
            {
                StartInfo = new ProcessStartInfo(fileName)
                {
                    UseShellExecute = true
                },
            }.StartDocument();
        }

        /// <summary>
        /// Lays the given fits out in tables of FitsPerPage columns: seven fits give tables for
        /// fits 0–2, 3–5 and 6, the last with only one data column beside its labels.
        /// mergeTableHeader is passed on to each column append.
        /// </summary>
        private static void AddSummaryDataTablesToDocument(IEnumerable<FitSequenceCompartmentDetailedStatisticalSummaryData> summaryData, MainDocumentPart mainPart, string compartment, string timeUnits, bool mergeTableHeader)
        {
            List<IEnumerable<string>> columns = summaryData.Select(x => x.ExportColumn).ToList();

            for (int i = 0; i < columns.Count; i += FitsPerPage)
            {
                // Multiple tables should start on a new page
                if (i != 0)
                {
                    OpenXmlDocumentBuildingHelper.NewPage(mainPart.Document.Body);
                }
                // Only the exact compartment name "Parent" gets the parent layout; every other
                // name uses the metabolite rows.
                Table table = StartNewStatsTable(compartment == "Parent", timeUnits);
                var fitWarningNecessary = false;
                for (int colIndex = 0; colIndex < FitsPerPage; colIndex++)
                {
                    // Skips the empty slots of a final partial table instead of ending the loop;
                    // with 7 fits, i = 6 adds only colIndex 0.
                    if (i + colIndex >= columns.Count)
                    {
                        continue;
                    }
                    OpenXmlDocumentBuildingHelper.AppendStringColumnToTable(table, columns.ElementAt(i + colIndex), WideCellWidth, mergeTableHeader);
                    // If any fit in this table lacks the compartment in its results, the flag is
                    // set and one warning paragraph follows that table.
                    fitWarningNecessary |= summaryData.ElementAt(i + colIndex).CompartmentMissingFromFitResults;
                }
                mainPart.Document.Body.AppendChild(table);
                
                // If we haven't marked the whole compartment as missing, but at least one fit within the compartment failed, we add a warning
                if(fitWarningNecessary)
                {
                    var fitWarningParagraph = new Paragraph(
                        new Run(
                            new Text(FitSummaryExportConstants.FitFailedWarningText)));
                    mainPart.Document.Body.AppendChild(fitWarningParagraph);
                }

            }
        }

        /// <summary>
        /// Builds the first column of row labels. The rate-parameter label is repeated in
        /// FitsPerPage rows merged vertically, with the first row starting the merge, so a parent
        /// table gets 13 − 1 + 3 = 15 rows and a metabolite table 18.
        /// </summary>
        private static Table StartNewStatsTable(bool isParent, string timeUnits)
        {
            Table table = OpenXmlDocumentBuildingHelper.StartNewFormattedTable();

            List<string> headersForRows = isParent ? GetParentRowHeaders(timeUnits) : GetMetaboliteRowHeaders(timeUnits);

            foreach (string rowHeader in headersForRows)
            {
                if (rowHeader.StartsWith("Rate Parameters", StringComparison.InvariantCulture))
                {
                    for (int i = 0; i < FitsPerPage; i++)
                    {
                        TableCell cell = OpenXmlDocumentBuildingHelper.BuildTextTableCell(rowHeader, bold: true, NarrowCellWidth);
                        OpenXmlDocumentBuildingHelper.MergeCellVertically(cell, i == 0);
                        table.AppendChild(new TableRow(
                            cell));
                    }
                }
                else
                {
                    table.AppendChild(new TableRow(
                        OpenXmlDocumentBuildingHelper.BuildTextTableCell(rowHeader, bold: true, NarrowCellWidth)));
                }
            }
            return table;
        }

        /// <summary>
        /// Row labels for the parent. timeUnits is spliced into the DT labels, so "days" gives
        /// "DT50 (days)".
        /// </summary>
        private static List<string> GetParentRowHeaders(string timeUnits)
        {
            return new List<string>
            {
                "System (code) (ref)",
                "Kinetic Model",
                "CAKE output location\n(report page)",
                "Visual Fit",
                @"Residuals (visual)",
                "Chi-sq error (%)",
                "Initial value:\nvalue / (obs. range) / standard error",
                "Rate Parameters:\nvalue / standard error / probability\n(trigger: 0.05)",
                "DT50 (" + timeUnits + ")",
                "DT90 (" + timeUnits + ")",
                "FOCUS decision step (Trigger)",
                "Representative DT50 (" + timeUnits + ")",
                "FOCUS decision step (Modelling)",
            };
        }

        /// <summary>
        /// The same labels as the parent plus three formation-fraction rows before the final
        /// modelling step, 16 in all.
        /// </summary>
        private static List<string> GetMetaboliteRowHeaders(string timeUnits)
        {
            return new List<string>
            {
                "System (code) (ref)",
                "Kinetic Model",
                "CAKE output location\n(report page)",
                "Visual Fit",
                @"Residuals (visual)",
                "Chi-sq error (%)",
                "Initial value:\nvalue / (obs. range) / standard error",
                "Rate Parameters:\nvalue / standard error / probability\n(trigger: 0.05)",
                "DT50 (" + timeUnits + ")",
                "DT90 (" + timeUnits + ")",
                "FOCUS decision step (Trigger)",
                "Representative DT50 (" + timeUnits + ")",
                "Formation Fraction 1",
                "Formation Fraction 2",
                "Formation Fraction 3",
                "FOCUS decision step (Modelling)",
            };
        }
    }
}
