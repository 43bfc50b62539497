/*
 * Hosts the main window of the study editor: it owns the DataModel instance, the UiBindings that
 * wrap it and the dialog forms, and routes menu, button and list events into them. Initialise
 * starts the R process, builds the bindings and wires controls to them. MainForm_Load then opens a
 * study named on the command line and blocks until R reports its version, and VisibleChanged
 * finally offers the startup dialog. Creating, opening and closing a study pass through
 * CheckDirty, which guards unsaved changes and running fits. Data-group changes flow through
 * UpdateDataGroupUiControls and RefreshAfterChangeDataGroup, and one PropertyChanged listener
 * keeps the graph's selector lists in step with PropertyPanelBindings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Com.Norritor.Cake.CakeApp.DataBinding;
using Com.Norritor.Cake.CakeApp.Execution;
using Com.Norritor.Cake.CakeApp.IO;
using Com.Norritor.Cake.CakeApp.Model;
using Com.Norritor.Cake.CakeApp.Model.Reports;
using Com.Norritor.Cake.CakeApp.UI.Controls;
using Com.Norritor.Cake.CakeApp.Utilities;
using Com.Norritor.Cake.Wpf.Messages;
using Com.Norritor.Cake.Wpf.ViewModels.Data;
using Com.Norritor.Cake.Wpf.ViewModels.Windows;
using Com.Norritor.Cake.Wpf.Windows;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;

namespace Com.Norritor.Cake.CakeApp.UI.Forms
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Cap on data sheets that can be ticked at once in the graph's data-set list for a default
        /// study; Initialise, CreateNewStudy and Open apply it, and Initialise also uses it as the
        /// cap on ticked fits in both modes.
        /// </summary>
        private const int MaxDataSetsDefault = 4;
        /// <summary>
        /// Water-sediment studies allow one ticked data sheet in the graph at a time.
        /// </summary>
        private const int MaxDataSetsWS = 1;
        /// <summary>
        /// Mono's WinForms has no Control.DeviceDpi and raises no DPI changes, so the splitter uses
        /// the 96-DPI base scale.
        /// </summary>
        private const int DeviceDpi = 96;

        /// <summary>
        /// Used only by ShowStartupDialog, to fetch the messenger handed to the startup dialog's
        /// view model.
        /// </summary>
        private readonly IServiceProvider serviceProvider;
        /// <summary>
        /// Carries help and about requests; the handlers registered in the constructor use this
        /// form as the recipient.
        /// </summary>
        private readonly IMessenger messenger;
        /// <summary>
        /// The study model given to the bindings, controls and forms in Initialise. Open loads into
        /// a fresh DataModel and copies it into this instance, so every holder keeps a valid
        /// reference.
        /// </summary>
        private DataModel model;
        /// <summary>
        /// Created in Initialise only after R has started; most handlers dereference it without a
        /// null check.
        /// </summary>
        private UiBindings bindings;

        /// <summary>
        /// These dialogs are created once in Initialise and reused, and the designer part's Dispose
        /// releases them. fitOptionsForm and stringInputForm are instead created on demand.
        /// </summary>
        private StudyOptionsForm studyOptionsForm;
        private ApplicationPreferencesForm applicationPreferencesForm;
        private AdvancedNaftaSpreadsheetForm advancedNaftaSpreadsheetForm;
        private FitControlForm fitControlForm;
        private NewDataGroupForm newDataGroupForm;
        private ManageDataGroupsForm manageDataGroupsForm;
        private FitOptionsForm fitOptionsForm;
        private PropertiesChartExportForm propertiesChartExportForm;
        private StringInputForm stringInputForm;
        private SwapColumnsForm swapColumnsForm;
        private LogForm logForm;
        /// <summary>
        /// Recent-files list built in MainForm_Load; it is null before then, which
        /// ShowStartupDialog allows for.
        /// </summary>
        private MostRecentlyUsed mru;

        /// <summary>
        /// Current R process wrapper. InitialiseR replaces it on each start, and
        /// RController_ProcessExited compares the sender with it so that an older instance's exit
        /// is ignored.
        /// </summary>
        private RController rController;
        /// <summary>
        /// Draws the graph tab's chart; its IsBlankChart value drives the Export Graph button.
        /// </summary>
        private PropertyPanelChart propertyChart;
        /// <summary>
        /// Set before any deliberate stop of R so that the exit is not treated as a crash, both in
        /// RController_ProcessExited and in RVersionChecker.ProcessClosed.
        /// </summary>
        private bool expectingRExit = false;
        /// <summary>
        /// Set when R cannot be started or verified. It lets FormClosing close without the
        /// unsaved-changes prompt and ends the wait for R in MainForm_Load.
        /// </summary>
        private bool errorInStartup = false;
        /// <summary>
        /// Set when MainForm_Load opens a file from the command line; it suppresses the startup
        /// dialog.
        /// </summary>
        private bool fileOpenedInStartup = false;
        /// <summary>
        /// Set at the end of MainForm_Load; CriticalError closes the form itself only after this
        /// point.
        /// </summary>
        private bool startupComplete = false;
        /// <summary>
        /// Backing field for SelectedDataGroup; it is null when the study has no data groups.
        /// </summary>
        private DataGroup selectedDataGroup;

        public MainForm(IServiceProvider serviceProvider, IMessenger messenger)
        {
            this.serviceProvider = serviceProvider;
            this.messenger = messenger;
            // The designer controls must exist before the handlers below and Initialise touch
            // them.
            InitializeComponent();

            // BeginInvoke queues the work to run later on this form's UI thread rather than inside
            // the messenger's send call.
            messenger.Register<OpenHelpMessage>(this, (_, _) => BeginInvoke(ShowHelp));

            messenger.Register<OpenAboutMessage>(this,
                (_, _) => { BeginInvoke(() => { SplashScreen.ShowAbout(this); }); });

            SuspendLayout();
            ResumeLayout();

            // Hooked before Initialise, so the handler tests model and bindings for null before it
            // uses them.
            topologyControl.CompartmentPropertyChangeHandler += Compartment_PropertyChanged;
            // Starts R and builds the model and bindings. If R cannot start, it returns early with
            // errorInStartup set, and MainForm_Load then closes the form.
            Initialise();
            VisibleChanged += MainForm_VisibleChanged;
            menubar.MenuActivate += MenuBar_MenuActivate;
            // 40 matches the limit in RenameDataSet's prompt and the truncation in
            // GetAvailableDataSetName.
            dataTabs.TextBoxMaxLength = 40;
            // The async handler is wrapped so its Task is awaited. ConfigureAwait(false) means
            // code after the await in that chain is not bound to the UI thread.
            exportLogsToolStripMenuItem.Click += async (s, e) => await ExportLogsToolStripMenuItem_Click(s, e).ConfigureAwait(false);
        }

        private void ShowStartupDialog()
        {
            // Recent studies are offered only when the file still exists, capped at the MRU save
            // limit. When mru is null, the limit falls to 0 and the list is empty.
            var startupDialogViewModel = new StartupDialogViewModel(
                (mru?.Names ?? new List<string>())
                .Where(File.Exists)
                .Take(mru?.SaveLimit ?? 0)
                .Select(x => new RecentStudyViewModel
                {
                    Title = Path.GetFileNameWithoutExtension(x),
                    Path = x,
                    LastModified = File.GetLastWriteTime(x),
                })
                .ToList(),
                ApplicationConfiguration.DefinedSecurityClassifiers,
                CAKEConfigurationManager.ApplicationConfiguration.SecurityClassifier,
                serviceProvider.GetRequiredService<IMessenger>());

            // Blocks until the WPF dialog closes; its DialogAction then picks which branch below
            // runs.
            WpfDialogHost.ShowDialog<StartupDialog, StartupDialogViewModel>(this, startupDialogViewModel);

            // The new study is created first because CreateNewStudy clears the model; the
            // classifier chosen in the dialog is written afterwards so the clear cannot reset it.
            if (startupDialogViewModel.DialogAction.ActionKind == StartupDialogActionKind.NewDefaultStudy)
            {
                CreateNewStudy(StudyMode.Default);
                model.StudyOptions.SecurityClassifier = startupDialogViewModel.DialogAction.SecurityClassifier;
                return;
            }

            if (startupDialogViewModel.DialogAction.ActionKind == StartupDialogActionKind.NewPiiStudy)
            {
                CreateNewStudy(StudyMode.WaterSediment);
                model.StudyOptions.SecurityClassifier = startupDialogViewModel.DialogAction.SecurityClassifier;
                return;
            }

            // An empty path means the user chose to browse, so Open() shows the file dialog;
            // otherwise that recent file opens directly. Any other action leaves the empty default
            // study built by Initialise.
            if (startupDialogViewModel.DialogAction.ActionKind == StartupDialogActionKind.OpenExistingStudy)
            {
                if (string.IsNullOrEmpty(startupDialogViewModel.DialogAction.StudyPath))
                {
                    Open();
                }
                else
                {
                    Open(startupDialogViewModel.DialogAction.StudyPath);
                }
            }
        }

        /// <summary>
        /// AppContext.BaseDirectory ends with a separator, so GetDirectoryName returns that same
        /// directory without the trailing separator; callers then append "/RScript" and similar
        /// names.
        /// </summary>
        public static string AppPath => Path.GetDirectoryName(AppContext.BaseDirectory);

        public string StatusBarText
        {
            get => statusText.Text;
            set => statusText.Text = value;
        }

        public DataGroup SelectedDataGroup
        {
            get => selectedDataGroup;
            // The data panel, the parameter panel and every data sheet are pointed at the group's
            // topology before the field changes. Initialise and UpdateDataGroupUiControls pass
            // null when there are no groups.
            set
            {
                bindings.DataPanelBindings.SelectedDataGroup = value;
                bindings.ParameterPanelBindings.CurrentTopology = model.GetTopology(value);
                foreach (DataTabPage tabPage in dataTabs.TabPages)
                {
                    tabPage.Bindings.Data.CurrentTopology = model.GetTopology(value);
                }

                selectedDataGroup = value;
            }
        }

        public TopologyControl TopologyControl
        {
            get => topologyControl;
        }

        public string LookupInCompartment(string raw, IDictionary<string, string> mapping)
        {
            return topologyControl.LookupInCompartment(raw, mapping);
        }

        public void SelectFitTab()
        {
            tabs.SelectedTab = fitTab;
        }

        public void StopAndRestartR()
        {
            rController.StopAndRestart();
        }

        /// <summary>
        /// Pushes the whole model state back into the UI: bindings first, then the data-group
        /// controls, the fit list, both parameter panels, the topology diagram and the fit
        /// summaries. It is called after a study is created or opened and after study options
        /// change.
        /// </summary>
        public void RefreshAll()
        {
            bindings.UpdateAll();
            UpdateDataGroupUiControls();
            bindings.PropertyPanelBindings.NotifyPropertyChanged("AvailableFits");
            parametersControl.RefreshParentParameters();
            piiParametersControl.RefreshParameters();
            topologyControl.UpdateTopology();
            bindings.FitSummariesPanelBindings.RefreshCollapsedCompartments();
            bindings.FitSummariesPanelBindings.UpdateFitSummariesTableIfFitsHaveChanged();
        }

        /// <summary>
        /// Searches the selected group's topology from its first parent compartment. When nothing
        /// matches, it returns a new compartment with an SFO model that is not added to the
        /// topology, so callers never receive null.
        /// </summary>
        public Compartment FindCompartment(string name)
        {
            return FindCompartment(model.GetTopology(SelectedDataGroup).ParentCompartments[0], name) ??
                   new Compartment(name, new CompModel(ModelType.SFO, false));
        }

        public void SetPrimaryMetaboliteModelType(string metaboliteName, ModelType modelType)
        {
            parametersControl.SetPrimaryMetaboliteModelType(metaboliteName, modelType);
        }

        /// <summary>
        /// Depth-first search that returns source when its name matches, otherwise the first
        /// non-null result among its metabolites in order. Example: for Parent → {M1 → {M3}, M2}, a
        /// search for M3 visits Parent, M1 and M3 and never reaches M2.
        /// </summary>
        private static Compartment FindCompartment(Compartment source, string name)
        {
            return name != source.Name
                ? (from child in source.Metabolites select FindCompartment(child, name)).FirstOrDefault(test =>
                    test != null)
                : source;
        }

        /// <summary>
        /// Resets the shared model in place for a new study of the given mode. The model is cleared
        /// and its mode set before the bindings and displays are cleared and refreshed, so each
        /// refresh sees the new mode. A null filename with IsDirty false makes the next Save ask
        /// for a location, and cached fit-dialog state and fit reports are dropped.
        /// </summary>
        private void NewModel(StudyMode studyMode)
        {
            topologyControl.FocusTopologyPanel();
            model.Clear();
            model.StudyOptions.StudyMode = studyMode;
            bindings.PropertyPanelBindings.SelectedDataSetIndices = new List<int>();
            bindings.PropertyPanelBindings.SelectedWSSubcompartmentIndices = new List<int>();
            topologyControl.RefreshCompartmentDisplay(true);
            piiTopologyControl.RefreshCompartmentDisplay(true);
            bindings.Clear();
            RefreshAll();
            bindings.FileBindings.Filename = null;
            bindings.FileBindings.IsDirty = false;
            ReportsControl.ClearFits();
            fitControlForm.ClearCache();
            ReportsControl.DisableMetaboliteGraphOptions();
            topologyControl.SelectParentCompartmentDisplay();
            bindings.PropertyPanelBindings.NotifyPropertyChanged("AvailableDataSets");
        }

        /// <summary>
        /// Returns true when the caller may discard the current study. A running fit is handled
        /// first: No returns false, and Yes stops the runner and restarts R. For unsaved changes,
        /// No returns true, Cancel returns false and Yes returns Save's result, so a failed or
        /// cancelled save also blocks.
        /// </summary>
        private bool CheckDirty()
        {
            if (bindings.FitRunnerBindings.Running)
            {
                var dialog = new TaskDialogPage
                {
                    Text = "A fit is currently running which will become invalid if you proceed. " +
                           "Would you like to stop the fit and discard its results?",
                    Caption = "CAKE",
                    Buttons = { TaskDialogButton.Yes, TaskDialogButton.No },
                    Icon = TaskDialogIcon.Information,
                    DefaultButton = TaskDialogButton.No
                };
                if (TaskDialog.ShowDialog(dialog) != TaskDialogButton.Yes)
                {
                    return false;
                }

                bindings.FitRunnerBindings.Runner.Stop();
                rController.StopAndRestart();
            }

            if (bindings.FileBindings.IsDirty)
            {
                var dialog = new TaskDialogPage
                {
                    Text = "You have unsaved changes to your study. Would you like to save them?",
                    Caption = "CAKE",
                    Buttons = { TaskDialogButton.Yes, TaskDialogButton.No, TaskDialogButton.Cancel },
                    Icon = TaskDialogIcon.Information,
                    DefaultButton = TaskDialogButton.Cancel
                };
                var result = TaskDialog.ShowDialog(dialog);
                if (result == TaskDialogButton.No)
                {
                    return true;
                }

                return result != TaskDialogButton.Cancel && Save();
            }

            return true;
        }

        /// <summary>
        /// A study that has never been saved has no filename, so saving becomes Save As.
        /// </summary>
        private bool Save()
        {
            return bindings.FileBindings.Filename != null ? Save(bindings.FileBindings.Filename) : SaveAs();
        }

        /// <summary>
        /// On success, the filename, the clean flag and the recent-files list are updated. On any
        /// exception, a warning is shown and SaveAs is offered; if that location also fails, the
        /// cycle repeats until a save succeeds or the user cancels the dialog.
        /// </summary>
        private bool Save(string filename)
        {
            try
            {
                Saver.Save(model, filename);
                bindings.FileBindings.Filename = filename;
                bindings.FileBindings.IsDirty = false;
                mru.UsedFile(filename);
                return true;
            }
            catch (Exception ex)
            {
                var dialog = new TaskDialogPage
                {
                    Text = "Could not save " + bindings.FileBindings.Filename + ": " + ex.Message,
                    Caption = "CAKE",
                    Buttons = { TaskDialogButton.OK },
                    Icon = TaskDialogIcon.Warning
                };
                TaskDialog.ShowDialog(dialog);
                return SaveAs(); // try saving somewhere else instead
            }
        }

        private bool SaveAs()
        {
            // Short-circuits: a cancelled dialog returns false without saving, which CheckDirty
            // treats as a reason to stay.
            return saveStudyDialog.ShowDialog(this) == DialogResult.OK && Save(saveStudyDialog.FileName);
        }

        /// <summary>
        /// Asks for a target file and writes the logs there. A cancelled dialog does nothing, and
        /// failures are shown in a warning dialog rather than thrown.
        /// </summary>
        public async Task ExportLogsAsync()
        {
            if (exportLogsDialog.ShowDialog(this) == DialogResult.OK)
            {
                var filename = exportLogsDialog.FileName;
                try
                {
                    await LogExporter.ExportToLogfile(filename).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    var dialog = new TaskDialogPage
                    {
                        Text = "Could not save " + bindings.FileBindings.Filename + ": " + ex.Message,
                        Caption = "CAKE",
                        Buttons = { TaskDialogButton.OK },
                        Icon = TaskDialogIcon.Warning
                    };
                    TaskDialog.ShowDialog(dialog);
                }
            }
        }

        /// <summary>
        /// Marks the study as changed; the title bar follows through the FileBindings handler wired
        /// in Initialise.
        /// </summary>
        public void MakeDirty()
        {
            bindings.FileBindings.IsDirty = true;
        }

        #region CommandHandlers

        /// <summary>
        /// Adds an empty sheet, then raises the notification so the listener in
        /// AddListenersForChartControlChanges rebuilds the graph's data-set list.
        /// </summary>
        private void NewDataSet_Click(object sender, EventArgs e)
        {
            bindings.DataPanelBindings.AddDataSet();
            bindings.PropertyPanelBindings.NotifyPropertyChanged("AvailableDataSets");
        }

        private void DeleteDataSet_Click(object sender, EventArgs e)
        {
            // When the selected sheet is the only one assigned to the selected group, the prompt
            // adds a note that the group will be deleted as well.
            var confirmMessage = model.DataGroupAssignments.Count(x => x.Value == SelectedDataGroup) == 1
                ? Environment.NewLine + "Note: this will delete the data group: " + selectedDataGroup.DisplayName + "."
                : string.Empty;
            var dialog = new TaskDialogPage
            {
                Text = $"Permanently delete the data sheet '{bindings.DataPanelBindings.SelectedPage.Bindings.Name}'?" +
                       confirmMessage,
                Caption = "CAKE",
                Buttons = { TaskDialogButton.Yes, TaskDialogButton.No },
                Icon = TaskDialogIcon.Information,
                DefaultButton = TaskDialogButton.No
            };
            if (TaskDialog.ShowDialog(dialog) != TaskDialogButton.Yes)
            {
                return;
            }

            // Afterwards the graph list is rebuilt and the data-group controls select a group
            // again, because the removed sheet may have been the current one.
            bindings.DataPanelBindings.RemoveCurrentDataSet();
            bindings.PropertyPanelBindings.NotifyPropertyChanged("AvailableDataSets");
            UpdateDataGroupUiControls();
        }
        #endregion

        private void DefaultStudyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateNewStudy(StudyMode.Default);
        }

        private void WaterSedimentStudyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateNewStudy(StudyMode.WaterSediment);
        }

        /// <summary>
        /// Does nothing when CheckDirty refuses. Otherwise it builds a fresh model and sets
        /// visibility by mode. Example: water-sediment hides the NAFTA item and the data-group
        /// controls, shows the Water/Sediment/Total list and caps ticked sheets at 1; default mode
        /// does the reverse with a cap of 4.
        /// </summary>
        private void CreateNewStudy(StudyMode studyMode)
        {
            if (!CheckDirty())
            {
                return;
            }

            NewModel(studyMode);
            GenerateAdvancedNAFTASpreadsheetToolStripMenuItem.Visible = model.StudyOptions.StudyMode != StudyMode.WaterSediment;
            advancedNaftaSeparator.Visible = model.StudyOptions.StudyMode != StudyMode.WaterSediment;
            labelDataGrouping.Visible = model?.StudyOptions.StudyMode != StudyMode.WaterSediment;
            manageDataGroupsButton.Visible = model?.StudyOptions.StudyMode != StudyMode.WaterSediment;
            newDataGroupButton.Visible = model?.StudyOptions.StudyMode != StudyMode.WaterSediment;
            waterSedimentGraphListBox.Visible = model?.StudyOptions.StudyMode == StudyMode.WaterSediment;
            dataSetSelectorListBox.MaxCheckedItems = model?.StudyOptions.StudyMode == StudyMode.WaterSediment ? MaxDataSetsWS : MaxDataSetsDefault;

            // The switch happens after NewModel has set the mode, so each control reads the new
            // one.
            SwitchParametersControl();
            SwitchTopologyControl();

            if (studyMode == StudyMode.WaterSediment)
            {
                piiParametersControl.ReloadSystemParameters();
            }
        }

        /// <summary>
        /// The dialog edits model.StudyOptions and applies the changes only on OK. Everything is
        /// then refreshed, the study is marked dirty, and the open report and the summary table are
        /// rebuilt to reflect the new options.
        /// </summary>
        private void StudyOptionsMenuItem_Click(object sender, EventArgs e)
        {
            studyOptionsForm.Options = model.StudyOptions;
            studyOptionsForm.Left = Left + 50;
            studyOptionsForm.Top = Top + 50;
            if (studyOptionsForm.ShowDialog(this) == DialogResult.OK)
            {
                studyOptionsForm.SaveChanges();
                RefreshAll();
                MakeDirty();
                ReportsControl.ReactivateSelectedReport();
                bindings.FitSummariesPanelBindings.UpdateFitSummariesTable();
            }
        }

        /// <summary>
        /// Keeps ComponentNameMap and the panels in step when a compartment changes. A compartment
        /// named "Parent" in any case copies its exported name to the other parent compartments of
        /// the selected topology, so they all export under one name. Then the map entry for the
        /// internal name is set, for example Parent → "Atrazine". The panel refresh runs even when
        /// the sender is not a compartment.
        /// </summary>
        private void Compartment_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (model != null)
            {
                var compartment = sender as Compartment;
                if (compartment != null)
                {
                    if (compartment.Name.Equals("Parent", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Ensure synchronized name
                        foreach (var c in model.GetTopology(SelectedDataGroup).ParentCompartments.Where(c => !c.Equals(compartment)))
                        {
                            c.ExportedName = compartment.ExportedName; // ensure the parent compartments are named consistently
                        }
                    }

                    model.ComponentNameMap[compartment.Name] = compartment.ExportedName;
                }
            }

            if (bindings?.PropertyPanelBindings != null)
            {
                bindings.DataPanelBindings.UpdateAll();
                bindings.PropertyPanelBindings.UpdateAll();
                parametersControl.RefreshParentParameters();
                bindings.ParameterPanelBindings.UpdateAll();
                MakeDirty();
            }
        }

        /// <summary>
        /// Refuses to open the fit dialog while any topology has a compartment with neither a sink
        /// nor metabolites. With data groups, each group's topology is checked and the offending
        /// groups are named; without groups, only the default topology is checked.
        /// </summary>
        private void RunFitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (model.DataGroups.Any())
            {
                // This query is lazy: Any, Count and Join below each run the topology checks
                // again.
                IEnumerable<string> topologiesWithNoSinkOrMets = model.DataGroups.Where(x =>
                        model.GetTopology(x).AnyCompartment(c => !c.HasSink && !c.HasMetabolites))
                    .Select(x => "\"" + x.DisplayName + "\"");
                if (topologiesWithNoSinkOrMets.Any())
                {
                    // Wording example: one group gives 'The topology for the Data Group "A" has';
                    // two give 'The topologies for the Data Groups "A", "B" have'.
                    var plural = topologiesWithNoSinkOrMets.Count() > 1;
                    var dialog = new TaskDialogPage
                    {
                        Text =
                            $"The topolog{(plural ? "ies" : "y")} for the Data Group{(plural ? "s" : string.Empty)} " +
                            $"{string.Join(", ", topologiesWithNoSinkOrMets)} {(plural ? "have" : "has")} a compartment with no " +
                            "sink and no metabolites, and can't be fitted. " +
                            "Please enable the sink or add a metabolite to allow fitting.",
                        Caption = "CAKE",
                        Buttons = { TaskDialogButton.OK },
                        Icon = TaskDialogIcon.Warning
                    };
                    TaskDialog.ShowDialog(dialog);
                    return;
                }
            }
            else if (model.DefaultTopology.AnyCompartment(c => !c.HasSink && !c.HasMetabolites))
            {
                var dialog = new TaskDialogPage
                {
                    Text = "The current topology has a compartment with no sink and no metabolites, and can't " +
                           "be fitted. Please enable the sink or add a metabolite to allow fitting.",
                    Caption = "CAKE",
                    Buttons = { TaskDialogButton.OK },
                    Icon = TaskDialogIcon.Warning
                };
                TaskDialog.ShowDialog(dialog);
                return;
            }

            ((Button)fitControlForm.AcceptButton).Enabled = rController != null && rController.IsRRunning;

            // Only OK starts fitting; the dialog's choices stay on fitControlForm, and RunFits
            // reads them back from there.
            if (fitControlForm.ShowDialog(this, bindings.DataPanelBindings) == DialogResult.OK)
            {
                RunFits();
            }
        }

        /// <summary>
        /// Prepares the runner from the fit dialog's choices, reconciles the completed-fits list
        /// with the runs about to start, and adds one CompletedFitSequence per run id before
        /// fitting begins on R. Progress and status then follow through the FitRunnerBindings
        /// handlers wired in Initialise.
        /// </summary>
        private void RunFits()
        {
            fitProgress.Visible = true;

            IList<int> modelIndices = fitControlForm.GetModelTypes();
            IList<int> dataIndices = fitControlForm.GetDataSets();
            // This comes first because the code below reads the runner's FitSequencesToRunIds.
            bindings.FitRunnerBindings.Runner.Initialise(modelIndices, dataIndices, fitControlForm.ExtraSolverOption,
                fitControlForm.NaftaProcessIsSelectedToRun);

            // Transfer fit options to control
            FitOptions options = new FitOptions(model.FitOptions);
            // Keeping existing fits has two modes. With RerunDuplicates, any completed fit whose
            // name equals a run about to start is removed so the new run replaces it. Otherwise,
            // completed fits whose step count equals a fresh sequence's step count are excluded
            // from the run, and any other completed fit that shares a run's name is removed to be
            // redone.
            if (fitControlForm.KeepExisting)
            {
                if (fitControlForm.RerunDuplicates)
                {
                    // The loop walks backwards so RemoveAt does not shift entries that are still
                    // to be visited; break stops after the first matching run for each fit.
                    for (int i = model.CompletedFits.Count - 1; i >= 0; i--)
                    {
                        string modelName = model.CompletedFits[i].DisplayName;
                        foreach (FitSequenceIdentifier id in bindings.FitRunnerBindings.Runner.FitSequencesToRunIds)
                        {
                            if (modelName == id.GetName(model, options))
                            {
                                model.CompletedFits.RemoveAt(i);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    var fitsToExclude = model.CompletedFits
                        .Where(x => x.Steps.Count == new FitSequence(x.InitialModelState).FitSteps.Count)
                        .ToList();
                    bindings.FitRunnerBindings.Runner.Exclude(fitsToExclude);
                    model.CompletedFits.RemoveAll(x => !fitsToExclude.Contains(x) &&
                                                       bindings.FitRunnerBindings.Runner.FitSequencesToRunIds.Any(y =>
                                                           y.GetName(model, options)
                                                               .Equals(x.DisplayName, StringComparison.InvariantCulture)));
                }
            }
            else
            {
                // Without KeepExisting, all earlier results are discarded.
                model.CompletedFits.Clear();
                ReportsControl.DisableMetaboliteGraphOptions();
            }

            List<CompletedFitSequence> newSequences = new List<CompletedFitSequence>();
            foreach (FitSequenceIdentifier id in bindings.FitRunnerBindings.Runner.FitSequencesToRunIds)
            {
                // The topology is chosen per data set, so sheets in different groups use their own
                // group's topology; ModelIndex picks the parent compartment within it.
                Topology topology = model.GetTopology(model.Data[id.DataIndex]);
                var seq = new CompletedFitSequence(id.GetName(model, options), model, id.DataIndex,
                    topology.ParentCompartments[id.ModelIndex], options, VersionInfo.RVersion, VersionInfo.CakeVersion);
                newSequences.Add(seq);
            }

            // The sequences are added before the runner starts, so the recreated reports panel can
            // list them at once.
            model.CompletedFits.AddRange(newSequences);

            tabs.SelectedTab = fitTab;
            ReportsControl.RecreateFitSequencesPanel();
            MakeDirty();
            // The runner starts only once the model and the reports panel hold the new sequences.
            // The report view then scrolls to the first new sequence, or receives null when
            // nothing was queued.
            bindings.FitRunnerBindings.Runner.StartNewFit(rController);
            ReportsControl.BlankReportAndScrollToFitSequence(newSequences.FirstOrDefault());
        }

        /// <summary>
        /// Opens a user guide page from AppPath/UserGuide with the shell's default HTML handler. If
        /// the file is missing, a warning dialog is shown instead.
        /// </summary>
        private static void ShellHelp(string page)
        {
            var filename = Path.Combine(AppPath, "UserGuide", page + ".html");

            if (File.Exists(filename))
            {
                new Process { StartInfo = new ProcessStartInfo(filename) { UseShellExecute = true } }.StartDocument();
            }
            else
            {
                var dialog = new TaskDialogPage
                {
                    Text = "Couldn't find the documentation contents at " + filename +
                           ". Please make sure that the UserGuide folder is present.",
                    Caption = "CAKE",
                    Buttons = { TaskDialogButton.OK },
                    Icon = TaskDialogIcon.Warning
                };
                TaskDialog.ShowDialog(dialog);
            }
        }

        /// <summary>
        /// Reports a fatal error. After startup, and only for the first such error, it closes the
        /// form through Invoke because the call can come from R's output thread. During startup it
        /// only sets errorInStartup, which ends MainForm_Load's wait for R and makes that method
        /// close the form.
        /// </summary>
        private void CriticalError(string msg)
        {
            if (startupComplete && !errorInStartup)
            {
                Invoke(new MethodInvoker(Close));
            }

            errorInStartup = true;
            Program.DisplayCriticalError(msg);
        }

        /// <summary>
        /// Stops R with auto-restart suppressed and the exit marked as expected, so it is not
        /// reported as a crash. It then saves the window placement through FormSettings, which
        /// MainForm_Load reads back.
        /// </summary>
        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (rController != null)
            {
                // Ensure that Dispose on the controller is called
                expectingRExit = true;
                rController.SuppressAutoRestart = true;
                rController.Stop();
            }

            new FormSettings(this).Save();
        }

        /// <summary>
        /// Raised on R's process thread. Expected exits, exits of a controller that Reconnect has
        /// replaced and controller restarts are ignored. Other exits are handed to the UI thread.
        /// A call already on the UI thread does nothing.
        /// </summary>
        private void RController_ProcessExited(object sender, EventArgs e)
        {
            if (InvokeRequired && sender == rController && !expectingRExit && !rController.Restarting)
            {
                Invoke(new EventHandler(RController_ProcessExited_Sync), sender, e);
            }
        }

        /// <summary>
        /// Runs on the UI thread: it stops the fit runner, shows R's reason for exiting and offers
        /// a restart.
        /// </summary>
        private void RController_ProcessExited_Sync(object sender, EventArgs e)
        {
            bindings.FitRunnerBindings.Runner.Stop();
            // The second-to-last error line is taken as the reason; with fewer than two lines, a
            // placeholder is shown instead. Example: Errors = [a, b, c] gives b.
            var reason = rController.Errors.Count >= 2
                ? rController.Errors[rController.Errors.Count - 2]
                : "(No reason given)";
            var dialog = new TaskDialogPage
            {
                Text =
                    $"The R process terminated unexpectedly. The reason given by R was:\n\t{reason}\nFitting will not be " +
                    "available until R is restarted.\nWould you like to restart the R process now?",
                Caption = "CAKE",
                Buttons = { TaskDialogButton.Yes, TaskDialogButton.No },
                Icon = TaskDialogIcon.Warning,
                DefaultButton = TaskDialogButton.Yes
            };
            if (TaskDialog.ShowDialog(dialog) == TaskDialogButton.Yes)
            {
                // InitialiseR builds a new controller and shows its own dialog on failure; its
                // return value is not used here.
                InitialiseR();
            }
        }

        #region CommandHandlers

        /// <summary>
        /// Starts a new R controller. A running R is stopped first, and only if the user agrees.
        /// </summary>
        private void ReconnectToRToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (rController != null && rController.IsRRunning)
            {
                var dialog = new TaskDialogPage
                {
                    Text = "R is already running. Do you want to stop and restart it?",
                    Caption = "CAKE",
                    Buttons = { TaskDialogButton.Yes, TaskDialogButton.No },
                    Icon = TaskDialogIcon.Warning
                };
                if (TaskDialog.ShowDialog(dialog) != TaskDialogButton.Yes)
                {
                    return;
                }

                expectingRExit = true;
                rController.Stop();
            }

            // Cleared only once the new controller is in place, so that the old R's exit, which
            // may come at any time, is never taken for a crash.
            InitialiseR();
            expectingRExit = false;
        }

        private void SaveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Save();
        }

        private void SaveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveAs();
        }

        private async Task ExportLogsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            await ExportLogsAsync().ConfigureAwait(false);
        }

        private void OpenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Open();
        }

        /// <summary>
        /// CheckDirty runs before the file dialog, so the user settles unsaved work before choosing
        /// a file.
        /// </summary>
        private void Open()
        {
            if (!CheckDirty())
            {
                return;
            }

            if (openStudyDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            Open(openStudyDialog.FileName);
        }

        /// <summary>
        /// Loads a study file. Loading goes into a new DataModel that is copied into the existing
        /// model, so an exception from Loader.Load leaves the current study untouched. Any
        /// exception is shown as a critical error and written to the console, and the steps after
        /// it are skipped.
        /// </summary>
        private void Open(string filename)
        {
            DataModel newModel = new DataModel();
            topologyControl.FocusTopologyPanel();
            try
            {
                Loader.Load(newModel, filename);
                newModel.CopyTo(model);

                // Assign the first datagroup as the default topology
                if (model.DataGroups.Any())
                {
                    // With data groups, the first group's topology becomes the default and the
                    // first group is selected before the controls refresh.
                    model.DefaultTopology = model.GetTopology(model.DataGroups[0]);
                    SelectedDataGroup = model.DataGroups[0];
                }

                // Visibility is switched before the refreshes below, so the controls for the
                // loaded mode are the ones updated.
                SwitchParametersControl();
                SwitchTopologyControl();

                // The study options binding is pointed at the loaded options, and the graph
                // selections are reset before the data groups are reloaded.
                bindings.StudyOptionsBindings.Source = model.StudyOptions;
                bindings.PropertyPanelBindings.SelectedDataSetIndices = new List<int>();
                bindings.PropertyPanelBindings.SelectedWSSubcompartmentIndices = new List<int>();
                bindings.DataPanelBindings.LoadDataGroups();
                topologyControl.RefreshCompartmentDisplay(false);
                RefreshAll();
                bindings.FileBindings.Filename = filename;
                bindings.FileBindings.IsDirty = false;
                ReportsControl.ClearFits();
                ReportsControl.RecreateFitSequencesPanel();
                // Example: an IRLS study shows "Loaded x.csf."; any other optimiser appends ",
                // which uses non-standard optimiser type " followed by the type name.
                statusText.Text = "Loaded " + filename +
                                  (model.FitOptions.OptimiserType == OptimiserType.IRLS
                                      ? "."
                                      : ", which uses non-standard optimiser type " +
                                        model.FitOptions.OptimiserType.ToString());
                mru.UsedFile(filename);
                fitControlForm.ClearCache();
                // A later Save As starts from the opened file's path.
                saveStudyDialog.FileName = filename;

                topologyControl.SelectParentCompartmentDisplay();

                bindings.PropertyPanelBindings.NotifyPropertyChanged("AvailableDataSets");
                bindings.PropertyPanelBindings.NotifyPropertyChanged("AvailableFits");
                // Ticks the first sheet and pushes the resulting indices to the bindings. The loop
                // after it unticks every other sheet one at a time, updating the bindings and the
                // cap state each time, so one sheet is shown by default.
                if (dataSetSelectorListBox.Items.Count > 0)
                {
                    dataSetSelectorListBox.SetItemChecked(0, true);
                    var checkedIndices = dataSetSelectorListBox.CheckedIndices.Cast<int>();
                    bindings.PropertyPanelBindings.SelectedDataSetIndices = checkedIndices;
                    dataSetSelectorListBox.DisableIfTooManyChecked();
                }

                // Clear dataset checkmarks, leaving only the first dataset checked by default
                for (int i = 1; i < dataSetSelectorListBox.Items.Count; i++)
                {
                    dataSetSelectorListBox.SetItemChecked(i, false);
                    var checkedIndices = dataSetSelectorListBox.CheckedIndices.Cast<int>();
                    bindings.PropertyPanelBindings.SelectedDataSetIndices = checkedIndices;
                    dataSetSelectorListBox.DisableIfTooManyChecked();
                }

                // All three entries, Water, Sediment and Total, are ticked and passed to the
                // bindings.
                if (model.StudyOptions.StudyMode == StudyMode.WaterSediment)
                {
                    // Sets the checkmarks for the water-sediment box to 3 checked by default on opening csf file.
                    waterSedimentGraphListBox.SetItemChecked(0, true);
                    waterSedimentGraphListBox.SetItemChecked(1, true);
                    waterSedimentGraphListBox.SetItemChecked(2, true);

                    var wsCheckedIndices = waterSedimentGraphListBox.CheckedIndices.Cast<int>();
                    bindings.PropertyPanelBindings.SelectedWSSubcompartmentIndices = wsCheckedIndices;
                }

                // This is the same mode-dependent visibility as in CreateNewStudy, applied here
                // because the mode comes from the file.
                GenerateAdvancedNAFTASpreadsheetToolStripMenuItem.Visible =
                    model?.StudyOptions.StudyMode != StudyMode.WaterSediment;
                advancedNaftaSeparator.Visible = model?.StudyOptions.StudyMode != StudyMode.WaterSediment;
                labelDataGrouping.Visible = model?.StudyOptions.StudyMode != StudyMode.WaterSediment;
                manageDataGroupsButton.Visible = model?.StudyOptions.StudyMode != StudyMode.WaterSediment;
                newDataGroupButton.Visible = model?.StudyOptions.StudyMode != StudyMode.WaterSediment;
                waterSedimentGraphListBox.Visible = model?.StudyOptions.StudyMode == StudyMode.WaterSediment;
                dataSetSelectorListBox.MaxCheckedItems = model?.StudyOptions.StudyMode == StudyMode.WaterSediment ? MaxDataSetsWS : MaxDataSetsDefault;
            }
            catch (Exception ex)
            {
                Program.DisplayCriticalError(filename +
                                             " could not be loaded.  The file may be corrupt.\n\nSpecific error: " +
                                             ex.Message);
                Console.WriteLine("Error loading " + filename + ": " + ex);
            }
        }

        /// <summary>
        /// Greys a grid's background while it is read-only and restores it otherwise; the cast
        /// throws if the sender is not a DataGridView.
        /// </summary>
        private void Grid_ReadOnlyChanged(object sender, EventArgs e)
        {
            var box = (DataGridView)sender;
            box.DefaultCellStyle.BackColor = UIUtils.Greyify(SystemColors.Window, box.ReadOnly);
        }

        /// <summary>
        /// The local "bindings" hides the field, hence this.bindings below. The prompt is created
        /// lazily and limits input to 40 characters. Cancelling, or entering the unchanged name,
        /// does nothing; any other answer is made unique before it is applied to the selected
        /// sheet.
        /// </summary>
        private void RenameDataSet_Click(object sender, EventArgs e)
        {
            var bindings = this.bindings.DataPanelBindings.SelectedPage.Bindings;
            if (this.stringInputForm == null)
            {
                this.stringInputForm = new StringInputForm();
            }

            if (this.stringInputForm.ShowPrompt(this,
                    "Rename Data Sheet",
                    "Enter the new name for the data sheet:",
                    bindings.Name,
                    40) != DialogResult.OK ||
                this.stringInputForm.Answer == bindings.Name) return;

            UpdateDataSetNameWithUniqueName(this.stringInputForm.Answer, this.bindings.DataPanelBindings.SelectedIndex);


        }

        /// <summary>
        /// Makes the name unique, stores it on the bindings of the sheet at the given index, marks
        /// them dirty and refreshes them, then rebuilds the graph list. Both RenameDataSet and
        /// in-tab editing through SetUpdateDataSetBinding use it.
        /// </summary>
        private void UpdateDataSetNameWithUniqueName(string name, int index)
        {
            name = GetAvailableDataSetName(name);
            var selectedAvailableDataSetBinding = bindings.DataPanelBindings.GetTabAtIndex(index).Bindings;
            selectedAvailableDataSetBinding.Name = name;
            selectedAvailableDataSetBinding.Dirty();
            selectedAvailableDataSetBinding.UpdateAll();
            bindings.PropertyPanelBindings.NotifyPropertyChanged("AvailableDataSets");
        }

        #endregion
        private void Binding_BecameDirty(object sender, EventArgs e)
        {
            MakeDirty();
        }

        private void ExitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        #region CommandHandlers
        /// <summary>
        /// Cancels closing when CheckDirty refuses. After a startup error, the check is skipped so
        /// the form can close without prompts.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = !errorInStartup && !CheckDirty();
        }

        private void OptionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowFitOptionsDialog();
        }

        /// <summary>
        /// Imports each chosen file separately: it is read, post-processed and, if it still has
        /// observations, added to both the model and the data panel. A file that yields nothing
        /// shows an error when the importer reports an Error or gives no message; a message of
        /// lower severity is dropped silently. Exceptions are reported per file and the loop moves
        /// on, and the graph list is rebuilt once at the end.
        /// </summary>
        private void LoadDataSet_Click(object sender, EventArgs e)
        {
            if (loadDataSetDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            foreach (string filename in loadDataSetDialog.FileNames)
            {
                try
                {
                    var (importedDataSet, importMessage) = DataSetCsvIo.ReadFromCsv(model, filename);
                    // This runs before the emptiness test, so a file whose columns all fail to
                    // match the model counts as empty.
                    PostProcessImportedDataSet(importedDataSet);
                    if (importedDataSet == null || !importedDataSet.Data.Any())
                    {
                        if (importMessage != null)
                        {
                            if (importMessage.Severity == Severity.Error)
                            {
                                var dialog = new TaskDialogPage
                                {
                                    Text = "Could not import data file " + Path.GetFileName(filename) + ":\n\n" +
                                           importMessage.Description,
                                    Caption = "CAKE",
                                    Buttons = { TaskDialogButton.OK },
                                    Icon = TaskDialogIcon.Error
                                };
                                TaskDialog.ShowDialog(dialog);
                            }
                        }
                        else
                        {
                            var dialog = new TaskDialogPage
                            {
                                Text = "Could not import data file " + Path.GetFileName(filename) +
                                       ":\n\nNo suitable data to import.",
                                Caption = "CAKE",
                                Buttons = { TaskDialogButton.OK },
                                Icon = TaskDialogIcon.Error
                            };
                            TaskDialog.ShowDialog(dialog);
                        }

                        continue;
                    }

                    model.Data.Add(importedDataSet);
                    bindings.DataPanelBindings.AddDataSet(importedDataSet);
                }
                catch (Exception ex)
                {
                    var dialog = new TaskDialogPage
                    {
                        Text = "Could not import data file " + Path.GetFileName(filename) + ":\n\n" + ex.Message,
                        Caption = "CAKE",
                        Buttons = { TaskDialogButton.OK },
                        Icon = TaskDialogIcon.Error
                    };
                    TaskDialog.ShowDialog(dialog);
                }
            }

            bindings.PropertyPanelBindings.NotifyPropertyChanged("AvailableDataSets");
        }

        /// <summary>
        /// Suggests the sheet name as the file name, with each character that is invalid in file
        /// names replaced by '_'; for example, "a/b" becomes "a_b".
        /// </summary>
        private void SaveDataSet_Click(object sender, EventArgs e)
        {
            var suggestedName = bindings.DataPanelBindings.SelectedPage.Bindings.Source.Name;
            suggestedName = Path.GetInvalidFileNameChars()
                .Aggregate(suggestedName, (current, c) => current.Replace(c, '_'));
            saveDataSetDialog.FileName = suggestedName;
            if (saveDataSetDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            try
            {
                // FilterIndex is 1-based, so 2 is the "CAKE/Tab-separated text" entry and writes
                // tabs; the other entries write commas. In water-sediment mode each compartment
                // gives two columns; for example, Parent and M1 give Parent_W, Parent_S, M1_W and
                // M1_S.
                if (model.StudyOptions.StudyMode == StudyMode.WaterSediment)
                {
                    var columnNames = new List<string>();
                    foreach (var compartmentName in model.GetTopology(SelectedDataGroup).CompartmentNames)
                    {
                        columnNames.Add(compartmentName + "_W");
                        columnNames.Add(compartmentName + "_S");
                    }

                    DataSetCsvIo.SaveToCsv(bindings.DataPanelBindings.SelectedPage.Bindings.Source,
                        saveDataSetDialog.FileName, saveDataSetDialog.FilterIndex == 2 ? "\t" : ",", columnNames);
                }
                else
                {
                    DataSetCsvIo.SaveToCsv(bindings.DataPanelBindings.SelectedPage.Bindings.Source,
                        saveDataSetDialog.FileName, saveDataSetDialog.FilterIndex == 2 ? "\t" : ",",
                        model.GetTopology(SelectedDataGroup).CompartmentNames);
                }
            }
            catch (Exception ex)
            {
                // Any write failure is reported with the chosen file name and nothing else
                // changes.
                var dialog = new TaskDialogPage
                {
                    Text = "Could not save data file " + Path.GetFileName(saveDataSetDialog.FileName) + ": " +
                           ex.Message,
                    Caption = "CAKE",
                    Buttons = { TaskDialogButton.OK },
                    Icon = TaskDialogIcon.Error
                };
                TaskDialog.ShowDialog(dialog);
            }
        }

        private void AboutCAKEToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SplashScreen.ShowAbout(this);
        }

        /// <summary>
        /// Creates a fresh FitOptionsForm on each call and places it 50 pixels right of and below
        /// this form. On OK, the options are saved into the model, the study is marked dirty and
        /// both parameter grids are refreshed.
        /// </summary>
        internal void ShowFitOptionsDialog()
        {
            fitOptionsForm = new FitOptionsForm();
            fitOptionsForm.Options = model.FitOptions;
            fitOptionsForm.Left = Left + 50;
            fitOptionsForm.Top = Top + 50;
            if (fitOptionsForm.ShowDialog(this) == DialogResult.OK)
            {
                fitOptionsForm.SaveChanges(model);
                MakeDirty();
                parametersControl.RefreshDataGrids();
                piiParametersControl.RefreshDataGrids();
            }
        }

        /// <summary>
        /// Returns true only when the whole window rectangle lies inside a single screen's working
        /// area, so a window that straddles two monitors or overlaps the taskbar counts as
        /// off-screen.
        /// </summary>
        private static bool IsOnScreen(Form form)
        {
            var screens = Screen.AllScreens;
            foreach (var screen in screens)
            {
                var formRectangle = new Rectangle(form.Left, form.Top, form.Width, form.Height);

                if (screen.WorkingArea.Contains(formRectangle))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// On showing, brings the form forward and centres it when it is not fully inside one
        /// screen.
        /// </summary>
        private void MainForm_VisibleChanged(object sender, EventArgs e)
        {
            if (IsDisposed || !Visible)
                return;
            Activate();
            if (!IsOnScreen(this))
            {
                CenterToScreen();
            }

            // WPF does not exist on Mono, so the start-up dialog is skipped there and the empty
            // default study stays, as when the dialog is cancelled.
            if (!fileOpenedInStartup && Type.GetType("Mono.Runtime") == null)
            {
                // BeginInvoke lets the showing finish before the modal startup dialog opens.
                BeginInvoke(new Action(ShowStartupDialog));
            }
        }
        #endregion
        /// <summary>
        /// Builds everything the form needs once the designer controls exist. R comes first; if it
        /// fails, nothing else is built, and model and bindings stay null. Then the model, the
        /// reusable dialogs and the bindings are created, the child controls are initialised
        /// against them, and the handlers and data bindings are wired. NewModel at the end puts the
        /// UI into an empty default study.
        /// </summary>
        private void Initialise()
        {
            if (!InitialiseR())
            {
                errorInStartup = true;
                return;
            }

            Icon = Program.Icon;
            model = new DataModel();
            studyOptionsForm = new StudyOptionsForm();
            applicationPreferencesForm = new ApplicationPreferencesForm();
            // The NAFTA form receives the model instance created here, one reason Open copies into
            // that instance instead of replacing it.
            advancedNaftaSpreadsheetForm = new AdvancedNaftaSpreadsheetForm(
                model,
                new NaftaSpreadsheetGenerator(new FileInfo(Program.NaftaTemplateFileLocation)));
            fitControlForm = new FitControlForm();
            // The export form holds the chart control itself, so it exports whatever the chart
            // shows at the time.
            propertiesChartExportForm = new PropertiesChartExportForm(graphChartControl);
            swapColumnsForm = new SwapColumnsForm();
            newDataGroupForm = new NewDataGroupForm();
            manageDataGroupsForm = new ManageDataGroupsForm();
            bindings = new UiBindings(this, model, dataTabs);
            // Mono's data bindings read their source as soon as they are added, not once the form
            // is created, so the parameter panel's topology is set before the controls bind to it.
            SelectedDataGroup = null;
            // Each topology control is paired with the parameters control for its own mode.
            topologyControl.Initialise(this, model, bindings, parametersControl);
            topologyControl.SwapCompartments += OnTopologySwapCompartments;

            piiTopologyControl.Initialise(this, model, bindings, piiParametersControl);

            parametersControl.Initialise(this, model, bindings);
            piiParametersControl.Initialise(this, model, bindings);

            // Initial visibility comes from the mode of the model just created.
            SwitchParametersControl();
            SwitchTopologyControl();

            // ToolStripItem has no DataBindings on net48 or Mono, so the tool strip items follow
            // their bindings' PropertyChanged instead.
            bindings.FitRunnerBindings.PropertyChanged += (s, e) => (fitProgress.Visible, fitProgress.Value) = (bindings.FitRunnerBindings.Running, bindings.FitRunnerBindings.PercentComplete);

            ReportsControl.Initialise(this, model, bindings);

            // A null property name stands for a change to every property, so the status text is
            // refreshed in that case too.
            bindings.FitRunnerBindings.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "CurrentFitText" || e.PropertyName == null)
                    this.StatusBarText = bindings.FitRunnerBindings.CurrentFitText;
            };

            // Delete follows MultiDataSetButtonsEnabled, while the other sheet buttons follow
            // Editable; Duplicate and the data-group buttons are not bound here.
            deleteDataSet.DataBindings.Add("Enabled", bindings.DataPanelBindings, "MultiDataSetButtonsEnabled");
            newDataSet.DataBindings.Add("Enabled", bindings.DataPanelBindings, "Editable");
            loadDataSet.DataBindings.Add("Enabled", bindings.DataPanelBindings, "Editable");
            renameDataSet.DataBindings.Add("Enabled", bindings.DataPanelBindings, "Editable");
            swapColumns.DataBindings.Add("Enabled", bindings.DataPanelBindings, "Editable");
            sortDataSet.DataBindings.Add("Enabled", bindings.DataPanelBindings, "Editable");
            // Run Fit and the NAFTA spreadsheet item are enabled only while the data panel is
            // editable, and they are re-read on every property change of the data panel.
            bindings.DataPanelBindings.PropertyChanged += (s, e) => runFitToolStripMenuItem.Enabled = GenerateAdvancedNAFTASpreadsheetToolStripMenuItem.Enabled = bindings.DataPanelBindings.Editable;
            // Binds the visible sheet to the data panel's SelectedIndex; DataTabs_Selected also
            // pushes the index when the tab changes.
            dataTabs.DataBindings.Add("SelectedIndex", bindings.DataPanelBindings, "SelectedIndex");
            // Names edited directly on a tab go through the same uniqueness step as the Rename
            // dialog.
            dataTabs.SetUpdateDataSetBinding((name, index) =>
            {
                UpdateDataSetNameWithUniqueName(name, index);
            });

            // The chart starts with no fit curves and follows the property and data panel
            // bindings.
            propertyChart = new PropertyPanelChart(model, graphChartControl,
                bindings.PropertyPanelBindings, bindings.DataPanelBindings,
                Enumerable.Empty<FitMetCurve>());

            graphChartControl.DataBindings.Add("Visible", bindings.PropertyPanelBindings, "GraphVisible");
            graphTitle.DataBindings.Add("Text", bindings.PropertyPanelBindings, "Title");
            graphType.DataBindings.Add("Text", bindings.PropertyPanelBindings, "TypeText");

            // These are the initial list sources; the listener added next replaces them whenever
            // the available lists change.
            dataSetSelectorListBox.DataSource = bindings.PropertyPanelBindings.AvailableDataSets;
            fitSelectorListBox.DataSource = bindings.PropertyPanelBindings.AvailableFits;

            AddListenersForChartControlChanges();

            dataSetSelectorListBox.MaxCheckedItems = model?.StudyOptions.StudyMode == StudyMode.WaterSediment ? MaxDataSetsWS : MaxDataSetsDefault;
            // The fit list is capped at 4 ticked fits in both modes.
            fitSelectorListBox.MaxCheckedItems = MaxDataSetsDefault;
            // Each finished fit step is announced as a CompletedFits change; the handler below
            // then rebuilds the fit list and refreshes the summary table.
            bindings.FitRunnerBindings.FitStepComplete += (s, e) => bindings.FitRunnerBindings.NotifyPropertyChanged("CompletedFits");
            bindings.FitRunnerBindings.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "CompletedFits")
                {
                    bindings.PropertyPanelBindings.NotifyPropertyChanged("AvailableFits");
                    bindings.FitSummariesPanelBindings.UpdateFitSummariesTableIfFitsHaveChanged();
                }
            };
            // Mono's data bindings ignore INotifyPropertyChanged (they follow only <Property>Changed
            // events), so the title follows the file bindings' PropertyChanged instead.
            bindings.FileBindings.PropertyChanged += (s, e) => Text = bindings.FileBindings.TitlebarText;
            // Edits in data sheets, study options and model parameters all mark the study dirty.
            bindings.DataPanelBindings.BecameDirty += Binding_BecameDirty;
            bindings.StudyOptionsBindings.BecameDirty += Binding_BecameDirty;
            ModelParamBinding.ParameterBecameDirty += Binding_BecameDirty;
            // The grid is rebound before the control's own handler checks the ticks for the
            // export buttons, so that check sees the new rows.
            AddFitSummaryTablePropertyChangedListener();
            fitSummariesTabControl.FitSummaryBindings = bindings.FitSummariesPanelBindings;
            // A click in the summary grid's link column opens the matching report.
            fitSummariesTabControl.FitSummariesDataGridView.CellClick += FitSummariesDataGridView_CellClick;
            // Keeps the data-group selection and the grid header colour in step with the selected
            // sheet.
            bindings.DataPanelBindings.PropertyChanged += DataPanelBindings_PropertyChanged;
            this.FollowPropertyChanged();
            NewModel(StudyMode.Default);
        }

        /// <summary>
        /// Reacts only to SelectedIndex changes. An index out of range or equal to -1 is ignored,
        /// as is a tab whose source is not in model.Data. With no groups, the header colour is
        /// reset. Otherwise the sheet's group is looked up and selected in the topology's combo box
        /// when it differs, and its highlight colour is applied before the page is focused and
        /// refreshed.
        /// </summary>
        private void DataPanelBindings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedIndex")
            {
                if (dataTabs.TabPages.Count <= bindings.DataPanelBindings.SelectedIndex ||
                    bindings.DataPanelBindings.SelectedIndex == -1)
                {
                    return;
                }

                DataTabPage selectedTab = (DataTabPage)dataTabs.TabPages[bindings.DataPanelBindings.SelectedIndex];

                // True when no data set in the model is the selected tab's source, that is, when
                // the tab is out of step with the model.
                bool allParentTabsHaveBeenRenamed = model.Data.All(x => selectedTab != null && x != selectedTab.Bindings.Source);
                if (bindings.DataPanelBindings.SelectedIndex < 0 || allParentTabsHaveBeenRenamed)
                    return;
                
                if (!model.DataGroups.Any())
                {
                    bindings.DataPanelBindings.SelectedPage.SetGridHeaderColor(Color.Empty);
                    return;
                }

                // Single throws if the source appears twice in model.Data; the test above ensures
                // it appears at least once.
                var relevantDataSet = model.Data.Single(x => x == selectedTab.Bindings.Source);
                var group = model.DataGroupAssignments[relevantDataSet];
                if (SelectedDataGroup != group)
                {
                    // The group switch is made through the combo box, the same route
                    // SelectDataGroup takes.
                    topologyControl.dataGroupSelectorCombobox.SelectedItem = group;
                }

                bindings.DataPanelBindings.SelectedPage.SetGridHeaderColor(group.ColorScheme.TableHighlightColor);
                bindings.DataPanelBindings.SelectedPage.Focus();
                selectedTab.UpdateData();
            }
        }

        /// <summary>
        /// When a menu opens, commits pending edits so that menu commands act on them. The first
        /// walk follows ActiveControl down through nested container controls until it finds a grid
        /// editing control or runs out of containers, then ends that grid's edit. The second walk
        /// does the same to find a PiiParametersControl and commit its system parameter inputs.
        /// </summary>
        private void MenuBar_MenuActivate(object sender, EventArgs e)
        {
            ContainerControl oControl = this;
            IDataGridViewEditingControl dataGridViewEditingControl;

            // Drill down to the currently active control
            do
            {
                dataGridViewEditingControl = oControl.ActiveControl as IDataGridViewEditingControl;
                // The walk ends at a non-container active control, because the cast then yields
                // null.
                oControl = oControl.ActiveControl as ContainerControl;
            } while (oControl != null && dataGridViewEditingControl == null);

            // Commit DataGridView data entry
            if (dataGridViewEditingControl != null)
            {
                dataGridViewEditingControl.EditingControlDataGridView?.EndEdit();
            }

            oControl = this;
            // Drill down to the currently active control
            PiiParametersControl piiParametersControl;
            do
            {
                piiParametersControl = oControl.ActiveControl as PiiParametersControl;
                oControl = oControl.ActiveControl as ContainerControl;
            } while (oControl != null && piiParametersControl == null);

            // Commit DataGridView data entry
            piiParametersControl?.CommitSystemParameterInputs();
        }

        /// <summary>
        /// Sets the working directory to the application folder and requires its RScript folder.
        /// The R location comes from the first line of RLocation.txt and is overridden, with a
        /// library path as well, by RLocation.ini when that file exists; with neither, path stays
        /// null and FindR resolves it. Returns false after showing a critical error on any failure.
        /// </summary>
        private bool InitialiseR()
        {
            Directory.SetCurrentDirectory(AppPath);
            if (!Directory.Exists(AppPath + "/RScript"))
            {
                Program.DisplayCriticalError("The CAKE R scripts could not be found in " + AppPath +
                                             "\\RScript.\n\nThese scripts must be present to run fits. Please reinstall " +
                                             "CAKE or copy the RScript folder to the correct location.");
                return false;
            }

            string path;
            string lib;

            if (File.Exists(AppPath + "/RLocation.txt"))
            {
                using (var s = new StreamReader(AppPath + "/RLocation.txt"))
                {
                    path = s.ReadLine();
                    lib = null;
                }
            }
            else
            {
                path = null;
                lib = null;
            }

            if (File.Exists(Path.Combine(AppPath + "/RLocation.ini")))
            {
                var iniFile = new IniFile(AppPath + "/RLocation.ini");
                path = iniFile.IniReadValue("Config", "RPath");
                lib = iniFile.IniReadValue("Config", "RLib");
            }

            // Declared outside the try so the catch can tell whether FindR succeeded. While it is
            // null, the configured path is shown instead, and if that is null too, the message
            // says no R installation was found.
            string exe = null;
            try
            {
                exe = RController.FindR(path);
                rController =
                    new RController(exe, "source('CakeInit.R')", AppPath + "/RScript", lib);
                rController.ProcessExited += RController_ProcessExited;
                // Creating the checker immediately asks R for its CAKE and R versions. The replies
                // later set VersionInfo.RVersion, which ends the wait in MainForm_Load.
                rController.OutputParser =
                    new RVersionChecker(this, rController);
            }
            catch (Exception ex)
            {
                if (exe == null)
                {
                    exe = path; // displays blank path if no path was passed in (If using same path on multiple systems just copy the RLocation.txt file to new system)
                }

                Program.DisplayCriticalError((exe == null
                                                 ? "An installation of R could not be found."
                                                 : "R could not be loaded from the path:\n\t" + exe) +
                                             "\n\nPlease check that R is installed and the path is correct. " +
                                             "The error message was:\n\n" + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs before the form is first shown. It opens a command-line study, builds the
        /// recent-files list, restores window placement and then blocks until R reports its version
        /// or startup fails.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            // Load file, if the name was passed in on the command line
            string[] cli = Environment.GetCommandLineArgs();
            int filenameIndex = -1;
            // Example: the arguments "-debug study.csf other.csf" pick study.csf. On Windows, "/x"
            // is skipped as a switch, but where '/' separates paths, "/home/u/s.csf" is taken.
            // Matches after the first are ignored.
            for (int i = 1; i < cli.Length; i++)
            {
                // The first argument that does not start with '-' or, where '/' is not the path
                // separator, '/' is taken as the file. An empty argument would throw on index 0.
                if (cli[i][0] != '-' && (cli[i][0] != '/' || Path.DirectorySeparatorChar == '/'))
                {
                    if (filenameIndex < 0)
                    {
                        filenameIndex = i;
                    }
                }
            }

            // Picking a recent file still honours unsaved changes through CheckDirty, since
            // Open(filename) does not check them itself.
            mru = new MostRecentlyUsed(fileToolStripMenuItem, beforeExitSeparator);
            mru.ItemSelected += (s, isEa) =>
            {
                if (CheckDirty())
                {
                    Open(isEa.Filename);
                }
            };
            // The file is opened before the window settings are applied and before the wait for R;
            // fileOpenedInStartup then stops the startup dialog.
            if (filenameIndex >= 0)
            {
                Open(cli[filenameIndex]);
                fileOpenedInStartup = true;
            }

            FormSettings settings = new FormSettings(this);
            settings.Load();
            settings.ApplyTo(this);

            // Polls every 200 ms for R's version. After 200 polls, or 40 seconds, it reports
            // failure and sets errorInStartup, which ends the loop; an error reported elsewhere
            // ends it at once. The UI thread is blocked while it waits.
            int i2 = 0;
            while (!errorInStartup && string.IsNullOrEmpty(VersionInfo.RVersion))
            {
                Thread.Sleep(200); // relinquish CPU while waiting for R to start up
                i2++;
                if (i2 >= 200) // wait at most 40 seconds for R to start in all case
                {
                    Program.DisplayCriticalError("Unable to start R successfully.  Please reinstall CAKE.");
                    errorInStartup = true;
                }
            }

            // With a startup error the form closes, and FormClosing lets it close without the
            // unsaved-changes check.
            if (errorInStartup)
                Close();

            startupComplete = true;
            // The splitter distance of 418 is scaled by DeviceDpi / 96; with the constant 96, this
            // gives ceil(418 × 1.0) = 418.
            mainRegion.SplitterDistance = (int)Math.Ceiling(418 * (DeviceDpi / 96f));
        }

        /// <summary>
        /// Output parser for R. On creation it asks R to print both version strings. ParseText
        /// compares the CAKE version against the C# side and records R's version, and a mismatch
        /// stops R as an expected exit and raises a critical error.
        /// </summary>
        private class RVersionChecker : IROutputParser
        {
            private readonly MainForm parent;
            private const string CakeVersion = "CAKE Version: ";
            private const string RVersion = "R Version: ";

            internal RVersionChecker(MainForm parent, IRController controller)
            {
                this.parent = parent;
                controller.SendToR("cat('CAKE Version: ', CAKE.version, '\n', sep='')");
                controller.SendToR("cat('R Version: ', R.version$version.string, '\n', sep='')");
            }

            /// <summary>
            /// If R exits unexpectedly before reporting its version, the first recorded error line
            /// is shown as the cause.
            /// </summary>
            public void ProcessClosed()
            {
                if (!parent.expectingRExit && VersionInfo.RVersion == null)
                {
                    parent.CriticalError("R failed to initialise correctly. The error message was:\n" +
                                         parent.rController.Errors[0] +
                                         "\n\nPlease repair your installation and restart CAKE.");
                }
            }

            public void ParseText(string line)
            {
                // The text after the prefix is the R-side CAKE version, which goes to
                // VersionInfo.Verify.
                if (line.StartsWith(CakeVersion, StringComparison.InvariantCulture))
                {
                    var rCakeVersion = line.Substring(CakeVersion.Length);
                    if (!VersionInfo.Verify(rCakeVersion, false, false))
                    {
                        // The exit is flagged as expected before stopping, so neither exit handler
                        // reports it as a crash; CriticalError then shows the mismatch.
                        parent.expectingRExit = true;
                        parent.rController.Stop();
                        parent.CriticalError("The version of the CAKE R modules (" + rCakeVersion +
                                             ") differs from the C# modules (" +
                                             VersionInfo.CakeVersion + "). Please repair your installation and restart CAKE.");
                    }
                }
                else if (line.StartsWith(RVersion, StringComparison.InvariantCulture))
                {
                    // Setting this ends MainForm_Load's wait, and RunFits later stores the value
                    // on each new fit sequence.
                    VersionInfo.RVersion = line.Substring(RVersion.Length);
                }
            }
        }

        /// <summary>
        /// A swap request from the topology control opens the swap dialog in forced compartment
        /// mode, with both compartments preselected.
        /// </summary>
        private void OnTopologySwapCompartments(object sender, SwapCompartmentsEventArgs eventArgs)
        {
            ShowSwapColumnsForm(forceSwapCompartments: true, preSelectedComponent1: eventArgs.Source.Name, preSelectedComponent2: eventArgs.Destination.Name);
        }

        private void SwapColumns_Click(object sender, EventArgs e)
        {
            ShowSwapColumnsForm();
        }

        /// <summary>
        /// The dialog lists the selected group's compartments with their exported names. With
        /// compartment swapping, the two columns are swapped in every sheet and the user-defined
        /// names of the two components are exchanged, so each name stays with its data. Otherwise
        /// only the selected sheet's columns are swapped.
        /// </summary>
        private void ShowSwapColumnsForm(bool forceSwapCompartments = false, string preSelectedComponent1 = null, string preSelectedComponent2 = null)
        {
            var result = swapColumnsForm.ShowDialog(this, model.GetTopology(SelectedDataGroup).CompartmentNamesAgainstExportedNames, forceSwapCompartments, preSelectedComponent1, preSelectedComponent2);
            if (result == DialogResult.OK)
            {
                if (swapColumnsForm.SwapCompartmentsChecked)
                {
                    string item1 = swapColumnsForm.Column1;
                    string item2 = swapColumnsForm.Column2;
                    foreach (DataTabPage tabPage in dataTabs.DataTabPages)
                    {
                        tabPage.Bindings.Data.SwapColumns(item1, item2);
                    }

                    var originalItem1UserDefinedName = model.GetUserDefinedComponentName(item1);
                    var originalItem2UserDefinedName = model.GetUserDefinedComponentName(item2);
                    model.SetUserDefinedComponentName(item1, originalItem2UserDefinedName);
                    model.SetUserDefinedComponentName(item2, originalItem1UserDefinedName);
                    topologyControl.RefreshCompartmentDisplay(false);
                }
                else
                {
                    bindings.DataPanelBindings.SelectedPage.Bindings.Data.SwapColumns(swapColumnsForm.Column1, swapColumnsForm.Column2);
                }
            }
        }

        private void SortDataSet_Click(object sender, EventArgs e)
        {
            bindings.DataPanelBindings.SelectedPage.Bindings.Data.SortIfPossible(true);
        }

        private void ContentsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowHelp();
        }

        private static void ShowHelp()
        {
            ShellHelp("contents");
        }

        /// <summary>
        /// Aligns imported columns with the model's component names, removes empty rows and makes
        /// the sheet name unique. Null input is ignored.
        /// </summary>
        private void PostProcessImportedDataSet(DataSet importedDataSet)
        {
            if (importedDataSet == null) return;
            List<string> datafileColumns = importedDataSet.Data.SelectMany(x => x.Concentrations.Keys).Distinct().ToList();
            // A column that is not among ComponentNameMap's keys is looked up as an exported name.
            // Example: with the map Parent → "Atrazine", a file column "Atrazine" has its values
            // copied under "Parent", unless the file already has a "Parent" column, and "Atrazine"
            // is then removed. A column that matches neither keys nor values is simply removed.
            foreach (var unmatchedDataColumn in datafileColumns.Where(x => !model.ComponentNameMap.ContainsKey(x)))
            {
                var modelOrDefaultName = model.ComponentNameMap.Where(x => x.Value == unmatchedDataColumn)
                    .Select(x => x.Key)
                    .FirstOrDefault();
                if (modelOrDefaultName != null && !datafileColumns.Contains(modelOrDefaultName))
                {
                    foreach (var observation in importedDataSet.Data.Where(
                        x => x.Concentrations.ContainsKey(unmatchedDataColumn)))
                    {
                        observation.Concentrations.Add(modelOrDefaultName, observation.Concentrations[unmatchedDataColumn]);
                    }
                }

                foreach (var observation in importedDataSet.Data.Where(
                    x => x.Concentrations.ContainsKey(unmatchedDataColumn)))
                {
                    observation.Concentrations.Remove(unmatchedDataColumn);
                }
            }

            // Rows left with no concentrations are removed; the list is materialised first so the
            // removal does not disturb the query.
            var emptyDataPoints = importedDataSet.Data.Where(x => !x.Concentrations.Any()).ToList();
            foreach (Observation obs in emptyDataPoints)
            {
                importedDataSet.Data.Remove(obs);
            }

            // Makes the name unique against the sheets already in the model; the sheet is not yet
            // part of model.Data at this point.
            importedDataSet.Name = GetAvailableDataSetName(importedDataSet.Name);
        }

        /// <summary>
        ///  Returns an available name that is either
        /// the proposed name provided (or assigned some default untitled value if the 
        /// provided value is whitespace) or an extension of the provided proposed value
        /// which prevents a name collision if such a collision would occur.
        /// </summary>
        /// <param name="proposedName">Name to be checked against the model for a name collision.</param>
        /// <returns>An available name.</returns>
        private string GetAvailableDataSetName(string proposedName)
        {
            if (string.IsNullOrWhiteSpace(proposedName))
            {
                proposedName = "Untitled";
            }

            // Names are cut to 40 characters, the same limit the tab editor and the rename prompt
            // use.
            string acceptedName = proposedName.Length > 40
                ? proposedName.Substring(0, 40)
                : proposedName;

            // Suffixes start at 2: if "Run" and "Run(2)" already exist, "Run" becomes "Run(3)".
            int duplicatedPartCount = 2;
            while (model.Data.Any(x => x.Name == acceptedName))
            {
                acceptedName =
                    $"{proposedName}({duplicatedPartCount})";
                duplicatedPartCount++;
            }

            return acceptedName;
        }

        /// <summary>
        /// Placed 150 pixels right of and below this form. On OK, the active report and both
        /// parameter panels' model-type lists are refreshed.
        /// </summary>
        private void ApplicationPreferencesMenuItem_Click(object sender, EventArgs e)
        {
            applicationPreferencesForm.Left = Left + 150;
            applicationPreferencesForm.Top = Top + 150;
            if (applicationPreferencesForm.ShowDialog(this) == DialogResult.OK)
            {
                ReportsControl.ReactivateSelectedReport();
                parametersControl.RefreshAvailableModelTypes();
                piiParametersControl.RefreshAvailableModelTypes();
            }
        }

        private void GenerateAdvancedNaftaSpreadsheetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            advancedNaftaSpreadsheetForm.Left = Left + 150;
            advancedNaftaSpreadsheetForm.Top = Top + 150;
            advancedNaftaSpreadsheetForm.ShowDialog(this);
        }

        /// <summary>
        /// A log window shown with Show is disposed when it is closed, so a new one is created in
        /// that case; otherwise the existing window is brought forward. It is modeless.
        /// </summary>
        private void OpenLogWindowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (logForm == null || logForm.IsDisposed)
            {
                logForm = new LogForm();
            }

            logForm.Show();
            logForm.Activate();
        }

        /// <summary>
        /// A single PropertyChanged handler keeps the graph's selector lists and chart in step with
        /// PropertyPanelBindings. Several cases raise further notifications, forming chains such as
        /// SelectedDataSetIndices → AvailableFits → SelectedFitIndices → DisplaySeries.
        /// </summary>
        private void AddListenersForChartControlChanges()
        {
            bindings.PropertyPanelBindings.PropertyChanged += (s, e) =>
            {
                switch (e.PropertyName)
                {
                    case "AvailableDataSets":
                        // Resetting DataSource clears all ticks, so the ticked names are saved and
                        // re-applied by name after rebinding; a renamed or removed sheet therefore
                        // loses its tick.
                        var previousCheckedDataSets =
                            new List<string>(dataSetSelectorListBox.CheckedItems.Cast<string>());
                        dataSetSelectorListBox.DataSource = bindings.PropertyPanelBindings.AvailableDataSets;
                        int dataSetIndex = 0;
                        var anyItemChecked = false;
                        foreach (var dataSetItem in bindings.PropertyPanelBindings.AvailableDataSets)
                        {
                            var previouslyChecked = previousCheckedDataSets.Contains(dataSetItem);
                            dataSetSelectorListBox.SetItemChecked(dataSetIndex, previouslyChecked);
                            var checkedIndices = dataSetSelectorListBox.CheckedIndices.Cast<int>();
                            bindings.PropertyPanelBindings.SelectedDataSetIndices = checkedIndices;
                            dataSetSelectorListBox.DisableIfTooManyChecked();
                            dataSetIndex++;
                            anyItemChecked = anyItemChecked || previouslyChecked;
                        }

                        // If nothing was ticked before, the first sheet is ticked, so one sheet is
                        // shown whenever any exist.
                        if (!anyItemChecked && bindings.PropertyPanelBindings.AvailableDataSets.Any())
                        {
                            dataSetSelectorListBox.SetItemChecked(0, true);
                            var checkedIndices = dataSetSelectorListBox.CheckedIndices.Cast<int>();
                            bindings.PropertyPanelBindings.SelectedDataSetIndices = checkedIndices;
                            dataSetSelectorListBox.DisableIfTooManyChecked();
                        }

                        dataSetSelectorListBox.SetHorizontalScrollbarVisibility();
                        break;
                    case "SelectedDataSetIndices":
                        bindings.PropertyPanelBindings.NotifyPropertyChanged(nameof(PropertyPanelBindings
                            .AvailableFits));
                        break;
                    case "AvailableFits":
                        // Fits use the same restore-by-name, but with no default tick; the
                        // resulting indices are pushed to the bindings and SelectedFitIndices is
                        // announced.
                        var previousCheckedFits =
                            new List<string>(fitSelectorListBox.CheckedItems.Cast<string>());
                        fitSelectorListBox.DataSource = bindings.PropertyPanelBindings.AvailableFits;
                        int fitIndex = 0;
                        foreach (var fitItem in bindings.PropertyPanelBindings.AvailableFits)
                        {
                            var previouslyChecked = previousCheckedFits.Contains(fitItem);
                            fitSelectorListBox.SetItemChecked(fitIndex, previouslyChecked);
                            fitIndex++;
                        }

                        fitSelectorListBox.SetHorizontalScrollbarVisibility();
                        bindings.PropertyPanelBindings.SelectedFitIndices =
                            fitSelectorListBox.CheckedIndices.Cast<int>();
                        bindings.PropertyPanelBindings.NotifyPropertyChanged(nameof(PropertyPanelBindings
                            .SelectedFitIndices));
                        break;
                    // Fit sequences that have no valid fit for the selected compartment are marked
                    // in the list.
                    case "SelectedFitIndices":
                        bindings.PropertyPanelBindings.NotifyPropertyChanged("DisplaySeries");
                        fitSelectorListBox.DataMissingIndices =
                            bindings.PropertyPanelBindings.AvailableFitSequencesWithNoValidFit.ToList();
                        break;
                    case "AvailableFitSequencesWithNoValidFit":
                        fitSelectorListBox.DataMissingIndices =
                            bindings.PropertyPanelBindings.AvailableFitSequencesWithNoValidFit.ToList();
                        fitSelectorListBox.Invalidate();
                        break;
                    case "SelectedWSSubcompartmentIndices":
                        bindings.PropertyPanelBindings.NotifyPropertyChanged("DisplaySeries");
                        break;
                    // Export Graph is enabled only when the chart has content.
                    case "IsBlankChart":
                        exportChartButton.Enabled = !propertyChart.IsBlankChart;
                        break;
                }
            };
        }

        /// <summary>
        /// Re-applies the tick caps on both lists, then re-reads the fit ticks and disables fits
        /// over the per-data-set limit.
        /// </summary>
        private void DataSetSelectorListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            dataSetSelectorListBox.DisableIfTooManyChecked();
            dataSetSelectorListBox.ClearSelected(); //fixes bug where items are checked/unchecked when the item is selected but inactive
            fitSelectorListBox.DisableIfTooManyChecked();
            bindings.PropertyPanelBindings.SelectedFitIndices = fitSelectorListBox.CheckedIndices.Cast<int>();
            DisableFitsForDataSetsWithMoreThanMaxSelected();
        }

        private void FitSelectorListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            fitSelectorListBox.ClearSelected(); //fixes bug where items are checked/unchecked when the item is selected but inactive
            fitSelectorListBox.DisableIfTooManyChecked();
            bindings.PropertyPanelBindings.SelectedFitIndices = fitSelectorListBox.CheckedIndices.Cast<int>();
            DisableFitsForDataSetsWithMoreThanMaxSelected();
        }

        private void WaterSedimentGraphListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            waterSedimentGraphListBox.ClearSelected(); //fixes bug where items are checked/unchecked when the item is selected but inactive
            bindings.PropertyPanelBindings.SelectedWSSubcompartmentIndices =
                waterSedimentGraphListBox.CheckedIndices.Cast<int>();
        }

        /// <summary>
        /// ItemCheck fires before CheckedIndices changes, so GetUpdatedSelectedIndicesList builds
        /// the list as it will be after the change. A new tick at or over MaxCheckedItems returns
        /// early and leaves the bindings unchanged.
        /// </summary>
        private void DataSetSelectorListBox_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (this.dataSetSelectorListBox.CheckedIndices.Count >= dataSetSelectorListBox.MaxCheckedItems &
                e.NewValue == CheckState.Checked)
            {
                return;
            }

            var checkedIndices = GetUpdatedSelectedIndicesList(
                this.dataSetSelectorListBox.CheckedIndices.Cast<int>(), e);
            bindings.PropertyPanelBindings.SelectedDataSetIndices = checkedIndices;
        }

        private void FitSelectorListBox_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (this.fitSelectorListBox.CheckedIndices.Count >= fitSelectorListBox.MaxCheckedItems &
                e.NewValue == CheckState.Checked)
            {
                return;
            }

            var checkedIndices = GetUpdatedSelectedIndicesList(
                this.fitSelectorListBox.CheckedIndices.Cast<int>(), e);
            bindings.PropertyPanelBindings.SelectedFitIndices = checkedIndices;
        }

        private void WaterSedimentGraphListBox_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            var checkedIndices = GetUpdatedSelectedIndicesList(
                this.waterSedimentGraphListBox.CheckedIndices.Cast<int>(), e);
            bindings.PropertyPanelBindings.SelectedWSSubcompartmentIndices = checkedIndices;
        }

        /// <summary>
        /// Example: for previous [0, 2], checking index 1 gives [0, 1, 2] and unchecking index 2
        /// gives [0]. A change the list already reflects, or an Indeterminate state, returns the
        /// list unchanged.
        /// </summary>
        private static List<int> GetUpdatedSelectedIndicesList(IEnumerable<int> previousCheckedIndices, ItemCheckEventArgs e)
        {
            var updatedCheckedIndices = previousCheckedIndices.ToList();
            if (updatedCheckedIndices.Contains(e.Index) & (e.NewValue == CheckState.Unchecked))
            {
                updatedCheckedIndices.Remove(e.Index);
            }
            else if (!updatedCheckedIndices.Contains(e.Index) & (e.NewValue == CheckState.Checked))
            {
                updatedCheckedIndices.Add(e.Index);
                updatedCheckedIndices.Sort();
            }

            return updatedCheckedIndices;
        }

        /// <summary>
        /// For each data set that already has 3 or more fits selected, every unticked fit of that
        /// data set is added to the list's disabled indices; the data set is read by parsing the
        /// fit label with UniqueFitIdentifier. Example: with three fits of sheet A ticked, A's
        /// fourth fit becomes disabled. This method only adds indices.
        /// </summary>
        private void DisableFitsForDataSetsWithMoreThanMaxSelected()
        {
            var dataSetsThatCantBeChecked = bindings.PropertyPanelBindings.SelectedDataSetFitCount.Where(x => x.Value >= 3)
                .Select(x => x.Key);
            foreach (var dataSet in dataSetsThatCantBeChecked)
            {
                var fitIndex = 0;
                foreach (var fit in this.fitSelectorListBox.Items.Cast<string>())
                {
                    if (new UniqueFitIdentifier(fit).DataSet == dataSet &&
                        !this.fitSelectorListBox.CheckedIndices.Cast<int>().Contains(fitIndex))
                    {
                        this.fitSelectorListBox.DisabledIndices.Add(fitIndex);
                    }

                    fitIndex++;
                }
            }
        }

        /// <summary>
        /// Tooltip work happens only when the hovered index changes. Fits flagged as having no
        /// valid fit for the selected compartment get a tooltip, which names "Parent" when no
        /// compartment is selected; other items hide it.
        /// </summary>
        private void FitSelectorListBox_MouseMove(object sender, MouseEventArgs e)
        {
            var hoveredIndex = fitSelectorListBox.IndexFromPoint(e.Location);
            if (fitSelectorHoveredIndex != hoveredIndex)
            {
                fitSelectorHoveredIndex = hoveredIndex;

                if (fitSelectorHoveredIndex > -1)
                {
                    var compartmentKey = (bindings.PropertyPanelBindings.SelectedObject as CompartmentDisplayPropertyProvider)?.Key ?? "Parent";
                    var fitName = bindings.PropertyPanelBindings.AvailableFits.ElementAt(fitSelectorHoveredIndex);
                    var tooltipText = bindings.PropertyPanelBindings.AvailableFitSequencesWithNoValidFit.Contains(fitSelectorHoveredIndex)?$"Fit sequence '{fitName}' has no fit for the currently selected compartment '{compartmentKey}'":null;

                    if (tooltipText != null)
                    {
                        // Active is toggled around SetToolTip so the tooltip restarts with the new
                        // text; InitialDelay is 0.
                        fitSelectorListBoxToolTip.Active = false;
                        fitSelectorListBoxToolTip.SetToolTip(fitSelectorListBox, tooltipText);
                        fitSelectorListBoxToolTip.Active = true;
                    }
                    else
                    {
                        fitSelectorListBoxToolTip.Active = false;
                    }
                }
            }
        }

        /// <summary>
        /// Only column 1 of a data row reacts. The value is read from the named link column and
        /// parsed into a UniqueFitIdentifier, and that report is then activated on the Fit Reports
        /// tab.
        /// </summary>
        private void FitSummariesDataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex == 1)
            {
                var fitSequenceNameCellValue =
                    fitSummariesTabControl.FitSummariesDataGridView["fitSequenceDataGridViewLinkColumn", e.RowIndex]
                        .Value?.ToString();
                if (string.IsNullOrEmpty(fitSequenceNameCellValue))
                {
                    return;
                }

                var fitSequenceName = new UniqueFitIdentifier(fitSequenceNameCellValue);
                ReportsControl.ActivateReport(fitSequenceName);
                tabs.SelectTab(fitTab);
            }
        }

        /// <summary>
        /// Rebinds the summary grid to a new table while keeping its scroll position. Binding the
        /// empty table first makes the grid rebind even when the same table object is supplied
        /// again. The saved row and column offsets are restored only if they are still in range,
        /// and every column but the first is made read-only.
        /// </summary>
        private void AddFitSummaryTablePropertyChangedListener()
        {
            bindings.FitSummariesPanelBindings.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "FitSummariesDataTable")
                {
                    int rowIndex = fitSummariesTabControl.FitSummariesDataGridView.FirstDisplayedScrollingRowIndex;
                    int colIndex = fitSummariesTabControl.FitSummariesDataGridView.FirstDisplayedScrollingColumnIndex;
                    fitSummariesTabControl.FitSummariesDataGridView.DataSource =
                        fitSummariesTabControl.EmptyFitSummariesTable;
                    fitSummariesTabControl.FitSummariesDataGridView.DataSource =
                        bindings.FitSummariesPanelBindings.FitSummariesDataTable;
                    if (rowIndex >= 0 && rowIndex < fitSummariesTabControl.FitSummariesDataGridView.RowCount)
                    {
                        fitSummariesTabControl.FitSummariesDataGridView.FirstDisplayedScrollingRowIndex = rowIndex;
                    }

                    if (colIndex >= 0 && colIndex < fitSummariesTabControl.FitSummariesDataGridView.ColumnCount)
                    {
                        fitSummariesTabControl.FitSummariesDataGridView.FirstDisplayedScrollingColumnIndex = colIndex;
                    }

                    foreach (DataGridViewColumn col in fitSummariesTabControl.FitSummariesDataGridView.Columns.OfType<DataGridViewColumn>().Skip(1))
                    {
                        col.ReadOnly = true;
                    }
                }
            };
        }

        private void ExportChartButton_Click(object sender, EventArgs e)
        {
            propertiesChartExportForm.ShowDialog();
        }

        /// <summary>
        /// After the dialog, the data-group controls are refreshed.
        /// </summary>
        internal void NewDataGroupButton_Click(object sender, EventArgs e)
        {
            ActivateNewDataGroupDialog();
            UpdateDataGroupUiControls();
        }

        /// <summary>
        /// The first group needs no dialog: every existing data set goes into it. Later groups go
        /// through the dialog and either start with a new empty sheet or take the ticked sheets;
        /// only OK changes anything.
        /// </summary>
        internal void ActivateNewDataGroupDialog()
        {
            if (model.DataGroups.Count < 1)
            {
                bindings.DataPanelBindings.AddDataGroup(model.Data); // Assign all existing data sets to the newly added data group
                MakeDirty();
            }
            else
            {
                var newDataGroupResult = newDataGroupForm.ShowDialog(this, model);

                if (newDataGroupResult == DialogResult.OK)
                {
                    if (newDataGroupForm.AddWithEmptyDataSet)
                    {
                        bindings.DataPanelBindings.AddDataGroup();
                    }
                    else
                    {
                        bindings.DataPanelBindings.AddDataGroup(newDataGroupForm.CheckedDataSets);
                    }

                    MakeDirty();
                }
            }
        }

        /// <summary>
        /// Rebinds the group combo box, and shows it, its label and Manage only when groups exist.
        /// It selects the group of the current sheet, or of the first sheet when the current one is
        /// no longer in the model; if that group is gone, the first combo entry is used. New Data
        /// Group stays enabled while there are fewer than 5 groups, and the views are then
        /// refreshed for the group.
        /// </summary>
        internal void UpdateDataGroupUiControls()
        {
            topologyControl.dataGroupSelectorCombobox.DataSource = bindings.DataPanelBindings.DataGroups;
            topologyControl.dataGroupSelectorCombobox.DisplayMember = nameof(DataGroup.DisplayName);

            var visible = model.DataGroups.Any();
            topologyControl.dataGroupSelectorCombobox.Visible = visible;
            topologyControl.dataGroupSelectorLabel.Visible = visible;
            manageDataGroupsButton.Enabled = visible;
            if (visible)
            {
                var dataSetToFind = bindings.DataPanelBindings.SelectedPage;
                DataSet dataSetRef;
                if (model.Data.Contains(dataSetToFind.Bindings.Source)) // if dataset has just been removed, need to select a default one
                {
                    dataSetRef = dataSetToFind.Bindings.Source;
                }
                else
                {
                    dataSetRef = model.Data.First();
                }

                var group = model.DataGroupAssignments[dataSetRef];
                if (model.DataGroups.Contains(group))
                {
                    topologyControl.dataGroupSelectorCombobox.SelectedItem = group;
                }
                else
                {
                    topologyControl.dataGroupSelectorCombobox.SelectedIndex = 0;
                }

                SelectedDataGroup = (DataGroup)topologyControl.dataGroupSelectorCombobox.SelectedItem;
            }
            else
            {
                SelectedDataGroup = null;
            }

            newDataGroupButton.Enabled = model.DataGroups.Count < 5;
            RefreshAfterChangeDataGroup();
        }

        /// <summary>
        /// After the dialog, groups left without sheets are deleted before the controls refresh.
        /// </summary>
        private void ManageDataGroupsButton_Click(object sender, EventArgs e)
        {
            manageDataGroupsForm.ShowDialog(this, bindings.DataPanelBindings);
            bindings.DataPanelBindings.DeleteEmptyDataGroups();
            UpdateDataGroupUiControls();
        }

        /// <summary>
        /// If the current sheet lies outside the selected group, the group's first sheet is
        /// selected instead. Then the header colour, parameters, data panel and topology are
        /// refreshed, using the group's colours, or the first scheme when no group is selected.
        /// </summary>
        internal void RefreshAfterChangeDataGroup()
        {
            if (bindings.DataPanelBindings.DataGroups.Any())
            {
                var dataSetsInCurrentDataGroup = model.DataGroupAssignments
                    .Where(x => x.Value == SelectedDataGroup).Select(x => x.Key);
                var selectedTab = bindings.DataPanelBindings.SelectedPage;
                if (!dataSetsInCurrentDataGroup.Any(x => selectedTab.Bindings.Source == x) &&
                    dataSetsInCurrentDataGroup.Any())
                {
                    DataSet dataSetToSelect = dataSetsInCurrentDataGroup.First();
                    DataTabPage tabToSelect =
                        dataTabs.TabPages.OfType<DataTabPage>().Single(x => x.Text == dataSetToSelect.Name);
                    var indexOfTabToSelect = dataTabs.TabPages.IndexOf(tabToSelect);
                    bindings.DataPanelBindings.SelectedIndex = indexOfTabToSelect;
                }
            }

            bindings.DataPanelBindings.SelectedPage?.SetGridHeaderColor(SelectedDataGroup != null
                ? SelectedDataGroup.ColorScheme.TableHighlightColor
                : SystemColors.Window);
            parametersControl.RefreshParentParameters();
            parametersControl.RefreshMetaboliteModelSelections();
            bindings.ParameterPanelBindings.UpdateAll();
            bindings.DataPanelBindings.UpdateAll();

            topologyControl.RefreshCompartmentDisplay(false);
            topologyControl.UpdateTopology();
            topologyControl.UpdateCompartmentColours(SelectedDataGroup != null ? SelectedDataGroup.ColorScheme : DataGroupColorSchemes.ColorSchemes[0]);

            topologyControl.SelectParentCompartmentDisplay();

            dataTabs.Invalidate();
        }

        private void DataTabs_Selected(object sender, TabControlEventArgs e)
        {
            this.bindings.DataPanelBindings.SelectedIndex = e.TabPageIndex;
        }

        internal void SelectDataGroup(DataGroup dataGroup)
        {
            topologyControl.dataGroupSelectorCombobox.SelectedItem = dataGroup;
        }

        /// <summary>
        /// The copy's tab is found by name and put straight into name editing, whose result passes
        /// through UpdateDataSetNameWithUniqueName.
        /// </summary>
        private void DuplicateDataSetButton_Click(object sender, EventArgs e)
        {
            var duplicate = bindings.DataPanelBindings.DuplicateDataSet(bindings.DataPanelBindings.SelectedPage.Bindings
                .Source);

            bindings.PropertyPanelBindings.NotifyPropertyChanged("AvailableDataSets");

            dataTabs.BeginEditingDataSetName(dataTabs.TabPages.Cast<TabPage>().Single(x => x.Text == duplicate.Name));
        }

        /// <summary>
        /// Shows the parameters control that matches the study mode (standard or P-II water-sediment).
        /// </summary>
        private void SwitchParametersControl()
        {
            (parametersControl.Visible, piiParametersControl.Visible) = model?.StudyOptions.StudyMode switch
            {
                StudyMode.Default => (true, false),
                StudyMode.WaterSediment => (false, true),
                null => (false, false),
                _ => throw new ArgumentOutOfRangeException()
            };

            // Water-sediment studies reload their system parameters each time this switch runs.
            if (model?.StudyOptions.StudyMode == StudyMode.WaterSediment)
            {
                piiParametersControl.ReloadSystemParameters();
            }
        }

        /// <summary>
        /// Shows the topology control for the study mode. With no model both are hidden, and an
        /// unknown mode throws.
        /// </summary>
        private void SwitchTopologyControl()
        {
            (topologyControl.Visible, piiTopologyControl.Visible) = model?.StudyOptions.StudyMode switch
            {
                StudyMode.Default => (true, false),
                StudyMode.WaterSediment => (false, true),
                null => (false, false),
                _ => throw new ArgumentOutOfRangeException()
            };
        }
    }
}
