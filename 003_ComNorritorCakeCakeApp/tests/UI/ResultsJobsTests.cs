/*
 * Copies a study file from the Data/Reports folder beside this source file into a fresh folder,
 * opens it through MainFormHarness, and then works the result controls, found by name among the
 * form's descendants. New dialogs are answered through Answering. Forms that the main window keeps
 * as fields are handled by WithDialog, which waits until they are visible. Clicks on links and on
 * the grid are raised by invoking the controls' protected On… methods through reflection, then
 * Application.DoEvents runs what they posted. Results are read from chart series, report text and
 * its RTF in the box's Tag, saved files and the DataModel.
 */
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Com.Norritor.Cake.CakeApp.Model;
using Com.Norritor.Cake.CakeApp.Tests.UI.Forms;
using Com.Norritor.Cake.CakeApp.UI.Controls;
using static Com.Norritor.Cake.CakeApp.Tests.UI.Forms.MainFormHarness;

namespace Com.Norritor.Cake.CakeApp.Tests.UI;

/// <summary>
/// The result jobs of the main window (Graph, Fit Reports and Fit Summaries tabs, the advanced NAFTA
/// spreadsheet), driven through their controls on the study files with
/// completed fits in tests/Data/Reports, opened with File › Open as a user does.
/// </summary>
[Collection("MainForm")]
public class ResultsJobsTests
{
  /// <summary>
  /// xUnit builds a new instance for each test, so each test gets its own empty folder under
  /// SettingsHome.
  /// </summary>
  private readonly string folder = Directory.CreateDirectory(Path.Combine(SettingsHome, "results", Guid.NewGuid().ToString("N"))).FullName;

  /// <summary>
  /// Unlike Single, First accepts duplicates and returns the earliest match in Descendants'
  /// depth-first order, in which a parent comes before its children.
  /// </summary>
  private static T Named<T>(Control parent, string name) where T : Control => Descendants(parent).OfType<T>().First(c => c.Name == name);

  private static LinkLabel Link(Control parent, string text) => Descendants(parent).OfType<LinkLabel>().First(l => l.Text == text);

  /// <summary>
  /// The compiler fills in this source file's path at build time, so the test data is found in the
  /// source tree and not in the build output.
  /// </summary>
  private static string SourcePath([CallerFilePath] string path = "") => path;

  private MainFormHarness OpenStudy(string file)
  {
    var harness = new MainFormHarness();
    var study = Path.Combine(folder, file);
    // The study is copied so that opening and saving never touch the file in tests/Data/Reports;
    // File.Copy throws if the target exists, which the per-test folder rules out.
    File.Copy(Path.Combine(Path.GetDirectoryName(SourcePath())!, "..", "Data", "Reports", file), study);
    Answering(() => harness.Click("openToolStripMenuItem"), ChooseFile(study));
    // The title carrying the file name shows the study loaded. The caller owns the returned
    // harness and disposes it.
    Assert.Equal(file + " - CAKE", harness.Form.Text);
    return harness;
  }

  /// <summary>
  /// Runs the action that shows one of the main window's own dialogs (made once, when the window
  /// starts) and, once it is on screen, uses it as the user does and closes it if still open.
  /// </summary>
  private static void WithDialog(Form dialog, Action action, Action use)
  {
    // The ticks run on the UI thread while action is blocked showing the dialog.
    using var timer = new Timer { Interval = 200 };
    timer.Tick += (_, _) =>
    {
      if (dialog.Visible)
      {
        // The timer stops before use runs, so a tick fired while use pumps messages, for example
        // inside Answering, cannot start use a second time.
        timer.Stop();
        use();
        if (dialog.Visible)
        {
          // Closing a dialog that use left open lets action return.
          dialog.Close();
        }
      }
    };
    timer.Start();
    action();
  }

  private static void Show(ReportsControl reports, LinkLabel link)
  {
    // OnClick is protected, so it is invoked through reflection as a user's click would raise it;
    // DoEvents then runs the work the report control posted before the report is read.
    link.GetType().GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!.Invoke(link, [EventArgs.Empty]);
    Application.DoEvents();
  }

