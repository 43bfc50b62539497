/*
 * Asks, in a modal dialog, whether parameters go to all data groups, only the current one, or
 * nowhere when the named data set was not found. ShowDialog resets the public DialogResult field
 * to Cancel, sizes the text box to the message and opens the form. Each button handler stores its
 * choice in that field and closes the form. Callers read the field afterwards, because the
 * returned System.Windows.Forms.DialogResult cannot tell All from Current.
 */
namespace Com.Norritor.Cake.CakeApp.UI.Forms
{
    using Com.Norritor.Cake.CakeApp.Properties;

    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A modal dialog box.
    /// </summary>
    public class UnableToDetermineDataGroupForCopyingParametersForm : Form
    {
        #region Public interface

        /// <summary>
        /// This field hides the inherited Form.DialogResult property, so inside this class
        /// DialogResult means the field.
        /// </summary>
        public UnableToDetermineDataGroupForCopyingParametersDialogResult DialogResult;

        public UnableToDetermineDataGroupForCopyingParametersForm()
        {
            this.Icon = Program.Icon;

            this.InitializeComponent();
        }


        public DialogResult ShowDialog(
            IWin32Window owner,
            string dataSetName)
        {
            // Resetting first makes a reused form, or any close that skips the button handlers,
            // report Cancel instead of an earlier choice.
            this.DialogResult = UnableToDetermineDataGroupForCopyingParametersDialogResult.Cancel;

            var message = $"Could not determine which data group to copy to:" +
                $"{Environment.NewLine}{Environment.NewLine}" +
                $"The dataset \"{dataSetName}\" was not found." +
                $"{Environment.NewLine}{Environment.NewLine}" +
                $"Should parameters be copied to all data groups, or only the currently selected one?" +
                $"{Environment.NewLine}";

            var graphics = Graphics.FromHwnd(this.warningReasonTextBox.Handle);

            var size = graphics.MeasureString(message, this.warningReasonTextBox.Font, this.warningReasonTextBox.Size.Width, StringFormat.GenericDefault);

            // Unlike a height-only resize, both width and height come from the measurement, and
            // ToSize drops fractional pixels.
            this.warningReasonTextBox.Size = size.ToSize();

            this.warningReasonTextBox.Text = message;

            return this.ShowDialog(owner);
        }

        #endregion

        #region Private interface

        private void AllGroupsButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = UnableToDetermineDataGroupForCopyingParametersDialogResult.All;

            this.Close();
        }


        private void CurrentGroupButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = UnableToDetermineDataGroupForCopyingParametersDialogResult.Current;

