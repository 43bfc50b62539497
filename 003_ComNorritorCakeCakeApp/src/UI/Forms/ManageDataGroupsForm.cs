/*
 * A modal dialog for managing data groups. One tab creates, renames and deletes groups, and the
 * other assigns each data sheet to exactly one group. Every change is written straight into the
 * DataPanelBindings passed to ShowDialog, and the owning MainForm is told to mark itself dirty and
 * refresh its group controls. Renaming happens in place through a TextBox laid over the selected
 * list item, and the assignment grid is rebuilt from the bindings on each tab switch. Before a
 * delete or a close, the dialog asks for confirmation when data sets would keep non-NaN
 * concentrations for compartments that the resulting topology lacks.
 */
using System.Windows.Forms.VisualStyles;

namespace Com.Norritor.Cake.CakeApp.UI.Forms;

public partial class ManageDataGroupsForm : Form
{
    /// <summary>
    /// Set only by the ShowDialog(Form, DataPanelBindings) overload, so the form must be opened
    /// through it before any handler runs.
    /// </summary>
    private DataBinding.DataPanelBindings dataPanelBindings = null!;
    private readonly System.Windows.Forms.ToolTip toolTip = new();
    /// <summary>
    /// One reusable editor that is attached to the list box when a rename starts; MaxLength caps
    /// typed names at 25 characters.
    /// </summary>
    private readonly TextBox renameTextBox;
    /// <summary>
    /// True while TryRenameDataGroup runs, so a LostFocus caused by the warning dialog or by hiding
    /// the box does not start a second rename attempt.
    /// </summary>
    private bool renameBeingHandled;
    /// <summary>
    /// Cast from the Form given to ShowDialog; passing any other form type throws
    /// InvalidCastException there.
    /// </summary>
    private MainForm owner = null!;
    /// <summary>
    /// Created once and reused, so its DontWarnAgain choice carries across every check made while
    /// this form exists.
    /// </summary>
    private readonly TopologyChangeWillDeleteDataForm topologyChangeWillDeleteDataForm;

    public ManageDataGroupsForm()
    {
        InitializeComponent();
        Icon = Program.Icon;

        renameTextBox = new TextBox() { MaxLength = 25 };
        renameTextBox.Hide();
        renameTextBox.KeyPress += EditOver;
        renameTextBox.LostFocus += FocusOver;
        renameTextBox.TextChanged += RenameTextChanged;

        topologyChangeWillDeleteDataForm = new TopologyChangeWillDeleteDataForm();
    }

    /// <summary>
    /// The tool tip, rename box and warning form are created outside InitializeComponent, so they
    /// are not in components and are disposed here by hand.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            components?.Dispose();
            topologyChangeWillDeleteDataForm?.Dispose();
            toolTip?.Dispose();
            renameTextBox?.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Loads the list and grid from the bindings before showing. It also resets the rename flag so
    /// a value left over from an earlier showing cannot block renames.
    /// </summary>
    public DialogResult ShowDialog(Form owner, DataBinding.DataPanelBindings dataPanelBindings)
    {
        this.dataPanelBindings = dataPanelBindings;
        this.owner = (MainForm)owner;
        RefreshDataGroupsList();
        RefreshDataSetAssignmentGridView();
        // Caps groups at five: with five groups, 5 < 5 is false and Create is disabled.
        createButton.Enabled = this.dataPanelBindings.DataGroups.Count < 5;
        manageDataGroupsTabControl.SelectedIndex = 0;
        
        renameBeingHandled = false;

        return ShowDialog(owner);
    }