  [Fact]
  public void GraphSelectorsPlotTheChosenDataSetsAndFitsAndExportGraphSavesAPng()
  {
    using var harness = OpenStudy("soil.csf");
    var dataSets = harness.Get<CustomCheckedListBox>("dataSetSelectorListBox");
    var fits = harness.Get<CustomCheckedListBox>("fitSelectorListBox");
    var chart = harness.Get<Chart>("graphChartControl");

    // Ticking Soil B lets the fit list offer its fits; the first one whose name starts with "Soil
    // B" is ticked, with an ordinal comparison.
    dataSets.SetItemChecked(dataSets.Items.IndexOf("Soil B"), true);
    Application.DoEvents();
    var fit = fits.Items.Cast<string>().ToList().FindIndex(f => f.StartsWith("Soil B", StringComparison.Ordinal));
    fits.SetItemChecked(fit, true);
    Application.DoEvents();
    // The chart then holds the fit's 101-point curve and both observed series, in that order; Soil
    // A is plotted because it was already selected when the study opened.
    Assert.Equal(["Fit Soil B (SFO):101", "Observed Soil A:16", "Observed Soil B:20"], chart.Series.Select(s => s.Name + ":" + s.Points.Count));

    var png = Path.Combine(folder, "graph.png");
    var export = harness.Get<Form>("propertiesChartExportForm");
    // The export form is one of the main window's fields, so WithDialog waits for it and then
    // saves through its file dialog; the image read back must be 600 pixels wide.
    WithDialog(export, harness.Get<Button>("exportChartButton").PerformClick, () => Answering(Named<Button>(export, "SaveChartButton").PerformClick, ChooseFile(png)));
    using var image = System.Drawing.Image.FromFile(png);
    Assert.Equal(600, image.Width);

    // Copy puts an EMF on the Windows clipboard; elsewhere it tells that it could not copy.
    WithDialog(export, harness.Get<Button>("exportChartButton").PerformClick, () => Answering(Named<Button>(export, "copyChartButton").PerformClick, Press("OK")));
  }

  [Fact]
  public void ReportLinksShowTheReportAndSaveWritesItWithItsPictures()
  {
    using var harness = OpenStudy("soil.csf");
    harness.Get<TabControl>("tabs").SelectedTab = harness.Get<TabPage>("fitTab");
    var reports = harness.Get<ReportsControl>("ReportsControl");

    Show(reports, Link(reports, "Final Report (All Final Fits)"));
    Assert.True(Named<RichTextBox>(reports, "reportText").Text.Contains("CAKE Kinetic Evaluation Report"));

    var saved = Path.Combine(folder, "report.rtf");
    // The saved RTF must embed the report's pictures as \pict groups.
    Answering(Named<Button>(reports, "saveRtf").PerformClick, ChooseFile(saved));
    Assert.True(File.ReadAllText(saved).Contains(@"{\pict"));

    var text = Named<RichTextBox>(reports, "reportText");
    // The clipboard is cleared first so that only the copy's data is seen; the copy is expected to
    // offer both RTF and plain text.
    Clipboard.Clear();
    Named<Button>(reports, "copyRtf").PerformClick();
    Assert.True(Clipboard.ContainsData(DataFormats.Rtf));
    Assert.True(Clipboard.GetText().Contains("CAKE Kinetic Evaluation Report"));

    var options = harness.Get<DataModel>("model").StudyOptions;
    var advanced = Named<CheckBox>(reports, "advancedReports");
    // The option and the report start without the advanced section; ticking the box sets the
    // option and rebuilds the report with its confidence limits.
    Assert.False(options.AdvancedReports);
    Assert.False(text.Text.Contains("Lower (95%) CI"));
    advanced.Checked = true;
    Application.DoEvents();
    Assert.True(options.AdvancedReports);
    Assert.True(text.Text.Contains("Lower (95%) CI"));

    var individual = Named<ComboBox>(reports, "reportIndividualCharts");
    // The report's RTF is read from the box's Tag. Choosing Yes, through an index cast from the
    // enum (which relies on the list's order), must embed more \pict groups than before.
    var pictures = Regex.Matches((string)text.Tag, @"\{\\pict").Count;
    Assert.Equal(IndividualChartOptions.No, options.IndividualCharts);
    individual.SelectedIndex = (int)IndividualChartOptions.Yes;
    Application.DoEvents();
    Assert.Equal(IndividualChartOptions.Yes, options.IndividualCharts);
    Assert.True(Regex.Matches((string)text.Tag, @"\{\\pict").Count > pictures);
  }

