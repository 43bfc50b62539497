/*
 * A caller assigns Options, which copies each setting into its control, then shows the form and
 * calls SaveChanges to write the controls back into that object when the edit is accepted. The two
 * directions mirror each other: the decay threshold maps Threshold10000 to list index 1 and every
 * other value to index 0, and a null classifier travels as an empty box. StartPosition is Manual,
 * so the window opens wherever the caller places it.
 */
using System.ComponentModel;
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.UI.Forms
{
    /// <summary>
    /// Edits the study's descriptive settings: name, description, units, decay time threshold,
    /// security classifier, comments, date and the hydrolysis/aqueous photolysis flag. The settings
    /// bound elsewhere (advanced reports, individual charts) stay on the reports panel.
    /// </summary>
    public class StudyOptionsForm : Form
    {
        /// <summary>
        /// The classifier list is filled once, when the form is built, so an open form shows the
        /// classifiers defined at that moment.
        /// </summary>
        public StudyOptionsForm()
        {
            InitializeComponent();
            Icon = Program.Icon;
            // The list offers the defined classifiers; free text is still accepted because the box
            // is not a drop-down list.
            securityClassifierInput.Items.AddRange([.. ApplicationConfiguration.DefinedSecurityClassifiers]);
        }

        /// <summary>
        /// The options edited. Setting it loads the controls; only SaveChanges writes them back, so
        /// a cancelled dialog changes nothing.
        /// </summary>
        public StudyOptions? Options
        {
            get => options;
            set
            {
                options = value;
                // Assigning null leaves the controls showing their previous values and makes
                // SaveChanges do nothing.
                if (options != null)
                {
                    nameInput.Text = options.Name;
                    descriptionInput.Text = options.Description;
                    measurementUnitsInput.Text = options.MeasurementUnits;
                    timeUnitsInput.Text = options.TimeUnits;
                    // Any value other than Threshold10000 shows as index 0, so an unrecognised
                    // threshold is saved back as Threshold1000.
                    decayTimeThresholdInput.SelectedIndex = options.DecayTimeThreshold == DecayTimeThreshold.Threshold10000 ? 1 : 0;
                    // SaveChanges turns the empty box for a null classifier back into null, so an
                    // unset classifier stays unset.
                    securityClassifierInput.Text = options.SecurityClassifier ?? string.Empty;
                    commentsInput.Text = options.Comments;
                    // The picker throws if the date lies outside its MinDate to MaxDate range.
                    dateInput.Value = options.Date;
                    hydrolysisAqueousStudyCheckBox.Checked = options.HydrolysisAqueousStudy;
                }
            }
        }

        /// <summary>
        /// Copies the controls' values into <see cref="Options"/>.
        /// </summary>
        public void SaveChanges()
        {
            // Without Options there is nothing to write to, so the call returns without effect.
            if (options == null)
            {
                return;
            }

            options.Name = nameInput.Text;
            options.Description = descriptionInput.Text;
            options.MeasurementUnits = measurementUnitsInput.Text;
            options.TimeUnits = timeUnitsInput.Text;
            // Index 1 gives Threshold10000 and index 0 gives Threshold1000, the reverse of the
            // setter's mapping.
            options.DecayTimeThreshold = decayTimeThresholdInput.SelectedIndex == 1 ? DecayTimeThreshold.Threshold10000 : DecayTimeThreshold.Threshold1000;
            // An empty box leaves the classifier null, so reports use the application's default.
            options.SecurityClassifier = securityClassifierInput.Text.Length == 0 ? null : securityClassifierInput.Text;
            options.Comments = commentsInput.Text;
            // Only the calendar date is kept, and the time of day becomes midnight.
            options.Date = dateInput.Value.Date;
            options.HydrolysisAqueousStudy = hydrolysisAqueousStudyCheckBox.Checked;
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
            nameLabel = new System.Windows.Forms.Label();
            nameInput = new System.Windows.Forms.TextBox();
            descriptionLabel = new System.Windows.Forms.Label();
            descriptionInput = new System.Windows.Forms.TextBox();
            measurementUnitsLabel = new System.Windows.Forms.Label();
            measurementUnitsInput = new System.Windows.Forms.TextBox();
            timeUnitsLabel = new System.Windows.Forms.Label();
            timeUnitsInput = new System.Windows.Forms.TextBox();
            decayTimeThresholdLabel = new System.Windows.Forms.Label();
            decayTimeThresholdInput = new System.Windows.Forms.ComboBox();
            securityClassifierLabel = new System.Windows.Forms.Label();
            securityClassifierInput = new System.Windows.Forms.ComboBox();
            dateLabel = new System.Windows.Forms.Label();
            dateInput = new System.Windows.Forms.DateTimePicker();
            commentsLabel = new System.Windows.Forms.Label();
            commentsInput = new System.Windows.Forms.TextBox();
            hydrolysisAqueousStudyCheckBox = new System.Windows.Forms.CheckBox();
            okButton = new System.Windows.Forms.Button();
            cancelButton = new System.Windows.Forms.Button();
            tableLayoutPanelOuter = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutPanelBottom = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutPanelOuter.SuspendLayout();
            tableLayoutPanelBottom.SuspendLayout();
            SuspendLayout();
            // 
            // nameLabel
            // 
            nameLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            nameLabel.Name = "nameLabel";
            nameLabel.TabIndex = 0;
            nameLabel.Text = "Study &name:";
            nameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // nameInput
            // 
            nameInput.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            nameInput.Name = "nameInput";
            nameInput.TabIndex = 1;
            // 
            // descriptionLabel
            // 
            descriptionLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            descriptionLabel.Name = "descriptionLabel";
            descriptionLabel.TabIndex = 2;
            descriptionLabel.Text = "&Description:";
            descriptionLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // descriptionInput
            // 
            descriptionInput.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            descriptionInput.Multiline = true;
            descriptionInput.Name = "descriptionInput";
            descriptionInput.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            descriptionInput.TabIndex = 3;
            // 
            // measurementUnitsLabel
            // 
            measurementUnitsLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            measurementUnitsLabel.Name = "measurementUnitsLabel";
            measurementUnitsLabel.TabIndex = 4;
            measurementUnitsLabel.Text = "&Measurement units:";
            measurementUnitsLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // measurementUnitsInput
            // 
            measurementUnitsInput.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            measurementUnitsInput.Name = "measurementUnitsInput";
            measurementUnitsInput.TabIndex = 5;
            // 
            // timeUnitsLabel
            // 
            timeUnitsLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            timeUnitsLabel.Name = "timeUnitsLabel";
            timeUnitsLabel.TabIndex = 6;
            timeUnitsLabel.Text = "&Time units:";
            timeUnitsLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // timeUnitsInput
            // 
            timeUnitsInput.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            timeUnitsInput.Name = "timeUnitsInput";
            timeUnitsInput.TabIndex = 7;
            // 
            // decayTimeThresholdLabel
            // 
            decayTimeThresholdLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            decayTimeThresholdLabel.Name = "decayTimeThresholdLabel";
            decayTimeThresholdLabel.TabIndex = 8;
            decayTimeThresholdLabel.Text = "Decay time &threshold:";
            decayTimeThresholdLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // decayTimeThresholdInput
            // 
            decayTimeThresholdInput.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            decayTimeThresholdInput.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            decayTimeThresholdInput.FormattingEnabled = true;
            decayTimeThresholdInput.Items.AddRange(new object[] { "1000 (times above are reported as >1000)", "10000 (times above are reported as >10000)" });
            decayTimeThresholdInput.Name = "decayTimeThresholdInput";
            decayTimeThresholdInput.TabIndex = 9;
            // 
            // securityClassifierLabel
            // 
            securityClassifierLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            securityClassifierLabel.Name = "securityClassifierLabel";
            securityClassifierLabel.TabIndex = 10;
            securityClassifierLabel.Text = "&Security classifier:";
            securityClassifierLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // securityClassifierInput
            // 
            securityClassifierInput.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            securityClassifierInput.FormattingEnabled = true;
            securityClassifierInput.Name = "securityClassifierInput";
            securityClassifierInput.TabIndex = 11;
            // 
            // dateLabel
            // 
            dateLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            dateLabel.Name = "dateLabel";
            dateLabel.TabIndex = 12;
            dateLabel.Text = "D&ate:";
            dateLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // dateInput
            // 
            dateInput.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            dateInput.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            dateInput.Name = "dateInput";
            dateInput.TabIndex = 13;
            // 
            // commentsLabel
            // 
            commentsLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            commentsLabel.Name = "commentsLabel";
            commentsLabel.TabIndex = 14;
            commentsLabel.Text = "&Comments:";
            commentsLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // commentsInput
            // 
            commentsInput.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            commentsInput.Multiline = true;
            commentsInput.Name = "commentsInput";
            commentsInput.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            commentsInput.TabIndex = 15;
            // 
            // hydrolysisAqueousStudyCheckBox
            // 
            hydrolysisAqueousStudyCheckBox.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            hydrolysisAqueousStudyCheckBox.AutoSize = true;
            hydrolysisAqueousStudyCheckBox.Name = "hydrolysisAqueousStudyCheckBox";
            hydrolysisAqueousStudyCheckBox.TabIndex = 16;
            hydrolysisAqueousStudyCheckBox.Text = "&Hydrolysis / aqueous photolysis study";
            hydrolysisAqueousStudyCheckBox.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            okButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            okButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            okButton.Margin = new System.Windows.Forms.Padding(10);
            okButton.Name = "okButton";
            okButton.TabIndex = 17;
            okButton.Text = "OK";
            okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            cancelButton.Margin = new System.Windows.Forms.Padding(10);
            cancelButton.Name = "cancelButton";
            cancelButton.TabIndex = 18;
            cancelButton.Text = "Cancel";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanelOuter
            // 
            tableLayoutPanelOuter.ColumnCount = 2;
            tableLayoutPanelOuter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 140F));
            tableLayoutPanelOuter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanelOuter.Controls.Add(nameLabel, 0, 0);
            tableLayoutPanelOuter.Controls.Add(nameInput, 1, 0);
            tableLayoutPanelOuter.Controls.Add(descriptionLabel, 0, 1);
            tableLayoutPanelOuter.Controls.Add(descriptionInput, 1, 1);
            tableLayoutPanelOuter.Controls.Add(measurementUnitsLabel, 0, 2);
            tableLayoutPanelOuter.Controls.Add(measurementUnitsInput, 1, 2);
            tableLayoutPanelOuter.Controls.Add(timeUnitsLabel, 0, 3);
            tableLayoutPanelOuter.Controls.Add(timeUnitsInput, 1, 3);
            tableLayoutPanelOuter.Controls.Add(decayTimeThresholdLabel, 0, 4);
            tableLayoutPanelOuter.Controls.Add(decayTimeThresholdInput, 1, 4);
            tableLayoutPanelOuter.Controls.Add(securityClassifierLabel, 0, 5);
            tableLayoutPanelOuter.Controls.Add(securityClassifierInput, 1, 5);
            tableLayoutPanelOuter.Controls.Add(dateLabel, 0, 6);
            tableLayoutPanelOuter.Controls.Add(dateInput, 1, 6);
            tableLayoutPanelOuter.Controls.Add(commentsLabel, 0, 7);
            tableLayoutPanelOuter.Controls.Add(commentsInput, 1, 7);
            tableLayoutPanelOuter.Controls.Add(hydrolysisAqueousStudyCheckBox, 1, 8);
            tableLayoutPanelOuter.Controls.Add(tableLayoutPanelBottom, 1, 9);
            tableLayoutPanelOuter.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanelOuter.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanelOuter.Name = "tableLayoutPanelOuter";
            tableLayoutPanelOuter.Padding = new System.Windows.Forms.Padding(6);
            tableLayoutPanelOuter.RowCount = 10;
            tableLayoutPanelOuter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            tableLayoutPanelOuter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 60F));
            tableLayoutPanelOuter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            tableLayoutPanelOuter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            tableLayoutPanelOuter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            tableLayoutPanelOuter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            tableLayoutPanelOuter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            tableLayoutPanelOuter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanelOuter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            tableLayoutPanelOuter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 56F));
            tableLayoutPanelOuter.Size = new System.Drawing.Size(464, 461);
            tableLayoutPanelOuter.TabIndex = 0;
            // 
            // tableLayoutPanelBottom
            // 
            tableLayoutPanelBottom.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            tableLayoutPanelBottom.ColumnCount = 2;
            tableLayoutPanelBottom.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanelBottom.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            tableLayoutPanelBottom.Controls.Add(okButton, 0, 0);
            tableLayoutPanelBottom.Controls.Add(cancelButton, 1, 0);
            tableLayoutPanelBottom.Name = "tableLayoutPanelBottom";
            tableLayoutPanelBottom.RowCount = 1;
            tableLayoutPanelBottom.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanelBottom.TabIndex = 19;
            // 
            // StudyOptionsForm
            // 
            AcceptButton = okButton;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = cancelButton;
            ClientSize = new System.Drawing.Size(464, 461);
            Controls.Add(tableLayoutPanelOuter);
            Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "StudyOptionsForm";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            Text = "Study Options";
            tableLayoutPanelOuter.ResumeLayout(false);
            tableLayoutPanelOuter.PerformLayout();
            tableLayoutPanelBottom.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion
        private IContainer components;
        /// <summary>
        /// Null until the caller assigns Options; the setter and SaveChanges both work on it.
        /// </summary>
        private StudyOptions? options;
        private Label nameLabel;
        private TextBox nameInput;
        private Label descriptionLabel;
        private TextBox descriptionInput;
        private Label measurementUnitsLabel;
        private TextBox measurementUnitsInput;
        private Label timeUnitsLabel;
        private TextBox timeUnitsInput;
        private Label decayTimeThresholdLabel;
        private ComboBox decayTimeThresholdInput;
        private Label securityClassifierLabel;
        private ComboBox securityClassifierInput;
        private Label dateLabel;
        private DateTimePicker dateInput;
        private Label commentsLabel;
        private TextBox commentsInput;
        private CheckBox hydrolysisAqueousStudyCheckBox;
        private Button okButton;
        private Button cancelButton;
        private TableLayoutPanel tableLayoutPanelOuter;
        private TableLayoutPanel tableLayoutPanelBottom;
    }
}
