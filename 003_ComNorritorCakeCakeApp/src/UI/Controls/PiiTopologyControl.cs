#region using

using Com.Norritor.Cake.CakeApp.UI.Forms;
using Com.Norritor.Cake.CakeApp.Model;
using System.ComponentModel;

#endregion using

namespace Com.Norritor.Cake.CakeApp.UI.Controls
{
	/// <summary>
	/// Topology panel of a P-II water-sediment study. The study has a single parent, fitted in two
	/// phases: Parent_W (water column) and Parent_S (sediment). Each phase degrades to its own sink
	/// and exchanges with the other, so the topology is fixed; only the exported names of the two
	/// phases can be edited. The names are kept in the study's component name map under the phase
	/// keys, where the imports and the reports' topology image look them up.
	/// </summary>
	public class PiiTopologyControl : UserControl
	{
		#region

		public const string WaterCompartmentName = "Parent_W";

		public const string SedimentCompartmentName = "Parent_S";

		private MainForm parentForm = null!;

		private UiBindings bindings = null!;

		private DataModel model = null!;

		private BindingList<Compartment> compartmentMapping = null!;

		#endregion

		#region Constructors (1)

		public PiiTopologyControl()
		{
			InitializeComponent();

			dgvName.MaxInputLength = Compartment.MaxExportedNameLength;
		}

		#endregion Constructors

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				components?.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Methods

		/// <summary>
		/// Rebuilds the two phase compartments from the parent of the selected group's topology.
		/// When the names are not reset, the exported names are read back from the study's
		/// component name map.
		/// </summary>
		public void RefreshCompartmentDisplay(bool resetCompartmentNamesToDefault)
		{
			Compartment parent = model.GetTopology(parentForm.SelectedDataGroup).ParentCompartments[0];

			foreach (var display in new[] { waterDisplay, sedimentDisplay })
			{
				if (display.Compartment != null)
				{
					display.Compartment.PropertyChanged -= Compartment_PropertyChanged;
				}
			}

			// Both phases share the parent's water-sediment model; the sinks are part of that
			// model and always present.
			waterDisplay.Compartment = new Compartment(WaterCompartmentName, parent.Model);
			sedimentDisplay.Compartment = new Compartment(SedimentCompartmentName, parent.Model);

			compartmentMapping = new BindingList<Compartment>
			{
				waterDisplay.Compartment,
				sedimentDisplay.Compartment
			};

			foreach (var c in compartmentMapping)
			{
				if (!resetCompartmentNamesToDefault && model.ComponentNameMap.TryGetValue(c.Name, out string? exportedName))
				{
					c.ExportedName = exportedName;
				}

				c.PropertyChanged += Compartment_PropertyChanged;
			}

			topologyNameMapping.AutoGenerateColumns = false;
			topologyNameMapping.DataSource = compartmentMapping;

			waterDisplay.Invalidate();
			sedimentDisplay.Invalidate();
		}

		internal void Initialise(MainForm initParentForm, DataModel initModel, UiBindings initBindings, PiiParametersControl initParametersControl)
		{
			parentForm = initParentForm;
			model = initModel;
			bindings = initBindings;
			// The parameters panel needs no refresh from here: the water-sediment topology has no
			// sinks or links to toggle.
			_ = initParametersControl;

			RefreshCompartmentDisplay(resetCompartmentNamesToDefault: true);

			topologyNameMapping.DataBindings.Add("Enabled", bindings.DataPanelBindings, "Editable");

			// Opening a study replaces the name map, so the names are read back whenever the
			// study's file changes.
			bindings.FileBindings.PropertyChanged += (_, e) =>
			{
				if (e.PropertyName == nameof(bindings.FileBindings.Filename) && bindings.FileBindings.Filename != null)
				{
					RefreshCompartmentDisplay(false);
				}
			};
		}

		/// <summary>
		/// Records an edited name in the study's component name map and marks the study changed.
		/// </summary>
		private void Compartment_PropertyChanged(object? sender, PropertyChangedEventArgs e)
		{
			if (sender is Compartment compartment && e.PropertyName == nameof(Compartment.ExportedName))
			{
				model.ComponentNameMap[compartment.Name] = compartment.ExportedName;
				bindings.FileBindings.IsDirty = true;
			}
		}