  [Fact]
  public void ExtraMetaboliteCurvesOpenForAFitWithAMetaboliteAndAddTheChosenCurveToItsReport()
  {
    using var harness = OpenStudy("soil.csf");
    harness.Get<TabControl>("tabs").SelectedTab = harness.Get<TabPage>("fitTab");
    var reports = harness.Get<ReportsControl>("ReportsControl");
    var button = Named<Button>(reports, "ExtraMetaboliteCurvesBtn");
    var curves = Named<GroupBox>(reports, "ExtraMetaboliteCurvesGroup");
    var text = Named<RichTextBox>(reports, "reportText");
    // The last link inside the panel named "seq_" plus the fit's name opens that fit's report.
    LinkLabel SequenceLink(string fit) => Descendants(Named<Control>(reports, "seq_" + fit)).OfType<LinkLabel>().Last();

    // A parent-only fit has no extra curves, so the button does nothing.
    Show(reports, SequenceLink("Soil A (SFO)"));
    button.PerformClick();
    Assert.False(curves.Visible);

    // The curves are drawn in the per-compartment graphs.
    Named<ComboBox>(reports, "reportIndividualCharts").SelectedIndex = (int)IndividualChartOptions.Yes;
    Show(reports, SequenceLink("Soil B (SFO)"));
    // The report is taken before the curves are chosen, so that the change can be seen afterwards.
    var report = (string)text.Tag;
    button.PerformClick();
    Assert.True(curves.Visible);
    Named<CheckBox>(reports, "Dt1000FfmDataCheckBox").Checked = true;
    Application.DoEvents();
    // Ticking one curve puts "1/3" in the button's text and adds the curve to the report.
    Assert.True(button.Text.Contains("1/3"));
    Assert.NotEqual(report, (string)text.Tag);
  }

  [Fact]
  public void NaftaSpreadsheetsAreSavedFromTheEpaSequenceAndTheFitMenu()
  {
    using var harness = OpenStudy("soil.csf");
    harness.Get<TabControl>("tabs").SelectedTab = harness.Get<TabPage>("fitTab");
    var reports = harness.Get<ReportsControl>("ReportsControl");
    var fits = harness.Get<DataModel>("model").CompletedFits;
    double Cell(string file, string cell)
    {
      // The workbook is opened with EPPlus and the Summary sheet's cell is cast to double, which
      // throws if the cell does not hold a number.
      using var saved = new OfficeOpenXml.ExcelPackage(new FileInfo(file));
      return (double)saved.Workbook.Worksheets["Summary"].Cells[cell].Value;
    }

    // The summary's results table: the SFO k in I26, the IORE N in J28.
    var sequenceSheet = Path.Combine(folder, "sequence.xlsx");
    Answering(Named<Button>(reports, "NaftaButton").PerformClick, ChooseFile(sequenceSheet));
    // The cell must equal the fitted value exactly, so the spreadsheet holds it unrounded.
    Assert.Equal(fits.Single(f => f.DisplayName == "Soil A (NAFTA Process)").Steps[0].FittedMeans["k_Parent"], Cell(sequenceSheet, "I26"));

    var advancedSheet = Path.Combine(folder, "advanced.xlsx");
    var form = harness.Get<Form>("advancedNaftaSpreadsheetForm");
    WithDialog(form, () => harness.Click("GenerateAdvancedNAFTASpreadsheetToolStripMenuItem"), () =>
    {
      var first = Named<ComboBox>(form, "FirstFitComboBox");
      // The IORE fit is chosen by its text in the first combo box before saving; its fitted N is
      // then expected in J28.
      first.SelectedItem = first.Items.Cast<object>().Single(i => i.ToString() == "Soil A (IORE)");
      Answering(Named<Button>(form, "SaveSpreadsheetButton").PerformClick, ChooseFile(advancedSheet));
    });
    Assert.Equal(fits.Single(f => f.DisplayName == "Soil A (IORE)").Steps[0].FittedMeans["N"], Cell(advancedSheet, "J28"));
  }

