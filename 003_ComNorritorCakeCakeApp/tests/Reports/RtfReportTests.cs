using System.Reflection;
using System.Windows.Forms;
using Com.Norritor.Cake.CakeApp.Execution;
using Com.Norritor.Cake.CakeApp.Model;
using Com.Norritor.Cake.CakeApp.Tests.UI.Forms;
using Com.Norritor.Cake.CakeApp.UI.Controls;
using static Com.Norritor.Cake.CakeApp.Tests.UI.Forms.MainFormHarness;

namespace Com.Norritor.Cake.CakeApp.Tests.Reports;

[Collection("MainForm")]
public class RtfReportTests
{
    /// <summary>
    /// Opens the study with File › Open, then clicks a link of the Fit Reports tab (chosen among
    /// its links) and gives back the whole report, which the window keeps in the text box's Tag
    /// for Save and Copy.
    /// </summary>
    private static string Report(MainFormHarness harness, string file, Func<IEnumerable<LinkLabel>, LinkLabel> link)
    {
        Answering(() => harness.Click("openToolStripMenuItem"), ChooseFile(ReportStudies.PathOf(file)));
        harness.Get<TabControl>("tabs").SelectedTab = harness.Get<TabPage>("fitTab");
        var reports = harness.Get<ReportsControl>("ReportsControl");
        var clicked = link(Descendants(reports).OfType<LinkLabel>());
        typeof(LinkLabel).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(clicked, [EventArgs.Empty]);
        Application.DoEvents();
        return (string)Descendants(reports).OfType<RichTextBox>().Single(r => r.Name == "reportText").Tag;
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
        using var harness = new MainFormHarness();
        var seq = ReportStudies.Load(file).Sequence(sequenceName);

        // The last link of a sequence's panel shows the whole sequence.
        string rtf = Report(harness, file, links => links.Last(l => l.Parent.Name == "seq_" + sequenceName));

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
        using var harness = new MainFormHarness();
        var model = ReportStudies.Load("soil.csf");
        Func<FitResults, bool> filter = finalOnly ? step => step.Final || step.IsEpaFit : _ => true;

        string rtf = Report(harness, "soil.csf", links => links.Single(l => l.Text == (finalOnly ? "Final Report (All Final Fits)" : "Complete Report (All Fits)")));

        Assert.True(model.CompletedFits.All(seq => rtf.Contains(seq.DisplayName)));
        int steps = model.CompletedFits.Sum(seq => seq.Steps.Count(filter));
        Assert.Equal(finalOnly ? 7 : 9, steps);
        Assert.Equal(steps, Count(rtf, "Fit step: "));
        Assert.Equal(model.CompletedFits.Count + (2 * steps), Count(rtf, @"{\pict"));
    }
}