    /// <summary>
    /// Keeps only the data sheet column, adds one checkbox column per group, then adds one row per
    /// data sheet with its assigned group's cell set to true. The other cells stay null and are
    /// painted unchecked.
    /// </summary>
    private void RefreshDataSetAssignmentGridView()
    {
        // Commits any open cell edit before the rows under it are cleared.
        if (dataSetAssignmentGridView.IsCurrentCellInEditMode) { dataSetAssignmentGridView.EndEdit(); }

        dataSetAssignmentGridView.Rows.Clear();
        // Columns are copied to an array first because removing them while enumerating Columns
        // would break the enumeration.
        var columns = new DataGridViewColumn[dataSetAssignmentGridView.Columns.Count];
        dataSetAssignmentGridView.Columns.CopyTo(columns, 0);

        foreach (var column in columns)
        {
            if (column is not null && column.Name != DataSetColumn.Name)
            {
                dataSetAssignmentGridView.Columns.Remove(column);
            }
        }

        foreach (var group in dataPanelBindings.DataGroups)
        {
            // The column name is the group's display name, and UpdateDataGroupAssignments finds
            // the group by that name, which is why renames must stay unique.
            var dataGroupColumn = new DataGridViewCheckBoxColumn { HeaderText = group.DisplayName, Name = group.DisplayName };
            dataGroupColumn.DefaultCellStyle.BackColor = group.ColorScheme.TableHighlightColor;

            dataSetAssignmentGridView.Columns.Add(dataGroupColumn);
        }

        foreach (var dataSheet in dataPanelBindings.DataGroupDictionary)
        {
            var rowIndex = dataSetAssignmentGridView.Rows.Add();
            // The cell holds the DataSet key itself; UpdateDataGroupAssignments casts it back to
            // Model.DataSet.
            dataSetAssignmentGridView.Rows[rowIndex].Cells[DataSetColumn.Name].Value = dataSheet.Key;
            dataSetAssignmentGridView.Rows[rowIndex].Cells[dataSheet.Value.DisplayName].Value = true;
        }
    }

    /// <summary>
    /// Rebinds the list and keeps the previous selection when it is still present. Otherwise, for
    /// example after that group was deleted, it falls back to the first item.
    /// </summary>
    private void RefreshDataGroupsList()
    {
        var dataGroup = (Model.DataGroup?)dataGroupsListBox.SelectedItem;
        dataGroupsListBox.DataSource = dataPanelBindings.DataGroups;

        if (dataGroup is not null && dataGroupsListBox.Items.Contains(dataGroup))
        {
            dataGroupsListBox.SelectedItem = dataGroup;
        }
        else
        {
            dataGroupsListBox.SelectedIndex = 0;
        }

        // Forces the owner-drawn items to repaint so the bold selection style follows the current
        // item.
        dataGroupsListBox.Refresh();
    }

    /// <summary>
    /// Places the editor 10 px inside the selected item's rectangle. With the 26 px item height,
    /// the box is 26 - 10 = 16 px tall. Its coordinates are relative to the list box because it is
    /// added to the list box's controls.
    /// </summary>
    private void DisplayRenameDataGroupTextBox()
    {
        var index = dataGroupsListBox.SelectedIndex;
        var bounds = dataGroupsListBox.GetItemRectangle(index);

        var selectedDataGroup = ((Model.DataGroup)dataGroupsListBox.Items[index]).ToString();

        renameTextBox.Location = new Point(bounds.X + 10, bounds.Y + 10);
        renameTextBox.Size = new Size(bounds.Width - 10, bounds.Height - 10);
        renameTextBox.Show();
        dataGroupsListBox.Controls.AddRange(new Control[] { renameTextBox });
        renameTextBox.Text = selectedDataGroup;
        renameTextBox.Focus();
        renameTextBox.SelectAll();
    }

    /// <summary>
    /// Leaving the editor commits the name just as Enter does.
    /// </summary>
    private void FocusOver(object? sender, EventArgs e)
    {
        if (renameBeingHandled) { return; }

        TryRenameDataGroup();
    }

    private void EditOver(object? sender, KeyPressEventArgs e)
    {
        if (renameBeingHandled) { return; }

        if (e.KeyChar is '\r')
        {
            TryRenameDataGroup();
        }
    }

    private void RenameTextChanged(object? sender, EventArgs e)
    {
        toolTip.RemoveAll();
    }

    /// <summary>
    /// On success the trimmed name is stored and the editor is hidden. On failure a warning is
    /// shown and the old name is restored and selected, leaving the editor open for another try.
    /// </summary>
    private void TryRenameDataGroup()
    {
        renameBeingHandled = true;

        var dataGroup = (Model.DataGroup)dataGroupsListBox.SelectedItem!;
        var (isValid, message) = IsNewGroupNameValid(renameTextBox.Text);

        if (isValid)
        {
            dataGroup.DisplayName = renameTextBox.Text.Trim();
            renameTextBox.Hide();
            RefreshDataGroupsList();
            owner.MakeDirty();
        }
        else
        {
            _ = TaskDialog.ShowDialog(this, new()
            {
                Text = message,
                Caption = "CAKE Warning",
                Icon = TaskDialogIcon.Warning,
                Buttons = { TaskDialogButton.OK }
            }, TaskDialogStartupLocation.CenterOwner);

            renameTextBox.Text = dataGroup.DisplayName;
            renameTextBox.SelectAll();
        }

        // Runs after both outcomes, so the main form always mirrors the current group names.
        owner.UpdateDataGroupUiControls();

        renameBeingHandled = false;
    }

