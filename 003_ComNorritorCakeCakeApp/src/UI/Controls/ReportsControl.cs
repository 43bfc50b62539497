/*
 * Hosts the fit-report area: a panel of links for completed fit sequences and their steps, the fit
 * progress rows, a rich-text report view with copy and save, and the extra metabolite curve
 * options. Initialise must run first, because it stores the model, main form and bindings that
 * most methods dereference, and it hooks the fit runner's step-started and step-complete events.
 * Those events create a sequence group, then add or enable one link per step through FindFitLink
 * and AddFitStepLink. Each link's Tag holds a sequence, a list, or a filter and list pair, which
 * ActivateReport turns into RTF. Final steps also get buttons that copy fitted values back into
 * the topology after confirmation, plus a NAFTA spreadsheet export for EPA fits.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using ContentAlignment = System.Drawing.ContentAlignment;
using System.Xml.Linq;
using Com.Norritor.Cake.CakeApp.Execution;
using Com.Norritor.Cake.CakeApp.Model;
using Com.Norritor.Cake.CakeApp.Model.Reports;
using Com.Norritor.Cake.CakeApp.Properties;
using Com.Norritor.Cake.CakeApp.UI.Forms;
using Com.Norritor.Cake.CakeApp.Utilities;
using OfficeOpenXml;

namespace Com.Norritor.Cake.CakeApp.UI.Controls
{
    /// <summary>
    /// User interface controls for working with fit reports
    /// </summary>
    [SuppressMessage("Maintainability", "CA1506")]
    public class ReportsControl: UserControl
    {
        /// <summary>
        /// Embedded image streams are opened once per process and shared by every instance.
        /// ReportActionButton and SetExtraMetaboliteOptionsVisible build new Bitmaps from them on
        /// each call.
        /// </summary>
        private static readonly Stream WarningTriangleImageStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Com.Norritor.Cake.CakeApp.Images.sign_warning.png");
        private static readonly Stream WarningTriangleBlueImageStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Com.Norritor.Cake.CakeApp.Images.sign_warning_blue.png");
        private static readonly Stream CounterClockwiseArrowImageStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Com.Norritor.Cake.CakeApp.Images.counter_clockwise_arrow.png");
        private static readonly Stream UpArrowImageStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Com.Norritor.Cake.CakeApp.Images.arrow_up.png");
        private static readonly Stream DownArrowImageStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Com.Norritor.Cake.CakeApp.Images.arrow_down.png");

        /// <summary>
        /// This text is the visible label of the per-sequence "whole sequence" link.
        /// GetFitLinkForSelectedFit compares against it so that this link is never returned as the
        /// match for a single fit.
        /// </summary>
        private const string WholeSequenceText = "Whole Sequence";

        /// <summary>
        /// Mono's WinForms has no Control.DeviceDpi and raises no DPI changes, so sizes use the
        /// 96-DPI base scale.
        /// </summary>
        private const int DeviceDpi = 96;

        #region Properties
        /// <summary>
        /// ToolTip holding title and help text for Extra Metabolite Curves button.
        /// </summary>
        private readonly ToolTip extraMetaboliteCurvesTooltip = new ToolTip
        {
            AutoPopDelay = 30_000,
            InitialDelay = 500,
            ReshowDelay = 200,
            ShowAlways = true,
            ToolTipTitle = UIStrings.ExtraMetaboliteCurvesToolTipTitle
        };

        /// <summary>
        /// InitialDelay 0 shows the tip as soon as the pointer reaches the warning icon.
        /// AutoPopDelay keeps it up for 32 seconds, long enough to read the body text. The two
        /// tooltips that follow share these settings.
        /// </summary>
        private readonly ToolTip formationFractionWarningToolTip = new ToolTip
        {
            AutoPopDelay = 32_000,
            InitialDelay = 0,
            UseAnimation = false,
            UseFading = true,
            ToolTipTitle = UIStrings.FormationFractionWarningToolTipTitle
        };

        private readonly ToolTip formationHydrolysisAqueousWarningToolTip = new ToolTip
        {
            AutoPopDelay = 32_000,
            InitialDelay = 0,
            UseAnimation = false,
            UseFading = true,
            ToolTipTitle = UIStrings.FormationHydrolysisAqueousWarningToolTipTitle
        };

        private readonly ToolTip copyFittedValuesToolTip = new ToolTip
        {
            AutoPopDelay = 32_000,
            InitialDelay = 0,
            UseAnimation = false,
            UseFading = true,
            ToolTipTitle = UIStrings.CopyFittedValuesToolTipTitle
        };

        /// <summary>
        /// Compares fit results when looking them up in a sequence
        /// </summary>
        private readonly IEqualityComparer<FitResults> comparer = new FitResultsEqualityComparer();

        /// <summary>
        /// Set only by Initialise. Until then it is null, and the panel-building and report methods
        /// would fail on it.
        /// </summary>
        private DataModel model;

        /// <summary>
        /// Built when the control is constructed, using the template path from Program. It is used
        /// by every NAFTA button this control creates.
        /// </summary>
        private readonly INaftaSpreadsheetGenerator spreadsheetGenerator = new NaftaSpreadsheetGenerator(new FileInfo(Program.NaftaTemplateFileLocation));

        private UiBindings bindings;
        private MainForm parentForm;
        /// <summary>
        /// The link whose report is showing, or null when the report is blank.
        /// ReactivateSelectedReport, the option handlers and the extra-metabolite checkboxes use it
        /// to regenerate the current report in place.
        /// </summary>
        private Control selectedFitLink;
        /// <summary>
        /// The selected link's own back colour, kept so that ActivateReport can restore it before
        /// it highlights a different link.
        /// </summary>
        private Color savedFitLinkColour;
        /// <summary>
        /// These two fields record the option values last used to regenerate a report. The binding
        /// handlers use them to skip a rebuild when a BindingComplete event arrives without a real
        /// change.
        /// </summary>
        private IndividualChartOptions? lastIndividualChartsOption;
        private bool? lastAdvancedReportsOption;

        /// <summary>
        /// Both dialog forms are created once and reused. State held on a form, such as the
        /// DontWarnAgain choice read from the topology form, therefore persists for the life of
        /// this control.
        /// </summary>
        private UnableToDetermineDataGroupForCopyingParametersForm unableToDetermineDataGroupForCopyingParametersForm;
        private TopologyChangeWillDeleteDataForm topologyChangeWillDeleteDataForm;

        /// <summary>
        /// The extra metabolites option must be readonly (e.g. for parametric) until a fit has been selected containing an extra metabolite curve.
        ///
        /// If the fit is changed by selecting a different fit from the left panel then the Extra Metabolites panel (including enabling the
        /// checkboxes) should be updated to match.
        /// </summary>
        private bool extraMetabolitesEnabled = true;

        private IContainer components;
        private TableLayoutPanel reportConfigurationPanel;
        private ComboBox reportIndividualCharts;
        private Label labelGraphsPerCompartment;
        private CheckBox advancedReports;
        private TableLayoutPanel fitSequencesPanel;
        private TableLayoutPanel fitProgressPanel;
        private Label advancedModelStatus;
        private Label olsStatus;
        private Button fitStopFit;
        private ProgressBar fitProgress;
        private Label fitCurrentFitLabel;
        private Panel fitReport;
        private Panel reportTextPaddingPanel;
        private RichTextBox reportText;
        private Button saveRtf;
        private Button copyRtf;
        private SaveFileDialog saveReportDialog;
        private ContextMenuStrip reportRtfContextMenu;
        private ToolStripMenuItem mnuCopyAll;
        private ToolStripMenuItem mnuCopySelection;
        private SaveFileDialog saveNaftaSpreadsheetDialog;
        private GroupBox ExtraMetaboliteCurvesGroup;
        private Button ExtraMetaboliteCurvesBtn;
        private CheckBox DtDataFfm1CheckBox;
        private CheckBox Dt1000FfmDataCheckBox;
        private CheckBox Dt1000Ffm1CheckBox;
        private TableLayoutPanel fitStatusPanel;
        private TableLayoutPanel tableLayoutPanelOuter;
        private TableLayoutPanel tableLayoutPanelBottom;
        private TableLayoutPanel tableLayoutPanelExtraCurves;
        #endregion Properties

        public ReportsControl()
        {
            // InitializeComponent must run first, because the lines below use the controls it
            // creates.
            InitializeComponent();
            extraMetaboliteCurvesTooltip.SetToolTip(ExtraMetaboliteCurvesBtn, UIStrings.ExtraMetaboliteCurvesToolTipBody);
            // Swallows wheel events on the charts combo box, so that scrolling the page over it
            // does not change the chart option and trigger a rebuild.
            reportIndividualCharts.MouseWheel += ComboBox_MouseWheel;

            unableToDetermineDataGroupForCopyingParametersForm = new UnableToDetermineDataGroupForCopyingParametersForm();

            topologyChangeWillDeleteDataForm = new TopologyChangeWillDeleteDataForm();
        }

        /// <summary>
        /// Read each time a report is built. Toggling the international-format setting therefore
        /// takes effect on the next ActivateReport, for example through
        /// InvariantLocaleCheckbox_CheckedChanged.
        /// </summary>
        private static CultureInfo ReportLocale => CAKEConfigurationManager.ApplicationConfiguration.UseInternationalFormat
                ? CultureInfo.InvariantCulture
                : CultureInfo.CurrentCulture;

        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                // The tooltips and dialog forms are held in fields, not in the designer's
                // components container, so they are disposed here explicitly along with it.
                components?.Dispose();
            extraMetaboliteCurvesTooltip?.Dispose();
            formationFractionWarningToolTip?.Dispose();
            formationHydrolysisAqueousWarningToolTip?.Dispose();
            copyFittedValuesToolTip?.Dispose();
            unableToDetermineDataGroupForCopyingParametersForm?.Dispose();
                topologyChangeWillDeleteDataForm?.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Disables the options to include extra metabolite curves in reports.
        /// </summary>
        public void DisableMetaboliteGraphOptions()
        {
            // Goes through the property setter, which hides the options group, unchecks all three
            // curve boxes and greys the button. The field starts true, so the first call always
            // takes effect.
            ExtraMetabolitesEnabled = false;
        }

        /// <summary>
        /// Regenerate currently visible report.
        /// This can be useful for regenerating report if "secondary" calculations changed (e.g variable DT90 calculations were changed),
        /// but fit results remained untouched.
        /// </summary>
        public void ReactivateSelectedReport()
        {
            if(selectedFitLink != null)
            {
                // Rebuilding from the link's Tag picks up changed secondary settings without
                // rerunning the fit.
                ActivateReport(selectedFitLink);
            }
        }

        /// <summary>
        /// Remove links to all new and existing fits
        /// </summary>
        public void ClearFits()
        {
            // The selection is cleared before the panel is emptied, so that no later handler tries
            // to regenerate a report from a disposed link.
            selectedFitLink = null;
            UpdateReportRtf(string.Empty);
            fitSequencesPanel.Controls.Clear(true);
            // Clears the fit runner as well as the UI, so new and finished fits are dropped
            // together.
            bindings.FitRunnerBindings.Runner.Clear();
            ExtraMetabolitesEnabled = false;
        }

        /// <summary>
        /// Scroll to label showing the start of the specified fit sequence.
        /// </summary>
        /// <param name="fitSequence">Fit sequence we want to scroll to.</param>
        public void BlankReportAndScrollToFitSequence(CompletedFitSequence fitSequence)
        {
            // The report is blanked and the extra-metabolite options are disabled even when
            // fitSequence is null. The null case only skips the scrolling.
            selectedFitLink = null;
            UpdateReportRtf(string.Empty);
            ExtraMetabolitesEnabled = false;

            if(fitSequence == null)
            {
                return;
            }

            // Find the panel containing all completed sequences
            var completedFitSequenceOuterPanel = fitSequencesPanel.Controls.OfType<Panel>()
                                                                  .First();

            // Find the panel for the selected fit sequence.
            var fitSequenceButtonPanel = completedFitSequenceOuterPanel.Controls.OfType<FlowLayoutPanel>()
                                                                       .FirstOrDefault()? // First flow in the full completed sequences panel will contain sequences like FOPs and DFOPs.
                                                                       .Controls.OfType<FlowLayoutPanel>()
                                                                       .FirstOrDefault(x => x.Tag == fitSequence); // Find the sequence named in parameter.

            // Scroll to position sequence at top of pane.
            if(fitSequenceButtonPanel != null)
            {
                // Setting AutoScrollPosition to the inner panel's Top brings that sequence to the
                // top of the scrolling area.
                completedFitSequenceOuterPanel.AutoScrollPosition = new Point(0, fitSequenceButtonPanel.Top);
            }
        }

        /// <summary>
        /// Recreate the fit status panel from the current data.
        /// </summary>
        public void RecreateFitSequencesPanel()
        {
            // Predicate behind the "Final Report" link. It keeps steps marked Final, plus EPA fits
            // whatever their position in the sequence.
            bool Filter(FitResults step) => step.Final || step.IsEpaFit;

            fitSequencesPanel.SuspendLayout();
            // Disposes and removes the old links first, because every link and sequence panel is
            // rebuilt from model.CompletedFits below.
            fitSequencesPanel.Controls.Clear(true);
            var completeLink = new LinkLabel { Text = @"Complete Report (All Fits)", AutoSize = true };
            fitSequencesPanel.Controls.Add(completeLink, 0, 0);
            // The Tag is the live CompletedFits list, not a copy, so the complete report always
            // reflects sequences added after this panel was built. ActivateReport handles it in
            // its IList case.
            completeLink.Tag = model.CompletedFits;
            completeLink.Click += FitStepButton_Click;
            completeLink.PreviewKeyDown += FitStepButton_PreviewKeyDown;
            completeLink.KeyDown += FitStepButton_KeyDown;
            var finalOnlyLink = new LinkLabel { Text = @"Final Report (All Final Fits)", AutoSize = true };
            fitSequencesPanel.Controls.Add(finalOnlyLink, 1, 0);
            // Pairs the filter with the same live list. ActivateReport matches this exact Tuple
            // type, so the second item must stay a List of CompletedFitSequence.
            finalOnlyLink.Tag = Tuple.Create((Func<FitResults, bool>)Filter, model.CompletedFits);
            finalOnlyLink.Click += FitStepButton_Click;
            finalOnlyLink.PreviewKeyDown += FitStepButton_PreviewKeyDown;
            finalOnlyLink.KeyDown += FitStepButton_KeyDown;

            // Scrollable host for all sequence groups. Its height grows with content between 81
            // and 208 pixels and then scrolls. It spans both columns of row 1 under the two report
            // links.
            var fittedModelsPanel = new Panel
            {
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                AutoScroll = true,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                MaximumSize = new Size(0, 208),
                MinimumSize = new Size(0, 81)
            };

            var outerFlow = new FlowLayoutPanel
            {
                BorderStyle = BorderStyle.None,
                Dock = DockStyle.Top,
                FlowDirection = FlowDirection.TopDown,
                WrapContents = false,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink
            };

            fittedModelsPanel.Controls.Add(outerFlow);
            fitSequencesPanel.Controls.Add(fittedModelsPanel, 0, 1);
            fitSequencesPanel.SetColumnSpan(fittedModelsPanel, 2);

            foreach(var s in model.CompletedFits)
            {
                // Each sequence gets an outer group, and the first FlowLayoutPanel in outerFlow is
                // the container that BlankReportAndScrollToFitSequence searches.
                CreateFitSequencePanel(s, outerFlow);
            }

            fitSequencesPanel.ResumeLayout();
        }

        /// <summary>
        /// Generate a report, given a fit ID
        /// </summary>
        /// <param name="fitIdentifier">The fit to select.</param>
        public void ActivateReport(UniqueFitIdentifier fitIdentifier)
        {
            // Searches this control's whole tree. When nothing matches, the null result makes
            // ActivateReport return without changing the display.
            var fitLink = GetFitLinkForSelectedFit(fitIdentifier, Controls);
            ActivateReport(fitLink);
        }

        #region Initialisation
        /// <summary>
        /// Pass in references to other controls on the main form, for populating reports
        /// </summary>
        /// <param name="initialParentForm">The main form.</param>
        /// <param name="initialModel">The data model.</param>
        /// <param name="initialBindings">The UI bindings.</param>
        internal void Initialise(MainForm initialParentForm, DataModel initialModel, UiBindings initialBindings)
        {
            model = initialModel;
            parentForm = initialParentForm;
            bindings = initialBindings;

            // Binds the stop button, progress bar and status labels to the runner so they track it
            // without explicit updates. The PropertyChanged hook then handles row visibility.
            fitStopFit.DataBindings.Add("Enabled", bindings.FitRunnerBindings, "Running");
            fitProgress.DataBindings.Add("Value", bindings.FitRunnerBindings, "PercentComplete");
            fitCurrentFitLabel.DataBindings.Add("Text", bindings.FitRunnerBindings, "FitProgressText");
            advancedModelStatus.DataBindings.Add("Text", bindings.FitRunnerBindings, "AdvancedModelStatus");
            olsStatus.DataBindings.Add("Text", bindings.FitRunnerBindings, "OlsStatus");
            bindings.FitRunnerBindings.PropertyChanged += FitRunnerBindings_PropertyChanged;

            // Uses the designer widths of the three checkboxes. Each gets a coloured underline
            // matching the colour its curve has in the plots.
            AddUnderlineToExtraMetabolite(Dt1000Ffm1CheckBox, FitMetCurve.DT1000_FFM1.PlotColour());
            AddUnderlineToExtraMetabolite(Dt1000FfmDataCheckBox, FitMetCurve.DT1000_FFM_DATA.PlotColour());
            AddUnderlineToExtraMetabolite(DtDataFfm1CheckBox, FitMetCurve.DT_DATA_FFM1.PlotColour());


            // The options group starts hidden, and the last layout row collapses to zero height.
            SetExtraMetaboliteOptionsVisible(false);

            //Bindings for advanced and individual charts on report
            advancedReports.DataBindings.Add("Checked", bindings.StudyOptionsBindings, "AdvancedReports").DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged;
            // The handler is attached to the binding object itself so that it sees
            // BindingComplete. With OnPropertyChanged update mode, a click pushes to the data
            // source at once and the report is rebuilt.
            var bindingAdvanced = advancedReports.DataBindings["Checked"];
            if(bindingAdvanced != null)
            {
                bindingAdvanced.FormattingEnabled = true;
                bindingAdvanced.BindingComplete += AdvancedReports_BindingChanges;
            }
            reportIndividualCharts.DataBindings.Add("SelectedIndex", bindings.StudyOptionsBindings, "IndividualChartsAsInt").DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged;
            var bindingIndividual = reportIndividualCharts.DataBindings["SelectedIndex"];
            if(bindingIndividual != null)
            {
                bindingIndividual.FormattingEnabled = true;
                bindingIndividual.BindingComplete += GraphsForEachCompartment_BindingChanges;
            }

            //Hook generation of graph labels when fit steps available
            bindings.FitRunnerBindings.FitStepComplete += FitRunnerBindings_FitStepComplete;
            bindings.FitRunnerBindings.FitStepStarted += FitRunnerBindings_FitStepStarted;
        }

        /// <summary>
        /// Adds an underline to a button control by constructing an underlined image based off the width
        /// of the control.
        /// </summary>
        private static void AddUnderlineToExtraMetabolite(ButtonBase control, Color underlineColour)
        {
            //Images stretch is disabled. The buttons control width is its default width minus the possible checkbox widths. This leaves the button in a state where the max image width is the width of the button.
            var imageWidth = Math.Max(0, control.Width - 26 - 10);
            // The 26 and 10 pixels set aside room for the check glyph and a margin. For example,
            // the designer width 144 gives imageWidth 108, a 112 by 3 bitmap, and a 3-pixel line
            // from x=4 to x=112 along y=1.5.
            var underline = new Bitmap(imageWidth + 4, 3);
            var gr = Graphics.FromImage(underline);
            var pen = new Pen(underlineColour, 3);
            gr.DrawLine(pen, 4, 1.5f, imageWidth + 4, 1.5f);
            pen.Dispose();
            gr.Dispose();
            // Text is placed above the image, so the bitmap appears as an underline under the
            // label.
            control.TextImageRelation = TextImageRelation.TextAboveImage;
            control.ImageAlign = ContentAlignment.MiddleLeft;
            control.Image = underline;
        }
        #endregion

        #region FitStepSupport
        private Button ReportActionButton(Stream imageStream)
        {
            // DeviceDpi is fixed at 96, so the scale is always 1. That makes each button 34 by 32
            // pixels with 5-pixel padding.
            var controlScale = DeviceDpi / 96f;
            return new Button
            {
                BackgroundImage = new Bitmap(imageStream),
                BackgroundImageLayout = ImageLayout.Zoom,
                FlatStyle = FlatStyle.Flat,
                FlatAppearance = { BorderSize = 0 },
                Width = (int)Math.Ceiling(controlScale * 34),
                Height = (int)Math.Ceiling(controlScale * 32),
                Cursor = Cursors.Hand,
                Margin = new Padding(0),
                Padding = new Padding((int)Math.Ceiling(controlScale * 5))
            };
        }

        /// <summary>
        /// Add a warning icon to panel, offering to review formation fractions that summed to 1, when clicked
        /// </summary>
        private void AddFormationFractionWarningButton(Control fitSequencePanel, CompletedFitSequence sequence, FitResults results)
        {
            var infoControl = ReportActionButton(WarningTriangleImageStream);
            // Passing true sends the same confirmation path as the copy button into its
            // formation-fraction mode, which also offers to disable sinks.
            infoControl.Click += (_, _) => ConfirmCopyingFittedValuesToInputs(sequence, results, true);
            formationFractionWarningToolTip.SetToolTip(infoControl, UIStrings.FormationFractionWarningToolTipBody);
            fitSequencePanel.Controls.Add(infoControl);
        }

        /// <summary>
        /// Add a warning icon to panel and show information window (Hydrolysis and Aqueous Photolysis) when clicked
        /// </summary>
        private void AddHydrolysisAqueousWarningButton(Control fitSequencePanel, CompletedFitSequence sequence, FitResults results)
        {
            var infoControl = ReportActionButton(WarningTriangleBlueImageStream);
            infoControl.Click += (_, _) =>
            {
                // Only informs the user. Unlike the other action buttons, this one changes neither
                // model nor topology.
                var tdp = new TaskDialogPage
                {
                    Caption = "CAKE",
                    Heading = "Hydrolysis/Aqueous Photolysis",
                    Text = "Hydrolysis and aqueous photolysis studies are typically SFO. Data should be further analysed before using other models.",
                    Icon = TaskDialogIcon.Warning,
                    Buttons = { TaskDialogButton.OK },
                    SizeToContent = true
                };

                TaskDialog.ShowDialog(tdp, TaskDialogStartupLocation.CenterParent);
            };
            formationHydrolysisAqueousWarningToolTip.SetToolTip(infoControl, UIStrings.FormationHydrolysisAqueousWarningToolTipBody);
            fitSequencePanel.Controls.Add(infoControl);
        }

        /// <summary>
        /// Add button allowing transfer of fitted values to initial parameter values.
        /// </summary>
        private void AddCopyFittedValuesButton(Control fitSequencePanel, CompletedFitSequence sequence, FitResults results)
        {
            // With no fitted means there is nothing to copy, so the button is not shown at all.
            if(!results.FittedMeans.Any())
            {
                return;
            }

            var copyFittedValuesButton = ReportActionButton(CounterClockwiseArrowImageStream);
            copyFittedValuesButton.Click += (_, _) => ConfirmCopyingFittedValuesToInputs(sequence, results, false);
            copyFittedValuesToolTip.SetToolTip(copyFittedValuesButton, UIStrings.CopyFittedValuesToolTipBody);
            fitSequencePanel.Controls.Add(copyFittedValuesButton);
        }

        private void ConfirmCopyingFittedValuesToInputs(CompletedFitSequence sequence, FitResults results, bool formationFractionWarning)
        {
            // Copying is refused while a fit runs. The model and topology would otherwise be
            // changed under the running fit.
            if(bindings.FitRunnerBindings.Running)
            {
                var dp = new TaskDialogPage
                {
                    Caption = "CAKE",
                    Heading = "Fit in Progress",
                    Text = "There is a fit currently running. When the fit is complete, click the " + (formationFractionWarning ? "warning" : "copy") + " button again to be able to update the model parameter initial values.",
                    Icon = TaskDialogIcon.Information,
                    Buttons = { TaskDialogButton.OK }
                };

                TaskDialog.ShowDialog(dp, TaskDialogStartupLocation.CenterParent);
                return;
            }

            // Builds "compartment-metabolite" strings for the fitted topology. These are used in
            // the message and compared against target topologies to decide whether the topology
            // needs updating.
            var topologySelectedInLeftPanel = GetLinksInTopology(sequence.InitialModelState);

            var ffOptimizedCompartments = new List<string>();
            var ffInitialValues = new Dictionary<string, double>();

            foreach(var fr in results.FormationFractionsOptimisedTo1WithSink)
            {
                // Takes the source compartment from the first key of each group. For example,
                // "f_Parent_to_A1" yields "Parent", because the lazy group stops at the first
                // "_to_" followed by a target without underscores.
                var comp = Regex.Match(fr.Keys.FirstOrDefault(), "^f_(.*?)_to_[^_]+$").Groups[1].Value;
                ffOptimizedCompartments.Add(comp);

                fr.Keys.ToList().Sort(Compartment.NameSortComparer);

                fr.Remove(fr.LastOrDefault());

                // Keep the remaining fractions for this compartment as initial values
                foreach(var pair in fr)
                {
                    ffInitialValues.Add(pair.Key, pair.Value);
                }
            }

            // Formation-fraction parameters, such as "f_Parent_to_A1", are kept apart from the
            // rest so that TransferFittedFormationFractions can apply them to flow fractions.
            var fittedFormationFractions = results.FittedMeans
                                                  .Where(x => Regex.Match(x.Key, "^f_.+_to_[^_]+$").Success)
                                                  .ToDictionary(y => y.Key, y => y.Value);

            // The negative lookahead keeps every other fitted parameter, for example "k_Parent" or
            // "Parent_0", and drops formation fractions of the form f_X_to_Y.
            var fittedInitials = results.FittedMeans
                                        .Where(x => Regex.Match(x.Key, "^(?!f_[^_]+_to_[^_]+).*$").Success)
                                        .ToDictionary(y => y.Key, y => y.Value);

            bool desolationRatesDisabledAsDueToFitOptionsAutoIoreParam = false;
            string desolationRateWarningTextExtn = string.Empty;

            var breakPointConfigured = model.FitOptions.UseAutomaticHockeyStickBreakPoint;
            var ioreConfiguration = model.FitOptions.UseAutomaticIoreParameters;

            // With an automatic hockey-stick breakpoint, tb is set by the fit options. It is
            // removed from the values to copy, and the flag adds an explanation to the message.
            if((breakPointConfigured) &&
               (sequence.InitialModelState.Model.Type == ModelType.HS))
            {
                desolationRatesDisabledAsDueToFitOptionsAutoIoreParam = fittedInitials.Remove(ModelParameterNames.tb);
                desolationRateWarningTextExtn = "\n\nParameter " + ModelParameterNames.tb + " will be set automatically due to Fit Options.";
            }

            // With automatic IORE parameters, k_Parent and N are removed the same way. The note is
            // added if either one was present.
            if((ioreConfiguration) && 
               (sequence.InitialModelState.Model.Type == ModelType.IORE))
            {
                var removedK = fittedInitials.Remove(ModelParameterNames.k + "_Parent");
                var removedN = fittedInitials.Remove(ModelParameterNames.N);

                desolationRatesDisabledAsDueToFitOptionsAutoIoreParam = removedK || removedN;
                desolationRateWarningTextExtn = $"\n\nParameters {ModelParameterNames.k}_Parent and {ModelParameterNames.N} will be set automatically due to Fit Options.";
            }

            var compartments = ffOptimizedCompartments.Count > 1 ? "s" : string.Empty;

            // Because && binds tighter than ||, this is true when fitted initials exist, or when a
            // formation-fraction warning has remaining fractions to carry over.
            var includeFormationFractions = formationFractionWarning && ffInitialValues.Any() || fittedInitials.Any();

            // Plural suffix over everything that will be listed. For example, two fitted initials
            // and no fractions give "Copying fitted values to initials."
            var ffInitialValSuffix = ffInitialValues.Count + fittedInitials.Count > 1 ? "s" : string.Empty;

            var joinedList = ffOptimizedCompartments.NaturalLanguageJoin();

            var messageToUser = new StringBuilder();
            messageToUser.Append(formationFractionWarning ? $"Formation fractions for {joinedList} compartment{compartments} summed to 1.\n\n"
                                         : $"Copying fitted value{ffInitialValSuffix} to initial{ffInitialValSuffix}.\n\n");

            // An empty link list means the fitted topology has no metabolites, so "Parent only" is
            // shown.
            messageToUser.Append($"Topology: {(topologySelectedInLeftPanel.Any() ? string.Join(", ", topologySelectedInLeftPanel) : "Parent only")}\n\n");

            if(formationFractionWarning)
            {
                messageToUser.Append($"It might be a good idea to re-run the fit with {joinedList} sink{compartments} disabled");
            }

            if(includeFormationFractions)
            {
                messageToUser.Append(formationFractionWarning ? " and initial value" + ffInitialValSuffix + ":" : "Fitted value" + ffInitialValSuffix + " that will be copied:");
            }
            else
            {
                messageToUser.Append('.');
            }

            if(formationFractionWarning && ffInitialValues.Any())
            {
                messageToUser.Append("\n\n");
                messageToUser.Append(string.Join("\n", ffInitialValues.Select(x => x.Key + "=" + x.Value).ToList()));
            }

            if(fittedInitials.Any())
            {
                messageToUser.Append("\n\n");
                messageToUser.Append(string.Join("\n", fittedInitials.Select(x => x.Key + "=" + x.Value).ToList()));
            }

            if(!formationFractionWarning && fittedFormationFractions.Any())
            {
                messageToUser.Append('\n');
                messageToUser.Append(string.Join("\n", fittedFormationFractions.Select(x => x.Key + "=" + x.Value).ToList()));
            }

            if(desolationRatesDisabledAsDueToFitOptionsAutoIoreParam)
            {
                messageToUser.Append(desolationRateWarningTextExtn);
            }

            // This may show the data-group dialog when the sequence name does not identify a data
            // set, so it runs before the final confirmation.
            var targetDataGroups = DetermineDataGroupsToCopyTo(sequence);

            // Data groups exist but none were chosen, which happens when the user cancels the
            // group dialog, so the transfer is abandoned silently.
            if(model.DataGroups.Any() && !targetDataGroups.Any())
            {
                return;
            }

            var willCarryOutList = GetListOfUpdateSteps(targetDataGroups, sequence, topologySelectedInLeftPanel, formationFractionWarning, includeFormationFractions, compartments, ffInitialValSuffix);

            messageToUser.Append("\n\n");
            messageToUser.Append("Would you like to ");
            messageToUser.Append(willCarryOutList.NaturalLanguageJoin());
            messageToUser.Append(" now?");

            var confirmDp = new TaskDialogPage
            {
                Caption = "CAKE",
                Text = messageToUser.ToString(),
                Icon = TaskDialogIcon.Warning,
                Buttons = { TaskDialogButton.Yes, TaskDialogButton.No },
                DefaultButton = TaskDialogButton.No,
                SizeToContent = true
            };

            // No is the default button, so pressing Enter without choosing leaves the model
            // unchanged.
            if(TaskDialog.ShowDialog(confirmDp, TaskDialogStartupLocation.CenterParent) != TaskDialogButton.Yes)
            {
                return;
            }

            // Asked only after the user agrees. If replacing the topology would drop observed
            // data, cancelling here still stops the transfer.
            if(!CheckWhetherDataLossesAreAcceptable(targetDataGroups, sequence))
            {
                return;
            }

            // Only reached after both confirmations. This is the sole call in this path that
            // changes the topology and parameters.
            ApplyParameterTransfer(targetDataGroups, sequence, topologySelectedInLeftPanel, formationFractionWarning, ffOptimizedCompartments, ffInitialValues, fittedFormationFractions, fittedInitials);

            return;
        }

        private bool CheckWhetherDataLossesAreAcceptable(IEnumerable<DataGroup> targetDataGroups, CompletedFitSequence sequence)
        {
            // With no target groups, every data set counts. Otherwise only data sets assigned to
            // one of the chosen groups are checked.
            IEnumerable<DataSet> appliedDataSet = model.Data;
            if(targetDataGroups.Any())
            {
                appliedDataSet = model.Data.Where(x => targetDataGroups.Contains(model.DataGroupAssignments[x]));
            }

            var compartmentsToBeDeleted = new List<Compartment>();

            // get list of compartments that will be deleted
            if(targetDataGroups.Any())
            {
                foreach(var targetDataGroup in targetDataGroups)
                {
                    var parentTopology = model.DataGroupToTopologyDictionary[targetDataGroup];
                    // Any compartment in the target's first parent tree whose name is absent from
                    // the fitted state will disappear once the fitted topology is applied.
                    compartmentsToBeDeleted.AddRange(parentTopology.ParentCompartments[0].FlattenedTree.Where(x => !sequence.InitialModelState.FlattenedTree.Any(y => y.Name == x.Name)));
                }
            }
            else
            {
                var parentTopology = model.DefaultTopology;
                compartmentsToBeDeleted.AddRange(parentTopology.ParentCompartments[0].FlattenedTree.Where(x => !sequence.InitialModelState.FlattenedTree.Any(y => y.Name == x.Name)));
            }

            // see if data was assigned to those compartments
            var dataSetsToNuke = new List<DataSet>();
            foreach(var dataSet in appliedDataSet)
            {
                // A data set is flagged when any observation holds a real, non-NaN concentration
                // for a compartment that is about to be removed. NaN entries count as empty.
                if(dataSet.Data.Any(x => compartmentsToBeDeleted.Any(y => x.Concentrations.ContainsKey(y.Name) && !double.IsNaN(x.Concentrations[y.Name]))))
                {
                    dataSetsToNuke.Add(dataSet);
                }
            }

            if(!dataSetsToNuke.Any())
            {
                return true;
            }

            // If the user has chosen not to be warned again, the loss is accepted without a
            // dialog. Only Cancel returns false.
            if(!topologyChangeWillDeleteDataForm.DontWarnAgain && topologyChangeWillDeleteDataForm.ShowDialog(this, compartmentsToBeDeleted.Select(x => x.Name).Distinct(), dataSetsToNuke.Select(x => x.Name)) == DialogResult.Cancel)
            {
                return false;
            }

            return true;
        }

        private List<string> GetListOfUpdateSteps(List<DataGroup> targetDataGroups, CompletedFitSequence sequence, List<string> fitLinks, bool formationFractionWarning, bool isInitialValuesRelevant, string pluralSuffixForCompartments, string pluralSuffixForInitialValues)
        {
            var elements = new List<string>();
            // Without data groups, the selected group's topology is used. Single expects exactly
            // one parent compartment of the fitted model type in each topology.
            var updatedTopologies = targetDataGroups.Any() ? targetDataGroups.Select(model.GetTopology) : new List<Topology> { model.GetTopology(parentForm.SelectedDataGroup) };
            var compartments = updatedTopologies.Select(x => x.ParentCompartments.Single(y => y.Model.Type == sequence.InitialModelState.Model.Type));
            // The topology counts as already matching when some target has exactly the same set of
            // links as the fitted state. Otherwise "update the topology" is listed as a step.
            var allCompartmentsAlreadyPresentInLeftPane = compartments.Select(GetLinksInTopology).Any(x => x.All(fitLinks.Contains) && x.Count == fitLinks.Count);
            if(!allCompartmentsAlreadyPresentInLeftPane)
            {
                elements.Add("update the topology");
            }

            if(formationFractionWarning)
            {
                elements.Add("disable the sink" + pluralSuffixForCompartments);
            }

            if(isInitialValuesRelevant)
            {
                elements.Add("transfer the initial value" + pluralSuffixForInitialValues);
            }

            // The steps are joined into the "Would you like to ..." question, for example "update
            // the topology and transfer the initial values".
            return elements;
        }

        /// <summary>
        /// Return set of data groups to copy fitted as initial values into.
        /// </summary>
        private List<DataGroup> DetermineDataGroupsToCopyTo(CompletedFitSequence sequence)
        {
            var targetDataGroup = new List<DataGroup>();
            if(model.DataGroups.Count > 1)
            {
                // With several groups, the fit's data set name is parsed from the sequence display
                // name, and that data set's group becomes the single target.
                var fitIdentifier = new UniqueFitIdentifier(sequence.DisplayName);
                var selectedDataSet = model.Data.SingleOrDefault(x => x.Name == fitIdentifier.DataSet);
                if(selectedDataSet != null)
                {
                    targetDataGroup.Add(model.DataGroupAssignments[selectedDataSet]);
                }
                else
                {
                    // If the name matches no data set, the user picks all groups, the current
                    // group, or cancel. Cancel returns an empty list, which the caller treats as
                    // an abort.
                    unableToDetermineDataGroupForCopyingParametersForm.ShowDialog(this, fitIdentifier.DataSet);
                    switch(unableToDetermineDataGroupForCopyingParametersForm.DialogResult)
                    {
                        case UnableToDetermineDataGroupForCopyingParametersDialogResult.Cancel:
                            break;
                        case UnableToDetermineDataGroupForCopyingParametersDialogResult.All:
                            targetDataGroup.AddRange(model.DataGroups);
                            break;
                        case UnableToDetermineDataGroupForCopyingParametersDialogResult.Current:
                            targetDataGroup.Add(parentForm.SelectedDataGroup);
                            break;
                        default:
                            break;
                    }
                }
            }
            else if(model.DataGroups.Count == 1)
            {
                // With no data groups, the list stays empty and ApplyParameterTransfer falls back
                // to the selected group's topology.
                targetDataGroup.Add(model.DataGroups.Single());
            }

            return targetDataGroup;
        }

        /// <summary>
        /// Update topology and Model Parameters
        /// </summary>
        private void ApplyParameterTransfer(List<DataGroup> targetDataGroups, CompletedFitSequence sequence, List<string> fitLinks, bool formationFractionWarning, ICollection<string> ffOptimizedCompartments
            , IReadOnlyDictionary<string, double> ffInitialValues, IReadOnlyDictionary<string, double> fittedFormationFractions, IReadOnlyDictionary<string, double> fittedInitials)
        {
            if(model.DataGroups.Any())
            {
                // The current selection is remembered and restored after the loop. Transferring
                // into several groups can change what the main form shows.
                var targetDataGroup = parentForm.SelectedDataGroup;

                foreach(var dataGroup in targetDataGroups)
                {
                    var parentTopology = model.GetTopology(dataGroup);
                    var parentCompartment = parentTopology.ParentCompartments.Single(x => x.Model.Type == sequence.InitialModelState.Model.Type);
                    TransferParameters(parentCompartment, parentTopology, sequence, formationFractionWarning, ffOptimizedCompartments, ffInitialValues, fittedFormationFractions, fittedInitials);
                }

                parentForm.SelectDataGroup(targetDataGroup);
            }
            else
            {
                var parentTopology = model.GetTopology(parentForm.SelectedDataGroup);
                TransferParameters(parentTopology.ParentCompartments.Single(x => x.Model.Type == sequence.InitialModelState.Model.Type), parentTopology,
                                   sequence, formationFractionWarning, ffOptimizedCompartments, ffInitialValues, fittedFormationFractions, fittedInitials);
            }

            // Hidden observations are removed before the topology and parameter panels are
            // refreshed, so the displays rebuild from the updated model.
            bindings.DataPanelBindings.RemoveHiddenDataFromObservations();
            parentForm.TopologyControl.RefreshCompartmentDisplay(true);
            parentForm.TopologyControl.UpdateTopology();
            parentForm.TopologyControl.SelectParentCompartmentDisplay();

            bindings.ParameterPanelBindings.UpdateAll();
            bindings.DataPanelBindings.UpdateAll();
        }

        private void TransferParameters(Compartment parentCompartment, Topology topology, CompletedFitSequence sequence,
                                        bool formationFractionWarning, ICollection<string> ffOptimizedCompartments,
                                        IReadOnlyDictionary<string, double> ffInitialValues, IReadOnlyDictionary<string, double> fittedFormationFractions,
                                        IReadOnlyDictionary<string, double> fittedInitials)
        {
            // Metabolites and flow fractions are replaced wholesale from a compartment built from
            // the fit's initial state. The tree then matches the fitted topology before values are
            // copied in.
            parentCompartment.Metabolites.Clear();

            var parentCompartmentFromState = new Compartment(sequence.InitialModelState);
            foreach(var compartment in parentCompartmentFromState.Metabolites)
            {
                parentCompartment.Metabolites.Add(compartment);
            }

            // Restores the fitted sink setting first. In warning mode, OptimizeFormationFractions
            // then turns the sink off for the compartments whose fractions summed to 1.
            topology.SetSinkValue(parentCompartment.Name, sequence.InitialModelState.HasSink);
            parentCompartment.FlowFractions.Clear();

            foreach(var ff in parentCompartmentFromState.FlowFractions)
            {
                parentCompartment.FlowFractions.Add(ff.Key, ff.Value);
            }

            if(formationFractionWarning)
            {
                OptimizeFormationFractions(ffOptimizedCompartments, ffInitialValues, parentCompartment, topology);
            }
            else
            {
                TransferFittedFormationFractions(fittedFormationFractions, parentCompartment);
            }

            TransferFittedInitials(fittedInitials, parentCompartment);

            // The topology and parameter displays are refreshed after each data group's transfer,
            // not only once at the end.
            parentForm.TopologyControl.UpdateTopology();
            parentForm.TopologyControl.UpdateCompartments();
            parentForm.parametersControl.RefreshParentParameters();
        }

        private static List<string> GetLinksInTopology(Compartment parentCompartment)
        {
            var list = new List<string>();
            foreach(var compartment in parentCompartment.FlattenedTree)
            {
                var orderedEnumerable = compartment.Metabolites?.OrderBy(x => x.Name);
                if(orderedEnumerable != null)
                {
                    // Metabolites are sorted by name within each compartment, so two topologies
                    // built in different orders still give equal lists. For example, Parent with
                    // B1 and A1 gives "Parent-A1", "Parent-B1".
                    list.AddRange(orderedEnumerable.Select(metabolite => compartment.Name + "-" + metabolite.Name));
                }
            }

            return list;
        }

        /// <summary>
        /// True when this fit contains any non-SFO kinetic model.
        /// </summary>
        private static bool TopologyHasAnyNonSfoModel(Compartment root) =>
            root.FlattenedTree.Any(c => c.Model.Type != ModelType.SFO);

        /// <summary>
        /// Set the initial value of a model parameter, widening its limits where needed.
        /// </summary>
        private static void SetModelParameterInitialValue(ModelParam modelParam, double initialValue)
        {
            // Limits are only ever widened. For example, limits 0.1 to 10 with an initial value of
            // 20 become 0.1 to 20, and a missing limit stays missing.
            modelParam.InitialValue = initialValue;
            if(modelParam.LowerLimit.HasValue)
            {
                modelParam.LowerLimit = Math.Min(modelParam.LowerLimit.Value, initialValue);
            }

            if(modelParam.UpperLimit.HasValue)
            {
                modelParam.UpperLimit = Math.Max(modelParam.UpperLimit.Value, initialValue);
            }
        }

        /// <summary>
        /// Apply formation fraction values to the flow fractions of a compartment
        /// </summary>
        private static void ApplyFormationFractions(IReadOnlyDictionary<string, double> formationFractions, Compartment compartment)
        {
            foreach(var flowFraction in compartment.FlowFractions)
            {
                // Flow-fraction keys are target names, so the parameter name is rebuilt, for
                // example "f_Parent_to_A1" for flow key "A1" on Parent. Keys with no fitted value
                // keep their current setting.
                var parameterName = $"f_{compartment.Name}_to_{flowFraction.Key}";
                if(formationFractions.TryGetValue(parameterName, out var value))
                {
                    SetModelParameterInitialValue(flowFraction.Value, value);
                }
            }
        }

        /// <summary>
        /// Update model parameters with optimized formation fractions
        /// </summary>
        private static void OptimizeFormationFractions(ICollection<string> ffOptimizedCompartments, IReadOnlyDictionary<string, double> ffInitialValues,
                                                       Compartment compartment, Topology topology)
        {
            // Optimize the formation fractions of the relevant compartments to the sum of 1
            if(ffOptimizedCompartments.Contains(compartment.Name))
            {
                topology.SetSinkValue(compartment.Name, false);
                // With a single metabolite, the fraction to it must be 1 once the sink is off, so
                // no initial value is copied.
                if(compartment.Metabolites.Count > 1)
                {
                    ApplyFormationFractions(ffInitialValues, compartment);
                }
            }

            // Recurses through metabolites so that nested compartments listed in
            // ffOptimizedCompartments are handled too.
            if(compartment.HasMetabolites)
            {
                foreach(var metabolite in compartment.Metabolites)
                {
                    OptimizeFormationFractions(ffOptimizedCompartments, ffInitialValues, metabolite, topology);
                }
            }
        }

        /// <summary>
        /// Copy fitted formation fractions
        /// </summary>
        private static void TransferFittedFormationFractions(IReadOnlyDictionary<string, double> formationFractions, Compartment compartment)
        {
            // Applied at each level of the tree, because each compartment's flow fractions are
            // named from its own name.
            ApplyFormationFractions(formationFractions, compartment);

            if(compartment.HasMetabolites)
            {
                foreach(var metabolite in compartment.Metabolites)
                {
                    TransferFittedFormationFractions(formationFractions, metabolite);
                }
            }
        }

        private static void TransferFittedInitials(IReadOnlyDictionary<string, double> fittedValues, Compartment compartment)
        {
            /*
             * Course of Action to Set Initials:
             *
             * For Compartment 0 Parameters, check if the parameter exists in parameter name + "_" + compartment name
             * and if so assign the value to the compartment zero paramter. Otherwise, assign the fitted value for the base parameter name;
             *
             * For Future Compartments:
             *    - Check if the fitted value exists for the parameter + _ + compartment name;
             *    - If true assign the fitted value fo the parameter + _ compartment name
             *    - Else, skip the parameter - Its designed to be a fitted value+initial params, so skipping is ok
             *
             */

            foreach(var fmv in compartment.Model.Parameters)
            {
                // M0 is looked up only as "<compartment>_0", for example "Parent_0". Other
                // parameters try the compartment-qualified name first, for example "k_A1", then
                // the bare name "k".
                var paramsToLookFor = fmv.Key == ModelParameterNames.M0
                        ? new List<string> { compartment.Name + "_0" }
                        : new List<string> { fmv.Key + "_" + compartment.Name, fmv.Key };
                var foundKey = paramsToLookFor.SingleOrDefault(fittedValues.ContainsKey);

                // Parameters with no fitted value keep their current initial value and limits.
                if(foundKey != null)
                {
                    SetModelParameterInitialValue(fmv.Value, fittedValues[foundKey]);
                }
            }

            if(compartment.HasMetabolites)
            {
                foreach(var metabolite in compartment.Metabolites)
                {
                    TransferFittedInitials(fittedValues, metabolite);
                }
            }
        }
        #endregion

        #region RefreshHandling

        /// <summary>
        /// Create the panel containing Fit Sequence.
        /// This panel displays list of completed kinetic optimizations as well as other buttons helping with data curation
        /// (like curating formation fractions).
        /// </summary>
        /// <param name="sequence">Fit sequence for which this panel is created</param>
        /// <param name="containingPanel">Panel that contains all FitSequencePanels</param>
        private void CreateFitSequencePanel(CompletedFitSequence sequence, Control containingPanel)
        {
            // Outer control that contains both group name label and actual panel with all completed optimizations.
            var outerPanel = new FlowLayoutPanel
            {
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                Tag = sequence,
                BorderStyle = BorderStyle.FixedSingle,
                Padding = new Padding(5),
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                FlowDirection = FlowDirection.TopDown,
                Name = "seqOuter_" + sequence.DisplayName
            };

            //Create GroupLabel and add that to panel
            var groupNameLabel = new Label
            {
                Text = sequence.DisplayName,
                ForeColor = SystemColors.GrayText,
                Font = new Font(Font.FontFamily, 8.25f, FontStyle.Bold),
                AutoSize = true,
                Name = "GroupLabel"
            };
            // The label starts grey and turns to normal text in AddFitStepLink once the group's
            // first step link is created.
            outerPanel.Controls.Add(groupNameLabel);

            // The "seq_" name is how FindFitLink locates this panel from a runner event. The
            // "seqOuter_" name lets OnDpiChangedAfterParent find it again after a rebuild.
            var displayPanel = new FlowLayoutPanel
            {
                Name = $"seq_{sequence.DisplayName}",
                Width = fitSequencesPanel.Width,
                Height = 1,
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                Tag = sequence,
                BorderStyle = BorderStyle.None,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                FlowDirection = FlowDirection.LeftToRight
            };
            outerPanel.Controls.Add(displayPanel);

            foreach(var step in sequence.Steps)
            {
                // Only the last step is passed as final, so the whole-sequence link and action
                // buttons are added once, after it. Every restored link is created enabled.
                AddFitStepLink(displayPanel, sequence, step, sequence.Steps.Last() == step, true);
            }

            containingPanel.Controls.Add(outerPanel);
        }

        private void UpdateReportRtf(string rtf)
        {
            // Mono's RichTextBox shows no pictures and can fail on them, so on Mono the report is
            // shown without its pictures; Save and Copy use the whole report kept in Tag.
            reportText.Rtf = Type.GetType("Mono.Runtime") == null ? rtf : System.Text.RegularExpressions.Regex.Replace(rtf, @"\{\\pict[^{}]*(\{[^{}]*\}[^{}]*)*\}", string.Empty);
            // Copy and Save are disabled whenever the report is blank.
            copyRtf.Enabled = saveRtf.Enabled = !string.IsNullOrEmpty(rtf);
        }

        private void FitRunnerBindings_FitStepStarted(FitRunner source, FitStepIdentifier step)
        {
            // A step with an existing sequence panel gets a disabled link here, because activate
            // is false. FitStepComplete enables it later.
            var fLink = FindFitLink(source, step, false, false);
            if(fLink == null)
            {
                var fitOps = new FitOptions(model.FitOptions);

                // The fit options are copied, so later changes to the model's options do not alter
                // this sequence. The parent compartment comes from the selected group's topology
                // at the step's model index.
                var sequence = new CompletedFitSequence(step.Id.GetName(model,fitOps), model, step.Id.DataIndex,
                                                        model.GetTopology(parentForm.SelectedDataGroup).ParentCompartments[step.Id.ModelIndex],
                                                        fitOps, VersionInfo.RVersion, VersionInfo.CakeVersion);
                model.CompletedFits.Add(sequence);
                parentForm.SelectFitTab();
                // Rebuilding adds the new sequence's empty group. The project is marked dirty
                // because CompletedFits changed.
                RecreateFitSequencesPanel();
                bindings.FileBindings.IsDirty = true;
                UpdateReportRtf(string.Empty);
            }
        }

        /// <summary>
        /// Control report generation UI and current display
        /// </summary>
        private void FitRunnerBindings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null property name means all properties may have changed, so the rows are resized
            // in that case too.
            if(e.PropertyName == nameof(bindings.FitRunnerBindings.Running) || e.PropertyName == null)
            {
                fitProgressPanel.Visible = bindings.FitRunnerBindings.Running;
                // Rows 2 and 3 hold the status and progress rows. They take 30 and 35 pixels while
                // a fit runs and collapse to 0 otherwise.
                tableLayoutPanelOuter.RowStyles[2].Height = bindings.FitRunnerBindings.Running ? DeviceDpi / 96f * 30 : 0;
                tableLayoutPanelOuter.RowStyles[3].Height = bindings.FitRunnerBindings.Running ? DeviceDpi / 96f * 35 : 0;
            }
        }

        private LinkLabel FindFitLink(FitRunner source, FitStepIdentifier step, bool addToSequence, bool activate)
        {
            // Finds the button that relates to the sequence, creating it if required
            var controls = fitSequencesPanel.Controls.Find("seq_" + step.Id.GetName(source.Model, source.Options), true);
            // Returns null when no sequence panel exists for this step. FitStepStarted relies on
            // that to create the sequence.
            var sequenceGroup = controls.SingleOrDefault();
            if(sequenceGroup == null)
            {
                return null;
            }

            var sequence = (CompletedFitSequence)sequenceGroup.Tag;
            // If the fit is new, add to containing sequence in data model
            if(addToSequence && !sequence.Steps.Contains(step.Step.Results, comparer))
            {
                sequence.Steps.Add(step.Step.Results);
                sequence.Options = source.Options;
            }
            // Otherwise, just update data in model
            else if(sequence.Steps.Contains(step.Step.Results, comparer))
            {
                sequence.Update(source.Options, step.Step.Results);
                sequenceGroup.Tag = sequence;
            }

            bindings.PropertyPanelBindings.NotifyPropertyChanged("FitUpdated");

            return AddFitStepLink(sequenceGroup, sequence, step.Step.Results, step.Step.Final, activate);
        }

        /// <summary>
        /// Add a link or update an existing link for a fit step
        /// </summary>
        private LinkLabel AddFitStepLink(Control fitSequencePanel, CompletedFitSequence sequence, FitResults results, bool final, bool activate)
        {
            var scale = DeviceDpi / 96f;
            // Links are named after the step, so a repeated step reuses its link instead of adding
            // a duplicate.
            var fitButton = fitSequencePanel.Controls[results.Name] as LinkLabel;

            if(fitButton != null)
            {
                if(fitButton.Tag is CompletedFitSequence fitSequenceInPanel)
                {
                    // The link's Tag holds its own one-step sequence. The stored results are
                    // replaced by the newer ones, and a step missing from it throws.
                    var index = fitSequenceInPanel.Steps.FindIndex(s => s.Equals(results));
                    if(index >= 0)
                    {
                        fitSequenceInPanel.Steps[index] = results;
                        fitSequenceInPanel.Options = sequence.Options;
                    }
                    else
                    {
                        throw new ArgumentOutOfRangeException(nameof(results), @"Specified argument 'results' does not exist in any Step in the CompletedFitSequence.");
                    }
                }
            }
            else
            {
                fitButton = new LinkLabel
                {
                    Margin = new Padding((int)Math.Ceiling(2 * scale)),
                };

                var label = fitSequencePanel.Parent.Controls.OfType<Control>().FirstOrDefault(x => x.Name == "GroupLabel");
                if(label != null)
                {
                    label.ForeColor = SystemColors.ControlText;
                }

                fitButton.Name = results.Name;
                fitButton.Text = parentForm.LookupInCompartment(results.Name, results.ModelMapping);
                var isFinal = results.Name.Equals("Final", StringComparison.InvariantCulture);
                // The step named exactly "Final" is shown in bold, and others in regular type.
                fitButton.Font = new Font(fitButton.Font.FontFamily, 8, isFinal ? FontStyle.Bold : FontStyle.Regular);
                ((Label)fitButton).TextAlign = ContentAlignment.MiddleLeft;
                // Each step link gets its own one-step copy of the sequence, so clicking it
                // reports only that step. The shared sequence is kept for the whole-sequence link.
                var newFitSequence = new CompletedFitSequence(sequence.DisplayName, sequence.Model, sequence.DataIndex, sequence.InitialModelState,
                                                              sequence.Options, sequence.RVersion, sequence.GeneratorCakeVersion);
                newFitSequence.Steps.Add(results);
                fitButton.Tag = newFitSequence;
                fitButton.Click += FitStepButton_Click;
                fitButton.PreviewKeyDown += FitStepButton_PreviewKeyDown;
                fitButton.KeyDown += FitStepButton_KeyDown;
                fitButton.BackColor = SystemColors.Window;
                fitButton.BorderStyle = BorderStyle.FixedSingle;
                // Mono's LinkLabel draws its text shifted by the padding, out of its own box, and
                // sizes a bordered link too short for its text unless GDI+ measures it.
                bool mono = Type.GetType("Mono.Runtime") != null;
                // On Mono, padding is removed and compatible text rendering is on. Elsewhere the
                // padding is 5 pixels at the fixed 96 DPI scale.
                fitButton.Padding = mono ? Padding.Empty : new Padding((int)Math.Ceiling(scale * 5));
                fitButton.UseCompatibleTextRendering = mono;
                fitButton.AutoSize = true;
                fitSequencePanel.Controls.Add(fitButton);
            }

            // Also applied to reused links, so a link created disabled at step start becomes
            // enabled when the step completes.
            fitButton.Enabled = activate;
            var epaVersions = sequence.Steps.Any(x => x.IsEpaFit);
            // The whole-sequence link only appears for multi-step sequences, and only when their
            // final step arrives.
            if(final && sequence.Steps.Count > 1)
            {
                var wholeSeqButton = fitSequencePanel.Controls["WholeSequence"] as LinkLabel;
                if(wholeSeqButton == null)
                {
                    wholeSeqButton = new LinkLabel
                    {
                        Name = "WholeSequence",
                        Text = WholeSequenceText,
                        Font = new Font(fitButton.Font.FontFamily, 8, FontStyle.Bold),
                        TextAlign = ContentAlignment.BottomLeft,
                        Tag = sequence,
                        Margin = new Padding((int)Math.Ceiling(2 * scale)),
                        Padding = fitButton.Padding,
                        AutoSize = true
                    };
                    wholeSeqButton.Click += FitStepButton_Click;
                    wholeSeqButton.PreviewKeyDown += FitStepButton_PreviewKeyDown;
                    wholeSeqButton.KeyDown += FitStepButton_KeyDown;
                    fitSequencePanel.Controls.Add(wholeSeqButton);
                }
                wholeSeqButton.Enabled = activate;

                // The NAFTA export is offered only when some step in the sequence is an EPA fit.
                if(epaVersions)
                {
                    var naftaButton =
                            fitSequencePanel.Controls["NaftaButton"] as Button;
                    if(naftaButton == null)
                    {
                        naftaButton = new Button
                        {
                            Name = "NaftaButton",
                            Text = "NAFTA Spreadsheet",
                            Tag = sequence,
                            Margin = new Padding(5),
                            AutoSize = true
                        };
                        naftaButton.Click += NaftaButton_Click;
                        fitSequencePanel.Controls.Add(naftaButton);
                    }
                    naftaButton.Enabled = activate;
                }
            }

            //Adding warnings if there are any

            //Add button for copying fitted values back to input.
            if(final && activate && !epaVersions)
            {
                if(results.FormationFractionsOptimisedTo1WithSink.Any())
                {
                    AddFormationFractionWarningButton(fitSequencePanel, sequence, results);
                }
                else
                {
                    AddCopyFittedValuesButton(fitSequencePanel, sequence, results);
                }
            }

            if(final & activate)
            {
                // The warning is shown for hydrolysis or aqueous photolysis studies whose topology
                // has a non-SFO model, or whose sequence contains EPA fits.
                if(model?.StudyOptions?.HydrolysisAqueousStudy == true
                    && (TopologyHasAnyNonSfoModel(sequence.InitialModelState) || epaVersions))
                {
                    AddHydrolysisAqueousWarningButton(fitSequencePanel, sequence, results);
                }
            }

            return fitButton;
        }

        private void NaftaButton_Click(object sender, EventArgs e)
        {
            // Get save path
            if(saveNaftaSpreadsheetDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }

            // The sequence comes from the button's Tag, which was set when the button was created.
            var seq = (CompletedFitSequence)((Control)sender).Tag;
            ExcelPackage package = null;

            // Generate the workbook
            try
            {
                package = spreadsheetGenerator.GenerateNaftaSpreadsheet(seq);
            }
            catch(Exception exc)
            {
                // The generator's failure ends the export before any file is written, and the
                // message names the cause.
                try { package?.Dispose(); } catch { }
                var tdp = new TaskDialogPage
                {
                    Text = string.Format(CultureInfo.CurrentCulture, UIStrings.NaftaSpreadsheetGenerationError, exc.Message),
                    Caption = "CAKE",
                    Icon = TaskDialogIcon.Error,
                    Buttons = { TaskDialogButton.OK }
                };

                TaskDialog.ShowDialog(tdp, TaskDialogStartupLocation.CenterParent);
                return;
            }

            // Save the completed workbook
            try
            {
                package.SaveAs(new FileInfo(saveNaftaSpreadsheetDialog.FileName));
            }
            catch(Exception exc)
            {
                var tdp = new TaskDialogPage
                {
                    Text = "The spreadsheet could not be saved: " + exc.Message,
                    Caption = "CAKE",
                    Icon = TaskDialogIcon.Error,
                    Buttons = { TaskDialogButton.OK }
                };

                TaskDialog.ShowDialog(tdp, TaskDialogStartupLocation.CenterParent);
                return;
            }
            finally
            {
                package.Dispose();
            }

            // Open in Excel
            var excel = new Process
            {
                StartInfo = new ProcessStartInfo(saveNaftaSpreadsheetDialog.FileName)
                {
                    UseShellExecute = true
                }
            };
            // UseShellExecute opens the saved file with whatever program the system associates
            // with it.
            excel.StartDocument();
        }

        private void FitStepButton_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Marks Enter and Space as input keys, so that KeyDown sees them and they are not
            // consumed as dialog keys.
            e.IsInputKey |= (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Space);
        }

        private void FitStepButton_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.KeyCode == Keys.Enter || e.KeyCode == Keys.Space)
            {
                ActivateReport((Control)sender);
            }
        }

        /// <summary>
        /// Synchronously generate RTF for the selected sequences in the left panel.
        /// </summary>
        private void FitStepButton_Click(object sender, EventArgs e) => ActivateReport((Control)sender);

        /// <summary>
        /// Return text of the combined report from all fit sequences
        /// </summary>
        private string ConcatenatedReportRtf(IList<CompletedFitSequence> fitSequences, Func<FitResults, bool> filter)
        {
            var sb = new StringBuilder();

            foreach(var seq in fitSequences)
            {
                sb.Append(GetSequenceRtf(seq, filter));
            }

            // Enabled when any step of any sequence carries extra-data results. Otherwise the
            // setter hides and clears the curve options.
            ExtraMetabolitesEnabled = fitSequences.Any(seq => seq.Steps.Any(s => s.ExtraDataResults.Any()));

            return sb.ToString();
        }

        /// <summary>
        /// Activates a particular report when it is clicked from the fit panel
        /// </summary>
        /// <param name="fitLink">Link that will be clicked to start report generation.</param>
        private void ActivateReport(Control fitLink)
        {
            if(fitLink == null)
            {
                return;
            }

            parentForm.StatusBarText = "Starting report ...";

            if(selectedFitLink != null)
            {
                // The previous link's colour is restored before the new link's colour is saved, so
                // only one link stays highlighted.
                selectedFitLink.BackColor = savedFitLinkColour;
            }

            selectedFitLink = fitLink;
            savedFitLinkColour = fitLink.BackColor;
            fitLink.BackColor = Color.FromArgb(213, 218, 128);

            string rtf;
            CompletedFitSequence reportSequence = null;
            // The Tag decides the report. A single sequence covers one step or a whole sequence, a
            // list gives the complete report, and a filter paired with a list gives the final
            // report.
            switch(fitLink.Tag)
            {
                case CompletedFitSequence sequence:
                    // Only the single-sequence case passes a sequence to WrapReport. Combined
                    // reports are wrapped with null.
                    reportSequence = sequence;
                    ExtraMetabolitesEnabled = sequence.Steps.Any(s => s.ExtraDataResults.Any());
                    rtf = GetSequenceRtf(sequence, null, false);
                    break;
                case IList<CompletedFitSequence> sequences:
                    rtf = ConcatenatedReportRtf(sequences, null);
                    break;
                case Tuple<Func<FitResults, bool>, List<CompletedFitSequence>> filtered:
                    var predicate = filtered.Item1;
                    var filteredSequences = filtered.Item2;
                    rtf = ConcatenatedReportRtf(filteredSequences, predicate);
                    break;
                default:
                    throw new ArgumentException("Not a valid fit result or list of results");
            }

            reportText.SelectAll();

            var securityClassifier = model.StudyOptions.SecurityClassifier ?? CAKEConfigurationManager.ApplicationConfiguration.SecurityClassifier;
            // The wrapped RTF is kept in Tag before display, because on Mono the display has its
            // pictures removed while Copy and Save use Tag.
            reportText.Tag = rtf = ReportGenerator.WrapReport(rtf, reportSequence, model, securityClassifier, ReportLocale, new DateTimeProvider());
            UpdateReportRtf(rtf);

            // Puts the caret at the start, so the report opens scrolled to the top with nothing
            // selected.
            reportText.Select(0, 0);
            parentForm.StatusBarText = "Report finished";
        }

        /// <summary>
        /// Return sequence report.
        /// </summary>
        /// <param name="seq">The sequence.</param>
        /// <param name="filter">The filter to apply.</param>
        /// <param name="showDataSetName">True if the data set name should be shown.</param>
        private string GetSequenceRtf(CompletedFitSequence seq, Func<FitResults, bool> filter = null, bool showDataSetName = true)
        {
            if(filter == null)
            {
                // With no filter, every step is included.
                filter = _ => true;
            }
            var sb = new StringBuilder();

            sb.Append(ReportGenerator.GetSequenceHeader(seq, ReportLocale, showDataSetName));

            foreach(var step in seq.Steps.Where(filter))
            {
                parentForm.StatusBarText = "Report: " + seq.DisplayName + ", step " + step.Name;
                // Lets the status bar repaint between steps, since the report is built on the UI
                // thread.
                Application.DoEvents();

                var generator = new ReportGenerator(model, seq.InitialModelState, step, seq.Options, ReportLocale);
                // Each step is built with the current advanced, individual-chart and extra-curve
                // settings, so changing any of them needs a rebuild.
                sb.Append(generator.GenerateRtf(model.StudyOptions.AdvancedReports, true, model.StudyOptions.IndividualCharts, SelectedExtraMetaboliteCurves()));
            }

            sb.Append(ReportGenerator.GetSequenceFooter(seq));

            return sb.ToString();
        }

        private void FitStopFit_Click(object sender, EventArgs e)
        {
            bindings.FitRunnerBindings.Runner.Stop();
            // The button is disabled at once, without waiting for the Running binding. The main
            // form then stops and restarts R.
            fitStopFit.Enabled = false;
            parentForm.StopAndRestartR();
        }

        private void CopyRtf_Click(object sender, EventArgs e) => CopyAllRtf();

        /// <summary>
        /// Copy the whole report to the clipboard, both as RTF and as plain text.
        /// </summary>
        private void CopyAllRtf()
        {
            var data = new DataObject();
            // The clipboard gets the full RTF from Tag, pictures included, plus the plain text
            // shown in the box.
            data.SetData(DataFormats.Rtf, reportText.Tag as string);
            data.SetData(DataFormats.Text, reportText.Text);
            Clipboard.SetDataObject(data);
        }

        private void SaveRtf_Click(object sender, EventArgs e)
        {
            if(saveReportDialog.ShowDialog(this) == DialogResult.OK)
            {
                try
                {
                    using(var writer = new StreamWriter(saveReportDialog.FileName))
                    {
                        // Saves the full RTF held in Tag rather than the displayed text.
                        writer.Write(reportText.Tag as string);
                    }
                }
                catch(Exception exc)
                {
                    var tdp = new TaskDialogPage
                    {
                        Text = "The document could not be saved: " + exc.Message,
                        Caption = "CAKE",
                        Icon = TaskDialogIcon.Error,
                        Buttons = { TaskDialogButton.OK }
                    };

                    TaskDialog.ShowDialog(tdp, TaskDialogStartupLocation.CenterParent);
                }
            }

        }

        private void MenuCopyAll_Click(object sender, EventArgs e) => CopyAllRtf();

        private void ReportRtfContextMenu_VisibleChanged(object sender, EventArgs e)
        {
            // Runs when the menu is shown or hidden, so Copy Selection is enabled only while some
            // text is selected.
            mnuCopySelection.Enabled = reportText.SelectionLength > 0;
        }

        private void MenuCopySelection_Click(object sender, EventArgs e) => reportText.Copy();

        private void ReportText_MouseDown(object sender, MouseEventArgs e)
        {
            /* When the user right-clicks, select the char (if any) below the mouse cursor.
             * Without this any selection would remain as-is, which is disturbing.
             */
            if(e.Button == MouseButtons.Right
                && !string.IsNullOrEmpty(reportText.Text)
                && reportText.SelectionLength < 2)
            {
                var charIndex = reportText.GetCharIndexFromPosition(e.Location);
                // The character before the click index is selected. For example, a click at index
                // 5 selects index 4, and a click at index 0 selects nothing.
                if(charIndex > 0)
                {
                    reportText.SelectionStart = charIndex - 1;
                    reportText.SelectionLength = 1;
                }
            }
        }

        /// <summary>
        /// Run if changes are made in the individual charts combo box.
        /// </summary>
        private void GraphsForEachCompartment_BindingChanges(object sender, BindingCompleteEventArgs e)
        {
            if(selectedFitLink != null)
            {
                // The rebuild runs only when the option really changed since the last rebuild and
                // the change has reached the data source. Formatting passes therefore do not
                // trigger it.
                if(bindings?.StudyOptionsBindings?.IndividualCharts != lastIndividualChartsOption)
                {
                    //Confirm changes to binding were pushed to the data source
                    if(e != null && e.BindingCompleteContext == BindingCompleteContext.DataSourceUpdate)
                    {
                        lastIndividualChartsOption = bindings?.StudyOptionsBindings?.IndividualCharts;
                        ActivateReport(selectedFitLink);
                    }
                }
            }
        }

        /// <summary>
        /// Run if checkbox for advanced charts is changed.
        /// </summary>
        private void AdvancedReports_BindingChanges(object sender, BindingCompleteEventArgs e)
        {
            if(selectedFitLink != null)
            {
                if(bindings?.StudyOptionsBindings?.AdvancedReports != lastAdvancedReportsOption)
                {
                    //Confirm changes to binding were pushed to the data source
                    if(e != null && e.BindingCompleteContext == BindingCompleteContext.DataSourceUpdate)
                    {
                        lastAdvancedReportsOption = bindings?.StudyOptionsBindings?.AdvancedReports;
                        ActivateReport(selectedFitLink);
                    }
                }
            }
        }

        private void FitRunnerBindings_FitStepComplete(FitRunner source, FitStepIdentifier step)
        {
            // A completed step is added to its sequence and its link is enabled. Links only exist
            // once a panel was built, so steps without a panel are skipped.
            _ = FindFitLink(source, step, true, true);
            bindings.FileBindings.IsDirty = true;
        }

        /// <summary>
        /// Treat mouse wheel on combo box as tho it happened on the ReportsControl, ignoring it.
        /// </summary>
        private static void ComboBox_MouseWheel(object sender, MouseEventArgs e)
        {
            ((HandledMouseEventArgs)e).Handled = true;
        }
        #endregion

        private bool ExtraMetabolitesEnabled
        {
            get => extraMetabolitesEnabled;
            set
            {
                // Assigning the current value is a no-op, so repeated report activations do not
                // reset the checkboxes.
                if(extraMetabolitesEnabled == value)
                {
                    return;
                }

                extraMetabolitesEnabled = value;

                if(!value)
                {
                    SetExtraMetaboliteOptionsVisible(false);
                    // Unchecking raises ExtraMetabolites_CheckedChanged for each box that was
                    // checked.
                    Dt1000Ffm1CheckBox.Checked = false;
                    Dt1000FfmDataCheckBox.Checked = false;
                    DtDataFfm1CheckBox.Checked = false;
                    UpdateExtraMetabolitesButtonTitle();
                }

                ExtraMetaboliteCurvesBtn.ForeColor = value ? SystemColors.ControlText : SystemColors.ControlDark;
                // A default colour restores normal hover feedback. Transparent hides it while the
                // button is disabled.
                ExtraMetaboliteCurvesBtn.FlatAppearance.MouseOverBackColor = value ? default : Color.Transparent;
                ExtraMetaboliteCurvesBtn.FlatAppearance.MouseDownBackColor = value ? default : Color.Transparent;
                ExtraMetaboliteCurvesBtn.TabStop = value;

                extraMetaboliteCurvesTooltip.RemoveAll();
                extraMetaboliteCurvesTooltip.SetToolTip(ExtraMetaboliteCurvesBtn, value ? UIStrings.ExtraMetaboliteCurvesToolTipBody : UIStrings.ExplainDisabledExtraMetaboliteCurves);
            }
        }

        /// <summary>
        /// Shows or hides the GroupBox containing Extra Metabolite Curve options to the user.
        /// </summary>
        /// <param name="visible">Whether the GroupBox with Extra Metabolite Curve options should be visible.</param>
        private void SetExtraMetaboliteOptionsVisible(bool visible)
        {
            ExtraMetaboliteCurvesGroup.Visible = visible;
            // The arrow shows the action available: down while the group is open, up while it is
            // closed. The last layout row is 60 pixels when open and 0 when closed.
            ExtraMetaboliteCurvesBtn.Image = new Bitmap(visible ? DownArrowImageStream : UpArrowImageStream);
            tableLayoutPanelOuter.RowStyles[tableLayoutPanelOuter.RowStyles.Count - 1].Height = visible ? (DeviceDpi / 96f) * 60 : 0;
        }

        /// <summary>
        /// Updates the Extra Metabolites botton title to show the number of additional
        /// curves enabled out of the total additional curves available to the user.
        /// </summary>
        private void UpdateExtraMetabolitesButtonTitle()
        {
            var numSelected = 0;
            numSelected += Dt1000Ffm1CheckBox.Checked ? 1 : 0;
            numSelected += Dt1000FfmDataCheckBox.Checked ? 1 : 0;
            numSelected += DtDataFfm1CheckBox.Checked ? 1 : 0;
            // Counts the checked boxes out of three. For example, two checked gives "2/3", which
            // is inserted into the title template.
            var fraction = $"{numSelected}/3";

            ExtraMetaboliteCurvesBtn.Text = string.Format(CultureInfo.CurrentCulture, UIStrings.ExtraMetaboliteCurvesButtonTitleTemplate, fraction);
        }

        /// <summary>
        /// Occurs when the user clicks on Extra Metabolite Curves button, making the GroupBox with Extra Metabolite Curve options visible.
        /// </summary>
        /// <param name="sender">Object that called this event (the sender).</param>
        /// <param name="e">Contains event data.</param>
        private void ExtraMetaboliteCurvesBtn_Click(object sender, EventArgs e)
        {
            // While disabled, the button does nothing, so the options cannot be opened.
            if(!ExtraMetabolitesEnabled)
            {
                return;
            }

            SetExtraMetaboliteOptionsVisible(!ExtraMetaboliteCurvesGroup.Visible);
        }

        /// <summary>
        /// Occurs when an Extra Metabolites option checkbox is changed, updating the report accordingly.
        /// </summary>
        /// <param name="sender">Object that called this event (the sender).</param>
        /// <param name="e">Contains event data.</param>
        private void ExtraMetabolites_CheckedChanged(object sender, EventArgs e)
        {
            UpdateExtraMetabolitesButtonTitle();
            if(selectedFitLink != null)
            {
                // Changing a curve choice rebuilds the shown report, because
                // SelectedExtraMetaboliteCurves is read during generation.
                ActivateReport(selectedFitLink);
            }
        }

        /// <summary>
        /// Gets the Extra Metabolite Curves selected by the user.
        /// </summary>
        /// <returns>List containing selected Extra Metabolite Curves, using FitMetCurve enum.</returns>
        private List<FitMetCurve> SelectedExtraMetaboliteCurves()
        {
            // Returned in a fixed order, whatever order the boxes were checked in.
            var selected = new List<FitMetCurve>();
            if(Dt1000Ffm1CheckBox.Checked)
            {
                selected.Add(FitMetCurve.DT1000_FFM1);
            }

            if(Dt1000FfmDataCheckBox.Checked)
            {
                selected.Add(FitMetCurve.DT1000_FFM_DATA);
            }

            if(DtDataFfm1CheckBox.Checked)
            {
                selected.Add(FitMetCurve.DT_DATA_FFM1);
            }

            return selected;
        }

        /// <summary>
        /// Gets the link label for the currently selected fit report in the left-hand panel.
        /// </summary>
        /// <param name="fitNameParsed">The name of the fit to find.</param>
        /// <param name="controls">Collection of controls to search.</param>
        /// <returns>The link corresponding to the selected fit result.</returns>
        private static LinkLabel GetFitLinkForSelectedFit(UniqueFitIdentifier fitNameParsed, [NotNull] Control.ControlCollection controls)
        {
            LinkLabel selectedLinkLabel = null;

            foreach(Control control in controls)
            {
                // Unfortunate catch-22 problem means we are forced to call GetFitLinkForSelectedFit() on every single control
                // until we find a link (because otherwise we never check anything inside a panel/group or other container).			
                if(control is LinkLabel ctrlLinkLabel)
                {
                    var fitSequence = ctrlLinkLabel.Tag as CompletedFitSequence;
                    if(fitSequence != null)
                    {
                        var fitSequenceParsed = new UniqueFitIdentifier(fitSequence.DisplayName);
                        // For NAFTA names, the root model type comes from the first step rather
                        // than from the parsed name.
                        var rootModelType = fitSequenceParsed.IsNafta
                                ? fitSequence.Steps.First().RootModelType
                                : fitSequenceParsed.ParentModelType;
                        // A link matches when data set, NAFTA flag, root model, optimiser and the
                        // A1, B1 and C1 model types all agree, and it is not the whole-sequence
                        // link.
                        if(fitSequenceParsed.DataSet == fitNameParsed.DataSet && fitSequenceParsed.IsNafta == fitNameParsed.IsNafta && rootModelType == fitNameParsed.ParentModelType
                                && fitSequenceParsed.OptimiserType == fitNameParsed.OptimiserType && ctrlLinkLabel.Text != WholeSequenceText
                                && fitSequenceParsed.A1ModelType == fitNameParsed.A1ModelType && fitSequenceParsed.B1ModelType == fitNameParsed.B1ModelType
                                && fitSequenceParsed.C1ModelType == fitNameParsed.C1ModelType)
                        {
                            selectedLinkLabel = ctrlLinkLabel;
                        }
                    }
                }

                // Every container is searched, and later matches replace earlier ones. The last
                // matching link in traversal order is returned.
                if(control.Controls.Count > 0)
                {
                    var subpanelLink = GetFitLinkForSelectedFit(fitNameParsed, control.Controls);
                    if(subpanelLink != null)
                    {
                        selectedLinkLabel = subpanelLink;
                    }
                }
            }

            return selectedLinkLabel;
        }

        /// <summary>
        /// Occurs when the report locale option is changed, regenerating the report accordingly.
        /// </summary>
        /// <param name="sender">Object that called this event (the sender).</param>
        /// <param name="e">Contains event data.</param>
        private void InvariantLocaleCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            // The locale is read at generation time, so rebuilding the selected report applies the
            // change.
            ReactivateSelectedReport();
        }

        private void OnDpiChangedAfterParent()
        {
            // Control names survive the rebuild, unlike the control objects, so the selected link
            // is located again by parent and link name.
            var selectedControlName = selectedFitLink?.Name;
            var selectedParentName = selectedFitLink?.Parent?.Name;

            RecreateFitSequencesPanel();

            if(string.IsNullOrWhiteSpace(selectedControlName) || string.IsNullOrWhiteSpace(selectedParentName))
            {
                return;
            }

            var newOuterPanel = fitSequencesPanel.Controls.Find(selectedParentName, true).FirstOrDefault();
            // If no control with those names exists after the rebuild, selectedFitLink becomes
            // null and the report is not regenerated.
            selectedFitLink = newOuterPanel?.Controls.Find(selectedControlName, true).FirstOrDefault();
            ReactivateSelectedReport();
        }

        #region Component Designer generated code
        /// <summary>
        /// Designer-built layout: the outer table has seven rows, for options (34), sequences
        /// (auto), status (30), progress (35), report (fill), buttons (40) and extra curves (60).
        /// Code resizes rows 2, 3 and 6 at run time.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            reportConfigurationPanel = new TableLayoutPanel();
            advancedReports = new CheckBox();
            labelGraphsPerCompartment = new Label();
            reportIndividualCharts = new ComboBox();
            fitSequencesPanel = new TableLayoutPanel();
            fitProgressPanel = new TableLayoutPanel();
            fitProgress = new ProgressBar();
            fitStopFit = new Button();
            fitStatusPanel = new TableLayoutPanel();
            fitCurrentFitLabel = new Label();
            olsStatus = new Label();
            advancedModelStatus = new Label();
            fitReport = new Panel();
            reportTextPaddingPanel = new Panel();
            reportText = new RichTextBox();
            reportRtfContextMenu = new ContextMenuStrip(components);
            mnuCopyAll = new ToolStripMenuItem();
            mnuCopySelection = new ToolStripMenuItem();
            saveRtf = new Button();
            copyRtf = new Button();
            ExtraMetaboliteCurvesBtn = new Button();
            saveReportDialog = new SaveFileDialog();
            saveNaftaSpreadsheetDialog = new SaveFileDialog();
            ExtraMetaboliteCurvesGroup = new GroupBox();
            tableLayoutPanelExtraCurves = new TableLayoutPanel();
            DtDataFfm1CheckBox = new CheckBox();
            Dt1000FfmDataCheckBox = new CheckBox();
            Dt1000Ffm1CheckBox = new CheckBox();
            tableLayoutPanelBottom = new TableLayoutPanel();
            tableLayoutPanelOuter = new TableLayoutPanel();
            reportConfigurationPanel.SuspendLayout();
            fitProgressPanel.SuspendLayout();
            fitStatusPanel.SuspendLayout();
            fitReport.SuspendLayout();
            reportTextPaddingPanel.SuspendLayout();
            reportRtfContextMenu.SuspendLayout();
            ExtraMetaboliteCurvesGroup.SuspendLayout();
            tableLayoutPanelExtraCurves.SuspendLayout();
            tableLayoutPanelBottom.SuspendLayout();
            tableLayoutPanelOuter.SuspendLayout();
            SuspendLayout();
            //
            // reportConfigurationPanel
            //
            reportConfigurationPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            reportConfigurationPanel.ColumnCount = 3;
            reportConfigurationPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            reportConfigurationPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            reportConfigurationPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 120F));
            reportConfigurationPanel.Controls.Add(advancedReports);
            reportConfigurationPanel.Controls.Add(labelGraphsPerCompartment);
            reportConfigurationPanel.Controls.Add(reportIndividualCharts);
            reportConfigurationPanel.Location = new Point(4, 3);
            reportConfigurationPanel.Margin = new Padding(4, 3, 4, 3);
            reportConfigurationPanel.Name = "reportConfigurationPanel";
            reportConfigurationPanel.RowCount = 1;
            reportConfigurationPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            reportConfigurationPanel.Size = new Size(692, 28);
            reportConfigurationPanel.TabIndex = 4;
            //
            // advancedReports
            //
            advancedReports.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            advancedReports.AutoSize = true;
            advancedReports.Location = new Point(4, 3);
            advancedReports.Margin = new Padding(4, 3, 4, 3);
            advancedReports.Name = "advancedReports";
            advancedReports.Size = new Size(278, 22);
            advancedReports.TabIndex = 0;
            advancedReports.Text = "Generate &Advanced Reports";
            advancedReports.UseVisualStyleBackColor = true;
            //
            // labelGraphsPerCompartment
            //
            labelGraphsPerCompartment.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelGraphsPerCompartment.AutoSize = true;
            labelGraphsPerCompartment.Location = new Point(290, 0);
            labelGraphsPerCompartment.Margin = new Padding(4, 0, 4, 0);
            labelGraphsPerCompartment.Name = "labelGraphsPerCompartment";
            labelGraphsPerCompartment.Size = new Size(278, 28);
            labelGraphsPerCompartment.TabIndex = 1;
            labelGraphsPerCompartment.Text = "Graphs for &each Compartment:";
            labelGraphsPerCompartment.TextAlign = ContentAlignment.MiddleRight;
            //
            // reportIndividualCharts
            //
            reportIndividualCharts.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            reportIndividualCharts.DropDownStyle = ComboBoxStyle.DropDownList;
            reportIndividualCharts.FormattingEnabled = true;
            reportIndividualCharts.Items.AddRange(new object[] { "No, never", "Yes, always", "Final step only" });
            reportIndividualCharts.Location = new Point(576, 3);
            reportIndividualCharts.Margin = new Padding(4, 3, 4, 3);
            reportIndividualCharts.Name = "reportIndividualCharts";
            reportIndividualCharts.Size = new Size(112, 23);
            reportIndividualCharts.TabIndex = 2;
            //
            // fitSequencesPanel
            //
            fitSequencesPanel.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            fitSequencesPanel.AutoSize = true;
            fitSequencesPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            fitSequencesPanel.ColumnCount = 2;
            fitSequencesPanel.ColumnStyles.Add(new ColumnStyle());
            fitSequencesPanel.ColumnStyles.Add(new ColumnStyle());
            fitSequencesPanel.Location = new Point(4, 37);
            fitSequencesPanel.Margin = new Padding(4, 3, 4, 3);
            fitSequencesPanel.MaximumSize = new Size(0, 208);
            fitSequencesPanel.MinimumSize = new Size(0, 81);
            fitSequencesPanel.Name = "fitSequencesPanel";
            fitSequencesPanel.RowCount = 2;
            fitSequencesPanel.RowStyles.Add(new RowStyle());
            fitSequencesPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            fitSequencesPanel.Size = new Size(692, 81);
            fitSequencesPanel.TabIndex = 5;
            //
            // fitProgressPanel
            //
            fitProgressPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            fitProgressPanel.ColumnCount = 2;
            fitProgressPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            fitProgressPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80F));
            fitProgressPanel.Controls.Add(fitProgress, 0, 0);
            fitProgressPanel.Controls.Add(fitStopFit, 1, 0);
            fitProgressPanel.Location = new Point(4, 154);
            fitProgressPanel.Margin = new Padding(4, 3, 4, 3);
            fitProgressPanel.Name = "fitProgressPanel";
            fitProgressPanel.RowCount = 1;
            fitProgressPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            fitProgressPanel.Size = new Size(692, 29);
            fitProgressPanel.TabIndex = 6;
            //
            // fitProgress
            //
            fitProgress.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            fitProgress.Location = new Point(4, 3);
            fitProgress.Margin = new Padding(4, 3, 4, 3);
            fitProgress.Name = "fitProgress";
            fitProgress.Size = new Size(604, 23);
            fitProgress.TabIndex = 1;
            //
            // fitStopFit
            //
            fitStopFit.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            fitStopFit.Location = new Point(616, 3);
            fitStopFit.Margin = new Padding(4, 3, 4, 3);
            fitStopFit.Name = "fitStopFit";
            fitStopFit.Size = new Size(72, 23);
            fitStopFit.TabIndex = 2;
            fitStopFit.Text = "Stop";
            fitStopFit.UseVisualStyleBackColor = true;
            fitStopFit.Click += FitStopFit_Click;
            //
            // fitStatusPanel
            //
            fitStatusPanel.ColumnCount = 3;
            fitStatusPanel.ColumnStyles.Add(new ColumnStyle());
            fitStatusPanel.ColumnStyles.Add(new ColumnStyle());
            fitStatusPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            fitStatusPanel.Controls.Add(fitCurrentFitLabel, 0, 0);
            fitStatusPanel.Controls.Add(olsStatus, 1, 0);
            fitStatusPanel.Controls.Add(advancedModelStatus, 2, 0);
            fitStatusPanel.Dock = DockStyle.Top;
            fitStatusPanel.Location = new Point(4, 124);
            fitStatusPanel.Margin = new Padding(4, 3, 4, 3);
            fitStatusPanel.Name = "fitStatusPanel";
            fitStatusPanel.RowCount = 1;
            fitStatusPanel.RowStyles.Add(new RowStyle());
            fitStatusPanel.Size = new Size(692, 24);
            fitStatusPanel.TabIndex = 5;
            //
            // fitCurrentFitLabel
            //
            fitCurrentFitLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            fitCurrentFitLabel.AutoSize = true;
            fitCurrentFitLabel.Font = new Font("Segoe UI", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            fitCurrentFitLabel.Location = new Point(4, 0);
            fitCurrentFitLabel.Margin = new Padding(4, 0, 4, 0);
            fitCurrentFitLabel.Name = "fitCurrentFitLabel";
            fitCurrentFitLabel.Padding = new Padding(2);
            fitCurrentFitLabel.Size = new Size(136, 24);
            fitCurrentFitLabel.TabIndex = 0;
            fitCurrentFitLabel.Text = "Fitting... (0/N complete)";
            fitCurrentFitLabel.TextAlign = ContentAlignment.MiddleLeft;
            //
            // olsStatus
            //
            olsStatus.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            olsStatus.AutoSize = true;
            olsStatus.Location = new Point(148, 0);
            olsStatus.Margin = new Padding(4, 0, 4, 0);
            olsStatus.Name = "olsStatus";
            olsStatus.Padding = new Padding(2);
            olsStatus.Size = new Size(82, 24);
            olsStatus.TabIndex = 3;
            olsStatus.Text = "<OLS status>";
            olsStatus.TextAlign = ContentAlignment.MiddleLeft;
            //
            // advancedModelStatus
            //
            advancedModelStatus.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            advancedModelStatus.AutoSize = true;
            advancedModelStatus.Location = new Point(238, 0);
            advancedModelStatus.Margin = new Padding(4, 0, 4, 0);
            advancedModelStatus.Name = "advancedModelStatus";
            advancedModelStatus.Padding = new Padding(2);
            advancedModelStatus.Size = new Size(450, 24);
            advancedModelStatus.TabIndex = 4;
            advancedModelStatus.Text = "<ADVANCED status>";
            advancedModelStatus.TextAlign = ContentAlignment.MiddleLeft;
            //
            // fitReport
            //
            fitReport.BackColor = SystemColors.Window;
            fitReport.Controls.Add(reportTextPaddingPanel);
            fitReport.Dock = DockStyle.Fill;
            fitReport.Location = new Point(4, 189);
            fitReport.Margin = new Padding(4, 3, 4, 3);
            fitReport.Name = "fitReport";
            fitReport.Size = new Size(692, 336);
            fitReport.TabIndex = 7;
            //
            // reportTextPaddingPanel
            //
            reportTextPaddingPanel.BackColor = SystemColors.Window;
            reportTextPaddingPanel.BorderStyle = BorderStyle.Fixed3D;
            reportTextPaddingPanel.Controls.Add(reportText);
            reportTextPaddingPanel.Dock = DockStyle.Fill;
            reportTextPaddingPanel.Location = new Point(0, 0);
            reportTextPaddingPanel.Margin = new Padding(4, 3, 4, 3);
            reportTextPaddingPanel.Name = "reportTextPaddingPanel";
            reportTextPaddingPanel.Padding = new Padding(12, 0, 0, 0);
            reportTextPaddingPanel.Size = new Size(692, 336);
            reportTextPaddingPanel.TabIndex = 3;
            //
            // reportText
            //
            reportText.BackColor = SystemColors.Window;
            reportText.BorderStyle = BorderStyle.None;
            reportText.ContextMenuStrip = reportRtfContextMenu;
            reportText.Dock = DockStyle.Fill;
            reportText.Location = new Point(12, 0);
            reportText.Margin = new Padding(4, 3, 4, 3);
            reportText.Name = "reportText";
            reportText.ReadOnly = true;
            reportText.Size = new Size(676, 332);
            reportText.TabIndex = 10;
            reportText.Text = "";
            reportText.WordWrap = false;
            reportText.ZoomFactor = 0.8F;
            reportText.MouseDown += ReportText_MouseDown;
            //
            // reportRtfContextMenu
            //
            reportRtfContextMenu.ImageScalingSize = new Size(20, 20);
            reportRtfContextMenu.Items.AddRange(new ToolStripItem[] { mnuCopyAll, mnuCopySelection });
            reportRtfContextMenu.Name = "reportRtfContextMenu";
            reportRtfContextMenu.Size = new Size(154, 48);
            reportRtfContextMenu.VisibleChanged += ReportRtfContextMenu_VisibleChanged;
            //
            // mnuCopyAll
            //
            mnuCopyAll.Name = "mnuCopyAll";
            mnuCopyAll.Size = new Size(153, 22);
            mnuCopyAll.Text = "Copy All";
            mnuCopyAll.Click += MenuCopyAll_Click;
            //
            // mnuCopySelection
            //
            mnuCopySelection.Enabled = false;
            mnuCopySelection.Name = "mnuCopySelection";
            mnuCopySelection.Size = new Size(153, 22);
            mnuCopySelection.Text = "Copy Selection";
            mnuCopySelection.Click += MenuCopySelection_Click;
            //
            // saveRtf
            //
            saveRtf.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            saveRtf.Location = new Point(84, 3);
            saveRtf.Margin = new Padding(4, 3, 4, 3);
            saveRtf.Name = "saveRtf";
            saveRtf.Size = new Size(72, 28);
            saveRtf.TabIndex = 30;
            saveRtf.Text = "&Save";
            saveRtf.UseVisualStyleBackColor = true;
            saveRtf.Click += SaveRtf_Click;
            //
            // copyRtf
            //
            copyRtf.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            copyRtf.Location = new Point(4, 3);
            copyRtf.Margin = new Padding(4, 3, 4, 3);
            copyRtf.Name = "copyRtf";
            copyRtf.Size = new Size(72, 28);
            copyRtf.TabIndex = 20;
            copyRtf.Text = "&Copy";
            copyRtf.UseVisualStyleBackColor = true;
            copyRtf.Click += CopyRtf_Click;
            //
            // ExtraMetaboliteCurvesBtn
            //
            ExtraMetaboliteCurvesBtn.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            ExtraMetaboliteCurvesBtn.AutoSize = true;
            ExtraMetaboliteCurvesBtn.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            ExtraMetaboliteCurvesBtn.BackColor = Color.Transparent;
            ExtraMetaboliteCurvesBtn.FlatAppearance.BorderSize = 0;
            ExtraMetaboliteCurvesBtn.FlatStyle = FlatStyle.Flat;
            ExtraMetaboliteCurvesBtn.Image = Resources.arrow_down;
            ExtraMetaboliteCurvesBtn.ImageAlign = ContentAlignment.MiddleRight;
            ExtraMetaboliteCurvesBtn.Location = new Point(164, 3);
            ExtraMetaboliteCurvesBtn.Margin = new Padding(4, 3, 4, 3);
            ExtraMetaboliteCurvesBtn.Name = "ExtraMetaboliteCurvesBtn";
            ExtraMetaboliteCurvesBtn.Size = new Size(526, 28);
            ExtraMetaboliteCurvesBtn.TabIndex = 41;
            ExtraMetaboliteCurvesBtn.Text = "Extra &Metabolite Curves Selected (0)";
            ExtraMetaboliteCurvesBtn.TextAlign = ContentAlignment.MiddleRight;
            ExtraMetaboliteCurvesBtn.TextImageRelation = TextImageRelation.TextBeforeImage;
            ExtraMetaboliteCurvesBtn.UseVisualStyleBackColor = false;
            ExtraMetaboliteCurvesBtn.Click += ExtraMetaboliteCurvesBtn_Click;
            //
            // saveReportDialog
            //
            saveReportDialog.DefaultExt = "rtf";
            saveReportDialog.Filter = "RTF Documents|*.rtf|All files|*.*";
            saveReportDialog.Title = "Save Report";
            //
            // saveNaftaSpreadsheetDialog
            //
            saveNaftaSpreadsheetDialog.DefaultExt = "xlsx";
            saveNaftaSpreadsheetDialog.Filter = "Excel Workbook|*.xlsx|All files|*.*";
            saveNaftaSpreadsheetDialog.Title = "Save NAFTA Spreadsheet";
            //
            // ExtraMetaboliteCurvesGroup
            //
            ExtraMetaboliteCurvesGroup.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            ExtraMetaboliteCurvesGroup.Controls.Add(tableLayoutPanelExtraCurves);
            ExtraMetaboliteCurvesGroup.ForeColor = SystemColors.ControlDarkDark;
            ExtraMetaboliteCurvesGroup.Location = new Point(4, 571);
            ExtraMetaboliteCurvesGroup.Margin = new Padding(4, 3, 4, 3);
            ExtraMetaboliteCurvesGroup.Name = "ExtraMetaboliteCurvesGroup";
            ExtraMetaboliteCurvesGroup.Padding = new Padding(4, 3, 4, 3);
            ExtraMetaboliteCurvesGroup.RightToLeft = RightToLeft.Yes;
            ExtraMetaboliteCurvesGroup.Size = new Size(692, 54);
            ExtraMetaboliteCurvesGroup.TabIndex = 8;
            ExtraMetaboliteCurvesGroup.TabStop = false;
            ExtraMetaboliteCurvesGroup.Text = "Extra Metabolite Curves";
            //
            // tableLayoutPanelExtraCurves
            //
            tableLayoutPanelExtraCurves.ColumnCount = 4;
            tableLayoutPanelExtraCurves.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelExtraCurves.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelExtraCurves.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelExtraCurves.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanelExtraCurves.Controls.Add(DtDataFfm1CheckBox, 0, 0);
            tableLayoutPanelExtraCurves.Controls.Add(Dt1000FfmDataCheckBox, 1, 0);
            tableLayoutPanelExtraCurves.Controls.Add(Dt1000Ffm1CheckBox, 2, 0);
            tableLayoutPanelExtraCurves.Dock = DockStyle.Fill;
            tableLayoutPanelExtraCurves.Location = new Point(4, 19);
            tableLayoutPanelExtraCurves.Name = "tableLayoutPanelExtraCurves";
            tableLayoutPanelExtraCurves.RowCount = 1;
            tableLayoutPanelExtraCurves.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanelExtraCurves.Size = new Size(684, 32);
            tableLayoutPanelExtraCurves.TabIndex = 3;
            //
            // DtDataFfm1CheckBox
            //
            DtDataFfm1CheckBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom;
            DtDataFfm1CheckBox.AutoSize = true;
            DtDataFfm1CheckBox.ForeColor = SystemColors.ControlText;
            DtDataFfm1CheckBox.Location = new Point(518, 3);
            DtDataFfm1CheckBox.Margin = new Padding(4, 3, 4, 3);
            DtDataFfm1CheckBox.Name = "DtDataFfm1CheckBox";
            DtDataFfm1CheckBox.Padding = new Padding(9, 0, 0, 0);
            DtDataFfm1CheckBox.RightToLeft = RightToLeft.No;
            DtDataFfm1CheckBox.Size = new Size(162, 26);
            DtDataFfm1CheckBox.TabIndex = 2;
            DtDataFfm1CheckBox.Text = "DT50 = as fitted; ffm = 1";
            DtDataFfm1CheckBox.UseVisualStyleBackColor = true;
            DtDataFfm1CheckBox.CheckedChanged += ExtraMetabolites_CheckedChanged;
            //
            // Dt1000FfmDataCheckBox
            //
            Dt1000FfmDataCheckBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom;
            Dt1000FfmDataCheckBox.AutoSize = true;
            Dt1000FfmDataCheckBox.ForeColor = SystemColors.ControlText;
            Dt1000FfmDataCheckBox.Location = new Point(330, 3);
            Dt1000FfmDataCheckBox.Margin = new Padding(4, 3, 4, 3);
            Dt1000FfmDataCheckBox.Name = "Dt1000FfmDataCheckBox";
            Dt1000FfmDataCheckBox.Padding = new Padding(9, 0, 0, 0);
            Dt1000FfmDataCheckBox.RightToLeft = RightToLeft.No;
            Dt1000FfmDataCheckBox.Size = new Size(180, 26);
            Dt1000FfmDataCheckBox.TabIndex = 1;
            Dt1000FfmDataCheckBox.Text = "DT50 = 1000; ffm = as fitted";
            Dt1000FfmDataCheckBox.UseVisualStyleBackColor = true;
            Dt1000FfmDataCheckBox.CheckedChanged += ExtraMetabolites_CheckedChanged;
            //
            // Dt1000Ffm1CheckBox
            //
            Dt1000Ffm1CheckBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom;
            Dt1000Ffm1CheckBox.AutoSize = true;
            Dt1000Ffm1CheckBox.ForeColor = SystemColors.ControlText;
            Dt1000Ffm1CheckBox.Location = new Point(178, 3);
            Dt1000Ffm1CheckBox.Margin = new Padding(4, 3, 4, 3);
            Dt1000Ffm1CheckBox.Name = "Dt1000Ffm1CheckBox";
            Dt1000Ffm1CheckBox.Padding = new Padding(9, 0, 0, 0);
            Dt1000Ffm1CheckBox.RightToLeft = RightToLeft.No;
            Dt1000Ffm1CheckBox.Size = new Size(144, 26);
            Dt1000Ffm1CheckBox.TabIndex = 0;
            Dt1000Ffm1CheckBox.Text = "DT50 = 1000; ffm = 1";
            Dt1000Ffm1CheckBox.TextAlign = ContentAlignment.MiddleRight;
            Dt1000Ffm1CheckBox.UseVisualStyleBackColor = true;
            Dt1000Ffm1CheckBox.CheckedChanged += ExtraMetabolites_CheckedChanged;
            //
            // tableLayoutPanelBottom
            //
            tableLayoutPanelBottom.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tableLayoutPanelBottom.ColumnCount = 3;
            tableLayoutPanelBottom.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80F));
            tableLayoutPanelBottom.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80F));
            tableLayoutPanelBottom.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanelBottom.Controls.Add(copyRtf, 0, 0);
            tableLayoutPanelBottom.Controls.Add(saveRtf, 1, 0);
            tableLayoutPanelBottom.Controls.Add(ExtraMetaboliteCurvesBtn, 2, 0);
            tableLayoutPanelBottom.Location = new Point(3, 531);
            tableLayoutPanelBottom.Name = "tableLayoutPanelBottom";
            tableLayoutPanelBottom.RowCount = 1;
            tableLayoutPanelBottom.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanelBottom.Size = new Size(694, 34);
            tableLayoutPanelBottom.TabIndex = 3;
            //
            // tableLayoutPanelOuter
            //
            tableLayoutPanelOuter.ColumnCount = 1;
            tableLayoutPanelOuter.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanelOuter.Controls.Add(reportConfigurationPanel, 0, 0);
            tableLayoutPanelOuter.Controls.Add(fitSequencesPanel, 0, 1);
            tableLayoutPanelOuter.Controls.Add(fitStatusPanel, 0, 2);
            tableLayoutPanelOuter.Controls.Add(fitProgressPanel, 0, 3);
            tableLayoutPanelOuter.Controls.Add(fitReport, 0, 4);
            tableLayoutPanelOuter.Controls.Add(tableLayoutPanelBottom, 0, 5);
            tableLayoutPanelOuter.Controls.Add(ExtraMetaboliteCurvesGroup, 0, 6);
            tableLayoutPanelOuter.Dock = DockStyle.Fill;
            tableLayoutPanelOuter.Location = new Point(0, 0);
            tableLayoutPanelOuter.Name = "tableLayoutPanelOuter";
            tableLayoutPanelOuter.RowCount = 7;
            tableLayoutPanelOuter.RowStyles.Add(new RowStyle(SizeType.Absolute, 34F));
            tableLayoutPanelOuter.RowStyles.Add(new RowStyle());
            tableLayoutPanelOuter.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanelOuter.RowStyles.Add(new RowStyle(SizeType.Absolute, 35F));
            tableLayoutPanelOuter.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanelOuter.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            tableLayoutPanelOuter.RowStyles.Add(new RowStyle(SizeType.Absolute, 60F));
            tableLayoutPanelOuter.Size = new Size(700, 628);
            tableLayoutPanelOuter.TabIndex = 42;
            //
            // ReportsControl
            //
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanelOuter);
            Margin = new Padding(4, 3, 4, 3);
            Name = "ReportsControl";
            Size = new Size(700, 628);
            reportConfigurationPanel.ResumeLayout(false);
            reportConfigurationPanel.PerformLayout();
            fitProgressPanel.ResumeLayout(false);
            fitStatusPanel.ResumeLayout(false);
            fitStatusPanel.PerformLayout();
            fitReport.ResumeLayout(false);
            reportTextPaddingPanel.ResumeLayout(false);
            reportRtfContextMenu.ResumeLayout(false);
            ExtraMetaboliteCurvesGroup.ResumeLayout(false);
            tableLayoutPanelExtraCurves.ResumeLayout(false);
            tableLayoutPanelExtraCurves.PerformLayout();
            tableLayoutPanelBottom.ResumeLayout(false);
            tableLayoutPanelBottom.PerformLayout();
            tableLayoutPanelOuter.ResumeLayout(false);
            tableLayoutPanelOuter.PerformLayout();
            ResumeLayout(false);
        }
        #endregion
    }
}
