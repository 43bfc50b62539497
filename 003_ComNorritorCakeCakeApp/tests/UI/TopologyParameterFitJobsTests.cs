/*
 * Drives the main window's topology, parameter, option and fit-run jobs through its controls, each
 * test on a fresh MainFormHarness that its using statement disposes. Private members of the form
 * and its controls are reached by reflection (harness.Get, GetField, Raise), and every modal
 * dialog a step opens is handled by wrapping that step in Answering with one answer per dialog, in
 * order. The local helpers fake mouse clicks, commit typed grid cells and add data sets straight
 * into the model and its bindings rather than through an import. The tests share the "MainForm"
 * collection, so they run one after another.
 */
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Com.Norritor.Cake.CakeApp.Model;
using Com.Norritor.Cake.CakeApp.Tests.UI.Forms;
using Com.Norritor.Cake.CakeApp.UI;
using Com.Norritor.Cake.CakeApp.UI.Controls;
using Com.Norritor.Cake.CakeApp.UI.Forms;
using static Com.Norritor.Cake.CakeApp.Tests.UI.Forms.MainFormHarness;

namespace Com.Norritor.Cake.CakeApp.Tests.UI;

/// <summary>
/// The topology, parameter and fit jobs of the main window, each driven through its controls and
/// dialogs as a user does.
/// </summary>
[Collection("MainForm")]
public class TopologyParameterFitJobsTests
{
  /// <summary>
  /// Single throws when no control or more than one control in the subtree has the name, so each
  /// name looked up must be unique under the given parent.
  /// </summary>
  private static T Named<T>(Control parent, string name) where T : Control => Descendants(parent).OfType<T>().Single(c => c.Name == name);

