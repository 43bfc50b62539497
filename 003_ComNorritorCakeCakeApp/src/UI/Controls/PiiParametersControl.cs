/*
 * Lets the user pick a kinetic model, edit that model's fit parameters in a grid, and enter six
 * system parameters whose derived values appear in read-only labels. The constructor builds the
 * controls, attaches the text-box validators and fills the model list. Initialise must run before
 * anything touches model, bindings or the grid, because those fields stay null until then. Leaving
 * any text box first runs a Validating handler that only sets or clears an error icon. It then
 * runs a Validated handler that writes all six boxes into model.SystemParameters, and on a real
 * change redraws the derived labels and marks the file dirty.
 */
using Com.Norritor.Cake.CakeApp.DataBinding;
using Com.Norritor.Cake.CakeApp.Model;
using Com.Norritor.Cake.CakeApp.Model.Reports;
using Com.Norritor.Cake.CakeApp.UI.Forms;
using System.ComponentModel;
using System.Globalization;

namespace Com.Norritor.Cake.CakeApp.UI.Controls {
    public partial class PiiParametersControl : UserControl {

        /// <summary>
        /// Number of rounded digits passed to StringFormatter.Num for every derived-value label.
        /// </summary>
        private const int PlaceholderRoundedDigits = 4;
        /// <summary>
        /// One provider serves all six input boxes, so each SetError call affects only the box it
        /// names; NeverBlink keeps the icon steady.
        /// </summary>
        private readonly ErrorProvider errorProvider;
        /// <summary>
        /// Zero initial delay lets the pore-water hint appear as soon as MouseHover fires.
        /// </summary>
        private readonly ToolTip textBoxPoreWaterVolToolTip = new() { InitialDelay = 0 };

        private DataModel model;
        private UiBindings bindings;
        private MainForm parentForm;
        /// <summary>
        /// Casts the current combo item, so it throws when nothing is selected;
        /// RefreshAvailableModelTypes always leaves a selection in place.
        /// </summary>
        private ModelType SelectedModelType => ((ModelTypeComboBoxItem)comboBoxParamModel.SelectedItem).ModelType;

        public PiiParametersControl() {
            // Must run first: every control field used below is created inside
            // InitializeComponent.
            InitializeComponent();

            errorProvider = new ErrorProvider {
                BlinkStyle = ErrorBlinkStyle.NeverBlink,
                ContainerControl = this
            };

            // None of the validators sets e.Cancel, so focus always moves on and the Validated
            // commit still runs even when an error icon is shown.
            textBoxSedMass.Validating += TextBox_ValidateRequiredPositive;
            textBoxVRatio.Validating += TextBox_ValidateRequiredPositive;
            textBoxWaterColVol.Validating += TextBox_ValidateRequiredPositive;
            textBoxPoreWaterVol.Validating += TextBox_ValidateOptionalPositive;
            textBoxOrganicCarbonPercent.Validating += TextBox_ValidatePercent0To100;
            textBoxKocCE.Validating += TextBox_ValidateRequiredPositive;

            // Replaces the plain string items from the designer with ModelTypeComboBoxItem
            // objects, which the casts in SelectedModelType rely on. bindings is still null here,
            // so the selection change it causes leaves RefreshParameters doing nothing.
            this.RefreshAvailableModelTypes();

            rescalingDataGridViewOptimisedParameters.CellEndEdit += DataGridView_CellEndEdit;
            rescalingDataGridViewOptimisedParameters.KeyDown += DataGridView_KeyDown;
            rescalingDataGridViewOptimisedParameters.DataError += DataGridView_DataError;
        }

