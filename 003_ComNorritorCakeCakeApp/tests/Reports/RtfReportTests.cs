using System.Globalization;
using System.Text;
using System.Windows.Forms;
using Com.Norritor.Cake.CakeApp.Execution;
using Com.Norritor.Cake.CakeApp.Model;
using Com.Norritor.Cake.CakeApp.Model.Reports;

namespace Com.Norritor.Cake.CakeApp.Tests.Reports;

[Collection(ReportStudies.ChartsCollection)]
public class RtfReportTests
{
    private static readonly CultureInfo Locale = CultureInfo.InvariantCulture;

    /// <summary>
    /// One sequence's part of a report as ReportsControl.GetSequenceRtf builds it: the header with
    /// the topology picture, each chosen step with its charts, the footer.
    /// </summary>
    private static string SequenceRtf(DataModel model, CompletedFitSequence seq, Func<FitResults, bool> filter, bool showDataSetName, IndividualChartOptions individualCharts)
    {
        var sb = new StringBuilder(ReportGenerator.GetSequenceHeader(seq, Locale, showDataSetName));
        foreach (var step in seq.Steps.Where(filter))
        {
            var generator = new ReportGenerator(model, seq.InitialModelState, step, seq.Options, Locale);
            sb.Append(generator.GenerateRtf(true, true, individualCharts, new List<FitMetCurve>()));
        }

        return sb.Append(ReportGenerator.GetSequenceFooter(seq)).ToString();
    }

    private static int Count(string rtf, string text) => rtf.Split(new[] { text }, StringSplitOptions.None).Length - 1;

    /// <summary>
    /// The report of a whole sequence (a fit step's link shows the same for its one step), shown in
    /// the Fit Reports tab's RichTextBox.
    /// </summary>
    [Theory]
    [InlineData("soil.csf", "Soil B (SFO)", "k_A1")]
    [InlineData("ws.csf", "System 1 (WS_SFO_Reg)", "alpha_Parent_W_to_Parent_S")]
    public void SequenceReportHoldsEveryStepWithChartsAndTopology(string file, string sequenceName, string fittedParameter)
    {
        var model = ReportStudies.Load(file);
        var seq = model.Sequence(sequenceName);

        string rtf = ReportGenerator.WrapReport(SequenceRtf(model, seq, _ => true, false, IndividualChartOptions.Yes), seq, model, "Unclassified", Locale, new DateTimeProvider());

        foreach (var step in seq.Steps)
        {
            Assert.True(rtf.Contains("Fit step: " + step.Name), step.Name);
        }

        Assert.True(rtf.Contains(fittedParameter));
        // The topology picture in the sequence header, then at least a main and a residual chart
        // per step.
        Assert.True(rtf.IndexOf(@"{\pict", StringComparison.Ordinal) < rtf.IndexOf("Fit step: ", StringComparison.Ordinal));
        Assert.True(Count(rtf, @"{\pict") >= 1 + (2 * seq.Steps.Count));
        Assert.Equal(rtf.Count(c => c == '{'), rtf.Count(c => c == '}'));
        using var box = new RichTextBox { Rtf = rtf };
        Assert.True(box.Text.Contains("CAKE Kinetic Evaluation Report"));
    }

    /// <summary>
    /// The complete report (every step of every sequence) and the final report (final and EPA
    /// steps only), with the study's own report options, as ReportsControl concatenates them.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void CompleteAndFinalReportsHoldTheirStepsOfEverySequence(bool finalOnly)
    {
        var model = ReportStudies.Load("soil.csf");
        Func<FitResults, bool> filter = finalOnly ? step => step.Final || step.IsEpaFit : _ => true;

        var sb = new StringBuilder();
        foreach (var seq in model.CompletedFits)
        {
            sb.Append(SequenceRtf(model, seq, filter, true, model.StudyOptions.IndividualCharts));
        }

        string rtf = ReportGenerator.WrapReport(sb.ToString(), null!, model, "Unclassified", Locale, new DateTimeProvider());

        Assert.True(model.CompletedFits.All(seq => rtf.Contains(seq.DisplayName)));
        int steps = model.CompletedFits.Sum(seq => seq.Steps.Count(filter));
        Assert.Equal(finalOnly ? 7 : 9, steps);
        Assert.Equal(steps, Count(rtf, "Fit step: "));
        Assert.Equal(model.CompletedFits.Count + (2 * steps), Count(rtf, @"{\pict"));
    }
}
