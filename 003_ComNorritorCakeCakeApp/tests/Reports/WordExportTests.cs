using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Com.Norritor.Cake.CakeApp.DataBinding;
using Com.Norritor.Cake.CakeApp.Execution;
using Com.Norritor.Cake.CakeApp.Model.Reports;
using DocumentFormat.OpenXml.Packaging;

namespace Com.Norritor.Cake.CakeApp.Tests.Reports;

[Collection(ReportStudies.ChartsCollection)]
public class WordExportTests
{
    /// <summary>
    /// The three exports of the Fit Summaries tab for two selected fits, with the data the tab
    /// takes from FitSummariesPanelBindings.
    /// </summary>
    [Theory]
    [InlineData("summary with graphs")]
    [InlineData("detailed statistical")]
    [InlineData("simple statistical")]
    public void ExportHoldsTheFitValues(string export)
    {
        var model = ReportStudies.Load("soil.csf");
        var bindings = new FitSummariesPanelBindings(model, new FitRunnerBindings(new FitRunner(model, new ParameterEstimator()), new Control()));
        string[] fits = ["Soil A (SFO)", "Soil B (SFO)"];
        string file = ReportStudies.TempFile(".docx");
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        // The export ends by opening the document (xdg-open on Mono); with no desktop here xdg-open
        // falls back to $BROWSER, which is made a no-op.
        Environment.SetEnvironmentVariable("BROWSER", "true");
        try
        {
            switch (export)
            {
                case "summary with graphs":
                    SummaryWithGraphsGenerator.GenerateSummaryWithGraphsDocument(fits.Select(bindings.GetSummaryWithGraphsInfo).ToList(), file, bindings.TimeUnits, "Unclassified");
                    break;
                case "detailed statistical":
                    DetailedStatisticalSummaryGenerator.GenerateDetailedStatisticalSummaryDocument(fits.Select(bindings.GetDetailedStatisticalSummaryInfo).ToList(), file, bindings.TimeUnits, "Unclassified");
                    break;
                default:
                    SimpleStatisticalSummaryGenerator.GenerateSimpleStatisticalSummaryDocument(fits.Select(bindings.GetSimpleStatisticalSummaryInfo).ToList(), file, bindings.TimeUnits, "Unclassified");
                    break;
            }

            using var document = WordprocessingDocument.Open(file, false);
            string text = document.MainDocumentPart!.Document.Body!.InnerText;
            // DT50 of Soil A's parent (SFO fit of the IORE data), of Soil B's parent and of A1.
            Assert.True(text.Contains(model.Sequence("Soil A (SFO)").Steps[0].DataResults["Parent"].Dt50.ToString("G4", CultureInfo.InvariantCulture)));
            Assert.True(text.Contains("6.931"));
            Assert.True(text.Contains("13.86"));
            Assert.Equal("Unclassified", document.MainDocumentPart.FooterParts.Single().Footer.InnerText);
            if (export == "summary with graphs")
            {
                // A fit and a residual chart per fit and compartment: Parent twice, A1 once.
                Assert.Equal(6, document.MainDocumentPart.ImageParts.Count());
            }
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
            File.Delete(file);
        }
    }
}
