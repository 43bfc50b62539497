namespace Com.Norritor.Cake.CakeApp.UI.Forms
{
    partial class PropertiesChartExportForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SaveChartButton = new System.Windows.Forms.Button();
            this.copyChartButton = new System.Windows.Forms.Button();
            this.saveChartDialog = new System.Windows.Forms.SaveFileDialog();
            this.legendCheckBox = new System.Windows.Forms.CheckBox();
            this.imageSizeTrackBar = new System.Windows.Forms.TrackBar();
            this.sizeDescriptionLabel = new System.Windows.Forms.Label();
            this.selectedSizeLabel = new System.Windows.Forms.Label();
            this.tableLayoutPanelOuter = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.imageSizeTrackBar)).BeginInit();
            this.tableLayoutPanelOuter.SuspendLayout();
            this.SuspendLayout();
            // 
            // SaveChartButton
            // 
            this.SaveChartButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.SaveChartButton.AutoSize = true;
            this.SaveChartButton.Location = new System.Drawing.Point(115, 116);
            this.SaveChartButton.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.SaveChartButton.Name = "SaveChartButton";
            this.SaveChartButton.Size = new System.Drawing.Size(104, 25);
            this.SaveChartButton.TabIndex = 4;
            this.SaveChartButton.Text = "&Save";
            this.SaveChartButton.UseVisualStyleBackColor = true;
            this.SaveChartButton.Click += new System.EventHandler(this.SaveChartButton_Click);
            // 
            // copyChartButton
            // 
            this.copyChartButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.copyChartButton.AutoSize = true;
            this.copyChartButton.Location = new System.Drawing.Point(4, 116);
            this.copyChartButton.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.copyChartButton.Name = "copyChartButton";
            this.copyChartButton.Size = new System.Drawing.Size(103, 25);
            this.copyChartButton.TabIndex = 3;
            this.copyChartButton.Text = "&Copy";
            this.copyChartButton.UseVisualStyleBackColor = true;
            this.copyChartButton.Click += new System.EventHandler(this.CopyChartButton_Click);
            // 
            // saveChartDialog
            // 
            this.saveChartDialog.Filter = "PNG|*.png|EMF|*.emf";
            this.saveChartDialog.RestoreDirectory = true;
            this.saveChartDialog.Title = "Save Chart";
            // 
            // legendCheckBox
            // 
            this.legendCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.legendCheckBox.AutoSize = true;
            this.legendCheckBox.Checked = true;
            this.legendCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tableLayoutPanelOuter.SetColumnSpan(this.legendCheckBox, 2);
            this.legendCheckBox.Location = new System.Drawing.Point(12, 87);
            this.legendCheckBox.Margin = new System.Windows.Forms.Padding(12, 3, 4, 3);
            this.legendCheckBox.Name = "legendCheckBox";
            this.legendCheckBox.Size = new System.Drawing.Size(207, 19);
            this.legendCheckBox.TabIndex = 2;
            this.legendCheckBox.Text = "Include &Legend";
            this.legendCheckBox.UseVisualStyleBackColor = true;
            // 
            // imageSizeTrackBar
            // 
            this.imageSizeTrackBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanelOuter.SetColumnSpan(this.imageSizeTrackBar, 2);
            this.imageSizeTrackBar.LargeChange = 1;
            this.imageSizeTrackBar.Location = new System.Drawing.Point(4, 28);
            this.imageSizeTrackBar.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.imageSizeTrackBar.Maximum = 4;
            this.imageSizeTrackBar.Name = "imageSizeTrackBar";
            this.imageSizeTrackBar.Size = new System.Drawing.Size(215, 28);
            this.imageSizeTrackBar.TabIndex = 1;
            this.imageSizeTrackBar.Value = 2;
            this.imageSizeTrackBar.ValueChanged += new System.EventHandler(this.UpdateSizeLabel);
            // 
            // sizeDescriptionLabel
            // 
            this.sizeDescriptionLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanelOuter.SetColumnSpan(this.sizeDescriptionLabel, 2);
            this.sizeDescriptionLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.sizeDescriptionLabel.ForeColor = System.Drawing.SystemColors.GrayText;
            this.sizeDescriptionLabel.Location = new System.Drawing.Point(4, 59);
            this.sizeDescriptionLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.sizeDescriptionLabel.Name = "sizeDescriptionLabel";
            this.sizeDescriptionLabel.Size = new System.Drawing.Size(215, 25);
            this.sizeDescriptionLabel.TabIndex = 0;
            this.sizeDescriptionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // selectedSizeLabel
            // 
            this.selectedSizeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.selectedSizeLabel.AutoSize = true;
            this.tableLayoutPanelOuter.SetColumnSpan(this.selectedSizeLabel, 2);
            this.selectedSizeLabel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.selectedSizeLabel.Location = new System.Drawing.Point(4, 0);
            this.selectedSizeLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.selectedSizeLabel.Name = "selectedSizeLabel";
            this.selectedSizeLabel.Size = new System.Drawing.Size(215, 25);
            this.selectedSizeLabel.TabIndex = 0;
            this.selectedSizeLabel.Text = "Image Si&ze";
            this.selectedSizeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tableLayoutPanelOuter
            // 
            this.tableLayoutPanelOuter.ColumnCount = 2;
            this.tableLayoutPanelOuter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelOuter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanelOuter.Controls.Add(this.selectedSizeLabel, 0, 0);
            this.tableLayoutPanelOuter.Controls.Add(this.imageSizeTrackBar, 0, 1);
            this.tableLayoutPanelOuter.Controls.Add(this.sizeDescriptionLabel, 0, 2);
            this.tableLayoutPanelOuter.Controls.Add(this.legendCheckBox, 0, 3);
            this.tableLayoutPanelOuter.Controls.Add(this.copyChartButton, 0, 4);
            this.tableLayoutPanelOuter.Controls.Add(this.SaveChartButton, 1, 4);
            this.tableLayoutPanelOuter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelOuter.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelOuter.Name = "tableLayoutPanelOuter";
            this.tableLayoutPanelOuter.RowCount = 5;
            this.tableLayoutPanelOuter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutPanelOuter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelOuter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutPanelOuter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutPanelOuter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutPanelOuter.Size = new System.Drawing.Size(223, 149);
            this.tableLayoutPanelOuter.TabIndex = 5;
            // 
            // PropertiesChartExportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(223, 149);
            this.Controls.Add(this.tableLayoutPanelOuter);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PropertiesChartExportForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Export Chart";
            this.Load += new System.EventHandler(this.UpdateSizeLabel);
            ((System.ComponentModel.ISupportInitialize)(this.imageSizeTrackBar)).EndInit();
            this.tableLayoutPanelOuter.ResumeLayout(false);
            this.tableLayoutPanelOuter.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button SaveChartButton;
        private System.Windows.Forms.Button copyChartButton;
        private System.Windows.Forms.SaveFileDialog saveChartDialog;
        private System.Windows.Forms.CheckBox legendCheckBox;
        private System.Windows.Forms.TrackBar imageSizeTrackBar;
        private System.Windows.Forms.Label sizeDescriptionLabel;
        private System.Windows.Forms.Label selectedSizeLabel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelOuter;
    }
}
