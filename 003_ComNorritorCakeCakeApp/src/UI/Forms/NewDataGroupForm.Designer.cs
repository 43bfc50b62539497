using Com.Norritor.Cake.CakeApp.UI.Controls;

namespace Com.Norritor.Cake.CakeApp.UI.Forms;

public partial class NewDataGroupForm
{
	/// <summary>
	/// Required designer variable.
	/// </summary>
	private System.ComponentModel.IContainer components = null;

	private CustomCheckedListBox dataSetSelector;
	private System.Windows.Forms.CheckBox emptyDataSetButton;
	private System.Windows.Forms.Label labelHeader;
	private System.Windows.Forms.Button createDataGroupButton;
	private System.Windows.Forms.Button cancelDataGroupCreationButton;
	private System.Windows.Forms.TableLayoutPanel tableLayoutPanelOuter;

	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		dataSetSelector = new CustomCheckedListBox();
		emptyDataSetButton = new System.Windows.Forms.CheckBox();
		labelHeader = new System.Windows.Forms.Label();
		createDataGroupButton = new System.Windows.Forms.Button();
		cancelDataGroupCreationButton = new System.Windows.Forms.Button();
		tableLayoutPanelOuter = new System.Windows.Forms.TableLayoutPanel();
		tableLayoutPanelOuter.SuspendLayout();
		SuspendLayout();
		// 
		// dataSetSelector
		// 
		dataSetSelector.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
		dataSetSelector.CheckOnClick = true;
		tableLayoutPanelOuter.SetColumnSpan(dataSetSelector, 4);
		dataSetSelector.FormattingEnabled = true;
		dataSetSelector.Location = new System.Drawing.Point(4, 23);
		dataSetSelector.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
		dataSetSelector.MaxCheckedItems = int.MaxValue;
		dataSetSelector.Name = "dataSetSelector";
		dataSetSelector.Size = new System.Drawing.Size(274, 184);
		dataSetSelector.TabIndex = 1;
		dataSetSelector.ItemCheck += DataSetSelector_ItemCheck;
		dataSetSelector.MouseMove += DataSetSelector_MouseMove;
		// 
		// emptyDataSetButton
		// 
		emptyDataSetButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
		emptyDataSetButton.AutoSize = true;
		tableLayoutPanelOuter.SetColumnSpan(emptyDataSetButton, 4);
		emptyDataSetButton.Location = new System.Drawing.Point(8, 215);
		emptyDataSetButton.Margin = new System.Windows.Forms.Padding(8, 0, 0, 0);
		emptyDataSetButton.Name = "emptyDataSetButton";
		emptyDataSetButton.Size = new System.Drawing.Size(274, 20);
		emptyDataSetButton.TabIndex = 2;
		emptyDataSetButton.Text = "Create with empty data set";
		emptyDataSetButton.UseVisualStyleBackColor = true;
		emptyDataSetButton.CheckedChanged += EmptyDataSetButton_CheckedChanged;
		// 
		// labelHeader
		// 
		labelHeader.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
		labelHeader.AutoSize = true;
		tableLayoutPanelOuter.SetColumnSpan(labelHeader, 4);
		labelHeader.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
		labelHeader.Location = new System.Drawing.Point(4, 0);
		labelHeader.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
		labelHeader.Name = "labelHeader";
		labelHeader.Padding = new System.Windows.Forms.Padding(0, 0, 0, 2);
		labelHeader.Size = new System.Drawing.Size(274, 20);
		labelHeader.TabIndex = 0;
		labelHeader.Text = "Select Data For New Group:";
		labelHeader.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
		// 
		// createDataGroupButton
		// 
		createDataGroupButton.DialogResult = System.Windows.Forms.DialogResult.OK;
		createDataGroupButton.Enabled = false;
		createDataGroupButton.Location = new System.Drawing.Point(126, 238);
		createDataGroupButton.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
		createDataGroupButton.Name = "createDataGroupButton";
		createDataGroupButton.Size = new System.Drawing.Size(72, 27);
		createDataGroupButton.TabIndex = 3;
		createDataGroupButton.Text = "C&reate";
		createDataGroupButton.UseVisualStyleBackColor = true;
		// 
		// cancelDataGroupCreationButton
		// 
		cancelDataGroupCreationButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		cancelDataGroupCreationButton.Location = new System.Drawing.Point(206, 238);
		cancelDataGroupCreationButton.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
		cancelDataGroupCreationButton.Name = "cancelDataGroupCreationButton";
		cancelDataGroupCreationButton.Size = new System.Drawing.Size(72, 27);
		cancelDataGroupCreationButton.TabIndex = 4;
		cancelDataGroupCreationButton.Text = "&Cancel";
		cancelDataGroupCreationButton.UseVisualStyleBackColor = true;
		// 
		// tableLayoutPanelOuter
		// 
		tableLayoutPanelOuter.ColumnCount = 3;
		tableLayoutPanelOuter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
		tableLayoutPanelOuter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
		tableLayoutPanelOuter.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
		tableLayoutPanelOuter.Controls.Add(labelHeader,               0, 0);
		tableLayoutPanelOuter.Controls.Add(cancelDataGroupCreationButton, 2, 3);
		tableLayoutPanelOuter.Controls.Add(dataSetSelector,           0, 1);
		tableLayoutPanelOuter.Controls.Add(createDataGroupButton,     1, 3);
		tableLayoutPanelOuter.Controls.Add(emptyDataSetButton,        0, 2);
		tableLayoutPanelOuter.Dock               = System.Windows.Forms.DockStyle.Fill;
		tableLayoutPanelOuter.Location           = new System.Drawing.Point(0, 0);
		tableLayoutPanelOuter.Name               = "tableLayoutPanelOuter";
		tableLayoutPanelOuter.RowCount           = 4;
		tableLayoutPanelOuter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
		tableLayoutPanelOuter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
		tableLayoutPanelOuter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
		tableLayoutPanelOuter.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
		tableLayoutPanelOuter.Size               = new System.Drawing.Size(282, 270);
		tableLayoutPanelOuter.TabIndex           = 5;
		// 
		// NewDataGroupForm
		// 
		AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
		AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		ClientSize        = new System.Drawing.Size(282, 270);
		Controls.Add(tableLayoutPanelOuter);
		FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		Margin          = new System.Windows.Forms.Padding(4, 3, 4, 3);
		MaximizeBox     = false;
		MinimizeBox     = false;
		Name            = "NewDataGroupForm";
		StartPosition   = System.Windows.Forms.FormStartPosition.CenterScreen;
		Text            = "New Data Group";
		tableLayoutPanelOuter.ResumeLayout(false);
		tableLayoutPanelOuter.PerformLayout();
		ResumeLayout(false);
	}
}