    /// <summary>
    /// The duplicate check compares trimmed names against every group except the selected one, so
    /// keeping the same name is valid, and "Alpha " clashes with another group named "Alpha". The
    /// duplicate message takes priority over the blank one.
    /// </summary>
    private (bool IsValid, string Message) IsNewGroupNameValid(string name)
    {
        var selectedDataGroup = (Model.DataGroup?)dataGroupsListBox.SelectedItem;
        var isDuplicateName = dataGroupsListBox.Items.Cast<Model.DataGroup>().Where(x => x != selectedDataGroup).Any(x => x.DisplayName.Trim() == renameTextBox.Text.Trim());
        var isBlank = string.IsNullOrWhiteSpace(name);
        var isValid = !isDuplicateName && !isBlank;
        var message = isDuplicateName ? $"There is already a data group with the name \"{name}\"." :
                      isBlank ? "Data Group names must not be blank." : string.Empty;

        return (isValid, message);
    }

    /// <summary>
    /// Enter here, double-click, F2 and the Rename button all open the same in-place editor.
    /// </summary>
    private void DataGroupsListBox_KeyPress(object sender, KeyPressEventArgs e)
    {
        if (e.KeyChar is '\r')
        {
            DisplayRenameDataGroupTextBox();
        }
    }

    private void DataGroupsListBox_DoubleClick(object sender, EventArgs e)
    {
        DisplayRenameDataGroupTextBox();
    }