  [Fact]
  public void CopyingFittedValuesSetsTheInitialValuesOfTheFitsDataGroup()
  {
    using var harness = OpenStudy("soil.csf");
    var model = harness.Get<DataModel>("model");
    var reports = harness.Get<ReportsControl>("ReportsControl");

    // The button is clicked on the Fit Reports tab, which is brought back to the front each time.
    Button Copy()
    {
      harness.Get<TabControl>("tabs").SelectedTab = harness.Get<TabPage>("fitTab");
      // Single fails unless the Soil B (SFO) panel holds exactly one button, the copy button.
      return Descendants(Named<Control>(reports, "seq_Soil B (SFO)")).OfType<Button>().Single();
    }

    Answering(Copy().PerformClick, Press("Yes"));
    var a1 = model.GetParentCompartment(model.DataGroups.Single(g => g.ToString() == "With A1")).Metabolites.Single(c => c.Name == "A1");
    // Yes copies the fitted values into the A1 metabolite of the fit's group, "With A1", and A1's
    // k initial value must then match exactly.
    Assert.Equal(0.050000022, a1.Model.Parameters["k"].InitialValue);

    // Once the fit's data set is renamed its group is unknown: the user chooses (Cancel changes
    // nothing, All Groups copies into each group).
    harness.Get<TabControl>("tabs").SelectedTab = harness.Get<TabPage>("dataTab");
    var sheets = harness.Get<CustomTabControl>("dataTabs");
    sheets.SelectedTab = sheets.TabPages.Cast<TabPage>().Single(t => t.Text == "Soil B");
    // Renaming the data set to Soil C breaks the link between the fit and its group.
    Answering(Named<Button>(harness.Form, "renameDataSet").PerformClick, dialog =>
    {
      Named<TextBox>(dialog, "answer").Text = "Soil C";
      return Press("OK")(dialog);
    });
    var parentOnly = model.GetParentCompartment(model.DataGroups.Single(g => g.ToString() == "Parent only"));
    Answering(Copy().PerformClick, Press("Cancel"));
    // Cancel leaves the "Parent only" group without metabolites; All Groups followed by Yes adds
    // A1 to it with the copied k.
    Assert.False(parentOnly.HasMetabolites);
    Answering(Copy().PerformClick, Press("All Groups"), Press("Yes"));
    Assert.Equal(0.050000022, parentOnly.Metabolites.Single(c => c.Name == "A1").Model.Parameters["k"].InitialValue);
  }

  [Fact]
  public void FitSummariesExportTheSelectedFits()
  {
    using var harness = OpenStudy("soil.csf");
    var tabs = harness.Get<TabControl>("tabs");
    tabs.SelectedTab = harness.Get<TabPage>("fitSummariesTabPage");
    var summaries = harness.Get<FitSummariesTabControl>("fitSummariesTabControl");
    var grid = summaries.FitSummariesDataGridView;
    Application.DoEvents();
    // DoEvents lets the grid fill before its seven rows are counted.
    Assert.Equal(7, grid.Rows.Count);

    // The tick box in the first cell of the last row selects that fit for the three exports.
    grid.Rows[6].Cells[0].Value = true;
    foreach (var (button, file) in new[] { ("exportFitSummaryWithGraphsButton", "graphs.docx"), ("exportDetailedStatisticalSummaryButton", "detailed.docx"), ("exportSimpleStatisticalSummaryButton", "simple.docx") })
    {
      var docx = Path.Combine(folder, file);
      Answering(Named<Button>(summaries, button).PerformClick, ChooseFile(docx));
      // The file may be written after the dialog closes, so the test polls for up to 30 seconds
      // (300 × 100 ms), with DoEvents letting work posted back to the UI thread finish.
      for (var wait = 0; wait < 300 && !File.Exists(docx); wait++)
      {
        Application.DoEvents();
        System.Threading.Thread.Sleep(100);
      }

      Assert.True(File.Exists(docx), file);
    }

    // Opening the study again rebuilds the table with nothing ticked, so nothing can be exported.
    Answering(() => harness.Click("openToolStripMenuItem"), ChooseFile(Path.Combine(folder, "soil.csf")));
    Assert.False(Named<Button>(summaries, "exportSimpleStatisticalSummaryButton").Enabled);
  }

