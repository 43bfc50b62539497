/*
 * Shows fit summaries in a grid whose first column holds a checkbox for each row, and lets the
 * user export the checked fit sequences to one of three Word documents. A bindings object is
 * supplied through FitSummaryBindings; its property changes repaint the grid or recompute whether
 * the export buttons are enabled, as do edits to the checkbox column. Each export button opens its
 * save dialog, builds the document on a thread-pool task and shows a warning dialog if that task
 * throws. Header cells of compartment columns, whose names contain ':', show a hand cursor over
 * their upper half, and a click there toggles the compartment in the bindings'
 * CollapsedCompartments before the table is rebuilt. Hovering over a header shows a tooltip chosen
 * by its column name.
 */
using Com.Norritor.Cake.CakeApp.DataBinding;
using Com.Norritor.Cake.CakeApp.Model;
using Com.Norritor.Cake.CakeApp.Model.Reports;
using System.ComponentModel;
using System.Data;
using System.Drawing;

namespace Com.Norritor.Cake.CakeApp.UI.Controls
{
    public partial class FitSummariesTabControl : UserControl
    {
        public FitSummariesTabControl()
        {
            // InitializeComponent has to run first, because every later line uses the grid,
            // buttons and columns that it creates.
            InitializeComponent();

            // The async lambdas await the Task-returning handlers, and ConfigureAwait(true)
            // resumes them on the UI thread, so clearing UseWaitCursor and showing the error
            // dialog happen on the UI thread.
            exportFitSummaryWithGraphsButton.Click += async (s, e) => await ExportSummaryWithGraphsButton_Click(s, e).ConfigureAwait(true);
            exportDetailedStatisticalSummaryButton.Click += async (s, e) => await ExportDetailedStatisticalSummaryButton_Click(s, e).ConfigureAwait(true);
            exportSimpleStatisticalSummaryButton.Click += async (s, e) => await ExportSimpleStatisticalSummaryButton_Click(s, e).ConfigureAwait(true);
            // Header clicks go to ShowOrHideCompartment. ColumnHeaderMouseClick is a separate event
            // from the CellContentClick wiring in the designer; Mono raises no CellClick for headers.
            fitSummariesDataGridView.ColumnHeaderMouseClick += (s, e) => ShowOrHideCompartment(s, new DataGridViewCellEventArgs(e.ColumnIndex, e.RowIndex));

            // The table gets four columns named after the grid's header texts, in this order:
            // "Select", "Fit Sequence", "Extra Solver", "Parent Model". The property has only a
            // getter, so it is assigned just this once.
            EmptyFitSummariesTable = new DataTable();
            EmptyFitSummariesTable.Columns.Add(fitSequenceDataGridViewCheckBoxColumn.HeaderText);
            EmptyFitSummariesTable.Columns.Add(fitSequenceDataGridViewLinkColumn.HeaderText);
            EmptyFitSummariesTable.Columns.Add(fitSequenceDataGridViewExtraSolverColumnColumn.HeaderText);
            EmptyFitSummariesTable.Columns.Add(fitSequenceDataGridViewParentModelColumn.HeaderText);
            fitSummariesDataGridView.DataBindingComplete += (s, e) =>
            {
                // Runs after every binding pass, so the column widths and row heights follow each
                // new table's content.
                fitSummariesDataGridView.AutoResizeColumns();
                fitSummariesDataGridView.AutoResizeRows();
                // Mono sizes each row to its text alone, leaving out the cells' padding and the 4
                // pixels its text cells keep clear around the text, and it draws no line that does
                // not fit whole, so there the rows get that room added.
                if (Type.GetType("Mono.Runtime") != null)
                {
                    foreach (DataGridViewRow row in fitSummariesDataGridView.Rows)
                    {
                        // The designer gives DefaultCellStyle a Padding of 3 on each side, so
                        // Padding.Vertical is 6 and each row grows by 6 + 4 = 10 pixels.
                        row.Height += fitSummariesDataGridView.DefaultCellStyle.Padding.Vertical + 4;
                    }
                }
            };
        }

        public DataTable EmptyFitSummariesTable { get; }

        public FitSummariesDataGridView FitSummariesDataGridView
        {
            get => fitSummariesDataGridView;
        }

