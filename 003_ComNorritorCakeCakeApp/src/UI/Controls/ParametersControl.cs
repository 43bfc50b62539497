/*
 * Provides the parameter editor: a parent grid whose rows depend on the chosen kinetic model type,
 * a metabolite grid bound to the parameter bindings, and an SFO/DFOP choice for each of A1, B1, C1
 * and D1. The constructor builds the controls, fills the model list and wires the grid handlers.
 * The control reads data only after Initialise has supplied the main form, data model and
 * bindings; earlier calls such as the combo box change event are skipped by the null check on
 * bindings. Enabled changes driven by the bindings store and restore each metabolite's choice.
 * Cell formatting and box painting read the shared fit options and colour scheme on every repaint.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Com.Norritor.Cake.CakeApp.DataBinding;
using Com.Norritor.Cake.CakeApp.Model;
using Com.Norritor.Cake.CakeApp.UI.Forms;
using Com.Norritor.Cake.CakeApp.Utilities;

namespace Com.Norritor.Cake.CakeApp.UI.Controls;

public class ParametersControl : UserControl
{
    /// <summary>
    /// The SFO button of each metabolite panel, in A1 to D1 order; ModelPanel_EnabledChanged finds
    /// a panel's button by searching this list for the one inside that panel's table.
    /// </summary>
    private readonly IEnumerable<RadioButton> sfoRadioButtons;
    /// <summary>
    /// Keyed by the SFO buttons: true if SFO was checked when a panel was last disabled. It starts
    /// from the designer state, which is all true, and re-enabling a panel restores SFO or DFOP
    /// from it.
    /// </summary>
    private readonly Dictionary<RadioButton, bool> sfoCheckStateBeforeDisabling;
    private readonly IEnumerable<RadioButton> dfopRadioButtons;
    /// <summary>
    /// One ToolTip per metabolite panel, so RemoveAll on one panel's instance leaves the other
    /// panels' tips in place.
    /// </summary>
    private readonly Dictionary<Panel, ToolTip> disabledPanelToolTips = new();

    /// <summary>
    /// Set by Initialise; until then these three are null.
    /// </summary>
    private DataModel model;
    private UiBindings bindings;
    private MainForm parentForm;

    private IContainer components;
    private GroupBox MetaboliteModelsGroup;
    private Panel C1ModelPanel;
    private RadioButton C1DfopRadioButton;
    private RadioButton C1SfoRadioButton;
    private Panel A1ModelPanel;
    private RadioButton A1DfopRadioButton;
    private RadioButton A1SfoRadioButton;
    private Panel B1ModelPanel;
    private RadioButton B1DfopRadioButton;
    private RadioButton B1SfoRadioButton;
    private Label C1MetaboliteModelLabel;
    private Label B1MetaboliteModelLabel;
    private Label A1MetaboliteModelLabel;
    private GroupBox MetaboliteParameterGroup;
    private RescalingDataGridView metaboliteParameters;
    private GroupBox ParentParameterGroup;
    private ComboBox paramModelChoice;
    private Label paramModelLabel;
    private RescalingDataGridView parentParameters;
    private TableLayoutPanel tableLayoutPanelOuter;
    private TableLayoutPanel metaboliteModelsPanel;
    private Panel D1ModelPanel;
    private RadioButton D1DfopRadioButton;
    private RadioButton D1SfoRadioButton;
    private Label D1MetaboliteModelLabel;
    private TableLayoutPanel tableLayoutPanelParentParameters;
    private TableLayoutPanel tableLayoutPanelA1MetaboliteModels;
    private TableLayoutPanel tableLayoutPanelD1MetaboliteModels;
    private TableLayoutPanel tableLayoutPanelB1MetaboliteModels;
    private TableLayoutPanel tableLayoutPanelC1MetaboliteModels;

    /// <summary>
    /// Throws if the combo box has no selection. After the constructor's RefreshAvailableModelTypes
    /// call, there is always a selection unless no model type passed the filters.
    /// </summary>
    private ModelType SelectedModelType => ((ModelTypeComboBoxItem) paramModelChoice.SelectedItem).ModelType;

    public ParametersControl()
    {
        // Must run first: the lists and dictionaries below hold references to controls that this
        // call creates.
        InitializeComponent();

        // Replaces the designer's text items with ModelTypeComboBoxItem entries. This can raise
        // SelectedIndexChanged, and RefreshParentParameters ignores it because bindings is still
        // null.
        RefreshAvailableModelTypes();

        var toolTips = new List<ToolTip>();
        for (var i = 0; i < 4; i++)
        {
            // Tips stay up for 30000 ms and, with ShowAlways, also appear when the form is not
            // active.
            toolTips.Add(new ToolTip { AutoPopDelay = 30000, InitialDelay = 500, ReshowDelay = 200, ShowAlways = true });
        }
        disabledPanelToolTips.Add(A1ModelPanel, toolTips[0]);
        disabledPanelToolTips.Add(B1ModelPanel, toolTips[1]);
        disabledPanelToolTips.Add(C1ModelPanel, toolTips[2]);
        disabledPanelToolTips.Add(D1ModelPanel, toolTips[3]);

        sfoRadioButtons = new List<RadioButton> { A1SfoRadioButton, B1SfoRadioButton, C1SfoRadioButton, D1SfoRadioButton };
        // Captured after InitializeComponent, so all four entries start as true because the
        // designer checks every SFO button.
        sfoCheckStateBeforeDisabling = sfoRadioButtons.ToDictionary(x => x, x => x.Checked);
        dfopRadioButtons = new List<RadioButton> { A1DfopRadioButton, B1DfopRadioButton, C1DfopRadioButton, D1DfopRadioButton };

        // Hook up a handler that checks the child control corresponding to the position of the cursor
        // if it exists and is disabled, it will be initiated a ToopTip
        // This is based on https://stackoverflow.com/questions/12102642
        // It would be better if the control were actually disabled rather than fiddling around with all of this,
        // However, if a container is disabled then all its children are automatically disabled (and colour turned grey)
        metaboliteModelsPanel.MouseMove += MetaboliteModelsPanel_MouseMove;

        parentParameters.CellEndEdit += DataGridView_CellEndEdit;
        metaboliteParameters.CellEndEdit += DataGridView_CellEndEdit;

        parentParameters.KeyDown += DataGridView_KeyDown;
        metaboliteParameters.KeyDown += DataGridView_KeyDown;

        parentParameters.DataError += DataGridView_DataError;
        metaboliteParameters.DataError += DataGridView_DataError;
    }

    /// <summary>
    /// Replaces any columns with five fixed ones. Each DataPropertyName must match a property of
    /// the bound row items, and Parameters_CellFormatting tests the Name, InitialValue and Fixed
    /// column names, so renaming a column changes which cells it locks.
    /// </summary>
    public static void SetParameterGridProperties(DataGridView grid)
    {
        // Turned off before any data source is bound; otherwise the grid would add its own columns
        // for every property of the rows.
        grid.AutoGenerateColumns = false;

        grid.Columns.Clear();
        grid.Columns.Add(new DataGridViewTextBoxColumn
        {
                Name = "Name",
                HeaderText = "Name",
                DataPropertyName = "Name"
        });
        // The non-breaking space stops the header wrapping between its two words, since the header
        // style has WrapMode set to True.
        grid.Columns.Add(MakeNumericColumn("InitialValue", "Initial\u00A0Value"));
        grid.Columns.Add(new DataGridViewCheckBoxColumn
        {
                Name = "Fixed",
                HeaderText = "Fixed",
                DataPropertyName = "Fixed"
        });
        grid.Columns.Add(MakeNumericColumn("LowerLimit", "Lower\u00A0Limit"));
        grid.Columns.Add(MakeNumericColumn("UpperLimit", "Upper\u00A0Limit"));
        // Set after the columns exist: Mono throws when it sizes a grid that is still being built.
        grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
    }

    /// <summary>
    /// Rebuilds the parent grid's rows for the selected model type and the topology of the main
    /// form's selected data group. Before Initialise it does nothing, because bindings is null.
    /// </summary>
    public void RefreshParentParameters()
    {
        if (bindings != null)
        {
            IList<IModelParamBinding> p = ParameterPanelBindings.GetModelParameterSource(SelectedModelType,
                    model.GetTopology(parentForm.SelectedDataGroup));
            parentParameters.DataSource = p;
        }
    }

    /// <summary>
    /// Sets each metabolite's radio buttons from the parent compartment of the selected data group.
    /// A metabolite that is absent or uses SFO gets SFO, and any other model type gets DFOP. For
    /// example, if B1 uses DFOP and D1 is missing, B1Dfop and D1Sfo are checked.
    /// </summary>
    public void RefreshMetaboliteModelSelections()
    {
        Compartment parentCompartment = model.GetParentCompartment(parentForm.SelectedDataGroup);

        ModelType? a1ModelType = parentCompartment.Metabolites.FirstOrDefault(x => x.Name == "A1")?.Model.Type;
        ModelType? b1ModelType = parentCompartment.Metabolites.FirstOrDefault(x => x.Name == "B1")?.Model.Type;
        ModelType? c1ModelType = parentCompartment.Metabolites.FirstOrDefault(x => x.Name == "C1")?.Model.Type;
        ModelType? d1ModelType = parentCompartment.Metabolites.FirstOrDefault(x => x.Name == "D1")?.Model.Type;

        var a1ModelButton = (a1ModelType is null or ModelType.SFO) ? A1SfoRadioButton : A1DfopRadioButton;
        var b1ModelButton = (b1ModelType is null or ModelType.SFO) ? B1SfoRadioButton : B1DfopRadioButton;
        var c1ModelButton = (c1ModelType is null or ModelType.SFO) ? C1SfoRadioButton : C1DfopRadioButton;
        var d1ModelButton = (d1ModelType is null or ModelType.SFO) ? D1SfoRadioButton : D1DfopRadioButton;

        // Checking one button of a pair unchecks its sibling because both share a container. For a
        // DFOP button, this runs DfopRadioButton_CheckedChanged, which writes the value to the
        // binding.
        a1ModelButton.Checked = true;
        b1ModelButton.Checked = true;
        c1ModelButton.Checked = true;
        d1ModelButton.Checked = true;
    }

    /// <summary>
    /// Commits any cell being edited before repainting, so the repaint and the formatting handler
    /// see the committed value.
    /// </summary>
    public void RefreshDataGrids()
    {
        parentParameters.EndEdit();
        parentParameters.Refresh();

        metaboliteParameters.EndEdit();
        metaboliteParameters.Refresh();
    }

    /// <summary>
    /// Other cell types still commit when editing ends; only check boxes push their value to the
    /// row item at once.
    /// </summary>
    public void ParameterGrid_CurrentCellDirtyStateChanged(object sender, EventArgs e)
    {
        var dataGrid = (DataGridView) sender;
        if (dataGrid.CurrentCell is DataGridViewCheckBoxCell)
        {
            // Immediately commit changes to check boxes, see
            // https://stackoverflow.com/questions/16195498/obtaining-latest-value-in-datagridviewcellformattingeventhandler-after-a-checkbo
            dataGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }
    }

    /// <summary>
    /// Lists each ModelType that is a default study model and allowed by the active guidelines
    /// mode: EPA mode keeps only EPA models, Focus and Icama keep only FOCUS models, and any other
    /// mode applies just the first test. The previous selection is kept if it is still listed;
    /// otherwise the first entry is chosen, and First throws if nothing is listed.
    /// </summary>
    public void RefreshAvailableModelTypes()
    {
        // The null-conditional covers the first call, when the combo box holds only the designer's
        // text items and no selection.
        ModelType? selectedModelType = ((ModelTypeComboBoxItem) paramModelChoice.SelectedItem)?.ModelType;

        paramModelChoice.Items.Clear();

        KineticsGuidelines activeApplicationMode = CAKEConfigurationManager.ApplicationConfiguration.ApplicationMode;
        foreach (ModelType modelType in Enum.GetValues(typeof(ModelType)))
        {
            if (!ModelTypeHelper.IsDefaultStudyModel(modelType))
            {
                continue;
            }

            if (activeApplicationMode == KineticsGuidelines.Epa && !ModelTypeHelper.IsEpaModel(modelType))
            {
                continue;
            }

            // The pattern test binds before &&, so this reads as (mode is Focus or Icama) and the
            // model is not a FOCUS model.
            if (activeApplicationMode is KineticsGuidelines.Focus or KineticsGuidelines.Icama &&
                !ModelTypeHelper.IsFocusModel(modelType))
            {
                continue;
            }

            paramModelChoice.Items.Add(new ModelTypeComboBoxItem(modelType));
        }

        if (selectedModelType != null && paramModelChoice.Items.OfType<ModelTypeComboBoxItem>()
                    .Any(x => x.ModelType == selectedModelType))
        {
            paramModelChoice.SelectedItem = paramModelChoice.Items.OfType<ModelTypeComboBoxItem>()
                    .First(x => x.ModelType == selectedModelType);
        }
        else
        {
            paramModelChoice.SelectedItem = paramModelChoice.Items.OfType<ModelTypeComboBoxItem>().First();
        }
    }

    /// <summary>
    /// Checks the SFO or DFOP button for metabolite A1, B1, C1 or D1. For example, ("C1", DFOP)
    /// checks C1DfopRadioButton. Any other model type or metabolite name throws ArgumentException,
    /// and no button changes.
    /// </summary>
    public void SetPrimaryMetaboliteModelType(string metaboliteName, ModelType modelType)
    {
        if (modelType is not (ModelType.SFO or ModelType.DFOP))
        {
            throw new ArgumentException("Model type can only be set to either SFO or DFOP.", nameof(modelType));
        }

        RadioButton radioButtonToCheck = (metaboliteName, modelType == ModelType.DFOP) switch
        {
                ("A1", false) => A1SfoRadioButton,
                ("A1", true) => A1DfopRadioButton,
                ("B1", false) => B1SfoRadioButton,
                ("B1", true) => B1DfopRadioButton,
                ("C1", false) => C1SfoRadioButton,
                ("C1", true) => C1DfopRadioButton,
                ("D1", false) => D1SfoRadioButton,
                ("D1", true) => D1DfopRadioButton,
                (_, _) => throw new ArgumentException("The metabolite specified is not a primary metabolite.",
                        nameof(metaboliteName))
        };
        radioButtonToCheck.Checked = true;
    }

    /// <summary>
    /// Must be called once before the control shows data. Columns are configured before the
    /// metabolite DataSource binding is added, so bound rows use the fixed columns.
    /// </summary>
    internal void Initialise(MainForm initialParentForm, DataModel initialModel, UiBindings initialBindings)
    {
        // Assign basic references
        parentForm = initialParentForm;
        model = initialModel;
        bindings = initialBindings;

        // Configure tables
        SetParameterGridProperties(parentParameters);
        SetParameterGridProperties(metaboliteParameters);
        // Makes the first listed model type the selection; with bindings now set, a resulting
        // index change loads the parent grid.
        paramModelChoice.SelectedIndex = 0;

        // Bind metabolite data grid
        metaboliteParameters.DataBindings.Add("DataSource", bindings.ParameterPanelBindings,
                nameof(ParameterPanelBindings.MetaboliteParameters));

        // Binding events
        parentParameters.CurrentCellDirtyStateChanged += ParameterGrid_CurrentCellDirtyStateChanged;
        parentParameters.CellFormatting += Parameters_CellFormatting;

        metaboliteParameters.CurrentCellDirtyStateChanged += ParameterGrid_CurrentCellDirtyStateChanged;
        metaboliteParameters.CellFormatting += Parameters_CellFormatting;

        // Parameter read only
        parentParameters.DataBindings.Add("ReadOnly", bindings.FitRunnerBindings, nameof(FitRunnerBindings.Running));
        // While a fit is running, both grids become read-only through this binding;
        // DataGridView_KeyDown also checks that flag.
        metaboliteParameters.DataBindings.Add("ReadOnly", bindings.FitRunnerBindings, nameof(FitRunnerBindings.Running));

        // Metabolite model panel
        MetaboliteModelsGroup.DataBindings.Add("Enabled", bindings.DataPanelBindings,
                nameof(DataPanelBindings.Editable));

        // Added last, after MetaboliteModelsGroup's Enabled binding, so the panels' own Enabled
        // bindings are attached to a group whose state is already bound.
        SetUpMetaboliteModelBindings();
        bindings.ParameterPanelBindings.CompartmentModelChanged += ParameterPanelBindings_CompartmentModelChanged;
        bindings.ParameterPanelBindings.PropertyChanged += UpdateDataGroupColor;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Makes a plain text column whose name also serves as the bound property name.
    /// </summary>
    private static DataGridViewTextBoxColumn MakeNumericColumn(string name, string title)
    {
        return new DataGridViewTextBoxColumn
        {
                Name = name,
                HeaderText = title,
                DataPropertyName = name
        };
    }

    /// <summary>
    /// Delete or Backspace with no modifier key clears every selected writable cell whose value
    /// type is a Nullable&lt;T&gt;. For example, a cell typed double? is set to null, while a bool
    /// check box cell or a string Name cell is left as is, because GetUnderlyingType returns null
    /// for them.
    /// </summary>
    private static void DataGridView_KeyDown(object sender, KeyEventArgs e)
    {
        var dataGrid = (DataGridView) sender;
        if (dataGrid.ReadOnly)
        {
            return;
        }

        if (e.Modifiers != 0)
        {
            return;
        }

        if (e.KeyCode is Keys.Delete or Keys.Back)
        {
            foreach (DataGridViewCell cell in dataGrid.SelectedCells)
            {
                if (cell.ReadOnly)
                {
                    continue;
                }

                Type cellDataType = Nullable.GetUnderlyingType(cell.ValueType);
                if (cellDataType != null)
                {
                    // We have a parameter which can be set to null
                    cell.Value = null;
                }
            }
        }
    }

    /// <summary>
    /// Because this handler is attached and does not set ThrowException, the grid's default
    /// data-error dialog is not shown for conversion failures.
    /// </summary>
    private static void DataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
    {
        // Suppress any unhandled cancel exceptions from the grid
    }

    /// <summary>
    /// Repaints the whole grid after each edit, so CellFormatting re-evaluates locked cells for the
    /// new value.
    /// </summary>
    private static void DataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
    {
        var grid = (DataGridView) sender;
        grid.Refresh();
    }

    /// <summary>
    /// Each panel is enabled only while its metabolite is a primary metabolite, and each DFOP
    /// button is two-way bound to whether that metabolite has changed to DFOP.
    /// </summary>
    private void SetUpMetaboliteModelBindings()
    {
        A1ModelPanel.DataBindings.Add("Enabled", bindings.ParameterPanelBindings, nameof(ParameterPanelBindings.A1IsPrimaryMetabolite));
        B1ModelPanel.DataBindings.Add("Enabled", bindings.ParameterPanelBindings, nameof(ParameterPanelBindings.B1IsPrimaryMetabolite));
        C1ModelPanel.DataBindings.Add("Enabled", bindings.ParameterPanelBindings, nameof(ParameterPanelBindings.C1IsPrimaryMetabolite));
        D1ModelPanel.DataBindings.Add("Enabled", bindings.ParameterPanelBindings, nameof(ParameterPanelBindings.D1IsPrimaryMetabolite));

        A1DfopRadioButton.DataBindings.Add("Checked", bindings.ParameterPanelBindings, nameof(ParameterPanelBindings.A1IsChangedToDfop), true);
        B1DfopRadioButton.DataBindings.Add("Checked", bindings.ParameterPanelBindings, nameof(ParameterPanelBindings.B1IsChangedToDfop), true);
        C1DfopRadioButton.DataBindings.Add("Checked", bindings.ParameterPanelBindings, nameof(ParameterPanelBindings.C1IsChangedToDfop), true);
        D1DfopRadioButton.DataBindings.Add("Checked", bindings.ParameterPanelBindings, nameof(ParameterPanelBindings.D1IsChangedToDfop), true);
    }

    /// <summary>
    /// Runs on every cell paint, so the locked state follows the current fit options and model
    /// type. When automatic hockey-stick breakpoints are on and HS is selected, the tb row's
    /// InitialValue and Fixed cells are shown grey, read-only and labelled as automatic, while its
    /// limit cells stay editable. IORE rows k and N follow the same rule. Each row's DataBoundItem
    /// must be an IModelParamBinding.
    /// </summary>
    private void Parameters_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
    {
        var grid = (DataGridView) sender;

        DataGridViewCell cell = grid[e.ColumnIndex, e.RowIndex];

        var row = (IModelParamBinding) grid.Rows[e.RowIndex].DataBoundItem;
        bool isHockeyStickBreakpoint = model.FitOptions.UseAutomaticHockeyStickBreakPoint
                && SelectedModelType == ModelType.HS
                && row.Name.Equals(ModelParameterNames.tb, StringComparison.InvariantCulture);
        bool isIoreK = model.FitOptions.UseAutomaticIoreParameters
                       && SelectedModelType == ModelType.IORE
                       && row.Name.Equals(ModelParameterNames.k, StringComparison.InvariantCulture);
        bool isIoreN = model.FitOptions.UseAutomaticIoreParameters
                       && SelectedModelType == ModelType.IORE
                       && row.Name.Equals(ModelParameterNames.N, StringComparison.InvariantCulture);

        if ((isHockeyStickBreakpoint || isIoreK || isIoreN)
            && (
                    grid.Columns[e.ColumnIndex].Name.Equals("InitialValue", StringComparison.InvariantCulture)
                    || grid.Columns[e.ColumnIndex].Name.Equals("Fixed", StringComparison.InvariantCulture)
            )
        )
        {
            e.CellStyle.Format = UIStrings.Automatic;
            cell.ReadOnly = true;
            cell.ToolTipText = UIStrings.SetAutomatically;
            e.CellStyle.BackColor = Color.SlateGray;
        }
        else if (grid.Columns[e.ColumnIndex].Name.Equals("Name", StringComparison.InvariantCulture))
        {
            // Name cells stay read-only, and their tooltip is left as it was.
            cell.ReadOnly = true;
        }
        else
        {
            cell.ReadOnly = false;
            cell.ToolTipText = string.Empty;
        }
    }

    /// <summary>
    /// Reacts only to DataGroupColorScheme changes. The column headers of both grids take the
    /// scheme's table highlight colour, or SystemColors.Window when the scheme is null.
    /// </summary>
    private void UpdateDataGroupColor(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(ParameterPanelBindings.DataGroupColorScheme))
        {
            return;
        }

        Color headerBackColor = bindings.ParameterPanelBindings.DataGroupColorScheme != null
                ? bindings.ParameterPanelBindings.DataGroupColorScheme.TableHighlightColor
                : SystemColors.Window;

        parentParameters.ColumnHeadersDefaultCellStyle.BackColor = headerBackColor;
        // Without this, visual styles draw the headers and ignore the BackColor set above.
        parentParameters.EnableHeadersVisualStyles = false;
        parentParameters.Refresh();

        metaboliteParameters.ColumnHeadersDefaultCellStyle.BackColor = headerBackColor;
        metaboliteParameters.EnableHeadersVisualStyles = false;
        metaboliteParameters.Refresh();

        // Repaints the custom-drawn group box so its text and border pick up the new compartment
        // colour.
        MetaboliteModelsGroup.Refresh();
    }

    /// <summary>
    /// Paints the group box itself: it clears the background, draws the caption at Padding.Left,
    /// and draws a border whose top edge has a gap for the caption. The caption and border use the
    /// scheme's compartment fill colour, or black without a scheme.
    /// </summary>
    private void DrawMetaboliteModelGroupBox(object sender, PaintEventArgs e)
    {
        var box = (GroupBox) sender;
        if (box == null)
        {
            return;
        }

        using var textBrush = new SolidBrush(bindings?.ParameterPanelBindings?.DataGroupColorScheme?.CompartmentFillColor ?? Color.Black);
        using var borderBrush =
                new SolidBrush(bindings?.ParameterPanelBindings?.DataGroupColorScheme?.CompartmentFillColor ??
                               Color.Black);
        using var borderPen = new Pen(borderBrush);
        Graphics g = e.Graphics;

        // Moves the start of the box down 1/2 the height of the text.
        SizeF size = g.MeasureString(box.Text, box.Font);

        // For example, a caption 15 pixels high gives an offset of 7 after truncation, so the
        // border starts at Y+7 and is 8 pixels shorter. The -1 keeps the right and bottom lines
        // inside the client area.
        var rect = new Rectangle(box.ClientRectangle.X, box.ClientRectangle.Y + (int) (size.Height / 2),
                box.ClientRectangle.Width - 1, box.ClientRectangle.Height - (int) (size.Height / 2) - 1);

        // Clear text and border
        g.Clear(SystemColors.Window);

        // Insert the text
        g.DrawString(box.Text, box.Font, textBrush, box.Padding.Left, 0);

        // Main Border
        g.DrawLine(borderPen, rect.Location, new Point(rect.X, rect.Y + rect.Height));
        g.DrawLine(borderPen, new Point(rect.X + rect.Width, rect.Y), new Point(rect.X + rect.Width, rect.Y + rect.Height));
        g.DrawLine(borderPen, new Point(rect.X, rect.Y + rect.Height), new Point(rect.X + rect.Width, rect.Y + rect.Height));

        // Upper line needs more specific handling
        // It must flank the text and not overlay it
        g.DrawLine(borderPen, new Point(rect.X, rect.Y), new Point(rect.X + box.Padding.Left, rect.Y));
        // Resumes the top line after the measured caption width, leaving a gap from Padding.Left
        // to Padding.Left plus that width.
        g.DrawLine(borderPen, new Point(rect.X + box.Padding.Left + (int) size.Width, rect.Y), new Point(rect.X + rect.Width, rect.Y));
    }

    private void ParamModelChoice_SelectedIndexChanged(object sender, EventArgs e)
    {
        RefreshParentParameters();
    }

    /// <summary>
    /// Three cases, keyed on the panel's single TableLayoutPanel, which Single requires to exist
    /// exactly once. If the whole group is disabled, the SFO state is only recorded. If the panel
    /// is enabled, its tooltips are cleared and the recorded choice is restored. If the panel alone
    /// is disabled, tooltips are added, the SFO state is recorded and SFO is forced. For example,
    /// C1 set to DFOP and then disabled records false; when re-enabled, C1Dfop is checked again.
    /// </summary>
    private void ModelPanel_EnabledChanged(object sender, EventArgs e)
    {
        var compartmentModelPanel = (Panel) sender;

        // A disabled group also reports its child panels as disabled, so this test must come
        // before the panel's own Enabled state is checked.
        if (!MetaboliteModelsGroup.Enabled)
        {
            // GUI is disabled, only remember the current selection
            var dfopRadioButton =
                    sfoRadioButtons.First(x => compartmentModelPanel.Controls.OfType<TableLayoutPanel>().Single().Controls.Contains(x));
            sfoCheckStateBeforeDisabling[dfopRadioButton] = dfopRadioButton.Checked;
        }
        else if (compartmentModelPanel.Enabled)
        {
            ToolTip tt = disabledPanelToolTips[compartmentModelPanel];

            // Remove the tool tips for this control
            tt.RemoveAll();

            // Revert to the last selected option
            var sfoRadioButton =
                    sfoRadioButtons.First(x => compartmentModelPanel.Controls.OfType<TableLayoutPanel>().Single().Controls
                            .Contains(x));
            if (sfoCheckStateBeforeDisabling[sfoRadioButton])
            {
                sfoRadioButton.Checked = true;
            }
            else
            {
                dfopRadioButtons.First(x => compartmentModelPanel.Controls.OfType<TableLayoutPanel>().Single().Controls
                        .Contains(x)).Checked = true;
            }
        }
        else
        {
            ToolTip tt = disabledPanelToolTips[compartmentModelPanel];

            // Set tool tip for the panel
            tt.SetToolTip(compartmentModelPanel.Controls.OfType<TableLayoutPanel>().Single(), UIStrings.OnlyAvailableForPrimaryMetabolites);

            // Set tool tips for the controls in the panel
            foreach (Control controlInPanel in compartmentModelPanel.Controls.OfType<TableLayoutPanel>().Single().Controls
                             .OfType<Control>())
            {
                tt.SetToolTip(controlInPanel, UIStrings.OnlyAvailableForPrimaryMetabolites);
            }

            // Revert to SFO on disable
            var dfopRadioButton = sfoRadioButtons.First(x => compartmentModelPanel.Controls.OfType<TableLayoutPanel>().Single().Controls.Contains(x));
            sfoCheckStateBeforeDisabling[dfopRadioButton] = dfopRadioButton.Checked;
            dfopRadioButton.Checked = true;
        }
    }

    /// <summary>
    /// Finds the model panel under the cursor and, if it is disabled, sends a mouse-move message to
    /// the control under the cursor inside that panel's table, or to the table itself. The point is
    /// taken in the table's client coordinates. Areas between panels are not Panels, so they return
    /// null and are ignored.
    /// </summary>
    private void MetaboliteModelsPanel_MouseMove(object sender, MouseEventArgs e)
    {
        // Disabled controls get no mouse messages, so their tooltips would never appear; the panel
        // forwards WM_MOUSEMOVE to the control under the cursor instead. That message is sent with
        // Win32 SendMessage, so off Windows it is skipped.
        if (Environment.OSVersion.Platform != PlatformID.Win32NT)
        {
            return;
        }

        var point = metaboliteModelsPanel.PointToClient(Cursor.Position);
        var child = metaboliteModelsPanel.GetChildAtPoint(point) as Panel;
        if (child != null && !child.Enabled)
        {
            // Get a reference to the table and its global position on the screen
            TableLayoutPanel disabledCompartmentModelPanel =
                    child.Controls.OfType<TableLayoutPanel>().Single();
            var parentLocation = disabledCompartmentModelPanel.PointToClient(Cursor.Position);

            // Get a reference to the control under the cursor
            var grandChild = disabledCompartmentModelPanel.GetChildAtPoint(parentLocation);

            // If we get something back from that, fire off an appropriate event,
            // otherwise send it to the panel itself
            if (grandChild != null)
            {
                var lParam = new NativeMethods.NativePoint { x = parentLocation.X, y = parentLocation.Y };
                NativeMethods.SendMessageWithPointLParam(grandChild.Handle, NativeMethods.WM_MOUSEMOVE, 0, lParam);
            }
            else
            {
                var lParam = new NativeMethods.NativePoint { x = point.X, y = point.Y };
                NativeMethods.SendMessageWithPointLParam(disabledCompartmentModelPanel.Handle, NativeMethods.WM_MOUSEMOVE, 0, lParam);
            }
        }
    }

    /// <summary>
    /// Only DFOP buttons have this handler. Checking an SFO button unchecks its DFOP sibling, which
    /// still runs this code. WriteValue pushes the new state to the bound property at once rather
    /// than when focus is lost.
    /// </summary>
    private void DfopRadioButton_CheckedChanged(object sender, EventArgs e)
    {
        var radioButton = (RadioButton) sender;

        foreach (Binding binding in radioButton.DataBindings)
        {
            binding.WriteValue();
        }

        // Toggle rest of the radio buttons
        var modelTypePanel = (Panel) radioButton.Parent;
        // If a binding leaves both buttons unchecked, the other radio button in the container, the
        // SFO one, is checked so the pair is never empty.
        if (modelTypePanel.Controls.OfType<RadioButton>().All(x => !x.Checked))
        {
            RadioButton otherRadioButton = modelTypePanel.Controls.OfType<RadioButton>().FirstOrDefault(x => x != radioButton);
            if (otherRadioButton != null)
            {
                otherRadioButton.Checked = true;
            }
        }
    }

    private void ParameterPanelBindings_CompartmentModelChanged(object sender, CompartmentModelChangedEventArgs e)
    {
        // Any compartment model change marks the file as unsaved, and the metabolite grid lists
        // the parameters of the new model.
        bindings.FileBindings.IsDirty = true;
        // The change notification makes the DataSource binding from Initialise reload the
        // metabolite grid.
        bindings.ParameterPanelBindings.NotifyPropertyChanged(nameof(ParameterPanelBindings.MetaboliteParameters));
    }

    /// <summary>
    /// Passes the event with bindings and parentForm, which are still null if the control has not
    /// been initialised.
    /// </summary>
    private void DataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
    {
        DataGridViewCellDoubleClick.Handle(sender, e, bindings, parentForm);
    }

    /// <summary>
    /// Builds the layout. The outer table has rows of 30 percent, 70 percent and 70 absolute pixels
    /// for parent parameters, metabolite parameters and metabolite models. Each metabolite panel
    /// holds one table with the label, SFO and DFOP in columns 0 to 2. Only panels and DFOP buttons
    /// get event handlers here, and the combo box text items are replaced by the constructor.
    /// </summary>
    private void InitializeComponent()
    {
        DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
        DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
        DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
        DataGridViewCellStyle dataGridViewCellStyle4 = new DataGridViewCellStyle();
        MetaboliteModelsGroup = new GroupBox();
        metaboliteModelsPanel = new TableLayoutPanel();
        D1ModelPanel = new Panel();
        tableLayoutPanelD1MetaboliteModels = new TableLayoutPanel();
        D1MetaboliteModelLabel = new Label();
        D1DfopRadioButton = new RadioButton();
        D1SfoRadioButton = new RadioButton();
        B1ModelPanel = new Panel();
        tableLayoutPanelB1MetaboliteModels = new TableLayoutPanel();
        B1MetaboliteModelLabel = new Label();
        B1DfopRadioButton = new RadioButton();
        B1SfoRadioButton = new RadioButton();
        A1ModelPanel = new Panel();
        tableLayoutPanelA1MetaboliteModels = new TableLayoutPanel();
        A1MetaboliteModelLabel = new Label();
        A1DfopRadioButton = new RadioButton();
        A1SfoRadioButton = new RadioButton();
        C1ModelPanel = new Panel();
        tableLayoutPanelC1MetaboliteModels = new TableLayoutPanel();
        C1MetaboliteModelLabel = new Label();
        C1DfopRadioButton = new RadioButton();
        C1SfoRadioButton = new RadioButton();
        MetaboliteParameterGroup = new GroupBox();
        metaboliteParameters = new RescalingDataGridView();
        ParentParameterGroup = new GroupBox();
        tableLayoutPanelParentParameters = new TableLayoutPanel();
        paramModelLabel = new Label();
        parentParameters = new RescalingDataGridView();
        paramModelChoice = new ComboBox();
        tableLayoutPanelOuter = new TableLayoutPanel();
        MetaboliteModelsGroup.SuspendLayout();
        metaboliteModelsPanel.SuspendLayout();
        D1ModelPanel.SuspendLayout();
        tableLayoutPanelD1MetaboliteModels.SuspendLayout();
        B1ModelPanel.SuspendLayout();
        tableLayoutPanelB1MetaboliteModels.SuspendLayout();
        A1ModelPanel.SuspendLayout();
        tableLayoutPanelA1MetaboliteModels.SuspendLayout();
        C1ModelPanel.SuspendLayout();
        tableLayoutPanelC1MetaboliteModels.SuspendLayout();
        MetaboliteParameterGroup.SuspendLayout();
        ((ISupportInitialize) metaboliteParameters).BeginInit();
        ParentParameterGroup.SuspendLayout();
        tableLayoutPanelParentParameters.SuspendLayout();
        ((ISupportInitialize) parentParameters).BeginInit();
        tableLayoutPanelOuter.SuspendLayout();
        SuspendLayout();
        //
        // MetaboliteModelsGroup
        //
        MetaboliteModelsGroup.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        MetaboliteModelsGroup.Controls.Add(metaboliteModelsPanel);
        MetaboliteModelsGroup.Location = new Point(3, 485);
        MetaboliteModelsGroup.Name = "MetaboliteModelsGroup";
        MetaboliteModelsGroup.Size = new Size(644, 65);
        MetaboliteModelsGroup.TabIndex = 5;
        MetaboliteModelsGroup.TabStop = false;
        MetaboliteModelsGroup.Text = "Metabolite Models";
        MetaboliteModelsGroup.Paint += DrawMetaboliteModelGroupBox;
        //
        // metaboliteModelsPanel
        //
        metaboliteModelsPanel.ColumnCount = 4;
        metaboliteModelsPanel.ColumnStyles.Add(new ColumnStyle());
        metaboliteModelsPanel.ColumnStyles.Add(new ColumnStyle());
        metaboliteModelsPanel.ColumnStyles.Add(new ColumnStyle());
        metaboliteModelsPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        metaboliteModelsPanel.Controls.Add(D1ModelPanel, 3, 0);
        metaboliteModelsPanel.Controls.Add(B1ModelPanel, 1, 0);
        metaboliteModelsPanel.Controls.Add(A1ModelPanel, 0, 0);
        metaboliteModelsPanel.Controls.Add(C1ModelPanel, 2, 0);
        metaboliteModelsPanel.Dock = DockStyle.Fill;
        metaboliteModelsPanel.Location = new Point(3, 19);
        metaboliteModelsPanel.Name = "metaboliteModelsPanel";
        metaboliteModelsPanel.RowCount = 1;
        metaboliteModelsPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        metaboliteModelsPanel.Size = new Size(638, 43);
        metaboliteModelsPanel.TabIndex = 8;
        //
        // D1ModelPanel
        //
        D1ModelPanel.AutoSize = true;
        D1ModelPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        D1ModelPanel.Controls.Add(tableLayoutPanelD1MetaboliteModels);
        D1ModelPanel.Dock = DockStyle.Fill;
        D1ModelPanel.Location = new Point(449, 3);
        D1ModelPanel.Name = "D1ModelPanel";
        D1ModelPanel.Size = new Size(186, 37);
        D1ModelPanel.TabIndex = 7;
        D1ModelPanel.EnabledChanged += ModelPanel_EnabledChanged;
        //
        // tableLayoutPanelD1MetaboliteModels
        //
        tableLayoutPanelD1MetaboliteModels.AutoSize = true;
        tableLayoutPanelD1MetaboliteModels.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        tableLayoutPanelD1MetaboliteModels.ColumnCount = 3;
        tableLayoutPanelD1MetaboliteModels.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanelD1MetaboliteModels.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanelD1MetaboliteModels.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanelD1MetaboliteModels.Controls.Add(D1MetaboliteModelLabel, 0, 0);
        tableLayoutPanelD1MetaboliteModels.Controls.Add(D1DfopRadioButton, 2, 0);
        tableLayoutPanelD1MetaboliteModels.Controls.Add(D1SfoRadioButton, 1, 0);
        tableLayoutPanelD1MetaboliteModels.Dock = DockStyle.Fill;
        tableLayoutPanelD1MetaboliteModels.Location = new Point(0, 0);
        tableLayoutPanelD1MetaboliteModels.Name = "tableLayoutPanelD1MetaboliteModels";
        tableLayoutPanelD1MetaboliteModels.RowCount = 1;
        tableLayoutPanelD1MetaboliteModels.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        tableLayoutPanelD1MetaboliteModels.Size = new Size(186, 37);
        tableLayoutPanelD1MetaboliteModels.TabIndex = 6;
        //
        // D1MetaboliteModelLabel
        //
        D1MetaboliteModelLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        D1MetaboliteModelLabel.AutoSize = true;
        D1MetaboliteModelLabel.Location = new Point(3, 0);
        D1MetaboliteModelLabel.Name = "D1MetaboliteModelLabel";
        D1MetaboliteModelLabel.Size = new Size(24, 37);
        D1MetaboliteModelLabel.TabIndex = 5;
        D1MetaboliteModelLabel.Text = "D1:";
        D1MetaboliteModelLabel.TextAlign = ContentAlignment.MiddleLeft;
        //
        // D1DfopRadioButton
        //
        D1DfopRadioButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        D1DfopRadioButton.AutoSize = true;
        D1DfopRadioButton.Location = new Point(85, 3);
        D1DfopRadioButton.Name = "D1DfopRadioButton";
        D1DfopRadioButton.Size = new Size(98, 31);
        D1DfopRadioButton.TabIndex = 1;
        D1DfopRadioButton.Text = "DFOP";
        D1DfopRadioButton.UseVisualStyleBackColor = true;
        D1DfopRadioButton.CheckedChanged += DfopRadioButton_CheckedChanged;
        //
        // D1SfoRadioButton
        //
        D1SfoRadioButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        D1SfoRadioButton.AutoSize = true;
        D1SfoRadioButton.Checked = true;
        D1SfoRadioButton.Location = new Point(33, 3);
        D1SfoRadioButton.Name = "D1SfoRadioButton";
        D1SfoRadioButton.Size = new Size(46, 31);
        D1SfoRadioButton.TabIndex = 0;
        D1SfoRadioButton.TabStop = true;
        D1SfoRadioButton.Text = "SFO";
        D1SfoRadioButton.UseVisualStyleBackColor = true;
        //
        // B1ModelPanel
        //
        B1ModelPanel.AutoSize = true;
        B1ModelPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        B1ModelPanel.Controls.Add(tableLayoutPanelB1MetaboliteModels);
        B1ModelPanel.Dock = DockStyle.Fill;
        B1ModelPanel.Location = new Point(152, 3);
        B1ModelPanel.Name = "B1ModelPanel";
        B1ModelPanel.Size = new Size(142, 37);
        B1ModelPanel.TabIndex = 6;
        B1ModelPanel.EnabledChanged += ModelPanel_EnabledChanged;
        //
        // tableLayoutPanelB1MetaboliteModels
        //
        tableLayoutPanelB1MetaboliteModels.AutoSize = true;
        tableLayoutPanelB1MetaboliteModels.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        tableLayoutPanelB1MetaboliteModels.ColumnCount = 3;
        tableLayoutPanelB1MetaboliteModels.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanelB1MetaboliteModels.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanelB1MetaboliteModels.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanelB1MetaboliteModels.Controls.Add(B1MetaboliteModelLabel, 0, 0);
        tableLayoutPanelB1MetaboliteModels.Controls.Add(B1DfopRadioButton, 2, 0);
        tableLayoutPanelB1MetaboliteModels.Controls.Add(B1SfoRadioButton, 1, 0);
        tableLayoutPanelB1MetaboliteModels.Dock = DockStyle.Fill;
        tableLayoutPanelB1MetaboliteModels.Location = new Point(0, 0);
        tableLayoutPanelB1MetaboliteModels.Name = "tableLayoutPanelB1MetaboliteModels";
        tableLayoutPanelB1MetaboliteModels.RowCount = 1;
        tableLayoutPanelB1MetaboliteModels.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        tableLayoutPanelB1MetaboliteModels.Size = new Size(142, 37);
        tableLayoutPanelB1MetaboliteModels.TabIndex = 6;
        //
        // B1MetaboliteModelLabel
        //
        B1MetaboliteModelLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        B1MetaboliteModelLabel.AutoSize = true;
        B1MetaboliteModelLabel.Location = new Point(3, 0);
        B1MetaboliteModelLabel.Name = "B1MetaboliteModelLabel";
        B1MetaboliteModelLabel.Size = new Size(23, 37);
        B1MetaboliteModelLabel.TabIndex = 5;
        B1MetaboliteModelLabel.Text = "B1:";
        B1MetaboliteModelLabel.TextAlign = ContentAlignment.MiddleLeft;
        //
        // B1DfopRadioButton
        //
        B1DfopRadioButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        B1DfopRadioButton.AutoSize = true;
        B1DfopRadioButton.Location = new Point(84, 3);
        B1DfopRadioButton.Name = "B1DfopRadioButton";
        B1DfopRadioButton.Size = new Size(55, 31);
        B1DfopRadioButton.TabIndex = 1;
        B1DfopRadioButton.Text = "DFOP";
        B1DfopRadioButton.UseVisualStyleBackColor = true;
        B1DfopRadioButton.CheckedChanged += DfopRadioButton_CheckedChanged;
        //
        // B1SfoRadioButton
        //
        B1SfoRadioButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        B1SfoRadioButton.AutoSize = true;
        B1SfoRadioButton.Checked = true;
        B1SfoRadioButton.Location = new Point(32, 3);
        B1SfoRadioButton.Name = "B1SfoRadioButton";
        B1SfoRadioButton.Size = new Size(46, 31);
        B1SfoRadioButton.TabIndex = 0;
        B1SfoRadioButton.TabStop = true;
        B1SfoRadioButton.Text = "SFO";
        B1SfoRadioButton.UseVisualStyleBackColor = true;
        //
        // A1ModelPanel
        //
        A1ModelPanel.AutoSize = true;
        A1ModelPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        A1ModelPanel.Controls.Add(tableLayoutPanelA1MetaboliteModels);
        A1ModelPanel.Dock = DockStyle.Fill;
        A1ModelPanel.Location = new Point(3, 3);
        A1ModelPanel.Name = "A1ModelPanel";
        A1ModelPanel.Size = new Size(143, 37);
        A1ModelPanel.TabIndex = 5;
        A1ModelPanel.EnabledChanged += ModelPanel_EnabledChanged;
        //
        // tableLayoutPanelA1MetaboliteModels
        //
        tableLayoutPanelA1MetaboliteModels.AutoSize = true;
        tableLayoutPanelA1MetaboliteModels.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        tableLayoutPanelA1MetaboliteModels.ColumnCount = 3;
        tableLayoutPanelA1MetaboliteModels.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanelA1MetaboliteModels.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanelA1MetaboliteModels.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanelA1MetaboliteModels.Controls.Add(A1MetaboliteModelLabel, 0, 0);
        tableLayoutPanelA1MetaboliteModels.Controls.Add(A1DfopRadioButton, 2, 0);
        tableLayoutPanelA1MetaboliteModels.Controls.Add(A1SfoRadioButton, 1, 0);
        tableLayoutPanelA1MetaboliteModels.Dock = DockStyle.Fill;
        tableLayoutPanelA1MetaboliteModels.Location = new Point(0, 0);
        tableLayoutPanelA1MetaboliteModels.Name = "tableLayoutPanelA1MetaboliteModels";
        tableLayoutPanelA1MetaboliteModels.RowCount = 1;
        tableLayoutPanelA1MetaboliteModels.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        tableLayoutPanelA1MetaboliteModels.Size = new Size(143, 37);
        tableLayoutPanelA1MetaboliteModels.TabIndex = 2;
        //
        // A1MetaboliteModelLabel
        //
        A1MetaboliteModelLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        A1MetaboliteModelLabel.AutoSize = true;
        A1MetaboliteModelLabel.Location = new Point(3, 0);
        A1MetaboliteModelLabel.Name = "A1MetaboliteModelLabel";
        A1MetaboliteModelLabel.Size = new Size(24, 37);
        A1MetaboliteModelLabel.TabIndex = 0;
        A1MetaboliteModelLabel.Text = "A1:";
        A1MetaboliteModelLabel.TextAlign = ContentAlignment.MiddleLeft;
        //
        // A1DfopRadioButton
        //
        A1DfopRadioButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        A1DfopRadioButton.AutoSize = true;
        A1DfopRadioButton.Location = new Point(85, 3);
        A1DfopRadioButton.Name = "A1DfopRadioButton";
        A1DfopRadioButton.Size = new Size(55, 31);
        A1DfopRadioButton.TabIndex = 1;
        A1DfopRadioButton.Text = "DFOP";
        A1DfopRadioButton.UseVisualStyleBackColor = true;
        A1DfopRadioButton.CheckedChanged += DfopRadioButton_CheckedChanged;
        //
        // A1SfoRadioButton
        //
        A1SfoRadioButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        A1SfoRadioButton.AutoSize = true;
        A1SfoRadioButton.Checked = true;
        A1SfoRadioButton.Location = new Point(33, 3);
        A1SfoRadioButton.Name = "A1SfoRadioButton";
        A1SfoRadioButton.Size = new Size(46, 31);
        A1SfoRadioButton.TabIndex = 0;
        A1SfoRadioButton.TabStop = true;
        A1SfoRadioButton.Text = "SFO";
        A1SfoRadioButton.UseVisualStyleBackColor = true;
        //
        // C1ModelPanel
        //
        C1ModelPanel.AutoSize = true;
        C1ModelPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        C1ModelPanel.Controls.Add(tableLayoutPanelC1MetaboliteModels);
        C1ModelPanel.Dock = DockStyle.Fill;
        C1ModelPanel.Location = new Point(300, 3);
        C1ModelPanel.Name = "C1ModelPanel";
        C1ModelPanel.Size = new Size(143, 37);
        C1ModelPanel.TabIndex = 7;
        C1ModelPanel.EnabledChanged += ModelPanel_EnabledChanged;
        //
        // tableLayoutPanelC1MetaboliteModels
        //
        tableLayoutPanelC1MetaboliteModels.AutoSize = true;
        tableLayoutPanelC1MetaboliteModels.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        tableLayoutPanelC1MetaboliteModels.ColumnCount = 3;
        tableLayoutPanelC1MetaboliteModels.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanelC1MetaboliteModels.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanelC1MetaboliteModels.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanelC1MetaboliteModels.Controls.Add(C1MetaboliteModelLabel, 0, 0);
        tableLayoutPanelC1MetaboliteModels.Controls.Add(C1DfopRadioButton, 2, 0);
        tableLayoutPanelC1MetaboliteModels.Controls.Add(C1SfoRadioButton, 1, 0);
        tableLayoutPanelC1MetaboliteModels.Dock = DockStyle.Fill;
        tableLayoutPanelC1MetaboliteModels.Location = new Point(0, 0);
        tableLayoutPanelC1MetaboliteModels.Name = "tableLayoutPanelC1MetaboliteModels";
        tableLayoutPanelC1MetaboliteModels.RowCount = 1;
        tableLayoutPanelC1MetaboliteModels.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        tableLayoutPanelC1MetaboliteModels.Size = new Size(143, 37);
        tableLayoutPanelC1MetaboliteModels.TabIndex = 7;
        //
        // C1MetaboliteModelLabel
        //
        C1MetaboliteModelLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        C1MetaboliteModelLabel.AutoSize = true;
        C1MetaboliteModelLabel.Location = new Point(3, 0);
        C1MetaboliteModelLabel.Name = "C1MetaboliteModelLabel";
        C1MetaboliteModelLabel.Size = new Size(24, 37);
        C1MetaboliteModelLabel.TabIndex = 6;
        C1MetaboliteModelLabel.Text = "C1:";
        C1MetaboliteModelLabel.TextAlign = ContentAlignment.MiddleLeft;
        //
        // C1DfopRadioButton
        //
        C1DfopRadioButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        C1DfopRadioButton.AutoSize = true;
        C1DfopRadioButton.Location = new Point(85, 3);
        C1DfopRadioButton.Name = "C1DfopRadioButton";
        C1DfopRadioButton.Size = new Size(55, 31);
        C1DfopRadioButton.TabIndex = 1;
        C1DfopRadioButton.Text = "DFOP";
        C1DfopRadioButton.UseVisualStyleBackColor = true;
        C1DfopRadioButton.CheckedChanged += DfopRadioButton_CheckedChanged;
        //
        // C1SfoRadioButton
        //
        C1SfoRadioButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        C1SfoRadioButton.AutoSize = true;
        C1SfoRadioButton.Checked = true;
        C1SfoRadioButton.Location = new Point(33, 3);
        C1SfoRadioButton.Name = "C1SfoRadioButton";
        C1SfoRadioButton.Size = new Size(46, 31);
        C1SfoRadioButton.TabIndex = 0;
        C1SfoRadioButton.TabStop = true;
        C1SfoRadioButton.Text = "SFO";
        C1SfoRadioButton.UseVisualStyleBackColor = true;
        //
        // MetaboliteParameterGroup
        //
        MetaboliteParameterGroup.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        MetaboliteParameterGroup.Controls.Add(metaboliteParameters);
        MetaboliteParameterGroup.Location = new Point(3, 147);
        MetaboliteParameterGroup.Name = "MetaboliteParameterGroup";
        MetaboliteParameterGroup.Size = new Size(644, 332);
        MetaboliteParameterGroup.TabIndex = 4;
        MetaboliteParameterGroup.TabStop = false;
        MetaboliteParameterGroup.Text = "Metabolite Parameters";
        //
        // metaboliteParameters
        //
        dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
        dataGridViewCellStyle1.BackColor = SystemColors.Control;
        dataGridViewCellStyle1.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
        dataGridViewCellStyle1.ForeColor = SystemColors.WindowText;
        dataGridViewCellStyle1.SelectionBackColor = SystemColors.Highlight;
        dataGridViewCellStyle1.SelectionForeColor = SystemColors.HighlightText;
        dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
        metaboliteParameters.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
        metaboliteParameters.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
        dataGridViewCellStyle2.BackColor = SystemColors.Window;
        dataGridViewCellStyle2.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
        dataGridViewCellStyle2.ForeColor = SystemColors.ControlText;
        dataGridViewCellStyle2.SelectionBackColor = SystemColors.Highlight;
        dataGridViewCellStyle2.SelectionForeColor = SystemColors.HighlightText;
        dataGridViewCellStyle2.WrapMode = DataGridViewTriState.False;
        metaboliteParameters.DefaultCellStyle = dataGridViewCellStyle2;
        metaboliteParameters.Dock = DockStyle.Fill;
        metaboliteParameters.Location = new Point(3, 19);
        metaboliteParameters.Name = "metaboliteParameters";
        metaboliteParameters.Size = new Size(638, 310);
        metaboliteParameters.TabIndex = 0;
        metaboliteParameters.CellDoubleClick += DataGridView_CellDoubleClick;
        //
        // ParentParameterGroup
        //
        ParentParameterGroup.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        ParentParameterGroup.Controls.Add(tableLayoutPanelParentParameters);
        ParentParameterGroup.Location = new Point(3, 3);
        ParentParameterGroup.Name = "ParentParameterGroup";
        ParentParameterGroup.Size = new Size(644, 138);
        ParentParameterGroup.TabIndex = 3;
        ParentParameterGroup.TabStop = false;
        ParentParameterGroup.Text = "Parent Parameters";
        //
        // tableLayoutPanelParentParameters
        //
        tableLayoutPanelParentParameters.ColumnCount = 2;
        tableLayoutPanelParentParameters.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanelParentParameters.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        tableLayoutPanelParentParameters.Controls.Add(paramModelLabel, 0, 0);
        tableLayoutPanelParentParameters.Controls.Add(parentParameters, 0, 1);
        tableLayoutPanelParentParameters.Controls.Add(paramModelChoice, 1, 0);
        tableLayoutPanelParentParameters.Dock = DockStyle.Fill;
        tableLayoutPanelParentParameters.Location = new Point(3, 19);
        tableLayoutPanelParentParameters.Name = "tableLayoutPanelParentParameters";
        tableLayoutPanelParentParameters.RowCount = 2;
        tableLayoutPanelParentParameters.RowStyles.Add(new RowStyle(SizeType.Absolute, 28F));
        tableLayoutPanelParentParameters.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        tableLayoutPanelParentParameters.Size = new Size(638, 116);
        tableLayoutPanelParentParameters.TabIndex = 6;
        //
        // paramModelLabel
        //
        paramModelLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        paramModelLabel.AutoSize = true;
        paramModelLabel.Location = new Point(3, 0);
        paramModelLabel.Name = "paramModelLabel";
        paramModelLabel.Size = new Size(161, 28);
        paramModelLabel.TabIndex = 1;
        paramModelLabel.Text = "Parameters for parent &model:";
        paramModelLabel.TextAlign = ContentAlignment.MiddleLeft;
        //
        // parentParameters
        //
        parentParameters.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleLeft;
        dataGridViewCellStyle3.BackColor = SystemColors.Control;
        dataGridViewCellStyle3.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
        dataGridViewCellStyle3.ForeColor = SystemColors.WindowText;
        dataGridViewCellStyle3.SelectionBackColor = SystemColors.Highlight;
        dataGridViewCellStyle3.SelectionForeColor = SystemColors.HighlightText;
        dataGridViewCellStyle3.WrapMode = DataGridViewTriState.True;
        parentParameters.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle3;
        parentParameters.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        tableLayoutPanelParentParameters.SetColumnSpan(parentParameters, 2);
        dataGridViewCellStyle4.Alignment = DataGridViewContentAlignment.MiddleLeft;
        dataGridViewCellStyle4.BackColor = SystemColors.Window;
        dataGridViewCellStyle4.Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
        dataGridViewCellStyle4.ForeColor = SystemColors.ControlText;
        dataGridViewCellStyle4.SelectionBackColor = SystemColors.Highlight;
        dataGridViewCellStyle4.SelectionForeColor = SystemColors.HighlightText;
        dataGridViewCellStyle4.WrapMode = DataGridViewTriState.False;
        parentParameters.DefaultCellStyle = dataGridViewCellStyle4;
        parentParameters.Location = new Point(3, 31);
        parentParameters.Name = "parentParameters";
        parentParameters.Size = new Size(632, 82);
        parentParameters.TabIndex = 5;
        parentParameters.CellDoubleClick += DataGridView_CellDoubleClick;
        //
        // paramModelChoice
        //
        paramModelChoice.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        paramModelChoice.DropDownStyle = ComboBoxStyle.DropDownList;
        paramModelChoice.FlatStyle = FlatStyle.System;
        paramModelChoice.FormattingEnabled = true;
        paramModelChoice.Items.AddRange(new object[]
        {
                "Simple First Order (SFO)",
                "Dual First Order in Parallel (DFOP)",
                "Hockey Stick (HS)",
                "First Order Multiple Compartments (FOMC)",
                "Indeterminate Order Rate Equation (IORE)"
        });
        paramModelChoice.Location = new Point(170, 3);
        paramModelChoice.Name = "paramModelChoice";
        paramModelChoice.Size = new Size(465, 23);
        paramModelChoice.TabIndex = 2;
        paramModelChoice.SelectedIndexChanged += ParamModelChoice_SelectedIndexChanged;
        //
        // tableLayoutPanelOuter
        //
        tableLayoutPanelOuter.ColumnCount = 1;
        tableLayoutPanelOuter.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        tableLayoutPanelOuter.Controls.Add(ParentParameterGroup, 0, 0);
        tableLayoutPanelOuter.Controls.Add(MetaboliteModelsGroup, 0, 2);
        tableLayoutPanelOuter.Controls.Add(MetaboliteParameterGroup, 0, 1);
        tableLayoutPanelOuter.Dock = DockStyle.Fill;
        tableLayoutPanelOuter.Location = new Point(0, 0);
        tableLayoutPanelOuter.Name = "tableLayoutPanelOuter";
        tableLayoutPanelOuter.RowCount = 3;
        tableLayoutPanelOuter.RowStyles.Add(new RowStyle(SizeType.Percent, 30F));
        tableLayoutPanelOuter.RowStyles.Add(new RowStyle(SizeType.Percent, 70F));
        tableLayoutPanelOuter.RowStyles.Add(new RowStyle(SizeType.Absolute, 70F));
        tableLayoutPanelOuter.Size = new Size(650, 553);
        tableLayoutPanelOuter.TabIndex = 6;
        //
        // ParametersControl
        //
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(tableLayoutPanelOuter);
        Name = "ParametersControl";
        Size = new Size(650, 553);
        MetaboliteModelsGroup.ResumeLayout(false);
        metaboliteModelsPanel.ResumeLayout(false);
        metaboliteModelsPanel.PerformLayout();
        D1ModelPanel.ResumeLayout(false);
        D1ModelPanel.PerformLayout();
        tableLayoutPanelD1MetaboliteModels.ResumeLayout(false);
        tableLayoutPanelD1MetaboliteModels.PerformLayout();
        B1ModelPanel.ResumeLayout(false);
        B1ModelPanel.PerformLayout();
        tableLayoutPanelB1MetaboliteModels.ResumeLayout(false);
        tableLayoutPanelB1MetaboliteModels.PerformLayout();
        A1ModelPanel.ResumeLayout(false);
        A1ModelPanel.PerformLayout();
        tableLayoutPanelA1MetaboliteModels.ResumeLayout(false);
        tableLayoutPanelA1MetaboliteModels.PerformLayout();
        C1ModelPanel.ResumeLayout(false);
        C1ModelPanel.PerformLayout();
        tableLayoutPanelC1MetaboliteModels.ResumeLayout(false);
        tableLayoutPanelC1MetaboliteModels.PerformLayout();
        MetaboliteParameterGroup.ResumeLayout(false);
        ((ISupportInitialize) metaboliteParameters).EndInit();
        ParentParameterGroup.ResumeLayout(false);
        tableLayoutPanelParentParameters.ResumeLayout(false);
        tableLayoutPanelParentParameters.PerformLayout();
        ((ISupportInitialize) parentParameters).EndInit();
        tableLayoutPanelOuter.ResumeLayout(false);
        ResumeLayout(false);
    }
}
