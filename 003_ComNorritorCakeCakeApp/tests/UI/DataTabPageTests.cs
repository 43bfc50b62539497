/*
 * Builds a DataTabPage on a shown form and checks that pasting, clearing, deleting rows and typing
 * in its grid change the bound DataSet. The page gets its grid from a provider, so this test
 * supplies KeyGrid, whose key presses go straight to OnKeyDown. The provider keeps only the grid
 * it made last, so grid is read again after each new page is built.
 */
using System.Windows.Forms;
using Com.Norritor.Cake.CakeApp.DataBinding;
using Com.Norritor.Cake.CakeApp.Execution;
using Com.Norritor.Cake.CakeApp.Model;
using Com.Norritor.Cake.CakeApp.UI;
using Com.Norritor.Cake.CakeApp.UI.Controls;

namespace Com.Norritor.Cake.CakeApp.Tests.UI;

public class DataTabPageTests
{
  // The grid provider is the page's seam for its grid; this one lets the test press keys on it.
  private sealed class KeyGrid : RescalingDataGridView
  {
    /// <summary>
    /// OnKeyDown is called directly, so key presses skip message preprocessing.
    /// </summary>
    public void Press(Keys keys) => OnKeyDown(new KeyEventArgs(keys));
  }

  private sealed class KeyGridProvider : DataGridViewProvider
  {
    public KeyGrid Grid { get; private set; } = null!;

    /// <summary>
    /// Each call replaces Grid, so the provider exposes the grid of the most recently built page.
    /// </summary>
    public override RescalingDataGridView Create(DockStyle dock, bool readOnly, bool allowUsersToAddRows, bool allowUsersToDeleteRows, DataGridViewAutoSizeColumnsMode autoSizeColumnMode, DataGridViewClipboardCopyMode clipboardCopyMode, bool allowUsersToResizeColumns) =>
      Grid = new KeyGrid { Dock = dock, ReadOnly = readOnly, AllowUserToAddRows = allowUsersToAddRows, AllowUserToDeleteRows = allowUsersToDeleteRows, ClipboardCopyMode = clipboardCopyMode };
  }

  [Fact]
  public void PastingClearingAndDeletingRowsChangeTheDataSet()
  {
    var model = new DataModel();
    model.Clear();
    var dataSet = new DataSet(model) { Name = "Soil A" };
    // Three observations at times 1, 2 and 3; the paste below overwrites them in place, so there
    // are still three rows.
    dataSet.Data.AddRange(new[] { 1.0, 2.0, 3.0 }.Select(t => new Observation(t, model.DefaultTopology.CompartmentNames)));
    model.Data.Add(dataSet);
    using var form = new Form();
    var provider = new KeyGridProvider();
    var page = new DataTabPage(new DataSetBindings(dataSet, model, new FitRunnerBindings(new FitRunner(model, new ParameterEstimator()), form)), provider);
    var tabs = new TabControl { Dock = DockStyle.Fill };
    tabs.TabPages.Add(page);
    form.Controls.Add(tabs);
    form.Show();
    page.UpdateData();
    var grid = provider.Grid;

    // Ctrl+V pastes tab-separated rows from the clipboard from the current cell on.
    Clipboard.SetText("0\t100\n7\t50\n14\t25");
    grid.CurrentCell = grid[0, 0];
    grid.Press(Keys.Control | Keys.V);
    Assert.Equal([0.0, 7.0, 14.0], dataSet.Data.Select(o => o.Time));
    Assert.Equal([100.0, 50.0, 25.0], dataSet.Data.Select(o => o.Concentrations["Parent"]));

    // Delete clears the selected cells.
    grid.ClearSelection();
    grid[1, 1].Selected = true;
    // Only cell [1,1] is selected, so the Parent value of the time-7 row becomes NaN.
    grid.Press(Keys.Delete);
    Assert.True(double.IsNaN(dataSet.Data[1].Concentrations["Parent"]));

    // Ctrl+Delete deletes every row with a selected cell.
    grid.ClearSelection();
    grid[1, 0].Selected = true;
    grid[0, 2].Selected = true;
    // Cells in rows 0 and 2 are selected, so both rows are removed; of the times 0, 7 and 14 only
    // 7 remains.
    grid.Press(Keys.Control | Keys.Delete);
    Assert.Equal([7.0], dataSet.Data.Select(o => o.Time));

    // Typing a value into an empty sheet's new row adds that observation.
    var typed = new DataSet(model) { Name = "Soil B" };
    model.Data.Add(typed);
    var typedPage = new DataTabPage(new DataSetBindings(typed, model, new FitRunnerBindings(new FitRunner(model, new ParameterEstimator()), form)), provider);
    tabs.TabPages.Add(typedPage);
    tabs.SelectedTab = typedPage;
    typedPage.UpdateData();
    // The grid is read again, since the provider now holds the grid of the Soil B page.
    grid = provider.Grid;
    grid.CurrentCell = grid[0, 0];
    grid.BeginEdit(true);
    grid.EditingControl.Text = "3";
    // Marks the cell as changed, as typing would, before EndEdit commits the value.
    grid.NotifyCurrentCellDirty(true);
    grid.EndEdit();
    Assert.Equal(3.0, typed.Data[0].Time);
    // Two rows: the one typed observation plus the grid's empty new row.
    Assert.Equal(2, grid.RowCount);

    // Pasting into an empty sheet adds exactly the pasted rows, plus the grid's new row.
    var pasted = new DataSet(model) { Name = "Soil C" };
    model.Data.Add(pasted);
    var pastedPage = new DataTabPage(new DataSetBindings(pasted, model, new FitRunnerBindings(new FitRunner(model, new ParameterEstimator()), form)), provider);
    tabs.TabPages.Add(pastedPage);
    tabs.SelectedTab = pastedPage;
    pastedPage.UpdateData();
    grid = provider.Grid;
    grid.CurrentCell = grid[0, 0];
    grid.Press(Keys.Control | Keys.V);
    Assert.Equal([0.0, 7.0, 14.0], pasted.Data.Select(o => o.Time));
    // Three pasted rows plus the new row give 4.
    Assert.Equal(4, grid.RowCount);
    // The pasted block stays selected: 3 rows × 2 columns = 6 cells.
    Assert.Equal(6, grid.SelectedCells.Count);
    form.Close();
  }
}
