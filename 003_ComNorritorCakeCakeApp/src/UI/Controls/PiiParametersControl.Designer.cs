namespace Com.Norritor.Cake.CakeApp.UI.Controls {
    partial class PiiParametersControl {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            tableLayoutPanelOuter = new TableLayoutPanel();
            groupBoxOptimisedParameters = new GroupBox();
            tableLayoutPanelOptimisedParameters = new TableLayoutPanel();
            comboBoxParamModel = new ComboBox();
            labelParamModel = new Label();
            rescalingDataGridViewOptimisedParameters = new RescalingDataGridView();
            tableLayoutPanelParameters = new TableLayoutPanel();
            groupBoxSystemParameters = new GroupBox();
            tableLayoutPanelSystemParameters = new TableLayoutPanel();
            textBoxKocCE = new TextBox();
            textBoxOrganicCarbonPercent = new TextBox();
            textBoxPoreWaterVol = new TextBox();
            textBoxWaterColVol = new TextBox();
            textBoxVRatio = new TextBox();
            labelKocCEShort = new SubscriptLabel();
            labelOrganicCarbonPercentShort = new Label();
            labelPoreWaterVolShort = new SubscriptLabel();
            labelWaterColVolShort = new SubscriptLabel();
            labelRatioShort = new SubscriptLabel();
            labelSedMassLong = new Label();
            labelRatioLong = new Label();
            labelWaterColVolLong = new Label();
            labelPoreWaterVolLong = new Label();
            labelOrganicCarbonPercentLong = new Label();
            labelKocCELong = new Label();
            labelSedMassShort = new Label();
            textBoxSedMass = new TextBox();
            groupBoxCalculatedSystemParameters = new GroupBox();
            tableLayoutPanelCalculatedSystemParameters = new TableLayoutPanel();
            labelBetaLong = new Label();
            labelBetaValue = new Label();
            labelBetaShort = new Label();
            labelKdCEShort = new SubscriptLabel();
            labelVolWaterContentShort = new Label();
            labelDryBulkDensityShort = new Label();
            labelSedVolShort = new SubscriptLabel();
            labelSedVolLong = new Label();
            labelDryBulkDensityLong = new Label();
            labelVolWaterContentLong = new Label();
            labelKdCELong = new Label();
            labelSedVolValue = new Label();
            labelDryBulkDensityValue = new Label();
            labelVolWaterContentValue = new Label();
            labelKdCEValue = new Label();
            tableLayoutPanelOuter.SuspendLayout();
            groupBoxOptimisedParameters.SuspendLayout();
            tableLayoutPanelOptimisedParameters.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)rescalingDataGridViewOptimisedParameters).BeginInit();
            tableLayoutPanelParameters.SuspendLayout();
            groupBoxSystemParameters.SuspendLayout();
            tableLayoutPanelSystemParameters.SuspendLayout();
            groupBoxCalculatedSystemParameters.SuspendLayout();
            tableLayoutPanelCalculatedSystemParameters.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanelOuter
            // 
            tableLayoutPanelOuter.ColumnCount = 1;
            tableLayoutPanelOuter.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanelOuter.Controls.Add(groupBoxOptimisedParameters, 0, 0);
            tableLayoutPanelOuter.Controls.Add(tableLayoutPanelParameters, 0, 1);
            tableLayoutPanelOuter.Dock = DockStyle.Fill;
            tableLayoutPanelOuter.Location = new Point(0, 0);
            tableLayoutPanelOuter.Name = "tableLayoutPanelOuter";
            tableLayoutPanelOuter.RowCount = 2;
            tableLayoutPanelOuter.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanelOuter.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanelOuter.Size = new Size(650, 553);
            tableLayoutPanelOuter.TabIndex = 0;
            // 
            // groupBoxOptimisedParameters
            // 
            groupBoxOptimisedParameters.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            groupBoxOptimisedParameters.Controls.Add(tableLayoutPanelOptimisedParameters);
            groupBoxOptimisedParameters.Location = new Point(3, 3);
            groupBoxOptimisedParameters.Name = "groupBoxOptimisedParameters";
            groupBoxOptimisedParameters.Size = new Size(644, 270);
            groupBoxOptimisedParameters.TabIndex = 0;
            groupBoxOptimisedParameters.TabStop = false;
            groupBoxOptimisedParameters.Text = "Optimised Parameters";
            // 
            // tableLayoutPanelOptimisedParameters
            // 
            tableLayoutPanelOptimisedParameters.ColumnCount = 2;
            tableLayoutPanelOptimisedParameters.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelOptimisedParameters.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanelOptimisedParameters.Controls.Add(comboBoxParamModel, 1, 0);
            tableLayoutPanelOptimisedParameters.Controls.Add(labelParamModel, 0, 0);
            tableLayoutPanelOptimisedParameters.Controls.Add(rescalingDataGridViewOptimisedParameters, 0, 1);
            tableLayoutPanelOptimisedParameters.Dock = DockStyle.Fill;
            tableLayoutPanelOptimisedParameters.Location = new Point(3, 19);
            tableLayoutPanelOptimisedParameters.MinimumSize = new Size(50, 0);
            tableLayoutPanelOptimisedParameters.Name = "tableLayoutPanelOptimisedParameters";
            tableLayoutPanelOptimisedParameters.RowCount = 2;
            tableLayoutPanelOptimisedParameters.RowStyles.Add(new RowStyle(SizeType.Absolute, 28F));
            tableLayoutPanelOptimisedParameters.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanelOptimisedParameters.Size = new Size(638, 248);
            tableLayoutPanelOptimisedParameters.TabIndex = 0;
            // 
            // comboBoxParamModel
            // 
            comboBoxParamModel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            comboBoxParamModel.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxParamModel.FlatStyle = FlatStyle.System;
            comboBoxParamModel.FormattingEnabled = true;
            comboBoxParamModel.Items.AddRange(new object[] { "Simple First Order (SFO)", "Dual First Order in Parallel (DFOP)", "Hockey Stick (HS)", "First Order Multiple Compartments (FOMC)", "Indeterminate Order Rate Equation (IORE)" });
            comboBoxParamModel.Location = new Point(133, 3);
            comboBoxParamModel.Name = "comboBoxParamModel";
            comboBoxParamModel.Size = new Size(502, 23);
            comboBoxParamModel.TabIndex = 2;
            comboBoxParamModel.SelectedIndexChanged += ComboBoxParamModel_SelectedIndexChanged;
            // 
            // labelParamModel
            // 
            labelParamModel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelParamModel.AutoSize = true;
            labelParamModel.Location = new Point(3, 0);
            labelParamModel.Name = "labelParamModel";
            labelParamModel.Size = new Size(124, 28);
            labelParamModel.TabIndex = 1;
            labelParamModel.Text = "Parameters for &model:";
            labelParamModel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // rescalingDataGridViewOptimisedParameters
            // 
            rescalingDataGridViewOptimisedParameters.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            rescalingDataGridViewOptimisedParameters.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            tableLayoutPanelOptimisedParameters.SetColumnSpan(rescalingDataGridViewOptimisedParameters, 2);
            rescalingDataGridViewOptimisedParameters.Location = new Point(3, 31);
            rescalingDataGridViewOptimisedParameters.Name = "rescalingDataGridViewOptimisedParameters";
            rescalingDataGridViewOptimisedParameters.Size = new Size(632, 214);
            rescalingDataGridViewOptimisedParameters.TabIndex = 3;
            rescalingDataGridViewOptimisedParameters.CellDoubleClick += DataGridView_CellDoubleClick;
            // 
            // tableLayoutPanelParameters
            // 
            tableLayoutPanelParameters.ColumnCount = 2;
            tableLayoutPanelParameters.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 53F));
            tableLayoutPanelParameters.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 47F));
            tableLayoutPanelParameters.Controls.Add(groupBoxSystemParameters, 0, 0);
            tableLayoutPanelParameters.Controls.Add(groupBoxCalculatedSystemParameters, 1, 0);
            tableLayoutPanelParameters.Dock = DockStyle.Fill;
            tableLayoutPanelParameters.Location = new Point(3, 279);
            tableLayoutPanelParameters.Name = "tableLayoutPanelParameters";
            tableLayoutPanelParameters.RowCount = 1;
            tableLayoutPanelParameters.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanelParameters.Size = new Size(644, 271);
            tableLayoutPanelParameters.TabIndex = 1;
            // 
            // groupBoxSystemParameters
            // 
            groupBoxSystemParameters.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            groupBoxSystemParameters.Controls.Add(tableLayoutPanelSystemParameters);
            groupBoxSystemParameters.Location = new Point(3, 3);
            groupBoxSystemParameters.Name = "groupBoxSystemParameters";
            groupBoxSystemParameters.Size = new Size(335, 265);
            groupBoxSystemParameters.TabIndex = 0;
            groupBoxSystemParameters.TabStop = false;
            groupBoxSystemParameters.Text = "System Parameters";
            // 
            // tableLayoutPanelSystemParameters
            // 
            tableLayoutPanelSystemParameters.ColumnCount = 3;
            tableLayoutPanelSystemParameters.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelSystemParameters.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 70F));
            tableLayoutPanelSystemParameters.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelSystemParameters.Controls.Add(textBoxKocCE, 1, 5);
            tableLayoutPanelSystemParameters.Controls.Add(textBoxOrganicCarbonPercent, 1, 4);
            tableLayoutPanelSystemParameters.Controls.Add(textBoxPoreWaterVol, 1, 3);
            tableLayoutPanelSystemParameters.Controls.Add(textBoxWaterColVol, 1, 2);
            tableLayoutPanelSystemParameters.Controls.Add(textBoxVRatio, 1, 1);
            tableLayoutPanelSystemParameters.Controls.Add(labelKocCEShort, 0, 5);
            tableLayoutPanelSystemParameters.Controls.Add(labelOrganicCarbonPercentShort, 0, 4);
            tableLayoutPanelSystemParameters.Controls.Add(labelPoreWaterVolShort, 0, 3);
            tableLayoutPanelSystemParameters.Controls.Add(labelWaterColVolShort, 0, 2);
            tableLayoutPanelSystemParameters.Controls.Add(labelRatioShort, 0, 1);
            tableLayoutPanelSystemParameters.Controls.Add(labelSedMassLong, 2, 0);
            tableLayoutPanelSystemParameters.Controls.Add(labelRatioLong, 2, 1);
            tableLayoutPanelSystemParameters.Controls.Add(labelWaterColVolLong, 2, 2);
            tableLayoutPanelSystemParameters.Controls.Add(labelPoreWaterVolLong, 2, 3);
            tableLayoutPanelSystemParameters.Controls.Add(labelOrganicCarbonPercentLong, 2, 4);
            tableLayoutPanelSystemParameters.Controls.Add(labelKocCELong, 2, 5);
            tableLayoutPanelSystemParameters.Controls.Add(labelSedMassShort, 0, 0);
            tableLayoutPanelSystemParameters.Controls.Add(textBoxSedMass, 1, 0);
            tableLayoutPanelSystemParameters.Dock = DockStyle.Fill;
            tableLayoutPanelSystemParameters.Location = new Point(3, 19);
            tableLayoutPanelSystemParameters.MinimumSize = new Size(50, 0);
            tableLayoutPanelSystemParameters.Name = "tableLayoutPanelSystemParameters";
            tableLayoutPanelSystemParameters.RowCount = 7;
            tableLayoutPanelSystemParameters.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanelSystemParameters.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanelSystemParameters.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanelSystemParameters.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanelSystemParameters.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanelSystemParameters.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanelSystemParameters.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanelSystemParameters.Size = new Size(329, 243);
            tableLayoutPanelSystemParameters.TabIndex = 0;
            // 
            // textBoxKocCE
            // 
            textBoxKocCE.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            textBoxKocCE.Location = new Point(66, 153);
            textBoxKocCE.Name = "textBoxKocCE";
            textBoxKocCE.Size = new Size(64, 23);
            textBoxKocCE.TabIndex = 20;
            // 
            // textBoxOrganicCarbonPercent
            // 
            textBoxOrganicCarbonPercent.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            textBoxOrganicCarbonPercent.Location = new Point(66, 123);
            textBoxOrganicCarbonPercent.Name = "textBoxOrganicCarbonPercent";
            textBoxOrganicCarbonPercent.Size = new Size(64, 23);
            textBoxOrganicCarbonPercent.TabIndex = 17;
            // 
            // textBoxPoreWaterVol
            // 
            textBoxPoreWaterVol.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            textBoxPoreWaterVol.Location = new Point(66, 93);
            textBoxPoreWaterVol.Name = "textBoxPoreWaterVol";
            textBoxPoreWaterVol.Size = new Size(64, 23);
            textBoxPoreWaterVol.TabIndex = 14;
            textBoxPoreWaterVol.MouseHover += TextBoxPoreWaterVol_MouseHover;
            // 
            // textBoxWaterColVol
            // 
            textBoxWaterColVol.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            textBoxWaterColVol.Location = new Point(66, 63);
            textBoxWaterColVol.Name = "textBoxWaterColVol";
            textBoxWaterColVol.Size = new Size(64, 23);
            textBoxWaterColVol.TabIndex = 11;
            // 
            // textBoxVRatio
            // 
            textBoxVRatio.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            textBoxVRatio.Location = new Point(66, 33);
            textBoxVRatio.Name = "textBoxVRatio";
            textBoxVRatio.Size = new Size(64, 23);
            textBoxVRatio.TabIndex = 8;
            // 
            // labelKocCEShort
            // 
            labelKocCEShort.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelKocCEShort.BackColor = Color.Transparent;
            labelKocCEShort.BaseText = "K";
            labelKocCEShort.BaseText2 = null;
            labelKocCEShort.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            labelKocCEShort.Location = new Point(3, 153);
            labelKocCEShort.Name = "labelKocCEShort";
            labelKocCEShort.Padding = new Padding(3, 0, 3, 0);
            labelKocCEShort.SeparatorText = null;
            labelKocCEShort.Size = new Size(57, 24);
            labelKocCEShort.SubscriptText = "oc";
            labelKocCEShort.SubscriptText2 = null;
            labelKocCEShort.TabIndex = 19;
            labelKocCEShort.TabStop = false;
            labelKocCEShort.Text = "K";
            labelKocCEShort.TextAlign = ContentAlignment.MiddleRight;
            labelKocCEShort.UseMnemonic = false;
            // 
            // labelOrganicCarbonPercentShort
            // 
            labelOrganicCarbonPercentShort.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelOrganicCarbonPercentShort.AutoSize = true;
            labelOrganicCarbonPercentShort.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            labelOrganicCarbonPercentShort.Location = new Point(3, 120);
            labelOrganicCarbonPercentShort.Name = "labelOrganicCarbonPercentShort";
            labelOrganicCarbonPercentShort.Size = new Size(57, 30);
            labelOrganicCarbonPercentShort.TabIndex = 16;
            labelOrganicCarbonPercentShort.Text = "OC";
            labelOrganicCarbonPercentShort.TextAlign = ContentAlignment.MiddleRight;
            // 
            // labelPoreWaterVolShort
            // 
            labelPoreWaterVolShort.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelPoreWaterVolShort.BackColor = Color.Transparent;
            labelPoreWaterVolShort.BaseText = "V";
            labelPoreWaterVolShort.BaseText2 = null;
            labelPoreWaterVolShort.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            labelPoreWaterVolShort.Location = new Point(3, 93);
            labelPoreWaterVolShort.Name = "labelPoreWaterVolShort";
            labelPoreWaterVolShort.Padding = new Padding(3, 0, 3, 0);
            labelPoreWaterVolShort.SeparatorText = null;
            labelPoreWaterVolShort.Size = new Size(57, 24);
            labelPoreWaterVolShort.SubscriptText = "pw";
            labelPoreWaterVolShort.SubscriptText2 = null;
            labelPoreWaterVolShort.TabIndex = 13;
            labelPoreWaterVolShort.TabStop = false;
            labelPoreWaterVolShort.Text = "V";
            labelPoreWaterVolShort.TextAlign = ContentAlignment.MiddleRight;
            labelPoreWaterVolShort.UseMnemonic = false;
            // 
            // labelWaterColVolShort
            // 
            labelWaterColVolShort.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelWaterColVolShort.BackColor = Color.Transparent;
            labelWaterColVolShort.BaseText = "V";
            labelWaterColVolShort.BaseText2 = null;
            labelWaterColVolShort.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            labelWaterColVolShort.Location = new Point(3, 63);
            labelWaterColVolShort.Name = "labelWaterColVolShort";
            labelWaterColVolShort.Padding = new Padding(3, 0, 3, 0);
            labelWaterColVolShort.SeparatorText = null;
            labelWaterColVolShort.Size = new Size(57, 24);
            labelWaterColVolShort.SubscriptText = "wc";
            labelWaterColVolShort.SubscriptText2 = null;
            labelWaterColVolShort.TabIndex = 10;
            labelWaterColVolShort.TabStop = false;
            labelWaterColVolShort.Text = "V";
            labelWaterColVolShort.TextAlign = ContentAlignment.MiddleRight;
            labelWaterColVolShort.UseMnemonic = false;
            // 
            // labelRatioShort
            // 
            labelRatioShort.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelRatioShort.BackColor = Color.Transparent;
            labelRatioShort.BaseText = "V";
            labelRatioShort.BaseText2 = "V";
            labelRatioShort.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            labelRatioShort.Location = new Point(3, 33);
            labelRatioShort.Name = "labelRatioShort";
            labelRatioShort.Padding = new Padding(3, 0, 3, 0);
            labelRatioShort.SeparatorText = "/";
            labelRatioShort.Size = new Size(57, 24);
            labelRatioShort.SubscriptText = "wc";
            labelRatioShort.SubscriptText2 = "sed";
            labelRatioShort.TabIndex = 7;
            labelRatioShort.TabStop = false;
            labelRatioShort.Text = "V";
            labelRatioShort.TextAlign = ContentAlignment.MiddleRight;
            labelRatioShort.UseMnemonic = false;
            // 
            // labelSedMassLong
            // 
            labelSedMassLong.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelSedMassLong.AutoSize = true;
            labelSedMassLong.Location = new Point(138, 0);
            labelSedMassLong.Margin = new Padding(5, 0, 3, 0);
            labelSedMassLong.Name = "labelSedMassLong";
            labelSedMassLong.Size = new Size(188, 30);
            labelSedMassLong.TabIndex = 4;
            labelSedMassLong.Text = "&Sediment Mass (g)";
            labelSedMassLong.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelRatioLong
            // 
            labelRatioLong.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelRatioLong.AutoSize = true;
            labelRatioLong.Location = new Point(138, 30);
            labelRatioLong.Margin = new Padding(5, 0, 3, 0);
            labelRatioLong.Name = "labelRatioLong";
            labelRatioLong.Size = new Size(188, 30);
            labelRatioLong.TabIndex = 7;
            labelRatioLong.Text = "&Ratio";
            labelRatioLong.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelWaterColVolLong
            // 
            labelWaterColVolLong.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelWaterColVolLong.AutoSize = true;
            labelWaterColVolLong.Location = new Point(138, 60);
            labelWaterColVolLong.Margin = new Padding(5, 0, 3, 0);
            labelWaterColVolLong.Name = "labelWaterColVolLong";
            labelWaterColVolLong.Size = new Size(188, 30);
            labelWaterColVolLong.TabIndex = 10;
            labelWaterColVolLong.Text = "&Water Column Volume (mL)";
            labelWaterColVolLong.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelPoreWaterVolLong
            // 
            labelPoreWaterVolLong.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelPoreWaterVolLong.AutoSize = true;
            labelPoreWaterVolLong.Location = new Point(138, 90);
            labelPoreWaterVolLong.Margin = new Padding(5, 0, 3, 0);
            labelPoreWaterVolLong.Name = "labelPoreWaterVolLong";
            labelPoreWaterVolLong.Size = new Size(188, 30);
            labelPoreWaterVolLong.TabIndex = 13;
            labelPoreWaterVolLong.Text = "&Pore Water Volume (mL)";
            labelPoreWaterVolLong.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelOrganicCarbonPercentLong
            // 
            labelOrganicCarbonPercentLong.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelOrganicCarbonPercentLong.AutoSize = true;
            labelOrganicCarbonPercentLong.Location = new Point(138, 120);
            labelOrganicCarbonPercentLong.Margin = new Padding(5, 0, 3, 0);
            labelOrganicCarbonPercentLong.Name = "labelOrganicCarbonPercentLong";
            labelOrganicCarbonPercentLong.Size = new Size(188, 30);
            labelOrganicCarbonPercentLong.TabIndex = 16;
            labelOrganicCarbonPercentLong.Text = "&Organic Carbon %";
            labelOrganicCarbonPercentLong.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelKocCELong
            // 
            labelKocCELong.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelKocCELong.AutoSize = true;
            labelKocCELong.Location = new Point(138, 150);
            labelKocCELong.Margin = new Padding(5, 0, 3, 0);
            labelKocCELong.Name = "labelKocCELong";
            labelKocCELong.Size = new Size(188, 30);
            labelKocCELong.TabIndex = 19;
            labelKocCELong.Text = "Sorp&tion Coefficient (mL/g)";
            labelKocCELong.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelSedMassShort
            // 
            labelSedMassShort.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelSedMassShort.AutoSize = true;
            labelSedMassShort.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            labelSedMassShort.Location = new Point(3, 0);
            labelSedMassShort.Name = "labelSedMassShort";
            labelSedMassShort.Size = new Size(57, 30);
            labelSedMassShort.TabIndex = 4;
            labelSedMassShort.Text = "G";
            labelSedMassShort.TextAlign = ContentAlignment.MiddleRight;
            // 
            // textBoxSedMass
            // 
            textBoxSedMass.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            textBoxSedMass.Location = new Point(66, 3);
            textBoxSedMass.Name = "textBoxSedMass";
            textBoxSedMass.Size = new Size(64, 23);
            textBoxSedMass.TabIndex = 5;
            // 
            // groupBoxCalculatedSystemParameters
            // 
            groupBoxCalculatedSystemParameters.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            groupBoxCalculatedSystemParameters.Controls.Add(tableLayoutPanelCalculatedSystemParameters);
            groupBoxCalculatedSystemParameters.Location = new Point(344, 3);
            groupBoxCalculatedSystemParameters.Name = "groupBoxCalculatedSystemParameters";
            groupBoxCalculatedSystemParameters.Size = new Size(297, 265);
            groupBoxCalculatedSystemParameters.TabIndex = 1;
            groupBoxCalculatedSystemParameters.TabStop = false;
            groupBoxCalculatedSystemParameters.Text = "Calculated System Parameters";
            // 
            // tableLayoutPanelCalculatedSystemParameters
            // 
            tableLayoutPanelCalculatedSystemParameters.ColumnCount = 3;
            tableLayoutPanelCalculatedSystemParameters.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelCalculatedSystemParameters.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 70F));
            tableLayoutPanelCalculatedSystemParameters.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelCalculatedSystemParameters.Controls.Add(labelBetaLong, 2, 4);
            tableLayoutPanelCalculatedSystemParameters.Controls.Add(labelBetaValue, 1, 4);
            tableLayoutPanelCalculatedSystemParameters.Controls.Add(labelBetaShort, 0, 4);
            tableLayoutPanelCalculatedSystemParameters.Controls.Add(labelKdCEShort, 0, 3);
            tableLayoutPanelCalculatedSystemParameters.Controls.Add(labelVolWaterContentShort, 0, 2);
            tableLayoutPanelCalculatedSystemParameters.Controls.Add(labelDryBulkDensityShort, 0, 1);
            tableLayoutPanelCalculatedSystemParameters.Controls.Add(labelSedVolShort, 0, 0);
            tableLayoutPanelCalculatedSystemParameters.Controls.Add(labelSedVolLong, 2, 0);
            tableLayoutPanelCalculatedSystemParameters.Controls.Add(labelDryBulkDensityLong, 2, 1);
            tableLayoutPanelCalculatedSystemParameters.Controls.Add(labelVolWaterContentLong, 2, 2);
            tableLayoutPanelCalculatedSystemParameters.Controls.Add(labelKdCELong, 2, 3);
            tableLayoutPanelCalculatedSystemParameters.Controls.Add(labelSedVolValue, 1, 0);
            tableLayoutPanelCalculatedSystemParameters.Controls.Add(labelDryBulkDensityValue, 1, 1);
            tableLayoutPanelCalculatedSystemParameters.Controls.Add(labelVolWaterContentValue, 1, 2);
            tableLayoutPanelCalculatedSystemParameters.Controls.Add(labelKdCEValue, 1, 3);
            tableLayoutPanelCalculatedSystemParameters.Dock = DockStyle.Fill;
            tableLayoutPanelCalculatedSystemParameters.Location = new Point(3, 19);
            tableLayoutPanelCalculatedSystemParameters.Name = "tableLayoutPanelCalculatedSystemParameters";
            tableLayoutPanelCalculatedSystemParameters.RowCount = 6;
            tableLayoutPanelCalculatedSystemParameters.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanelCalculatedSystemParameters.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanelCalculatedSystemParameters.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanelCalculatedSystemParameters.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanelCalculatedSystemParameters.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanelCalculatedSystemParameters.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanelCalculatedSystemParameters.Size = new Size(291, 243);
            tableLayoutPanelCalculatedSystemParameters.TabIndex = 0;
            // 
            // labelBetaLong
            // 
            labelBetaLong.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelBetaLong.AutoSize = true;
            labelBetaLong.Location = new Point(111, 120);
            labelBetaLong.Margin = new Padding(5, 0, 3, 0);
            labelBetaLong.Name = "labelBetaLong";
            labelBetaLong.Size = new Size(177, 30);
            labelBetaLong.TabIndex = 36;
            labelBetaLong.Text = "Modified model alpha ratio";
            labelBetaLong.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelBetaValue
            // 
            labelBetaValue.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelBetaValue.AutoSize = true;
            labelBetaValue.Location = new Point(39, 120);
            labelBetaValue.Name = "labelBetaValue";
            labelBetaValue.Size = new Size(64, 30);
            labelBetaValue.TabIndex = 35;
            labelBetaValue.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelBetaShort
            // 
            labelBetaShort.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelBetaShort.AutoSize = true;
            labelBetaShort.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            labelBetaShort.Location = new Point(3, 120);
            labelBetaShort.Name = "labelBetaShort";
            labelBetaShort.Size = new Size(30, 30);
            labelBetaShort.TabIndex = 34;
            labelBetaShort.Text = "β";
            labelBetaShort.TextAlign = ContentAlignment.MiddleRight;
            // 
            // labelKdCEShort
            // 
            labelKdCEShort.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelKdCEShort.BackColor = Color.Transparent;
            labelKdCEShort.BaseText = "K";
            labelKdCEShort.BaseText2 = null;
            labelKdCEShort.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            labelKdCEShort.Location = new Point(3, 93);
            labelKdCEShort.Name = "labelKdCEShort";
            labelKdCEShort.Padding = new Padding(3, 0, 3, 0);
            labelKdCEShort.SeparatorText = null;
            labelKdCEShort.Size = new Size(30, 24);
            labelKdCEShort.SubscriptText = "d";
            labelKdCEShort.SubscriptText2 = null;
            labelKdCEShort.TabIndex = 31;
            labelKdCEShort.TabStop = false;
            labelKdCEShort.Text = "K";
            labelKdCEShort.TextAlign = ContentAlignment.MiddleRight;
            labelKdCEShort.UseMnemonic = false;
            // 
            // labelVolWaterContentShort
            // 
            labelVolWaterContentShort.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelVolWaterContentShort.AutoSize = true;
            labelVolWaterContentShort.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            labelVolWaterContentShort.Location = new Point(3, 60);
            labelVolWaterContentShort.Name = "labelVolWaterContentShort";
            labelVolWaterContentShort.Size = new Size(30, 30);
            labelVolWaterContentShort.TabIndex = 28;
            labelVolWaterContentShort.Text = "θ";
            labelVolWaterContentShort.TextAlign = ContentAlignment.MiddleRight;
            // 
            // labelDryBulkDensityShort
            // 
            labelDryBulkDensityShort.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelDryBulkDensityShort.AutoSize = true;
            labelDryBulkDensityShort.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            labelDryBulkDensityShort.Location = new Point(3, 30);
            labelDryBulkDensityShort.Name = "labelDryBulkDensityShort";
            labelDryBulkDensityShort.Size = new Size(30, 30);
            labelDryBulkDensityShort.TabIndex = 25;
            labelDryBulkDensityShort.Text = "ρ";
            labelDryBulkDensityShort.TextAlign = ContentAlignment.MiddleRight;
            // 
            // labelSedVolShort
            // 
            labelSedVolShort.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelSedVolShort.BackColor = Color.Transparent;
            labelSedVolShort.BaseText = "V";
            labelSedVolShort.BaseText2 = null;
            labelSedVolShort.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            labelSedVolShort.Location = new Point(3, 3);
            labelSedVolShort.Name = "labelSedVolShort";
            labelSedVolShort.Padding = new Padding(3, 0, 3, 0);
            labelSedVolShort.SeparatorText = null;
            labelSedVolShort.Size = new Size(30, 24);
            labelSedVolShort.SubscriptText = "sed";
            labelSedVolShort.SubscriptText2 = null;
            labelSedVolShort.TabIndex = 22;
            labelSedVolShort.TabStop = false;
            labelSedVolShort.Text = "V";
            labelSedVolShort.TextAlign = ContentAlignment.MiddleRight;
            labelSedVolShort.UseMnemonic = false;
            // 
            // labelSedVolLong
            // 
            labelSedVolLong.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelSedVolLong.AutoSize = true;
            labelSedVolLong.Location = new Point(111, 0);
            labelSedVolLong.Margin = new Padding(5, 0, 3, 0);
            labelSedVolLong.Name = "labelSedVolLong";
            labelSedVolLong.Size = new Size(177, 30);
            labelSedVolLong.TabIndex = 24;
            labelSedVolLong.Text = "Sediment Volume (mL)";
            labelSedVolLong.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelDryBulkDensityLong
            // 
            labelDryBulkDensityLong.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelDryBulkDensityLong.AutoSize = true;
            labelDryBulkDensityLong.Location = new Point(111, 30);
            labelDryBulkDensityLong.Margin = new Padding(5, 0, 3, 0);
            labelDryBulkDensityLong.Name = "labelDryBulkDensityLong";
            labelDryBulkDensityLong.Size = new Size(177, 30);
            labelDryBulkDensityLong.TabIndex = 27;
            labelDryBulkDensityLong.Text = "Dry Bulk Density (g/mL)";
            labelDryBulkDensityLong.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelVolWaterContentLong
            // 
            labelVolWaterContentLong.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelVolWaterContentLong.AutoSize = true;
            labelVolWaterContentLong.Location = new Point(111, 60);
            labelVolWaterContentLong.Margin = new Padding(5, 0, 3, 0);
            labelVolWaterContentLong.Name = "labelVolWaterContentLong";
            labelVolWaterContentLong.Size = new Size(177, 30);
            labelVolWaterContentLong.TabIndex = 30;
            labelVolWaterContentLong.Text = "Volumetric Water Content";
            labelVolWaterContentLong.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelKdCELong
            // 
            labelKdCELong.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelKdCELong.AutoSize = true;
            labelKdCELong.Location = new Point(111, 90);
            labelKdCELong.Margin = new Padding(5, 0, 3, 0);
            labelKdCELong.Name = "labelKdCELong";
            labelKdCELong.Size = new Size(177, 30);
            labelKdCELong.TabIndex = 33;
            labelKdCELong.Text = "Sorption Coefficient (mL/g)";
            labelKdCELong.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelSedVolValue
            // 
            labelSedVolValue.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelSedVolValue.AutoSize = true;
            labelSedVolValue.Location = new Point(39, 0);
            labelSedVolValue.Name = "labelSedVolValue";
            labelSedVolValue.Size = new Size(64, 30);
            labelSedVolValue.TabIndex = 23;
            labelSedVolValue.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelDryBulkDensityValue
            // 
            labelDryBulkDensityValue.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelDryBulkDensityValue.AutoSize = true;
            labelDryBulkDensityValue.Location = new Point(39, 30);
            labelDryBulkDensityValue.Name = "labelDryBulkDensityValue";
            labelDryBulkDensityValue.Size = new Size(64, 30);
            labelDryBulkDensityValue.TabIndex = 26;
            labelDryBulkDensityValue.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelVolWaterContentValue
            // 
            labelVolWaterContentValue.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelVolWaterContentValue.AutoSize = true;
            labelVolWaterContentValue.Location = new Point(39, 60);
            labelVolWaterContentValue.Name = "labelVolWaterContentValue";
            labelVolWaterContentValue.Size = new Size(64, 30);
            labelVolWaterContentValue.TabIndex = 29;
            labelVolWaterContentValue.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelKdCEValue
            // 
            labelKdCEValue.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            labelKdCEValue.AutoSize = true;
            labelKdCEValue.Location = new Point(39, 90);
            labelKdCEValue.Name = "labelKdCEValue";
            labelKdCEValue.Size = new Size(64, 30);
            labelKdCEValue.TabIndex = 32;
            labelKdCEValue.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // PiiParametersControl
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanelOuter);
            Name = "PiiParametersControl";
            Size = new Size(650, 553);
            tableLayoutPanelOuter.ResumeLayout(false);
            groupBoxOptimisedParameters.ResumeLayout(false);
            tableLayoutPanelOptimisedParameters.ResumeLayout(false);
            tableLayoutPanelOptimisedParameters.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)rescalingDataGridViewOptimisedParameters).EndInit();
            tableLayoutPanelParameters.ResumeLayout(false);
            groupBoxSystemParameters.ResumeLayout(false);
            tableLayoutPanelSystemParameters.ResumeLayout(false);
            tableLayoutPanelSystemParameters.PerformLayout();
            groupBoxCalculatedSystemParameters.ResumeLayout(false);
            tableLayoutPanelCalculatedSystemParameters.ResumeLayout(false);
            tableLayoutPanelCalculatedSystemParameters.PerformLayout();
            ResumeLayout(false);

        #endregion
        }

        private TableLayoutPanel tableLayoutPanelOuter;
        private GroupBox groupBoxOptimisedParameters;
        private TableLayoutPanel tableLayoutPanelParameters;
        private GroupBox groupBoxSystemParameters;
        private GroupBox groupBoxCalculatedSystemParameters;
        private TableLayoutPanel tableLayoutPanelOptimisedParameters;
        private RescalingDataGridView rescalingDataGridViewOptimisedParameters;
        private TableLayoutPanel tableLayoutPanelCalculatedSystemParameters;
        private TableLayoutPanel tableLayoutPanelSystemParameters;
        private Label labelSedMassLong;
        private Label labelRatioLong;
        private Label labelWaterColVolLong;
        private Label labelPoreWaterVolLong;
        private Label labelOrganicCarbonPercentLong;
        private Label labelKocCELong;
        private Label labelSedVolLong;
        private Label labelDryBulkDensityLong;
        private Label labelVolWaterContentLong;
        private Label labelKdCELong;
        private Label labelParamModel;
        private ComboBox comboBoxParamModel;
        private SubscriptLabel labelKocCEShort;
        private Label labelOrganicCarbonPercentShort;
        private SubscriptLabel labelPoreWaterVolShort;
        private SubscriptLabel labelWaterColVolShort;
        private SubscriptLabel labelRatioShort;
        private Label labelSedMassShort;
        private Label labelDryBulkDensityShort;
        private SubscriptLabel labelSedVolShort;
        private SubscriptLabel labelKdCEShort;
        private Label labelVolWaterContentShort;
        private TextBox textBoxVRatio;
        private TextBox textBoxSedMass;
        private TextBox textBoxKocCE;
        private TextBox textBoxOrganicCarbonPercent;
        private TextBox textBoxPoreWaterVol;
        private TextBox textBoxWaterColVol;
        private Label labelSedVolValue;
        private Label labelDryBulkDensityValue;
        private Label labelVolWaterContentValue;
        private Label labelKdCEValue;
        private Label labelBetaLong;
        private Label labelBetaValue;
        private Label labelBetaShort;
    }
}