            this.Close();
        }

        /// <summary>
        /// The designer also gives this button DialogResult.Cancel, which ends the modal loop by
        /// itself; the handler still sets the field.
        /// </summary>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = UnableToDetermineDataGroupForCopyingParametersDialogResult.Cancel;

            this.Close();
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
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
            this.buttonsPanel = new System.Windows.Forms.TableLayoutPanel();
            this.currentGroupButton = new System.Windows.Forms.Button();
            this.allGroupsButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.warningPictureBox = new System.Windows.Forms.PictureBox();
            this.warningReasonTextBox = new TextBox();
            this.textPanel = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanelOuter = new System.Windows.Forms.TableLayoutPanel();
            this.buttonsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.warningPictureBox)).BeginInit();
            this.textPanel.SuspendLayout();
            this.tableLayoutPanelOuter.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonsPanel
            // 
            this.buttonsPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonsPanel.BackColor = SystemColors.Window;
            this.buttonsPanel.ColumnCount = 3;
            this.buttonsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33F));
            this.buttonsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33F));
            this.buttonsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.34F));
            this.buttonsPanel.Controls.Add(this.currentGroupButton, 0, 0);
            this.buttonsPanel.Controls.Add(this.allGroupsButton, 1, 0);
            this.buttonsPanel.Controls.Add(this.cancelButton, 2, 0);
            this.buttonsPanel.Location = new System.Drawing.Point(3, 127);
            this.buttonsPanel.Name = "buttonsPanel";
            this.buttonsPanel.RowCount = 1;
            this.buttonsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.buttonsPanel.Size = new System.Drawing.Size(344, 39);
            this.buttonsPanel.TabIndex = 1;
            // 
            // currentGroupButton
            // 
            this.currentGroupButton.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.currentGroupButton.Location = new System.Drawing.Point(8, 8);
            this.currentGroupButton.Margin = new System.Windows.Forms.Padding(8);
            this.currentGroupButton.Name = "currentGroupButton";
            this.currentGroupButton.Size = new System.Drawing.Size(98, 23);
            this.currentGroupButton.TabIndex = 2;
            this.currentGroupButton.Text = "Current &Group";
            this.currentGroupButton.UseVisualStyleBackColor = true;
            this.currentGroupButton.Click += this.CurrentGroupButton_Click;
            // 
            // allGroupsButton
            // 
            this.allGroupsButton.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.allGroupsButton.Location = new System.Drawing.Point(122, 8);
            this.allGroupsButton.Margin = new System.Windows.Forms.Padding(8);
            this.allGroupsButton.Name = "allGroupsButton";
            this.allGroupsButton.Size = new System.Drawing.Size(98, 23);
            this.allGroupsButton.TabIndex = 3;
            this.allGroupsButton.Text = "&All Groups";
            this.allGroupsButton.UseVisualStyleBackColor = true;
            this.allGroupsButton.Click += this.AllGroupsButton_Click;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(236, 8);
            this.cancelButton.Margin = new System.Windows.Forms.Padding(8);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(100, 23);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += this.CancelButton_Click;
            // 
            // warningPictureBox
            // 
            this.warningPictureBox.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.warningPictureBox.Image = global::Com.Norritor.Cake.CakeApp.Properties.Resources.messagebox_warning;
            this.warningPictureBox.Location = new System.Drawing.Point(12, 10);
            this.warningPictureBox.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
            this.warningPictureBox.Name = "warningPictureBox";
            this.warningPictureBox.Size = new System.Drawing.Size(35, 35);
            this.warningPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.warningPictureBox.TabIndex = 3;
            this.warningPictureBox.TabStop = false;
            // 
            // warningReasonTextBox
            // 
            this.warningReasonTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.warningReasonTextBox.BackColor = SystemColors.Window;
            this.warningReasonTextBox.BorderStyle = BorderStyle.None;
            this.warningReasonTextBox.Location = new System.Drawing.Point(72, 10);
            this.warningReasonTextBox.Margin = new System.Windows.Forms.Padding(12, 10, 12, 12);
            this.warningReasonTextBox.Multiline = true;
            this.warningReasonTextBox.Name = "warningReasonTextBox";
            this.warningReasonTextBox.ReadOnly = true;
            this.warningReasonTextBox.Size = new System.Drawing.Size(260, 96);
            this.warningReasonTextBox.TabIndex = 1;
            this.warningReasonTextBox.Text = "<TEXT>";
            // 
            // textPanel
            // 
            this.textPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textPanel.AutoSize = true;
            this.textPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.textPanel.ColumnCount = 2;
            this.textPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 60F));
            this.textPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.textPanel.Controls.Add(this.warningPictureBox, 0, 0);
            this.textPanel.Controls.Add(this.warningReasonTextBox, 1, 0);
            this.textPanel.Location = new System.Drawing.Point(3, 3);
            this.textPanel.Name = "textPanel";
            this.textPanel.RowCount = 1;
            this.textPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.textPanel.Size = new System.Drawing.Size(344, 118);
            this.textPanel.TabIndex = 5;
            // 
            // tableLayoutPanelOuter
            // 
            this.tableLayoutPanelOuter.AutoSize = true;
            this.tableLayoutPanelOuter.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelOuter.ColumnCount = 1;
            this.tableLayoutPanelOuter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelOuter.Controls.Add(this.textPanel, 0, 0);
            this.tableLayoutPanelOuter.Controls.Add(this.buttonsPanel, 0, 1);
            this.tableLayoutPanelOuter.Dock = DockStyle.Fill;
            this.tableLayoutPanelOuter.Location = new Point(0, 0);
            this.tableLayoutPanelOuter.MinimumSize = new Size(314, 136);
            this.tableLayoutPanelOuter.Name = "tableLayoutPanelOuter";
            this.tableLayoutPanelOuter.RowCount = 2;
            this.tableLayoutPanelOuter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelOuter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 45F));
            this.tableLayoutPanelOuter.Size = new System.Drawing.Size(350, 169);
            this.tableLayoutPanelOuter.TabIndex = 6;
            // 
            // UnableToDetermineDataGroupForCopyingParametersForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(350, 169);
            this.ControlBox = false;
            this.Controls.Add(this.tableLayoutPanelOuter);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(330, 175);
            this.Name = "UnableToDetermineDataGroupForCopyingParametersForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Data Group Not Determined";
            this.buttonsPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.warningPictureBox)).EndInit();
            this.textPanel.ResumeLayout(false);
            this.textPanel.PerformLayout();
            this.tableLayoutPanelOuter.ResumeLayout(false);
            this.tableLayoutPanelOuter.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel buttonsPanel;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button allGroupsButton;
        private System.Windows.Forms.PictureBox warningPictureBox;
        private TextBox warningReasonTextBox;
        private System.Windows.Forms.TableLayoutPanel textPanel;
        private System.Windows.Forms.Button currentGroupButton;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelOuter;

        #endregion
    }
}
