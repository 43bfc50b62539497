/*
 * Presents a dialog for choosing up to three completed fits that share identical observation data,
 * then has the injected generator build a workbook that is saved to a user-chosen file and opened.
 * When the form is shown, InitialiseForm fills the first list. A change to the first list
 * refreshes the second and third lists, and a change to the second refreshes the third, so each
 * list only offers fits that match the earlier choices. The save button is enabled only while the
 * first list holds a real fit. Every enabled list starts with a blank entry so the user can clear
 * a choice.
 */
using System.ComponentModel;
using System.Diagnostics;
using Com.Norritor.Cake.CakeApp.Model;
using Com.Norritor.Cake.CakeApp.Model.Reports;
using Com.Norritor.Cake.CakeApp.UI;
using OfficeOpenXml;
using SysIO = System.IO;


namespace Com.Norritor.Cake.CakeApp.UI.Forms;

public class AdvancedNaftaSpreadsheetForm : Form
{
    /// <summary>
    /// Wraps a fit so the combo box shows its DisplayName through ToString, while the selected
    /// object still carries the fit back to the form.
    /// </summary>
    private class CompletedFitComboBoxItem
    {
        public CompletedFitComboBoxItem(CompletedFitSequence completedFitSequence)
        {
            CompletedFitSequence = completedFitSequence;
        }

        public CompletedFitSequence CompletedFitSequence { get; private set; }

        public override string ToString()
        {
            return CompletedFitSequence.DisplayName;
        }
    }


    private readonly DataModel model;
    /// <summary>
    /// Builds the spreadsheet package from the chosen fits; this form only saves and disposes what
    /// it returns.
    /// </summary>
    private readonly INaftaSpreadsheetGenerator spreadsheetGenerator;

    private IContainer? components = null;
    private Label HelpText;
    private Label HorizontalDivider;
    private Button SaveSpreadsheetButton;
    private Button CancelButton;
    private Label NoSuitableFitsWarning;
    private SaveFileDialog SaveSpreadsheetDialog;
    private Label FirstFitLabel;
    private ComboBox FirstFitComboBox;
    private Label SecondFitLabel;
    private ComboBox SecondFitComboBox;
    private Label ThirdFitLabel;
    private ComboBox ThirdFitComboBox;
    private TableLayoutPanel tableLayoutPanelOuter;
    private TableLayoutPanel tableLayoutPanelBottom;
    private TableLayoutPanel tableLayoutPanelCentre;


    internal AdvancedNaftaSpreadsheetForm(DataModel model, INaftaSpreadsheetGenerator spreadsheetGenerator)
    {
        this.model = model;
        this.spreadsheetGenerator = spreadsheetGenerator;
        InitializeComponent();
    }


    /// <summary>
    /// A fit qualifies only with exactly one step holding exactly one data result, which is what
    /// lets HaveSameData call Single without throwing.
    /// </summary>
    private static bool IsSuitableFitSequence(CompletedFitSequence completedFitSequence)
    {
        return completedFitSequence.Steps.Count == 1 && completedFitSequence.Steps.Single().DataResults.Count() == 1;
    }


    /// <summary>
    /// Pairs each time with the observed value at the same index and compares the sequences in
    /// order, so the data match only if the lengths and every pair agree. For example, times [0, 1]
    /// with observed [5, 3] against times [0, 1] with observed [5, 4] differ at the second pair and
    /// return false. Observed must have at least as many entries as Times.
    /// </summary>
    private static bool HaveSameData(CompletedFitSequence x, CompletedFitSequence y)
    {
        // Single() throws unless the fit has exactly one step and that step has exactly one data
        // result; callers only pass fits that passed IsSuitableFitSequence, which checks both the
        // step count and the data result count.
        var xDataResults = x.Steps.Single().DataResults.Single().Value;
        var yDataResults = y.Steps.Single().DataResults.Single().Value;

        var xObservations = xDataResults.Times.Select((t, i) => new PointD(t, xDataResults.Observed[i]));
        var yObservations = yDataResults.Times.Select((t, i) => new PointD(t, yDataResults.Observed[i]));

        return xObservations.SequenceEqual(yObservations);
    }


