/*
 * Draws a two-tier column header for a grid whose header texts take the form "group:label".
 * CellPainting paints each header cell itself, leaving the top half of every column after the
 * first four for a group band and showing only the text after the last colon. The Paint handler
 * then fills that upper half above each group's visible columns with one coloured band, the group
 * name and a "+" or "−" mark. Scrolling repaints that upper strip, and each added column is made
 * unsortable.
 */
using System.Drawing;

namespace Com.Norritor.Cake.CakeApp.UI.Controls
{
    public class FitSummariesDataGridView : RescalingDataGridView
    {
        private System.ComponentModel.IContainer? components = null;

        /// <summary>
        /// Keyed by the text before the colon in a header; Paint indexes it directly, so a group
        /// prefix missing here raises KeyNotFoundException while painting.
        /// </summary>
        static Dictionary<string, Color> compartmentHeaderColours = new()
        {
            { "Parent", Color.FromArgb(0, 117, 220) },
            { "A1", Color.FromArgb(255, 0, 16) },
            { "A2", Color.FromArgb(255, 164, 5) },
            { "A3", Color.FromArgb(255, 80, 5) },
            { "A4", Color.FromArgb(255, 168, 187) },
            { "B1", Color.FromArgb(43, 206, 72) },
            { "B2", Color.FromArgb(143, 124, 0) },
            { "B3", Color.FromArgb(0, 92, 49) },
            { "B4", Color.FromArgb(148, 255, 181) },
            { "C1", Color.FromArgb(194, 0, 136) },
            { "C2", Color.FromArgb(116, 10, 255) },
            { "C3", Color.FromArgb(153, 0, 0) },
            { "C4", Color.FromArgb(240, 163, 255) },
            { "D1", Color.FromArgb(255, 225, 0) },
            { "D2", Color.FromArgb(128, 128, 128) },
            { "D3", Color.FromArgb(0, 153, 143) },
            { "D4", Color.FromArgb(255, 204, 153) },
            { "Parent_Total", Color.FromArgb(0, 0, 0) },
            { "Parent_W",  Color.FromArgb(0, 117, 220) },
            { "Parent_S",  Color.FromArgb(150, 75, 0) }
        };

        public FitSummariesDataGridView()
        {
            InitializeComponent();
            base.CellFormatting += CellFormatting;
            base.CellPainting += CellPainting;
            base.Paint += Paint;
            this.Scroll += OnScroll;
            base.ColumnAdded += ColumnAdded;
            // Cuts flicker, since the header is painted in two passes, cells first and bands over
            // them.
            this.DoubleBuffered = true;
        }
        private void CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            DataGridView grid = (DataGridView)sender;
            DataGridViewRow row = grid.Rows[e.RowIndex];
            if (row.Cells[e.ColumnIndex].Value is DBNull)
            {
                // Format null cells as a shining beacon 
                e.CellStyle.BackColor = Color.FromArgb(193, 227, 237);
            }
        }

        private void CellPainting(object? sender, DataGridViewCellPaintingEventArgs e)
        {
            // Body cells keep default painting; only the header row (index -1) is drawn here,
            // including the top-left corner cell whose ColumnIndex is -1.
            if (e.RowIndex > -1)
            {
                return;
            }

            Rectangle cellbounds = e.CellBounds;
            // The band drawn by Paint is shifted one pixel left in the same way, so cell outlines
            // and band outlines line up.
            cellbounds.X -= 1;
            // Columns 0 to 3 keep the full header height. With a 40-pixel header, a later cell
            // starts 19 pixels down and is 21 high, meeting the 19-pixel band Paint draws above
            // it.
            if (e.ColumnIndex > 3)
            {
                cellbounds.Y = cellbounds.Y + (e.CellBounds.Height / 2 - 1);
                cellbounds.Height = e.CellBounds.Height / 2 + 1;
            }

            e.PaintBackground(cellbounds, true);
            StringFormat stringFormat = new StringFormat();
            stringFormat.Alignment = StringAlignment.Center;
            stringFormat.LineAlignment = StringAlignment.Center;

            // Only the part after the last colon is shown, so "A1:x" reads "x"; a header with no
            // colon shows whole.
            e.Graphics.DrawString(
                e.Value?.ToString().Split(':').Last(),
                this.ColumnHeadersDefaultCellStyle.Font, 
                new SolidBrush(this.ColumnHeadersDefaultCellStyle.ForeColor),
                cellbounds, 
                stringFormat);

            using (Pen p = new Pen(SystemColors.ControlLight, 1))
            {
                e.Graphics.DrawRectangle(p, cellbounds);
            }

            // Marks the cell as done so the grid does not paint its default header over this one.
            e.Handled = true;
        }