    private void DataGroupsListBox_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.KeyData is Keys.F2)
        {
            DisplayRenameDataGroupTextBox();
        }
    }

    private void RenameButton_Click(object sender, EventArgs e)
    {
        DisplayRenameDataGroupTextBox();
    }

    /// <summary>
    /// The group itself is created through the main form's dialog. Afterwards the list is rebound
    /// and the five-group cap is checked again.
    /// </summary>
    private void CreateButton_Click(object sender, EventArgs e)
    {
        owner.ActivateNewDataGroupDialog();
        owner.UpdateDataGroupUiControls();
        RefreshDataGroupsList();
        createButton.Enabled = dataPanelBindings.DataGroups.Count < 5;
    }

    private void DeleteButton_Click(object sender, EventArgs e)
    {
        var dataGroup = (Model.DataGroup)dataGroupsListBox.SelectedItem!;

        if (!CheckWhetherDataLossDueToDeletedGroupIsAcceptable(dataGroup))
        {
            return;
        }

        // Recorded before deletion so the main topology view can move to the list's new selection
        // if it was showing the deleted group.
        var isGroupSelected = dataPanelBindings.SelectedDataGroup == dataGroup;

        dataPanelBindings.DeleteDataGroup(dataGroup);
        createButton.Enabled = dataPanelBindings.DataGroups.Count < 5;

        if (dataPanelBindings.DataGroups.Any())
        {
            RefreshDataGroupsList();

            if (isGroupSelected)
            {
                owner.TopologyControl.UpdateUIAfterGroupSelected((Model.DataGroup)dataGroupsListBox.SelectedItem!);
            }
        }
        else
        {
            // When no groups remain, the dialog closes, which runs the FormClosing checks.
            Close();
        }

        owner.UpdateDataGroupUiControls();
        owner.MakeDirty();
    }

    /// <summary>
    /// Fills each item with its group's compartment fill colour and centres the name vertically.
    /// For example, a 19 px text height in a 26 px item gives an offset of 3.5, which
    /// Convert.ToInt32 rounds to 4. The selected item is drawn bold with a black outline.
    /// </summary>
    private void DataGroupsListBox_DrawItem(object sender, DrawItemEventArgs e)
    {
        // Skips drawing when there are no groups, since there is then no item to index.
        if (!dataPanelBindings.DataGroups.Any()) { return; }

        var dataGroup = (Model.DataGroup)dataGroupsListBox.Items[e.Index];
        var selectedDataGroup = (Model.DataGroup)dataGroupsListBox.SelectedItem!;
        var isSelected = dataGroup == selectedDataGroup;

        e.DrawBackground();

        var graphics = e.Graphics;
        using var brush = new SolidBrush(dataGroup.ColorScheme.CompartmentFillColor);
        using var font = new Font("Segoe UI", 10f, isSelected ? FontStyle.Bold : FontStyle.Regular);
        using var pen = new Pen(Brushes.Black);
        
        graphics.FillRectangle(brush, e.Bounds);
        var size = graphics.MeasureString(dataGroup.DisplayName, font);
        var point = new Point(e.Bounds.Location.X, Convert.ToInt32(e.Bounds.Location.Y + (e.Bounds.Height - size.Height) / 2));
        e.Graphics.DrawString(dataGroup.DisplayName, font, Brushes.Black, point);

        if (isSelected)
        {
            graphics.DrawRectangle(pen, e.Bounds);
        }

        e.DrawFocusRectangle();
    }

    /// <summary>
    /// Rebuilt on every tab switch so columns match groups that were just created, renamed or
    /// deleted.
    /// </summary>
    private void ManageDataGroupsTabControl_SelectedIndexChanged(object sender, EventArgs e)
    {
        RefreshDataSetAssignmentGridView();
    }

    // Below are quasi-radio buttons
    private void DataSetAssignmentGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
    {
        // Column 0 holds the sheet name and row -1 is the header, so only group cells are painted.
        // Each is drawn as a centred radio glyph, checked only when the value is true.
        if (e.ColumnIndex > 0 && e.RowIndex >= 0)
        {
            var checkBoxSize = RadioButtonRenderer.GetGlyphSize(e.Graphics!, RadioButtonState.CheckedNormal);
            RadioButtonState state;
            Point loc;
            loc = new Point(e.CellBounds.X + (e.CellBounds.Width - checkBoxSize.Width) / 2, e.CellBounds.Y + (e.CellBounds.Height - checkBoxSize.Height) / 2);
            state = e.Value is null || (bool)e.Value is false ? RadioButtonState.UncheckedNormal : RadioButtonState.CheckedNormal;
            e.PaintBackground(e.ClipBounds, true);
            RadioButtonRenderer.DrawRadioButton(e.Graphics!, loc, state);
            e.Paint(e.ClipBounds, DataGridViewPaintParts.Focus);
            e.Handled = true;
        }
    }

    /// <summary>
    /// This fires on the first click, before the edit is committed, so the reassignment takes
    /// effect immediately. Mono's check box cell never marks the cell dirty, so the click on the
    /// cell's content (CellContentClick) runs it too.
    /// </summary>
    private void Grid_CurrentCellDirtyStateChanged(object sender, EventArgs e)
    {
        UpdateDataGroupAssignments();
    }

    /// <summary>
    /// Makes the clicked group exclusive within its row by clearing every other group cell and
    /// setting the current one. It then records the assignment in the bindings. Single throws
    /// unless exactly one data set name and one group display name match.
    /// </summary>
    private void UpdateDataGroupAssignments()
    {
        int selectedRow = dataSetAssignmentGridView.CurrentCell.RowIndex;
        int selectedCol = dataSetAssignmentGridView.CurrentCell.ColumnIndex;

        // Clicks on the data sheet name column change nothing.
        if (selectedCol <= 0) { return; }

        foreach (DataGridViewCell cell in dataSetAssignmentGridView.Rows[selectedRow].Cells)
        {
            if (cell != dataSetAssignmentGridView.CurrentCell && cell.ColumnIndex > 0)
            {
                cell.Value = false;
            }
        }

        dataSetAssignmentGridView.CurrentCell.Value = true;

        var dataSet = dataPanelBindings.DataGroupDictionary.Keys.Single(x => x.Name == ((Model.DataSet)dataSetAssignmentGridView["DataSetColumn", selectedRow].Value).Name);
        var dataGroup = dataPanelBindings.DataGroups.Single(x => x.DisplayName == dataSetAssignmentGridView.Columns[selectedCol].Name);

        dataPanelBindings.DataGroupDictionary[dataSet] = dataGroup;

        owner.MakeDirty();
    }

    private void DataGroupsListBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        dataGroupsListBox.Refresh();
    }

    /// <summary>
    /// First asks about data loss across all data sets and cancels the close if that is declined.
    /// It then asks for confirmation when some groups have no data sheet assigned.
    /// </summary>
    private void ManageDataGroupsForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        // A deferred query; it is evaluated at Any(), after the data-loss check.
        var unusedDataGroups = dataPanelBindings.DataGroups.Where(x => !dataPanelBindings.DataGroupDictionary.ContainsValue(x));

        if (!CheckWhetherDataLossDueToGroupResssignmentsIsAcceptable())
        {
            e.Cancel = true;
            return;
        }

        if (unusedDataGroups.Any())
        {
            var message = $"Some data group(s) have been left empty by these changes and will be deleted. Proceed?";
            var result = TaskDialog.ShowDialog(this, new()
            {
                Text = message,
                Caption = "CAKE Warning",
                Icon = TaskDialogIcon.Warning,
                Buttons = { TaskDialogButton.Yes, TaskDialogButton.No }
            }, TaskDialogStartupLocation.CenterOwner);

            if (result == TaskDialogButton.No)
            {
                e.Cancel = true;
            }
        }

        dataPanelBindings.RemoveHiddenDataFromObservations();
    }

    /// <summary>
    /// A data set counts as losing data if any observation has a non-NaN concentration for a
    /// compartment absent from the flattened tree of its topology's first parent compartment. NaN
    /// values are treated as empty.
    /// </summary>
    private bool CheckWhetherDataLossDueToGroupResssignmentsIsAcceptable()
    {
        List<Model.DataSet> dataSetsToHaveDataLost = [];
        foreach (var dataSet in dataPanelBindings.Source.Data!)
        {
            var topology = dataPanelBindings.Source.GetTopology(dataSet)!;
            var newCompartmentNames = topology.ParentCompartments[0].FlattenedTree.Select(y => y.Name);

            if (dataSet.Data.Any(x => x.Concentrations!.Keys.Any(y => !newCompartmentNames.Contains(y) && !double.IsNaN(x.Concentrations![y]))))
            {
                dataSetsToHaveDataLost.Add(dataSet);
            }
        }

        return CheckWhetherDataLossIsAcceptable(dataSetsToHaveDataLost);
    }

    /// <summary>
    /// The topology of the first group other than the one being deleted is taken as the target for
    /// that group's data sets. When no other group exists, it returns true without any check.
    /// </summary>
    private bool CheckWhetherDataLossDueToDeletedGroupIsAcceptable(Model.DataGroup dataGroup)
    {
        var unusedDataGroup = dataPanelBindings.DataGroups.FirstOrDefault(x => x != dataGroup);

        if (unusedDataGroup is null) { return true; }

        var assignedDataSets = dataPanelBindings.Source.Data!.Where(x => dataPanelBindings.DataGroupDictionary[x] == dataGroup);
        var topology = dataPanelBindings.Source.GetTopology(unusedDataGroup)!;
        var newCompartmentNames = topology.ParentCompartments[0].FlattenedTree.Select(y => y.Name);
        List<Model.DataSet> dataSetsToHaveDataLost = [];

        foreach (var dataSet in assignedDataSets)
        {
            if (dataSet.Data.Any(x => x.Concentrations!.Keys.Any(y => !newCompartmentNames.Contains(y) && !double.IsNaN(x.Concentrations![y]))))
            {
                dataSetsToHaveDataLost.Add(dataSet);
            }
        }

        return CheckWhetherDataLossIsAcceptable(dataSetsToHaveDataLost);
    }

    /// <summary>
    /// Returns true without a prompt when the list is empty or DontWarnAgain is set. Otherwise it
    /// lists the data set names, and only Cancel returns false.
    /// </summary>
    private bool CheckWhetherDataLossIsAcceptable(IEnumerable<Model.DataSet> dataSets)
    {
        if (!dataSets.Any()) { return true; }

        if (!topologyChangeWillDeleteDataForm.DontWarnAgain && 
            topologyChangeWillDeleteDataForm.ShowDialog(this, dataSets.Select(x => x.Name)) is DialogResult.Cancel)
        {
            return false;
        }

        return true;
    }
}