        /// <summary>
        /// Stores the shared model, bindings and parent form; every later handler that reads them
        /// assumes this has run once.
        /// </summary>
        internal void Initialise(MainForm initialParentForm, DataModel initialModel, UiBindings initialBindings) {
            this.Visible = false;

            parentForm = initialParentForm;
            model = initialModel;
            bindings = initialBindings;

            // Columns are defined before a model is selected, so the data source set through
            // RefreshParameters binds to known column names.
            SetParameterGridProperties(rescalingDataGridViewOptimisedParameters);

            // bindings is already set at this point, so a SelectedIndexChanged raised here can
            // load the grid through RefreshParameters.
            comboBoxParamModel.SelectedIndex = 0;
            rescalingDataGridViewOptimisedParameters.CurrentCellDirtyStateChanged += ParameterGrid_CurrentCellDirtyStateChanged;
            rescalingDataGridViewOptimisedParameters.CellFormatting += Parameters_CellFormatting;

            // While a fit is running the whole grid becomes read-only, and DataGridView_KeyDown
            // checks that same flag before clearing cells.
            rescalingDataGridViewOptimisedParameters.DataBindings.Add("ReadOnly", bindings.FitRunnerBindings, nameof(bindings.FitRunnerBindings.Running));

            bindings.ParameterPanelBindings.CompartmentModelChanged += ParameterPanelBindings_CompartmentModelChanged;

            // Unlike ReloadSystemParameters, this first fill shows zero values as "0" rather than
            // leaving the box empty.
            var sp = model?.SystemParameters;
            if (sp != null) {
                var ci = CultureInfo.CurrentCulture;
                textBoxSedMass.Text = sp.SedimentMass.ToString(ci);
                textBoxVRatio.Text = sp.ColumnSedRatio.ToString(ci);
                textBoxWaterColVol.Text = sp.WaterColumnVolume.ToString(ci);
                textBoxPoreWaterVol.Text = sp.IsWaterPoreVolumeProvided ? sp.WaterPoreVolume.ToString(ci) : string.Empty;
                textBoxOrganicCarbonPercent.Text = sp.OrganicCarbon.ToString(ci);
                textBoxKocCE.Text = sp.Koc.ToString(ci);
                RecalculateAndRenderCalculatedSystemParameters();
            }

            // The handlers are attached after the boxes are filled. Each one commits all six boxes
            // together, so leaving any single box re-reads the others too.
            textBoxSedMass.Validated += (_, _) => { CommitSystemParameterInputs(); };
            textBoxVRatio.Validated += (_, _) => { CommitSystemParameterInputs(); };
            textBoxWaterColVol.Validated += (_, _) => { CommitSystemParameterInputs(); };
            textBoxPoreWaterVol.Validated += (_, _) => { CommitSystemParameterInputs(); };
            textBoxOrganicCarbonPercent.Validated += (_, _) => { CommitSystemParameterInputs(); };
            textBoxKocCE.Validated += (_, _) => { CommitSystemParameterInputs(); };
        }

        /// <summary>
        /// Redrawing and setting the dirty flag happen only when UpdateSystemParametersFromUi
        /// reports a change. Tabbing through boxes without editing them therefore leaves the file
        /// clean.
        /// </summary>
        internal void CommitSystemParameterInputs() {
            if (UpdateSystemParametersFromUi()) {
                RecalculateAndRenderCalculatedSystemParameters();
                bindings.FileBindings.IsDirty = true;
            }
        }

