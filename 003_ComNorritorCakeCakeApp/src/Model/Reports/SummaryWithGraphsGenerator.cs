/*
 * Builds a Word document with the Open XML SDK that summarises fit results compartment by
 * compartment, then opens it with the shell and warns if any chart was missing.
 * GenerateSummaryWithGraphsDocument walks the compartments. It splits each compartment's fits into
 * those whose name occurs once and groups that share a name, and passes each batch to
 * AddSummaryDataTablesToDocument. That method writes a statistics table built by
 * StartNewStatsTable for each page, then a table of fitted-vs-observed and residual charts. It
 * reports back whether any fit had an empty chart stream.
 */
using Com.Norritor.Cake.CakeApp.Model.Reports;
using Com.Norritor.Cake.CakeApp.UI;
using Com.Norritor.Cake.CakeApp.Utilities;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Com.Norritor.Cake.CakeApp.Model.Reports
{
    public static class SummaryWithGraphsGenerator
    {
        /// <summary>
        /// Number of fits placed side by side on one page; AddSummaryDataTablesToDocument steps
        /// through its fits in strides of this size, so 5 fits give pages holding 2, 2 and 1 fits.
        /// </summary>
        private const int FitsPerPage = 2;

        #region cell widths

        /// <summary>
        /// The narrow width is used for the row-label column of both tables; the wide width is used
        /// for each fit's stats column and chart column.
        /// </summary>
        private const int WideCellWidth = 3000;
        private const int NarrowCellWidth = 2500;

        #endregion cell widths

        /// <summary>
        /// Each dictionary in summaryData maps compartment names to one fit's data, and a
        /// compartment may be absent from some of the dictionaries.
        /// </summary>
        public static void GenerateSummaryWithGraphsDocument(IEnumerable<IDictionary<string, FitSequenceCompartmentSummaryWithGraphsData>> summaryData,
            string fileName, string timeUnits, string securityClassifier)
        {
            // Collects, across every compartment and batch, whether any fit had an empty chart; it
            // decides whether the warning dialog is shown after the document is opened.
            bool notAllChartsCouldBeCreated = false;

            using (WordprocessingDocument wordDoc = WordprocessingDocument.Create(fileName, WordprocessingDocumentType.Document))
            {
                MainDocumentPart mainPart = wordDoc.AddMainDocumentPart();
                OpenXmlDocumentBuildingHelper.AddHeadingStyleToDocument(wordDoc);

                mainPart.Document = new Document();
                mainPart.Document.AppendChild(new Body());
                // Every compartment name that occurs in any fit, taken once and sorted with
                // ParentThenAlphabeticallyComparer; each name gets its own heading section.
                IOrderedEnumerable<string> compartmentGroups = summaryData.SelectMany(x => x.Keys).Distinct().OrderBy(x => x, new ParentThenAlphabeticallyComparer());

                OpenXmlDocumentBuildingHelper.CreateFooter(mainPart, securityClassifier, "securityClassifierFooter");

                int compartmentCount = 0;
                foreach (string compartment in compartmentGroups)
                {
                    // A page break goes between compartments, so the first compartment starts on
                    // the document's first page with no blank page before it.
                    if (compartmentCount > 0)
                    {
                        OpenXmlDocumentBuildingHelper.NewPage(mainPart.Document.Body);
                    }
                    mainPart.Document.Body.AppendChild(OpenXmlDocumentBuildingHelper.MakeHeading(compartment));
                    // Groups this compartment's fits by FitName and orders the groups by size, so
                    // names that occur once come first; OrderBy is stable, so groups of equal size
                    // keep the order in which their names first appeared.
                    var compartments = summaryData.Where(x => x.ContainsKey(compartment)).Select(x => x[compartment]).GroupBy(x => x.FitName)
                        .OrderBy(x => x.Count());
                    // Fits with a unique name are flattened into one batch and share pages two at
                    // a time; for example, unique fits A, B and C give one page with A and B and
                    // one page with C.
                    IEnumerable<FitSequenceCompartmentSummaryWithGraphsData> singleCompartmentSummaryData = compartments.Where(x => x.Count() == 1).SelectMany(x => x);
                    // Each name shared by several fits becomes a batch of its own, written with a
                    // merged table header and starting on its own page.
                    IEnumerable<IGrouping<string, FitSequenceCompartmentSummaryWithGraphsData>> multiCompartmentSummaryDatas = compartments.Where(x => x.Count() > 1);

                    if (singleCompartmentSummaryData.Any())
                    {
                        notAllChartsCouldBeCreated |= AddSummaryDataTablesToDocument(singleCompartmentSummaryData, mainPart, compartment, timeUnits, false);

                        // A break after the unique-fit block is needed only when shared-name
                        // batches follow; otherwise the next compartment inserts its own break.
                        if (multiCompartmentSummaryDatas.Any())
                        {
                            OpenXmlDocumentBuildingHelper.NewPage(mainPart.Document.Body);
                        }
                    }

                    int multiCompartmentCount = multiCompartmentSummaryDatas.Count();
                    int multiCompartmentIndex = 0;

                    foreach (IGrouping<string, FitSequenceCompartmentSummaryWithGraphsData> multiCompartmentSummaryData in multiCompartmentSummaryDatas)
                    {
                        notAllChartsCouldBeCreated |= AddSummaryDataTablesToDocument(multiCompartmentSummaryData, mainPart, compartment, timeUnits, true);
                        // Breaks between shared-name batches but not after the last one. With 3
                        // batches, breaks follow indices 0 and 1 only, and the outer loop supplies
                        // the break before the next compartment.
                        if (multiCompartmentIndex < multiCompartmentCount - 1)
                        {
                            OpenXmlDocumentBuildingHelper.NewPage(mainPart.Document.Body);
                        }
                        multiCompartmentIndex++;
                    }
                    compartmentCount++;
                }
                mainPart.Document.Save();
            }
            // The process starts only after the using block has saved and disposed the package, so
            // the shell opens a finished, closed file.
            Process process = new()
            {
                StartInfo = new ProcessStartInfo(fileName)
                {
                    UseShellExecute = true,
                }
            };
            process.StartDocument();
            // The warning comes after the document has been handed to the shell, and only if some
            // fit had an empty chart stream.
            if (notAllChartsCouldBeCreated)
            {
                TaskDialogPage page = new TaskDialogPage()
                {
                    Text = "Some of the selected fits could not be charted." + Environment.NewLine + "Their charts will be missing from the export.",
                    Caption = "CAKE",
                    Buttons = { TaskDialogButton.OK },
                    Icon = TaskDialogIcon.Warning,
                    SizeToContent = true,

                };
                TaskDialog.ShowDialog(page);
            }
        }

        /// <summary>
        /// Writes the fits in pages of FitsPerPage and returns true if any fit's fitted-vs-observed
        /// chart stream is empty. ExportColumn and Charts are read for each fit and indexed by the
        /// same position, so stats column i and chart column i belong to the same fit.
        /// </summary>
        private static bool AddSummaryDataTablesToDocument(IEnumerable<FitSequenceCompartmentSummaryWithGraphsData> summaryData,
            MainDocumentPart mainPart, string compartment, string timeUnits, bool mergeTableHeader)
        {
            List<IEnumerable<string>> stats = summaryData.Select(x => x.ExportColumn).ToList();
            List<(MemoryStream FitGraph, MemoryStream ResidualGraph)> images = summaryData.Select(x => x.Charts).ToList();

            for (int pos = 0; pos < stats.Count; pos += FitsPerPage)
            {
                // Pages after the first are preceded by a break, so every page begins with its own
                // stats table.
                if (pos > 0)
                {
                    OpenXmlDocumentBuildingHelper.NewPage(mainPart.Document.Body);
                }

                // Only the exact name "Parent" gets the parent row layout; any other compartment
                // gets the metabolite layout with its formation fraction rows.
                Table statsTable = StartNewStatsTable(isParent: compartment == "Parent", timeUnits);
                bool compartmentMissingFromAtLeastOne = false;

                // The bound pos + i < stats.Count trims the last page; for example, with 3 fits
                // the second page (pos 2) runs only i = 0.
                for (int i = 0; i < FitsPerPage && pos + i < stats.Count; i++)
                {
                    OpenXmlDocumentBuildingHelper.AppendStringColumnToTable(statsTable, stats.ElementAt(pos + i), WideCellWidth, mergeTableHeader);
                    // Set once per page if any fit on that page has
                    // CompartmentMissingFromFitResults; the footnote is then added below that
                    // page's charts.
                    compartmentMissingFromAtLeastOne |= summaryData.ElementAt(pos + i).CompartmentMissingFromFitResults;
                }
                mainPart.Document.Body.AppendChild(statsTable);

                // The chart table has two rows, each opened by a label cell and followed by one
                // image cell per fit, in the same order as the stats columns.
                Table imageTable = OpenXmlDocumentBuildingHelper.StartNewFormattedTable();
                TableRow fvoRow = new TableRow(
                        OpenXmlDocumentBuildingHelper.BuildTextTableCell("Fitted vs Observed", true, NarrowCellWidth)
                    );
                TableRow residRow = new TableRow(
                        OpenXmlDocumentBuildingHelper.BuildTextTableCell("Residuals", true, NarrowCellWidth)
                    );
                imageTable.AppendChild(fvoRow);
                imageTable.AppendChild(residRow);

                for (int i = 0; i < FitsPerPage && pos + i < stats.Count; i++)
                {
                    fvoRow.AppendChild(OpenXmlDocumentBuildingHelper.BuildImageTableCell(images.ElementAt(pos + i).FitGraph, WideCellWidth, mainPart));
                    residRow.AppendChild(OpenXmlDocumentBuildingHelper.BuildImageTableCell(images.ElementAt(pos + i).ResidualGraph, WideCellWidth, mainPart));
                }
                mainPart.Document.Body.AppendChild(imageTable);

                if (compartmentMissingFromAtLeastOne)
                {
                    Paragraph p = new(new Run(new Text("Note: some exported fits did not complete successfully. These are indicated by a \"†\".")));
                    mainPart.Document.Body.AppendChild(p);
                }
            }

            // A fit counts as uncharted when its FitGraph stream has length zero; ResidualGraph is
            // not checked.
            return images.Any(x => x.FitGraph.Length == 0);
        }

        /// <summary>
        /// Builds the label column of the stats table with one row per header. A header spanning n
        /// rows gets n rows: the first starts a vertical merge and the rest continue it.
        /// </summary>
        private static Table StartNewStatsTable(bool isParent, string timeUnits)
        {
            Table table = OpenXmlDocumentBuildingHelper.StartNewFormattedTable();
            foreach (var header in isParent ? GetParentRowHeaders(timeUnits) : GetMetaboliteRowHeaders(timeUnits))
            {
                table.AppendChild(
                    new TableRow(
                        OpenXmlDocumentBuildingHelper.BuildTextTableCell(header.Item1, true, NarrowCellWidth, header.Item2 > 1, MergedCellValues.Restart)
                    )
                );
                // For the rate parameter header (span 2), this loop runs once with i = 1, which
                // equals span - 1, so that last row passes a null merge type instead of Continue;
                // headers with span 1 skip the loop.
                for (int i = 1; i < header.Item2; i++)
                {
                    table.AppendChild(
                        new TableRow(
                            OpenXmlDocumentBuildingHelper.BuildTextTableCell(string.Empty, false, NarrowCellWidth, isVerticallyMerged: true, verticalMergeType: i == header.Item2 - 1 ? null : MergedCellValues.Continue)
                        )
                    );
                }
            }
            return table;
        }

        /// <summary>
        /// Labels and row spans for the Parent compartment: 11 labels giving 12 rows, because the
        /// rate parameter label spans 2. timeUnits is inserted into the three DT labels.
        /// </summary>
        private static List<(string, int)> GetParentRowHeaders(string timeUnits) => new()
        {
            ("System (code) (ref)",                         1),
            ("Kinetic Model",                               1),
            ("Visual Fit",                                  1),
            ("M0",                                          1),
            ("Chi-sq error (%)",                            1),
            ("Rate Parameters: value / probability (trigger: 0.05)", 2),
            ("g/tb",                                        1),
            ("DT50 (" + timeUnits + ")",                    1),
            ("DT90 (" + timeUnits + ")",                    1),
            ("Representative DT50 (" + timeUnits + ")",     1),
            ("FOCUS decision step",                         1),
        };

        /// <summary>
        /// The metabolite layout is the parent labels plus three formation fraction rows before the
        /// FOCUS decision step: 14 labels giving 15 rows.
        /// </summary>
        private static List<(string, int)> GetMetaboliteRowHeaders(string timeUnits) => new()
        {
            ("System (code) (ref)",                         1),
            ("Kinetic Model",                               1),
            ("Visual Fit",                                  1),
            ("M0",                                          1),
            ("Chi-sq error (%)",                            1),
            ("Rate Parameters: value / probability (trigger: 0.05)", 2),
            ("g/tb",                                        1),
            ("DT50 (" + timeUnits + ")",                    1),
            ("DT90 (" + timeUnits + ")",                    1),
            ("Representative DT50 (" + timeUnits + ")",     1),
            ("Formation Fraction 1",                        1),
            ("Formation Fraction 2",                        1),
            ("Formation Fraction 3",                        1),
            ("FOCUS decision step",                         1),
        };
    }
}
