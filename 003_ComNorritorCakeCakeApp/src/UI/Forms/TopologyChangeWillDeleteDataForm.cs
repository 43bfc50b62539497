/*
 * Shows a modal warning that removing compartments or changing the topology will lose data in the
 * listed data sets. Each ShowDialog overload builds its message, passes it to
 * ResizeAndPopulateTextBox to fit the text box height, then opens the form modally. Continue (or
 * Enter) returns OK, and Cancel (or Escape) returns Cancel. Callers read DontWarnAgain after the
 * dialog returns.
 */
namespace Com.Norritor.Cake.CakeApp.UI.Forms
{
    using Com.Norritor.Cake.CakeApp.Properties;

    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// A dialog box that displays a warning message and two buttons: Continue and Cancel.  If the check box is
    /// checked, review of the warning can be disabled for the current session.
    /// </summary>
    public class TopologyChangeWillDeleteDataForm : Form
    {
        public TopologyChangeWillDeleteDataForm()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Reads the check box directly, so it holds the user's choice once the dialog has
        /// returned; nothing in this form clears it between shows.
        /// </summary>
        public bool DontWarnAgain => this.dontWarnAgainCheckBox.Checked;


        public DialogResult ShowDialog(
            IWin32Window owner,
            IEnumerable<string> affectedCompartments,
            IEnumerable<string> affectedDataSets)
        {
            // Count() and string.Join each enumerate the sequence. For "A" the text reads
            // "Removing the compartment A will result..."; for "A" and "B" it reads "Removing the
            // compartments:", a blank line, "A, B", a blank line, then "will result...".
            var multipleCompartments = affectedCompartments.Count() > 1;
            var pluralizeCompartment = multipleCompartments ? "s" : string.Empty;

            var message = $"Removing the compartment{pluralizeCompartment}{(multipleCompartments ? ":" + Environment.NewLine + Environment.NewLine : " ")}{string.Join(", ", affectedCompartments)}{(multipleCompartments ? Environment.NewLine + Environment.NewLine : " ")}will result in loss of data for the following data sets:{Environment.NewLine}{Environment.NewLine}{string.Join(Environment.NewLine, affectedDataSets)}{Environment.NewLine}{Environment.NewLine}Continue with the change?{Environment.NewLine}{Environment.NewLine}";

            this.ResizeAndPopulateTextBox(message);

            return this.ShowDialog(owner);
        }


        public DialogResult ShowDialog(
            IWin32Window owner,
            IEnumerable<string> affectedDataSets)
        {
            // For one data set "D" the first sentence ends ": D."; for several, each name gets its
            // own line after a blank line. Single() throws InvalidOperationException on an empty
            // sequence, so callers must pass at least one name.
            var multipleDataSets = affectedDataSets.Count() > 1;

            var message = $"This action will change the topology and result in loss of data for the following data set{(multipleDataSets ? "s:" + Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine, affectedDataSets) : ": " + affectedDataSets.Single() + ".")}{Environment.NewLine}{Environment.NewLine}Continue with the change?{Environment.NewLine}{Environment.NewLine}";

            this.ResizeAndPopulateTextBox(message);

            return this.ShowDialog(owner);
        }


        private void ResizeAndPopulateTextBox(string message)
        {
            // Reading Handle creates the window if needed, so measuring works before the form is
            // shown.
            var graphics = Graphics.FromHwnd(this.warningTextBox.Handle);

            // Passing the box width makes MeasureString wrap at that width, so only the height
            // changes. The cast drops fractions, and the designer's MinimumSize keeps the box at
            // least 100 pixels tall.
            var textSize = graphics.MeasureString(message, this.warningTextBox.Font, this.warningTextBox.Size.Width, StringFormat.GenericDefault);

            this.warningTextBox.Size = new Size(this.warningTextBox.Size.Width, (int)textSize.Height);

            this.warningTextBox.Text = message;
        }