    /// <summary>
    /// Yields null for no selection, the blank entry or a placeholder message string, since only
    /// wrapper items survive the cast.
    /// </summary>
    private static CompletedFitSequence? GetCompletedFitSequence(ComboBox comboBox)
    {
        return (comboBox.SelectedItem as CompletedFitComboBoxItem)?.CompletedFitSequence;
    }


    private void InitialiseForm()
    {
        SaveSpreadsheetButton.Enabled = false;

        FirstFitComboBox.Items.Clear();
        SecondFitComboBox.Items.Clear();
        ThirdFitComboBox.Items.Clear();

        FirstFitComboBox.Enabled = true;
        SecondFitComboBox.Enabled = false;
        ThirdFitComboBox.Enabled = false;

        // The query is deferred, so Any and ToArray each run the filter and create fresh wrapper
        // objects.
        var suitableFits = model.CompletedFits
            .Where(IsSuitableFitSequence)
            .Select(x => new CompletedFitComboBoxItem(x));
        if (!suitableFits.Any())
        {
            NoSuitableFitsWarning.Show();
            FirstFitComboBox.Enabled = false;
            return;
        }

        NoSuitableFitsWarning.Hide();
        // The blank first entry lets the user undo a choice; picking it disables saving and
        // empties the later lists.
        FirstFitComboBox.Items.Add(string.Empty);
        FirstFitComboBox.Items.AddRange(suitableFits.ToArray());
    }


    private void UpdateSecondFitOptions()
    {
        // Captured before Clear, because clearing the items also drops the selection.
        var currentSelectedSecondFit = SecondFitComboBox.SelectedItem as CompletedFitComboBoxItem;

        SecondFitComboBox.Items.Clear();

        var firstSelectedFit = FirstFitComboBox.SelectedItem as CompletedFitComboBoxItem;
        if (firstSelectedFit is null)
        {
            SecondFitComboBox.Enabled = false;
            return;
        }

        // The != test compares references, so it excludes only the exact fit already chosen first,
        // while HaveSameData keeps fits whose observations match it.
        var suitableFits = model.CompletedFits
            .Where(x => IsSuitableFitSequence(x) && x != firstSelectedFit.CompletedFitSequence && HaveSameData(x, firstSelectedFit.CompletedFitSequence))
            .Select(x => new CompletedFitComboBoxItem(x));
        if (!suitableFits.Any())
        {
            // The placeholder is a string, not a wrapper, so the third list sees no second fit and
            // stays disabled.
            SecondFitComboBox.Items.Add("No completed fits with same observations");
            SecondFitComboBox.SelectedIndex = 0;
            SecondFitComboBox.Enabled = false;
            return;
        }

        SecondFitComboBox.Enabled = true;
        SecondFitComboBox.Items.Add(string.Empty);
        SecondFitComboBox.Items.AddRange(suitableFits.ToArray());

        // Restore previous selection, if possible
        if (currentSelectedSecondFit is not null)
        {
            // Matching is by fit reference because the wrappers were just recreated; setting
            // SelectedItem raises SelectedIndexChanged, which rebuilds the third list.
            var itemToSelect = SecondFitComboBox.Items.OfType<CompletedFitComboBoxItem>()
                .FirstOrDefault(x => x.CompletedFitSequence == currentSelectedSecondFit.CompletedFitSequence);
            if (itemToSelect is not null)
            {
                SecondFitComboBox.SelectedItem = itemToSelect;
            }
        }
    }


