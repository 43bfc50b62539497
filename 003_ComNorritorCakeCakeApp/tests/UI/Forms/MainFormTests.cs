/*
 * Drives the main window through its menus, one fresh MainFormHarness per test, and checks the
 * window title, which panels are visible, the data model and the files written. Every test holds
 * its harness in a using declaration, so the form is disposed when the test ends. Dialogs opened
 * by a click are answered in order through Answering with Press and ChooseFile. Each test instance
 * gets its own folder under SettingsHome for the studies it saves, while the per-user settings
 * themselves are shared, which is why the "MainForm" collection runs the tests one after another.
 */
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Com.Norritor.Cake.CakeApp.Model;
using Com.Norritor.Cake.CakeApp.Model.Reports;
using Com.Norritor.Cake.CakeApp.UI;
using Com.Norritor.Cake.CakeApp.UI.Controls;
using Com.Norritor.Cake.CakeApp.UI.Forms;
using static Com.Norritor.Cake.CakeApp.Tests.UI.Forms.MainFormHarness;

namespace Com.Norritor.Cake.CakeApp.Tests.UI.Forms;

/// <summary>
/// The main window's own jobs, each driven through its menu as a user does.
/// </summary>
[Collection("MainForm")]
public class MainFormTests
{
  // Kept after the test: Mono's file dialog opens in the folder it was last used in.
  private readonly string folder = Directory.CreateDirectory(Path.Combine(SettingsHome, "studies", Guid.NewGuid().ToString("N"))).FullName;

  /// <summary>
  /// Searches every nesting level through Descendants; Single throws when no control, or more than
  /// one, has the name, so a renamed or duplicated control fails the test at once.
  /// </summary>
  private static T Named<T>(Control dialog, string name) where T : Control => Descendants(dialog).OfType<T>().Single(c => c.Name == name);

  [Fact]
  public void NewStudiesSwitchTheTopologyAndParameterPanelsToTheStudyMode()
  {
    using var harness = new MainFormHarness();
    // The parameters tab is brought to the front first because a WinForms control reports Visible
    // as false while its tab page is hidden, so the checks below could not tell the panels apart
    // otherwise.
    harness.Get<TabControl>("tabs").SelectedTab = harness.Get<TabPage>("parametersTab");

    // The water-sediment study item swaps in the Pii topology and parameter panels; the default
    // study item below swaps the default ones back.
    harness.Click("pIIWaterSedimentStudyToolStripMenuItem");
    Assert.True(harness.Get<PiiTopologyControl>("piiTopologyControl").Visible);
    Assert.True(harness.Get<PiiParametersControl>("piiParametersControl").Visible);
    Assert.False(harness.Get<TopologyControl>("topologyControl").Visible);
    Assert.False(harness.Get<ParametersControl>("parametersControl").Visible);

    harness.Click("defaultStudyToolStripMenuItem");
    Assert.True(harness.Get<TopologyControl>("topologyControl").Visible);
    Assert.True(harness.Get<ParametersControl>("parametersControl").Visible);
    Assert.False(harness.Get<PiiTopologyControl>("piiTopologyControl").Visible);
  }

  [Fact]
  public void UnsavedChangesAreSavedAsBeforeANewStudyAndSaveKeepsTheFile()
  {
    using var harness = new MainFormHarness();
    var study = Path.Combine(folder, "first.csf");

    // The study is marked changed so that New asks first: Yes saves, and because the study has no
    // file yet a save dialog follows, which gets the path; the title then shows the new untitled
    // study.
    harness.Form.MakeDirty();
    Answering(() => harness.Click("defaultStudyToolStripMenuItem"), Press("Yes"), ChooseFile(study));
    Assert.True(File.Exists(study));
    Assert.Equal("(untitled) - CAKE", harness.Form.Text);

    var copy = Path.Combine(folder, "copy.csf");
    // Save As gives the study the copy's name, and the title has no asterisk because the study was
    // just saved.
    Answering(() => harness.Click("saveasToolStripMenuItem"), ChooseFile(copy));
    Assert.Equal("copy.csf - CAKE", harness.Form.Text);

    harness.Form.MakeDirty();
    // The copy is deleted so that its reappearance proves Save wrote to the remembered path; Save
    // is clicked outside Answering because no dialog is expected.
    File.Delete(copy);
    harness.Click("saveToolStripMenuItem");
    Assert.True(File.Exists(copy));
    Assert.Equal("copy.csf - CAKE", harness.Form.Text);
  }