		/// <summary>
		/// Names must stay unique and may not take the key of the other phase.
		/// </summary>
		private void TopologyNameMapping_CellValidating(object? sender, DataGridViewCellValidatingEventArgs e)
		{
			// Only the name column is editable.
			if (e.ColumnIndex == 0)
			{
				return;
			}

			var edited = compartmentMapping[e.RowIndex];
			string newName = Compartment.AdjustCompartmentName(e.FormattedValue?.ToString() ?? string.Empty).Trim();

			if (compartmentMapping.Where(c => c != edited).Any(c =>
				c.ExportedName.Equals(newName, StringComparison.InvariantCultureIgnoreCase) ||
				c.Name.Equals(newName, StringComparison.InvariantCultureIgnoreCase)))
			{
				TaskDialogPage dialog = new TaskDialogPage()
				{
					Text = "Compartment names must be unique.",
					Caption = "CAKE",
					Icon = TaskDialogIcon.Error
				};

				dialog.Buttons.Add(TaskDialogButton.OK);

				TaskDialog.ShowDialog(dialog, TaskDialogStartupLocation.CenterOwner);

				e.Cancel = true;
			}
		}

		#endregion

		#region Component Designer generated code

		private IContainer? components;
		private TableLayoutPanel layoutPanel;
		private Label topologyLabel;
		private Panel topologyPanel;
		private CompartmentDisplay waterDisplay;
		private CompartmentDisplay sedimentDisplay;
		private Label waterLabel;
		private Label sedimentLabel;
		private Label exchangeLabel;
		private Label namesInfoLabel;
		private RescalingDataGridView topologyNameMapping;
		private DataGridViewTextBoxColumn dgvKey;
		private DataGridViewTextBoxColumn dgvName;