    private void UpdateThirdFitOptions()
    {
        var currentSelectedThirdFit = ThirdFitComboBox.SelectedItem as CompletedFitComboBoxItem;

        ThirdFitComboBox.Items.Clear();

        var firstSelectedFit = FirstFitComboBox.SelectedItem as CompletedFitComboBoxItem;
        var secondSelectedFit = SecondFitComboBox.SelectedItem as CompletedFitComboBoxItem;
        if (firstSelectedFit is null || secondSelectedFit is null)
        {
            ThirdFitComboBox.Enabled = false;
            return;
        }

        // Only the first fit's data is compared, since any second fit already has the same
        // observations as the first.
        var suitableFits = model.CompletedFits
            .Where(x =>
                IsSuitableFitSequence(x) && x != firstSelectedFit.CompletedFitSequence &&
                x != secondSelectedFit.CompletedFitSequence && HaveSameData(x, firstSelectedFit.CompletedFitSequence))
            .Select(x => new CompletedFitComboBoxItem(x));
        if (!suitableFits.Any())
        {
            ThirdFitComboBox.Items.Add("No further completed fits with same observations");
            ThirdFitComboBox.SelectedIndex = 0;
            ThirdFitComboBox.Enabled = false;
            return;
        }

        ThirdFitComboBox.Enabled = true;
        ThirdFitComboBox.Items.Add(string.Empty);
        ThirdFitComboBox.Items.AddRange(suitableFits.ToArray());

        // Restore previous selection, if possible
        if (currentSelectedThirdFit is not null)
        {
            var itemToSelect = ThirdFitComboBox.Items.OfType<CompletedFitComboBoxItem>()
                .FirstOrDefault(x => x.CompletedFitSequence == currentSelectedThirdFit.CompletedFitSequence);
            if (itemToSelect is not null)
            {
                ThirdFitComboBox.SelectedItem = itemToSelect;
            }
        }
    }


    private void AdvancedNaftaSpreadsheetForm_Shown(object? sender, EventArgs e)
    {
        InitialiseForm();
    }


    /// <summary>
    /// The second list is rebuilt before the third, because the third depends on the second list's
    /// new selection.
    /// </summary>
    private void FirstFitComboBox_SelectedIndexChanged(object? sender, EventArgs e)
    {
        SaveSpreadsheetButton.Enabled = FirstFitComboBox.SelectedItem is CompletedFitComboBoxItem;

        UpdateSecondFitOptions();
        UpdateThirdFitOptions();
    }


    private void SecondFitComboBox_SelectedIndexChanged(object? sender, EventArgs e)
    {
        UpdateThirdFitOptions();
    }


