/*
 * Shows one data set's observations in an editable grid on a tab page, and turns keyboard and
 * clipboard input into changes to the bound list. The grid is created unbound. UpdateData binds it
 * to Bindings.Data, and each binding ends in Grid_DataBindingComplete, which turns off sorting and
 * switches to column-header selection. Pasted text goes from Grid_KeyDown through PasteText and
 * PasteCells to either PasteOneCell or PasteCellsInner. Those map source fields onto grid cells by
 * position or by header name, and append observations when a paste runs past the list's permanent
 * rows. While FitRunning is set the grid is read-only, which stops Grid_KeyDown's edits and greys
 * the cells; on Mono, ProcessCmdKey and ProcessKeyPreview route paste, cut, copy and Escape around
 * the grid's own key handling.
 */
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Forms.VisualStyles;
using Com.Norritor.Cake.CakeApp.DataBinding;
using Com.Norritor.Cake.CakeApp.IO;
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.UI.Controls;

class DataTabPage: TabPage
{
    /// <summary>
    /// gridProvider builds the grid, and its flag and mode arguments are passed through as given.
    /// No DataSource is set here, so the grid shows nothing until UpdateData is called.
    /// </summary>
    internal DataTabPage(DataSetBindings bindings, DataGridViewProvider gridProvider)
    {
        grid = gridProvider.Create(DockStyle.Fill, false, true, true, DataGridViewAutoSizeColumnsMode.ColumnHeader, DataGridViewClipboardCopyMode.EnableWithAutoHeaderText, false);

        grid.DataBindingComplete += this.Grid_DataBindingComplete;
        grid.KeyDown += this.Grid_KeyDown;
        grid.DataError += Grid_DataError;
        grid.CellFormatting += Grid_CellFormatting;
        grid.ReadOnlyChanged += Grid_ReadOnlyChanged;

        Controls.Add(grid);

        this.Bindings = bindings;

        // The tab caption follows the data set's Name through this binding; the assignment at the
        // end of the constructor also sets it at once.
        DataBindings.Add("Text", bindings, "Name");
        // Mono binds a control's bindings only when its BindingContext changes, not when the page
        // is later added to the tab control, so the page gets a context of its own.
        BindingContext = new BindingContext();
        this.FollowPropertyChanged();

        // Runs after Bindings is assigned, since it subscribes to Bindings.PropertyChanged.
        ConfigureGridBindings();
        
        this.Text = bindings.Name;

    }

    public DataSetBindings Bindings { get; }

    /// <summary>
    /// Only the grid lets go of the list; Bindings.Data itself is untouched, and UpdateData binds
    /// it again.
    /// </summary>
    public void ClearBindings()
    {
        grid.DataSource = null;
    }

    /// <summary>
    /// The assignment is looked up by the data set source, which is its key in the assignments.
    /// </summary>
    public Color TabColor => Bindings.Model.DataGroupAssignments.ContainsKey(Bindings.Source) ? Bindings.Model.DataGroupAssignments[Bindings.Source].ColorScheme.TableHighlightColor : SystemColors.Control;
    
    /// <summary>
    /// Keeps the grid's ReadOnly flag in step with the FitRunning property. It also guards the grid
    /// against control data bindings: one already present throws at once, and any added later
    /// throws when added, so the grid's content comes only from DataSource.
    /// </summary>
    private void ConfigureGridBindings()
    {
        Bindings.PropertyChanged += delegate (object? s, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "FitRunning")
            {
                grid.ReadOnly = Bindings.FitRunning;
            }
        };

        if (grid.DataBindings.Count > 0)
        {
            throw new Exception("A data binding was added to a Data Tab Page grid.");
        }

