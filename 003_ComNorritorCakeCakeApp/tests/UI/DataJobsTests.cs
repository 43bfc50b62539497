using System.Reflection;
using System.Windows.Forms;
using Com.Norritor.Cake.CakeApp.Model;
using Com.Norritor.Cake.CakeApp.UI.Controls;
using Com.Norritor.Cake.CakeApp.Tests.UI.Forms;
using static Com.Norritor.Cake.CakeApp.Tests.UI.Forms.MainFormHarness;

namespace Com.Norritor.Cake.CakeApp.Tests.UI;

/// <summary>
/// The Data tab's jobs and the data groups, driven through the tab's buttons, its grids and the
/// dialogs they open, as a user does.
/// </summary>
[Collection("MainForm")]
public class DataJobsTests
{
  // Kept after the test: Mono's file dialog opens in the folder it was last used in.
  private readonly string folder = Directory.CreateDirectory(Path.Combine(SettingsHome, "data", Guid.NewGuid().ToString("N"))).FullName;

  private static T Named<T>(Control parent, string name) where T : Control => Descendants(parent).OfType<T>().Single(c => c.Name == name);

  private static void Click(Control control, string button) => Named<Button>(control, button).PerformClick();

  // The Data tab is brought to the front, as its buttons are only clickable there.
  private static MainFormHarness OnDataTab(MainFormHarness harness)
  {
    harness.Get<TabControl>("tabs").SelectedTab = harness.Get<TabPage>("dataTab");
    return harness;
  }

  private static DataGridView Grid(TabPage page) => Descendants(page).OfType<DataGridView>().Single();

  // A key press as Mono's X11 driver and Application.Run deliver one: the modifiers held in the
  // driver's keyboard state, WM_KEYDOWN preprocessed by the control (command and dialog keys) and,
  // unless that took it, posted to the control (Application.DoEvents skips the preprocessing), then
  // WM_KEYUP after the modifiers are let go, as Mono's clipboard can order them.
  private static void Key(Control control, Keys keys)
  {
    var forms = typeof(Control).Assembly;
    var keyboard = forms.GetType("System.Windows.Forms.XplatUIX11").GetField("Keyboard", BindingFlags.Static | BindingFlags.NonPublic)!.GetValue(null);
    var state = (byte[])keyboard.GetType().GetField("key_state_table", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(keyboard);
    state[(int)Keys.ControlKey] = (byte)((keys & Keys.Control) != 0 ? 0x80 : 0);
    state[(int)Keys.ShiftKey] = (byte)((keys & Keys.Shift) != 0 ? 0x80 : 0);
    var keyDown = Enum.ToObject(forms.GetType("System.Windows.Forms.Msg"), 0x100);
    var message = Message.Create(control.Handle, 0x100, (IntPtr)(int)(keys & Keys.KeyCode), IntPtr.Zero);
    if (!control.PreProcessMessage(ref message))
      forms.GetType("System.Windows.Forms.XplatUI").GetMethod("PostMessage", BindingFlags.Static | BindingFlags.NonPublic, null, [typeof(IntPtr), keyDown.GetType(), typeof(IntPtr), typeof(IntPtr)], null)!
        .Invoke(null, [control.Handle, keyDown, (IntPtr)(int)(keys & Keys.KeyCode), IntPtr.Zero]);
    Application.DoEvents();
    state[(int)Keys.ControlKey] = state[(int)Keys.ShiftKey] = 0;
    var keyUp = Message.Create(control.IsDisposed ? IntPtr.Zero : control.Handle, 0x101, (IntPtr)(int)(keys & Keys.KeyCode), IntPtr.Zero);
    if (!control.IsDisposed) control.GetType().GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic, null, [typeof(Message).MakeByRefType()], null)!.Invoke(control, [keyUp]);
  }

  private static void Type(DataGridView grid, int column, int row, string text)
  {
    grid.CurrentCell = grid[column, row];
    grid.BeginEdit(true);
    grid.EditingControl.Text = text;
    grid.EndEdit();
  }

