/*
 * Runs a modal dialog in which the user picks two different compartment columns, each given as a
 * key paired with display text, and chooses whether to also swap compartments. The caller passes
 * the columns to the ShowDialog overload, which sorts them into both combo boxes, preselects
 * entries and shows the form. Afterwards the caller reads Column1, Column2 and
 * SwapCompartmentsChecked. With fewer than two columns, a warning appears and Abort is returned
 * without showing the form.
 */
using System.ComponentModel;
using Com.Norritor.Cake.CakeApp.Utilities;

namespace Com.Norritor.Cake.CakeApp.UI.Forms
{
    public class SwapColumnsForm : Form
    {
        public SwapColumnsForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the key, not the displayed text, of the selected pair; ShowDialog sets
        /// SelectedIndex, so an item is selected.
        /// </summary>
        public string Column1
        {
            get
            {
                return ((KeyValuePair<string, string>)column1.SelectedItem!).Key;
            }
        }

        public string Column2
        {
            get
            {
                return ((KeyValuePair<string, string>)column2.SelectedItem!).Key;
            }
        }

        public bool SwapCompartmentsChecked
        {
            get
            {
                return SwapCompartmentsCheckBox.Checked;
            }
        }

        /// <summary>
        /// Returns Abort for fewer than two columns, Cancel when OK closes with both keys equal,
        /// and otherwise the form's own result.
        /// </summary>
        public DialogResult ShowDialog(Form owner, IDictionary<string, string> compartments, bool forceSwapCompartments, string preSelectedComponent1, string preSelectedComponent2)
        {
            if (compartments.Count < 2)
            {
                var dialog = new TaskDialogPage()
                {
                    Text = "You need at least two compartment columns to swap data. "
                        + "Select the compartments you want to swap in the topology before swapping.",
                    Caption = "CAKE",
                    Icon = TaskDialogIcon.Warning,
                    Buttons = { TaskDialogButton.OK }
                };
                TaskDialog.ShowDialog(dialog);
                return DialogResult.Abort;
            }

            column1.Items.Clear();
            // Each item stays a whole KeyValuePair, which Column1 and Column2 unbox, while the box
            // shows its Value.
            column1.DisplayMember = "Value";

            column2.Items.Clear();
            column2.DisplayMember = "Value";

            // Both boxes get the same sorted list, so an index names the same column in each,
            // which Ok_Click's index comparison relies on.
            var compartmentColumns = compartments
                .OrderBy(x => x.Key, new ParentThenAlphabeticallyComparer()).ToList();

            foreach (var column in compartmentColumns)
            {
                column1.Items.Add(column);
                column2.Items.Add(column);
            }

            // An unknown preselected key falls back to index 0 here and 1 below; the count check
            // above keeps index 1 valid.
            column1.SelectedIndex = compartmentColumns.Any(x => x.Key == preSelectedComponent1) ?
                compartmentColumns.FindIndex(x => x.Key == preSelectedComponent1) : 0;

            column2.SelectedIndex = compartmentColumns.Any(x => x.Key == preSelectedComponent2) ?
                compartmentColumns.FindIndex(x => x.Key == preSelectedComponent2) : 1;

            // When swapping is forced, the box is checked and disabled so the user cannot clear
            // it.
            SwapCompartmentsCheckBox.Checked = forceSwapCompartments;
            SwapCompartmentsCheckBox.Enabled = !forceSwapCompartments;
            StartPosition = FormStartPosition.CenterParent;

            var result = ShowDialog(owner);
            // Equal keys on OK are reported as Cancel, so callers never get OK with the same
            // column twice.
            if (result == DialogResult.OK && Column1 == Column2)
                result = DialogResult.Cancel;
            return result;
        }

