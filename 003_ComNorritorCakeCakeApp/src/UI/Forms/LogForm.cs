using System.ComponentModel;
using Com.Norritor.Cake.CakeApp.Utilities;

namespace Com.Norritor.Cake.CakeApp.UI.Forms
{
    /// <summary>
    /// A non-modal window showing the application log: everything captured so far by
    /// <see cref="Program.LogWriter"/>, followed live by each new write.
    /// </summary>
    public class LogForm : Form
    {
        public LogForm()
        {
            InitializeComponent();
            Icon = Program.Icon;
        }

        /// <summary>
        /// The captured logs are read and the writer's events attached once the handle exists, so
        /// every later write can be marshalled to this form's thread.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            logText.Text = Program.LogWriter.GetCurrentLogs();
            logText.SelectionStart = logText.TextLength;
            logText.ScrollToCaret();
            Program.LogWriter.WriteEvent += LogWriter_Write;
            Program.LogWriter.WriteLineEvent += LogWriter_Write;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Program.LogWriter.WriteEvent -= LogWriter_Write;
            Program.LogWriter.WriteLineEvent -= LogWriter_Write;
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Raised on whichever thread wrote to the log, so the text is appended through
        /// BeginInvoke.
        /// </summary>
        private void LogWriter_Write(object? sender, LogWriterEventArgs e)
        {
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }

            var text = e.NewLine ? e.Value + Environment.NewLine : e.Value;
            BeginInvoke(new Action(() => logText.AppendText(text)));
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
            logText = new System.Windows.Forms.TextBox();
            SuspendLayout();
            // 
            // logText
            // 
            logText.BackColor = System.Drawing.SystemColors.Window;
            logText.Dock = System.Windows.Forms.DockStyle.Fill;
            logText.Font = new System.Drawing.Font("Consolas", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            logText.Location = new System.Drawing.Point(0, 0);
            logText.Multiline = true;
            logText.Name = "logText";
            logText.ReadOnly = true;
            logText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            logText.Size = new System.Drawing.Size(784, 461);
            logText.TabIndex = 0;
            logText.WordWrap = false;
            // 
            // LogForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(784, 461);
            Controls.Add(logText);
            Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            Name = "LogForm";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "CAKE Log";
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
        private IContainer components;
        private TextBox logText;
    }
}
