/*
 * Lets the user edit the paper size, kinetics guidelines mode, international data format and
 * default security classifier held in CAKEConfigurationManager.ApplicationConfiguration. Each time
 * the form becomes visible, the controls are loaded from that configuration. OK writes the
 * controls back and calls SaveChanges. Only OkButton_Click writes, so Cancel leaves the
 * configuration as it was. The constructor fills the classifier list from
 * ApplicationConfiguration.DefinedSecurityClassifiers.
 */
using Com.Norritor.Cake.CakeApp.Model;
using Com.Norritor.Cake.CakeApp.Model.Reports;

namespace Com.Norritor.Cake.CakeApp.UI.Forms
{
    /// <summary>
    /// Form to edit selected user preferences held by the application.
    /// </summary>
    public partial class ApplicationPreferencesForm : Form
    {
        public ApplicationPreferencesForm()
        {
            InitializeComponent();
            // The list is cleared and refilled from the defined classifiers. The combo box still
            // accepts typed text of up to 120 characters, and that text is what gets saved.
            this.securityClassifierInput.Items.Clear();
            this.securityClassifierInput.Items.AddRange([.. ApplicationConfiguration.DefinedSecurityClassifiers]);
            // Mono's button hands its DialogResult to the form whatever OkButton_Click decides, so
            // there OkButton_Click closes the form itself.
            if (Type.GetType("Mono.Runtime") != null)
            {
                this.okButton.DialogResult = DialogResult.None;
            }
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            // Saving is the default. Only a blank or whitespace-only classifier raises the Yes/No
            // prompt, and any answer but Yes cancels the save.
            bool shouldRunSave = true;
            if (string.IsNullOrWhiteSpace(this.securityClassifierInput.Text))
            {
                TaskDialogPage page = new()
                {
                    Text = "Are you sure you would like Default Security Classifier to be empty?",
                    Caption = "Warning",
                    Buttons = {
                        TaskDialogButton.Yes,
                        TaskDialogButton.No
                    },
                    Icon = TaskDialogIcon.Warning,
                    SizeToContent = true
                };

                shouldRunSave = TaskDialog.ShowDialog(this, page, TaskDialogStartupLocation.CenterOwner) == TaskDialogButton.Yes;
            }

            if (shouldRunSave)
            {
                // If neither paper button is checked, A4 is stored.
                CAKEConfigurationManager.ApplicationConfiguration.PreferredPaperSize = USLetterRadioButton.Checked
                    ? PreferredPaperSize.USLetter : PreferredPaperSize.A4;


                // When none of the first three buttons is checked, the selection falls through to
                // FocusEpa.
                if (this.FocusRadioButton.Checked)
                {
                    CAKEConfigurationManager.ApplicationConfiguration.ApplicationMode = KineticsGuidelines.Focus;
                }
                else if (this.EpaRadioButton.Checked)
                {
                    CAKEConfigurationManager.ApplicationConfiguration.ApplicationMode = KineticsGuidelines.Epa;
                }
                else if (this.IcamaRadioButton.Checked)
                {
                    CAKEConfigurationManager.ApplicationConfiguration.ApplicationMode = KineticsGuidelines.Icama;
                }
                else
                {
                    CAKEConfigurationManager.ApplicationConfiguration.ApplicationMode = KineticsGuidelines.FocusEpa;
                }

                // The text is stored as typed, so a whitespace-only value confirmed with Yes is
                // saved unchanged.
                CAKEConfigurationManager.ApplicationConfiguration.SecurityClassifier = this.securityClassifierInput.Text;

                CAKEConfigurationManager.ApplicationConfiguration.UseInternationalFormat = internationalFormatCheckbox.Checked;
                CAKEConfigurationManager.SaveChanges();
                // On Windows the button has already handed OK to the form before Click ran.
                // Setting it here also closes the dialog under Mono, where the button's result is
                // None.
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                // None replaces the OK that the button assigned before Click, so the dialog stays
                // open for further editing.
                this.DialogResult = DialogResult.None;
            }
        }

        private void ApplicationPreferencesForm_VisibleChanged(object sender, EventArgs e)
        {
            // The handler also fires when the form hides, but only showing reloads the controls.
            // If the same instance is shown again, edits from a cancelled showing are replaced.
            if (this.Visible)
            {
                if (CAKEConfigurationManager.ApplicationConfiguration.PreferredPaperSize == PreferredPaperSize.USLetter)
                {
                    this.USLetterRadioButton.Checked = true;
                }
                else
                {
                    this.A4RadioButton.Checked = true;
                }

                this.internationalFormatCheckbox.Checked = CAKEConfigurationManager.ApplicationConfiguration.UseInternationalFormat;

                KineticsGuidelines mode = CAKEConfigurationManager.ApplicationConfiguration.ApplicationMode;
                if (mode == KineticsGuidelines.FocusEpa)
                {
                    // Checking one radio button clears the others in the same panel, so exactly
                    // one guideline ends up selected. Any mode other than the three tested here
                    // selects IcamaRadioButton.
                    this.FocusEpaRadioButton.Checked = true;
                }
                else if (mode == KineticsGuidelines.Epa)
                {
                    this.EpaRadioButton.Checked = true;
                }
                else if (mode == KineticsGuidelines.Focus)
                {
                    this.FocusRadioButton.Checked = true;
                }
                else
                {
                    this.IcamaRadioButton.Checked = true;
                }

                this.securityClassifierInput.Text = CAKEConfigurationManager.ApplicationConfiguration.SecurityClassifier;
            }
        }
    }
}
