/*
 * A dialog for editing a FitOptions object. The Options setter copies each value into the controls
 * while the initializingOptions flag is set, and SaveChanges later writes the controls back and
 * can unfix model parameters in a DataModel. Each text box keeps its last accepted text in Tag,
 * and the Validating handlers fall back to it. ReSyncEnabled keeps the enabled state in step with
 * the optimiser radio buttons. On each visibility change, the application mode decides which
 * automatic-parameter checkbox is enabled and which gets an explanatory tooltip.
 */
using System.ComponentModel;
using System.Globalization;
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.UI.Forms;

public class FitOptionsForm : Form
{
    /// <summary>
    /// Tooltip for the IORE checkbox when the application mode disables it. AutoPopDelay is 30 s,
    /// which is 30000 ms.
    /// </summary>
    readonly ToolTip notRelevantIoreToolTip = new()
    {
        AutoPopDelay = (int)TimeSpan.FromSeconds(30).TotalMilliseconds,
        InitialDelay = 500,
        ReshowDelay = 200,
        ShowAlways = true
    };

    readonly ToolTip notRelevantHockeyStickToolTip = new()
    {
        AutoPopDelay = (int)TimeSpan.FromSeconds(30).TotalMilliseconds,
        InitialDelay = 500,
        ReshowDelay = 200,
        ShowAlways = true
    };