  /// <summary>
  /// Calls the control's protected handler by name, searched on its runtime type with e's runtime
  /// type as the argument type. This lets OnClick receive a MouseEventArgs, so a handler can read
  /// the button and the point from it.
  /// </summary>
  private static void Raise(Control control, string method, EventArgs e) =>
    control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, [e.GetType()], null)!.Invoke(control, [e]);

  /// <summary>A mouse click in the middle of a control (or at the given point).</summary>
  private static void MouseClick(Control control, MouseButtons button = MouseButtons.Left, Point? at = null)
  {
    // The default point is the centre, found by integer division: a 101 by 40 control is clicked
    // at (50, 20). A given point must be in the control's own client coordinates, as no
    // hit-testing is done.
    var point = at ?? new Point(control.Width / 2, control.Height / 2);
    // Down, up and click are raised in the order a real click produces them, all on this control.
    Raise(control, "OnMouseDown", new MouseEventArgs(button, 1, point.X, point.Y, 0));
    Raise(control, "OnMouseUp", new MouseEventArgs(button, 1, point.X, point.Y, 0));
    Raise(control, "OnClick", new MouseEventArgs(button, 1, point.X, point.Y, 0));
    // Lets posted messages and BeginInvoke calls run before the caller asserts.
    Application.DoEvents();
  }

  /// <summary>Types a value into a grid cell and leaves it, as a user does.</summary>
  private static void Type(DataGridView grid, int column, int row, string text)
  {
    // BeginEdit(true) selects the cell's text, the editing control's text is replaced, and EndEdit
    // commits it through the grid's parsing and validation. A value the form refuses shows its
    // message inside EndEdit, which is why the refusals below wrap Type in Answering.
    grid.CurrentCell = grid[column, row];
    grid.BeginEdit(true);
    grid.EditingControl.Text = text;
    grid.EndEdit();
    Application.DoEvents();
  }

  /// <summary>
  /// Times run 0, 1, 2, 4, 8, … (0 first, then 2^(i-1)): three values give times 0, 1 and 2, six
  /// give 0 to 16. The name is counted before the set is added, so on an empty model it is "Soil
  /// 1".
  /// </summary>
  private static DataSet AddDataSet(MainFormHarness harness, string compartment, params double[] values)
  {
    // As Import CSV adds a data set it has read.
    var model = harness.Get<DataModel>("model");
    var dataSet = new DataSet(model) { Name = "Soil " + (model.Data.Count + 1) };
    for (var i = 0; i < values.Length; i++)
    {
      // Each observation is made with the default topology's compartments, and only the given
      // compartment gets a value.
      var observation = new Observation(i == 0 ? 0 : Math.Pow(2, i - 1), model.DefaultTopology.CompartmentNames);
      observation.SetValue(compartment, values[i]);
      dataSet.Data.Add(observation);
    }

    // The set goes into the model first, then into the Data tab's bindings; the property panel is
    // then told that the list of available data sets changed.
    model.Data.Add(dataSet);
    harness.Get<UiBindings>("bindings").DataPanelBindings.AddDataSet(dataSet);
    harness.Get<UiBindings>("bindings").PropertyPanelBindings.NotifyPropertyChanged("AvailableDataSets");
    return dataSet;
  }

  /// <summary>Chooses the guideline mode in File › Application Preferences.</summary>
  private static void ChooseGuideline(MainFormHarness harness, string radioButton) =>
    Answering(() => harness.Click("applicationPreferencesMenuItem"), dialog =>
    {
      // The radio button named by the caller chooses the guideline mode, and OK commits it
      // together with the classifier text.
      Named<RadioButton>(dialog, radioButton).Checked = true;
      Named<ComboBox>(dialog, "securityClassifierInput").Text = "Confidential";
      return Press("OK")(dialog);
    });

  [Fact]
  public void ClickingArrowsLinksAndUnlinksMetabolitesAfterTheDataLossWarningAndSinksToggle()
  {
    // Clicking the parent-to-A1 arrow makes A1 the parent's only metabolite and activates its
    // display.
    using var harness = new MainFormHarness();
    var model = harness.Get<DataModel>("model");
    var topology = harness.Get<TopologyControl>("topologyControl");
    var parent = model.DefaultTopology.ParentCompartments[0];

    MouseClick(Named<Linkage>(topology, "p_a1"));
    Assert.True(parent.Metabolites.Select(m => m.Name).SequenceEqual(["A1"]));
    Assert.True(Named<CompartmentDisplay>(topology, "a1display").Active);

    // A click on A1's sink goes, as X11 routes it on Mono, to the topmost control whose rectangle
    // holds that point.
    var a1 = Named<CompartmentDisplay>(topology, "a1display");
    // The sink point lies 31 pixels right of and below A1's middle, in the coordinates of A1's
    // parent control, rounded to whole pixels. Whatever control sits topmost there takes the
    // click, which need not be a1 itself.
    var sink = Point.Round(new PointF(a1.Left + a1.MiddleOffset.X + 31, a1.Top + a1.MiddleOffset.Y + 31));
    var hit = a1.Parent.GetChildAtPoint(sink);
    var hadA1Sink = a1.SinkEnabled;
    // The point is converted from A1's parent to the screen and then to the hit control, so the
    // click lands at the same spot.
    MouseClick(hit, at: hit.PointToClient(a1.Parent.PointToScreen(sink)));
    // Only a toggle is checked, so the test holds whichever sink state A1 starts with.
    Assert.Equal(!hadA1Sink, a1.SinkEnabled);

    // Breaking the link would drop the A1 data: Cancel keeps it, Continue breaks it.
    var dataSet = AddDataSet(harness, "A1", 0, 10, 20);
    // Both ways of breaking the link, the arrow click and BreakLinkBetweenCompartments, ask first,
    // and Cancel leaves A1 linked.
    Answering(() => MouseClick(Named<Linkage>(topology, "p_a1")), Press("Cancel"));
    Assert.True(parent.Metabolites.Select(m => m.Name).SequenceEqual(["A1"]));
    Answering(() => topology.BreakLinkBetweenCompartments(Named<CompartmentDisplay>(topology, "parentDisplay"), a1), Press("Cancel"));
    Assert.True(parent.Metabolites.Select(m => m.Name).SequenceEqual(["A1"]));
    // Continue breaks the link and drops A1 from the topology's compartment names along with its
    // data.
    Answering(() => MouseClick(Named<Linkage>(topology, "p_a1")), Press("Continue"));
    Assert.Empty(parent.Metabolites);
    Assert.False(Named<CompartmentDisplay>(topology, "a1display").Active);
    Assert.False(model.DefaultTopology.CompartmentNames.Contains("A1"));

    // The parent's sink is toggled from the keyboard as from its sink arrow.
    var hadSink = parent.HasSink;
    var parentDisplay = Named<CompartmentDisplay>(topology, "parentDisplay");
    // An 's' key press on the parent's display toggles its sink.
    Raise(parentDisplay, "OnKeyPress", new KeyPressEventArgs('s'));
    Assert.Equal(!hadSink, parent.HasSink);
    // The asterisk marks unsaved changes in a study that has no file yet.
    Assert.Equal("(untitled)* - CAKE", harness.Form.Text);
  }

  [Fact]
  public void TheContextMenuSwapsCompartmentsAndTheNameGridRenamesExportedNames()
  {
    using var harness = new MainFormHarness();
    var model = harness.Get<DataModel>("model");
    var topology = harness.Get<TopologyControl>("topologyControl");
    MouseClick(Named<Linkage>(topology, "p_a1"));
    var dataSet = AddDataSet(harness, "Parent", 100, 60, 30);

    // A right click builds the context menu. It is read from a private field because it opens as a
    // popup outside the control tree.
    MouseClick(Named<CompartmentDisplay>(topology, "parentDisplay"), MouseButtons.Right);
    var menu = (ContextMenuStrip)typeof(TopologyControl).GetField("currentContextMenu", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(topology)!;
    // The first item is a heading, followed by the compartments the parent can be swapped with,
    // here only A1.
    Assert.True(menu.Items.Cast<ToolStripItem>().Select(i => i.Text).SequenceEqual(["Swap with compartment:", "A1"]));
    // After the confirmation, the parent's 100 at time 0 moves to A1 and the parent's cell is left
    // empty (NaN).
    Answering(() => menu.Items[1].PerformClick(), Press("OK"));
    Assert.True(dataSet.Data[0].GetValue("A1") == 100);
    Assert.True(double.IsNaN(dataSet.Data[0].GetValue("Parent")));

    var names = Named<DataGridView>(topology, "topologyNameMapping");
    // The row is found by its compartment key in the first column; column 1 holds the exported
    // name.
    var row = names.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == "A1").Index;
    Type(names, 1, row, "Metabolite X");
    Assert.Equal("Metabolite X", model.ComponentNameMap["A1"]);

    // A reserved name is refused with a message.
    Answering(() => Type(names, 1, row, "Parent"), Press("OK"));
    Assert.Equal("Metabolite X", model.ComponentNameMap["A1"]);
  }

  [Fact]
  public void TheDataGroupSelectorShowsTheTopologyOfTheChosenGroup()
  {
    using var harness = new MainFormHarness();
    var model = harness.Get<DataModel>("model");
    var topology = harness.Get<TopologyControl>("topologyControl");
    AddDataSet(harness, "Parent", 100, 60, 30);
    harness.Get<TabControl>("tabs").SelectedTab = harness.Get<TabPage>("dataTab");
    var newGroup = harness.Get<Button>("newDataGroupButton");
    // The first click makes Group 1 with the existing sheet and opens no dialog, since a modal one
    // would block this unwrapped call; the second click opens the dialog that makes Group 2 with
    // an empty sheet.
    newGroup.PerformClick();
    Answering(newGroup.PerformClick, dialog =>
    {
      Named<CheckBox>(dialog, "emptyDataSetButton").Checked = true;
      return Press("Create")(dialog);
    });
    // The selector lists one entry per data group.
    var selector = topology.dataGroupSelectorCombobox;
    Assert.Equal(2, selector.Items.Count);

    // B1 is linked in Group 1's topology only. Switching to Group 2 shows it inactive and
    // switching back shows it active again, so each group keeps its own topology.
    selector.SelectedIndex = 0;
    MouseClick(Named<Linkage>(topology, "p_b1"));
    selector.SelectedIndex = 1;
    Assert.Same(model.DataGroups[1], harness.Form.SelectedDataGroup);
    Assert.False(Named<CompartmentDisplay>(topology, "b1display").Active);
    selector.SelectedIndex = 0;
    Assert.True(Named<CompartmentDisplay>(topology, "b1display").Active);
  }

  [Fact]
  public void TheWaterSedimentTopologyPanelRenamesItsPhases()
  {
    using var harness = new MainFormHarness();
    // Switches to a water-sediment study, whose own topology panel has a name grid of phases.
    harness.Click("pIIWaterSedimentStudyToolStripMenuItem");
    var topology = harness.Get<PiiTopologyControl>("piiTopologyControl");
    var names = Named<DataGridView>(topology, "topologyNameMapping");

    Type(names, 1, 0, "Water phase");
    // The phase name is stored under the water compartment's fixed key, not under the text shown
    // in the grid.
    Assert.Equal("Water phase", harness.Get<DataModel>("model").ComponentNameMap[PiiTopologyControl.WaterCompartmentName]);
    // Giving the second row the first row's name brings up a message that OK dismisses.
    Answering(() => Type(names, 1, 1, "Water phase"), Press("OK"));
    Assert.Equal("(untitled)* - CAKE", harness.Form.Text);
  }

  [Fact]
  public void ParentModelsFollowTheGuidelineAndTheirParametersAndMetaboliteModelsAreEdited()
  {
    using var harness = new MainFormHarness();
    var model = harness.Get<DataModel>("model");
    harness.Get<TabControl>("tabs").SelectedTab = harness.Get<TabPage>("parametersTab");
    var parameters = harness.Get<ParametersControl>("parametersControl");
    var choice = Named<ComboBox>(parameters, "paramModelChoice");

    // The model list is rebuilt for each guideline: FOMC is offered under FOCUS but not under EPA,
    // and IORE is offered under EPA. FOCUS is chosen again before DFOP is picked below.
    ChooseGuideline(harness, "FocusRadioButton");
    var focus = choice.Items.Cast<ModelTypeComboBoxItem>().Select(i => i.ModelType).ToList();
    ChooseGuideline(harness, "EpaRadioButton");
    var epa = choice.Items.Cast<ModelTypeComboBoxItem>().Select(i => i.ModelType).ToList();
    Assert.True(focus.Contains(ModelType.FOMC));
    Assert.False(epa.Contains(ModelType.FOMC));
    Assert.True(epa.Contains(ModelType.IORE));
    ChooseGuideline(harness, "FocusRadioButton");

    // Single throws if DFOP is not offered, which makes this a check of the FOCUS list too.
    choice.SelectedItem = choice.Items.Cast<ModelTypeComboBoxItem>().Single(i => i.ModelType == ModelType.DFOP);
    var grid = Named<DataGridView>(parameters, "parentParameters");
    var row = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["Name"].Value == "k1").Index;
    Type(grid, grid.Columns["InitialValue"].Index, row, "0.25");
    Type(grid, grid.Columns["LowerLimit"].Index, row, "0.01");
    Type(grid, grid.Columns["UpperLimit"].Index, row, "5");
    // A check box cell has no editing control, so it is ticked through IDataGridViewEditingCell;
    // NotifyCurrentCellDirty then marks the change so that EndEdit commits it.
    grid.CurrentCell = grid[grid.Columns["Fixed"].Index, row];
    grid.BeginEdit(true);
    ((IDataGridViewEditingCell)grid.CurrentCell).EditingCellFormattedValue = true;
    grid.NotifyCurrentCellDirty(true);
    grid.EndEdit();
    // k1 is read from the parent compartment whose model is now DFOP, which shows the choice
    // reached the model.
    var k1 = model.DefaultTopology.ParentCompartments.Single(c => c.Model.Type == ModelType.DFOP).Model.Parameters["k1"];
    Assert.True(k1.InitialValue == 0.25);
    Assert.True(k1.LowerLimit == 0.01);
    Assert.True(k1.UpperLimit == 5.0);
    Assert.True(k1.IsFixed);

    // A1 becomes a primary metabolite and is switched to DFOP.
    MouseClick(Named<Linkage>(harness.Get<TopologyControl>("topologyControl"), "p_a1"));
    // A1's model buttons can only be used once A1 is linked as a metabolite.
    var dfop = Named<RadioButton>(parameters, "A1DfopRadioButton");
    Assert.Equal("True", dfop.Enabled.ToString());
    dfop.PerformClick();
    Assert.Equal("DFOP", model.DefaultTopology.ParentCompartments[0].Metabolites.Single().Model.Type.ToString());
    // Metabolite parameters are listed with the compartment's name in front, such as "A1 k1".
    Assert.True(Named<DataGridView>(parameters, "metaboliteParameters").Rows.Cast<DataGridViewRow>().Any(r => (string)r.Cells["Name"].Value == "A1 k1"));
    Named<RadioButton>(parameters, "A1SfoRadioButton").PerformClick();
    Assert.Equal(ModelType.SFO, model.DefaultTopology.ParentCompartments[0].Metabolites.Single().Model.Type);
  }

  [Fact]
  public void WaterSedimentSystemParametersAreValidatedAndKept()
  {
    using var harness = new MainFormHarness();
    harness.Click("pIIWaterSedimentStudyToolStripMenuItem");
    harness.Get<TabControl>("tabs").SelectedTab = harness.Get<TabPage>("parametersTab");
    var parameters = harness.Get<PiiParametersControl>("piiParametersControl");
    // The error provider is read from a private field to get the messages shown beside each box.
    var errors = (ErrorProvider)typeof(PiiParametersControl).GetField("errorProvider", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(parameters)!;
    var mass = Named<TextBox>(parameters, "textBoxSedMass");
    var carbon = Named<TextBox>(parameters, "textBoxOrganicCarbonPercent");

    // ValidateChildren runs each box's validation: a sediment mass of -3 and 100 % organic carbon
    // are both refused, so 100 itself is out of range.
    mass.Text = "-3";
    carbon.Text = "100";
    parameters.ValidateChildren();
    Assert.Equal("Value must be > 0", errors.GetError(mass));
    Assert.Equal("Value must be between 0 and 100.", errors.GetError(carbon));

    // Valid values clear the error and are written to the model's system parameters.
    mass.Text = "50";
    carbon.Text = "2.5";
    parameters.ValidateChildren();
    Assert.Equal(string.Empty, errors.GetError(mass));
    var model = harness.Get<DataModel>("model");
    Assert.True(model.SystemParameters.SedimentMass == 50);
    Assert.True(model.SystemParameters.OrganicCarbon == 2.5);
    Assert.Equal("(untitled)* - CAKE", harness.Form.Text);
  }

  [Fact]
  public void FitOptionsAreChangedInTheDialogAndShownAgain()
  {
    using var harness = new MainFormHarness();
    var model = harness.Get<DataModel>("model");

    // Chooses MCMC with 2000 iterations and a fixed seed of 42, and turns on the automatic HS
    // break point and the automatic IORE parameters.
    Answering(() => harness.Click("optionsToolStripMenuItem"), dialog =>
    {
      Named<RadioButton>(dialog, "mcmc").Checked = true;
      Named<NumericUpDown>(dialog, "mcmcIterations").Value = 2000;
      Named<CheckBox>(dialog, "mcmcUseFixedSeed").Checked = true;
      Named<TextBox>(dialog, "mcmcFixedSeed").Text = "42";
      Named<CheckBox>(dialog, "AutoHockeyStickBreakPointCheckBox").Checked = true;
      Named<CheckBox>(dialog, "AutoIoreParametersCheckBox").Checked = true;
      return Press("OK")(dialog);
    });
    Assert.True(model.FitOptions.UseAutomaticHockeyStickBreakPoint);
    Assert.True(model.FitOptions.UseAutomaticIoreParameters);

    // The automatic HS break point shows as "Automatic"; double-clicking it opens the options again.
    ChooseGuideline(harness, "FocusRadioButton");
    harness.Get<TabControl>("tabs").SelectedTab = harness.Get<TabPage>("parametersTab");
    var parameters = harness.Get<ParametersControl>("parametersControl");
    var choice = Named<ComboBox>(parameters, "paramModelChoice");
    // Single throws if HS is not offered under FOCUS.
    choice.SelectedItem = choice.Items.Cast<ModelTypeComboBoxItem>().Single(i => i.ModelType == ModelType.HS);
    var grid = Named<DataGridView>(parameters, "parentParameters");
    var tb = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["Name"].Value == "tb").Cells["InitialValue"];
    // With the automatic break point on, tb's starting value shows as "Automatic" rather than a
    // number.
    Assert.Equal("Automatic", tb.FormattedValue);
    string? shown = null;
    // The double-click is raised straight on the grid with tb's column and row.
    Answering(() => Raise(grid, "OnCellDoubleClick", new DataGridViewCellEventArgs(tb.ColumnIndex, tb.RowIndex)), dialog =>
    {
      // The seed is captured on the second opening to show that the dialog keeps the values saved
      // on the first.
      shown = Named<TextBox>(dialog, "mcmcFixedSeed").Text;
      Named<RadioButton>(dialog, "irls").Checked = true;
      Named<TextBox>(dialog, "irlsTolerance").Text = "0.01";
      Named<NumericUpDown>(dialog, "irlsIterations").Value = 7;
      Named<TextBox>(dialog, "convergenceTolerance").Text = "1e-6";
      Named<NumericUpDown>(dialog, "fitStepIterations").Value = 50;
      return Press("OK")(dialog);
    });
    Assert.Equal("42", shown);
    // The IRLS settings are saved, while the MCMC iterations and seed from the first opening are
    // kept.
    Assert.True(model.FitOptions.OptimiserType == OptimiserType.IRLS && model.FitOptions.IrlsMaxIterations == 7 && model.FitOptions.IrlsTolerance == 0.01);
    Assert.True(model.FitOptions.ConvergenceTolerance == 1e-6 && model.FitOptions.FitStepIterations == 50);
    Assert.True(model.FitOptions.McmcRandomSeed == 42 && model.FitOptions.McmcIterations == 2000);
  }

  [Fact]
  public void RunFitFitsTheCheckedModelWithProgressAndTheFitAppearsInTheResultTabs()
  {
    using var harness = new MainFormHarness();
    var model = harness.Get<DataModel>("model");
    // Six values at times 0, 1, 2, 4, 8 and 16, named "Soil 1".
    AddDataSet(harness, "Parent", 100, 80, 55, 30, 10, 4);
    var runner = harness.Get<UiBindings>("bindings").FitRunnerBindings;
    var progress = new List<int>();
    // The progress bar's value is recorded on every change the runner reports.
    runner.PropertyChanged += (_, _) => progress.Add(harness.Get<ToolStripProgressBar>("fitProgress").Value);

    Answering(() => harness.Click("runFitToolStripMenuItem"), dialog =>
    {
      Assert.True(dialog.Width >= dialog.MinimumSize.Width);
      // Unticking the other listed models leaves SFO, so the run yields a single fit, "Soil 1
      // (SFO)".
      foreach (var box in Descendants(dialog).OfType<CheckBox>().Where(c => c.Text is "FOMC" or "HS" or "DFOP" or "IORE" or "NAFTA Process"))
      {
        box.Checked = false;
      }

      return Press("Start")(dialog);
    });
    // The fit runs in the background; pumping messages while waiting, for at most 60 seconds, lets
    // its updates and completion reach the UI.
    SpinWait.SpinUntil(() => { Application.DoEvents(); return !runner.Running; }, TimeSpan.FromSeconds(60));
    Assert.True(model.CompletedFits.Select(f => f.DisplayName).SequenceEqual(["Soil 1 (SFO)"]));
    // At least one recorded value lies between 1 and 100.
    Assert.True(progress.Any(p => p is > 0 and <= 100));
    Assert.False(runner.Running);

    // The Graph tab lists the fit once its data set is plotted; Fit Reports and Fit Summaries show it.
    harness.Get<CheckedListBox>("dataSetSelectorListBox").SetItemChecked(0, true);
    Assert.True(harness.Get<CheckedListBox>("fitSelectorListBox").Items.Cast<object>().Any(i => i.ToString()!.Contains("SFO")));
    Assert.True(Descendants(harness.Get<ReportsControl>("ReportsControl")).Any(c => c.Text.Contains("Soil 1 (SFO)")));
    harness.Get<TabControl>("tabs").SelectedTab = harness.Get<TabPage>("fitSummariesTabPage");
    var summaries = harness.Get<FitSummariesTabControl>("fitSummariesTabControl").FitSummariesDataGridView;
    Assert.True(summaries.Rows.Cast<DataGridViewRow>().Any(r => r.Cells.Cast<DataGridViewCell>().Any(c => c.Value?.ToString()?.Contains("SFO") == true)));

    // The dialog keeps its choices: NAFTA, checked on an earlier showing, is still checked after
    // a data set was deleted.
    ChooseGuideline(harness, "EpaRadioButton");
    // A second set, "Soil 2", is added so that a data set can be deleted before the dialog is
    // shown again.
    AddDataSet(harness, "Parent", 100, 80, 55, 30, 10, 4);
    Answering(() => harness.Click("runFitToolStripMenuItem"), dialog =>
    {
      // NAFTA is ticked and the dialog is then cancelled; the later check shows that the tick is
      // kept anyway.
      Descendants(dialog).OfType<CheckBox>().Single(c => c.Text == "NAFTA Process").Checked = true;
      return Press("Cancel")(dialog);
    });
    harness.Get<TabControl>("tabs").SelectedTab = harness.Get<TabPage>("dataTab");
    // Yes confirms the delete, which leaves only "Soil 1".
    Answering(harness.Get<Button>("deleteDataSet").PerformClick, Press("Yes"));
    Assert.Equal("Soil 1", model.Data.Single().Name);
    var shown = new List<CheckBox>();
    Answering(() => harness.Click("runFitToolStripMenuItem"), dialog =>
    {
      shown.AddRange(Descendants(dialog).OfType<CheckBox>().Where(c => c.Text is "NAFTA Process" or "Soil 1"));
      return Press("Cancel")(dialog);
    });
    // Both boxes must be found, so one is found per text, and both must be ticked.
    Assert.True(shown.Count == 2 && shown.All(c => c.Checked));

    // A new data set of a second group whose topology has A1 is locked out while NAFTA stays
    // chosen for the first group.
    var newGroup = harness.Get<Button>("newDataGroupButton");
    newGroup.PerformClick();
    Answering(newGroup.PerformClick, dialog =>
    {
      Named<CheckBox>(dialog, "emptyDataSetButton").Checked = true;
      return Press("Create")(dialog);
    });
    var topology = harness.Get<TopologyControl>("topologyControl");
    var selector = topology.dataGroupSelectorCombobox;
    // Group 2 is selected so that the arrow click links A1 in that group's topology only.
    selector.SelectedIndex = 1;
    MouseClick(Named<Linkage>(topology, "p_a1"));
    // Six observations at times 0 to 10, with the parent falling from 100 to 25 and A1 rising from
    // 10 to 15. They are built with Group 2's compartments, which include A1.
    var metabolites = new DataSet(model) { Name = "Soil M" };
    for (var i = 0; i < 6; i++)
    {
      var observation = new Observation(2 * i, model.GetTopology(model.DataGroups[1]).CompartmentNames);
      observation.SetValue("Parent", 100 - 15 * i);
      observation.SetValue("A1", 10 + i);
      metabolites.Data.Add(observation);
    }

    model.Data.Add(metabolites);
    harness.Get<UiBindings>("bindings").DataPanelBindings.AddDataSet(metabolites);
    // Group 1 is selected again before the dialog opens.
    selector.SelectedIndex = 0;
    shown.Clear();
    Answering(() => harness.Click("runFitToolStripMenuItem"), dialog =>
    {
      shown.AddRange(Descendants(dialog).OfType<CheckBox>().Where(c => c.Text is "NAFTA Process" or "Soil M"));
      return Press("Cancel")(dialog);
    });
    // shown[0] is taken to be the NAFTA box and shown[1] the "Soil M" box, in the order the dialog
    // holds them: NAFTA stays ticked and usable, while "Soil M" is unticked and disabled.
    Assert.True(shown[0].Checked && shown[0].Enabled);
    Assert.False(shown[1].Checked || shown[1].Enabled);
  }

  [Fact]
  public void StopEndsARunningFitAndRestartsR()
  {
    using var harness = new MainFormHarness();
    var model = harness.Get<DataModel>("model");
    AddDataSet(harness, "Parent", 100, 80, 55, 30, 10, 4);
    var runner = harness.Get<UiBindings>("bindings").FitRunnerBindings;
    // As on the Data tab, the fit tab is brought to the front so that its Stop button can be
    // clicked.
    harness.Get<TabControl>("tabs").SelectedTab = harness.Get<TabPage>("fitTab");

    // No model is unticked, so the run is long enough to still be going when Stop is pressed.
    Answering(() => harness.Click("runFitToolStripMenuItem"), Press("Start"));
    Assert.True(runner.Running);
    var stop = Named<Button>(harness.Get<ReportsControl>("ReportsControl"), "fitStopFit");
    Assert.True(stop.Enabled);
    stop.PerformClick();

    SpinWait.SpinUntil(() => { Application.DoEvents(); return !runner.Running; }, TimeSpan.FromSeconds(30));
    Assert.False(runner.Running);
    // Fewer than five completed fits with steps show that the stop cut the run short.
    Assert.True(model.CompletedFits.Count(f => f.Steps.Any()) < 5);
    var r = harness.Get<Com.Norritor.Cake.CakeApp.Execution.RController>("rController");
    // R is restarted after a stop; messages are pumped for up to 30 seconds while waiting for it
    // to run again.
    SpinWait.SpinUntil(() => { Application.DoEvents(); return r.IsRRunning; }, TimeSpan.FromSeconds(30));
    Assert.True(r.IsRRunning);
    Assert.False(harness.Get<ToolStripProgressBar>("fitProgress").Visible);
  }
}
