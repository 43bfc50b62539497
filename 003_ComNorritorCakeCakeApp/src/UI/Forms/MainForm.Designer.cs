namespace Com.Norritor.Cake.CakeApp.UI.Forms
{
    partial class MainForm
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
            if (disposing)
            {
                components?.Dispose();
                studyOptionsForm?.Dispose();
                applicationPreferencesForm?.Dispose();
                advancedNaftaSpreadsheetForm?.Dispose();
                fitControlForm?.Dispose();
                fitOptionsForm?.Dispose();
                stringInputForm?.Dispose();
                swapColumnsForm?.Dispose();
                rController?.Dispose();
                newDataGroupForm?.Dispose();
                manageDataGroupsForm?.Dispose();
                propertiesChartExportForm?.Dispose();
                logForm?.Dispose();
                fitSelectorListBoxToolTip?.Dispose();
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
            components = new System.ComponentModel.Container();
            System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea1 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            System.Windows.Forms.DataVisualization.Charting.Legend legend1 = new System.Windows.Forms.DataVisualization.Charting.Legend();
            System.Windows.Forms.DataVisualization.Charting.Series series1 = new System.Windows.Forms.DataVisualization.Charting.Series();
            menubar = new System.Windows.Forms.MenuStrip();
            fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            defaultStudyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            pIIWaterSedimentStudyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            saveasToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            beforeOptionsSeparator = new System.Windows.Forms.ToolStripSeparator();
            studyOptionsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            applicationPreferencesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            beforeExitSeparator = new System.Windows.Forms.ToolStripSeparator();
            exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            fitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            runFitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            reconnectToRSeparator = new System.Windows.Forms.ToolStripSeparator();
            reconnectToRToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            advancedNaftaSeparator = new System.Windows.Forms.ToolStripSeparator();
            GenerateAdvancedNAFTASpreadsheetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            contentsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            openLogWindowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            exportLogsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            aboutCAKEToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            statusbar = new System.Windows.Forms.StatusStrip();
            statusText = new System.Windows.Forms.ToolStripStatusLabel();
            fitProgress = new System.Windows.Forms.ToolStripProgressBar();
            saveStudyDialog = new System.Windows.Forms.SaveFileDialog();
            openStudyDialog = new System.Windows.Forms.OpenFileDialog();
            loadDataSetDialog = new System.Windows.Forms.OpenFileDialog();
            saveDataSetDialog = new System.Windows.Forms.SaveFileDialog();
            mainRegion = new System.Windows.Forms.SplitContainer();
            topologyControl = new Controls.TopologyControl();
            piiTopologyControl = new Controls.PiiTopologyControl();
            tabs = new System.Windows.Forms.TabControl();
            graphTab = new System.Windows.Forms.TabPage();
            tableLayoutPanelGraph = new System.Windows.Forms.TableLayoutPanel();
            graphTitle = new System.Windows.Forms.Label();
            graphType = new System.Windows.Forms.Label();
            graphChartControl = new System.Windows.Forms.DataVisualization.Charting.Chart();
            displayLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            dataSetSelectorListBox = new UI.Controls.CustomCheckedListBox();
            fitSelectorLabel = new System.Windows.Forms.Label();
            dataSetSelectorLabel = new System.Windows.Forms.Label();
            fitSelectorListBox = new UI.Controls.CustomCheckedListBox();
            exportChartButton = new System.Windows.Forms.Button();
            waterSedimentGraphLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            waterSedimentGraphListBox = new UI.Controls.CustomCheckedListBox();
            dataTab = new System.Windows.Forms.TabPage();
            tableLayoutPanelData = new System.Windows.Forms.TableLayoutPanel();
            dataTabs = new UI.Controls.CustomTabControl();
            dataButtonBar = new System.Windows.Forms.TableLayoutPanel();
            newDataSet = new System.Windows.Forms.Button();
            loadDataSet = new System.Windows.Forms.Button();
            labelThisSheet = new System.Windows.Forms.Label();
            deleteDataSet = new System.Windows.Forms.Button();
            saveDataSet = new System.Windows.Forms.Button();
            renameDataSet = new System.Windows.Forms.Button();
            swapColumns = new System.Windows.Forms.Button();
            sortDataSet = new System.Windows.Forms.Button();
            duplicateDataSetButton = new System.Windows.Forms.Button();
            labelDataGrouping = new System.Windows.Forms.Label();
            newDataGroupButton = new System.Windows.Forms.Button();
            manageDataGroupsButton = new System.Windows.Forms.Button();
            parametersTab = new System.Windows.Forms.TabPage();
            parametersControl = new UI.Controls.ParametersControl();
            piiParametersControl = new UI.Controls.PiiParametersControl();
            fitTab = new System.Windows.Forms.TabPage();
            ReportsControl = new UI.Controls.ReportsControl();
            fitSummariesTabPage = new System.Windows.Forms.TabPage();
            fitSummariesTabControl = new UI.Controls.FitSummariesTabControl();
            exportLogsDialog = new System.Windows.Forms.SaveFileDialog();
            notifyIcon1 = new System.Windows.Forms.NotifyIcon(components);
            menubar.SuspendLayout();
            statusbar.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)mainRegion).BeginInit();
            mainRegion.Panel1.SuspendLayout();
            mainRegion.Panel2.SuspendLayout();
            mainRegion.SuspendLayout();
            tabs.SuspendLayout();
            graphTab.SuspendLayout();
            tableLayoutPanelGraph.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)graphChartControl).BeginInit();
            displayLayoutPanel.SuspendLayout();
            waterSedimentGraphLayoutPanel1.SuspendLayout();
            dataTab.SuspendLayout();
            tableLayoutPanelData.SuspendLayout();
            dataButtonBar.SuspendLayout();
            parametersTab.SuspendLayout();
            fitTab.SuspendLayout();
            fitSummariesTabPage.SuspendLayout();
            SuspendLayout();
            // 
            // menubar
            // 
            menubar.ImageScalingSize = new System.Drawing.Size(20, 20);
            menubar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { fileToolStripMenuItem, fitToolStripMenuItem, helpToolStripMenuItem });
            menubar.Location = new System.Drawing.Point(0, 0);
            menubar.Name = "menubar";
            menubar.Padding = new System.Windows.Forms.Padding(5, 2, 0, 2);
            menubar.Size = new System.Drawing.Size(1034, 24);
            menubar.TabIndex = 0;
            menubar.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { newToolStripMenuItem, openToolStripMenuItem, saveToolStripMenuItem, saveasToolStripMenuItem, beforeOptionsSeparator, studyOptionsMenuItem, applicationPreferencesMenuItem, beforeExitSeparator, exitToolStripMenuItem });
            fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            fileToolStripMenuItem.Text = "&File";
            // 
            // newToolStripMenuItem
            // 
            newToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { defaultStudyToolStripMenuItem, pIIWaterSedimentStudyToolStripMenuItem });
            newToolStripMenuItem.Name = "newToolStripMenuItem";
            newToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            newToolStripMenuItem.Text = "&New";
            // 
            // defaultStudyToolStripMenuItem
            // 
            defaultStudyToolStripMenuItem.Name = "defaultStudyToolStripMenuItem";
            defaultStudyToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N;
            defaultStudyToolStripMenuItem.Size = new System.Drawing.Size(226, 22);
            defaultStudyToolStripMenuItem.Text = "&Default";
            defaultStudyToolStripMenuItem.Click += DefaultStudyToolStripMenuItem_Click;
            // 
            // pIIWaterSedimentStudyToolStripMenuItem
            // 
            pIIWaterSedimentStudyToolStripMenuItem.Name = "pIIWaterSedimentStudyToolStripMenuItem";
            pIIWaterSedimentStudyToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.W;
            pIIWaterSedimentStudyToolStripMenuItem.Size = new System.Drawing.Size(226, 22);
            pIIWaterSedimentStudyToolStripMenuItem.Text = "P-II &Water-Sediment";
            pIIWaterSedimentStudyToolStripMenuItem.Click += WaterSedimentStudyToolStripMenuItem_Click;
            // 
            // openToolStripMenuItem
            // 
            openToolStripMenuItem.Name = "openToolStripMenuItem";
            openToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O;
            openToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            openToolStripMenuItem.Text = "&Open ...";
            openToolStripMenuItem.Click += OpenToolStripMenuItem_Click;
            // 
            // saveToolStripMenuItem
            // 
            saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            saveToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S;
            saveToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            saveToolStripMenuItem.Text = "&Save";
            saveToolStripMenuItem.Click += SaveToolStripMenuItem_Click;
            // 
            // saveasToolStripMenuItem
            // 
            saveasToolStripMenuItem.Name = "saveasToolStripMenuItem";
            saveasToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F12;
            saveasToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            saveasToolStripMenuItem.Text = "Save &as ...";
            saveasToolStripMenuItem.Click += SaveAsToolStripMenuItem_Click;
            // 
            // beforeOptionsSeparator
            // 
            beforeOptionsSeparator.Name = "beforeOptionsSeparator";
            beforeOptionsSeparator.Size = new System.Drawing.Size(208, 6);
            // 
            // studyOptionsMenuItem
            // 
            studyOptionsMenuItem.Name = "studyOptionsMenuItem";
            studyOptionsMenuItem.Size = new System.Drawing.Size(211, 22);
            studyOptionsMenuItem.Text = "Study O&ptions ...";
            studyOptionsMenuItem.Click += StudyOptionsMenuItem_Click;
            // 
            // applicationPreferencesMenuItem
            // 
            applicationPreferencesMenuItem.Name = "applicationPreferencesMenuItem";
            applicationPreferencesMenuItem.Size = new System.Drawing.Size(211, 22);
            applicationPreferencesMenuItem.Text = "Application P&references ...";
            applicationPreferencesMenuItem.Click += ApplicationPreferencesMenuItem_Click;
            // 
            // beforeExitSeparator
            // 
            beforeExitSeparator.Name = "beforeExitSeparator";
            beforeExitSeparator.Size = new System.Drawing.Size(208, 6);
            // 
            // exitToolStripMenuItem
            // 
            exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            exitToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.F4;
            exitToolStripMenuItem.Size = new System.Drawing.Size(211, 22);
            exitToolStripMenuItem.Text = "E&xit";
            exitToolStripMenuItem.Click += ExitToolStripMenuItem_Click;
            // 
            // fitToolStripMenuItem
            // 
            fitToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { runFitToolStripMenuItem, optionsToolStripMenuItem, reconnectToRSeparator, reconnectToRToolStripMenuItem, advancedNaftaSeparator, GenerateAdvancedNAFTASpreadsheetToolStripMenuItem });
            fitToolStripMenuItem.Name = "fitToolStripMenuItem";
            fitToolStripMenuItem.Size = new System.Drawing.Size(32, 20);
            fitToolStripMenuItem.Text = "F&it";
            // 
            // runFitToolStripMenuItem
            // 
            runFitToolStripMenuItem.Name = "runFitToolStripMenuItem";
            runFitToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F;
            runFitToolStripMenuItem.Size = new System.Drawing.Size(284, 22);
            runFitToolStripMenuItem.Text = "&Run Fit";
            runFitToolStripMenuItem.Click += RunFitToolStripMenuItem_Click;
            // 
            // optionsToolStripMenuItem
            // 
            optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            optionsToolStripMenuItem.Size = new System.Drawing.Size(284, 22);
            optionsToolStripMenuItem.Text = "Fit &Options ...";
            optionsToolStripMenuItem.Click += OptionsToolStripMenuItem_Click;
            // 
            // reconnectToRSeparator
            // 
            reconnectToRSeparator.Name = "reconnectToRSeparator";
            reconnectToRSeparator.Size = new System.Drawing.Size(281, 6);
            reconnectToRSeparator.Visible = false;
            // 
            // reconnectToRToolStripMenuItem
            // 
            reconnectToRToolStripMenuItem.Name = "reconnectToRToolStripMenuItem";
            reconnectToRToolStripMenuItem.Size = new System.Drawing.Size(284, 22);
            reconnectToRToolStripMenuItem.Text = "Reconnect to &R";
            reconnectToRToolStripMenuItem.Visible = false;
            reconnectToRToolStripMenuItem.Click += ReconnectToRToolStripMenuItem_Click;
            // 
            // advancedNaftaSeparator
            // 
            advancedNaftaSeparator.Name = "advancedNaftaSeparator";
            advancedNaftaSeparator.Size = new System.Drawing.Size(281, 6);
            // 
            // GenerateAdvancedNAFTASpreadsheetToolStripMenuItem
            // 
            GenerateAdvancedNAFTASpreadsheetToolStripMenuItem.Name = "GenerateAdvancedNAFTASpreadsheetToolStripMenuItem";
            GenerateAdvancedNAFTASpreadsheetToolStripMenuItem.Size = new System.Drawing.Size(284, 22);
            GenerateAdvancedNAFTASpreadsheetToolStripMenuItem.Text = "Generate Advanced NAFTA &Spreadsheet";
            GenerateAdvancedNAFTASpreadsheetToolStripMenuItem.Click += GenerateAdvancedNaftaSpreadsheetToolStripMenuItem_Click;
            // 
            // helpToolStripMenuItem
            // 
            helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { contentsToolStripMenuItem, toolStripSeparator1, openLogWindowToolStripMenuItem, exportLogsToolStripMenuItem, toolStripSeparator2, aboutCAKEToolStripMenuItem });
            helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            helpToolStripMenuItem.Text = "&Help";
            // 
            // contentsToolStripMenuItem
            // 
            contentsToolStripMenuItem.Name = "contentsToolStripMenuItem";
            contentsToolStripMenuItem.ShortcutKeyDisplayString = "";
            contentsToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F1;
            contentsToolStripMenuItem.Size = new System.Drawing.Size(175, 22);
            contentsToolStripMenuItem.Text = "&Contents";
            contentsToolStripMenuItem.Click += ContentsToolStripMenuItem_Click;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new System.Drawing.Size(172, 6);
            // 
            // openLogWindowToolStripMenuItem
            // 
            openLogWindowToolStripMenuItem.Name = "openLogWindowToolStripMenuItem";
            openLogWindowToolStripMenuItem.Size = new System.Drawing.Size(175, 22);
            openLogWindowToolStripMenuItem.Text = "Open &Log Window";
            openLogWindowToolStripMenuItem.Click += OpenLogWindowToolStripMenuItem_Click;
            // 
            // exportLogsToolStripMenuItem
            // 
            exportLogsToolStripMenuItem.Name = "exportLogsToolStripMenuItem";
            exportLogsToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.E;
            exportLogsToolStripMenuItem.Size = new System.Drawing.Size(175, 22);
            exportLogsToolStripMenuItem.Text = "&Export Logs";
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new System.Drawing.Size(172, 6);
            // 
            // aboutCAKEToolStripMenuItem
            // 
            aboutCAKEToolStripMenuItem.Name = "aboutCAKEToolStripMenuItem";
            aboutCAKEToolStripMenuItem.Size = new System.Drawing.Size(175, 22);
            aboutCAKEToolStripMenuItem.Text = "&About CAKE";
            aboutCAKEToolStripMenuItem.Click += AboutCAKEToolStripMenuItem_Click;
            // 
            // statusbar
            // 
            statusbar.ImageScalingSize = new System.Drawing.Size(20, 20);
            statusbar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { statusText, fitProgress });
            statusbar.Location = new System.Drawing.Point(0, 679);
            statusbar.Name = "statusbar";
            statusbar.Size = new System.Drawing.Size(1034, 22);
            statusbar.TabIndex = 2;
            // 
            // statusText
            // 
            statusText.Name = "statusText";
            statusText.Size = new System.Drawing.Size(39, 17);
            statusText.Text = "Ready";
            // 
            // fitProgress
            // 
            fitProgress.Name = "fitProgress";
            fitProgress.Size = new System.Drawing.Size(500, 16);
            // 
            // saveStudyDialog
            // 
            saveStudyDialog.DefaultExt = "csf";
            saveStudyDialog.FileName = "CAKE logs.txt";
            saveStudyDialog.Filter = "CAKE Study Files|*.csf|All files|*.*";
            saveStudyDialog.Title = "Save Study";
            // 
            // openStudyDialog
            // 
            openStudyDialog.DefaultExt = "csf";
            openStudyDialog.Filter = "CAKE Study Files|*.csf|All files|*.*";
            openStudyDialog.Title = "Open Study";
            // 
            // loadDataSetDialog
            // 
            loadDataSetDialog.Filter = "All known data formats|*.csv; *.cake; *.txt|CSV files|*.csv|CAKE/Tab-separated text|*.cake; *.txt|All files|*.*";
            loadDataSetDialog.Multiselect = true;
            loadDataSetDialog.Title = "Load Data";
            // 
            // saveDataSetDialog
            // 
            saveDataSetDialog.Filter = "CSV files|*.csv|CAKE/Tab-separated text|*.cake; *.txt|All files|*.*";
            saveDataSetDialog.Title = "Save Data Sheet";
            // 
            // mainRegion
            // 
            mainRegion.Dock = System.Windows.Forms.DockStyle.Fill;
            mainRegion.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            mainRegion.IsSplitterFixed = true;
            mainRegion.Location = new System.Drawing.Point(0, 24);
            mainRegion.Name = "mainRegion";
            // 
            // mainRegion.Panel1
            // 
            mainRegion.Panel1.Controls.Add(topologyControl);
            mainRegion.Panel1.Controls.Add(piiTopologyControl);
            mainRegion.Panel1MinSize = 410;
            // 
            // mainRegion.Panel2
            // 
            mainRegion.Panel2.Controls.Add(tabs);
            mainRegion.Size = new System.Drawing.Size(1034, 655);
            mainRegion.SplitterDistance = 418;
            mainRegion.SplitterWidth = 1;
            mainRegion.TabIndex = 3;
            // 
            // topologyControl
            // 
            topologyControl.AutoSize = true;
            topologyControl.CompartmentPropertyChangeHandler = null;
            topologyControl.Dock = System.Windows.Forms.DockStyle.Fill;
            topologyControl.Font = new System.Drawing.Font("Segoe UI", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            topologyControl.Location = new System.Drawing.Point(0, 0);
            topologyControl.Name = "topologyControl";
            topologyControl.Padding = new System.Windows.Forms.Padding(2);
            topologyControl.Size = new System.Drawing.Size(418, 655);
            topologyControl.TabIndex = 8;
            // 
            // piiTopologyControl
            // 
            piiTopologyControl.AutoSize = true;
            piiTopologyControl.Dock = System.Windows.Forms.DockStyle.Fill;
            piiTopologyControl.Font = new System.Drawing.Font("Segoe UI", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            piiTopologyControl.Location = new System.Drawing.Point(0, 0);
            piiTopologyControl.Name = "piiTopologyControl";
            piiTopologyControl.Padding = new System.Windows.Forms.Padding(2);
            piiTopologyControl.Size = new System.Drawing.Size(418, 655);
            piiTopologyControl.TabIndex = 8;
            // 
            // tabs
            // 
            tabs.Controls.Add(graphTab);
            tabs.Controls.Add(dataTab);
            tabs.Controls.Add(parametersTab);
            tabs.Controls.Add(fitTab);
            tabs.Controls.Add(fitSummariesTabPage);
            tabs.Dock = System.Windows.Forms.DockStyle.Fill;
            tabs.Location = new System.Drawing.Point(0, 0);
            tabs.Multiline = true;
            tabs.Name = "tabs";
            tabs.SelectedIndex = 0;
            tabs.Size = new System.Drawing.Size(615, 655);
            tabs.TabIndex = 0;
            // 
            // graphTab
            // 
            graphTab.Controls.Add(tableLayoutPanelGraph);
            graphTab.Location = new System.Drawing.Point(4, 22);
            graphTab.Name = "graphTab";
            graphTab.Size = new System.Drawing.Size(607, 629);
            graphTab.TabIndex = 0;
            graphTab.Text = "Graph";
            graphTab.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanelGraph
            // 
            tableLayoutPanelGraph.ColumnCount = 1;
            tableLayoutPanelGraph.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanelGraph.Controls.Add(graphTitle, 0, 0);
            tableLayoutPanelGraph.Controls.Add(graphType, 0, 1);
            tableLayoutPanelGraph.Controls.Add(graphChartControl, 0, 2);
            tableLayoutPanelGraph.Controls.Add(displayLayoutPanel, 0, 3);
            tableLayoutPanelGraph.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanelGraph.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanelGraph.Name = "tableLayoutPanelGraph";
            tableLayoutPanelGraph.RowCount = 4;
            tableLayoutPanelGraph.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 34F));
            tableLayoutPanelGraph.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            tableLayoutPanelGraph.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanelGraph.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 85F));
            tableLayoutPanelGraph.Size = new System.Drawing.Size(607, 629);
            tableLayoutPanelGraph.TabIndex = 11;
            // 
            // graphTitle
            // 
            graphTitle.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            graphTitle.AutoSize = true;
            graphTitle.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            graphTitle.Location = new System.Drawing.Point(3, 0);
            graphTitle.Name = "graphTitle";
            graphTitle.Padding = new System.Windows.Forms.Padding(5);
            graphTitle.Size = new System.Drawing.Size(601, 34);
            graphTitle.TabIndex = 5;
            graphTitle.Text = "<Graph Title>";
            // 
            // graphType
            // 
            graphType.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            graphType.AutoSize = true;
            graphType.Location = new System.Drawing.Point(3, 34);
            graphType.Name = "graphType";
            graphType.Padding = new System.Windows.Forms.Padding(5);
            graphType.Size = new System.Drawing.Size(601, 25);
            graphType.TabIndex = 6;
            graphType.Text = "<Graph Type>";
            // 
            // graphChartControl
            // 
            chartArea1.Name = "ChartArea1";
            graphChartControl.ChartAreas.Add(chartArea1);
            graphChartControl.Dock = System.Windows.Forms.DockStyle.Fill;
            legend1.Name = "Legend1";
            graphChartControl.Legends.Add(legend1);
            graphChartControl.Location = new System.Drawing.Point(3, 62);
            graphChartControl.Name = "graphChartControl";
            series1.ChartArea = "ChartArea1";
            series1.Legend = "Legend1";
            series1.Name = "Series1";
            graphChartControl.Series.Add(series1);
            graphChartControl.Size = new System.Drawing.Size(601, 479);
            graphChartControl.TabIndex = 1;
            graphChartControl.Text = "chart1";
            // 
            // displayLayoutPanel
            // 
            displayLayoutPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            displayLayoutPanel.ColumnCount = 4;
            displayLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            displayLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            displayLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
            displayLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            displayLayoutPanel.Controls.Add(dataSetSelectorListBox, 0, 1);
            displayLayoutPanel.Controls.Add(fitSelectorLabel, 1, 0);
            displayLayoutPanel.Controls.Add(dataSetSelectorLabel, 0, 0);
            displayLayoutPanel.Controls.Add(fitSelectorListBox, 1, 1);
            displayLayoutPanel.Controls.Add(exportChartButton, 2, 1);
            displayLayoutPanel.Controls.Add(waterSedimentGraphLayoutPanel1, 3, 1);
            displayLayoutPanel.Location = new System.Drawing.Point(3, 547);
            displayLayoutPanel.MaximumSize = new System.Drawing.Size(575, 0);
            displayLayoutPanel.Name = "displayLayoutPanel";
            displayLayoutPanel.RowCount = 2;
            displayLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 22F));
            displayLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            displayLayoutPanel.Size = new System.Drawing.Size(575, 79);
            displayLayoutPanel.TabIndex = 10;
            // 
            // dataSetSelectorListBox
            // 
            dataSetSelectorListBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            dataSetSelectorListBox.CheckOnClick = true;
            dataSetSelectorListBox.Cursor = System.Windows.Forms.Cursors.Hand;
            dataSetSelectorListBox.FormattingEnabled = true;
            dataSetSelectorListBox.HorizontalScrollbar = true;
            dataSetSelectorListBox.IntegralHeight = false;
            dataSetSelectorListBox.Location = new System.Drawing.Point(3, 25);
            dataSetSelectorListBox.MaxCheckedItems = int.MaxValue;
            dataSetSelectorListBox.Name = "dataSetSelectorListBox";
            dataSetSelectorListBox.Size = new System.Drawing.Size(186, 51);
            dataSetSelectorListBox.TabIndex = 5;
            dataSetSelectorListBox.ItemCheck += DataSetSelectorListBox_ItemCheck;
            dataSetSelectorListBox.SelectedIndexChanged += DataSetSelectorListBox_SelectedIndexChanged;
            // 
            // fitSelectorLabel
            // 
            fitSelectorLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            fitSelectorLabel.AutoSize = true;
            fitSelectorLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            fitSelectorLabel.Location = new System.Drawing.Point(195, 9);
            fitSelectorLabel.Name = "fitSelectorLabel";
            fitSelectorLabel.Size = new System.Drawing.Size(186, 13);
            fitSelectorLabel.TabIndex = 8;
            fitSelectorLabel.Text = "Select Fits To Display...";
            // 
            // dataSetSelectorLabel
            // 
            dataSetSelectorLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            dataSetSelectorLabel.AutoSize = true;
            dataSetSelectorLabel.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            dataSetSelectorLabel.Location = new System.Drawing.Point(3, 9);
            dataSetSelectorLabel.Name = "dataSetSelectorLabel";
            dataSetSelectorLabel.Size = new System.Drawing.Size(186, 13);
            dataSetSelectorLabel.TabIndex = 7;
            dataSetSelectorLabel.Text = "Select Data Sets To Display...";
            // 
            // fitSelectorListBox
            // 
            fitSelectorListBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            fitSelectorListBox.CheckOnClick = true;
            fitSelectorListBox.Cursor = System.Windows.Forms.Cursors.Hand;
            fitSelectorListBox.FormattingEnabled = true;
            fitSelectorListBox.HorizontalScrollbar = true;
            fitSelectorListBox.IntegralHeight = false;
            fitSelectorListBox.Location = new System.Drawing.Point(195, 25);
            fitSelectorListBox.MaxCheckedItems = int.MaxValue;
            fitSelectorListBox.Name = "fitSelectorListBox";
            fitSelectorListBox.Size = new System.Drawing.Size(186, 51);
            fitSelectorListBox.TabIndex = 6;
            fitSelectorListBox.ItemCheck += FitSelectorListBox_ItemCheck;
            fitSelectorListBox.SelectedIndexChanged += FitSelectorListBox_SelectedIndexChanged;
            fitSelectorListBox.MouseMove += FitSelectorListBox_MouseMove;
            // 
            // exportChartButton
            // 
            exportChartButton.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            exportChartButton.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            exportChartButton.Location = new System.Drawing.Point(386, 31);
            exportChartButton.Margin = new System.Windows.Forms.Padding(2);
            exportChartButton.Name = "exportChartButton";
            exportChartButton.Size = new System.Drawing.Size(86, 39);
            exportChartButton.TabIndex = 9;
            exportChartButton.Text = "Export Graph";
            exportChartButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            exportChartButton.UseVisualStyleBackColor = true;
            exportChartButton.Click += ExportChartButton_Click;
            // 
            // waterSedimentGraphLayoutPanel1
            // 
            waterSedimentGraphLayoutPanel1.ColumnCount = 1;
            waterSedimentGraphLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            waterSedimentGraphLayoutPanel1.Controls.Add(waterSedimentGraphListBox, 0, 0);
            waterSedimentGraphLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            waterSedimentGraphLayoutPanel1.Location = new System.Drawing.Point(477, 22);
            waterSedimentGraphLayoutPanel1.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            waterSedimentGraphLayoutPanel1.Name = "waterSedimentGraphLayoutPanel1";
            waterSedimentGraphLayoutPanel1.RowCount = 1;
            waterSedimentGraphLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            waterSedimentGraphLayoutPanel1.Size = new System.Drawing.Size(95, 57);
            waterSedimentGraphLayoutPanel1.TabIndex = 10;
            // 
            // waterSedimentGraphListBox
            // 
            waterSedimentGraphListBox.CheckOnClick = true;
            waterSedimentGraphListBox.Cursor = System.Windows.Forms.Cursors.Hand;
            waterSedimentGraphListBox.Dock = System.Windows.Forms.DockStyle.Fill;
            waterSedimentGraphListBox.FormattingEnabled = true;
            waterSedimentGraphListBox.Items.AddRange(new object[] { "Water", "Sediment", "Total" });
            waterSedimentGraphListBox.Location = new System.Drawing.Point(3, 0);
            waterSedimentGraphListBox.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            waterSedimentGraphListBox.MaxCheckedItems = int.MaxValue;
            waterSedimentGraphListBox.Name = "waterSedimentGraphListBox";
            waterSedimentGraphListBox.Size = new System.Drawing.Size(89, 57);
            waterSedimentGraphListBox.TabIndex = 0;
            waterSedimentGraphListBox.Visible = false;
            waterSedimentGraphListBox.ItemCheck += WaterSedimentGraphListBox_ItemCheck;
            waterSedimentGraphListBox.SelectedIndexChanged += WaterSedimentGraphListBox_SelectedIndexChanged;
            // 
            // dataTab
            // 
            dataTab.Controls.Add(tableLayoutPanelData);
            dataTab.Location = new System.Drawing.Point(4, 24);
            dataTab.Name = "dataTab";
            dataTab.Size = new System.Drawing.Size(192, 72);
            dataTab.TabIndex = 1;
            dataTab.Text = "Data";
            dataTab.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanelData
            // 
            tableLayoutPanelData.ColumnCount = 2;
            tableLayoutPanelData.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanelData.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 110F));
            tableLayoutPanelData.Controls.Add(dataTabs, 0, 0);
            tableLayoutPanelData.Controls.Add(dataButtonBar, 1, 0);
            tableLayoutPanelData.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanelData.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanelData.Name = "tableLayoutPanelData";
            tableLayoutPanelData.RowCount = 1;
            tableLayoutPanelData.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanelData.Size = new System.Drawing.Size(192, 72);
            tableLayoutPanelData.TabIndex = 9;
            // 
            // dataTabs
            // 
            dataTabs.Alignment = System.Windows.Forms.TabAlignment.Bottom;
            dataTabs.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            dataTabs.ItemSize = new System.Drawing.Size(0, 21);
            dataTabs.Location = new System.Drawing.Point(3, 3);
            dataTabs.Name = "dataTabs";
            dataTabs.SelectedIndex = 0;
            dataTabs.Size = new System.Drawing.Size(76, 66);
            dataTabs.TabIndex = 0;
            dataTabs.TextBoxMaxLength = null;
            dataTabs.UpdateName = null;
            dataTabs.Selected += DataTabs_Selected;
            // 
            // dataButtonBar
            // 
            dataButtonBar.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            dataButtonBar.ColumnCount = 1;
            dataButtonBar.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            dataButtonBar.Controls.Add(newDataSet, 0, 0);
            dataButtonBar.Controls.Add(loadDataSet, 0, 1);
            dataButtonBar.Controls.Add(labelThisSheet, 0, 2);
            dataButtonBar.Controls.Add(deleteDataSet, 0, 3);
            dataButtonBar.Controls.Add(saveDataSet, 0, 4);
            dataButtonBar.Controls.Add(renameDataSet, 0, 5);
            dataButtonBar.Controls.Add(swapColumns, 0, 6);
            dataButtonBar.Controls.Add(sortDataSet, 0, 7);
            dataButtonBar.Controls.Add(duplicateDataSetButton, 0, 8);
            dataButtonBar.Controls.Add(labelDataGrouping, 0, 9);
            dataButtonBar.Controls.Add(newDataGroupButton, 0, 10);
            dataButtonBar.Controls.Add(manageDataGroupsButton, 0, 11);
            dataButtonBar.Location = new System.Drawing.Point(85, 3);
            dataButtonBar.Name = "dataButtonBar";
            dataButtonBar.RowCount = 13;
            dataButtonBar.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            dataButtonBar.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            dataButtonBar.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            dataButtonBar.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            dataButtonBar.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            dataButtonBar.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            dataButtonBar.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            dataButtonBar.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            dataButtonBar.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            dataButtonBar.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            dataButtonBar.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            dataButtonBar.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            dataButtonBar.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            dataButtonBar.Size = new System.Drawing.Size(104, 66);
            dataButtonBar.TabIndex = 1;
            // 
            // newDataSet
            // 
            newDataSet.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            newDataSet.FlatStyle = System.Windows.Forms.FlatStyle.System;
            newDataSet.Location = new System.Drawing.Point(3, 3);
            newDataSet.Name = "newDataSet";
            newDataSet.Size = new System.Drawing.Size(98, 24);
            newDataSet.TabIndex = 0;
            newDataSet.Text = "&New Sheet";
            newDataSet.UseVisualStyleBackColor = true;
            newDataSet.Click += NewDataSet_Click;
            // 
            // loadDataSet
            // 
            loadDataSet.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            loadDataSet.FlatStyle = System.Windows.Forms.FlatStyle.System;
            loadDataSet.Location = new System.Drawing.Point(3, 33);
            loadDataSet.Name = "loadDataSet";
            loadDataSet.Size = new System.Drawing.Size(98, 24);
            loadDataSet.TabIndex = 1;
            loadDataSet.Text = "I&mport CSV ...";
            loadDataSet.UseVisualStyleBackColor = true;
            loadDataSet.Click += LoadDataSet_Click;
            // 
            // labelThisSheet
            // 
            labelThisSheet.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            labelThisSheet.AutoSize = true;
            labelThisSheet.Location = new System.Drawing.Point(3, 60);
            labelThisSheet.Name = "labelThisSheet";
            labelThisSheet.Size = new System.Drawing.Size(98, 20);
            labelThisSheet.TabIndex = 5;
            labelThisSheet.Text = "This Sheet:";
            labelThisSheet.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // deleteDataSet
            // 
            deleteDataSet.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            deleteDataSet.FlatStyle = System.Windows.Forms.FlatStyle.System;
            deleteDataSet.Location = new System.Drawing.Point(3, 83);
            deleteDataSet.Name = "deleteDataSet";
            deleteDataSet.Size = new System.Drawing.Size(98, 24);
            deleteDataSet.TabIndex = 2;
            deleteDataSet.Text = "&Delete";
            deleteDataSet.UseVisualStyleBackColor = true;
            deleteDataSet.Click += DeleteDataSet_Click;
            // 
            // saveDataSet
            // 
            saveDataSet.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            saveDataSet.FlatStyle = System.Windows.Forms.FlatStyle.System;
            saveDataSet.Location = new System.Drawing.Point(3, 113);
            saveDataSet.Name = "saveDataSet";
            saveDataSet.Size = new System.Drawing.Size(98, 24);
            saveDataSet.TabIndex = 3;
            saveDataSet.Text = "E&xport ...";
            saveDataSet.UseVisualStyleBackColor = true;
            saveDataSet.Click += SaveDataSet_Click;
            // 
            // renameDataSet
            // 
            renameDataSet.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            renameDataSet.FlatStyle = System.Windows.Forms.FlatStyle.System;
            renameDataSet.Location = new System.Drawing.Point(3, 143);
            renameDataSet.Name = "renameDataSet";
            renameDataSet.Size = new System.Drawing.Size(98, 24);
            renameDataSet.TabIndex = 4;
            renameDataSet.Text = "&Rename ...";
            renameDataSet.UseVisualStyleBackColor = true;
            renameDataSet.Click += RenameDataSet_Click;
            // 
            // swapColumns
            // 
            swapColumns.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            swapColumns.FlatStyle = System.Windows.Forms.FlatStyle.System;
            swapColumns.Location = new System.Drawing.Point(3, 173);
            swapColumns.Name = "swapColumns";
            swapColumns.Size = new System.Drawing.Size(98, 24);
            swapColumns.TabIndex = 6;
            swapColumns.Text = "S&wap Cols ...";
            swapColumns.UseVisualStyleBackColor = true;
            swapColumns.Click += SwapColumns_Click;
            // 
            // sortDataSet
            // 
            sortDataSet.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            sortDataSet.FlatStyle = System.Windows.Forms.FlatStyle.System;
            sortDataSet.Location = new System.Drawing.Point(3, 203);
            sortDataSet.Name = "sortDataSet";
            sortDataSet.Size = new System.Drawing.Size(98, 24);
            sortDataSet.TabIndex = 7;
            sortDataSet.Text = "&Sort by Time";
            sortDataSet.UseVisualStyleBackColor = true;
            sortDataSet.Click += SortDataSet_Click;
            // 
            // duplicateDataSetButton
            // 
            duplicateDataSetButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            duplicateDataSetButton.Location = new System.Drawing.Point(3, 233);
            duplicateDataSetButton.Name = "duplicateDataSetButton";
            duplicateDataSetButton.Size = new System.Drawing.Size(98, 24);
            duplicateDataSetButton.TabIndex = 6;
            duplicateDataSetButton.Text = "D&uplicate";
            duplicateDataSetButton.UseVisualStyleBackColor = true;
            duplicateDataSetButton.Click += DuplicateDataSetButton_Click;
            // 
            // labelDataGrouping
            // 
            labelDataGrouping.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            labelDataGrouping.AutoSize = true;
            labelDataGrouping.Location = new System.Drawing.Point(3, 260);
            labelDataGrouping.Name = "labelDataGrouping";
            labelDataGrouping.Size = new System.Drawing.Size(98, 20);
            labelDataGrouping.TabIndex = 8;
            labelDataGrouping.Text = "Data Grouping:";
            labelDataGrouping.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // newDataGroupButton
            // 
            newDataGroupButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            newDataGroupButton.Location = new System.Drawing.Point(3, 283);
            newDataGroupButton.Name = "newDataGroupButton";
            newDataGroupButton.Size = new System.Drawing.Size(98, 44);
            newDataGroupButton.TabIndex = 7;
            newDataGroupButton.Text = "New Data &Group";
            newDataGroupButton.UseVisualStyleBackColor = true;
            newDataGroupButton.Click += NewDataGroupButton_Click;
            // 
            // manageDataGroupsButton
            // 
            manageDataGroupsButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            manageDataGroupsButton.Enabled = false;
            manageDataGroupsButton.Location = new System.Drawing.Point(3, 333);
            manageDataGroupsButton.Name = "manageDataGroupsButton";
            manageDataGroupsButton.Size = new System.Drawing.Size(98, 44);
            manageDataGroupsButton.TabIndex = 8;
            manageDataGroupsButton.Text = "&Manage Data Groups";
            manageDataGroupsButton.UseVisualStyleBackColor = true;
            manageDataGroupsButton.Click += ManageDataGroupsButton_Click;

            // 
            // parametersTab
            // 
            parametersTab.Controls.Add(parametersControl);
            parametersTab.Controls.Add(piiParametersControl);
            parametersTab.Location = new System.Drawing.Point(4, 24);
            parametersTab.Name = "parametersTab";
            parametersTab.Size = new System.Drawing.Size(192, 72);
            parametersTab.TabIndex = 2;
            parametersTab.Text = "Parameters";
            parametersTab.UseVisualStyleBackColor = true;
            // 
            // parametersControl
            // 
            parametersControl.Dock = System.Windows.Forms.DockStyle.Fill;
            parametersControl.Location = new System.Drawing.Point(0, 0);
            parametersControl.Margin = new System.Windows.Forms.Padding(4);
            parametersControl.Name = "parametersControl";
            parametersControl.Size = new System.Drawing.Size(192, 72);
            parametersControl.TabIndex = 0;
            // 
            // piiParametersControl
            // 
            piiParametersControl.Dock = System.Windows.Forms.DockStyle.Fill;
            piiParametersControl.Location = new System.Drawing.Point(0, 0);
            piiParametersControl.Margin = new System.Windows.Forms.Padding(4);
            piiParametersControl.Name = "piiParametersControl";
            piiParametersControl.Size = new System.Drawing.Size(192, 72);
            piiParametersControl.TabIndex = 1;
            // 
            // fitTab
            // 
            fitTab.Controls.Add(ReportsControl);
            fitTab.Location = new System.Drawing.Point(4, 44);
            fitTab.Name = "fitTab";
            fitTab.Size = new System.Drawing.Size(192, 52);
            fitTab.TabIndex = 3;
            fitTab.Text = "Fit Reports";
            fitTab.UseVisualStyleBackColor = true;
            // 
            // ReportsControl
            // 
            ReportsControl.Dock = System.Windows.Forms.DockStyle.Fill;
            ReportsControl.Location = new System.Drawing.Point(0, 0);
            ReportsControl.Margin = new System.Windows.Forms.Padding(4);
            ReportsControl.Name = "ReportsControl";
            ReportsControl.Size = new System.Drawing.Size(192, 52);
            ReportsControl.TabIndex = 0;
            // 
            // fitSummariesTabPage
            // 
            fitSummariesTabPage.AutoScroll = true;
            fitSummariesTabPage.Controls.Add(fitSummariesTabControl);
            fitSummariesTabPage.Location = new System.Drawing.Point(4, 44);
            fitSummariesTabPage.Name = "fitSummariesTabPage";
            fitSummariesTabPage.Padding = new System.Windows.Forms.Padding(3);
            fitSummariesTabPage.Size = new System.Drawing.Size(192, 52);
            fitSummariesTabPage.TabIndex = 4;
            fitSummariesTabPage.Text = "Fit Summaries";
            fitSummariesTabPage.UseVisualStyleBackColor = true;
            // 
            // fitSummariesTabControl
            // 
            fitSummariesTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            fitSummariesTabControl.FitSummaryBindings = null;
            fitSummariesTabControl.Location = new System.Drawing.Point(3, 3);
            fitSummariesTabControl.Margin = new System.Windows.Forms.Padding(4);
            fitSummariesTabControl.Name = "fitSummariesTabControl";
            fitSummariesTabControl.Size = new System.Drawing.Size(186, 46);
            fitSummariesTabControl.TabIndex = 0;
            // 
            // exportLogsDialog
            // 
            exportLogsDialog.DefaultExt = "txt";
            exportLogsDialog.Filter = "Text Files|*.txt|All files|*.*";
            exportLogsDialog.Title = "Export Logs";
            // 
            // notifyIcon1
            // 
            notifyIcon1.Text = "notifyIcon1";
            notifyIcon1.Visible = true;
            // 
            // MainForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(1034, 701);
            Controls.Add(mainRegion);
            Controls.Add(menubar);
            Controls.Add(statusbar);
            Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            MainMenuStrip = menubar;
            MinimumSize = new System.Drawing.Size(1050, 670);
            Name = "MainForm";
            Text = "CAKE";
            FormClosing += MainForm_FormClosing;
            FormClosed += MainForm_FormClosed;
            Load += MainForm_Load;
            menubar.ResumeLayout(false);
            menubar.PerformLayout();
            statusbar.ResumeLayout(false);
            statusbar.PerformLayout();
            mainRegion.Panel1.ResumeLayout(false);
            mainRegion.Panel1.PerformLayout();
            mainRegion.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)mainRegion).EndInit();
            mainRegion.ResumeLayout(false);
            tabs.ResumeLayout(false);
            graphTab.ResumeLayout(false);
            tableLayoutPanelGraph.ResumeLayout(false);
            tableLayoutPanelGraph.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)graphChartControl).EndInit();
            displayLayoutPanel.ResumeLayout(false);
            displayLayoutPanel.PerformLayout();
            waterSedimentGraphLayoutPanel1.ResumeLayout(false);
            dataTab.ResumeLayout(false);
            tableLayoutPanelData.ResumeLayout(false);
            dataButtonBar.ResumeLayout(false);
            dataButtonBar.PerformLayout();
            parametersTab.ResumeLayout(false);
            fitTab.ResumeLayout(false);
            fitSummariesTabPage.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.MenuStrip menubar;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem newToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveasToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator beforeOptionsSeparator;
        private System.Windows.Forms.ToolStripMenuItem studyOptionsMenuItem;
        private System.Windows.Forms.ToolStripSeparator beforeExitSeparator;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem runFitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
        private System.Windows.Forms.StatusStrip statusbar;
        private System.Windows.Forms.SplitContainer mainRegion;
        private System.Windows.Forms.TabControl tabs;
        private System.Windows.Forms.TabPage graphTab;
        private System.Windows.Forms.TabPage dataTab;
        private System.Windows.Forms.TabPage parametersTab;
        private System.Windows.Forms.TableLayoutPanel dataButtonBar;
        private System.Windows.Forms.Button renameDataSet;
        private System.Windows.Forms.Button saveDataSet;
        private System.Windows.Forms.Button loadDataSet;
        private System.Windows.Forms.Button deleteDataSet;
        private System.Windows.Forms.Button newDataSet;
        private System.Windows.Forms.Label labelThisSheet;
        private UI.Controls.CustomTabControl dataTabs;
        private System.Windows.Forms.DataVisualization.Charting.Chart graphChartControl;
        private System.Windows.Forms.ToolStripStatusLabel statusText;
        private System.Windows.Forms.ToolStripSeparator reconnectToRSeparator;
        private System.Windows.Forms.ToolStripMenuItem reconnectToRToolStripMenuItem;
        private System.Windows.Forms.SaveFileDialog saveStudyDialog;
        private System.Windows.Forms.OpenFileDialog openStudyDialog;
        private System.Windows.Forms.Label graphType;
        private System.Windows.Forms.Label graphTitle;
        private System.Windows.Forms.OpenFileDialog loadDataSetDialog;
        private System.Windows.Forms.SaveFileDialog saveDataSetDialog;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem aboutCAKEToolStripMenuItem;
        private System.Windows.Forms.Button swapColumns;
        private System.Windows.Forms.Button sortDataSet;
        private System.Windows.Forms.ToolStripMenuItem contentsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem applicationPreferencesMenuItem;
        internal UI.Controls.ParametersControl parametersControl;
        private System.Windows.Forms.TabPage fitTab;
        private UI.Controls.ReportsControl ReportsControl;
        private System.Windows.Forms.ToolStripMenuItem GenerateAdvancedNAFTASpreadsheetToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator advancedNaftaSeparator;
        private UI.Controls.TopologyControl topologyControl;
        private UI.Controls.PiiTopologyControl piiTopologyControl;
        private System.Windows.Forms.ToolStripMenuItem exportLogsToolStripMenuItem;
        private System.Windows.Forms.SaveFileDialog exportLogsDialog;
        private System.Windows.Forms.ToolStripMenuItem openLogWindowToolStripMenuItem;
        private UI.Controls.CustomCheckedListBox dataSetSelectorListBox;
        private UI.Controls.CustomCheckedListBox fitSelectorListBox;
        private System.Windows.Forms.Label fitSelectorLabel;
        private System.Windows.Forms.Label dataSetSelectorLabel;
        private System.Windows.Forms.TabPage fitSummariesTabPage;
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private UI.Controls.FitSummariesTabControl fitSummariesTabControl;
        private System.Windows.Forms.Button exportChartButton;
        private System.Windows.Forms.Button manageDataGroupsButton;
        private System.Windows.Forms.Button newDataGroupButton;
        private System.Windows.Forms.Label labelDataGrouping;
        private System.Windows.Forms.Button duplicateDataSetButton;
        private System.Windows.Forms.TableLayoutPanel displayLayoutPanel;
        private System.Windows.Forms.ToolStripProgressBar fitProgress;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelGraph;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelData;

        private System.Windows.Forms.ToolStripMenuItem defaultStudyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pIIWaterSedimentStudyToolStripMenuItem;
        private UI.Controls.PiiParametersControl piiParametersControl;
        private System.Windows.Forms.TableLayoutPanel waterSedimentGraphLayoutPanel1;
        private UI.Controls.CustomCheckedListBox waterSedimentGraphListBox;
        private int fitSelectorHoveredIndex = -1;
        private System.Windows.Forms.ToolTip fitSelectorListBoxToolTip = new System.Windows.Forms.ToolTip()
        {
            InitialDelay = 0
        };
    }
}