  // A left click in the middle of the cell.
  private static void MouseClick(DataGridView grid, DataGridViewCell cell)
  {
    var bounds = grid.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, false);
    var at = new MouseEventArgs(MouseButtons.Left, 1, bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2, 0);
    typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(grid, [at]);
    typeof(Control).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(grid, [at]);
    typeof(Control).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(grid, [at]);
  }

  // Ctrl+V in the sheet's first cell.
  private static void Paste(DataGridView grid, string text)
  {
    Clipboard.SetText(text);
    grid.CurrentCell = grid[0, 0];
    Answering(() => Key(grid, Keys.Control | Keys.V));
    Assert.False(grid.IsCurrentCellInEditMode);
  }

  // Links the parent to A1 by clicking its arrow in the topology panel.
  private static void LinkA1(MainFormHarness harness)
  {
    var topology = harness.Get<TopologyControl>("topologyControl");
    var link = (Control)typeof(TopologyControl).GetField("p_a1", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(topology)!;
    typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(link, [EventArgs.Empty]);
  }

  [Fact]
  public void SheetsAreAddedRenamedDuplicatedAndDeletedFromTheButtons()
  {
    using var harness = OnDataTab(new MainFormHarness());
    var model = harness.Get<DataModel>("model");
    var tabs = harness.Get<CustomTabControl>("dataTabs");
    var first = tabs.TabPages.Count;

    Click(harness.Form, "newDataSet");
    Assert.Equal(first + 1, tabs.TabPages.Count);
    Assert.Equal(first + 1, model.Data.Count);

    Answering(() => Click(harness.Form, "renameDataSet"), dialog =>
    {
      Named<TextBox>(dialog, "answer").Text = "Soil B";
      return Press("OK")(dialog);
    });
    Assert.Equal("Soil B", tabs.SelectedTab.Text);
    Assert.Equal("Soil B", model.Data.Last().Name);

    Paste(Grid(tabs.SelectedTab), "3\t1");
    Click(harness.Form, "duplicateDataSetButton");
    Assert.Equal(first + 2, tabs.TabPages.Count);
    Assert.Equal("Soil B(2)", tabs.SelectedTab.Text);
    Assert.Equal(3.0, model.Data.Single(d => d.Name == "Soil B(2)").Data[0].Time);

    Answering(() => Click(harness.Form, "deleteDataSet"), Press("Yes"));
    Assert.Equal(first + 1, tabs.TabPages.Count);
    Assert.False(model.Data.Any(d => d.Name == "Soil B(2)"));
  }

  [Fact]
  public void CellsAreTypedPastedIntoAnEmptySheetCutAndSorted()
  {
    using var harness = OnDataTab(new MainFormHarness());
    var tabs = harness.Get<CustomTabControl>("dataTabs");
    Click(harness.Form, "newDataSet");
    var dataSet = harness.Get<DataModel>("model").Data.Last();
    var sheet = tabs.SelectedTab;
    var grid = Grid(sheet);

    // A paste into an empty sheet starts at its first row.
    Paste(grid, "7\t50\n0\t100\n14\t10");
    Assert.Equal([7.0, 0.0, 14.0], dataSet.Data.Take(3).Select(o => o.Time));

    Type(grid, 1, 1, "42");
    Assert.Equal(42, dataSet.Data[1].Concentrations["Parent"]);

    // Ctrl+C copies the selected block, which pastes into a new sheet as the same rows.
    grid.ClearSelection();
    grid[0, 1].Selected = grid[1, 1].Selected = grid[0, 2].Selected = grid[1, 2].Selected = true;
    Key(grid, Keys.Control | Keys.C);
    Assert.False(grid.IsCurrentCellInEditMode);
    Assert.Equal("0\t42\n14\t10", Clipboard.GetText().Replace("\r\n", "\n").Trim());
    Click(harness.Form, "newDataSet");
    var copyGrid = Grid(tabs.SelectedTab);
    copyGrid.CurrentCell = copyGrid[0, 0];
    Answering(() => Key(copyGrid, Keys.Control | Keys.V));
    Assert.Equal([(0.0, 42.0), (14.0, 10.0)], harness.Get<DataModel>("model").Data.Last().Data.Take(2).Select(o => (o.Time, o.Concentrations["Parent"])));
    tabs.SelectedTab = sheet;

    grid.ClearSelection();
    grid[1, 0].Selected = true;
    Key(grid, Keys.Control | Keys.X);
    Assert.True(Clipboard.GetText().Contains("50"));
    Assert.True(double.IsNaN(dataSet.Data[0].Concentrations["Parent"]));

    Click(harness.Form, "sortDataSet");
    Assert.Equal([0.0, 7.0, 14.0], dataSet.Data.Take(3).Select(o => o.Time));
    Assert.Equal(42, dataSet.Data[0].Concentrations["Parent"]);
  }

  [Fact]
  public void EscapeOnTheNewRowDropsTheTypedValue()
  {
    using var harness = OnDataTab(new MainFormHarness());
    Click(harness.Form, "newDataSet");
    var grid = Grid(harness.Get<CustomTabControl>("dataTabs").SelectedTab);
    MouseClick(grid, grid[0, 0]);
    Answering(() =>
    {
      Key(grid, Keys.D5);
      Key(grid.EditingControl, Keys.Escape);
    });
    Assert.All(harness.Get<DataModel>("model").Data.Single().Data, o => Assert.NotEqual(5.0, o.Time));
  }

  [Fact]
  public void SwapColsSwapsTheColumnsOfTheSheet()
  {
    using var harness = OnDataTab(new MainFormHarness());
    var tabs = harness.Get<CustomTabControl>("dataTabs");
    Click(harness.Form, "newDataSet");
    LinkA1(harness);
    var dataSet = harness.Get<DataModel>("model").Data.Single();
    var grid = Grid(tabs.SelectedTab);
    Paste(grid, "0\t100");

    Answering(() => Click(harness.Form, "swapColumns"), Press("OK"));

    Assert.True(double.IsNaN(dataSet.Data[0].Concentrations["Parent"]));
    Assert.Equal(100, dataSet.Data[0].Concentrations["A1"]);
  }

  [Fact]
  public void ImportReadsSeveralFilesAndExportWritesCsvAndTabSeparated()
  {
    using var harness = OnDataTab(new MainFormHarness());
    var model = harness.Get<DataModel>("model");
    var tabs = harness.Get<CustomTabControl>("dataTabs");
    File.WriteAllText(Path.Combine(folder, "soil.csv"), "Time,Parent\n0,100\n7,60\n");
    File.WriteAllText(Path.Combine(folder, "plain.txt"), "0\t90\n14\t30\n");
    File.WriteAllText(Path.Combine(folder, "bad.csv"), "Time,Parent,Parent\n0,1,2\n");

    Answering(() => Click(harness.Form, "loadDataSet"),
      ChooseFile($"\"{Path.Combine(folder, "soil.csv")}\" \"{Path.Combine(folder, "plain.txt")}\" \"{Path.Combine(folder, "bad.csv")}\""),
      Press("Yes"),
      Press("OK"));
    Assert.Equal([60.0], model.Data.Where(d => d.Name == "soil").Select(d => d.Data[1].Concentrations["Parent"]));
    Assert.Equal([30.0], model.Data.Where(d => d.Name == "plain").Select(d => d.Data[1].Concentrations["Parent"]));
    Assert.False(model.Data.Any(d => d.Name == "bad"));

    tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().Single(t => t.Text == "soil");
    var csv = Path.Combine(folder, "out.csv");
    Answering(() => Click(harness.Form, "saveDataSet"), ChooseFile(csv));
    Assert.Equal(["Time,Parent", "0,100", "7,60"], File.ReadAllLines(csv));

    var tsv = Path.Combine(folder, "out.txt");
    Answering(() => Click(harness.Form, "saveDataSet"), dialog =>
    {
      var filter = Descendants(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDownList);
      filter.SelectedIndex = 1;
      return ChooseFile(tsv)(dialog);
    });
    Assert.Equal(["Time\tParent", "0\t100", "7\t60"], File.ReadAllLines(tsv));
  }

  /// <summary>
  /// A sheet with A1 data, given to Group 1 by New Data Group; a second group with an empty sheet
  /// of its own and no A1.
  /// </summary>
  private static DataSet TwoGroups(MainFormHarness harness)
  {
    var model = harness.Get<DataModel>("model");
    Click(harness.Form, "newDataSet");
    var sheet = model.Data.Single();
    LinkA1(harness);
    var grid = Grid(harness.Get<CustomTabControl>("dataTabs").SelectedTab);
    Paste(grid, "0\t100\t5");
    Assert.Equal(5, sheet.Data[0].Concentrations["A1"]);
    // A new data group rebinds the sheet with the current cell on its new row, adding no row.
    MouseClick(grid, grid[0, 1]);

    // The first group takes every sheet; the second starts with an empty sheet of its own.
    Click(harness.Form, "newDataGroupButton");
    Assert.Equal("Group 1", model.DataGroupAssignments[sheet].DisplayName);
    Assert.Equal(2, grid.RowCount);
    Answering(() => Click(harness.Form, "newDataGroupButton"), dialog =>
    {
      Named<CheckBox>(dialog, "emptyDataSetButton").Checked = true;
      // Ticking a sheet clears the empty sheet box and keeps Create on.
      Named<CheckedListBox>(dialog, "dataSetSelector").SetItemChecked(0, true);
      Assert.True(Named<Button>(dialog, "createDataGroupButton").Enabled);
      Named<CheckBox>(dialog, "emptyDataSetButton").Checked = true;
      return Press("Create")(dialog);
    });
    Assert.Equal(["Group 1", "Group 2"], model.DataGroups.Select(g => g.DisplayName));
    Assert.Equal(2, model.Data.Count);
    return sheet;
  }

  [Fact]
  public void NewDataGroupAndManageDataGroupsCreateAndRenameGroups()
  {
    using var harness = OnDataTab(new MainFormHarness());
    var model = harness.Get<DataModel>("model");
    var sheet = TwoGroups(harness);

    // Manage Data Groups: a group is renamed inline from the Rename button (Enter commits).
    Answering(() => Click(harness.Form, "manageDataGroupsButton"), dialog =>
    {
      Click(dialog, "renameButton");
      var box = Descendants(dialog).OfType<TextBox>().Single(t => t.Visible);
      box.Text = "Soils";
      typeof(Control).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(box, [new KeyPressEventArgs('\r')]);
      dialog.BeginInvoke(new Action(dialog.Close));
      return true;
    });
    Assert.Equal(["Soils", "Group 2"], model.DataGroups.Select(g => g.DisplayName));

    // The sheet is moved to Group 2 with a click on its cell in the Data tab; Group 2 has no A1,
    // so closing warns of the data loss (cancelled once, then continued) and asks about the emptied
    // group ("No" keeps the dialog open); Soils is then deleted.
    Answering(() => Click(harness.Form, "manageDataGroupsButton"), dialog =>
    {
      var tabs = Named<TabControl>(dialog, "manageDataGroupsTabControl");
      tabs.SelectedIndex = 1;
      var groups = Named<DataGridView>(dialog, "dataSetAssignmentGridView");
      MouseClick(groups, groups["Group 2", groups.Rows.Cast<DataGridViewRow>().Single(r => r.Cells[0].Value == sheet).Index]);
      Assert.Equal("Group 2", model.DataGroupAssignments[sheet].DisplayName);
      Answering(dialog.Close, Press("Cancel"));
      Assert.Equal(5, sheet.Data[0].Concentrations["A1"]);
      Answering(dialog.Close, Press("Continue"), Press("No"));
      tabs.SelectedIndex = 0;
      Named<ListBox>(dialog, "dataGroupsListBox").SelectedIndex = 0;
      Click(dialog, "deleteButton");
      dialog.BeginInvoke(new Action(dialog.Close));
      return true;
    });
    Assert.Equal(["Group 2"], model.DataGroups.Select(g => g.DisplayName));
    Assert.False(sheet.Data[0].Concentrations.ContainsKey("A1"));
  }

  [Fact]
  public void DeletingAGroupWarnsOfTheDataItsSheetsLoseInTheGroupTheyMoveTo()
  {
    using var harness = OnDataTab(new MainFormHarness());
    var model = harness.Get<DataModel>("model");
    var sheet = TwoGroups(harness);

    Answering(() => Click(harness.Form, "manageDataGroupsButton"), dialog =>
    {
      Named<ListBox>(dialog, "dataGroupsListBox").SelectedIndex = 0;
      Answering(() => Click(dialog, "deleteButton"), Press("Cancel"));
      Assert.Equal(2, model.DataGroups.Count);
      Answering(() => Click(dialog, "deleteButton"), Press("Continue"));
      dialog.BeginInvoke(new Action(dialog.Close));
      return true;
    });
    Assert.Equal("Group 2", model.DataGroupAssignments[sheet].DisplayName);
    Assert.False(sheet.Data[0].Concentrations.ContainsKey("A1"));
  }
}