        /// <summary>
        /// Returns false without touching anything when no model is loaded. Otherwise it writes all
        /// six values every time and returns whether any value moved.
        /// </summary>
        private bool UpdateSystemParametersFromUi() {
            if (model == null) {
                return false;
            }

            // A missing SystemParameters counts as all zeros with no pore volume. Entering zeros
            // into a new model therefore reports no change.
            double oldMass = model.SystemParameters?.SedimentMass ?? 0;
            double oldRatio = model.SystemParameters?.ColumnSedRatio ?? 0;
            double oldWater = model.SystemParameters?.WaterColumnVolume ?? 0;
            bool oldPorePresent = model.SystemParameters?.IsWaterPoreVolumeProvided ?? false;
            double oldPore = model.SystemParameters?.WaterPoreVolume ?? 0;
            double oldOc = model.SystemParameters?.OrganicCarbon ?? 0;
            double oldKoc = model.SystemParameters?.Koc ?? 0;

            double newMass = ParseOrZero(textBoxSedMass.Text);
            double newRatio = ParseOrZero(textBoxVRatio.Text);
            double newWater = ParseOrZero(textBoxWaterColVol.Text);
            var poreText = textBoxPoreWaterVol.Text?.Trim();
            var newPorePresent = !string.IsNullOrWhiteSpace(poreText);
            // An empty pore-water box means "not provided" and is stored as NaN. The presence flag
            // is compared separately, so clearing a box that held 0 still counts as a change.
            double newPore = newPorePresent ? ParseOrZero(poreText) : double.NaN;
            double newOc = ParseOrZero(textBoxOrganicCarbonPercent.Text);
            double newKoc = ParseOrZero(textBoxKocCE.Text);

            // A difference involving NaN is never > 1e-12, so the pore-volume comparison decides
            // nothing when either side is absent; the presence flag covers that case. Example: old
            // absent and new blank gives no change, while old 5 and new 5.0000001 gives a change.
            bool changed =
                Math.Abs(oldMass - newMass) > 1e-12 ||
                Math.Abs(oldRatio - newRatio) > 1e-12 ||
                Math.Abs(oldWater - newWater) > 1e-12 ||
                oldPorePresent != newPorePresent ||
                Math.Abs(oldPore - newPore) > 1e-12 ||
                Math.Abs(oldOc - newOc) > 1e-12 ||
                Math.Abs(oldKoc - newKoc) > 1e-12;

            // The existing instance is updated in place when there is one; a new one is created
            // only when the model had none.
            var sp = model.SystemParameters ?? new Model.SystemParameters();
            sp.SedimentMass = newMass;
            sp.ColumnSedRatio = newRatio;
            sp.WaterColumnVolume = newWater;
            sp.WaterPoreVolume = newPore;
            sp.OrganicCarbon = newOc;
            sp.Koc = newKoc;
            model.SystemParameters = sp;
            return changed;
        }


        /// <summary>
        /// Blank text and unparseable text both become 0. Unlike TryParseFiniteDouble, this
        /// performs no NaN or infinity check.
        /// </summary>
        private static double ParseOrZero(string s) {
            if (string.IsNullOrWhiteSpace(s)) {
                return 0d;
            }

            const System.Globalization.NumberStyles styles =
                System.Globalization.NumberStyles.AllowLeadingWhite |
                System.Globalization.NumberStyles.AllowTrailingWhite |
                System.Globalization.NumberStyles.AllowLeadingSign |
                System.Globalization.NumberStyles.AllowDecimalPoint |
                System.Globalization.NumberStyles.AllowThousands |
                System.Globalization.NumberStyles.AllowExponent;

            // The current culture is used, with group separators allowed. In en-US, "1,5" parses
            // as 15, while in de-DE it parses as 1.5.
            return double.TryParse(s.Trim(), styles, System.Globalization.CultureInfo.CurrentCulture, out double v)
                ? v
                : 0d;
        }

        /// <summary>
        /// Only reads the derived properties of SystemParameters and formats them. Missing values
        /// are rendered as the NotDetermined marker, and no input box is touched.
        /// </summary>
        private void RecalculateAndRenderCalculatedSystemParameters() {
            if (model?.SystemParameters == null) {
                return;
            }

            var sp = model.SystemParameters;
            var ci = CultureInfo.CurrentCulture;
            labelSedVolValue.Text = ReplaceRtfUnicodeInfinity(
                StringFormatter.Num(sp.Vsed, ci, PlaceholderRoundedDigits, MissingValueType.NotDetermined));
            labelDryBulkDensityValue.Text = ReplaceRtfUnicodeInfinity(
                StringFormatter.Num(sp.Rho, ci, PlaceholderRoundedDigits, MissingValueType.NotDetermined));
            labelVolWaterContentValue.Text = ReplaceRtfUnicodeInfinity(
                StringFormatter.Num(sp.Theta, ci, PlaceholderRoundedDigits, MissingValueType.NotDetermined));
            labelKdCEValue.Text = ReplaceRtfUnicodeInfinity(
                StringFormatter.Num(sp.Kd, ci, PlaceholderRoundedDigits, MissingValueType.NotDetermined));
            labelBetaValue.Text = ReplaceRtfUnicodeInfinity(
                StringFormatter.Num(sp.Beta, ci, PlaceholderRoundedDigits, MissingValueType.NotDetermined));
            // The derived pore-water volume is not shown in the empty box: Mono's TextBox has no
            // PlaceholderText.
        }

