namespace Com.Norritor.Cake.CakeApp.UI.Forms;

partial class ManageDataGroupsForm
{
    private System.ComponentModel.IContainer? components = null;

    private void InitializeComponent()
    {
        manageDataGroupsTabControl = new TabControl();
        groupDataTab = new TabPage();
        tableLayoutPanelGroups = new TableLayoutPanel();
        dataGroupsListBox = new ListBox();
        createButton = new Button();
        renameButton = new Button();
        deleteButton = new Button();
        dataAssignmentTab = new TabPage();
        dataSetAssignmentGridView = new DataGridView();
        DataSetColumn = new DataGridViewTextBoxColumn();
        manageDataGroupsTabControl.SuspendLayout();
        groupDataTab.SuspendLayout();
        tableLayoutPanelGroups.SuspendLayout();
        dataAssignmentTab.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)dataSetAssignmentGridView).BeginInit();
        SuspendLayout();
        // 
        // manageDataGroupsTabControl
        // 
        manageDataGroupsTabControl.Controls.Add(groupDataTab);
        manageDataGroupsTabControl.Controls.Add(dataAssignmentTab);
        manageDataGroupsTabControl.Dock = DockStyle.Fill;
        manageDataGroupsTabControl.Location = new Point(0, 0);
        manageDataGroupsTabControl.Margin = new Padding(4, 3, 4, 3);
        manageDataGroupsTabControl.Name = "manageDataGroupsTabControl";
        manageDataGroupsTabControl.SelectedIndex = 0;
        manageDataGroupsTabControl.Size = new Size(436, 257);
        manageDataGroupsTabControl.TabIndex = 0;
        manageDataGroupsTabControl.SelectedIndexChanged += ManageDataGroupsTabControl_SelectedIndexChanged;
        // 
        // groupDataTab
        // 
        groupDataTab.Controls.Add(tableLayoutPanelGroups);
        groupDataTab.Location = new Point(4, 24);
        groupDataTab.Margin = new Padding(4, 3, 4, 3);
        groupDataTab.Name = "groupDataTab";
        groupDataTab.Padding = new Padding(4, 3, 4, 3);
        groupDataTab.Size = new Size(428, 229);
        groupDataTab.TabIndex = 0;
        groupDataTab.Text = "Groups";
        groupDataTab.UseVisualStyleBackColor = true;
        // 
        // tableLayoutPanelGroups
        // 
        tableLayoutPanelGroups.ColumnCount = 4;
        tableLayoutPanelGroups.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        tableLayoutPanelGroups.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80F));
        tableLayoutPanelGroups.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80F));
        tableLayoutPanelGroups.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80F));
        tableLayoutPanelGroups.Controls.Add(dataGroupsListBox, 0, 0);
        tableLayoutPanelGroups.Controls.Add(createButton, 1, 1);
        tableLayoutPanelGroups.Controls.Add(renameButton, 2, 1);
        tableLayoutPanelGroups.Controls.Add(deleteButton, 3, 1);
        tableLayoutPanelGroups.Dock = DockStyle.Fill;
        tableLayoutPanelGroups.Location = new Point(4, 3);
        tableLayoutPanelGroups.Margin = new Padding(4, 3, 4, 3);
        tableLayoutPanelGroups.Name = "tableLayoutPanelGroups";
        tableLayoutPanelGroups.RowCount = 2;
        tableLayoutPanelGroups.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        tableLayoutPanelGroups.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
        tableLayoutPanelGroups.Size = new Size(420, 223);
        tableLayoutPanelGroups.TabIndex = 4;
        // 
        // dataGroupsListBox
        // 
        dataGroupsListBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        tableLayoutPanelGroups.SetColumnSpan(dataGroupsListBox, 4);
        dataGroupsListBox.DrawMode = DrawMode.OwnerDrawFixed;
        dataGroupsListBox.FormattingEnabled = true;
        dataGroupsListBox.ItemHeight = 26;
        dataGroupsListBox.Location = new Point(4, 3);
        dataGroupsListBox.Margin = new Padding(4, 3, 4, 3);
        dataGroupsListBox.Name = "dataGroupsListBox";
        dataGroupsListBox.Size = new Size(412, 186);
        dataGroupsListBox.TabIndex = 0;
        dataGroupsListBox.DrawItem += DataGroupsListBox_DrawItem;
        dataGroupsListBox.SelectedIndexChanged += DataGroupsListBox_SelectedIndexChanged;
        dataGroupsListBox.DoubleClick += DataGroupsListBox_DoubleClick;
        dataGroupsListBox.KeyDown += DataGroupsListBox_KeyDown;
        dataGroupsListBox.KeyPress += DataGroupsListBox_KeyPress;
        // 
        // createButton
        // 
        createButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        createButton.Location = new Point(184, 196);
        createButton.Margin = new Padding(4, 3, 4, 3);
        createButton.Name = "createButton";
        createButton.Size = new Size(72, 24);
        createButton.TabIndex = 1;
        createButton.Text = "&Create";
        createButton.UseVisualStyleBackColor = true;
        createButton.Click += CreateButton_Click;
        // 
        // renameButton
        // 
        renameButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        renameButton.Location = new Point(264, 196);
        renameButton.Margin = new Padding(4, 3, 4, 3);
        renameButton.Name = "renameButton";
        renameButton.Size = new Size(72, 24);
        renameButton.TabIndex = 2;
        renameButton.Text = "&Rename";
        renameButton.UseVisualStyleBackColor = true;
        renameButton.Click += RenameButton_Click;
        // 
        // deleteButton
        // 
        deleteButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        deleteButton.Location = new Point(344, 196);
        deleteButton.Margin = new Padding(4, 3, 4, 3);
        deleteButton.Name = "deleteButton";
        deleteButton.Size = new Size(72, 24);
        deleteButton.TabIndex = 3;
        deleteButton.Text = "&Delete";
        deleteButton.UseVisualStyleBackColor = true;
        deleteButton.Click += DeleteButton_Click;
        // 
        // dataAssignmentTab
        // 
        dataAssignmentTab.Controls.Add(dataSetAssignmentGridView);
        dataAssignmentTab.Location = new Point(4, 24);
        dataAssignmentTab.Margin = new Padding(4, 3, 4, 3);
        dataAssignmentTab.Name = "dataAssignmentTab";
        dataAssignmentTab.Padding = new Padding(4, 3, 4, 3);
        dataAssignmentTab.Size = new Size(428, 229);
        dataAssignmentTab.TabIndex = 1;
        dataAssignmentTab.Text = "Data";
        dataAssignmentTab.UseVisualStyleBackColor = true;
        // 
        // dataSetAssignmentGridView
        // 
        dataSetAssignmentGridView.AllowUserToAddRows = false;
        dataSetAssignmentGridView.AllowUserToDeleteRows = false;
        dataSetAssignmentGridView.AllowUserToResizeRows = false;
        dataSetAssignmentGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        dataSetAssignmentGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        dataSetAssignmentGridView.Columns.AddRange(new DataGridViewColumn[] { DataSetColumn });
        dataSetAssignmentGridView.Dock = DockStyle.Fill;
        dataSetAssignmentGridView.Location = new Point(4, 3);
        dataSetAssignmentGridView.Margin = new Padding(4, 3, 4, 3);
        dataSetAssignmentGridView.Name = "dataSetAssignmentGridView";
        dataSetAssignmentGridView.RowHeadersVisible = false;
        dataSetAssignmentGridView.Size = new Size(420, 223);
        dataSetAssignmentGridView.TabIndex = 0;
        dataSetAssignmentGridView.CellPainting += DataSetAssignmentGridView_CellPainting;
        dataSetAssignmentGridView.CurrentCellDirtyStateChanged += Grid_CurrentCellDirtyStateChanged;
        dataSetAssignmentGridView.CellContentClick += Grid_CurrentCellDirtyStateChanged;
        // 
        // DataSetColumn
        // 
        DataSetColumn.HeaderText = "Data Sheet";
        DataSetColumn.Name = "DataSetColumn";
        DataSetColumn.ReadOnly = true;
        // 
        // ManageDataGroupsForm
        // 
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(436, 257);
        Controls.Add(manageDataGroupsTabControl);
        Margin = new Padding(4, 3, 4, 3);
        MaximizeBox = false;
        MinimizeBox = false;
        MinimumSize = new Size(452, 296);
        Name = "ManageDataGroupsForm";
        StartPosition = FormStartPosition.CenterParent;
        Text = "Manage Data Groups";
        FormClosing += ManageDataGroupsForm_FormClosing;
        manageDataGroupsTabControl.ResumeLayout(false);
        groupDataTab.ResumeLayout(false);
        tableLayoutPanelGroups.ResumeLayout(false);
        dataAssignmentTab.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)dataSetAssignmentGridView).EndInit();
        ResumeLayout(false);
    }

    private TabControl manageDataGroupsTabControl = null!;
    private TabPage groupDataTab = null!;
    private Button deleteButton = null!;
    private Button renameButton = null!;
    private Button createButton = null!;
    private TabPage dataAssignmentTab = null!;
    private DataGridView dataSetAssignmentGridView = null!;
    private ListBox dataGroupsListBox = null!;
    private TableLayoutPanel tableLayoutPanelGroups = null!;
    private DataGridViewTextBoxColumn DataSetColumn = null!;
}
