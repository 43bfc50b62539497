/*
 * Shows a modal dialog where the user picks parent models and data sets to fit, chooses
 * extra-solver and re-run options, and sees the resulting number of fits. ShowDialog(Form,
 * DataPanelBindings) reads the topology of the owner's selected data group and rebuilds the model
 * and data set check boxes. Each rebuild carries over earlier checked states, keyed by box text.
 * It then applies the NAFTA rules and the metabolite warning before showing the form. If no data
 * set can be fitted, it warns and returns Abort without showing. Every check box change recounts
 * the fits and gates Start, and the caller reads the choice afterwards through GetModelTypes,
 * GetDataSets and the option properties. A 30 ms timer polls the cursor to show delayed tooltips
 * over the check boxes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Com.Norritor.Cake.CakeApp.DataBinding;
using Com.Norritor.Cake.CakeApp.Model;
using Com.Norritor.Cake.CakeApp.Utilities;

namespace Com.Norritor.Cake.CakeApp.UI.Forms;

/// <summary>
/// The same instance can be shown again: check boxes left in the two panels after one showing seed
/// the checked states of the next rebuild, until ClearCache empties the panels.
/// </summary>
public class FitControlForm : Form
{
    /// <summary>
    /// Mono's WinForms has no Control.DeviceDpi, so row heights use the 96-DPI base scale.
    /// </summary>
    private const int DeviceDpi = 96;
    /// <summary>
    /// Milliseconds the cursor must stay on one check box before its tooltip appears. The count is
    /// compared with a strict greater-than, so with the 30 ms timer it first passes on the 17th
    /// tick on the same box (17 × 30 = 510).
    /// </summary>
    private const int ParentModelGroupToolTipHoverThreshold = 500;
    /// <summary>
    /// Display time in milliseconds handed to ToolTip.Show, so a manually shown tooltip closes by
    /// itself after 10 s.
    /// </summary>
    private const int ParentModelGroupToolTipHoverDuration = 10000;

    /// <summary>
    /// Attached to the metabolite warning label and driven by hovering, unlike toolTip below; its
    /// text is reset on every warning update.
    /// </summary>
    private readonly ToolTip metaboliteModelWarningTooltip = new()
    {
        AutoPopDelay = 30000,
        InitialDelay = 500,
        ReshowDelay = 200,
        ShowAlways = true
    };

    /// <summary>
    /// Shown and hidden by hand against the form from the hover timer, rather than being attached
    /// to any control.
    /// </summary>
    private readonly ToolTip toolTip = new();

    /// <summary>
    /// Set while toolTip is showing, so repeated timer ticks do not call Show again; only
    /// HideToolTip clears it.
    /// </summary>
    private bool toolTipVisible;
    /// <summary>
    /// Check box under the cursor at the last tick, or null once the cursor is outside both panels;
    /// compared by reference to decide whether hover time accumulates.
    /// </summary>
    private Control hoveredControl;
    /// <summary>
    /// Milliseconds the cursor has stayed on hoveredControl, grown by the timer interval each tick
    /// and reset to 0 when the hovered box changes.
    /// </summary>
    private int controlHoveredTime;
    /// <summary>
    /// Recreated by every RebuildParentModelControls. It is added to the models panel only in
    /// default study mode, but properties and handlers read it in every mode.
    /// </summary>
    private CheckBox naftaCheckBox;
    /// <summary>
    /// Model check boxes for modified water-sediment models; DisplayParentModelsToolTip uses
    /// membership here to pick the system-parameters message for a disabled box.
    /// </summary>
    private List<CheckBox> modifiedModelCheckBoxes = new List<CheckBox>();
    /// <summary>
    /// Enabled state of Start when ShowDialog began; RecalculateFitNumber can only keep or drop it,
    /// never enable a Start that was disabled on entry.
    /// </summary>
    private bool baseStartEnabled;

    /// <summary>
    ///     <c>true</c> if topology for any parent model contains one or more metabolites, otherwise <c>false</c>.
    /// </summary>
    public bool TopologyHasMetabolites { get; private set; }

    /// <summary>
    /// Set from bindings.Source in ShowDialog; handlers index model.Data with each data set box's
    /// Tag, so it must be set before any box is built.
    /// </summary>
    private DataModel model;

    public FitControlForm()
    {
        // Builds the designer layout first, so the Mono adjustment and the timer wiring below find
        // their controls already created.
        InitializeComponent();
        // Mono sizes an auto-sized form without the width of a docked child, which leaves this
        // form a few pixels wide; undocked, the table gives the form its width.
        if (Type.GetType("Mono.Runtime") != null)
        {
            tableLayoutPanelOuter.Dock = DockStyle.None;
        }

        // The hover timer starts here, not in ShowDialog, and keeps ticking for the life of the
        // form.
        hoverTimer.Tick += TimerEventProcessor;
        hoverTimer.Start();

        hoveredControl = null;
        controlHoveredTime = 0;
    }

    /// <summary>
    /// Releases the designer container, both tooltips, the timer and the check boxes held in fields
    /// before the base form disposes the rest.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
        if ( disposing )
        {
            components?.Dispose();
            metaboliteModelWarningTooltip?.Dispose();
            toolTip?.Dispose();
            hoverTimer?.Dispose();
            hoveredControl?.Dispose();
            naftaCheckBox?.Dispose();
        }

        base.Dispose( disposing );
    }

    #region Properties

    /// <summary>
    ///     Gets a value indicating whether <see cref="Model.DataGroup" />s will be refit if a combination of
    ///     <see cref="Model.Model" />
    ///     and <see cref="Model.DataSet" /> selected for fitting already exists any fit run attempts.
    /// </summary>
    public bool KeepExisting => keepExisting.Checked;

    /// <summary>
    ///     Gets a value indicating whether <see cref="Model.DataGroup" />s will be refit if the
    ///     <see cref="Model.Model" /> and <see cref="Model.DataSet" /> combination has already been selected and
    ///     <see cref="KeepExisting" /> is <c>true</c>.
    /// </summary>
    public bool RerunDuplicates => KeepExisting && rerunDuplicates.Checked;

    /// <summary>
    /// Maps the three radio buttons to an option, testing Always before If Required. Never, or no
    /// button checked, yields DoNotUse.
    /// </summary>
    public ExtraSolverOptions ExtraSolverOption
    {
        get
        {
            if ( ExtraSolverAlwaysRadioButton.Checked )
            {
                return ExtraSolverOptions.UseAlways;
            }

            if ( ExtraSolverIfRequiredRadioButton.Checked )
            {
                return ExtraSolverOptions.UseIfRequired;
            }

            return ExtraSolverOptions.DoNotUse;
        }
    }

    /// <summary>
    /// Reads the box built in RebuildParentModelControls, so it is only meaningful after
    /// ShowDialog. Outside default mode the restore is masked by isDefaultMode, so it stays
    /// unchecked.
    /// </summary>
    public bool NaftaProcessIsSelectedToRun => naftaCheckBox.Checked;

    #endregion Properties

    #region Public methods

    /// <summary>
    ///     Show this dialog.
    /// </summary>
    /// <param name="owner">Control owning this dialog.</param>
    /// <param name="bindings">Data bindings for the parent application. These bindings have to be saved before calling this method.</param>
    /// <returns>Dialog result.</returns>
    public DialogResult ShowDialog( Form owner, DataPanelBindings bindings )
    {
        // The owner must be a MainForm: both here and in RebuildParentModelControls it is cast to
        // read the selected data group whose topology drives the model list.
        model = bindings.Source;
        Owner = owner;
        model = bindings.Source;

        // cache this
        baseStartEnabled = startButton.Enabled;

        // check for existence of Metabolites
        TopologyHasMetabolites = bindings.Source.GetTopology( ( (MainForm)owner ).SelectedDataGroup )
                                         .ParentCompartments.Any( x => x.HasMetabolites );

        // Models are rebuilt before data sets, because the data set step and the NAFTA call below
        // both use the fresh naftaCheckBox.
        RebuildParentModelControls( bindings );
        RebuildDataSetControls( bindings );
        // Applies a restored NAFTA state to the freshly built data set boxes: when NAFTA is
        // checked, boxes whose topology has metabolites become disabled and unchecked.
        NaftaCheckBox_CheckedChanged( naftaCheckBox, EventArgs.Empty );
        // Evaluates the warning for the data sets that start out checked; later it is refreshed
        // from DataSetCheckBox_CheckedChanged.
        UpdatePrimaryMetaboliteWarning();

        // show an error if the number of controls for Data sets is zero
        if ( flowLayoutPanelDataSets.Controls.Count == 0 )
        {
            // The panel holds only data sets that passed CanFit, so an empty panel means nothing
            // can be fitted; the form is never shown and the caller gets Abort.
            var taskDialogControl = new TaskDialogPage
            {
                Caption = $"CAKE",
                Text = "There are no data sets with suitable data to fit the selected topology. " +
                       $"Data must be present for the parent, and for every compartment that has no metabolites." +
                       $"{Environment.NewLine}{Environment.NewLine}" +
                       $"Please enter sufficient data or choose a topology suitable for your data sets.",
                Icon = TaskDialogIcon.Warning
            };
            taskDialogControl.Buttons.Add( TaskDialogButton.OK );
            TaskDialog.ShowDialog( taskDialogControl, TaskDialogStartupLocation.CenterOwner );
            return DialogResult.Abort;
        }

        // The extra-solver choice is reset on every showing from the study mode, so a choice made
        // in an earlier showing is not kept.
        if ( model.StudyOptions.StudyMode == StudyMode.WaterSediment )
        {
            ExtraSolverAlwaysRadioButton.Checked = true;
        }
        else
        {
            ExtraSolverIfRequiredRadioButton.Checked = true;
        }

        // Runs after every state above is settled. Example: 2 models and 3 data sets checked show
        // "Total fits: 6"; if either count is 0, Start is disabled.
        RecalculateFitNumber();

        // Attempt to match the position of the main form
        Left = owner.Left + 50;
        Top = owner.Top + 50;

        // Calls the inherited Form.ShowDialog(IWin32Window) to run the dialog modally.
        return ShowDialog( owner );
    }

    /// <summary>
    /// Empties both panels, so the next rebuild finds no earlier states and every box falls back to
    /// its default.
    /// </summary>
    public void ClearCache()
    {
        flowLayoutPanelModels.Controls.Clear( true );
        flowLayoutPanelDataSets.Controls.Clear( true );
    }

    /// <summary>
    ///     Builds or rebuilds the list of parent model checkboxes based on the current topology.
    /// </summary>
    /// <param name="bindings"></param>
    private void RebuildParentModelControls( DataPanelBindings bindings )
    {
        // cache the current form state
        var currentModelCheck = new Dictionary<string, bool>();
        // Keyed by box text, so a later box with the same text overwrites an earlier one. The
        // NAFTA box is cached too, since it sits in this panel in default mode.
        foreach ( CheckBox cb in flowLayoutPanelModels.Controls )
        {
            currentModelCheck[ cb.Text ] = cb.Checked;
        }

        // Clear the existing parent checkboxes
        flowLayoutPanelModels.Controls.Clear( true );

        // Generate a new set of parent checkboxes from the current topology 
        var modelIndex = -1;
        // Guideline mode from application configuration; it decides which models are disabled
        // outside water-sediment mode and whether NAFTA can be used.
        var kineticsGuidelines = CAKEConfigurationManager.ApplicationConfiguration.ApplicationMode;
        var isWaterSedimentMode = bindings.Source.StudyOptions.StudyMode == StudyMode.WaterSediment;
        var isDefaultMode = bindings.Source.StudyOptions.StudyMode == StudyMode.Default;
        // Rebuilt each time so it never holds boxes that were cleared from the panel.
        modifiedModelCheckBoxes = new List<CheckBox>();
        // The loop walks the parent compartments of the owner's selected data group, and each box
        // Tag is the compartment's position in that list.
        foreach ( var compartment in bindings.Source.GetTopology( ( (MainForm)Owner ).SelectedDataGroup ).ParentCompartments )
        {
            // Counts every compartment, filtered ones included, so Tag is the index in
            // ParentCompartments: if the second compartment is filtered out, the third still gets
            // Tag 2.
            modelIndex++;
            var modelType = compartment.Model.Type;
            // Water-sediment mode keeps only water-sediment models and default mode keeps only
            // default-study models; any other study mode keeps all.
            if ( !isWaterSedimentMode || modelType.IsWaterSedimentStudyModel() )
            {
                if ( !isDefaultMode || modelType.IsDefaultStudyModel() )
                {
                    // Display text for the box and also its key in the state cache, so a different
                    // label would lose the state restored on the next rebuild.
                    var text = 
                        modelType switch
                        {
                            ModelType.WS_SFO_Reg => "WS SFO Regulatory",
                            ModelType.WS_SFO_Mod => "WS SFO Modified",
                            _ => modelType.ToString()
                        };
                    var cb = new CheckBox { Text = text, Tag = modelIndex, AutoSize = true };

                    // Subscribed before Checked is set below, so each initial state already
                    // triggers a recount.
                    cb.CheckedChanged += CheckBox_CheckedChanged;

                    if ( modelType.IsModifiedWaterSedimentModel() )
                    {
                        modifiedModelCheckBoxes.Add( cb );
                    }

                    flowLayoutPanelModels.Controls.Add( cb );

                    // Determine the initial checked state of the control
                    if ( isWaterSedimentMode )
                    {
                        // The modified water-sediment model stays disabled and unchecked until the
                        // system parameters are fully specified, ignoring any cached state.
                        if ( modelType == ModelType.WS_SFO_Mod && !bindings.Source.SystemParameters.ParametersFullySpecified )
                        {
                            cb.Checked = false;
                            cb.Enabled = false;
                            continue;// Go to the next compartment
                        }
                    }
                    else
                    {
                        // Disable this checkbox if we are in FOCUS or ICAMA mode and this model is not valid in those modes
                        if ( ( ( kineticsGuidelines == KineticsGuidelines.Focus ) ||
                               ( kineticsGuidelines == KineticsGuidelines.Icama ) ) && !modelType.IsFocusModel() )
                        {
                            cb.Checked = false;
                            cb.Enabled = false;
                            continue; // Go to the next compartment
                        }

                        // Disable this checkbox if we are in EPA mode and this model is not valid in that mode
                        if ( ( kineticsGuidelines == KineticsGuidelines.Epa ) && !modelType.IsEpaModel() )
                        {
                            cb.Checked = false;
                            cb.Enabled = false;
                            continue; // Go to the next compartment
                        }
                    }

                    // If we have cached state for this model from the last time we indexed the topology, use that cached value
                    if ( currentModelCheck.TryGetValue( cb.Text, out var value ) )
                    {
                        // Only enabled boxes reach this point, so a cached check never re-selects
                        // a model the current mode disables.
                        cb.Checked = value;
                        continue; // Go to the next compartment
                    }

                    // default the checkbox to the 'main' option
                    cb.Checked = isWaterSedimentMode ?
                        modelType == ModelType.WS_SFO_Reg :
                        modelType == ModelType.SFO;
                }
            }
        }

        // A new NAFTA box every rebuild. RecalculateFitNumber counts it like a model when it is
        // checked in the panel, while GetModelTypes leaves it out.
        naftaCheckBox = new CheckBox { Text = "NAFTA Process", AutoSize = true };
        // Hooked to CheckStateChanged for the recount; CheckedChanged gets the data set handler
        // separately below.
        naftaCheckBox.CheckStateChanged += CheckBox_CheckedChanged;
        if ( isDefaultMode )
        {
            flowLayoutPanelModels.Controls.Add( naftaCheckBox );
        }

        // TopologyHasMetabolites here comes from the owner's selected data group, as set in
        // ShowDialog just before this rebuild.
        if ( kineticsGuidelines is KineticsGuidelines.Focus or KineticsGuidelines.Icama || TopologyHasMetabolites )
        {
            naftaCheckBox.Checked = false;
            naftaCheckBox.Enabled = false;
        }
        else
        {
            naftaCheckBox.Enabled = true;

            // restore the old state of the NAFTA checkbox if it's available
            if ( currentModelCheck.ContainsKey( naftaCheckBox.Text ) )
            {
                // Restores a checked NAFTA state only in default mode, where the box is actually
                // in the panel.
                naftaCheckBox.Checked = currentModelCheck[ naftaCheckBox.Text ] && isDefaultMode;
            }

        }

        // Subscribed after the restore, which would otherwise walk the data set boxes of the last
        // showing; ShowDialog applies the restored state once the data set boxes are rebuilt.
        naftaCheckBox.CheckedChanged += NaftaCheckBox_CheckedChanged;
    }

    /// <summary>
    ///     Builds or rebuilds the list of data set checkboxes based on the current topology and relation set.
    /// </summary>
    /// <param name="bindings"></param>
    private void RebuildDataSetControls( DataPanelBindings bindings )
    {
        // cache the current form state
        var currentDataSetCheck = new Dictionary<string, bool>();
        // Same text-keyed cache as for models; boxes without a cached entry start checked.
        foreach ( CheckBox cb in flowLayoutPanelDataSets.Controls )
        {
            currentDataSetCheck[ cb.Text ] = cb.Checked;
        }

        // Clear the existing data set checkboxes
        flowLayoutPanelDataSets.Controls.Clear( true );

        // Generate a new set of data set checkboxes from the current data
        var dataSetIndex = -1;
        // Counts every data set, so Tag is the index into model.Data that the handlers use to read
        // the data set back.
        foreach ( var dataSet in bindings.Source.Data )
        {
            dataSetIndex++;

            // if we have a suitably formed data set, then add it to the list of things to be fit
            if ( bindings.Source.GetTopology( dataSet ).CanFit( dataSet, model.StudyOptions.StudyMode ) )
            {
                // Create the checkbox
                var cb = new CheckBox { Text = dataSet.Name, Tag = dataSetIndex, BackColor = Color.Transparent, AutoSize = true };

                // Two handlers: one recounts fits; the other updates the NAFTA availability and
                // the metabolite warning.
                cb.CheckedChanged += CheckBox_CheckedChanged;
                cb.CheckedChanged += DataSetCheckBox_CheckedChanged;
                cb.Refresh();

                // Add this data set to the list of checkbox controls for the UI
                flowLayoutPanelDataSets.Controls.Add( cb );

                // If we have cached state for this data set from the last time we indexed the topology, use that cached value
                cb.Checked = !currentDataSetCheck.ContainsKey( cb.Text ) || currentDataSetCheck[ cb.Text ];
                
                // Shortens the label one character at a time and appends "..." until the
                // auto-sized box fits the panel (401 px in the designer). Example: a too-wide
                // "Sample" becomes "Sampl...", then "Samp...", and so on.
                var tmp = dataSet.Name;
                while ( cb.Width > flowLayoutPanelDataSets.Width ) // truncate the name to the width of the panel if required
                {
                    tmp = tmp.Substring( 0, tmp.Length - 1 );
                    cb.Text = $"{tmp}...";
                }
            }
        }
    }

    /// <summary>
    ///     Handles the CheckedChanged event for the model and data set CheckBoxes.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void CheckBox_CheckedChanged( object sender, EventArgs e )
    {
        // Shared by the model, NAFTA and data set boxes, so any check change keeps the fit count
        // and Start in step.
        RecalculateFitNumber();
    }

    /// <summary>
    /// Checking NAFTA disables and unchecks every data set whose topology has metabolites.
    /// Unchecking it re-enables all data set boxes but leaves them unchecked.
    /// </summary>
    private void NaftaCheckBox_CheckedChanged( object sender, EventArgs e )
    {
        foreach ( var cb in flowLayoutPanelDataSets.Controls.OfType<CheckBox>() )
        {
            // Tag is the index into model.Data set in RebuildDataSetControls.
            var ds = model.Data[ (int)cb.Tag ];
            var topology = model.GetTopology( ds );
            if ( naftaCheckBox.Checked )
            {
                if ( topology.ParentCompartments.Any( x => x.HasMetabolites ) )
                {
                    cb.Enabled = false;
                    cb.Checked = false;
                }
            }
            else
            {
                cb.Enabled = true;
            }
        }
    }

    /// <summary>
    ///     Sets the visibility and text of the primary metabolite warning label based on whether currently selected data sets contain
    ///     a primary metabolite using a model other than SFO.
    /// </summary>
    private void UpdatePrimaryMetaboliteWarning()
    {
        // Lazy query over the checked data set boxes, mapped back to data sets through their Tag.
        var selectedDataSets = flowLayoutPanelDataSets
                               .Controls
                               .OfType<CheckBox>()
                               .Where( x => x.Checked )
                               .Select( x => model.Data[ (int)x.Tag ] );

        // Also lazy, so it is evaluated again by Any and by the name lookup below.
        var primaryMetabolites = model.GetTopologies( selectedDataSets )
                                      .Where( x => x.AnyPrimaryMetabolitesDfop );
        if ( primaryMetabolites.Any() )
        {
            // Shows the label and fixes its row at 25 × (96 / 96.0) = 25 px; the range check skips
            // the height when the row index has no style.
            MetaboliteModelWarningLabel.Visible = true;
            var row = tableLayoutPanelTop.GetRow( MetaboliteModelWarningLabel );
            if ( row >= 0 && row < tableLayoutPanelTop.RowStyles.Count )
            {
                tableLayoutPanelTop.RowStyles[ row ].Height = 25 * ( DeviceDpi / 96.0f );
            }

            var tooltipText = string.Empty;
            // Each matching topology is mapped to its data group with Single, so exactly one group
            // per topology is expected; zero or several throw when string.Join enumerates.
            if ( model.DataGroups.Any() )
            {
                var dataGroupNames = primaryMetabolites.Select( x => model.DataGroups
                                                                          .Single( g => model.GetTopology( g ) == x ).DisplayName );
                tooltipText = $"{UIStrings.MetaboliteModelsSetOnParametersTab}{Environment.NewLine}" +
                              $"Data groups with non-SFO Primary Metabolites: {string.Join( ", ", dataGroupNames )}";
            }
            else
            {
                // Without data groups there are no names to list, so only the general message is
                // used.
                tooltipText = $"{UIStrings.MetaboliteModelsSetOnParametersTab}";
            }

            metaboliteModelWarningTooltip
                .SetToolTip( MetaboliteModelWarningLabel, tooltipText );
        }
        else
        {
            // No checked data set has such a topology, so the label is hidden and its tooltip text
            // is emptied.
            MetaboliteModelWarningLabel.Visible = false;
            tableLayoutPanelTop.RowStyles[ 1 ].Height = 0.0f;

            metaboliteModelWarningTooltip
                .SetToolTip( MetaboliteModelWarningLabel, string.Empty );
        }
    }

    /// <summary>
    /// Handles CheckedChanged events on the data set checkboxes.  
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void DataSetCheckBox_CheckedChanged( object sender, EventArgs e )
    {
        // Re-reads the full checked set on every change rather than using only the box that
        // changed.
        var selectedDataSets = flowLayoutPanelDataSets
                               .Controls
                               .OfType<CheckBox>()
                               .Where( x => x.Checked )
                               .Select( x => model.Data[ (int) x.Tag ] );

        // check for existence of Metabolites
        var noParentCompartments = model.GetTopologies( selectedDataSets )
                                        .All( x => x.ParentCompartments.All( y => !y.HasMetabolites ) );
        // Shares the same checked set, so the warning follows every data set check change.
        UpdatePrimaryMetaboliteWarning();

        // Overwrites the value set in ShowDialog. With no data set checked, All over an empty set
        // is true, so this becomes false.
        TopologyHasMetabolites = !noParentCompartments;
        // NAFTA can be used only when no checked data set has metabolites, the guideline mode is
        // Epa or FocusEpa and the study mode is default. Disabling it here does not uncheck it.
        naftaCheckBox.Enabled = noParentCompartments && ( CAKEConfigurationManager.ApplicationConfiguration.ApplicationMode is KineticsGuidelines.Epa or KineticsGuidelines.FocusEpa )
                                && model.StudyOptions.StudyMode == StudyMode.Default;
    }

    /// <summary>
    ///     Recalculates the number of fits, calculated as (Model Count x DataSet Count), then displays the result in the UI.
    /// </summary>
    private void RecalculateFitNumber()
    {
        // calculate the number of selected model types
        var modelsLength = 0;
        var datasetsLength = 0;
        // Cast assumes every child of both panels is a CheckBox; a checked NAFTA box counts as one
        // model here.
        modelsLength += flowLayoutPanelModels.Controls
                                             .Cast<CheckBox>()
                                             .Count( cb => cb.Checked );

        // calculate the number of selected data sets
        datasetsLength += flowLayoutPanelDataSets.Controls
                                                 .Cast<CheckBox>()
                                                 .Count( cb => cb.Checked );

        // calculate the number of fits, display the result
        var totalSelected = modelsLength * datasetsLength;
        totalFits.Text = $@"Total fits: {totalSelected}";
        // Start needs both its entry state and at least one model and one data set checked.
        startButton.Enabled = baseStartEnabled && totalSelected > 0;
    }

    /// <summary>
    /// Returns parent compartment indices of the checked model boxes, without the NAFTA box.
    /// Disabled boxes are unchecked, so they never appear.
    /// </summary>
    public IList<int> GetModelTypes() =>
        flowLayoutPanelModels.Controls.OfType<CheckBox>()
                             .Where( x => x != naftaCheckBox && x.Checked )
                             .Select( x => (int)x.Tag )
                             .ToList();

    /// <summary>
    /// Returns indices into model.Data for the checked data set boxes.
    /// </summary>
    public IList<int> GetDataSets() =>
        flowLayoutPanelDataSets.Controls.OfType<CheckBox>()
                               .Where( x => x.Checked )
                               .Select( x => (int)x.Tag )
                               .ToList();

    #endregion

    #region UI event handlers

    /// <summary>
    ///     Enables refitting data sets/model combos already fit if checked, otherwise disables them if unchecked.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void KeepExisting_CheckedChanged( object sender, EventArgs e )
    {
        // RerunDuplicates already ANDs with KeepExisting; this only greys out the box so its
        // checked state is kept but not applied.
        rerunDuplicates.Enabled = keepExisting.Checked;
    }

    /// <summary>
    ///     Checks to see if the user is hovering over a control in the Data Sets or Parent models group to display a tooltip if necessary.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TimerEventProcessor( object sender, EventArgs e )
    {
        // Converts the cursor's screen position into each panel's client coordinates, so each
        // panel can be asked for the child under it.
        var modelsPanelClientPoint = flowLayoutPanelModels.PointToClient( Cursor.Position );
        var dataSetsPanelClientPoint = flowLayoutPanelDataSets.PointToClient( Cursor.Position );

        // The models panel is tested first. Staying on the same box adds one interval; moving to a
        // new box restarts the count and hides any tooltip.
        if ( flowLayoutPanelModels.GetChildAtPoint( modelsPanelClientPoint ) is CheckBox checkBoxAtPoint )
        {
            if ( checkBoxAtPoint == hoveredControl )
            {
                controlHoveredTime += hoverTimer.Interval;
            }
            else
            {
                controlHoveredTime = 0;
                hoveredControl = checkBoxAtPoint;
                HideToolTip();
            }

            // Below the threshold the tooltip is hidden each tick; above it, it is shown at the
            // cursor in form coordinates.
            if ( controlHoveredTime > ParentModelGroupToolTipHoverThreshold )
            {
                DisplayParentModelsToolTip( checkBoxAtPoint, PointToClient( Cursor.Position ) );
            }
            else
            {
                HideToolTip();
            }
        }
        else if ( flowLayoutPanelDataSets.GetChildAtPoint( dataSetsPanelClientPoint ) is CheckBox dataSetCheckBoxAtPoint )
        {
            // Same hover counting as for models, sharing hoveredControl, so moving between the
            // panels restarts the count.
            if ( dataSetCheckBoxAtPoint == hoveredControl )
            {
                controlHoveredTime += hoverTimer.Interval;
            }
            else
            {
                controlHoveredTime = 0;
                hoveredControl = dataSetCheckBoxAtPoint;
                HideToolTip();
            }

            // Data set tooltips use the same 500 ms threshold as the parent models.
            if ( controlHoveredTime > ParentModelGroupToolTipHoverThreshold )
            {
                DisplayDataSetsToolTip( dataSetCheckBoxAtPoint, PointToClient( Cursor.Position ) );
            }
            else
            {
                HideToolTip();
            }
        }
        else // hiding tooltip
        {
            // The cursor is over neither panel's check boxes, so the count and the hovered box are
            // reset.
            controlHoveredTime = 0;
            hoveredControl = null;
            HideToolTip();
        }
    }

    /// <summary>
    ///     Determines whether to display a tooltip for a CheckBox in the Parent Models group based on the hovered control.
    /// </summary>
    /// <param name="control"></param>
    /// <param name="point"></param>
    private void DisplayParentModelsToolTip( Control control, Point point )
    {
        // Only boxes from the models panel are accepted; any other control throws.
        if ( control.Parent != flowLayoutPanelModels )
        {
            throw new ArgumentException( "The control must be a member of the ParentModels group.", nameof( control ) );
        }

        // NAFTA messages by priority: enabled shows the description, then Focus/Icama mode, then
        // metabolites; any other disabled state throws.
        if ( control == naftaCheckBox )
        {
            if ( control.Enabled )
            {
                DisplayToolTip( UIStrings.NaftaProcessDescription, point );
            }
            else if ( CAKEConfigurationManager.ApplicationConfiguration.ApplicationMode == KineticsGuidelines.Focus
                      || CAKEConfigurationManager.ApplicationConfiguration.ApplicationMode == KineticsGuidelines.Icama )
            {
                DisplayToolTip( UIStrings.OnlyAvailableUnderEPA, point );
            }
            else if ( TopologyHasMetabolites )
            {
                DisplayToolTip( UIStrings.OnlyAvailableWithoutMetabolites, point );
            }
            else
            {
                throw new InvalidOperationException( "Unknown case encountered: the NAFTA checkbox control should be disabled only if using FOCUS or ICAMA mode or the topology selected has metabolites enabled." );
            }
        }
        else if ( modifiedModelCheckBoxes.Contains( control ) && !control.Enabled )
        {
            var text = $"Modified Water-Sediment models can only be used when the system parameters are fully determined.  " +
                       $"Check the parameters tab.";
            DisplayToolTip( text, point );
        }
        else if ( !control.Enabled )
        {
            // Other disabled model boxes were disabled by the guideline mode, so the message names
            // the mode in which the model is available.
            var text = CAKEConfigurationManager.ApplicationConfiguration.ApplicationMode == KineticsGuidelines.Focus
                       || CAKEConfigurationManager.ApplicationConfiguration.ApplicationMode == KineticsGuidelines.Icama
                ? UIStrings.OnlyAvailableUnderEPA
                : UIStrings.OnlyAvailableUnderFOCUSAndICAMA;
            DisplayToolTip( text, point );
        }
        else
        {
            // Enabled model boxes have no tooltip.
            HideToolTip();
        }
    }

    /// <summary>
    ///     Determines whether to display a tooltip for a data set CheckBox.
    /// </summary>
    /// <param name="control"></param>
    /// <param name="point"></param>
    private void DisplayDataSetsToolTip( Control control, Point point )
    {
        // Data set boxes are disabled only by NaftaCheckBox_CheckedChanged, so the message always
        // concerns NAFTA; enabled boxes show nothing.
        if ( !control.Enabled )
        {
            var text = $"Only datasets with parent-only topologies can be fitted with the \"NAFTA Process\"";
            DisplayToolTip( text, point );
        }
    }


    /// <summary>
    ///     Hides the tooltip control.
    /// </summary>
    private void HideToolTip()
    {
        // Clearing the flag lets the next DisplayToolTip call show again; the timer calls this on
        // every tick below the threshold.
        toolTipVisible = false;
        toolTip.Hide( this );
    }

    /// <summary>
    ///     Display a tooltip at the given location, at least once.
    /// </summary>
    /// <param name="text">Text to display.</param>
    /// <param name="location">Location to display the tooltip.</param>
    private void DisplayToolTip( string text, Point location )
    {
        // Shows once per hover. Once toolTip closes itself after 10 s, the flag stays set, so it
        // does not return until the hover moves to another box or leaves.
        if ( toolTipVisible )
        {
            return;
        }

        toolTipVisible = true;
        // Placed 30 px right and 40 px below the cursor point, in form client coordinates.
        toolTip.Show( text, this, location.X + 30, location.Y + 40, ParentModelGroupToolTipHoverDuration );
    }
    #endregion

    #region Designer

    private IContainer components;
    private TableLayoutPanel tableLayoutPanelTop;
    private GroupBox dataSets;
    private GroupBox ParentModels;
    private TableLayoutPanel tableLayoutPanelOuter;
    private Button cancelButton;
    private Button startButton;
    private Label totalFits;
    private CheckBox rerunDuplicates;
    private CheckBox keepExisting;
    private RadioButton ExtraSolverAlwaysRadioButton;
    private RadioButton ExtraSolverIfRequiredRadioButton;
    private RadioButton ExtraSolverNeverRadioButton;
    private Label ExtraSolverLabel;
    private Label MetaboliteModelWarningLabel;
    /// <summary>
    /// Interval set to 30 ms in InitializeComponent; TimerEventProcessor adds that interval per
    /// tick to measure hover time.
    /// </summary>
    private Timer hoverTimer;
    private TableLayoutPanel tableLayoutPanelBottom;
    private TableLayoutPanel tableLayoutPanelFitOptions;
    private TableLayoutPanel tableLayoutPanelExtraSolver;
    /// <summary>
    /// Holds the generated model check boxes and, in default mode, the NAFTA box.
    /// </summary>
    private FlowLayoutPanel flowLayoutPanelModels;
    /// <summary>
    /// Holds the generated data set check boxes; its 401 px maximum width caps the label
    /// truncation.
    /// </summary>
    private FlowLayoutPanel flowLayoutPanelDataSets;

    /// <summary>
    /// Builds the static layout: the outer table stacks the models, data sets and warning rows,
    /// then extra solver, fit options and buttons. It also sets If Required, Keep existing and
    /// Rerun as checked by default.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        tableLayoutPanelTop = new TableLayoutPanel();
        ParentModels = new GroupBox();
        flowLayoutPanelModels = new FlowLayoutPanel();
        MetaboliteModelWarningLabel = new Label();
        dataSets = new GroupBox();
        flowLayoutPanelDataSets = new FlowLayoutPanel();
        tableLayoutPanelOuter = new TableLayoutPanel();
        ExtraSolverLabel = new Label();
        tableLayoutPanelExtraSolver = new TableLayoutPanel();
        ExtraSolverNeverRadioButton = new RadioButton();
        ExtraSolverAlwaysRadioButton = new RadioButton();
        ExtraSolverIfRequiredRadioButton = new RadioButton();
        tableLayoutPanelFitOptions = new TableLayoutPanel();
        keepExisting = new CheckBox();
        rerunDuplicates = new CheckBox();
        tableLayoutPanelBottom = new TableLayoutPanel();
        startButton = new Button();
        cancelButton = new Button();
        totalFits = new Label();
        hoverTimer = new Timer( components );
        tableLayoutPanelTop.SuspendLayout();
        ParentModels.SuspendLayout();
        dataSets.SuspendLayout();
        tableLayoutPanelOuter.SuspendLayout();
        tableLayoutPanelExtraSolver.SuspendLayout();
        tableLayoutPanelFitOptions.SuspendLayout();
        tableLayoutPanelBottom.SuspendLayout();
        SuspendLayout();
        // 
        // tableLayoutPanelTop
        // 
        tableLayoutPanelTop.AutoSize = true;
        tableLayoutPanelTop.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        tableLayoutPanelTop.BackColor = SystemColors.Control;
        tableLayoutPanelTop.ColumnCount = 1;
        tableLayoutPanelTop.ColumnStyles.Add( new ColumnStyle( SizeType.Percent, 100F ) );
        tableLayoutPanelTop.Controls.Add( ParentModels, 0, 0 );
        tableLayoutPanelTop.Controls.Add( MetaboliteModelWarningLabel, 0, 2 );
        tableLayoutPanelTop.Controls.Add( dataSets, 0, 1 );
        tableLayoutPanelTop.Dock = DockStyle.Top;
        tableLayoutPanelTop.Location = new Point( 3, 3 );
        tableLayoutPanelTop.MinimumSize = new Size( 333, 123 );
        tableLayoutPanelTop.Name = "tableLayoutPanelTop";
        tableLayoutPanelTop.RowCount = 3;
        tableLayoutPanelTop.RowStyles.Add( new RowStyle() );
        tableLayoutPanelTop.RowStyles.Add( new RowStyle() );
        tableLayoutPanelTop.RowStyles.Add( new RowStyle() );
        tableLayoutPanelTop.Size = new Size( 413, 135 );
        tableLayoutPanelTop.TabIndex = 0;
        // 
        // ParentModels
        // 
        ParentModels.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        ParentModels.AutoSize = true;
        ParentModels.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        ParentModels.Controls.Add( flowLayoutPanelModels );
        ParentModels.Location = new Point( 3, 3 );
        ParentModels.MinimumSize = new Size( 150, 50 );
        ParentModels.Name = "ParentModels";
        ParentModels.Size = new Size( 407, 51 );
        ParentModels.TabIndex = 2;
        ParentModels.TabStop = false;
        ParentModels.Text = "Parent Models";
        // 
        // flowLayoutPanelModels
        // 
        flowLayoutPanelModels.AutoSize = true;
        flowLayoutPanelModels.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        flowLayoutPanelModels.BackColor = Color.Transparent;
        flowLayoutPanelModels.Dock = DockStyle.Top;
        flowLayoutPanelModels.Location = new Point( 3, 18 );
        flowLayoutPanelModels.MaximumSize = new Size( 401, 0 );
        flowLayoutPanelModels.MinimumSize = new Size( 401, 30 );
        flowLayoutPanelModels.Name = "flowLayoutPanelModels";
        flowLayoutPanelModels.Size = new Size( 401, 30 );
        flowLayoutPanelModels.TabIndex = 0;
        // 
        // MetaboliteModelWarningLabel
        // 
        MetaboliteModelWarningLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        MetaboliteModelWarningLabel.AutoSize = true;
        MetaboliteModelWarningLabel.ForeColor = Color.Red;
        MetaboliteModelWarningLabel.Location = new Point( 3, 114 );
        MetaboliteModelWarningLabel.Name = "MetaboliteModelWarningLabel";
        MetaboliteModelWarningLabel.Padding = new Padding( 4 );
        MetaboliteModelWarningLabel.Size = new Size( 407, 21 );
        MetaboliteModelWarningLabel.TabIndex = 4;
        MetaboliteModelWarningLabel.Text = "Warning: Primary metabolites are not all SFO";
        MetaboliteModelWarningLabel.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // dataSets
        // 
        dataSets.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        dataSets.AutoSize = true;
        dataSets.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        dataSets.Controls.Add( flowLayoutPanelDataSets );
        dataSets.Location = new Point( 3, 60 );
        dataSets.MinimumSize = new Size( 150, 50 );
        dataSets.Name = "dataSets";
        dataSets.Size = new Size( 407, 51 );
        dataSets.TabIndex = 3;
        dataSets.TabStop = false;
        dataSets.Text = "Data Sets";
        // 
        // flowLayoutPanelDataSets
        // 
        flowLayoutPanelDataSets.AutoSize = true;
        flowLayoutPanelDataSets.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        flowLayoutPanelDataSets.BackColor = Color.Transparent;
        flowLayoutPanelDataSets.Dock = DockStyle.Top;
        flowLayoutPanelDataSets.Location = new Point( 3, 18 );
        flowLayoutPanelDataSets.MaximumSize = new Size( 401, 0 );
        flowLayoutPanelDataSets.MinimumSize = new Size( 401, 30 );
        flowLayoutPanelDataSets.Name = "flowLayoutPanelDataSets";
        flowLayoutPanelDataSets.Size = new Size( 401, 30 );
        flowLayoutPanelDataSets.TabIndex = 0;
        // 
        // tableLayoutPanelOuter
        // 
        tableLayoutPanelOuter.AutoSize = true;
        tableLayoutPanelOuter.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        tableLayoutPanelOuter.ColumnCount = 1;
        tableLayoutPanelOuter.ColumnStyles.Add( new ColumnStyle( SizeType.Percent, 100F ) );
        tableLayoutPanelOuter.Controls.Add( tableLayoutPanelTop, 0, 0 );
        tableLayoutPanelOuter.Controls.Add( ExtraSolverLabel, 0, 1 );
        tableLayoutPanelOuter.Controls.Add( tableLayoutPanelExtraSolver, 0, 2 );
        tableLayoutPanelOuter.Controls.Add( tableLayoutPanelFitOptions, 0, 3 );
        tableLayoutPanelOuter.Controls.Add( tableLayoutPanelBottom, 0, 4 );
        tableLayoutPanelOuter.Dock = DockStyle.Top;
        tableLayoutPanelOuter.Location = new Point( 0, 0 );
        tableLayoutPanelOuter.Name = "tableLayoutPanelOuter";
        tableLayoutPanelOuter.RowCount = 5;
        tableLayoutPanelOuter.RowStyles.Add( new RowStyle() );
        tableLayoutPanelOuter.RowStyles.Add( new RowStyle( SizeType.Absolute, 20F ) );
        tableLayoutPanelOuter.RowStyles.Add( new RowStyle( SizeType.Absolute, 30F ) );
        tableLayoutPanelOuter.RowStyles.Add( new RowStyle( SizeType.Absolute, 30F ) );
        tableLayoutPanelOuter.RowStyles.Add( new RowStyle( SizeType.Absolute, 35F ) );
        tableLayoutPanelOuter.Size = new Size( 419, 256 );
        tableLayoutPanelOuter.TabIndex = 1;
        // 
        // ExtraSolverLabel
        // 
        ExtraSolverLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        ExtraSolverLabel.AutoSize = true;
        ExtraSolverLabel.Font = new Font( "Segoe UI", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0 );
        ExtraSolverLabel.Location = new Point( 3, 141 );
        ExtraSolverLabel.Name = "ExtraSolverLabel";
        ExtraSolverLabel.Padding = new Padding( 3, 0, 0, 0 );
        ExtraSolverLabel.Size = new Size( 413, 20 );
        ExtraSolverLabel.TabIndex = 5;
        ExtraSolverLabel.Text = "Use extra solver?";
        ExtraSolverLabel.TextAlign = ContentAlignment.BottomLeft;
        // 
        // tableLayoutPanelExtraSolver
        // 
        tableLayoutPanelExtraSolver.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        tableLayoutPanelExtraSolver.ColumnCount = 3;
        tableLayoutPanelExtraSolver.ColumnStyles.Add( new ColumnStyle( SizeType.Absolute, 70F ) );
        tableLayoutPanelExtraSolver.ColumnStyles.Add( new ColumnStyle( SizeType.Absolute, 95F ) );
        tableLayoutPanelExtraSolver.ColumnStyles.Add( new ColumnStyle( SizeType.Percent, 100F ) );
        tableLayoutPanelExtraSolver.Controls.Add( ExtraSolverNeverRadioButton, 0, 0 );
        tableLayoutPanelExtraSolver.Controls.Add( ExtraSolverAlwaysRadioButton, 2, 0 );
        tableLayoutPanelExtraSolver.Controls.Add( ExtraSolverIfRequiredRadioButton, 1, 0 );
        tableLayoutPanelExtraSolver.Location = new Point( 3, 164 );
        tableLayoutPanelExtraSolver.Name = "tableLayoutPanelExtraSolver";
        tableLayoutPanelExtraSolver.RowCount = 1;
        tableLayoutPanelExtraSolver.RowStyles.Add( new RowStyle( SizeType.Percent, 100F ) );
        tableLayoutPanelExtraSolver.Size = new Size( 413, 24 );
        tableLayoutPanelExtraSolver.TabIndex = 101;
        // 
        // ExtraSolverNeverRadioButton
        // 
        ExtraSolverNeverRadioButton.AutoSize = true;
        ExtraSolverNeverRadioButton.Location = new Point( 3, 3 );
        ExtraSolverNeverRadioButton.Name = "ExtraSolverNeverRadioButton";
        ExtraSolverNeverRadioButton.Padding = new Padding( 4, 0, 0, 0 );
        ExtraSolverNeverRadioButton.Size = new Size( 58, 17 );
        ExtraSolverNeverRadioButton.TabIndex = 6;
        ExtraSolverNeverRadioButton.Text = "Never";
        ExtraSolverNeverRadioButton.UseVisualStyleBackColor = true;
        // 
        // ExtraSolverAlwaysRadioButton
        // 
        ExtraSolverAlwaysRadioButton.AutoSize = true;
        ExtraSolverAlwaysRadioButton.Location = new Point( 168, 3 );
        ExtraSolverAlwaysRadioButton.Name = "ExtraSolverAlwaysRadioButton";
        ExtraSolverAlwaysRadioButton.Size = new Size( 147, 17 );
        ExtraSolverAlwaysRadioButton.TabIndex = 8;
        ExtraSolverAlwaysRadioButton.Text = "Always (where possible)";
        ExtraSolverAlwaysRadioButton.UseVisualStyleBackColor = true;
        // 
        // ExtraSolverIfRequiredRadioButton
        // 
        ExtraSolverIfRequiredRadioButton.AutoSize = true;
        ExtraSolverIfRequiredRadioButton.Checked = true;
        ExtraSolverIfRequiredRadioButton.Location = new Point( 73, 3 );
        ExtraSolverIfRequiredRadioButton.Name = "ExtraSolverIfRequiredRadioButton";
        ExtraSolverIfRequiredRadioButton.Size = new Size( 82, 17 );
        ExtraSolverIfRequiredRadioButton.TabIndex = 7;
        ExtraSolverIfRequiredRadioButton.TabStop = true;
        ExtraSolverIfRequiredRadioButton.Text = "If Required";
        ExtraSolverIfRequiredRadioButton.UseVisualStyleBackColor = true;
        // 
        // tableLayoutPanelFitOptions
        // 
        tableLayoutPanelFitOptions.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        tableLayoutPanelFitOptions.ColumnCount = 2;
        tableLayoutPanelFitOptions.ColumnStyles.Add( new ColumnStyle( SizeType.Absolute, 125F ) );
        tableLayoutPanelFitOptions.ColumnStyles.Add( new ColumnStyle( SizeType.Percent, 100F ) );
        tableLayoutPanelFitOptions.Controls.Add( keepExisting, 0, 0 );
        tableLayoutPanelFitOptions.Controls.Add( rerunDuplicates, 1, 0 );
        tableLayoutPanelFitOptions.Location = new Point( 3, 194 );
        tableLayoutPanelFitOptions.Name = "tableLayoutPanelFitOptions";
        tableLayoutPanelFitOptions.RowCount = 1;
        tableLayoutPanelFitOptions.RowStyles.Add( new RowStyle( SizeType.Percent, 100F ) );
        tableLayoutPanelFitOptions.Size = new Size( 413, 24 );
        tableLayoutPanelFitOptions.TabIndex = 102;
        // 
        // keepExisting
        // 
        keepExisting.AutoSize = true;
        keepExisting.Checked = true;
        keepExisting.CheckState = CheckState.Checked;
        keepExisting.Location = new Point( 3, 3 );
        keepExisting.Name = "keepExisting";
        keepExisting.Padding = new Padding( 3, 0, 0, 0 );
        keepExisting.Size = new Size( 116, 17 );
        keepExisting.TabIndex = 0;
        keepExisting.Text = "&Keep existing fits";
        keepExisting.UseVisualStyleBackColor = true;
        keepExisting.CheckedChanged += KeepExisting_CheckedChanged;
        // 
        // rerunDuplicates
        // 
        rerunDuplicates.AutoSize = true;
        rerunDuplicates.Checked = true;
        rerunDuplicates.CheckState = CheckState.Checked;
        rerunDuplicates.Location = new Point( 128, 3 );
        rerunDuplicates.Name = "rerunDuplicates";
        rerunDuplicates.Size = new Size( 211, 17 );
        rerunDuplicates.TabIndex = 1;
        rerunDuplicates.Text = "&Rerun selected fits that exist already";
        rerunDuplicates.UseVisualStyleBackColor = true;
        // 
        // tableLayoutPanelBottom
        // 
        tableLayoutPanelBottom.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        tableLayoutPanelBottom.ColumnCount = 3;
        tableLayoutPanelBottom.ColumnStyles.Add( new ColumnStyle( SizeType.Percent, 100F ) );
        tableLayoutPanelBottom.ColumnStyles.Add( new ColumnStyle() );
        tableLayoutPanelBottom.ColumnStyles.Add( new ColumnStyle() );
        tableLayoutPanelBottom.Controls.Add( startButton, 1, 0 );
        tableLayoutPanelBottom.Controls.Add( cancelButton, 2, 0 );
        tableLayoutPanelBottom.Controls.Add( totalFits, 0, 0 );
        tableLayoutPanelBottom.Location = new Point( 3, 224 );
        tableLayoutPanelBottom.Name = "tableLayoutPanelBottom";
        tableLayoutPanelBottom.RowCount = 1;
        tableLayoutPanelBottom.RowStyles.Add( new RowStyle( SizeType.Percent, 100F ) );
        tableLayoutPanelBottom.Size = new Size( 413, 29 );
        tableLayoutPanelBottom.TabIndex = 103;
        // 
        // startButton
        // 
        startButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
        startButton.DialogResult = DialogResult.OK;
        startButton.Location = new Point( 256, 3 );
        startButton.Name = "startButton";
        startButton.Size = new Size( 74, 23 );
        startButton.TabIndex = 99;
        startButton.Text = "Start";
        startButton.UseVisualStyleBackColor = true;
        // 
        // cancelButton
        // 
        cancelButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
        cancelButton.DialogResult = DialogResult.Cancel;
        cancelButton.Location = new Point( 336, 3 );
        cancelButton.Name = "cancelButton";
        cancelButton.Size = new Size( 74, 23 );
        cancelButton.TabIndex = 100;
        cancelButton.Text = "Cancel";
        cancelButton.UseVisualStyleBackColor = true;
        // 
        // totalFits
        // 
        totalFits.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        totalFits.AutoSize = true;
        totalFits.Location = new Point( 3, 0 );
        totalFits.Name = "totalFits";
        totalFits.Size = new Size( 247, 29 );
        totalFits.TabIndex = 2;
        totalFits.Text = "Total Fits:";
        totalFits.TextAlign = ContentAlignment.MiddleLeft;
        // 
        // hoverTimer
        // 
        hoverTimer.Interval = 30;
        // 
        // FitControlForm
        // 
        AcceptButton = startButton;
        AutoScaleDimensions = new SizeF( 6F, 13F );
        AutoScaleMode = AutoScaleMode.Font;
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        CancelButton = cancelButton;
        ClientSize = new Size( 419, 311 );
        Controls.Add( tableLayoutPanelOuter );
        Font = new Font( "Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0 );
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        MinimumSize = new Size( 435, 295 );
        Name = "FitControlForm";
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.Manual;
        Text = "Fit Configuration";
        tableLayoutPanelTop.ResumeLayout( false );
        tableLayoutPanelTop.PerformLayout();
        ParentModels.ResumeLayout( false );
        ParentModels.PerformLayout();
        dataSets.ResumeLayout( false );
        dataSets.PerformLayout();
        tableLayoutPanelOuter.ResumeLayout( false );
        tableLayoutPanelOuter.PerformLayout();
        tableLayoutPanelExtraSolver.ResumeLayout( false );
        tableLayoutPanelExtraSolver.PerformLayout();
        tableLayoutPanelFitOptions.ResumeLayout( false );
        tableLayoutPanelFitOptions.PerformLayout();
        tableLayoutPanelBottom.ResumeLayout( false );
        tableLayoutPanelBottom.PerformLayout();
        ResumeLayout( false );
        PerformLayout();
    }

    #endregion
}