        #region Private interface

        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.textPanel = new TableLayoutPanel();
            this.warningPictureBox = new PictureBox();
            this.warningTextBox = new TextBox();
            this.buttonsPanel = new TableLayoutPanel();
            this.dontWarnAgainCheckBox = new CheckBox();
            this.continueButton = new Button();
            this.cancelButton = new Button();
            this.tableLayoutPanelOuter = new TableLayoutPanel();
            this.textPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)this.warningPictureBox).BeginInit();
            this.buttonsPanel.SuspendLayout();
            this.tableLayoutPanelOuter.SuspendLayout();
            this.SuspendLayout();
            // 
            // textPanel
            // 
            this.textPanel.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.textPanel.AutoSize = true;
            this.textPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.textPanel.BackColor = SystemColors.Window;
            this.textPanel.ColumnCount = 2;
            this.textPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 60F));
            this.textPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.textPanel.Controls.Add(this.warningPictureBox, 0, 0);
            this.textPanel.Controls.Add(this.warningTextBox, 1, 0);
            this.textPanel.Location = new Point(4, 3);
            this.textPanel.Margin = new Padding(4, 3, 4, 3);
            this.textPanel.Name = "textPanel";
            this.textPanel.RowCount = 1;
            this.textPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.textPanel.Size = new Size(462, 122);
            this.textPanel.TabIndex = 6;
            // 
            // warningPictureBox
            // 
            this.warningPictureBox.Anchor = AnchorStyles.Top;
            this.warningPictureBox.Image = Resources.messagebox_warning;
            this.warningPictureBox.Location = new Point(9, 10);
            this.warningPictureBox.Margin = new Padding(4, 10, 4, 3);
            this.warningPictureBox.Name = "warningPictureBox";
            this.warningPictureBox.Size = new Size(41, 40);
            this.warningPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            this.warningPictureBox.TabIndex = 3;
            this.warningPictureBox.TabStop = false;
            // 
            // warningTextBox
            // 
            this.warningTextBox.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.warningTextBox.BackColor = SystemColors.Window;
            this.warningTextBox.BorderStyle = BorderStyle.None;
            this.warningTextBox.Location = new Point(72, 10);
            this.warningTextBox.Margin = new Padding(12, 10, 12, 12);
            this.warningTextBox.MinimumSize = new Size(0, 100);
            this.warningTextBox.Multiline = true;
            this.warningTextBox.Name = "warningTextBox";
            this.warningTextBox.ReadOnly = true;
            this.warningTextBox.Size = new Size(378, 100);
            this.warningTextBox.TabIndex = 1;
            this.warningTextBox.Text = "<Text>";
            // 
            // buttonsPanel
            // 
            this.buttonsPanel.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.buttonsPanel.BackColor = SystemColors.Control;
            this.buttonsPanel.ColumnCount = 3;
            this.buttonsPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.buttonsPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80F));
            this.buttonsPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80F));
            this.buttonsPanel.Controls.Add(this.dontWarnAgainCheckBox, 0, 0);
            this.buttonsPanel.Controls.Add(this.continueButton, 1, 0);
            this.buttonsPanel.Controls.Add(this.cancelButton, 2, 0);
            this.buttonsPanel.Location = new Point(4, 131);
            this.buttonsPanel.Margin = new Padding(4, 3, 4, 3);
            this.buttonsPanel.Name = "buttonsPanel";
            this.buttonsPanel.RowCount = 1;
            this.buttonsPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.buttonsPanel.Size = new Size(462, 71);
            this.buttonsPanel.TabIndex = 4;
            // 
            // dontWarnAgainCheckBox
            // 
            this.dontWarnAgainCheckBox.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.dontWarnAgainCheckBox.AutoSize = true;
            this.dontWarnAgainCheckBox.Location = new Point(4, 3);
            this.dontWarnAgainCheckBox.Margin = new Padding(4, 3, 12, 3);
            this.dontWarnAgainCheckBox.Name = "dontWarnAgainCheckBox";
            this.dontWarnAgainCheckBox.Size = new Size(286, 65);
            this.dontWarnAgainCheckBox.TabIndex = 2;
            this.dontWarnAgainCheckBox.Text = "&Do not warn me again in this session";
            this.dontWarnAgainCheckBox.UseVisualStyleBackColor = true;
            // 
            // continueButton
            // 
            this.continueButton.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.continueButton.DialogResult = DialogResult.OK;
            this.continueButton.Location = new Point(306, 3);
            this.continueButton.Margin = new Padding(4, 3, 4, 3);
            this.continueButton.Name = "continueButton";
            this.continueButton.Size = new Size(72, 65);
            this.continueButton.TabIndex = 3;
            this.continueButton.Text = "C&ontinue";
            this.continueButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point(386, 3);
            this.cancelButton.Margin = new Padding(4, 3, 4, 3);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(72, 65);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanelOuter
            // 
            this.tableLayoutPanelOuter.AutoSize = true;
            this.tableLayoutPanelOuter.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelOuter.ColumnCount = 1;
            this.tableLayoutPanelOuter.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanelOuter.Controls.Add(this.textPanel, 0, 0);
            this.tableLayoutPanelOuter.Controls.Add(this.buttonsPanel, 0, 1);
            this.tableLayoutPanelOuter.Dock = DockStyle.Fill;
            this.tableLayoutPanelOuter.Location = new Point(0, 0);
            this.tableLayoutPanelOuter.MinimumSize = new Size(460, 172);
            this.tableLayoutPanelOuter.Name = "tableLayoutPanelOuter";
            this.tableLayoutPanelOuter.RowCount = 2;
            this.tableLayoutPanelOuter.RowStyles.Add(new RowStyle());
            this.tableLayoutPanelOuter.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            this.tableLayoutPanelOuter.Size = new Size(470, 205);
            this.tableLayoutPanelOuter.TabIndex = 7;
            // 
            // TopologyChangeWillDeleteDataForm
            // 
            this.AcceptButton = this.continueButton;
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(470, 205);
            this.ControlBox = false;
            this.Controls.Add(this.tableLayoutPanelOuter);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Margin = new Padding(4, 3, 4, 3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(476, 211);
            this.Name = "TopologyChangeWillDeleteDataForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Deleting Data";
            this.textPanel.ResumeLayout(false);
            this.textPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)this.warningPictureBox).EndInit();
            this.buttonsPanel.ResumeLayout(false);
            this.buttonsPanel.PerformLayout();
            this.tableLayoutPanelOuter.ResumeLayout(false);
            this.tableLayoutPanelOuter.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private TableLayoutPanel textPanel;
        private PictureBox warningPictureBox;
        private TextBox warningTextBox;
        private TableLayoutPanel buttonsPanel;
        private Button cancelButton;
        private Button continueButton;
        private CheckBox dontWarnAgainCheckBox;
        private TableLayoutPanel tableLayoutPanelOuter;

        #endregion
    }
}