    private void SaveSpreadsheetButton_Click(object? sender, EventArgs e)
    {
        // A cancelled file dialog leaves the form open with its choices intact.
        if (SaveSpreadsheetDialog.ShowDialog(this) != DialogResult.OK) return;

        ExcelPackage? package = null;
        // The null-forgiving operator relies on the save button being enabled only while the first
        // list holds a wrapper item.
        var firstSequence = GetCompletedFitSequence(FirstFitComboBox)!;
        var secondSequence = GetCompletedFitSequence(SecondFitComboBox);
        var thirdSequence = GetCompletedFitSequence(ThirdFitComboBox);
        try
        {
            package = spreadsheetGenerator.GenerateCustomNaftaSpreadsheet(firstSequence, secondSequence, thirdSequence);
        }
        catch (Exception ex)
        {
            try
            {
                if (package is not null) package.Dispose();
            }
            catch
            {
            }

            // Generation failures are reported in an error dialog and the form stays open so the
            // user can retry.
            var taskDialogPage = new TaskDialogPage
            {
                Caption = "CAKE",
                Text = string.Format(UIStrings.NaftaSpreadsheetGenerationError, ex.Message),
                Icon = TaskDialogIcon.Error,
                Buttons = { TaskDialogButton.OK },
            };
            TaskDialog.ShowDialog(taskDialogPage, TaskDialogStartupLocation.CenterOwner);
            return;
        }

        // The finally block disposes the package whether or not the save succeeds, including when
        // the catch block returns early.
        try
        {
            package.SaveAs(new SysIO.FileInfo(SaveSpreadsheetDialog.FileName));
        }
        catch (Exception ex)
        {
            var taskDialogPage = new TaskDialogPage
            {
                Caption = "CAKE",
                Text = "The spreadsheet could not be saved: " + ex.Message,
                Icon = TaskDialogIcon.Error,
                Buttons = { TaskDialogButton.OK },
            };
            TaskDialog.ShowDialog(taskDialogPage, TaskDialogStartupLocation.CenterOwner);
            return;
        }
        finally
        {
            package.Dispose();
        }


        // The button is disabled before the file is opened; UseShellExecute has the shell open the
        // saved file by its type.
        SaveSpreadsheetButton.Enabled = false;
        var process =
            new Process { StartInfo = { UseShellExecute = true, FileName = SaveSpreadsheetDialog.FileName } };
        process.StartDocument();

        // Setting DialogResult to OK tells the caller the spreadsheet was written before the form
        // closes.
        DialogResult = DialogResult.OK;
        Close();
    }


    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        // Disposes the designer container only on an explicit Dispose call, not from a finaliser.
        if (disposing && components is not null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }


    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        var resources = new ComponentResourceManager(typeof(AdvancedNaftaSpreadsheetForm));
        HelpText = new Label();
        HorizontalDivider = new Label();
        SaveSpreadsheetButton = new Button();
        CancelButton = new Button();
        NoSuitableFitsWarning = new Label();
        SaveSpreadsheetDialog = new SaveFileDialog();
        FirstFitLabel = new Label();
        FirstFitComboBox = new ComboBox();
        SecondFitLabel = new Label();
        SecondFitComboBox = new ComboBox();
        ThirdFitLabel = new Label();
        ThirdFitComboBox = new ComboBox();
        tableLayoutPanelOuter = new TableLayoutPanel();
        tableLayoutPanelBottom = new TableLayoutPanel();
        tableLayoutPanelCentre = new TableLayoutPanel();
        tableLayoutPanelOuter.SuspendLayout();
        tableLayoutPanelBottom.SuspendLayout();
        tableLayoutPanelCentre.SuspendLayout();
        SuspendLayout();
        // 
        // HelpText
        // 
        HelpText.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        HelpText.Location = new Point(3, 0);
        HelpText.Name = "HelpText";
        HelpText.Padding = new Padding(5);
        HelpText.Size = new Size(436, 80);
        HelpText.TabIndex = 0;
        HelpText.Text = resources.GetString("HelpText.Text");
        HelpText.UseCompatibleTextRendering = true;
        // 
        // HorizontalDivider
        // 
        HorizontalDivider.Anchor = AnchorStyles.Left | AnchorStyles.Right;
        HorizontalDivider.BorderStyle = BorderStyle.Fixed3D;
        HorizontalDivider.Location = new Point(3, 84);
        HorizontalDivider.Name = "HorizontalDivider";
        HorizontalDivider.Size = new Size(436, 2);
        HorizontalDivider.TabIndex = 4;
        // 
        // SaveSpreadsheetButton
        // 
        SaveSpreadsheetButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        SaveSpreadsheetButton.Enabled = false;
        SaveSpreadsheetButton.Location = new Point(249, 3);
        SaveSpreadsheetButton.Name = "SaveSpreadsheetButton";
        SaveSpreadsheetButton.Size = new Size(114, 28);
        SaveSpreadsheetButton.TabIndex = 40;
        SaveSpreadsheetButton.Text = "&Save Spreadsheet";
        SaveSpreadsheetButton.UseVisualStyleBackColor = true;
        SaveSpreadsheetButton.Click += SaveSpreadsheetButton_Click;
        // 
        // CancelButton
        // 
        CancelButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        CancelButton.DialogResult = DialogResult.Cancel;
        CancelButton.Location = new Point(369, 3);
        CancelButton.Name = "CancelButton";
        CancelButton.Size = new Size(64, 28);
        CancelButton.TabIndex = 50;
        CancelButton.Text = "&Cancel";
        CancelButton.UseVisualStyleBackColor = true;
        // 
        // NoSuitableFitsWarning
        // 
        NoSuitableFitsWarning.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        NoSuitableFitsWarning.AutoSize = true;
        NoSuitableFitsWarning.ForeColor = Color.Red;
        NoSuitableFitsWarning.Location = new Point(3, 0);
        NoSuitableFitsWarning.Name = "NoSuitableFitsWarning";
        NoSuitableFitsWarning.Size = new Size(240, 34);
        NoSuitableFitsWarning.TabIndex = 51;
        NoSuitableFitsWarning.Text = "No suitable completed fits";
        NoSuitableFitsWarning.TextAlign = ContentAlignment.MiddleLeft;
        NoSuitableFitsWarning.Visible = false;
        // 
        // SaveSpreadsheetDialog
        // 
        SaveSpreadsheetDialog.DefaultExt = "xlsx";
        SaveSpreadsheetDialog.Filter = "Excel Workbook|*.xlsx|All files|*.*";
        SaveSpreadsheetDialog.Title = "Save NAFTA Spreadsheet";
        // 
        // FirstFitLabel
        // 
        FirstFitLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        FirstFitLabel.AutoSize = true;
        FirstFitLabel.Location = new Point(3, 0);
        FirstFitLabel.MinimumSize = new Size(0, 16);
        FirstFitLabel.Name = "FirstFitLabel";
        FirstFitLabel.Size = new Size(124, 29);
        FirstFitLabel.TabIndex = 12;
        FirstFitLabel.Text = "&First completed fit:";
        FirstFitLabel.TextAlign = ContentAlignment.MiddleRight;
        // 
        // FirstFitComboBox
        // 
        FirstFitComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        FirstFitComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        FirstFitComboBox.FormattingEnabled = true;
        FirstFitComboBox.Location = new Point(133, 3);
        FirstFitComboBox.Name = "FirstFitComboBox";
        FirstFitComboBox.Size = new Size(300, 21);
        FirstFitComboBox.TabIndex = 11;
        FirstFitComboBox.SelectedIndexChanged += FirstFitComboBox_SelectedIndexChanged;
        // 
        // SecondFitLabel
        // 
        SecondFitLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        SecondFitLabel.AutoSize = true;
        SecondFitLabel.Location = new Point(3, 29);
        SecondFitLabel.MinimumSize = new Size(0, 16);
        SecondFitLabel.Name = "SecondFitLabel";
        SecondFitLabel.Size = new Size(124, 29);
        SecondFitLabel.TabIndex = 22;
        SecondFitLabel.Text = "S&econd completed fit:";
        SecondFitLabel.TextAlign = ContentAlignment.MiddleRight;
        // 
        // SecondFitComboBox
        // 
        SecondFitComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        SecondFitComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        SecondFitComboBox.FormattingEnabled = true;
        SecondFitComboBox.Location = new Point(133, 32);
        SecondFitComboBox.Name = "SecondFitComboBox";
        SecondFitComboBox.Size = new Size(300, 21);
        SecondFitComboBox.TabIndex = 21;
        SecondFitComboBox.SelectedIndexChanged += SecondFitComboBox_SelectedIndexChanged;
        // 
        // ThirdFitLabel
        // 
        ThirdFitLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        ThirdFitLabel.AutoSize = true;
        ThirdFitLabel.Location = new Point(3, 58);
        ThirdFitLabel.MinimumSize = new Size(0, 16);
        ThirdFitLabel.Name = "ThirdFitLabel";
        ThirdFitLabel.Size = new Size(124, 32);
        ThirdFitLabel.TabIndex = 32;
        ThirdFitLabel.Text = "&Third completed fit:";
        ThirdFitLabel.TextAlign = ContentAlignment.MiddleRight;
        // 
        // ThirdFitComboBox
        // 
        ThirdFitComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        ThirdFitComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        ThirdFitComboBox.FormattingEnabled = true;
        ThirdFitComboBox.Location = new Point(133, 61);
        ThirdFitComboBox.Name = "ThirdFitComboBox";
        ThirdFitComboBox.Size = new Size(300, 21);
        ThirdFitComboBox.TabIndex = 31;
        // 
        // tableLayoutPanelOuter
        // 
        tableLayoutPanelOuter.ColumnCount = 1;
        tableLayoutPanelOuter.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        tableLayoutPanelOuter.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
        tableLayoutPanelOuter.Controls.Add(tableLayoutPanelBottom, 0, 3);
        tableLayoutPanelOuter.Controls.Add(tableLayoutPanelCentre, 0, 2);
        tableLayoutPanelOuter.Controls.Add(HelpText, 0, 0);
        tableLayoutPanelOuter.Controls.Add(HorizontalDivider, 0, 1);
        tableLayoutPanelOuter.Dock = DockStyle.Fill;
        tableLayoutPanelOuter.Location = new Point(0, 0);
        tableLayoutPanelOuter.Name = "tableLayoutPanelOuter";
        tableLayoutPanelOuter.RowCount = 4;
        tableLayoutPanelOuter.RowStyles.Add(new RowStyle(SizeType.Absolute, 80F));
        tableLayoutPanelOuter.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F));
        tableLayoutPanelOuter.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        tableLayoutPanelOuter.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
        tableLayoutPanelOuter.Size = new Size(442, 226);
        tableLayoutPanelOuter.TabIndex = 55;
        // 
        // tableLayoutPanelBottom
        // 
        tableLayoutPanelBottom.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        tableLayoutPanelBottom.ColumnCount = 3;
        tableLayoutPanelBottom.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        tableLayoutPanelBottom.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 120F));
        tableLayoutPanelBottom.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 70F));
        tableLayoutPanelBottom.Controls.Add(CancelButton, 2, 0);
        tableLayoutPanelBottom.Controls.Add(SaveSpreadsheetButton, 1, 0);
        tableLayoutPanelBottom.Controls.Add(NoSuitableFitsWarning, 0, 0);
        tableLayoutPanelBottom.Location = new Point(3, 189);
        tableLayoutPanelBottom.Name = "tableLayoutPanelBottom";
        tableLayoutPanelBottom.RowCount = 1;
        tableLayoutPanelBottom.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        tableLayoutPanelBottom.Size = new Size(436, 34);
        tableLayoutPanelBottom.TabIndex = 56;
        // 
        // tableLayoutPanelCentre
        // 
        tableLayoutPanelCentre.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        tableLayoutPanelCentre.ColumnCount = 2;
        tableLayoutPanelCentre.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 130F));
        tableLayoutPanelCentre.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        tableLayoutPanelCentre.Controls.Add(ThirdFitComboBox, 1, 2);
        tableLayoutPanelCentre.Controls.Add(ThirdFitLabel, 0, 2);
        tableLayoutPanelCentre.Controls.Add(SecondFitComboBox, 1, 1);
        tableLayoutPanelCentre.Controls.Add(SecondFitLabel, 0, 1);
        tableLayoutPanelCentre.Controls.Add(FirstFitComboBox, 1, 0);
        tableLayoutPanelCentre.Controls.Add(FirstFitLabel, 0, 0);
        tableLayoutPanelCentre.Location = new Point(3, 93);
        tableLayoutPanelCentre.Name = "tableLayoutPanelCentre";
        tableLayoutPanelCentre.RowCount = 3;
        tableLayoutPanelCentre.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33F));
        tableLayoutPanelCentre.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33F));
        tableLayoutPanelCentre.RowStyles.Add(new RowStyle(SizeType.Percent, 33.34F));
        tableLayoutPanelCentre.Size = new Size(436, 90);
        tableLayoutPanelCentre.TabIndex = 57;
        // 
        // AdvancedNaftaSpreadsheetForm
        // 
        AcceptButton = SaveSpreadsheetButton;
        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(442, 226);
        Controls.Add(tableLayoutPanelOuter);
        Font = new Font("Segoe UI", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "AdvancedNaftaSpreadsheetForm";
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.Manual;
        Text = "Generate Advanced NAFTA Spreadsheet";
        Shown += AdvancedNaftaSpreadsheetForm_Shown;
        tableLayoutPanelOuter.ResumeLayout(false);
        tableLayoutPanelBottom.ResumeLayout(false);
        tableLayoutPanelBottom.PerformLayout();
        tableLayoutPanelCentre.ResumeLayout(false);
        tableLayoutPanelCentre.PerformLayout();
        ResumeLayout(false);
    }
}