        /// <summary>
        /// Setting a non-null value subscribes the handler to its PropertyChanged. The export,
        /// tooltip and header-toggle code dereference fitSummaryBindings directly, so a bindings
        /// object should be assigned before they run.
        /// </summary>
        public FitSummariesPanelBindings FitSummaryBindings
        {
            get => fitSummaryBindings;
            set
            {
                fitSummaryBindings = value;
                if (fitSummaryBindings != null)
                {
                    fitSummaryBindings.PropertyChanged += FitSummaryBindings_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// The last client point at which a tooltip was shown. A move event at the same point
        /// returns early, so the tooltip is not hidden and shown again.
        /// </summary>
        private System.Drawing.Point MouseHoverPosition { get; set; }

        private void FitSummaryBindings_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // A change of time units changes only how the cells are drawn, so a repaint is enough.
            // A new table or a change to Exportable can change whether the export buttons should
            // be enabled.
            if (e.PropertyName == "TimeUnits") fitSummariesDataGridView.Refresh();

            if (e.PropertyName == nameof(fitSummaryBindings.FitSummariesDataTable) || e.PropertyName == nameof(fitSummaryBindings.Exportable)) SetExportButtonEnabled();
        }

        private async Task ExportSummaryWithGraphsButton_Click(object sender, EventArgs e)
        {
            // The wait cursor is set before the dialog opens and is cleared at the end whether the
            // user cancels, the export succeeds or it throws.
            UseWaitCursor = true;
            if (saveSummaryWithGraphsFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                try
                {
                    // The document is built off the UI thread. Any exception surfaces at this
                    // await and is reported in a warning dialog with the file name and the
                    // exception message.
                    await Task.Run(() =>
                    {
                        ExportSummaryWithGraphsDocument(saveSummaryWithGraphsFileDialog.FileName);
                    }).ConfigureAwait(true);
                }
                catch (Exception ex)
                {
                    var tdp = new TaskDialogPage()
                    {
                        Text = "Could not save " + saveSummaryWithGraphsFileDialog.FileName + ": " + ex.Message,
                        Caption = "CAKE",
                    };
                    tdp.Buttons.Add(TaskDialogButton.OK);
                    tdp.Icon = TaskDialogIcon.Warning;
                    tdp.SizeToContent = true;
                    TaskDialog.ShowDialog(tdp, TaskDialogStartupLocation.CenterOwner);
                }
            }
            UseWaitCursor = false;
        }

        private void ExportSummaryWithGraphsDocument(string fileName)
        {
            // Builds one info dictionary per checked sequence, in grid row order. The classifier
            // comes from the bindings and falls back to the application configuration when that is
            // null.
            var selectedFitSequences = GetSelectedFitSequences();
            var dictionaries = selectedFitSequences.Select(x => fitSummaryBindings.GetSummaryWithGraphsInfo(x)).ToList();
            var classifier = fitSummaryBindings.SecurityClassifier ?? CAKEConfigurationManager.ApplicationConfiguration.SecurityClassifier;
            SummaryWithGraphsGenerator.GenerateSummaryWithGraphsDocument(dictionaries, fileName, fitSummaryBindings.TimeUnits, classifier);
        }

        /// <summary>
        /// Same flow as the graphs export, but with the detailed dialog and generator.
        /// </summary>
        private async Task ExportDetailedStatisticalSummaryButton_Click(object sender, System.EventArgs e)
        {
            UseWaitCursor = true;
            if (saveDetailedStatisticalSummaryFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                try
                {
                    await Task.Run(() =>
                    {
                        ExportDetailedStatisticalSummaryDocument(saveDetailedStatisticalSummaryFileDialog.FileName);
                    }).ConfigureAwait(true);
                }
                catch (Exception ex)
                {
                    var tdp = new TaskDialogPage()
                    {
                        Text = "Could not save " + saveDetailedStatisticalSummaryFileDialog.FileName + ": " + ex.Message,
                        Caption = "CAKE",
                    };
                    tdp.Buttons.Add(TaskDialogButton.OK);
                    tdp.Icon = TaskDialogIcon.Warning;
                    tdp.SizeToContent = true;
                    TaskDialog.ShowDialog(tdp, TaskDialogStartupLocation.CenterOwner);
                }
            }
            UseWaitCursor = false;
        }

        private void ExportDetailedStatisticalSummaryDocument(string fileName)
        {
            // Same as the graphs document, except that each sequence's info comes from
            // GetDetailedStatisticalSummaryInfo.
            var selectedFitSequences = GetSelectedFitSequences();
            var dictionaries = selectedFitSequences.Select(x => fitSummaryBindings.GetDetailedStatisticalSummaryInfo(x)).ToList();
            var classifier = fitSummaryBindings.SecurityClassifier ?? CAKEConfigurationManager.ApplicationConfiguration.SecurityClassifier;
            DetailedStatisticalSummaryGenerator.GenerateDetailedStatisticalSummaryDocument(dictionaries, fileName, fitSummaryBindings.TimeUnits, classifier);
        }

        /// <summary>
        /// Same flow as the graphs export, but with the simple dialog and generator.
        /// </summary>
        private async Task ExportSimpleStatisticalSummaryButton_Click(object sender, System.EventArgs e)
        {
            UseWaitCursor = true;
            if (saveSimpleStatisticalSummaryFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                try
                {
                    await Task.Run(() =>
                    {
                        ExportSimpleStatisticalSummaryDocument(saveSimpleStatisticalSummaryFileDialog.FileName);
                    }).ConfigureAwait(true);
                }
                catch (Exception ex)
                {
                    var tdp = new TaskDialogPage()
                    {
                        Text = "Could not save " + saveSimpleStatisticalSummaryFileDialog.FileName + ": " + ex.Message,
                        Caption = "CAKE",
                    };
                    tdp.Buttons.Add(TaskDialogButton.OK);
                    tdp.Icon = TaskDialogIcon.Warning;
                    tdp.SizeToContent = true;
                    TaskDialog.ShowDialog(tdp, TaskDialogStartupLocation.CenterOwner);
                }
            }
            UseWaitCursor = false;
        }

        private void ExportSimpleStatisticalSummaryDocument(string fileName)
        {
            // Same as the graphs document, except that each sequence's info comes from
            // GetSimpleStatisticalSummaryInfo.
            var selectedFitSequences = GetSelectedFitSequences();
            var dictionaries = selectedFitSequences.Select(x => fitSummaryBindings.GetSimpleStatisticalSummaryInfo(x)).ToList();
            var classifier = fitSummaryBindings.SecurityClassifier ?? CAKEConfigurationManager.ApplicationConfiguration.SecurityClassifier;
            SimpleStatisticalSummaryGenerator.GenerateSimpleStatisticalSummaryDocument(dictionaries, fileName, fitSummaryBindings.TimeUnits, classifier);
        }

        /// <summary>
        /// Column 0 is the checkbox column and column 1 the Fit Sequence column. A null checkbox
        /// value counts as unchecked: for rows whose values are true, null and false, only the
        /// first row's sequence name is returned. An empty list results when nothing is checked.
        /// </summary>
        private List<string> GetSelectedFitSequences()
        {
            var selectedFitSequences = new List<string>();

            foreach (DataGridViewRow row in fitSummariesDataGridView.Rows)
            {
                if (row.Cells[0] is DataGridViewCheckBoxCell cell && cell.Value != null && (bool)cell.Value)
                {
                    selectedFitSequences.Add((string)row.Cells[1].Value);
                }
            }

            return selectedFitSequences;
        }

        private void FitSummariesDataGridView_CellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
        {
            var p = PointToClient(new Point(MousePosition.X, MousePosition.Y));

            // Only header cells of real columns get tooltips, since a row index of -1 means the
            // header row and a column index of -1 means the row-header column.
            if (e.RowIndex != -1 || e.ColumnIndex == -1 || p == MouseHoverPosition) return; //Do nothing

            MouseHoverPosition = p;
            var toolTipText = string.Empty;

            var column = fitSummariesDataGridView.Columns[e.ColumnIndex];
            var columnName = column.Name;
            var isHeaderCol = false;

            // Names without ':' belong to the four fixed columns. Other names have the form
            // "compartment:metric" and are matched on the part after the last ':'.
            if (!columnName.Contains(':'))
            {
                switch (columnName)
                {
                    case "fitSequenceDataGridViewCheckBoxColumn":
                        toolTipText = "Select Sequences to Export.";
                        break;
                    case "fitSequenceDataGridViewLinkColumn":
                        toolTipText = "Go to Fit Sequence Report.";
                        break;
                    case "fitSequenceDataGridViewParentModelColumn":
                        toolTipText = "The Model Type used to fit the Parent Compartment.";
                        break;
                    case "fitSequenceDataGridViewExtraSolverColumnColumn":
                        toolTipText = "Whether the Extra Solver was used for fitting.";
                        break;
                }
            }
            else if (e.Location.Y < fitSummariesDataGridView.ColumnHeadersHeight / 2)
            {
                // The upper half of a compartment header is the show/hide area: with
                // ColumnHeadersHeight 42, a Y below 21 lands here. The same half-height test is
                // used by ShowOrHideCompartment.
                toolTipText = "Show / Hide compartment";
                isHeaderCol = true;
            }
            else if (columnName.Split(':').Last() == "Chi-Squared (%)")
            {
                // Metric names are compared with fixed strings or with header texts taken from the
                // bindings. A name that matches none of them leaves the tooltip text empty.
                toolTipText = "The Chi-Squared error for the compartment.";
            }
            else if (columnName.Split(':').Last() == "Rate Parameters")
            {
                toolTipText = "Rate parameter values together with the associated confidence level:"
                    + Environment.NewLine + "SFO, DFOP & HS: t-test results for rate parameters"
                    + Environment.NewLine + "FOMC: Whether 95% CIs for α and β contain 0"
                    + Environment.NewLine + "IORE: t-test result for k and whether 95% CI for N contains 1";
            }
            else if (columnName.Split(':').Last() == fitSummaryBindings.Dt50ColHeader)
            {
                toolTipText = "50% Decay Time for compartment.";
            }
            else if (columnName.Split(':').Last() == fitSummaryBindings.Dt90ColHeader)
            {
                toolTipText = "90% Decay Time for compartment.";
            }
            else if (columnName.Split(':').Last() == fitSummaryBindings.RepresentativeDt50ColHeader)
            {
                toolTipText = "Representative 50% Decay Time:"
                    + Environment.NewLine + "SFO: Same as DT50"
                    + Environment.NewLine + "FOMC: DT90/3.32"
                    + Environment.NewLine + "DFOP: ln(2)/Min(k1, k2)"
                    + Environment.NewLine + "HS: ln(2)/k2"
                    + Environment.NewLine + "IORE: Per NAFTA guidelines";
            }
            else if (columnName.Split(':').Last() == "Statistical Assessment")
            {
                toolTipText = "Warnings raised by statistical assessment of results."
                    + Environment.NewLine + "Please review these observations before using them in reports.";
            }

            //Set Cursor to hand if this is the header cell
            this.fitSummariesDataGridView.Cursor = isHeaderCol ? Cursors.Hand : Cursors.Default;

            // Hiding first makes the tooltip move to the new point, 10 pixels right of and 20
            // below the pointer, instead of staying where it was first shown.
            fitSummariesDataGridToolTip.Hide(fitSummariesDataGridView);
            fitSummariesDataGridToolTip.Show(toolTipText, fitSummariesDataGridView, p.X + 10, p.Y + 20);
        }

        private void FitSummariesDataGridView_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            // Hides the header tooltip once the pointer leaves a cell.
            fitSummariesDataGridToolTip.Hide(fitSummariesDataGridView);
        }

        private void FitSummariesDataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Committing on a content click stores a checkbox toggle right away, so
            // CellValueChanged fires and the export buttons update without the user leaving the
            // cell. The double-click event is wired here too.
            fitSummariesDataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        private void FitSummariesDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Only edits to column 0, the checkboxes, can change which rows are selected.
            if (e.ColumnIndex != 0) return;
            SetExportButtonEnabled();
        }

