namespace Com.Norritor.Cake.CakeApp.UI.Controls
{
    partial class FitSummariesTabControl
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle gridCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle gridCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle gridCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.saveSummaryWithGraphsFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.tableLayoutPanelOuter = new System.Windows.Forms.TableLayoutPanel();
            this.fitSummariesDataGridView = new Com.Norritor.Cake.CakeApp.UI.Controls.FitSummariesDataGridView();
            this.exportFitSummaryWithGraphsButton = new System.Windows.Forms.Button();
            this.exportDetailedStatisticalSummaryButton = new System.Windows.Forms.Button();
            this.exportSimpleStatisticalSummaryButton = new System.Windows.Forms.Button();
            this.saveDetailedStatisticalSummaryFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.saveSimpleStatisticalSummaryFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.fitSummariesDataGridToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.fitSequenceDataGridViewCheckBoxColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.fitSequenceDataGridViewLinkColumn = new System.Windows.Forms.DataGridViewLinkColumn();
            this.fitSequenceDataGridViewParentModelColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.fitSequenceDataGridViewExtraSolverColumnColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableLayoutPanelOuter.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fitSummariesDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // saveSummaryWithGraphsFileDialog
            // 
            this.saveSummaryWithGraphsFileDialog.Filter = "Word Documents|*.docx";
            this.saveSummaryWithGraphsFileDialog.Title = "Save Summary With Graphs";
            // 
            // tableLayoutPanelOuter
            // 
            this.tableLayoutPanelOuter.ColumnCount = 4;
            this.tableLayoutPanelOuter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 140F));
            this.tableLayoutPanelOuter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 140F));
            this.tableLayoutPanelOuter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 140F));
            this.tableLayoutPanelOuter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelOuter.Controls.Add(this.fitSummariesDataGridView, 0, 0);
            this.tableLayoutPanelOuter.Controls.Add(this.exportFitSummaryWithGraphsButton, 0, 1);
            this.tableLayoutPanelOuter.Controls.Add(this.exportDetailedStatisticalSummaryButton, 1, 1);
            this.tableLayoutPanelOuter.Controls.Add(this.exportSimpleStatisticalSummaryButton, 2, 1);
            this.tableLayoutPanelOuter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelOuter.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelOuter.Margin = new System.Windows.Forms.Padding(5);
            this.tableLayoutPanelOuter.Name = "tableLayoutPanelOuter";
            this.tableLayoutPanelOuter.RowCount = 2;
            this.tableLayoutPanelOuter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelOuter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 60F));
            this.tableLayoutPanelOuter.Size = new System.Drawing.Size(961, 547);
            this.tableLayoutPanelOuter.TabIndex = 2;
            // 
            // fitSummariesDataGridView
            // 
            this.fitSummariesDataGridView.AllowUserToAddRows = false;
            this.fitSummariesDataGridView.AllowUserToDeleteRows = false;
            gridCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.BottomCenter;
            gridCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            gridCellStyle1.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            gridCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            gridCellStyle1.SelectionBackColor = System.Drawing.Color.LightGray;
            gridCellStyle1.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            gridCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.fitSummariesDataGridView.ColumnHeadersDefaultCellStyle = gridCellStyle1;
            this.fitSummariesDataGridView.ColumnHeadersHeight = 42;
            this.fitSummariesDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.fitSummariesDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.fitSequenceDataGridViewCheckBoxColumn,
            this.fitSequenceDataGridViewLinkColumn,
            this.fitSequenceDataGridViewParentModelColumn,
            this.fitSequenceDataGridViewExtraSolverColumnColumn});
            this.tableLayoutPanelOuter.SetColumnSpan(this.fitSummariesDataGridView, 4);
            gridCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            gridCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            gridCellStyle2.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            gridCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            gridCellStyle2.Padding = new System.Windows.Forms.Padding(3);
            gridCellStyle2.SelectionBackColor = System.Drawing.Color.LightGray;
            gridCellStyle2.SelectionForeColor = System.Drawing.SystemColors.WindowText;
            gridCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.fitSummariesDataGridView.DefaultCellStyle = gridCellStyle2;
            this.fitSummariesDataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fitSummariesDataGridView.Location = new System.Drawing.Point(4, 3);
            this.fitSummariesDataGridView.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.fitSummariesDataGridView.Name = "fitSummariesDataGridView";
            this.fitSummariesDataGridView.RowTemplate.Height = 24;
            this.fitSummariesDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.fitSummariesDataGridView.ShowCellToolTips = false;
            this.fitSummariesDataGridView.ShowEditingIcon = false;
            this.fitSummariesDataGridView.Size = new System.Drawing.Size(953, 481);
            this.fitSummariesDataGridView.TabIndex = 1;
            this.fitSummariesDataGridView.CellContentClick += FitSummariesDataGridView_CellContentClick;
            this.fitSummariesDataGridView.CellContentDoubleClick += FitSummariesDataGridView_CellContentClick;
            this.fitSummariesDataGridView.CellMouseLeave += FitSummariesDataGridView_CellMouseLeave;
            this.fitSummariesDataGridView.CellMouseMove += FitSummariesDataGridView_CellMouseMove;
            this.fitSummariesDataGridView.CellValueChanged += FitSummariesDataGridView_CellValueChanged;
            this.fitSummariesDataGridView.MouseLeave += FitSummariesDataGridView_MouseLeave;
            // 
            // exportFitSummaryWithGraphsButton
            // 
            this.exportFitSummaryWithGraphsButton.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.exportFitSummaryWithGraphsButton.Enabled = false;
            this.exportFitSummaryWithGraphsButton.Location = new System.Drawing.Point(4, 493);
            this.exportFitSummaryWithGraphsButton.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.exportFitSummaryWithGraphsButton.Name = "exportFitSummaryWithGraphsButton";
            this.exportFitSummaryWithGraphsButton.Size = new System.Drawing.Size(132, 47);
            this.exportFitSummaryWithGraphsButton.TabIndex = 0;
            this.exportFitSummaryWithGraphsButton.Text = "Export Summary With &Graphs";
            this.exportFitSummaryWithGraphsButton.UseVisualStyleBackColor = true;
            // 
            // exportDetailedStatisticalSummaryButton
            // 
            this.exportDetailedStatisticalSummaryButton.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.exportDetailedStatisticalSummaryButton.Enabled = false;
            this.exportDetailedStatisticalSummaryButton.Location = new System.Drawing.Point(142, 493);
            this.exportDetailedStatisticalSummaryButton.Margin = new System.Windows.Forms.Padding(2);
            this.exportDetailedStatisticalSummaryButton.Name = "exportDetailedStatisticalSummaryButton";
            this.exportDetailedStatisticalSummaryButton.Size = new System.Drawing.Size(136, 47);
            this.exportDetailedStatisticalSummaryButton.TabIndex = 1;
            this.exportDetailedStatisticalSummaryButton.Text = "Export &Detailed Statistical Summary";
            this.exportDetailedStatisticalSummaryButton.UseVisualStyleBackColor = true;
            // 
            // exportSimpleStatisticalSummaryButton
            // 
            this.exportSimpleStatisticalSummaryButton.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.exportSimpleStatisticalSummaryButton.Enabled = false;
            this.exportSimpleStatisticalSummaryButton.Location = new System.Drawing.Point(284, 493);
            this.exportSimpleStatisticalSummaryButton.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.exportSimpleStatisticalSummaryButton.Name = "exportSimpleStatisticalSummaryButton";
            this.exportSimpleStatisticalSummaryButton.Size = new System.Drawing.Size(132, 47);
            this.exportSimpleStatisticalSummaryButton.TabIndex = 2;
            this.exportSimpleStatisticalSummaryButton.Text = "Export &Simple Statistical Summary";
            this.exportSimpleStatisticalSummaryButton.UseVisualStyleBackColor = true;
            // 
            // saveDetailedStatisticalSummaryFileDialog
            // 
            this.saveDetailedStatisticalSummaryFileDialog.Filter = "Word Documents|*.docx";
            this.saveDetailedStatisticalSummaryFileDialog.Title = "Save Detailed Statistical Summary";
            // 
            // saveSimpleStatisticalSummaryFileDialog
            // 
            this.saveSimpleStatisticalSummaryFileDialog.Filter = "Word Documents|*.docx";
            this.saveSimpleStatisticalSummaryFileDialog.Title = "Save Simple Statistical Summary";
            // 
            // fitSequenceDataGridViewCheckBoxColumn
            // 
            this.fitSequenceDataGridViewCheckBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.fitSequenceDataGridViewCheckBoxColumn.Frozen = true;
            this.fitSequenceDataGridViewCheckBoxColumn.HeaderText = "Select";
            this.fitSequenceDataGridViewCheckBoxColumn.MinimumWidth = 43;
            this.fitSequenceDataGridViewCheckBoxColumn.Name = "fitSequenceDataGridViewCheckBoxColumn";
            this.fitSequenceDataGridViewCheckBoxColumn.Width = 49;
            // 
            // fitSequenceDataGridViewLinkColumn
            // 
            this.fitSequenceDataGridViewLinkColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.fitSequenceDataGridViewLinkColumn.DataPropertyName = "Fit Sequence";
            gridCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.fitSequenceDataGridViewLinkColumn.DefaultCellStyle = gridCellStyle3;
            this.fitSequenceDataGridViewLinkColumn.Frozen = true;
            this.fitSequenceDataGridViewLinkColumn.HeaderText = "Fit Sequence";
            this.fitSequenceDataGridViewLinkColumn.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.fitSequenceDataGridViewLinkColumn.Name = "fitSequenceDataGridViewLinkColumn";
            this.fitSequenceDataGridViewLinkColumn.ReadOnly = true;
            this.fitSequenceDataGridViewLinkColumn.ToolTipText = "View Final Report\\r\\nnew line";
            this.fitSequenceDataGridViewLinkColumn.TrackVisitedState = false;
            this.fitSequenceDataGridViewLinkColumn.Width = 85;
            // 
            // fitSequenceDataGridViewParentModelColumn
            // 
            this.fitSequenceDataGridViewParentModelColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.fitSequenceDataGridViewParentModelColumn.DataPropertyName = "Parent Model";
            this.fitSequenceDataGridViewParentModelColumn.HeaderText = "Parent Model";
            this.fitSequenceDataGridViewParentModelColumn.Name = "fitSequenceDataGridViewParentModelColumn";
            this.fitSequenceDataGridViewParentModelColumn.ReadOnly = true;
            this.fitSequenceDataGridViewParentModelColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.fitSequenceDataGridViewParentModelColumn.ToolTipText = "Model Used For Parent Compartment.";
            this.fitSequenceDataGridViewParentModelColumn.Width = 88;
            // 
            // fitSequenceDataGridViewExtraSolverColumnColumn
            // 
            this.fitSequenceDataGridViewExtraSolverColumnColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.fitSequenceDataGridViewExtraSolverColumnColumn.DataPropertyName = "Extra Solver";
            this.fitSequenceDataGridViewExtraSolverColumnColumn.HeaderText = "Extra Solver";
            this.fitSequenceDataGridViewExtraSolverColumnColumn.Name = "fitSequenceDataGridViewExtraSolverColumnColumn";
            this.fitSequenceDataGridViewExtraSolverColumnColumn.ReadOnly = true;
            this.fitSequenceDataGridViewExtraSolverColumnColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.fitSequenceDataGridViewExtraSolverColumnColumn.ToolTipText = "Indicates whether the Extra Solver was used.";
            this.fitSequenceDataGridViewExtraSolverColumnColumn.Width = 78;
            // 
            // FitSummariesTabControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanelOuter);
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.Name = "FitSummariesTabControl";
            this.Size = new System.Drawing.Size(961, 547);
            this.tableLayoutPanelOuter.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.fitSummariesDataGridView)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Com.Norritor.Cake.CakeApp.DataBinding.FitSummariesPanelBindings fitSummaryBindings;
        private FitSummariesDataGridView fitSummariesDataGridView;
        private System.Windows.Forms.SaveFileDialog saveSummaryWithGraphsFileDialog;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelOuter;
        private System.Windows.Forms.Button exportFitSummaryWithGraphsButton;
        private System.Windows.Forms.Button exportDetailedStatisticalSummaryButton;
        private System.Windows.Forms.SaveFileDialog saveDetailedStatisticalSummaryFileDialog;
        private System.Windows.Forms.Button exportSimpleStatisticalSummaryButton;
        private System.Windows.Forms.SaveFileDialog saveSimpleStatisticalSummaryFileDialog;
        private System.Windows.Forms.ToolTip fitSummariesDataGridToolTip;
        private System.Windows.Forms.DataGridViewCheckBoxColumn fitSequenceDataGridViewCheckBoxColumn;
        private System.Windows.Forms.DataGridViewLinkColumn fitSequenceDataGridViewLinkColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn fitSequenceDataGridViewParentModelColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn fitSequenceDataGridViewExtraSolverColumnColumn;
    }
}