		private void InitializeComponent()
		{
			components = new Container();
			layoutPanel = new TableLayoutPanel();
			topologyLabel = new Label();
			topologyPanel = new Panel();
			waterDisplay = new CompartmentDisplay();
			sedimentDisplay = new CompartmentDisplay();
			waterLabel = new Label();
			sedimentLabel = new Label();
			exchangeLabel = new Label();
			namesInfoLabel = new Label();
			topologyNameMapping = new RescalingDataGridView();
			dgvKey = new DataGridViewTextBoxColumn();
			dgvName = new DataGridViewTextBoxColumn();
			layoutPanel.SuspendLayout();
			topologyPanel.SuspendLayout();
			((ISupportInitialize)topologyNameMapping).BeginInit();
			SuspendLayout();
			// 
			// topologyLabel
			// 
			topologyLabel.AutoSize = true;
			topologyLabel.Dock = DockStyle.Bottom;
			topologyLabel.Font = new Font("Segoe UI Semibold", 8F, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point, 0);
			topologyLabel.Margin = new Padding(3, 0, 0, 0);
			topologyLabel.Name = "topologyLabel";
			topologyLabel.Padding = new Padding(20, 0, 0, 0);
			topologyLabel.TabIndex = 0;
			topologyLabel.Text = "&Topology (water-sediment)";
			// 
			// waterDisplay
			// 
			waterDisplay.Location = new Point(133, 10);
			waterDisplay.Name = "waterDisplay";
			waterDisplay.SinkLocation = SinkLocation.Right;
			waterDisplay.Size = new Size(120, 120);
			waterDisplay.TabIndex = 0;
			// 
			// sedimentDisplay
			// 
			sedimentDisplay.Location = new Point(133, 180);
			sedimentDisplay.Name = "sedimentDisplay";
			sedimentDisplay.SinkLocation = SinkLocation.Right;
			sedimentDisplay.Size = new Size(120, 120);
			sedimentDisplay.TabIndex = 1;
			// 
			// waterLabel
			// 
			waterLabel.AutoSize = true;
			waterLabel.ForeColor = SystemColors.GrayText;
			waterLabel.Location = new Point(20, 64);
			waterLabel.Name = "waterLabel";
			waterLabel.Text = "Water column";
			// 
			// sedimentLabel
			// 
			sedimentLabel.AutoSize = true;
			sedimentLabel.ForeColor = SystemColors.GrayText;
			sedimentLabel.Location = new Point(20, 234);
			sedimentLabel.Name = "sedimentLabel";
			sedimentLabel.Text = "Sediment";
			// 
			// exchangeLabel
			// 
			exchangeLabel.AutoSize = true;
			exchangeLabel.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Point, 0);
			exchangeLabel.Location = new Point(178, 135);
			exchangeLabel.Name = "exchangeLabel";
			exchangeLabel.Text = "\u21C5";
			// 
			// topologyPanel
			// 
			topologyPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			topologyPanel.BackColor = SystemColors.Control;
			topologyPanel.Controls.Add(waterDisplay);
			topologyPanel.Controls.Add(sedimentDisplay);
			topologyPanel.Controls.Add(waterLabel);
			topologyPanel.Controls.Add(sedimentLabel);
			topologyPanel.Controls.Add(exchangeLabel);
			topologyPanel.Margin = new Padding(3, 0, 3, 3);
			topologyPanel.Name = "topologyPanel";
			topologyPanel.Padding = new Padding(2);
			topologyPanel.TabIndex = 1;
			// 
			// namesInfoLabel
			// 
			namesInfoLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			namesInfoLabel.AutoSize = true;
			namesInfoLabel.ForeColor = SystemColors.GrayText;
			namesInfoLabel.Name = "namesInfoLabel";
			namesInfoLabel.Padding = new Padding(0, 0, 0, 5);
			namesInfoLabel.TabIndex = 2;
			namesInfoLabel.Text = "Names in reports are only updated when the fit is re-run.";
			namesInfoLabel.TextAlign = ContentAlignment.BottomLeft;
			// 
			// dgvKey
			// 
			dgvKey.DataPropertyName = "Name";
			dgvKey.HeaderText = "Key";
			dgvKey.MinimumWidth = 6;
			dgvKey.Name = "dgvKey";
			dgvKey.ReadOnly = true;
			dgvKey.Width = 70;
			// 
			// dgvName
			// 
			dgvName.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			dgvName.DataPropertyName = "ExportedName";
			dgvName.HeaderText = "Name";
			dgvName.MinimumWidth = 6;
			dgvName.Name = "dgvName";
			// 
			// topologyNameMapping
			// 
			topologyNameMapping.AllowUserToAddRows = false;
			topologyNameMapping.AllowUserToDeleteRows = false;
			topologyNameMapping.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			topologyNameMapping.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			topologyNameMapping.Columns.AddRange(new DataGridViewColumn[] { dgvKey, dgvName });
			topologyNameMapping.Name = "topologyNameMapping";
			topologyNameMapping.RowHeadersVisible = false;
			topologyNameMapping.TabIndex = 3;
			topologyNameMapping.CellValidating += TopologyNameMapping_CellValidating;
			// 
			// layoutPanel
			// 
			layoutPanel.ColumnCount = 1;
			layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			layoutPanel.Controls.Add(topologyLabel, 0, 0);
			layoutPanel.Controls.Add(topologyPanel, 0, 1);
			layoutPanel.Controls.Add(namesInfoLabel, 0, 2);
			layoutPanel.Controls.Add(topologyNameMapping, 0, 3);
			layoutPanel.Dock = DockStyle.Fill;
			layoutPanel.Name = "layoutPanel";
			layoutPanel.RowCount = 4;
			layoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			layoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			layoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 22F));
			layoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 90F));
			layoutPanel.TabIndex = 0;
			// 
			// PiiTopologyControl
			// 
			AutoScaleDimensions = new SizeF(6F, 12F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(layoutPanel);
			Font = new Font("Segoe UI", 7.2000003F, FontStyle.Regular, GraphicsUnit.Point, 0);
			Name = "PiiTopologyControl";
			Size = new Size(412, 500);
			layoutPanel.ResumeLayout(false);
			layoutPanel.PerformLayout();
			topologyPanel.ResumeLayout(false);
			topologyPanel.PerformLayout();
			((ISupportInitialize)topologyNameMapping).EndInit();
			ResumeLayout(false);
		}

		#endregion
	}
}