        private void ShowOrHideCompartment(object? sender, DataGridViewCellEventArgs e)
        {
            // The row-header column reports index -1.
            if (e.ColumnIndex < 0) return;

            var column = fitSummariesDataGridView.Columns[e.ColumnIndex];
            // Acts only on header cells of compartment columns.
            if (e.RowIndex > -1 || !column.HeaderText.Contains(':')) return; //Do nothing.

            // With row index -1, this returns the header cell's rectangle. Halving its height
            // limits a hit to the upper half, matching the hand-cursor area.
            var headerCellDisplayRect = fitSummariesDataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
            headerCellDisplayRect.Height = headerCellDisplayRect.Height / 2;
            if (!(headerCellDisplayRect.Contains(this.PointToClient(Control.MousePosition)))) return;

            // The compartment is the header text before the first ':', so "A:DT50" gives "A".
            // Remove returns false when the name is absent, in which case it is added, so each
            // click toggles it. The table is then rebuilt from the updated set.
            var compartment = column.HeaderText.Split(':')[0];
            if (!fitSummaryBindings.CollapsedCompartments.Remove(compartment)) fitSummaryBindings.CollapsedCompartments.Add(compartment);
            fitSummaryBindings.UpdateFitSummariesTable();
        }

        private void FitSummariesDataGridView_MouseLeave(object sender, EventArgs e)
        {
            // Resets the hand cursor once the pointer leaves the grid.
            fitSummariesDataGridView.Cursor = Cursors.Default;
        }

        private void SetExportButtonEnabled()
        {
            // With no bindings, Exportable counts as true. The buttons are enabled only if
            // exporting is allowed and at least one checkbox is true; for example, Exportable
            // false disables all three whatever is checked.
            var controlValue = fitSummaryBindings?.Exportable ?? true;
            var checkboxValue = fitSummariesDataGridView.Rows.Cast<DataGridViewRow>().Any(x => x.Cells[0] is DataGridViewCheckBoxCell cell && cell.Value != null && (bool)cell.Value);
            var result = controlValue && checkboxValue;

            exportFitSummaryWithGraphsButton.Enabled = result;
            exportDetailedStatisticalSummaryButton.Enabled = result;
            exportSimpleStatisticalSummaryButton.Enabled = result;
        }
    }
}
