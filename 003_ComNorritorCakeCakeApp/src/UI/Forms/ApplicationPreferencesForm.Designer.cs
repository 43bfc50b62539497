namespace Com.Norritor.Cake.CakeApp.UI.Forms
{
    partial class ApplicationPreferencesForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            this.PreferredPaperGroupBox = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanelPaper = new System.Windows.Forms.TableLayoutPanel();
            this.A4RadioButton = new System.Windows.Forms.RadioButton();
            this.USLetterRadioButton = new System.Windows.Forms.RadioButton();
            this.groupBoxKineticsGuidelines = new System.Windows.Forms.GroupBox();
            this.kineticsGuidelinesPanel = new System.Windows.Forms.TableLayoutPanel();
            this.EpaRadioButton = new System.Windows.Forms.RadioButton();
            this.FocusEpaRadioButton = new System.Windows.Forms.RadioButton();
            this.IcamaRadioButton = new System.Windows.Forms.RadioButton();
            this.FocusRadioButton = new System.Windows.Forms.RadioButton();
            this.securityClassifier = new System.Windows.Forms.GroupBox();
            this.securityClassifierInput = new System.Windows.Forms.ComboBox();
            this.internationalFormatCheckbox = new System.Windows.Forms.CheckBox();
            this.reportSettingsGroupBox = new System.Windows.Forms.GroupBox();
            this.reportSettingstPanel = new System.Windows.Forms.TableLayoutPanel();
            this.formOuterPanel = new System.Windows.Forms.TableLayoutPanel();
            this.preferenceOptionsPanel = new System.Windows.Forms.TableLayoutPanel();
            this.buttonPanel = new System.Windows.Forms.TableLayoutPanel();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.PreferredPaperGroupBox.SuspendLayout();
            this.tableLayoutPanelPaper.SuspendLayout();
            this.groupBoxKineticsGuidelines.SuspendLayout();
            this.kineticsGuidelinesPanel.SuspendLayout();
            this.securityClassifier.SuspendLayout();
            this.reportSettingsGroupBox.SuspendLayout();
            this.reportSettingstPanel.SuspendLayout();
            this.formOuterPanel.SuspendLayout();
            this.preferenceOptionsPanel.SuspendLayout();
            this.buttonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // PreferredPaperGroupBox
            // 
            this.PreferredPaperGroupBox.Controls.Add(this.tableLayoutPanelPaper);
            this.PreferredPaperGroupBox.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.PreferredPaperGroupBox.Location = new System.Drawing.Point(3, 28);
            this.PreferredPaperGroupBox.Name = "PreferredPaperGroupBox";
            this.PreferredPaperGroupBox.Size = new System.Drawing.Size(188, 44);
            this.PreferredPaperGroupBox.TabIndex = 7;
            this.PreferredPaperGroupBox.TabStop = false;
            this.PreferredPaperGroupBox.Text = "Preferred Paper Size";
            // 
            // tableLayoutPanelPaper
            // 
            this.tableLayoutPanelPaper.ColumnCount = 2;
            this.tableLayoutPanelPaper.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelPaper.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelPaper.Controls.Add(this.A4RadioButton, 0, 0);
            this.tableLayoutPanelPaper.Controls.Add(this.USLetterRadioButton, 1, 0);
            this.tableLayoutPanelPaper.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelPaper.Location = new System.Drawing.Point(3, 18);
            this.tableLayoutPanelPaper.Name = "tableLayoutPanelPaper";
            this.tableLayoutPanelPaper.RowCount = 1;
            this.tableLayoutPanelPaper.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelPaper.Size = new System.Drawing.Size(182, 23);
            this.tableLayoutPanelPaper.TabIndex = 51;
            // 
            // A4RadioButton
            // 
            this.A4RadioButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.A4RadioButton.AutoSize = true;
            this.A4RadioButton.Location = new System.Drawing.Point(3, 3);
            this.A4RadioButton.Name = "A4RadioButton";
            this.A4RadioButton.Size = new System.Drawing.Size(85, 17);
            this.A4RadioButton.TabIndex = 8;
            this.A4RadioButton.TabStop = true;
            this.A4RadioButton.Text = "&A4";
            this.A4RadioButton.UseVisualStyleBackColor = true;
            // 
            // USLetterRadioButton
            // 
            this.USLetterRadioButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.USLetterRadioButton.AutoSize = true;
            this.USLetterRadioButton.Location = new System.Drawing.Point(94, 3);
            this.USLetterRadioButton.Name = "USLetterRadioButton";
            this.USLetterRadioButton.Padding = new System.Windows.Forms.Padding(6, 0, 0, 0);
            this.USLetterRadioButton.Size = new System.Drawing.Size(85, 17);
            this.USLetterRadioButton.TabIndex = 9;
            this.USLetterRadioButton.TabStop = true;
            this.USLetterRadioButton.Text = "&US Letter";
            this.USLetterRadioButton.UseVisualStyleBackColor = true;
            // 
            // groupBoxKineticsGuidelines
            // 
            this.groupBoxKineticsGuidelines.Controls.Add(this.kineticsGuidelinesPanel);
            this.groupBoxKineticsGuidelines.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxKineticsGuidelines.Location = new System.Drawing.Point(3, 3);
            this.groupBoxKineticsGuidelines.Name = "groupBoxKineticsGuidelines";
            this.groupBoxKineticsGuidelines.Size = new System.Drawing.Size(200, 95);
            this.groupBoxKineticsGuidelines.TabIndex = 0;
            this.groupBoxKineticsGuidelines.TabStop = false;
            this.groupBoxKineticsGuidelines.Text = "Kinetics Guidelines";
            // 
            // kineticsGuidelinesPanel
            // 
            this.kineticsGuidelinesPanel.ColumnCount = 2;
            this.kineticsGuidelinesPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.kineticsGuidelinesPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 99F));
            this.kineticsGuidelinesPanel.Controls.Add(this.EpaRadioButton, 1, 0);
            this.kineticsGuidelinesPanel.Controls.Add(this.FocusEpaRadioButton, 0, 1);
            this.kineticsGuidelinesPanel.Controls.Add(this.IcamaRadioButton, 0, 2);
            this.kineticsGuidelinesPanel.Controls.Add(this.FocusRadioButton, 0, 0);
            this.kineticsGuidelinesPanel.RowCount = 3;
            this.kineticsGuidelinesPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.kineticsGuidelinesPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.kineticsGuidelinesPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.kineticsGuidelinesPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.kineticsGuidelinesPanel.Location = new System.Drawing.Point(3, 18);
            this.kineticsGuidelinesPanel.Name = "kineticsGuidelinesPanel";
            this.kineticsGuidelinesPanel.Size = new System.Drawing.Size(194, 74);
            this.kineticsGuidelinesPanel.TabIndex = 5;
            // 
            // EpaRadioButton
            // 
            this.EpaRadioButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.EpaRadioButton.AutoSize = true;
            this.EpaRadioButton.Location = new System.Drawing.Point(98, 3);
            this.EpaRadioButton.Name = "EpaRadioButton";
            this.EpaRadioButton.Padding = new System.Windows.Forms.Padding(6, 0, 0, 0);
            this.EpaRadioButton.Size = new System.Drawing.Size(93, 18);
            this.EpaRadioButton.TabIndex = 2;
            this.EpaRadioButton.TabStop = true;
            this.EpaRadioButton.Text = "&NAFTA";
            this.EpaRadioButton.UseVisualStyleBackColor = true;
            // 
            // FocusEpaRadioButton
            // 
            this.FocusEpaRadioButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.FocusEpaRadioButton.AutoSize = true;
            this.kineticsGuidelinesPanel.SetColumnSpan(this.FocusEpaRadioButton, 2);
            this.FocusEpaRadioButton.Location = new System.Drawing.Point(3, 27);
            this.FocusEpaRadioButton.Name = "FocusEpaRadioButton";
            this.FocusEpaRadioButton.Padding = new System.Windows.Forms.Padding(6, 0, 0, 0);
            this.FocusEpaRadioButton.Size = new System.Drawing.Size(188, 18);
            this.FocusEpaRadioButton.TabIndex = 3;
            this.FocusEpaRadioButton.TabStop = true;
            this.FocusEpaRadioButton.Text = "FOCUS &+ NAFTA";
            this.FocusEpaRadioButton.UseVisualStyleBackColor = true;
            // 
            // IcamaRadioButton
            // 
            this.IcamaRadioButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.IcamaRadioButton.AutoSize = true;
            this.IcamaRadioButton.Location = new System.Drawing.Point(3, 51);
            this.IcamaRadioButton.Name = "IcamaRadioButton";
            this.IcamaRadioButton.Padding = new System.Windows.Forms.Padding(6, 0, 0, 0);
            this.IcamaRadioButton.Size = new System.Drawing.Size(89, 20);
            this.IcamaRadioButton.TabIndex = 4;
            this.IcamaRadioButton.TabStop = true;
            this.IcamaRadioButton.Text = "&ICAMA";
            this.IcamaRadioButton.UseVisualStyleBackColor = true;
            // 
            // FocusRadioButton
            // 
            this.FocusRadioButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.FocusRadioButton.AutoSize = true;
            this.FocusRadioButton.Location = new System.Drawing.Point(3, 3);
            this.FocusRadioButton.Name = "FocusRadioButton";
            this.FocusRadioButton.Padding = new System.Windows.Forms.Padding(6, 0, 0, 0);
            this.FocusRadioButton.Size = new System.Drawing.Size(89, 18);
            this.FocusRadioButton.TabIndex = 1;
            this.FocusRadioButton.TabStop = true;
            this.FocusRadioButton.Text = "&FOCUS";
            this.FocusRadioButton.UseVisualStyleBackColor = true;
            // 
            // securityClassifier
            // 
            this.securityClassifier.Controls.Add(this.securityClassifierInput);
            this.securityClassifier.Dock = System.Windows.Forms.DockStyle.Fill;
            this.securityClassifier.Location = new System.Drawing.Point(6, 212);
            this.securityClassifier.Margin = new System.Windows.Forms.Padding(6, 3, 6, 3);
            this.securityClassifier.Name = "securityClassifier";
            this.securityClassifier.Size = new System.Drawing.Size(200, 46);
            this.securityClassifier.TabIndex = 10;
            this.securityClassifier.TabStop = false;
            this.securityClassifier.Text = "Default Security Classifier";
            // 
            // securityClassifierInput
            // 
            this.securityClassifierInput.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.securityClassifierInput.Location = new System.Drawing.Point(6, 19);
            this.securityClassifierInput.MaxLength = 120;
            this.securityClassifierInput.Name = "securityClassifierInput";
            this.securityClassifierInput.Size = new System.Drawing.Size(189, 21);
            this.securityClassifierInput.TabIndex = 11;
            // 
            // internationalFormatCheckbox
            // 
            this.internationalFormatCheckbox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.internationalFormatCheckbox.AutoSize = true;
            this.internationalFormatCheckbox.Location = new System.Drawing.Point(3, 3);
            this.internationalFormatCheckbox.Name = "internationalFormatCheckbox";
            this.internationalFormatCheckbox.Size = new System.Drawing.Size(188, 19);
            this.internationalFormatCheckbox.TabIndex = 6;
            this.internationalFormatCheckbox.Text = "Use International Data &Format";
            this.internationalFormatCheckbox.UseVisualStyleBackColor = true;
            // 
            // reportSettingsGroupBox
            // 
            this.reportSettingsGroupBox.Controls.Add(this.reportSettingstPanel);
            this.reportSettingsGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportSettingsGroupBox.Location = new System.Drawing.Point(3, 104);
            this.reportSettingsGroupBox.Name = "reportSettingsGroupBox";
            this.reportSettingsGroupBox.Size = new System.Drawing.Size(200, 96);
            this.reportSettingsGroupBox.TabIndex = 5;
            this.reportSettingsGroupBox.TabStop = false;
            this.reportSettingsGroupBox.Text = "Report Settings";
            // 
            // reportSettingstPanel
            // 
            this.reportSettingstPanel.ColumnCount = 1;
            this.reportSettingstPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.reportSettingstPanel.Controls.Add(this.internationalFormatCheckbox, 0, 0);
            this.reportSettingstPanel.Controls.Add(this.PreferredPaperGroupBox, 0, 1);
            this.reportSettingstPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportSettingstPanel.Location = new System.Drawing.Point(3, 18);
            this.reportSettingstPanel.Name = "reportSettingstPanel";
            this.reportSettingstPanel.RowCount = 2;
            this.reportSettingstPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.reportSettingstPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.reportSettingstPanel.Size = new System.Drawing.Size(194, 75);
            this.reportSettingstPanel.TabIndex = 8;
            // 
            // formOuterPanel
            // 
            this.formOuterPanel.ColumnCount = 1;
            this.formOuterPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.formOuterPanel.Controls.Add(this.preferenceOptionsPanel, 0, 0);
            this.formOuterPanel.Controls.Add(this.securityClassifier, 0, 1);
            this.formOuterPanel.Controls.Add(this.buttonPanel, 0, 2);
            this.formOuterPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.formOuterPanel.Location = new System.Drawing.Point(0, 0);
            this.formOuterPanel.Name = "formOuterPanel";
            this.formOuterPanel.RowCount = 3;
            this.formOuterPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 80F));
            this.formOuterPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.formOuterPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.formOuterPanel.Size = new System.Drawing.Size(212, 292);
            this.formOuterPanel.TabIndex = 14;
            // 
            // preferenceOptionsPanel
            // 
            this.preferenceOptionsPanel.ColumnCount = 1;
            this.preferenceOptionsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.preferenceOptionsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.preferenceOptionsPanel.Controls.Add(this.groupBoxKineticsGuidelines, 0, 0);
            this.preferenceOptionsPanel.Controls.Add(this.reportSettingsGroupBox, 0, 1);
            this.preferenceOptionsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.preferenceOptionsPanel.Location = new System.Drawing.Point(3, 3);
            this.preferenceOptionsPanel.Name = "preferenceOptionsPanel";
            this.preferenceOptionsPanel.RowCount = 2;
            this.preferenceOptionsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.preferenceOptionsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.preferenceOptionsPanel.Size = new System.Drawing.Size(206, 203);
            this.preferenceOptionsPanel.TabIndex = 11;
            // 
            // buttonPanel
            // 
            this.buttonPanel.ColumnCount = 2;
            this.buttonPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 60.194176F));
            this.buttonPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 39.805824F));
            this.buttonPanel.Controls.Add(this.cancelButton, 1, 0);
            this.buttonPanel.Controls.Add(this.okButton, 0, 0);
            this.buttonPanel.Location = new System.Drawing.Point(3, 264);
            this.buttonPanel.Name = "buttonPanel";
            this.buttonPanel.RowCount = 1;
            this.buttonPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.buttonPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.buttonPanel.Size = new System.Drawing.Size(206, 25);
            this.buttonPanel.TabIndex = 12;
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Dock = System.Windows.Forms.DockStyle.Right;
            this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cancelButton.Location = new System.Drawing.Point(129, 1);
            this.cancelButton.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(74, 23);
            this.cancelButton.TabIndex = 13;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Dock = System.Windows.Forms.DockStyle.Right;
            this.okButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.okButton.Location = new System.Drawing.Point(47, 1);
            this.okButton.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(74, 23);
            this.okButton.TabIndex = 12;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // ApplicationPreferencesForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(212, 292);
            this.Controls.Add(this.formOuterPanel);
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ApplicationPreferencesForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Application Preferences";
            this.VisibleChanged += new System.EventHandler(this.ApplicationPreferencesForm_VisibleChanged);
            this.PreferredPaperGroupBox.ResumeLayout(false);
            this.tableLayoutPanelPaper.ResumeLayout(false);
            this.tableLayoutPanelPaper.PerformLayout();
            this.groupBoxKineticsGuidelines.ResumeLayout(false);
            this.kineticsGuidelinesPanel.ResumeLayout(false);
            this.kineticsGuidelinesPanel.PerformLayout();
            this.securityClassifier.ResumeLayout(false);
            this.reportSettingsGroupBox.ResumeLayout(false);
            this.reportSettingstPanel.ResumeLayout(false);
            this.reportSettingstPanel.PerformLayout();
            this.formOuterPanel.ResumeLayout(false);
            this.preferenceOptionsPanel.ResumeLayout(false);
            this.buttonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion Windows Form Designer generated code

        private System.Windows.Forms.GroupBox PreferredPaperGroupBox;
        private System.Windows.Forms.GroupBox groupBoxKineticsGuidelines;
        private System.Windows.Forms.RadioButton FocusEpaRadioButton;
        private System.Windows.Forms.RadioButton EpaRadioButton;
        private System.Windows.Forms.RadioButton FocusRadioButton;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelPaper;
        private System.Windows.Forms.RadioButton USLetterRadioButton;
        private System.Windows.Forms.RadioButton A4RadioButton;
        private System.Windows.Forms.GroupBox securityClassifier;
        private System.Windows.Forms.ComboBox securityClassifierInput;
        private System.Windows.Forms.RadioButton IcamaRadioButton;
        private System.Windows.Forms.CheckBox internationalFormatCheckbox;
        private System.Windows.Forms.GroupBox reportSettingsGroupBox;
        private System.Windows.Forms.TableLayoutPanel formOuterPanel;
        private System.Windows.Forms.TableLayoutPanel preferenceOptionsPanel;
        private System.Windows.Forms.TableLayoutPanel buttonPanel;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.TableLayoutPanel reportSettingstPanel;
        private System.Windows.Forms.TableLayoutPanel kineticsGuidelinesPanel;
    }
}