        // Only Add actions throw; removing a binding goes through.
        grid.DataBindings.CollectionChanged += delegate (object? s, System.ComponentModel.CollectionChangeEventArgs e)
        {
            if (e.Action == System.ComponentModel.CollectionChangeAction.Add)
            {
                throw new Exception("A data binding was added to a Data Tab Page grid.");
            }
        };
    }

    /// <summary>
    /// Unboxes a cell value that holds a double; anything else, such as DBNull, null or a value of
    /// another type, becomes NaN. Every comparison with NaN is false, so such cells never count as
    /// out of order.
    /// </summary>
    private static double Double(object value)
    {
        return (value as double?) ?? double.NaN;
    }

    /// <summary>
    /// Setting ReadOnly, as the FitRunning handler does, raises this event. The repaint reruns
    /// CellFormatting, so every cell is greyed or restored.
    /// </summary>
    private void Grid_ReadOnlyChanged(object? sender, EventArgs e)
    {
        grid.Invalidate();
    }


    /// <summary>
    /// Colours are chosen on each paint. DBNull cells get one colour, and a first-column value
    /// smaller than the one in the row above gets another, which marks times that go backwards. For
    /// example, times 0, 5, 3 colour the 3.
    /// </summary>
    private void Grid_CellFormatting(object? sender, DataGridViewCellFormattingEventArgs e)
    {
        DataGridViewCell cell = grid.Rows[e.RowIndex].Cells[e.ColumnIndex];
        if (cell.Value is DBNull)
        {
            e.CellStyle.BackColor = Color.FromArgb(193, 227, 237);
        }
        else if (e.RowIndex > 0 && e.ColumnIndex == 0 && (Double(cell.Value) < Double(grid.Rows[e.RowIndex - 1].Cells[e.ColumnIndex].Value)))
        {
            e.CellStyle.BackColor = Color.FromArgb(213, 218, 128);
        }

        // Every cell's back colour goes through Greyify with the grid's ReadOnly flag, including
        // cells that kept the default colour.
        e.CellStyle.BackColor = UIUtils.Greyify(e.CellStyle.BackColor, grid.ReadOnly);
    }

    /// <summary>
    /// Rebinds the grid to Bindings.Data. SelectionMode is set to CellSelect first because WinForms
    /// refuses ColumnHeaderSelect while any column sorts automatically, and freshly generated
    /// columns do. Grid_DataBindingComplete switches the mode back after making the columns not
    /// sortable.
    /// </summary>
    internal void UpdateData()
    {
        Console.WriteLine("UpdateData: " + Bindings.Name);
        grid.SelectionMode =  DataGridViewSelectionMode.CellSelect ;
        grid.DataSource = null;
        // Mono's grid, unbound with its current cell on the new row, adds a row through AddNew and
        // keeps it with EndEdit, so that empty last row is dropped before the grid is bound again.
        if (Type.GetType("Mono.Runtime") != null && Bindings.Data.Count > 0 && Bindings.Data[Bindings.Data.Count - 1].Source is var last && double.IsNaN(last.Time) && last.Concentrations.Values.All(double.IsNaN))
        {
            // Only the last row is removed, and only when its time and every concentration are
            // NaN, so a row holding any value is kept.
            Bindings.Data.RemoveAt(Bindings.Data.Count - 1);
        }
        // The mode is CellSelect again at the moment the new columns are generated.
        grid.SelectionMode =  DataGridViewSelectionMode.CellSelect ;
        // Binding raises DataBindingComplete, which restores column-header selection.
        grid.DataSource = Bindings.Data;
    }

    /// <summary>
    /// Header visual styles are turned off because, with them on, WinForms draws headers in theme
    /// colours and ignores this back colour.
    /// </summary>
    internal void SetGridHeaderColor(Color headerColor)
    {
        grid.ColumnHeadersDefaultCellStyle.BackColor = headerColor;
        grid.EnableHeadersVisualStyles = false;
    }

    /// <summary>
    /// Lines are split on lineDelim and fields on fieldDelim, and blank lines anywhere are dropped,
    /// so "a\tb\n\n1\t2\n" gives two rows. Null or whitespace input returns without a message, as
    /// does a ragged table whose rows differ in field count.
    /// </summary>
    private void PasteText(string s, char fieldDelim, char lineDelim)
    {
        if (s == null || s.Trim().Length == 0)
        {
            return;
        }

        //split lines
        List<string> lines = s.Split(lineDelim).Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
        if (!lines.Any())
        {
            return;
        }

        //split cells
        string[][] cells = new string[lines.Count][];
        for (int i = 0; i < lines.Count; i++)
        {
            cells[i] = lines[i].Split(fieldDelim);
        }

        //check if exactly one cell
        if (cells.Length == 1 && cells[0].Length == 1)
        {
            // The whole original string is passed on, not the split field.
            PasteOneCell(s);
            return;
        }

        //check if row lengths are consistent
        if (cells.Select(x => x.Length).Distinct().Count() > 1)
        {
            //uh-oh! different row lengths
            return;
        }

        //check if first row is a header row.
        //a header row has only non-empty non-numeric values
        PasteCells(cells);
        
    }

    /// <summary>
    /// The first row counts as a header only if every field is non-empty after trimming and does
    /// not parse as a number. So "Time\tA" is a header, while "0\t1.5" and "Time\t" are not.
    /// Without a header, fields are pasted by position; with one, the names choose the grid
    /// columns.
    /// </summary>
    private void PasteCells(string?[][] cells)
    {
        bool isHeaderRow = true;
        for (int i = 0; i < cells[0].Length; i++)
        {
            if (cells[0][i].Trim().Length == 0 || TryParseNumber(cells[0][i]).Item1)
            {
                isHeaderRow = false;
                break;
            }
        }

        if (!isHeaderRow)
        {
            // Null target columns tell PasteCellsInner to place fields by position and to start
            // reading at row 0.
            PasteCellsInner(cells, null, 0);
        }
        else
        {
            // headerRow is the same array as cells[0], so the de-aliased names replace the pasted
            // ones in place.
            string?[] headerRow = cells[0];
            List<string> targetColumns = [];
            int timeCol = -1;
            for (int i = 0; i < headerRow.Length; i++)
            {
                headerRow[i] = DataSetCsvIo.DeAlias(headerRow[i], Bindings.Model.DefaultTopology.CompartmentNamesAgainstExportedNames);
                // A time column is named exactly Time, or contains Time followed by bracketed text
                // such as "Time (d)", since the match is not anchored. If several headers match,
                // the last one wins. Every other header goes into targetColumns in order, so a
                // field right of the time column sits one index lower there.
                if (headerRow[i] == "Time" || Regex.Match(headerRow[i], "\\s*Time\\s*\\(.*?\\)").Success )
                {
                    timeCol = i;
                }
                else
                {
                    targetColumns.Add(headerRow[i]);
                }
            }

            //verify that there's a time column or there's only one selected column
            bool oneColPaste;
            // oneColPaste ends up true when a multi-cell selection touches column 0, the time
            // column, or when at most one cell is selected.
            if (grid.SelectedCells.Count > 1)
            {
                oneColPaste = false;
                foreach (DataGridViewCell cell in grid.SelectedCells)
                {
                    if (cell.ColumnIndex == 0)
                    {
                        oneColPaste = true;
                    }
                }
            }
            else
            {
                oneColPaste = true; //only a single cell is selected, so this is effectively a one column paste
            }

            // The question is asked only when the header has no time column and oneColPaste is
            // true. Any answer but Yes, including closing the dialog, cancels the paste.
            if (timeCol < 0 & oneColPaste)
            {
                TaskDialogPage dialog = new TaskDialogPage()
                {
                    Text = "The data you have pasted does not contain a T or Time column." +Environment.NewLine +"Pasting without a time column may misalign your data." +Environment.NewLine + "Would you like to continue?",
                    Caption = "CAKE",
                    Icon = TaskDialogIcon.Information
                };
                dialog.Buttons.Add(TaskDialogButton.Yes);
                dialog.Buttons.Add(TaskDialogButton.No);
                dialog.DefaultButton = TaskDialogButton.No;
                dialog.SizeToContent = true;
                
                TaskDialogButton ret = TaskDialog.ShowDialog(dialog, TaskDialogStartupLocation.CenterOwner);
                if (ret != TaskDialogButton.Yes)
                {
                    return;
                }
            }

            PasteCellsInner(cells, targetColumns, timeCol);
        }
    }

    /// <summary>
    /// One number fills every selected cell, so pasting 2.5 over six selected cells writes 2.5 into
    /// all six. Text that does not parse is dropped without a message. Before writing, any
    /// selection at or past PermanentCount is moved by FixSelectionIssuesWhenPastingToLastRow.
    /// </summary>
    private void PasteOneCell(string value)
    {
        
        (bool isNumeric, double numericValue)  =TryParseNumber(value);
         
        if (!isNumeric)
        {
            return;
        }
        FixSelectionIssuesWhenPastingToLastRow();

        foreach (DataGridViewCell cell in grid.SelectedCells)
        {
            cell.Value = numericValue;
        }
    }

    /// <summary>
    /// firstRow skips the header row when targetColumns is given. With several cells selected, only
    /// the selection is filled, anchored at its top-left corner. With one cell selected, the data
    /// fills rightward and downward from the current cell and appends list rows as needed. A field
    /// whose parse throws FormatException becomes NaN, and one warning is shown at the end.
    /// </summary>
    private void PasteCellsInner(IList<string?[]> cells, List<string>? targetColumns, int timeCol)
    {
        int firstRow = targetColumns == null ? 0 : 1;


        FixSelectionIssuesWhenPastingToLastRow();
        
        bool hadProblem = false;
        if (grid.SelectedCells.Count > 1)
        {
            // The anchor starts at the current cell and drops to the smallest row and column among
            // the selected cells. That is the top-left corner of the selection's bounding box,
            // even when the selection is not rectangular.
            int targetStartRow = grid.CurrentCell.RowIndex;
            int targetStartCol = grid.CurrentCell.ColumnIndex;
            foreach (DataGridViewCell cell in grid.SelectedCells)
            {
                if (cell.RowIndex < targetStartRow)
                {
                    targetStartRow = cell.RowIndex;
                }
                if (cell.ColumnIndex < targetStartCol)
                {
                    targetStartCol = cell.ColumnIndex;
                }
            }
            bool pasted = false;
            foreach (DataGridViewCell cell in grid.SelectedCells)
            {
                
                // Each cell's offset from the anchor picks the source field. Without a header,
                // with the anchor at row 4, column 1, the cell at row 6, column 2 takes
                // cells[2][1]. With a header it would read row cells[3], and its column is chosen
                // by name instead.
                int targetRow = firstRow + cell.RowIndex - targetStartRow;
                int targetCol = cell.ColumnIndex - targetStartCol;
                // Selected cells that get no value are deselected here and below, so afterwards
                // the selection shows only what was written.
                if (targetRow < cells.Count)
                {
                    if (targetColumns == null)
                    {
                        if (targetCol < cells[targetRow].Length)
                        {
                            try
                            {
                                cell.Value = IoUtils.ReadNumberLocalOrInvariant(cells[targetRow][targetCol], true);
                            }
                            catch (FormatException)
                            {
                                cell.Value = double.NaN;
                                hadProblem = true;
                            }
                            pasted = true;
                        }
                        else
                        {
                            cell.Selected = false;
                        }
                    }
                    else
                    {
                        // With a header, grid column 0 takes the time field, and every other
                        // column takes the field whose header names its compartment.
                        if (cell.ColumnIndex == 0)
                        {
                            if (timeCol >= 0)
                            {
                                try
                                {
                                    cell.Value = IoUtils.ReadNumberLocalOrInvariant(cells[targetRow][timeCol], true);
                                }
                                catch (FormatException)
                                {
                                    cell.Value = double.NaN;
                                    hadProblem = true;
                                }
                                pasted = true;
                            }
                            else
                            {
                                cell.Selected = false;
                            }
                        }
                        else
                        {
                            string compartmentName = string.Empty;
                            if (Bindings.Model.StudyOptions.StudyMode == StudyMode.WaterSediment)
                            {
                                // In water-sediment mode each compartment has two grid columns
                                // after the time column: odd indexes are its _W column and even
                                // ones its _S. So columns 1 and 2 map to compartment 0, and column
                                // 3 to compartment 1. Otherwise column n maps to compartment n-1.
                                string shortName =  Bindings.Model.DefaultTopology.CompartmentDisplayNames[(int)Math.Floor((cell.ColumnIndex - 1)/2.0)];
                                if (cell.ColumnIndex % 2 == 1)
                                {
                                    compartmentName = shortName + "_W";
                                }
                                else
                                {
                                    compartmentName = shortName + "_S";
                                }
                            }
                            else
                            {
                                compartmentName = Bindings.Model.DefaultTopology.CompartmentDisplayNames[cell.ColumnIndex - 1];
                            }

                            // A header matches when it equals the compartment name, or contains
                            // the name followed by bracketed text such as "A_W (mg/L)". With no
                            // match, FirstOrDefault yields null and IndexOf gives -1.
                            int targetCol2 = targetColumns.IndexOf(
                                targetColumns.FirstOrDefault(x =>
                                    x == compartmentName || Regex.Match(x, "\\s*"+compartmentName+"\\s*\\(.*?\\)").Success));
                            // targetColumns left out the time field, so indexes at or past timeCol
                            // move up one to point back into the row. Example: the header "A,
                            // Time, B" gives targetColumns [A, B] and timeCol 1. B at index 1
                            // becomes field 2, while A at index 0 stays field 0.
                            if (targetCol2 >= timeCol && timeCol >= 0)
                            {
                                targetCol2++;
                            }

                            if (targetCol2 >= 0)
                            {
                                try
                                {
                                    cell.Value = IoUtils.ReadNumberLocalOrInvariant(cells[targetRow][targetCol2], true);
                                }
                                catch (FormatException)
                                {
                                    cell.Value = double.NaN;
                                    hadProblem = true;
                                }
                                pasted = true;
                            }
                            else
                            {
                                cell.Selected = false;
                            }
                        }
                        
                    }
                }
                else
                {
                    cell.Selected = false;
                }
            }

            // Shown when no selected cell could take a value; the cells deselected above stay
            // deselected.
            if (!pasted)
            {
                TaskDialogPage dialog = new TaskDialogPage()
                {
                    Text = "Nothing was pasted, because the columns in the selection did not match any columns in the pasted data." + Environment.NewLine + Environment.NewLine + "To paste, select some cells in columns for which the clipboard contains data.",
                    Caption = "CAKE",
                    Icon = TaskDialogIcon.Information
                };
                dialog.Buttons.Add(TaskDialogButton.OK);
                dialog.DefaultButton = TaskDialogButton.OK;
                dialog.SizeToContent = true;
                TaskDialog.ShowDialog(this, dialog, TaskDialogStartupLocation.CenterOwner);
            }
        }
        else
        {
            // With one cell selected, the paste covers every grid column from the current one
            // rightward and one grid row per data row, starting at the current row. The current
            // cell is deselected so that afterwards only written cells are selected.
            int targetStartRow = grid.CurrentCell.RowIndex;
            int targetColIdx = grid.CurrentCell.ColumnIndex;
            bool pasted = false;
            grid.CurrentCell.Selected = false;
            bool atLeastOneColMatch = false;
            // With a header, the paste goes ahead only if some column from the current one
            // rightward can take a field. Column 0 counts whenever it is in range, even if the
            // header has no time column, and any other column counts when a header names its
            // compartment. The scan stops at the first such column.
            if (targetColumns != null)
            {
                //verify we have at least one data column to the right of the target column
                for (int ci = 0; ci < grid.ColumnCount - targetColIdx; ci++)
                {
                    if ((ci + targetColIdx) == 0) //time column
                    {
                        atLeastOneColMatch = true;
                    }
                    else
                    {
                        string compartmentName = string.Empty;
                        if (Bindings.Model.StudyOptions.StudyMode == StudyMode.WaterSediment)
                        {
                            string shortName = Bindings.Model.DefaultTopology.CompartmentDisplayNames[(int)Math.Floor((ci + targetColIdx - 1) / 2.0)];
                            if ((ci + targetColIdx) % 2 == 1)
                            {
                                compartmentName = shortName + "_W";
                            }
                            else
                            {
                                compartmentName = shortName + "_S";
                            }
                        }
                        else
                        {
                            compartmentName = Bindings.Model.DefaultTopology.CompartmentDisplayNames[ci + targetColIdx - 1];
                        }

                        if (targetColumns.IndexOf(
                                targetColumns.FirstOrDefault(x =>
                                    x == compartmentName || Regex.Match(x, $"\\s*{compartmentName}\\s*\\(.*?\\)").Success)) >= 0)
                        {
                            atLeastOneColMatch = true;
                        }
                    }

                    if (atLeastOneColMatch)
                    {
                        break;
                    }
                }
            }
            else
            {
                atLeastOneColMatch = true;
            }
            if (atLeastOneColMatch)
            {
                for (int ri = firstRow; ri < cells.Count; ri++)
                {
                    // A target row at or past PermanentCount first gets a new observation with NaN
                    // time appended. Pasting ten data rows starting two rows before PermanentCount
                    // therefore appends eight.
                    if (ri - firstRow + targetStartRow >= Bindings.Data.PermanentCount)
                    {
                        ObservationBinding y = new ObservationBinding(Bindings.Data,new Observation(double.NaN,Bindings.Model.DefaultTopology.CompartmentNames),Bindings.Model,true);
                        Bindings.Data.Add(y);
                    }

                    for (int ci = 0; ci < grid.ColumnCount - targetColIdx; ci++)
                    {
                        int sCellIndex;
                        if (targetColumns != null)
                        {
                            if ((ci + targetColIdx) == 0) //time column
                            {
                                // When the header has no time column this is -1, and column 0 is
                                // left as it is.
                                sCellIndex = timeCol;
                            }
                            else
                            {
                                string compartmentName = string.Empty;
                                if (Bindings.Model.StudyOptions.StudyMode == StudyMode.WaterSediment)
                                {
                                    string shortName =  Bindings.Model.DefaultTopology.CompartmentDisplayNames[(int)Math.Floor((ci + targetColIdx - 1)/2.0)];
                                    if ((ci + targetColIdx) % 2 == 1)
                                    {
                                        compartmentName = shortName + "_W";
                                    }
                                    else
                                    {
                                        compartmentName = shortName + "_S";
                                    }
                                }
                                else
                                {
                                    compartmentName = Bindings.Model.DefaultTopology.CompartmentDisplayNames[ci + targetColIdx - 1];
                                }

                                sCellIndex = targetColumns.IndexOf(targetColumns.FirstOrDefault(x => x == compartmentName || Regex.Match(x,$"\\s*{compartmentName}\\s*\\(.*?\\)").Success));
                                if (sCellIndex >= timeCol && timeCol > -1)
                                {
                                    sCellIndex++;
                                }
                            }
                        }
                        else
                        {
                            // Without a header, grid column targetColIdx + ci takes field ci, and
                            // columns past the end of the row are skipped.
                            sCellIndex = ci < cells[ri].Length ? ci : -1;
                        }

                        if (sCellIndex >= 0)
                        {
                            // Data row ri lands on grid row targetStartRow + ri - firstRow, so the
                            // header row takes no grid row.
                            DataGridViewCell tc = grid.Rows[ri - firstRow + targetStartRow].Cells[ci + targetColIdx];
                            try
                            {
                              
                                tc.Value = IoUtils.ReadNumberLocalOrInvariant(cells[ri][sCellIndex], true);
                              
                            }
                            catch (FormatException)
                            {
                                tc.Value = double.NaN;
                                hadProblem = true;
                            }

                            // Each written cell is selected, so the pasted region ends up as the
                            // selection.
                            tc.Selected = true;
                            pasted= true;
                        }
                    }
                }
            }

            // pasted stays false when no column matched, or when the data held only a header row
            // and the row loop never ran.
            if (!pasted)
            {
                TaskDialogPage dialog = new TaskDialogPage()
                {
                    Text = "Nothing was pasted, because the columns to the right of the selected cell did not match any columns in the pasted data." + Environment.NewLine + Environment.NewLine + "To paste, place the selection at the upper left of the region you wish to paste over, or select a range of cells to paste into.",
                    Caption = "CAKE",
                    Icon = TaskDialogIcon.Information
                };
                dialog.Buttons.Add(TaskDialogButton.OK);
                dialog.DefaultButton = TaskDialogButton.OK;
                dialog.SizeToContent = true;
                TaskDialog.ShowDialog(dialog, TaskDialogStartupLocation.CenterOwner);
            }
        }

        // One warning covers every field that failed to parse in either branch; those cells now
        // hold NaN.
        if (hadProblem)
        {
            TaskDialogPage dialog = new TaskDialogPage()
            {
                Text = "There was an error with the data you pasted." + Environment.NewLine + "Invalid entries have been omitted from the data.",
                Caption = "CAKE",
                Icon = TaskDialogIcon.Warning
            };
            dialog.Buttons.Add(TaskDialogButton.OK);
            dialog.DefaultButton = TaskDialogButton.OK;
            dialog.SizeToContent = true;
            TaskDialog.ShowDialog(dialog, TaskDialogStartupLocation.CenterOwner);
        }

        // Only one item, the one at index PermanentCount, is removed, even if more lie beyond it.
        if (Bindings.Data.PermanentCount < Bindings.Data.Count)
        {
            Bindings.Data.RemoveAt(Bindings.Data.PermanentCount);
        }
        // Mono's grid loses a row when the pending row is removed, so it rereads the list and the
        // pasted cells are selected again.
        var pastedCells = grid.SelectedCells.Cast<DataGridViewCell>().Select(x => (x.ColumnIndex, x.RowIndex)).ToList();
        Bindings.Data.BeginUpdate();
        Bindings.Data.EndUpdate();
        // Cells whose row index is no longer below the grid's RowCount are skipped.
        foreach (var (column, row) in pastedCells.Where(x => x.RowIndex < grid.RowCount)) grid[column, row].Selected = true;
    }

    /// <summary>
    /// Runs before a paste writes values. If any selected cell lies at or past PermanentCount, the
    /// selection is saved and cleared. The current cell moves to the top-left cell if it sits on
    /// such a row, and an empty observation with NaN time is appended. The saved cells are then
    /// selected again, each row clamped to PermanentCount-1 as counted after the append. The
    /// current cell goes to the last saved cell, clamped the same way.
    /// </summary>
    private void FixSelectionIssuesWhenPastingToLastRow()
    {
        if (grid.SelectedCells.Cast<DataGridViewCell>().Any(x => x.RowIndex >= Bindings.Data.PermanentCount))
        {
            var selectedCells = grid.SelectedCells.Cast<DataGridViewCell>().ToList();
                
            grid.ClearSelection();
            
            if (grid.CurrentCell != null && grid.CurrentCell.RowIndex >= Bindings.Data.PermanentCount)
            {
                grid.CurrentCell = grid[0,0];
            }

            ObservationBinding newItem = new ObservationBinding(Bindings.Data, new Observation(double.NaN,Bindings.Model.DefaultTopology.CompartmentNames), Bindings.Model,true);
            Bindings.Data.Add(newItem);

            grid.ClearSelection();
            
            DataGridViewCell lastSelectedCell = selectedCells.Last();
            grid.CurrentCell = grid[lastSelectedCell.ColumnIndex,Math.Min(lastSelectedCell.RowIndex,Bindings.Data.PermanentCount-1)];

            foreach (DataGridViewCell selectedCell in selectedCells)
            {
                grid[selectedCell.ColumnIndex,Math.Min(selectedCell.RowIndex,Bindings.Data.PermanentCount-1)].Selected = true;
            }
            
        }
    }

    /// <summary>
    /// Passes false, unlike the paste writers, which pass true and catch FormatException. Here a
    /// NaN result is what marks text as not a number, so the flag is false and the value is NaN.
    /// </summary>
    private static (bool, double) TryParseNumber(string stringNumber)
    {
        double d = IoUtils.ReadNumberLocalOrInvariant(stringNumber,false);
      
        
        return (!double.IsNaN(d),d);
    }

    /// <summary>
    /// Handles editing keys. Ctrl+V and Shift+Insert paste clipboard text. Ctrl+X and Shift+Delete
    /// put the selection on the clipboard and then empty it. Delete and Backspace without modifiers
    /// empty the selected cells. Ctrl+Delete and Ctrl+Backspace remove every row that has a
    /// selected cell.
    /// </summary>
    private void Grid_KeyDown(object? sender, KeyEventArgs e)
    {

        // A read-only grid, as during a fit, ignores all of these keys.
        if (grid.ReadOnly)
        {
            return;
        }

        bool isPasteShortcut = (e.Modifiers == Keys.Control && e.KeyCode == Keys.V) || (e.Modifiers == Keys.Shift && e.KeyCode == Keys.Insert);
        bool isCopyShortcut = (e.Modifiers == Keys.Control && e.KeyCode == Keys.X) || (e.Modifiers == Keys.Shift && e.KeyCode == Keys.Delete);
        bool isDeleteKey = e.Modifiers == 0 && (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back);
        bool isCutShortcut = e.Modifiers == Keys.Control && (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back);

        if (isPasteShortcut)
        {
            string s = Clipboard.GetText();
            // Windows line ends become plain newlines, so the split on '\n' leaves no '\r' on the
            // last field of a line.
            s = s.Replace("\r\n", "\n");
            PasteText(s, '\t', '\n');
        }
        if (isCopyShortcut)
        {
            DataObject d = grid.GetClipboardContent();
            if (d!= null)
            {
                Clipboard.SetDataObject(d);
            }
        }

        if (isDeleteKey || isCopyShortcut)
        {
            // Emptying writes DBNull, which CellFormatting shows in the empty-cell colour. The
            // grid's new row is skipped.
            foreach (DataGridViewCell tc in grid.SelectedCells.Cast<DataGridViewCell>().Where(cell => !grid.Rows[cell.RowIndex].IsNewRow))
            {
                tc.Value = DBNull.Value;
            }
        }
        
        if (isCutShortcut)
        {
            // Each row is listed once, however many of its cells are selected. The list is then
            // sorted descending, so removing a higher index never shifts a lower one still to be
            // removed. Example: selected cells in rows 2, 5 and 2 give removals 5, then 2.
            List<int> rowsToRemove = [];
            foreach (DataGridViewCell tc in grid.SelectedCells)
            {
                if (!rowsToRemove.Contains(tc.RowIndex))
                {
                    rowsToRemove.Add(tc.RowIndex);
                }
            }

            rowsToRemove.Sort();
            rowsToRemove.Reverse();

            foreach (DataGridViewCell selectedCell in grid.SelectedCells)
            {
                selectedCell.Selected = false;
            }

            // No current cell is left on a row about to be removed.
            grid.CurrentCell = null;
            
            // Rows are removed from the bound list, whose indexes match the grid's rows; Mono's grid
            // removes only its own row when a bound row is removed through Rows.
            foreach (int rowsToRemove2 in rowsToRemove.Where(ri => !grid.Rows[ri].IsNewRow))
            {
                Bindings.Data.RemoveAt(rowsToRemove2);
            }
        }
        
    }

    /// <summary>
    /// Mono's grid starts editing the current cell on the V of Ctrl+V (and the X of Ctrl+X) before
    /// its KeyDown, so on Mono these keys go to Grid_KeyDown from here, ahead of the grid, and Ctrl+C
    /// copies the selected cells from here, as Windows' grid does itself. Escape on
    /// a new row fails in Mono's CancelEdit, so there the typed value becomes NaN (an empty cell)
    /// and the grid is rebound, which drops the empty row.
    /// </summary>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
        if (Type.GetType("Mono.Runtime") != null && keyData == Keys.Escape && grid.IsCurrentCellInEditMode && grid.CurrentCell.RowIndex >= Bindings.Data.PermanentCount)
        {
            grid.EditingControl.Text = double.NaN.ToString();
            UpdateData();
            return true;
        }
        if (Type.GetType("Mono.Runtime") != null && !grid.IsCurrentCellInEditMode && (keyData == (Keys.Control | Keys.V) || keyData == (Keys.Control | Keys.X)))
        {
            // Only the key code is kept, without Ctrl, so ProcessKeyPreview can compare it with
            // the key of a key-up message.
            monoShortcutKey = keyData & Keys.KeyCode;
            // The new KeyEventArgs carries Ctrl and the key, so Grid_KeyDown sees the usual paste
            // or cut shortcut and applies its read-only check.
            Grid_KeyDown(grid, new KeyEventArgs(keyData));
            return true;
        }
        if (Type.GetType("Mono.Runtime") != null && !grid.IsCurrentCellInEditMode && keyData == (Keys.Control | Keys.C))
        {
            monoShortcutKey = Keys.C;
            if (grid.GetClipboardContent() is DataObject d)
            {
                Clipboard.SetDataObject(d);
            }
            return true;
        }
        return base.ProcessCmdKey(ref msg, keyData);
    }

    /// <summary>
    /// Mono's grid also starts editing on the key-up of Ctrl+V, Ctrl+X and Ctrl+C, so on Mono that key-up
    /// is kept from it. Mono's clipboard can handle the key-up of Ctrl first, so the key is the one
    /// ProcessCmdKey took, not one read with the modifiers held now.
    /// </summary>
    protected override bool ProcessKeyPreview(ref Message m)
    {
        // 0x101 is WM_KEYUP, whose WParam holds the virtual key code compared here. The stored key
        // is cleared so that only one key-up is swallowed.
        if (Type.GetType("Mono.Runtime") != null && m.Msg == 0x101 && (Keys)(int)m.WParam == monoShortcutKey)
        {
            monoShortcutKey = Keys.None;
            return true;
        }
        return base.ProcessKeyPreview(ref m);
    }

    /// <summary>
    /// Called after each binding. Columns are made not sortable before the switch to
    /// ColumnHeaderSelect, which WinForms refuses while any column sorts automatically. Header
    /// height is then fitted to the header text.
    /// </summary>
    private void Grid_DataBindingComplete(object? sender, DataGridViewBindingCompleteEventArgs e)
    {
        
        //remove sortable headers
        foreach (DataGridViewColumn c in grid.Columns)
        {
            c.SortMode = DataGridViewColumnSortMode.NotSortable;
        }
        Console.WriteLine("DB complete: " +Text);
        grid.SelectionMode = DataGridViewSelectionMode.ColumnHeaderSelect;
        grid.AutoResizeColumnHeadersHeight ();
    }

    private void Grid_DataError(object? sender, DataGridViewDataErrorEventArgs e)
    {
        // Only errors that carry an exception get the warning and are cancelled.
        if (e.Exception != null)
        {
            TaskDialogPage dialog = new TaskDialogPage()
            {
                Text = "There was an error with the data you entered." + Environment.NewLine + "Invalid entries have been reverted.",
                Caption = "CAKE",
                Icon = TaskDialogIcon.Warning
            };
            dialog.Buttons.Add(TaskDialogButton.OK);
            dialog.DefaultButton = TaskDialogButton.OK;
            dialog.SizeToContent = true;
            TaskDialog.ShowDialog(dialog, TaskDialogStartupLocation.CenterOwner);
            e.Cancel = true;
        }
    }
    
    /// <summary>
    /// Built once by the provider in the constructor and added to this page; every handler and
    /// paste method works on it.
    /// </summary>
    private readonly RescalingDataGridView grid;
    // The key of the Ctrl+V, Ctrl+X or Ctrl+C that ProcessCmdKey took on Mono, until its key-up.
    private Keys monoShortcutKey;
}