        private void Paint(object? sender, PaintEventArgs e)
        {
            // Distinct group prefixes taken from the text before the first colon, in column order.
            IEnumerable<string> compartments = Columns.Cast<DataGridViewColumn>()
                .Select(x => x.HeaderText)
                .Where(x => x.Contains(':'))
                .Select(x => x.Split(':').First())
                .Distinct();

            IEnumerable<Rectangle> columnHeaderRectangles = Enumerable.Range(0, this.Columns.Count)
                .Select(x => GetCellDisplayRectangle(x, -1, true));

            foreach (string compartment in compartments)
            {
                // Matching on the prefix plus its colon keeps "Parent" apart from "Parent_W" and
                // "Parent_S".
                IEnumerable<DataGridViewColumn> columns = this.Columns.Cast<DataGridViewColumn>().Where(x => x.HeaderText.StartsWith(compartment + ':'));

                int startIndex = columns.First().Index;
                // Hidden or scrolled-off columns give a zero-height rectangle and are dropped; a
                // group with no visible column gets no band.
                IEnumerable<Rectangle> positions = columns.Select(x => columnHeaderRectangles.ElementAt(x.Index)).Where(x => x.Height > 0);

                if (!positions.Any())
                    continue;
                Rectangle bounds = positions.First();
                // The band starts at the first visible column and spans their summed widths, e.g.
                // widths 60, 60 and 80 give 200 pixels; this covers the right cells only when the
                // group's columns sit side by side.
                bounds.Width = positions.Select(x => x.Width).Sum();
                int height = positions.Select(x => x.Height).Max();
                bounds.Height = (height / 2 - 1);
                bounds.X -= 1;

                // The Parent_Total band is black, so its name is drawn in white.
                Color foreColor = compartment != "Parent_Total" ? this.ColumnHeadersDefaultCellStyle.ForeColor : Color.White;

                e.Graphics.FillRectangle(new SolidBrush(compartmentHeaderColours[compartment]), bounds);
                e.Graphics.DrawRectangle(new Pen(SystemColors.ControlLight), bounds);

                StringFormat stringFormat = new StringFormat();
                stringFormat.Alignment = StringAlignment.Center;
                stringFormat.LineAlignment = StringAlignment.Center;
                stringFormat.FormatFlags = StringFormatFlags.NoClip;

                e.Graphics.DrawString(
                compartment,
                this.ColumnHeadersDefaultCellStyle.Font,
                new SolidBrush(foreColor),
                bounds,
                stringFormat);

                // "+" when the group has a single column, counting hidden ones, and "−" otherwise.
                string expanderString = columns.Count() == 1 ? "+" : "−";

                StringFormat expanderFormat = new StringFormat();
                expanderFormat.Alignment = StringAlignment.Far;
                expanderFormat.LineAlignment = StringAlignment.Center;
                expanderFormat.FormatFlags = StringFormatFlags.NoClip;

                Font expanderFont = new Font(FontFamily.GenericSansSerif, 14, FontStyle.Regular);

                e.Graphics.DrawString(
                expanderString,
                expanderFont,
                new SolidBrush(this.ColumnHeadersDefaultCellStyle.ForeColor),
                bounds,
                expanderFormat);
            }
        }

        private void OnScroll(object? sender, ScrollEventArgs e)
        {
            Rectangle region = this.DisplayRectangle;
            // Invalidates just the top half of the header, where bands spanning several columns
            // are drawn, so they are redrawn at their new position.
            region.Height = this.ColumnHeadersHeight / 2;
            this.Invalidate(region);
        }

        private void ColumnAdded(object? sender, DataGridViewColumnEventArgs e)
        {
            // Clicking a header never sorts the rows.
            e.Column.SortMode = DataGridViewColumnSortMode.NotSortable;
        }

        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed before the base grid releases its own resources.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