  [Fact]
  public void StudiesOpenFromTheDialogAndTheRecentFilesAfterTheUnsavedChangesPrompt()
  {
    using var harness = new MainFormHarness();
    var soil = Path.Combine(folder, "soil.csf");
    var water = Path.Combine(folder, "water.csf");
    // One study of each mode is saved, so that opening each one later shows whether the mode is
    // read back from the file.
    harness.Click("pIIWaterSedimentStudyToolStripMenuItem");
    Answering(() => harness.Click("saveasToolStripMenuItem"), ChooseFile(water));
    harness.Click("defaultStudyToolStripMenuItem");
    Answering(() => harness.Click("saveasToolStripMenuItem"), ChooseFile(soil));

    harness.Form.MakeDirty();
    // The recent entry is picked from the File menu's items by its Tag, which holds the full path
    // of water.csf.
    var recent = harness.Get<ToolStripMenuItem>("fileToolStripMenuItem").DropDownItems.OfType<ToolStripMenuItem>().Single(i => (string?)i.Tag == water);
    // With changes pending, No discards them and the recent study opens; the visible Pii topology
    // panel shows that its mode came back with it.
    Answering(recent.PerformClick, Press("No"));
    Assert.Equal("water.csf - CAKE", harness.Form.Text);
    Assert.True(harness.Get<PiiTopologyControl>("piiTopologyControl").Visible);

    Answering(() => harness.Click("openToolStripMenuItem"), ChooseFile(soil));
    Assert.Equal("soil.csf - CAKE", harness.Form.Text);
    Assert.True(harness.Get<TopologyControl>("topologyControl").Visible);
  }

  [Fact]
  public void AnEmptyPoreWaterVolumeIsEstimatedAndExitAfterNewOrOpenAsksNothing()
  {
    using var harness = new MainFormHarness();
    var study = Path.Combine(folder, "water.csf");
    var panel = harness.Get<PiiParametersControl>("piiParametersControl");
    harness.Click("pIIWaterSedimentStudyToolStripMenuItem");
    // Mono validates every box on Exit, the hidden ones too.
    harness.Form.ValidateChildren();
    // Validating the still-empty boxes changes nothing, so the title has no asterisk.
    Assert.Equal("(untitled) - CAKE", harness.Form.Text);

    // Five boxes are filled and the pore water volume is left empty, so it has to be estimated.
    foreach (var (box, value) in new[] { ("textBoxSedMass", "100"), ("textBoxVRatio", "4"), ("textBoxWaterColVol", "400"), ("textBoxOrganicCarbonPercent", "2"), ("textBoxKocCE", "50") })
    {
      Named<TextBox>(panel, box).Text = value;
    }

    // Validating commits the entries, and the two derived labels are then expected to read 0.6226
    // and 2.465.
    harness.Form.ValidateChildren();
    Assert.Equal("0.6226", Named<Label>(panel, "labelVolWaterContentValue").Text);
    Assert.Equal("2.465", Named<Label>(panel, "labelBetaValue").Text);
    Answering(() => harness.Click("saveasToolStripMenuItem"), ChooseFile(study));
    // The estimate is only shown: the saved file has no Vpw entry.
    Assert.False(File.ReadAllText(study).Contains("Vpw"));

    Answering(() => harness.Click("openToolStripMenuItem"), ChooseFile(study));
    // Exit is given no answers, so any unsaved-changes prompt after Open counts as unexpected and
    // fails the test; a hidden form shows the window closed.
    Answering(() => harness.Click("exitToolStripMenuItem"));
    Assert.False(harness.Form.Visible);
  }

  [Fact]
  public void ExitAsksAboutUnsavedChangesAndCancelKeepsTheWindowOpen()
  {
    using var harness = new MainFormHarness();
    harness.Form.MakeDirty();

    // Cancel on the exit prompt keeps the window open, and the asterisk shows the changes are
    // still pending.
    Answering(() => harness.Click("exitToolStripMenuItem"), Press("Cancel"));

    Assert.True(harness.Form.Visible);
    Assert.Equal("(untitled)* - CAKE", harness.Form.Text);
  }

  [Fact]
  public void StudyOptionsChangeTheStudyAndShowTheirValuesAgain()
  {
    using var harness = new MainFormHarness();
    var model = harness.Get<DataModel>("model");

    // The answer fills the two boxes and returns whatever Press returns, so it is tried again on
    // later ticks until the OK button is found.
    Answering(() => harness.Click("studyOptionsMenuItem"), dialog =>
    {
      Named<TextBox>(dialog, "nameInput").Text = "Soil study";
      Named<TextBox>(dialog, "timeUnitsInput").Text = "hours";
      return Press("OK")(dialog);
    });
    Assert.Equal("Soil study", model.StudyOptions.Name);
    Assert.Equal("hours", model.StudyOptions.TimeUnits);
    Assert.Equal("(untitled)* - CAKE", harness.Form.Text);
    // The untouched classifier box leaves the study on the application's default.
    Assert.Null(model.StudyOptions.SecurityClassifier);

    string? shown = null;
    // Opening the dialog again and cancelling records what the name box shows, proving the dialog
    // is filled from the stored options.
    Answering(() => harness.Click("studyOptionsMenuItem"), dialog =>
    {
      shown = Named<TextBox>(dialog, "nameInput").Text;
      return Press("Cancel")(dialog);
    });
    Assert.Equal("Soil study", shown);
  }