    public FitOptionsForm() => InitializeComponent();

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            components?.Dispose();
            // The two tooltips are fields rather than members of the designer's components
            // container, so they are disposed here by hand.
            notRelevantIoreToolTip.Dispose();
            notRelevantHockeyStickToolTip.Dispose();
        }

        base.Dispose(disposing);
    }

    private FitOptions options;
    /// <summary>
    /// True only while the Options setter runs, so the checkbox handlers can tell a programmatic
    /// change from a user click.
    /// </summary>
    private bool initializingOptions;

    public FitOptions Options
    {
        get => options;
        set
        {
            // The flag must be raised before the auto checkboxes are assigned, because setting
            // Checked raises CheckedChanged. Without it, loading an options object with an
            // automatic setting off would pop a warning dialog.
            initializingOptions = true;
            options = value;
            // Tag holds the last accepted text, which ValidateNumericTextBox restores when new
            // input does not parse.
            convergenceTolerance.Tag = convergenceTolerance.Text = options.ConvergenceTolerance.ToString(CultureInfo.CurrentCulture);
            // NumericUpDown.Value throws if the number lies outside Minimum..Maximum. For this
            // control that range is 0 to 10000.
            fitStepIterations.Value = options.FitStepIterations;
            irlsIterations.Value = options.IrlsMaxIterations;
            irlsTolerance.Tag = irlsTolerance.Text = options.IrlsTolerance.ToString(CultureInfo.CurrentCulture);
            mcmcIterations.Value = options.McmcIterations;
            mcmcUseFixedSeed.Checked = options.McmcRandomSeed.HasValue;
            // With no seed stored, the box still shows a default, and that default becomes the
            // seed if the user ticks the fixed-seed box.
            mcmcFixedSeed.Tag = mcmcFixedSeed.Text = options.McmcRandomSeed?.ToString(CultureInfo.CurrentCulture) ?? "1011649";
            AutoHockeyStickBreakPointCheckBox.Checked = options.UseAutomaticHockeyStickBreakPoint;
            AutoIoreParametersCheckBox.Checked = options.UseAutomaticIoreParameters;
            // If OptimiserType is none of these three, no radio button is checked, and SaveChanges
            // throws until the user picks one.
            irls.Checked = options.OptimiserType == OptimiserType.IRLS;
            ols.Checked = options.OptimiserType == OptimiserType.OLS;
            mcmc.Checked = options.OptimiserType == OptimiserType.MCMC;
            // Called directly because a radio button whose Checked value does not change raises no
            // CheckedChanged event.
            ReSyncEnabled();
            initializingOptions = false;
        }
    }

    /// <summary>
    /// Options must have been set first, since options is read without a null check. Only settings
    /// relevant to the chosen optimiser are written. With OLS, for example, the IRLS and MCMC
    /// fields keep their old values. When dataModel is null, only options is updated. The form
    /// itself never calls this, so whoever shows it must call it after OK.
    /// </summary>
    public void SaveChanges(DataModel? dataModel)
    {
        if (irls.Checked)
        {
            options.OptimiserType = OptimiserType.IRLS;
        }
        else if (ols.Checked)
        {
            options.OptimiserType = OptimiserType.OLS;
        }
        else if (mcmc.Checked)
        {
            options.OptimiserType = OptimiserType.MCMC;
        }
        else
        {
            throw new ArgumentException("No valid optimiser type selected");
        }

        if (irls.Checked)
        {
            options.IrlsMaxIterations = (int)irlsIterations.Value;
            options.IrlsTolerance = double.Parse(irlsTolerance.Text, CultureInfo.CurrentCulture);
        }

        // Convergence tolerance and fit-step iterations are saved for IRLS and OLS only, never for
        // MCMC.
        if (mcmc.Checked)
        {
            options.McmcIterations = (int)mcmcIterations.Value;
            options.McmcRandomSeed = mcmcUseFixedSeed.Checked ? int.Parse(mcmcFixedSeed.Text, CultureInfo.CurrentCulture) : null;
        }
        else
        {
            options.ConvergenceTolerance = double.Parse(convergenceTolerance.Text, CultureInfo.CurrentCulture);
            options.FitStepIterations = (int)fitStepIterations.Value;
        }

        options.UseAutomaticHockeyStickBreakPoint = AutoHockeyStickBreakPointCheckBox.Checked;
        // Turning the automatic break point on unfixes tb in the default topology and in every
        // data-group topology. Turning it off re-fixes nothing. Single throws if a topology has
        // zero or several HS compartments.
        if (dataModel != null && options.UseAutomaticHockeyStickBreakPoint)
        {
            dataModel.DefaultTopology.ParentCompartments.Single(x => x.Model.Type == ModelType.HS).Model.Parameters[ModelParameterNames.tb].IsFixed = false;
            foreach (Topology topology in dataModel.DataGroupToTopologyDictionary.Values)
            {
                topology.ParentCompartments.Single(x => x.Model.Type == ModelType.HS).Model.Parameters[ModelParameterNames.tb].IsFixed = false;
            }
        }

        options.UseAutomaticIoreParameters = AutoIoreParametersCheckBox.Checked;
        // The same pattern applies to IORE: k and N are unfixed in each topology, under the same
        // Single rule.
        if (dataModel != null && options.UseAutomaticIoreParameters)
        {
            Compartment ioreCompartment = dataModel.DefaultTopology.ParentCompartments.Single(x => x.Model.Type == ModelType.IORE);
            ioreCompartment.Model.Parameters[ModelParameterNames.k].IsFixed = false;
            ioreCompartment.Model.Parameters[ModelParameterNames.N].IsFixed = false;
            foreach (Topology topology in dataModel.DataGroupToTopologyDictionary.Values)
            {
                Compartment compartment = topology.ParentCompartments.Single(x => x.Model.Type == ModelType.IORE);
                compartment.Model.Parameters[ModelParameterNames.k].IsFixed = false;
                compartment.Model.Parameters[ModelParameterNames.N].IsFixed = false;
            }
        }
    }

    void NumericTextBox_Validating(object sender, CancelEventArgs e)
    {
        ValidateNumericTextBox((TextBox)sender, false);
    }

    void IntTextBox_Validating(object sender, CancelEventArgs e)
    {
        ValidateNumericTextBox((TextBox)sender, true);
    }

    /// <summary>
    /// Parses with the current culture. On failure the text reverts to Tag, the last accepted
    /// value. On success the text is rewritten in canonical form and stored in Tag. For example, a
    /// double box given "0.00001" becomes "1E-05", and an int box given "1.5" reverts. e.Cancel is
    /// never set, so focus always moves on.
    /// </summary>
    static void ValidateNumericTextBox(Control tb, bool mustBeInt)
    {
        string text = tb.Text;
        int intResult = 0;
        double doubleResult = double.NaN;
        if ((mustBeInt ? int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out intResult) : double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out doubleResult)) is false)
        {
            tb.Text = (string?)tb.Tag;
        }
        else
        {
            tb.Tag = tb.Text = mustBeInt ? intResult.ToString(CultureInfo.CurrentCulture) : doubleResult.ToString(CultureInfo.CurrentCulture);
        }
    }

    void RadioButton_CheckedChanged(object sender, EventArgs e)
    {
        ReSyncEnabled();
    }

    void ReSyncEnabled()
    {
        // The IRLS controls are enabled only for IRLS. The convergence tolerance and fit-step
        // iterations controls at the top are never disabled here.
        irlsIterationsText.Enabled = irlsIterations.Enabled = irlsTolerance.Enabled = irlsToleranceLabel.Enabled = irls.Checked;
        mcmcIterations.Enabled = mcmc.Checked;
        mcmcUseFixedSeed.Enabled = mcmc.Checked;
        // The seed box needs both MCMC selected and the fixed-seed option ticked.
        mcmcFixedSeed.Enabled = mcmc.Checked && mcmcUseFixedSeed.Checked;
    }

    void McmcUseFixedSeed_CheckedChanged(object sender, EventArgs e)
    {
        ReSyncEnabled();
    }

    void AutoHockeyStickBreakPointCheckBox_CheckedChanged(object sender, EventArgs e)
    {
        if (initializingOptions)
        {
            return;
        }

        // Only unchecking warns. Checking the box shows nothing.
        if (AutoHockeyStickBreakPointCheckBox.Checked is false)
        {
            TaskDialogPage dialog = new()
            {
                Text = UIStrings.WarnAutomaticHockeyStickBreakPoint,
                Caption = UIStrings.Warning,
                Icon = TaskDialogIcon.Warning,
                Buttons = { TaskDialogButton.OK }
            };
            _ = TaskDialog.ShowDialog(dialog);
        }
    }

    /// <summary>
    /// Mirrors the hockey-stick handler, using the IORE warning text.
    /// </summary>
    void AutoIoreParametersCheckBox_CheckedChanged(object sender, EventArgs e)
    {
        if (initializingOptions)
        {
            return;
        }

        if (AutoIoreParametersCheckBox.Checked is false)
        {
            TaskDialogPage dialog = new()
            {
                Text = UIStrings.WarnAutomaticIoreParameters,
                Caption = UIStrings.Warning,
                Icon = TaskDialogIcon.Warning,
                Buttons = { TaskDialogButton.OK }
            };
            _ = TaskDialog.ShowDialog(dialog);
        }
    }

    /// <summary>
    /// Runs on both show and hide. RemoveAll clears tooltips from a previous mode so a stale
    /// explanation does not linger. Disabling a checkbox leaves its Checked value intact, so
    /// SaveChanges still applies whatever it holds.
    /// </summary>
    void FitOptionsForm_VisibleChanged(object sender, EventArgs e)
    {
        KineticsGuidelines applicationMode = CAKEConfigurationManager.ApplicationConfiguration.ApplicationMode;
        notRelevantHockeyStickToolTip.RemoveAll();
        notRelevantIoreToolTip.RemoveAll();
        // Focus and Icama disable the IORE option, Epa disables the hockey-stick option, and any
        // other mode enables both.
        if (applicationMode == KineticsGuidelines.Focus)
        {
            AutoIoreParametersCheckBox.Enabled = false;
            AutoHockeyStickBreakPointCheckBox.Enabled = true;
            notRelevantIoreToolTip.SetToolTip(AutoIoreParametersCheckBox, UIStrings.NotRelevantUnderFOCUS);
        }
        else if (applicationMode == KineticsGuidelines.Epa)
        {
            AutoHockeyStickBreakPointCheckBox.Enabled = false;
            AutoIoreParametersCheckBox.Enabled = true;
            notRelevantHockeyStickToolTip.SetToolTip(AutoHockeyStickBreakPointCheckBox, UIStrings.NotRelevantUnderEPA);
        }
        else if (applicationMode == KineticsGuidelines.Icama)
        {
            AutoIoreParametersCheckBox.Enabled = false;
            AutoHockeyStickBreakPointCheckBox.Enabled = true;
            notRelevantIoreToolTip.SetToolTip(AutoIoreParametersCheckBox, UIStrings.NotRelevantUnderICAMA);
        }
        else
        {
            AutoIoreParametersCheckBox.Enabled = true;
            AutoHockeyStickBreakPointCheckBox.Enabled = true;
        }
    }

    /// <summary>
    /// Disabled controls do not receive mouse messages, so their tooltips never show. Forwarding
    /// WM_MOUSEMOVE from the form to a disabled checkbox under the cursor lets the "not relevant"
    /// tooltip appear. The point is in form client coordinates, not the checkbox's. The message is
    /// sent with Win32 SendMessage, so off Windows it is skipped.
    /// </summary>
    void FitOptionsForm_MouseMove(object sender, MouseEventArgs e)
    {
        if (Environment.OSVersion.Platform != PlatformID.Win32NT)
        {
            return;
        }

        Point clientPosition = PointToClient(Cursor.Position);
        if (GetChildAtPoint(clientPosition) is CheckBox childAtPoint && childAtPoint.Enabled is false)
        {
            Utilities.NativeMethods.NativePoint point = new()
            {
                x = clientPosition.X,
                y = clientPosition.Y
            };
            _ = Utilities.NativeMethods.SendMessageWithPointLParam(childAtPoint.Handle,
                Utilities.NativeMethods.WM_MOUSEMOVE,
                0,
                point);
        }
    }

    #region Windows Form Designer generated code

    private IContainer? components;
    private GroupBox groupBox1;
    private RadioButton mcmc;
    private RadioButton ols;
    private RadioButton irls;
    private Button cancelButton;
    private Button okButton;
    private CheckBox mcmcUseFixedSeed;
    private CheckBox AutoHockeyStickBreakPointCheckBox;
    private CheckBox AutoIoreParametersCheckBox;
    private Label label1;
    private TextBox convergenceTolerance;
    private Label label2;
    private NumericUpDown fitStepIterations;
    private Label irlsIterationsText;
    private NumericUpDown irlsIterations;
    private Label irlsToleranceLabel;
    private TextBox irlsTolerance;
    private Label label3;
    private TextBox mcmcFixedSeed;
    private Label label4;
    private NumericUpDown mcmcIterations;
    private TableLayoutPanel tableLayoutPanelOuter;
    private TableLayoutPanel tableLayoutPanelTop;
    private TableLayoutPanel tableLayoutPanelBottom;
    private TableLayoutPanel tableLayoutPanel1;

    /// <summary>
    /// Builds the layout and wires the handlers. The seed box uses integer validation, and both
    /// tolerance boxes use double validation. The NumericUpDown maxima are 100000 for MCMC
    /// iterations and 10000 for the others, with the minimum left at the default. The OK and Cancel
    /// buttons carry DialogResult values and act as the Accept and Cancel buttons.
    /// </summary>
    private void InitializeComponent()
    {
        groupBox1 = new GroupBox();
        tableLayoutPanel1 = new TableLayoutPanel();
        mcmcFixedSeed = new TextBox();
        mcmcIterations = new NumericUpDown();
        irlsTolerance = new TextBox();
        irlsIterations = new NumericUpDown();
        label3 = new Label();
        label4 = new Label();
        irlsToleranceLabel = new Label();
        irlsIterationsText = new Label();
        irls = new RadioButton();
        ols = new RadioButton();
        mcmcUseFixedSeed = new CheckBox();
        mcmc = new RadioButton();
        cancelButton = new Button();
        okButton = new Button();
        AutoHockeyStickBreakPointCheckBox = new CheckBox();
        AutoIoreParametersCheckBox = new CheckBox();
        label1 = new Label();
        convergenceTolerance = new TextBox();
        label2 = new Label();
        fitStepIterations = new NumericUpDown();
        tableLayoutPanelOuter = new TableLayoutPanel();
        tableLayoutPanelTop = new TableLayoutPanel();
        tableLayoutPanelBottom = new TableLayoutPanel();
        groupBox1.SuspendLayout();
        tableLayoutPanel1.SuspendLayout();
        ((ISupportInitialize)mcmcIterations).BeginInit();
        ((ISupportInitialize)irlsIterations).BeginInit();
        ((ISupportInitialize)fitStepIterations).BeginInit();
        tableLayoutPanelOuter.SuspendLayout();
        tableLayoutPanelTop.SuspendLayout();
        tableLayoutPanelBottom.SuspendLayout();
        SuspendLayout();
        // 
        // groupBox1
        // 
        groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        groupBox1.Controls.Add(tableLayoutPanel1);
        groupBox1.Location = new Point(6, 111);
        groupBox1.Margin = new Padding(6);
        groupBox1.Name = "groupBox1";
        groupBox1.Size = new Size(292, 223);
        groupBox1.TabIndex = 2;
        groupBox1.TabStop = false;
        groupBox1.Text = "Optimiser";
        // 
        // tableLayoutPanel1
        // 
        tableLayoutPanel1.ColumnCount = 2;
        tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 60F));
        tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 40F));
        tableLayoutPanel1.Controls.Add(mcmcFixedSeed, 1, 7);
        tableLayoutPanel1.Controls.Add(mcmcIterations, 1, 5);
        tableLayoutPanel1.Controls.Add(irlsTolerance, 1, 2);
        tableLayoutPanel1.Controls.Add(irlsIterations, 1, 1);
        tableLayoutPanel1.Controls.Add(label3, 0, 7);
        tableLayoutPanel1.Controls.Add(label4, 0, 5);
        tableLayoutPanel1.Controls.Add(irlsToleranceLabel, 0, 2);
        tableLayoutPanel1.Controls.Add(irlsIterationsText, 0, 1);
        tableLayoutPanel1.Controls.Add(irls, 0, 0);
        tableLayoutPanel1.Controls.Add(ols, 0, 3);
        tableLayoutPanel1.Controls.Add(mcmcUseFixedSeed, 0, 6);
        tableLayoutPanel1.Controls.Add(mcmc, 0, 4);
        tableLayoutPanel1.Dock = DockStyle.Fill;
        tableLayoutPanel1.Location = new Point(3, 18);
        tableLayoutPanel1.Name = "tableLayoutPanel1";
        tableLayoutPanel1.RowCount = 8;
        tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
        tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
        tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
        tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
        tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
        tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
        tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
        tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        tableLayoutPanel1.Size = new Size(286, 202);
        tableLayoutPanel1.TabIndex = 125;
        // 
        // mcmcFixedSeed
        // 
        mcmcFixedSeed.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        mcmcFixedSeed.Location = new Point(174, 178);
        mcmcFixedSeed.Name = "mcmcFixedSeed";
        mcmcFixedSeed.Size = new Size(109, 22);
        mcmcFixedSeed.TabIndex = 121;
        mcmcFixedSeed.Validating += IntTextBox_Validating;
        // 
        // mcmcIterations
        // 
        mcmcIterations.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        mcmcIterations.Location = new Point(174, 128);
        mcmcIterations.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
        mcmcIterations.Name = "mcmcIterations";
        mcmcIterations.Size = new Size(109, 22);
        mcmcIterations.TabIndex = 101;
        // 
        // irlsTolerance
        // 
        irlsTolerance.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        irlsTolerance.Location = new Point(174, 53);
        irlsTolerance.Name = "irlsTolerance";
        irlsTolerance.Size = new Size(109, 22);
        irlsTolerance.TabIndex = 71;
        irlsTolerance.Validating += NumericTextBox_Validating;
        // 
        // irlsIterations
        // 
        irlsIterations.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        irlsIterations.Location = new Point(174, 28);
        irlsIterations.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
        irlsIterations.Name = "irlsIterations";
        irlsIterations.Size = new Size(109, 22);
        irlsIterations.TabIndex = 61;
        // 
        // label3
        // 
        label3.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        label3.AutoSize = true;
        label3.Location = new Point(3, 175);
        label3.MinimumSize = new Size(0, 16);
        label3.Name = "label3";
        label3.Size = new Size(165, 27);
        label3.TabIndex = 122;
        label3.Text = "&Random number seed:";
        label3.TextAlign = ContentAlignment.MiddleRight;
        // 
        // label4
        // 
        label4.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        label4.AutoSize = true;
        label4.Location = new Point(3, 125);
        label4.MinimumSize = new Size(0, 16);
        label4.Name = "label4";
        label4.Size = new Size(165, 25);
        label4.TabIndex = 102;
        label4.Text = "M&CMC iterations:";
        label4.TextAlign = ContentAlignment.MiddleRight;
        // 
        // irlsToleranceLabel
        // 
        irlsToleranceLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        irlsToleranceLabel.AutoSize = true;
        irlsToleranceLabel.Location = new Point(3, 50);
        irlsToleranceLabel.MinimumSize = new Size(0, 16);
        irlsToleranceLabel.Name = "irlsToleranceLabel";
        irlsToleranceLabel.Size = new Size(165, 25);
        irlsToleranceLabel.TabIndex = 72;
        irlsToleranceLabel.Text = "Error &variance tolerance:";
        irlsToleranceLabel.TextAlign = ContentAlignment.MiddleRight;
        // 
        // irlsIterationsText
        // 
        irlsIterationsText.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        irlsIterationsText.AutoSize = true;
        irlsIterationsText.Location = new Point(3, 25);
        irlsIterationsText.MinimumSize = new Size(0, 16);
        irlsIterationsText.Name = "irlsIterationsText";
        irlsIterationsText.Size = new Size(165, 25);
        irlsIterationsText.TabIndex = 62;
        irlsIterationsText.Text = "Ma&ximum re&weightings:";
        irlsIterationsText.TextAlign = ContentAlignment.MiddleRight;
        // 
        // irls
        // 
        irls.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        irls.AutoSize = true;
        tableLayoutPanel1.SetColumnSpan(irls, 2);
        irls.Location = new Point(3, 3);
        irls.Name = "irls";
        irls.Size = new Size(280, 19);
        irls.TabIndex = 50;
        irls.TabStop = true;
        irls.Text = "&Iteratively Reweighted Least Squares (IRLS)";
        irls.UseVisualStyleBackColor = true;
        irls.CheckedChanged += RadioButton_CheckedChanged;
        // 
        // ols
        // 
        ols.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        ols.AutoSize = true;
        tableLayoutPanel1.SetColumnSpan(ols, 2);
        ols.Location = new Point(3, 78);
        ols.Name = "ols";
        ols.Size = new Size(280, 19);
        ols.TabIndex = 80;
        ols.TabStop = true;
        ols.Text = "&Ordinary Least Squares (OLS)";
        ols.UseVisualStyleBackColor = true;
        ols.CheckedChanged += RadioButton_CheckedChanged;
        // 
        // mcmcUseFixedSeed
        // 
        mcmcUseFixedSeed.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
        mcmcUseFixedSeed.AutoSize = true;
        tableLayoutPanel1.SetColumnSpan(mcmcUseFixedSeed, 2);
        mcmcUseFixedSeed.Location = new Point(174, 153);
        mcmcUseFixedSeed.Name = "mcmcUseFixedSeed";
        mcmcUseFixedSeed.Size = new Size(109, 19);
        mcmcUseFixedSeed.TabIndex = 110;
        mcmcUseFixedSeed.Text = "Use a &fixed seed";
        mcmcUseFixedSeed.UseVisualStyleBackColor = true;
        mcmcUseFixedSeed.CheckedChanged += McmcUseFixedSeed_CheckedChanged;
        // 
        // mcmc
        // 
        mcmc.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        mcmc.AutoSize = true;
        tableLayoutPanel1.SetColumnSpan(mcmc, 2);
        mcmc.Location = new Point(3, 103);
        mcmc.Name = "mcmc";
        mcmc.Size = new Size(280, 19);
        mcmc.TabIndex = 90;
        mcmc.TabStop = true;
        mcmc.Text = "&Markov Chain Monte Carlo (MCMC)";
        mcmc.UseVisualStyleBackColor = true;
        mcmc.CheckedChanged += RadioButton_CheckedChanged;
        // 
        // cancelButton
        // 
        cancelButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        cancelButton.AutoSize = true;
        cancelButton.DialogResult = DialogResult.Cancel;
        cancelButton.FlatStyle = FlatStyle.System;
        cancelButton.Location = new Point(211, 3);
        cancelButton.Name = "cancelButton";
        cancelButton.Size = new Size(84, 23);
        cancelButton.TabIndex = 310;
        cancelButton.Text = "Cancel";
        cancelButton.UseVisualStyleBackColor = true;
        // 
        // okButton
        // 
        okButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        okButton.AutoSize = true;
        okButton.DialogResult = DialogResult.OK;
        okButton.FlatStyle = FlatStyle.System;
        okButton.Location = new Point(121, 3);
        okButton.Name = "okButton";
        okButton.Size = new Size(84, 23);
        okButton.TabIndex = 300;
        okButton.Text = "OK";
        okButton.UseVisualStyleBackColor = true;
        // 
        // AutoHockeyStickBreakPointCheckBox
        // 
        AutoHockeyStickBreakPointCheckBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
        AutoHockeyStickBreakPointCheckBox.AutoSize = true;
        AutoHockeyStickBreakPointCheckBox.CheckAlign = ContentAlignment.MiddleRight;
        AutoHockeyStickBreakPointCheckBox.Location = new Point(32, 58);
        AutoHockeyStickBreakPointCheckBox.Margin = new Padding(3, 3, 12, 3);
        AutoHockeyStickBreakPointCheckBox.Name = "AutoHockeyStickBreakPointCheckBox";
        AutoHockeyStickBreakPointCheckBox.Size = new Size(260, 19);
        AutoHockeyStickBreakPointCheckBox.TabIndex = 40;
        AutoHockeyStickBreakPointCheckBox.Text = "&Automatic Initial Break Point for Hockey Stick:";
        AutoHockeyStickBreakPointCheckBox.UseVisualStyleBackColor = true;
        AutoHockeyStickBreakPointCheckBox.CheckedChanged += AutoHockeyStickBreakPointCheckBox_CheckedChanged;
        // 
        // AutoIoreParametersCheckBox
        // 
        AutoIoreParametersCheckBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
        AutoIoreParametersCheckBox.AutoSize = true;
        AutoIoreParametersCheckBox.CheckAlign = ContentAlignment.MiddleRight;
        AutoIoreParametersCheckBox.Location = new Point(74, 83);
        AutoIoreParametersCheckBox.Margin = new Padding(3, 3, 12, 3);
        AutoIoreParametersCheckBox.Name = "AutoIoreParametersCheckBox";
        AutoIoreParametersCheckBox.Size = new Size(218, 19);
        AutoIoreParametersCheckBox.TabIndex = 45;
        AutoIoreParametersCheckBox.Text = "A&utomatic Initial Parameters for IORE:";
        AutoIoreParametersCheckBox.UseVisualStyleBackColor = true;
        AutoIoreParametersCheckBox.CheckedChanged += AutoIoreParametersCheckBox_CheckedChanged;
        // 
        // label1
        // 
        label1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        label1.AutoSize = true;
        label1.Location = new Point(3, 0);
        label1.MinimumSize = new Size(0, 16);
        label1.Name = "label1";
        label1.Size = new Size(129, 24);
        label1.TabIndex = 13;
        label1.Text = "Convergence &tolerance:";
        label1.TextAlign = ContentAlignment.MiddleRight;
        // 
        // convergenceTolerance
        // 
        convergenceTolerance.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        convergenceTolerance.Location = new Point(138, 3);
        convergenceTolerance.Name = "convergenceTolerance";
        convergenceTolerance.Size = new Size(157, 22);
        convergenceTolerance.TabIndex = 12;
        convergenceTolerance.Validating += NumericTextBox_Validating;
        // 
        // label2
        // 
        label2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        label2.AutoSize = true;
        label2.Location = new Point(3, 24);
        label2.MinimumSize = new Size(0, 16);
        label2.Name = "label2";
        label2.Size = new Size(129, 25);
        label2.TabIndex = 22;
        label2.Text = "Ma&ximum iterations:";
        label2.TextAlign = ContentAlignment.MiddleRight;
        // 
        // fitStepIterations
        // 
        fitStepIterations.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        fitStepIterations.Location = new Point(138, 27);
        fitStepIterations.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
        fitStepIterations.Name = "fitStepIterations";
        fitStepIterations.Size = new Size(157, 22);
        fitStepIterations.TabIndex = 21;
        // 
        // tableLayoutPanelOuter
        // 
        tableLayoutPanelOuter.ColumnCount = 1;
        tableLayoutPanelOuter.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        tableLayoutPanelOuter.Controls.Add(tableLayoutPanelTop, 0, 0);
        tableLayoutPanelOuter.Controls.Add(AutoIoreParametersCheckBox, 0, 2);
        tableLayoutPanelOuter.Controls.Add(AutoHockeyStickBreakPointCheckBox, 0, 1);
        tableLayoutPanelOuter.Controls.Add(groupBox1, 0, 3);
        tableLayoutPanelOuter.Controls.Add(tableLayoutPanelBottom, 0, 5);
        tableLayoutPanelOuter.Dock = DockStyle.Fill;
        tableLayoutPanelOuter.Location = new Point(0, 0);
        tableLayoutPanelOuter.Name = "tableLayoutPanelOuter";
        tableLayoutPanelOuter.RowCount = 6;
        tableLayoutPanelOuter.RowStyles.Add(new RowStyle(SizeType.Absolute, 55F));
        tableLayoutPanelOuter.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
        tableLayoutPanelOuter.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
        tableLayoutPanelOuter.RowStyles.Add(new RowStyle(SizeType.Absolute, 235F));
        tableLayoutPanelOuter.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        tableLayoutPanelOuter.RowStyles.Add(new RowStyle(SizeType.Absolute, 35F));
        tableLayoutPanelOuter.Size = new Size(304, 378);
        tableLayoutPanelOuter.TabIndex = 313;
        // 
        // tableLayoutPanelTop
        // 
        tableLayoutPanelTop.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        tableLayoutPanelTop.ColumnCount = 2;
        tableLayoutPanelTop.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 135F));
        tableLayoutPanelTop.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        tableLayoutPanelTop.Controls.Add(fitStepIterations, 1, 1);
        tableLayoutPanelTop.Controls.Add(label2, 0, 1);
        tableLayoutPanelTop.Controls.Add(convergenceTolerance, 1, 0);
        tableLayoutPanelTop.Controls.Add(label1, 0, 0);
        tableLayoutPanelTop.Location = new Point(3, 3);
        tableLayoutPanelTop.Name = "tableLayoutPanelTop";
        tableLayoutPanelTop.RowCount = 2;
        tableLayoutPanelTop.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
        tableLayoutPanelTop.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
        tableLayoutPanelTop.Size = new Size(298, 49);
        tableLayoutPanelTop.TabIndex = 0;
        // 
        // tableLayoutPanelBottom
        // 
        tableLayoutPanelBottom.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        tableLayoutPanelBottom.ColumnCount = 3;
        tableLayoutPanelBottom.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        tableLayoutPanelBottom.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanelBottom.ColumnStyles.Add(new ColumnStyle());
        tableLayoutPanelBottom.Controls.Add(okButton, 1, 0);
        tableLayoutPanelBottom.Controls.Add(cancelButton, 2, 0);
        tableLayoutPanelBottom.Location = new Point(3, 346);
        tableLayoutPanelBottom.Name = "tableLayoutPanelBottom";
        tableLayoutPanelBottom.RowCount = 1;
        tableLayoutPanelBottom.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        tableLayoutPanelBottom.Size = new Size(298, 29);
        tableLayoutPanelBottom.TabIndex = 46;
        // 
        // FitOptionsForm
        // 
        AcceptButton = okButton;
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        CancelButton = cancelButton;
        ClientSize = new Size(304, 378);
        Controls.Add(tableLayoutPanelOuter);
        Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FitOptionsForm";
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.Manual;
        Text = "Fit Options";
        VisibleChanged += FitOptionsForm_VisibleChanged;
        MouseMove += FitOptionsForm_MouseMove;
        groupBox1.ResumeLayout(false);
        tableLayoutPanel1.ResumeLayout(false);
        tableLayoutPanel1.PerformLayout();
        ((ISupportInitialize)mcmcIterations).EndInit();
        ((ISupportInitialize)irlsIterations).EndInit();
        ((ISupportInitialize)fitStepIterations).EndInit();
        tableLayoutPanelOuter.ResumeLayout(false);
        tableLayoutPanelOuter.PerformLayout();
        tableLayoutPanelTop.ResumeLayout(false);
        tableLayoutPanelTop.PerformLayout();
        tableLayoutPanelBottom.ResumeLayout(false);
        tableLayoutPanelBottom.PerformLayout();
        ResumeLayout(false);
    }

    #endregion
}
