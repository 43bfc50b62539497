using Com.Norritor.Cake.CakeApp.UI.Forms;

namespace Com.Norritor.Cake.CakeApp.UI;

using System.Windows.Forms;

internal static class DataGridViewCellDoubleClick
{
	/// <summary>
	/// Lets read-only cells showing the Automatic text, or check box cells, open the fit options
	/// dialog, unless a fit is running.
	/// </summary>
	public static void Handle(object sender, DataGridViewCellEventArgs e, UiBindings bindings, MainForm parentForm)
	{
		// Header row and column clicks carry negative indices and would throw when used to index
		// the grid.
		if (e.ColumnIndex < 0 || e.RowIndex < 0)
		{
			return;
		}

		DataGridViewCell cell = ((DataGridView)sender)[e.ColumnIndex, e.RowIndex];

		// Code to allow datagridview cells to operate as buttons where appropriate.
		// First some rough and ready checks versus the formatted value and then the two types that should do something
		if (cell?.FormattedValue != null && cell.ReadOnly)
		{
			if (cell.FormattedValue.Equals(UIStrings.Automatic) || cell.GetType() == typeof(DataGridViewCheckBoxCell))
			{
				if (!bindings.FitRunnerBindings.Running)
				{
					parentForm.ShowFitOptionsDialog();
				}
			}
		}
	}
}
