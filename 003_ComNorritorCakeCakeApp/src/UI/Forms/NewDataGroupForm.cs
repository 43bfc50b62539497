using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Com.Norritor.Cake.CakeApp.Model;
using Com.Norritor.Cake.CakeApp.UI.Controls;

namespace Com.Norritor.Cake.CakeApp.UI.Forms;

public partial class NewDataGroupForm : Form
{
	private IEnumerable<int> CheckedDataSetIndices => dataSetSelector.CheckedIndices.Cast<int>();
	/// <summary>
	/// Indices map back through dataSets, which relies on Items having been filled from dataSets in
	/// the same order.
	/// </summary>
	public IEnumerable<DataSet> CheckedDataSets => CheckedDataSetIndices.Select(x => dataSets.ElementAt(x));
	public bool AddWithEmptyDataSet => emptyDataSetButton.Checked;

	private IEnumerable<DataSet> dataSets;
	private DataModel model;

	public NewDataGroupForm() => InitializeComponent();

	public DialogResult ShowDialog(Form owner, DataModel model)
	{
		dataSets = model.Data;
		this.model = model;
		dataSetSelector.Items.Clear();
		foreach (DataSet dataSet in dataSets)
			dataSetSelector.Items.Add(dataSet);
		emptyDataSetButton.Checked = false;
		createDataGroupButton.Enabled = false;
		// With nothing checked, this clears disabled indices left over from an earlier showing.
		SetCheckBoxesDisabled();
		return base.ShowDialog(owner);
	}

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null)) {
			components.Dispose();
			dataSetSelectorListBoxToolTip?.Dispose();
		}
		base.Dispose(disposing);
	}

	private void EmptyDataSetButton_CheckedChanged(object sender, EventArgs e)
	{
		bool emptyDataSetChecked = emptyDataSetButton.Checked;
		// The checked indices are copied first, as Mono's collection changes with each uncheck.
		if (emptyDataSetChecked) {
			foreach (int i in CheckedDataSetIndices.ToList()) {
				dataSetSelector.SetItemCheckState(i, CheckState.Unchecked);
			}
		}
		// Unchecking items raises ItemCheck, which clears this box while any item is still
		// checked, so the user's choice is put back here.
		emptyDataSetButton.Checked = emptyDataSetChecked;
		createDataGroupButton.Enabled = emptyDataSetButton.Checked;
	}

	private void DataSetSelector_ItemCheck(object sender, ItemCheckEventArgs e)
	{
		// If the item is one of the disabled indices, don't to anything
		if (dataSetSelector.DisabledIndices.Contains(e.Index)) return;

		// Override the checked-state setting code.
		// This allows us to refuse to check it if it's disabled.
		var listBox = (CheckedListBox)sender;
		// SetItemCheckState raises ItemCheck again, so the handler is detached while applying the
		// state to avoid recursing into itself.
		listBox.ItemCheck -= DataSetSelector_ItemCheck;
		listBox.SetItemCheckState(e.Index, e.NewValue);
		listBox.ItemCheck += DataSetSelector_ItemCheck;

		// Runs after the new state is applied, so the disabled set is computed from the current
		// checked items.
		SetCheckBoxesDisabled();
		if (dataSetSelector.CheckedItems.Count > 0) {
			emptyDataSetButton.Checked = false;
		}
		createDataGroupButton.Enabled = dataSetSelector.CheckedItems.Count > 0 || emptyDataSetButton.Checked;
	}

	private void SetCheckBoxesDisabled()
	{
		if (dataSetSelector.CheckedItems.Count == 0)
		{
			// If none are checked, we need to clear the list and we're done
			dataSetSelector.DisabledIndices.Clear();
			// Redraws the list so items that were disabled are shown as enabled again.
			dataSetSelector.Refresh();
			return;
		}

		// All checked data sets must belong to the same data group
		DataGroup groupToMatch = dataSetSelector.CheckedItems
			.Cast<DataSet>()
			.Select(x => model.DataGroupAssignments[x])
			.Distinct()
			.Single();
		for (int i = 0; i < dataSetSelector.Items.Count; i++) {
			if (model.DataGroupAssignments[(DataSet)dataSetSelector.Items[i]] == groupToMatch) {
				dataSetSelector.DisabledIndices.Remove(i);
			} else {
				dataSetSelector.DisabledIndices.Add(i);
			}
		}
	}

	private ToolTip dataSetSelectorListBoxToolTip = new ToolTip() { InitialDelay = 0 };
	int dataSetSelectorHoveredIndex = 0;
	private void DataSetSelector_MouseMove(object sender, MouseEventArgs e)
	{
		int index = dataSetSelector.IndexFromPoint(e.Location);
		// IndexFromPoint gives -1 off any item. The tooltip is only reset when the hovered index
		// changes.
		if (dataSetSelectorHoveredIndex == index)
			return;
		
		dataSetSelectorHoveredIndex = index;
		if (dataSetSelectorHoveredIndex > -1)
		{
			string tooltip = null;
			if (dataSetSelector.DisabledIndices.Contains(dataSetSelectorHoveredIndex))
				tooltip = "All data sets for the new data group must come from the same existing data group.";
			if (tooltip != null) {
				// Toggling Active off and on makes the tooltip show the new text right away.
				dataSetSelectorListBoxToolTip.Active = false;
				dataSetSelectorListBoxToolTip.SetToolTip(dataSetSelector, tooltip);
				dataSetSelectorListBoxToolTip.Active = true;
			} else {
				dataSetSelectorListBoxToolTip.Active = false;
			}
		}

	}
}