        private static string ReplaceRtfUnicodeInfinity(string s) {
            if (string.IsNullOrEmpty(s)) {
                return s;
            }

            return s.Replace("\\u8734?", "∞").Replace("\\u8734", "∞");
        }

        /// <summary>
        /// Rebuilds the list, keeps the previous selection when it survives the filters, and
        /// otherwise falls back to the first entry. At least one model type must pass the filters,
        /// or First() throws.
        /// </summary>
        public void RefreshAvailableModelTypes() {
            ModelType? selectedType = ((ModelTypeComboBoxItem)comboBoxParamModel.SelectedItem)?.ModelType;
            comboBoxParamModel.Items.Clear();
            var guidelines = CAKEConfigurationManager.ApplicationConfiguration.ApplicationMode;
            // Only water-sediment study models are listed. Epa mode keeps only EPA models, Focus
            // and Icama modes keep only FOCUS models, and any other mode keeps them all.
            foreach (ModelType mt in Enum.GetValues(typeof(ModelType))) {
                if (!mt.IsWaterSedimentStudyModel()) continue;
                if (guidelines == KineticsGuidelines.Epa && !mt.IsEpaModel()) continue;
                if ((guidelines == KineticsGuidelines.Focus || guidelines == KineticsGuidelines.Icama) && !mt.IsFocusModel()) continue;
                comboBoxParamModel.Items.Add(new ModelTypeComboBoxItem(mt));
            }
            if (selectedType.HasValue && comboBoxParamModel.Items.OfType<ModelTypeComboBoxItem>().Any(x => x.ModelType == selectedType.Value))
                comboBoxParamModel.SelectedItem = comboBoxParamModel.Items.OfType<ModelTypeComboBoxItem>().First(x => x.ModelType == selectedType.Value);
            else
                comboBoxParamModel.SelectedItem = comboBoxParamModel.Items.OfType<ModelTypeComboBoxItem>().First();
        }

        /// <summary>
        /// Repainting after an edit makes CellFormatting run again, so read-only and "automatic"
        /// styling follows the new values.
        /// </summary>
        private static void DataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e) {
            var grid = (DataGridView)sender;
            grid.Refresh();
        }

