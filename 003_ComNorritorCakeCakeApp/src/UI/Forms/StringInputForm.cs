/*
 * A caller fills the dialog through ShowPrompt, which blocks until OK, Cancel, Enter or Escape
 * closes it, and then reads Answer. OK and Cancel close the form through their DialogResult
 * values, and Enter and Escape are bound to them as the accept and cancel buttons.
 */
using System.ComponentModel;

namespace Com.Norritor.Cake.CakeApp.UI.Forms
{
    /// <summary>
    /// Asks the user for a single line of text, such as a new data sheet name.
    /// </summary>
    public class StringInputForm : Form
    {
        public StringInputForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The text in the box when the dialog closed.
        /// </summary>
        public string Answer
        {
            get
            {
                // The box is read directly, so it still holds the typed text after Cancel; callers
                // check the DialogResult from ShowPrompt first.
                return answer.Text;
            }
        }

        /// <summary>
        /// Shows the prompt with the default answer selected, so typing replaces it. The answer is
        /// limited to maxLength characters.
        /// </summary>
        public DialogResult ShowPrompt(IWin32Window owner, string title, string prompt, string defaultAnswer, int maxLength)
        {
            Text = title;
            promptLabel.Text = prompt;
            answer.MaxLength = maxLength;
            answer.Text = defaultAnswer;
            answer.SelectAll();
            // Focus starts in the box, so the first keystroke replaces the selected default.
            ActiveControl = answer;
            StartPosition = FormStartPosition.CenterParent;

            // Closing with the window's close button also returns Cancel.
            return ShowDialog(owner);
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
            promptLabel = new System.Windows.Forms.Label();
            answer = new System.Windows.Forms.TextBox();
            ok = new System.Windows.Forms.Button();
            cancel = new System.Windows.Forms.Button();
            tableLayoutPanelOuter = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutPanelBottom = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutPanelOuter.SuspendLayout();
            tableLayoutPanelBottom.SuspendLayout();
            SuspendLayout();
            // 
            // promptLabel
            // 
            promptLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            promptLabel.Location = new System.Drawing.Point(10, 0);
            promptLabel.Margin = new System.Windows.Forms.Padding(10, 0, 10, 0);
            promptLabel.Name = "promptLabel";
            promptLabel.Size = new System.Drawing.Size(314, 36);
            promptLabel.TabIndex = 0;
            promptLabel.Text = "Enter the text:";
            promptLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // answer
            // 
            answer.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            answer.Location = new System.Drawing.Point(10, 41);
            answer.Margin = new System.Windows.Forms.Padding(10, 4, 10, 4);
            answer.Name = "answer";
            answer.Size = new System.Drawing.Size(314, 22);
            answer.TabIndex = 1;
            // 
            // ok
            // 
            ok.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            ok.FlatStyle = System.Windows.Forms.FlatStyle.System;
            ok.Location = new System.Drawing.Point(10, 10);
            ok.Margin = new System.Windows.Forms.Padding(10);
            ok.Name = "ok";
            ok.Size = new System.Drawing.Size(144, 33);
            ok.TabIndex = 2;
            ok.Text = "OK";
            ok.UseVisualStyleBackColor = true;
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
            cancel.TabIndex = 3;
            cancel.Text = "Cancel";
            cancel.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanelOuter
            // 
            tableLayoutPanelOuter.ColumnCount = 1;
            tableLayoutPanelOuter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanelOuter.Controls.Add(promptLabel, 0, 0);
            tableLayoutPanelOuter.Controls.Add(answer, 0, 1);
            tableLayoutPanelOuter.Controls.Add(tableLayoutPanelBottom, 0, 2);
            tableLayoutPanelOuter.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanelOuter.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanelOuter.Name = "tableLayoutPanelOuter";
            tableLayoutPanelOuter.RowCount = 3;
            tableLayoutPanelOuter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 36F));
            tableLayoutPanelOuter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            tableLayoutPanelOuter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanelOuter.Size = new System.Drawing.Size(334, 127);
            tableLayoutPanelOuter.TabIndex = 4;
            // 
            // tableLayoutPanelBottom
            // 
            tableLayoutPanelBottom.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            tableLayoutPanelBottom.ColumnCount = 2;
            tableLayoutPanelBottom.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanelBottom.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanelBottom.Controls.Add(ok, 0, 0);
            tableLayoutPanelBottom.Controls.Add(cancel, 1, 0);
            tableLayoutPanelBottom.Location = new System.Drawing.Point(3, 71);
            tableLayoutPanelBottom.Name = "tableLayoutPanelBottom";
            tableLayoutPanelBottom.RowCount = 1;
            tableLayoutPanelBottom.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanelBottom.Size = new System.Drawing.Size(328, 53);
            tableLayoutPanelBottom.TabIndex = 4;
            // 
            // StringInputForm
            // 
            AcceptButton = ok;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = cancel;
            ClientSize = new System.Drawing.Size(334, 127);
            Controls.Add(tableLayoutPanelOuter);
            Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "StringInputForm";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "CAKE";
            tableLayoutPanelOuter.ResumeLayout(false);
            tableLayoutPanelOuter.PerformLayout();
            tableLayoutPanelBottom.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion
        private IContainer components;
        private Label promptLabel;
        private TextBox answer;
        private Button ok;
        private Button cancel;
        private TableLayoutPanel tableLayoutPanelOuter;
        private TableLayoutPanel tableLayoutPanelBottom;
    }
}