  [Fact]
  public void ApplicationPreferencesAreSavedInTheUserSettingsFile()
  {
    using var harness = new MainFormHarness();

    var warned = false;
    // The answer sees the topmost new modal dialog on each tick. First, with warned false, it sets
    // the radio buttons, clears the classifier and presses OK but returns false. The empty
    // classifier brings up the confirmation, where No sets warned. The preferences come back, and
    // this time "Confidential" and OK end the exchange.
    Answering(() => harness.Click("applicationPreferencesMenuItem"), dialog =>
    {
      if (dialog is not ApplicationPreferencesForm)
      {
        // "Are you sure … empty?": No keeps the preferences open with their edits.
        warned = Press("No")(dialog);
        return false;
      }

      if (!warned)
      {
        Named<RadioButton>(dialog, "USLetterRadioButton").Checked = true;
        Named<RadioButton>(dialog, "IcamaRadioButton").Checked = true;
      }

      Named<ComboBox>(dialog, "securityClassifierInput").Text = warned ? "Confidential" : string.Empty;
      return Press("OK")(dialog) && warned;
    });

    // The configuration file lies in the harness's temporary settings folder, and a new
    // ApplicationConfiguration reads the saved values back from it.
    Assert.StartsWith(SettingsHome, ApplicationConfiguration.FileName);
    var saved = new ApplicationConfiguration();
    Assert.True(saved.Load());
    Assert.True(saved.PreferredPaperSize == PreferredPaperSize.USLetter);
    Assert.True(saved.ApplicationMode == KineticsGuidelines.Icama);
    Assert.Equal("Confidential", saved.SecurityClassifier);
  }

  [Fact]
  public void TheLogWindowShowsTheLogLiveAndExportLogsWritesIt()
  {
    using var harness = new MainFormHarness();
    // One line is written before the window opens and one after, so both must appear if the window
    // shows the earlier log and follows new writes; DoEvents lets the second one reach the text
    // box.
    Program.LogWriter.WriteLine("before the window");

    harness.Click("openLogWindowToolStripMenuItem");
    var logForm = harness.Get<LogForm>("logForm");
    Program.LogWriter.WriteLine("while it is open");
    Application.DoEvents();
    var text = Descendants(logForm).OfType<TextBox>().Single().Text;
    Assert.True(text.Contains("before the window"));
    Assert.True(text.Contains("while it is open"));

    var export = Path.Combine(folder, "logs.txt");
    Answering(() => harness.Click("exportLogsToolStripMenuItem"), ChooseFile(export));
    // The export may finish after the dialog closes, so the test waits up to ten seconds for a
    // non-empty file.
    SpinWait.SpinUntil(() => File.Exists(export) && new FileInfo(export).Length > 0, TimeSpan.FromSeconds(10));
    Assert.True(File.ReadAllText(export, Encoding.UTF8).Contains("while it is open"));
  }

  [Fact]
  public void HelpOpensTheUserGuideAndTheAboutBox()
  {
    using var harness = new MainFormHarness();

    // The guide is found, so no "couldn't find the documentation" warning comes up, and it is
    // handed to xdg-open, here one that writes down what it was asked to open.
    var bin = Directory.CreateDirectory(Path.Combine(SettingsHome, "bin")).FullName;
    var opened = Path.Combine(bin, "opened.txt");
    File.WriteAllText(Path.Combine(bin, "xdg-open"), $"#!/bin/sh\necho \"$1\" > '{opened}'\n");
    Process.Start("chmod", $"+x '{Path.Combine(bin, "xdg-open")}'")!.WaitForExit();
    var path = Environment.GetEnvironmentVariable("PATH");
    Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
    try
    {
      Answering(() => harness.Click("contentsToolStripMenuItem"));
      SpinWait.SpinUntil(() => File.Exists(opened), TimeSpan.FromSeconds(10));
    }
    finally
    {
      // PATH is restored even if the click fails, so later tests see the original search path.
      Environment.SetEnvironmentVariable("PATH", path);
    }
    // Trim drops the newline that echo adds after the path.
    Assert.Equal(Path.Combine(MainForm.AppPath, "UserGuide", "contents.html"), File.ReadAllText(opened).Trim());

    var about = false;
    Answering(() => harness.Click("aboutCAKEToolStripMenuItem"), dialog =>
    {
      // The flag records whether the dialog was the SplashScreen. Cancel closes it either way, and
      // returning true marks it handled.
      about = dialog is SplashScreen;
      dialog.DialogResult = DialogResult.Cancel;
      return true;
    });
    Assert.True(about);
  }
}