        /// <summary>
        /// Delete or Backspace pressed with no modifier sets each selected editable cell to null,
        /// but only when the cell's value type is Nullable&lt;T&gt;. A double? limit is cleared,
        /// while a string Name cell or a plain bool cell is skipped.
        /// </summary>
        private static void DataGridView_KeyDown(object sender, KeyEventArgs e) {
            var grid = (DataGridView)sender;

            if (grid.ReadOnly) {
                return;
            }

            if (e.Modifiers == Keys.None) {
                if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back) {
                    foreach (DataGridViewCell cell in grid.SelectedCells)
                        if (!cell.ReadOnly &&
                            Nullable.GetUnderlyingType(cell.ValueType) != null) {
                            cell.Value = null;
                        }
                }
            }
        }

        /// <summary>
        /// With a handler attached, the grid does not show its default error dialog for conversion
        /// or commit failures.
        /// </summary>
        private static void DataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e) {
            // Do nothing; errors should be silent.
        }

        /// <summary>
        /// Only these five columns appear because AutoGenerateColumns is off. Each DataPropertyName
        /// must match a property of the bound items, and Parameters_CellFormatting matches cells by
        /// these column names, so renaming one means changing both places.
        /// </summary>
        public static void SetParameterGridProperties(DataGridView grid) {
            grid.AutoGenerateColumns = false;
            grid.Columns.Clear();
            grid.Columns.Add(
                new DataGridViewTextBoxColumn() {
                    Name = "Name",
                    HeaderText = "Name",
                    DataPropertyName = "Name"
                }
            );
            // A non-breaking space keeps each two-word header on one line when columns auto-size.
            grid.Columns.Add(MakeNumericColumn("InitialValue", "Initial\u00A0Value"));
            grid.Columns.Add(
                new DataGridViewCheckBoxColumn() {
                    Name = "Fixed",
                    HeaderText = "Fixed",
                    DataPropertyName = "Fixed"
                }
            );
            grid.Columns.Add(MakeNumericColumn("LowerLimit", "Lower\u00A0Limit"));
            grid.Columns.Add(MakeNumericColumn("UpperLimit", "Upper\u00A0Limit"));
            // Set after the columns exist: Mono throws when it sizes a grid that is still being built.
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
        }

        private static DataGridViewTextBoxColumn MakeNumericColumn(string name, string title) {
            return new DataGridViewTextBoxColumn() {
                Name = name,
                HeaderText = title,
                DataPropertyName = name,
            };
        }

        /// <summary>
        /// Without the commit, a checkbox change stays pending until the current cell changes.
        /// </summary>
        public void ParameterGrid_CurrentCellDirtyStateChanged(object sender, EventArgs e) {
            var grid = (DataGridView)sender;

            // Commit checkbox edits immediately so CellValueChanged fires.
            if (grid.CurrentCell is DataGridViewCheckBoxCell) {
                grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary>
        /// Runs for every painted cell and resets ReadOnly and ToolTipText on each pass. Switching
        /// an automatic option off therefore makes those cells editable again at the next paint. It
        /// assumes Initialise has set model and that each row is bound to an IModelParamBinding.
        /// </summary>
        private void Parameters_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e) {
            var grid = (DataGridView)sender;
            var cell = grid[e.ColumnIndex, e.RowIndex];

            var param = (IModelParamBinding)grid.Rows[e.RowIndex].DataBoundItem;
            bool autoParamsForHockeyStick = model.FitOptions.UseAutomaticHockeyStickBreakPoint
                && SelectedModelType == ModelType.HS
                && param.Name.Equals(ModelParameterNames.tb, StringComparison.InvariantCulture);
            bool autoIoreK = model.FitOptions.UseAutomaticIoreParameters
                && SelectedModelType == ModelType.IORE
                && param.Name.Equals(ModelParameterNames.k, StringComparison.InvariantCulture);
            bool autoIoreN = model.FitOptions.UseAutomaticIoreParameters
                && SelectedModelType == ModelType.IORE
                && param.Name.Equals(ModelParameterNames.N, StringComparison.InvariantCulture);
            // Only the InitialValue and Fixed cells of the automatically set parameter are locked:
            // tb for HS, k and N for IORE. Its limit cells fall through to the editable branch
            // below.
            if (autoParamsForHockeyStick || autoIoreK || autoIoreN) {
                if (grid.Columns[e.ColumnIndex].Name.Equals("InitialValue", StringComparison.InvariantCulture) ||
                    grid.Columns[e.ColumnIndex].Name.Equals("Fixed", StringComparison.InvariantCulture)) {
                    e.CellStyle.Format = UIStrings.Automatic;
                    cell.ReadOnly = true;
                    cell.ToolTipText = UIStrings.SetAutomatically;
                    e.CellStyle.BackColor = Color.SlateGray;
                    // Returning early keeps these cells out of the reset at the end of the method.
                    return;
                }
            }

            if (grid.Columns[e.ColumnIndex].Name.Equals("Name", StringComparison.InvariantCulture)) {
                cell.ReadOnly = true;
                return;
            }

            cell.ReadOnly = false;
            cell.ToolTipText = string.Empty;
        }

        /// <summary>
        /// Any change to the compartment model marks the file dirty without committing the
        /// system-parameter boxes.
        /// </summary>
        private void ParameterPanelBindings_CompartmentModelChanged(object sender, CompartmentModelChangedEventArgs e) {
            bindings.FileBindings.IsDirty = true;
        }

        public void RefreshDataGrids() {
            // Commit any uncommitted cell values to the underlying data source and repaint the grid.
            rescalingDataGridViewOptimisedParameters.EndEdit();
            rescalingDataGridViewOptimisedParameters.Refresh();
        }

        /// <summary>
        /// Does nothing until Initialise has set bindings. After that it replaces the whole data
        /// source, so the rows follow the selected model type and the model's DefaultTopology.
        /// </summary>
        public void RefreshParameters() {
            if (bindings != null) {
                var parameters = ParameterPanelBindings.GetModelParameterSource(
                    SelectedModelType,
                    model.DefaultTopology
                );
                rescalingDataGridViewOptimisedParameters.DataSource = parameters;
            }
        }

        /// <summary>
        /// Shows "required" for blank text and "&gt; 0" for text that is not a finite number or is
        /// zero or negative. "2.5" clears the error, while "0" and "-1" set it.
        /// </summary>
        private void TextBox_ValidateRequiredPositive(object sender, CancelEventArgs e) {
            var tb = (TextBox)sender;
            var txt = tb.Text?.Trim() ?? string.Empty;

            if (string.IsNullOrWhiteSpace(txt)) {
                errorProvider.SetError(tb, "Value is required.");
                return; // leave dirty; do NOT cancel or keep focus
            }

            if (!TryParseFiniteDouble(txt, out double v) || v <= 0d) {
                errorProvider.SetError(tb, "Value must be > 0");
                return; // do NOT cancel or keep focus
            }

            errorProvider.SetError(tb, string.Empty);
        }

        /// <summary>
        /// Every change of model type rebinds the grid to that type's parameters.
        /// </summary>
        private void ComboBoxParamModel_SelectedIndexChanged(object sender, EventArgs e) {
            RefreshParameters();
        }
        /// <summary>
        /// Blank text is accepted here because an empty pore-water box means the volume was not
        /// provided.
        /// </summary>
        private void TextBox_ValidateOptionalPositive(object sender, CancelEventArgs e) {
            var tb = (TextBox)sender;
            var txt = tb.Text?.Trim() ?? string.Empty;

            if (string.IsNullOrWhiteSpace(txt)) {
                errorProvider.SetError(tb, string.Empty);
                return;
            }

            if (!TryParseFiniteDouble(txt, out double v) || v <= 0d) {
                errorProvider.SetError(tb, "Value must be > 0");
                return; // same behavior as above
            }

            errorProvider.SetError(tb, string.Empty);
        }

        /// <summary>
        /// Double-click handling is delegated together with bindings and parentForm, both of which
        /// are set in Initialise.
        /// </summary>
        private void DataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e) {
            DataGridViewCellDoubleClick.Handle(sender, e, bindings, parentForm);
        }
        private void TextBox_ValidatePercent0To100(object sender, CancelEventArgs e) {
            var tb = (TextBox)sender;
            var txt = tb.Text?.Trim() ?? string.Empty;

            if (string.IsNullOrWhiteSpace(txt)) {
                errorProvider.SetError(tb, "Value is required.");
                return;
            }

            // Both ends are excluded, so 0 and 100 are rejected while 0.5 and 99.9 pass.
            if (!TryParseFiniteDouble(txt, out double v) || v <= 0d || v >= 100d) {
                errorProvider.SetError(tb, "Value must be between 0 and 100.");
                return;
            }

            errorProvider.SetError(tb, string.Empty);
        }

        /// <summary>
        /// Parses a decimal using current culture; rejects NaN/∞; clears to 0 on failure.
        /// </summary>
        private static bool TryParseFiniteDouble(string input, out double value) {
            const System.Globalization.NumberStyles styles =
                System.Globalization.NumberStyles.AllowLeadingWhite |
                System.Globalization.NumberStyles.AllowTrailingWhite |
                System.Globalization.NumberStyles.AllowLeadingSign |
                System.Globalization.NumberStyles.AllowDecimalPoint |
                System.Globalization.NumberStyles.AllowThousands |
                System.Globalization.NumberStyles.AllowExponent;

            // Callers pass text they have already trimmed; value is 0 on every false return.
            if (!double.TryParse(input, styles, System.Globalization.CultureInfo.CurrentCulture, out value)) {
                return false;
            }

            if (double.IsNaN(value) || double.IsInfinity(value)) {
                value = 0d;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Populates the System Parameters text boxes from <see cref="DataModel.SystemParameters"/>
        /// and clears any validation errors.
        /// Fields that are zero or missing from the model are shown as empty.
        /// </summary>
        internal void ReloadSystemParameters() {
            // With no model or no SystemParameters, every box is emptied and the derived labels
            // are left as they were.
            var sp = model?.SystemParameters;
            var ci = CultureInfo.CurrentCulture;
            // Non-positive values are shown as empty here. The pore volume, by contrast, is shown
            // whenever it is marked as provided, even when it is 0.
            textBoxSedMass.Text =
                sp != null && sp.SedimentMass > 0d ? sp.SedimentMass.ToString(ci) : string.Empty;
            textBoxVRatio.Text =
                sp != null && sp.ColumnSedRatio > 0d ? sp.ColumnSedRatio.ToString(ci) : string.Empty;
            textBoxWaterColVol.Text =
                sp != null && sp.WaterColumnVolume > 0d ? sp.WaterColumnVolume.ToString(ci) : string.Empty;
            textBoxPoreWaterVol.Text =
                sp != null && sp.IsWaterPoreVolumeProvided ? sp.WaterPoreVolume.ToString(ci) : string.Empty;
            textBoxOrganicCarbonPercent.Text =
                sp != null && sp.OrganicCarbon > 0d ? sp.OrganicCarbon.ToString(ci) : string.Empty;
            textBoxKocCE.Text =
                sp != null && sp.Koc > 0d ? sp.Koc.ToString(ci) : string.Empty;

            // Errors are cleared because the reloaded text replaces whatever was last validated.
            // No commit or dirty flag is set here.
            errorProvider.SetError(textBoxSedMass, string.Empty);
            errorProvider.SetError(textBoxVRatio, string.Empty);
            errorProvider.SetError(textBoxWaterColVol, string.Empty);
            errorProvider.SetError(textBoxPoreWaterVol, string.Empty);
            errorProvider.SetError(textBoxOrganicCarbonPercent, string.Empty);
            errorProvider.SetError(textBoxKocCE, string.Empty);

            RecalculateAndRenderCalculatedSystemParameters();
        }

        private void TextBoxPoreWaterVol_MouseHover(object sender, EventArgs e) {
            // The constant is formatted with the current culture through interpolation, so the
            // decimal separator follows the user's locale.
            var tooltipText =
                $"Calculated as Vsed * (1 - (ρ / {2.66})) if not specified";
            // The hint is active only while the box is empty, which is the only time a derived
            // pore volume would be used.
            textBoxPoreWaterVolToolTip.Active = textBoxPoreWaterVol.TextLength == 0;
            textBoxPoreWaterVolToolTip.SetToolTip(textBoxPoreWaterVol, tooltipText);
        }
        /// <summary>
        /// Disposes the designer's components container when it exists, then lets the base class
        /// release the control and its children.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
