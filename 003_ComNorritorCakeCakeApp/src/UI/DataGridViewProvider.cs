/*
 * Factory that builds a RescalingDataGridView from a set of layout and editing options.
 */
using Com.Norritor.Cake.CakeApp.UI.Controls;

namespace Com.Norritor.Cake.CakeApp.UI;

#pragma warning disable 1591

using System.Windows.Forms;

public class DataGridViewProvider
{
	/// <summary>
	/// Copies each argument onto the matching grid property and sets nothing else. It is virtual so
	/// that a subclass can supply a different grid.
	/// </summary>
	public virtual RescalingDataGridView Create(DockStyle dock, bool readOnly, bool allowUsersToAddRows, bool allowUsersToDeleteRows, DataGridViewAutoSizeColumnsMode autoSizeColumnMode, DataGridViewClipboardCopyMode clipboardCopyMode, bool allowUsersToResizeColumns)
	{
		RescalingDataGridView dgv = new RescalingDataGridView()
		{
			Dock = dock,
			ReadOnly = readOnly,
			AllowUserToAddRows = allowUsersToAddRows,
			AllowUserToDeleteRows = allowUsersToDeleteRows,
			AutoSizeColumnsMode = autoSizeColumnMode,
			ClipboardCopyMode = clipboardCopyMode,
			AllowUserToResizeColumns = allowUsersToResizeColumns
		};

		return dgv;
	}
}
#pragma warning restore 1591