        private void Ok_Click(object sender, EventArgs e)
        {
            // Returning without setting DialogResult keeps the dialog open for another choice.
            if (column1.SelectedIndex == column2.SelectedIndex)
            {
                var dialog = new TaskDialogPage()
                {
                    Text = "You can't swap a column with itself.",
                    Caption = "CAKE",
                    Icon = TaskDialogIcon.Warning,
                    Buttons = { TaskDialogButton.OK }
                };
                TaskDialog.ShowDialog(dialog);
                return;
            }

            // Unlike cancel, ok has no designer DialogResult, so setting it here is what closes
            // the form.
            DialogResult = DialogResult.OK;
        }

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
            column1 = new System.Windows.Forms.ComboBox();
            label1 = new System.Windows.Forms.Label();
            column2 = new System.Windows.Forms.ComboBox();
            label2 = new System.Windows.Forms.Label();
            cancel = new System.Windows.Forms.Button();
            ok = new System.Windows.Forms.Button();
            SwapCompartmentsCheckBox = new System.Windows.Forms.CheckBox();
            SwapCompartmentsLabel = new System.Windows.Forms.Label();
            tableLayoutPanelOuter = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutPanelTop = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutPanelBottom = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutPanelOuter.SuspendLayout();
            tableLayoutPanelTop.SuspendLayout();
            tableLayoutPanelBottom.SuspendLayout();
            SuspendLayout();
            // 
            // column1
            // 
            column1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            column1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            column1.FormattingEnabled = true;
            column1.Location = new System.Drawing.Point(74, 4);
            column1.Margin = new System.Windows.Forms.Padding(4);
            column1.Name = "column1";
            column1.Size = new System.Drawing.Size(250, 21);
            column1.TabIndex = 0;
            // 
            // label1
            // 
            label1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(4, 0);
            label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(62, 32);
            label1.TabIndex = 1;
            label1.Text = "Swap:";
            label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // column2
            // 
            column2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            column2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            column2.FormattingEnabled = true;
            column2.Location = new System.Drawing.Point(74, 36);
            column2.Margin = new System.Windows.Forms.Padding(4);
            column2.Name = "column2";
            column2.Size = new System.Drawing.Size(250, 21);
            column2.TabIndex = 2;
            // 
            // label2
            // 
            label2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(4, 32);
            label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(62, 32);
            label2.TabIndex = 3;
            label2.Text = "... with:";
            label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cancel
            // 
            cancel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            cancel.Location = new System.Drawing.Point(174, 10);
            cancel.Margin = new System.Windows.Forms.Padding(10);
            cancel.Name = "cancel";
            cancel.Size = new System.Drawing.Size(144, 33);
            cancel.TabIndex = 5;
            cancel.Text = "Cancel";
            cancel.UseVisualStyleBackColor = true;
            // 
            // ok
            // 
            ok.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            ok.FlatStyle = System.Windows.Forms.FlatStyle.System;
            ok.Location = new System.Drawing.Point(10, 10);
            ok.Margin = new System.Windows.Forms.Padding(10);
            ok.Name = "ok";
            ok.Size = new System.Drawing.Size(144, 33);
            ok.TabIndex = 4;
            ok.Text = "OK";
            ok.UseVisualStyleBackColor = true;
            ok.Click += Ok_Click;
            // 
            // SwapCompartmentsCheckBox
            // 
            SwapCompartmentsCheckBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            SwapCompartmentsCheckBox.AutoSize = true;
            SwapCompartmentsCheckBox.Location = new System.Drawing.Point(20, 73);
            SwapCompartmentsCheckBox.Margin = new System.Windows.Forms.Padding(20, 3, 3, 3);
            SwapCompartmentsCheckBox.Name = "SwapCompartmentsCheckBox";
            SwapCompartmentsCheckBox.Size = new System.Drawing.Size(311, 24);
            SwapCompartmentsCheckBox.TabIndex = 6;
            SwapCompartmentsCheckBox.Text = "&Also swap compartments";
            SwapCompartmentsCheckBox.UseVisualStyleBackColor = true;
            // 
            // SwapCompartmentsLabel
            // 
            SwapCompartmentsLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            SwapCompartmentsLabel.Location = new System.Drawing.Point(10, 100);
            SwapCompartmentsLabel.Margin = new System.Windows.Forms.Padding(10, 0, 3, 0);
            SwapCompartmentsLabel.Name = "SwapCompartmentsLabel";
            SwapCompartmentsLabel.Size = new System.Drawing.Size(321, 50);
            SwapCompartmentsLabel.TabIndex = 7;
            SwapCompartmentsLabel.Text = "Swapping compartments will swap the compartment names and data across all data sets.";
            SwapCompartmentsLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tableLayoutPanelOuter
            // 
            tableLayoutPanelOuter.ColumnCount = 1;
            tableLayoutPanelOuter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanelOuter.Controls.Add(tableLayoutPanelTop, 0, 0);
            tableLayoutPanelOuter.Controls.Add(SwapCompartmentsLabel, 0, 2);
            tableLayoutPanelOuter.Controls.Add(SwapCompartmentsCheckBox, 0, 1);
            tableLayoutPanelOuter.Controls.Add(tableLayoutPanelBottom, 0, 3);
            tableLayoutPanelOuter.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanelOuter.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanelOuter.Name = "tableLayoutPanelOuter";
            tableLayoutPanelOuter.RowCount = 4;
            tableLayoutPanelOuter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 70F));
            tableLayoutPanelOuter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            tableLayoutPanelOuter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            tableLayoutPanelOuter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanelOuter.Size = new System.Drawing.Size(334, 209);
            tableLayoutPanelOuter.TabIndex = 8;
            // 
            // tableLayoutPanelTop
            // 
            tableLayoutPanelTop.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            tableLayoutPanelTop.ColumnCount = 2;
            tableLayoutPanelTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 70F));
            tableLayoutPanelTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanelTop.Controls.Add(label1, 0, 0);
            tableLayoutPanelTop.Controls.Add(label2, 0, 1);
            tableLayoutPanelTop.Controls.Add(column1, 1, 0);
            tableLayoutPanelTop.Controls.Add(column2, 1, 1);
            tableLayoutPanelTop.Location = new System.Drawing.Point(3, 3);
            tableLayoutPanelTop.Name = "tableLayoutPanelTop";
            tableLayoutPanelTop.RowCount = 2;
            tableLayoutPanelTop.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanelTop.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanelTop.Size = new System.Drawing.Size(328, 64);
            tableLayoutPanelTop.TabIndex = 0;
            // 
            // tableLayoutPanelBottom
            // 
            tableLayoutPanelBottom.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            tableLayoutPanelBottom.ColumnCount = 2;
            tableLayoutPanelBottom.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanelBottom.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanelBottom.Controls.Add(ok, 0, 0);
            tableLayoutPanelBottom.Controls.Add(cancel, 1, 0);
            tableLayoutPanelBottom.Location = new System.Drawing.Point(3, 153);
            tableLayoutPanelBottom.Name = "tableLayoutPanelBottom";
            tableLayoutPanelBottom.RowCount = 1;
            tableLayoutPanelBottom.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanelBottom.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            tableLayoutPanelBottom.Size = new System.Drawing.Size(328, 53);
            tableLayoutPanelBottom.TabIndex = 8;
            // 
            // SwapColumnsForm
            // 
            AcceptButton = ok;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = cancel;
            ClientSize = new System.Drawing.Size(334, 209);
            Controls.Add(tableLayoutPanelOuter);
            Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            Margin = new System.Windows.Forms.Padding(4);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SwapColumnsForm";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            Text = "Swap Data";
            tableLayoutPanelOuter.ResumeLayout(false);
            tableLayoutPanelOuter.PerformLayout();
            tableLayoutPanelTop.ResumeLayout(false);
            tableLayoutPanelTop.PerformLayout();
            tableLayoutPanelBottom.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion
        private IContainer components;
        private ComboBox column1;
        private Label label1;
        private ComboBox column2;
        private Label label2;
        private Button cancel;
        private Button ok;
        private CheckBox SwapCompartmentsCheckBox;
        private Label SwapCompartmentsLabel;
        private TableLayoutPanel tableLayoutPanelOuter;
        private TableLayoutPanel tableLayoutPanelTop;
        private TableLayoutPanel tableLayoutPanelBottom;
    }
}