  [Fact]
  public void FitSummariesCollapseACompartmentFromItsHeaderAndLinkToTheReport()
  {
    using var harness = OpenStudy("soil.csf");
    var tabs = harness.Get<TabControl>("tabs");
    tabs.SelectedTab = harness.Get<TabPage>("fitSummariesTabPage");
    var grid = harness.Get<FitSummariesTabControl>("fitSummariesTabControl").FitSummariesDataGridView;
    Application.DoEvents();
    // The column count is kept to show the collapse later.
    var columns = grid.Columns.Count;

    // Every row draws its Chi-Squared and Rate Parameters values, each of their lines.
    using var drawn = new System.Drawing.Bitmap(grid.Width, grid.Height);
    // The grid is drawn to a bitmap so its cells can be checked for ink.
    grid.DrawToBitmap(drawn, new System.Drawing.Rectangle(0, 0, grid.Width, grid.Height));
    foreach (var (column, row) in from DataGridViewRow r in grid.Rows from c in new[] { 4, 5 } select (c, r.Index))
    {
      var cell = grid.GetCellDisplayRectangle(column, row, false);
      // Within the cell, less a one-pixel border, a pixel row counts as inked when any pixel in it
      // has brightness below 0.4.
      var inked = Enumerable.Range(cell.Top + 1, cell.Height - 2).Where(y => Enumerable.Range(cell.Left + 1, cell.Width - 2).Any(x => drawn.GetPixel(x, y).GetBrightness() < 0.4)).ToList();
      // The inked span must exceed the font height times one less than the value's line count: a
      // three-line value needs more than two line heights, while a one-line value only needs ink
      // on two different pixel rows.
      Assert.True(inked.Count > 0 && inked.Last() - inked.First() > grid.Font.Height * (grid[column, row].FormattedValue.ToString()!.Split('\n').Length - 1), $"row {row}, column {column}");
    }

    // A click in the top half of the Parent header, with the pointer there.
    var header = grid.GetCellDisplayRectangle(grid.Columns.Cast<DataGridViewColumn>().First(c => c.HeaderText.StartsWith("Parent:", StringComparison.Ordinal)).Index, -1, true);
    var point = new System.Drawing.Point(header.X + header.Width / 2, header.Y + header.Height / 4);
    // The real pointer is moved to the same spot first, so code reading Cursor.Position agrees
    // with the event.
    Cursor.Position = grid.PointToScreen(point);
    Application.DoEvents();
    MouseClick(grid, point);
    Assert.True(grid.Columns.Count < columns);

    // The cell in column 1 of the last row is a link; clicking its centre must switch to the Fit
    // Reports tab and show a report containing the cell's value.
    var link = grid.GetCellDisplayRectangle(1, 6, false);
    MouseClick(grid, new System.Drawing.Point(link.X + link.Width / 2, link.Y + link.Height / 2));
    Assert.Same(harness.Get<TabPage>("fitTab"), tabs.SelectedTab);
    Assert.True(Named<RichTextBox>(harness.Get<ReportsControl>("ReportsControl"), "reportText").Text.Contains(grid[1, 6].Value.ToString()));
  }

  private static void MouseClick(Control control, System.Drawing.Point point)
  {
    // Down, up and click are raised in that order with the same arguments, as a real click would
    // produce them.
    var at = new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0);
    // The methods are protected, so reflection is used. Invoking the MethodInfo taken from Control
    // dispatches to the grid's overrides.
    typeof(Control).GetMethod("OnMouseDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!.Invoke(control, [at]);
    typeof(Control).GetMethod("OnMouseUp", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!.Invoke(control, [at]);
    typeof(Control).GetMethod("OnMouseClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!.Invoke(control, [at]);
  }
}
