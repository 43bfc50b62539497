// Part of the stand-in for System.Windows.Forms.DataVisualization.Charting: draws a Chart with System.Drawing
// (titles, legend, axes with numeric tick labels and axis titles, line and marker series) and raises PostPaint.

using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Globalization;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting;

/// <summary>Draws one chart into a width × height pixel area of a Graphics.</summary>
internal sealed class ChartRenderer
{
    private static readonly Color[] Palette =
    {
        Color.FromArgb(65, 140, 240), Color.FromArgb(252, 180, 65), Color.FromArgb(224, 64, 10),
        Color.FromArgb(5, 100, 146), Color.FromArgb(191, 191, 191), Color.FromArgb(26, 59, 105),
        Color.FromArgb(255, 227, 130), Color.FromArgb(18, 156, 221), Color.FromArgb(202, 107, 75),
    };

    private readonly Chart chart;
    private readonly Graphics g;
    private readonly int width;
    private readonly int height;
    private readonly ChartGraphics chartGraphics;

    public ChartRenderer(Chart chart, Graphics g, int width, int height)
    {
        this.chart = chart;
        this.g = g;
        this.width = width;
        this.height = height;
        chartGraphics = new ChartGraphics(g, width, height);
    }

    public void Render()
    {
        GraphicsState state = g.Save();
        g.SmoothingMode = SmoothingMode.AntiAlias;
        g.TextRenderingHint = TextRenderingHint.AntiAlias;
        if (chart.BackColor.A > 0)
        {
            using SolidBrush back = new SolidBrush(chart.BackColor);
            g.FillRectangle(back, 0, 0, width, height);
        }

        float pad = Math.Max(4f, Math.Min(width, height) / 50f);
        RectangleF rest = new RectangleF(pad, pad, width - (2 * pad), height - (2 * pad));
        rest = DrawTitles(rest);
        List<Action> legendPostPaints = new List<Action>();
        foreach (Legend legend in chart.Legends)
        {
            rest = DrawLegend(legend, rest, legendPostPaints);
        }

        List<ChartArea> areas = chart.ChartAreas.ToList();
        for (int i = 0; i < areas.Count; i++)
        {
            // Several areas share the space left, one above the other.
            float areaHeight = rest.Height / areas.Count;
            DrawArea(areas[i], i == 0, new RectangleF(rest.X, rest.Y + (i * areaHeight), rest.Width, areaHeight));
        }

        g.Restore(state);
        // PostPaint is raised here only for legend series-symbol cells and then for the whole
        // chart, all after every part is drawn. The library also raises it for other elements,
        // such as chart areas.
        foreach (Action postPaint in legendPostPaints)
        {
            postPaint();
        }
        chart.RaisePostPaint(new ChartPaintEventArgs(chart, new ElementPosition(0, 0, 100, 100), chartGraphics));
    }

    private RectangleF DrawTitles(RectangleF rest)
    {
        foreach (Title title in chart.Titles)
        {
            if (string.IsNullOrEmpty(title.Text))
            {
                continue;
            }
            SizeF size = g.MeasureString(title.Text, title.Font, (int)Math.Max(1, rest.Width));
            using StringFormat format = new StringFormat { Alignment = StringAlignment.Center };
            g.DrawString(title.Text, title.Font, Brushes.Black, new RectangleF(rest.X, rest.Y, rest.Width, size.Height), format);
            rest = new RectangleF(rest.X, rest.Y + size.Height, rest.Width, Math.Max(0, rest.Height - size.Height));
        }
        return rest;
    }

    private IEnumerable<Series> SeriesOfLegend(Legend legend) =>
        chart.Series.Where(s => s.IsVisibleInLegend
            && (s.Legend == legend.Name || (chart.Legends.FindByName(s.Legend) == null && chart.Legends[0] == legend)));

    private RectangleF DrawLegend(Legend legend, RectangleF rest, List<Action> postPaints)
    {
        List<Series> items = legend.Enabled ? SeriesOfLegend(legend).ToList() : new List<Series>();
        if (items.Count == 0)
        {
            return rest;
        }

        float rowHeight = legend.Font.GetHeight(g) * 1.2f;
        float symbolWidth = rowHeight * 2;
        float gap = rowHeight / 2;
        float[] itemWidths = items.Select(s => symbolWidth + g.MeasureString(LegendText(s), legend.Font).Width + gap).ToArray();
        bool horizontal = legend.Docking == Docking.Top || legend.Docking == Docking.Bottom;

        // Lay the items out in rows: as many per row as fit across for top and bottom legends, one per row otherwise.
        List<List<int>> rows = new List<List<int>>();
        float rowWidth = float.MaxValue;
        for (int i = 0; i < items.Count; i++)
        {
            if (!horizontal || rows.Count == 0 || rowWidth + itemWidths[i] > rest.Width)
            {
                rows.Add(new List<int>());
                rowWidth = 0;
            }
            rows[rows.Count - 1].Add(i);
            rowWidth += itemWidths[i];
        }
        float boxWidth = Math.Min(rest.Width, rows.Max(r => r.Sum(i => itemWidths[i])));
        float boxHeight = Math.Min(rest.Height, rows.Count * rowHeight);

        RectangleF box;
        switch (legend.Docking)
        {
            case Docking.Top:
                box = new RectangleF(rest.X + ((rest.Width - boxWidth) / 2), rest.Y, boxWidth, boxHeight);
                rest = new RectangleF(rest.X, rest.Y + boxHeight + gap, rest.Width, Math.Max(0, rest.Height - boxHeight - gap));
                break;
            case Docking.Bottom:
                box = new RectangleF(rest.X + ((rest.Width - boxWidth) / 2), rest.Bottom - boxHeight, boxWidth, boxHeight);
                rest = new RectangleF(rest.X, rest.Y, rest.Width, Math.Max(0, rest.Height - boxHeight - gap));
                break;
            case Docking.Left:
                box = new RectangleF(rest.X, rest.Y + ((rest.Height - boxHeight) / 2), boxWidth, boxHeight);
                rest = new RectangleF(rest.X + boxWidth + gap, rest.Y, Math.Max(0, rest.Width - boxWidth - gap), rest.Height);
                break;
            default:
                box = new RectangleF(rest.Right - boxWidth, rest.Y + ((rest.Height - boxHeight) / 2), boxWidth, boxHeight);
                rest = new RectangleF(rest.X, rest.Y, Math.Max(0, rest.Width - boxWidth - gap), rest.Height);
                break;
        }

        if (legend.BackColor.A > 0)
        {
            using SolidBrush back = new SolidBrush(legend.BackColor);
            g.FillRectangle(back, box);
        }
        using StringFormat format = new StringFormat { LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap };
        for (int r = 0; r < rows.Count; r++)
        {
            float x = box.X + ((box.Width - rows[r].Sum(i => itemWidths[i])) / 2);
            float y = box.Y + (r * rowHeight);
            foreach (int i in rows[r])
            {
                Series series = items[i];
                RectangleF symbol = new RectangleF(x, y, symbolWidth, rowHeight);
                DrawSymbol(series, chart.Series.IndexOf(series), symbol);
                g.DrawString(LegendText(series), legend.Font, Brushes.Black,
                    new RectangleF(x + symbolWidth, y, itemWidths[i] - symbolWidth, rowHeight), format);
                ElementPosition position = new ElementPosition(symbol.X * 100f / width, symbol.Y * 100f / height,
                    symbol.Width * 100f / width, symbol.Height * 100f / height);
                LegendCell cell = new LegendCell(LegendCellType.SeriesSymbol, new LegendItem(series.Name));
                postPaints.Add(() => chart.RaisePostPaint(new ChartPaintEventArgs(cell, position, chartGraphics)));
                x += itemWidths[i];
            }
        }
        return rest;
    }

    private static string LegendText(Series series) => string.IsNullOrEmpty(series.LegendText) ? series.Name : series.LegendText;

    private Color ColorOf(Series series, int index) => series.Color.IsEmpty ? Palette[index % Palette.Length] : series.Color;

    /// <summary>
    /// Only Point and Bubble count as marker types, so every other chart type, such as Column or
    /// Area, is drawn as a line. The library draws each type in its own form. Bubbles here take the
    /// fixed MarkerSize, while the library sizes them by a second Y value.
    /// </summary>
    private static bool IsMarkerType(Series series) =>
        series.ChartType == SeriesChartType.Point || series.ChartType == SeriesChartType.Bubble;

    private void DrawSymbol(Series series, int index, RectangleF cell)
    {
        Color color = ColorOf(series, index);
        float midY = cell.Y + (cell.Height / 2);
        if (!IsMarkerType(series))
        {
            using Pen pen = LinePen(series, color, Math.Max(1, series.BorderWidth));
            g.DrawLine(pen, cell.X + (cell.Width * 0.1f), midY, cell.Right - (cell.Width * 0.1f), midY);
        }
        if (IsMarkerType(series) || series.MarkerStyle != MarkerStyle.None)
        {
            float size = Math.Min(cell.Height * 0.8f, Math.Max(3, series.MarkerSize));
            using SolidBrush brush = new SolidBrush(color);
            g.FillEllipse(brush, cell.X + (cell.Width / 2) - (size / 2), midY - (size / 2), size, size);
        }
    }

    private static Pen LinePen(Series series, Color color, float width)
    {
        Pen pen = new Pen(color, width);
        // Only Dash and Dot get a dash pattern. DashDot, DashDotDot and any other style leave the
        // pen solid, unlike the library, which draws each of them.
        switch (series.BorderDashStyle)
        {
            case ChartDashStyle.Dash:
                pen.DashStyle = DashStyle.Dash;
                break;
            case ChartDashStyle.Dot:
                pen.DashStyle = DashStyle.Dot;
                break;
        }
        return pen;
    }

    private void DrawArea(ChartArea area, bool isFirst, RectangleF bounds)
    {
        List<Series> seriesList = chart.Series
            .Where(s => s.ChartArea == area.Name || (isFirst && chart.ChartAreas.FindByName(s.ChartArea) == null))
            .ToList();
        IEnumerable<DataPoint> points = seriesList.SelectMany(s => s.Points);
        Scale xScale = Scale.Of(points.Select(p => p.XValue), area.AxisX);
        Scale yScale = Scale.Of(points.Where(p => p.YValues.Length > 0).Select(p => p.YValues[0]), area.AxisY);

        Axis ax = area.AxisX;
        Axis ay = area.AxisY;
        float tick = Math.Max(3f, ax.LabelStyle.Font.GetHeight(g) / 3);
        string[] yLabels = yScale.Ticks().Select(yScale.Label).ToArray();
        float yLabelWidth = yLabels.Length == 0 ? 0 : yLabels.Max(l => g.MeasureString(l, ay.LabelStyle.Font).Width);
        float xLabelHeight = ax.LabelStyle.Font.GetHeight(g);
        float xTitleHeight = string.IsNullOrEmpty(ax.Title) ? 0 : ax.TitleFont.GetHeight(g) * 1.2f;
        float yTitleHeight = string.IsNullOrEmpty(ay.Title) ? 0 : ay.TitleFont.GetHeight(g) * 1.2f;
        string lastXLabel = xScale.Label(xScale.Max);
        float rightMargin = g.MeasureString(lastXLabel, ax.LabelStyle.Font).Width / 2;

        RectangleF plot = RectangleF.FromLTRB(
            bounds.Left + yTitleHeight + yLabelWidth + tick + 2,
            bounds.Top + (ay.LabelStyle.Font.GetHeight(g) / 2),
            bounds.Right - rightMargin,
            bounds.Bottom - xTitleHeight - xLabelHeight - tick - 2);
        if (plot.Width < 4 || plot.Height < 4)
        {
            return;
        }

        if (area.BackColor.A > 0)
        {
            using SolidBrush back = new SolidBrush(area.BackColor);
            g.FillRectangle(back, plot);
        }

        float MapX(double x) => (float)(plot.Left + ((x - xScale.Min) / (xScale.Max - xScale.Min) * plot.Width));
        float MapY(double y) => (float)(plot.Bottom - ((y - yScale.Min) / (yScale.Max - yScale.Min) * plot.Height));

        // Grid lines, ticks and tick labels.
        using (Pen gridPen = new Pen(Color.LightGray, 1))
        using (Pen tickPen = new Pen(Color.Black, 1))
        using (StringFormat xFormat = new StringFormat { Alignment = StringAlignment.Center })
        using (StringFormat yFormat = new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center })
        {
            foreach (double x in xScale.Ticks())
            {
                float px = MapX(x);
                if (ax.MajorGrid.Enabled)
                {
                    g.DrawLine(gridPen, px, plot.Top, px, plot.Bottom);
                }
                g.DrawLine(tickPen, px, plot.Bottom, px, plot.Bottom + tick);
                g.DrawString(xScale.Label(x), ax.LabelStyle.Font, Brushes.Black, px, plot.Bottom + tick + 1, xFormat);
            }
            foreach (double y in yScale.Ticks())
            {
                float py = MapY(y);
                if (ay.MajorGrid.Enabled)
                {
                    g.DrawLine(gridPen, plot.Left, py, plot.Right, py);
                }
                g.DrawLine(tickPen, plot.Left - tick, py, plot.Left, py);
                g.DrawString(yScale.Label(y), ay.LabelStyle.Font, Brushes.Black, plot.Left - tick - 1, py, yFormat);
            }
        }

        // Axis lines: at the plot edges, or where the other axis asks them to cross.
        float xAxisY = IsInside(ay.Crossing, yScale) ? MapY(ay.Crossing) : plot.Bottom;
        float yAxisX = IsInside(ax.Crossing, xScale) ? MapX(ax.Crossing) : plot.Left;
        using (Pen axisPen = new Pen(Color.Black, Math.Max(1, ax.LineWidth)))
        {
            g.DrawLine(axisPen, plot.Left, xAxisY, plot.Right, xAxisY);
        }
        using (Pen axisPen = new Pen(Color.Black, Math.Max(1, ay.LineWidth)))
        {
            g.DrawLine(axisPen, yAxisX, plot.Top, yAxisX, plot.Bottom);
        }

        DrawAxisTitles(ax, ay, plot, bounds, xTitleHeight, yTitleHeight);

        // Series, clipped to the plot area (widened a little so markers on the edges stay whole).
        Region clip = g.Clip;
        float inflate = seriesList.Count == 0 ? 0 : seriesList.Max(s => Math.Max(s.MarkerSize, s.BorderWidth));
        RectangleF clipRect = plot;
        clipRect.Inflate(inflate, inflate);
        g.SetClip(clipRect, CombineMode.Intersect);
        foreach (Series series in seriesList)
        {
            DrawSeries(series, ColorOf(series, chart.Series.IndexOf(series)), MapX, MapY);
        }
        g.Clip = clip;
    }

    private static bool IsInside(double value, Scale scale) => !double.IsNaN(value) && value >= scale.Min && value <= scale.Max;

    private void DrawAxisTitles(Axis ax, Axis ay, RectangleF plot, RectangleF bounds, float xTitleHeight, float yTitleHeight)
    {
        if (xTitleHeight > 0)
        {
            using StringFormat format = new StringFormat { Alignment = ax.TitleAlignment, FormatFlags = StringFormatFlags.NoWrap };
            g.DrawString(ax.Title, ax.TitleFont, Brushes.Black, new RectangleF(plot.Left, bounds.Bottom - xTitleHeight, plot.Width, xTitleHeight), format);
        }
        if (yTitleHeight > 0)
        {
            // Drawn turned a quarter to the left, so "Far" is the top of the axis.
            GraphicsState state = g.Save();
            g.TranslateTransform(bounds.Left, plot.Bottom);
            g.RotateTransform(-90);
            using StringFormat format = new StringFormat { Alignment = ay.TitleAlignment, FormatFlags = StringFormatFlags.NoWrap };
            g.DrawString(ay.Title, ay.TitleFont, Brushes.Black, new RectangleF(0, 0, plot.Height, yTitleHeight), format);
            g.Restore(state);
        }
    }

    private void DrawSeries(Series series, Color color, Func<double, float> mapX, Func<double, float> mapY)
    {
        List<List<PointF>> runs = new List<List<PointF>> { new List<PointF>() };
        foreach (DataPoint point in series.Points)
        {
            double y = point.YValues.Length > 0 ? point.YValues[0] : double.NaN;
            if (double.IsNaN(point.XValue) || double.IsInfinity(point.XValue) || double.IsNaN(y) || double.IsInfinity(y))
            {
                // A missing value breaks the line.
                runs.Add(new List<PointF>());
                continue;
            }
            runs[runs.Count - 1].Add(new PointF(mapX(point.XValue), mapY(y)));
        }

        if (!IsMarkerType(series) && series.BorderWidth > 0)
        {
            using Pen pen = LinePen(series, color, series.BorderWidth);
            pen.LineJoin = LineJoin.Round;
            foreach (List<PointF> run in runs.Where(r => r.Count > 1))
            {
                g.DrawLines(pen, run.ToArray());
            }
        }
        // Every marker style is drawn as a filled circle, unlike the library, which draws squares,
        // diamonds, triangles and the other MarkerStyle shapes as named.
        if ((IsMarkerType(series) || series.MarkerStyle != MarkerStyle.None) && series.MarkerSize > 0)
        {
            float size = series.MarkerSize;
            using SolidBrush brush = new SolidBrush(color);
            foreach (PointF p in runs.SelectMany(r => r))
            {
                g.FillEllipse(brush, p.X - (size / 2), p.Y - (size / 2), size, size);
            }
        }
    }

    /// <summary>The range of an axis and its tick spacing, chosen from the data as 1, 2 or 5 times a power of ten.</summary>
    private sealed class Scale
    {
        public double Min { get; private set; }

        public double Max { get; private set; }

        public double Step { get; private set; }

        public static Scale Of(IEnumerable<double> values, Axis axis)
        {
            List<double> finite = values.Where(v => !double.IsNaN(v) && !double.IsInfinity(v)).ToList();
            double min = finite.Count > 0 ? finite.Min() : 0;
            double max = finite.Count > 0 ? finite.Max() : 1;
            if (!double.IsNaN(axis.Minimum))
            {
                min = axis.Minimum;
                max = Math.Max(max, min);
            }
            else if (min > 0 && min < max / 2)
            {
                // Positive data starting near zero is shown from zero.
                min = 0;
            }
            if (max - min < 1e-12 * Math.Max(1, Math.Abs(max)))
            {
                max = min + (min == 0 ? 1 : Math.Abs(min) / 10);
            }

            double step = NiceStep((max - min) / 6);
            Scale scale = new Scale
            {
                Step = step,
                Min = double.IsNaN(axis.Minimum) ? Math.Floor(min / step) * step : min,
                Max = Math.Ceiling(max / step) * step,
            };
            if (scale.Max <= scale.Min)
            {
                scale.Max = scale.Min + step;
            }
            return scale;
        }

        private static double NiceStep(double rough)
        {
            double power = Math.Pow(10, Math.Floor(Math.Log10(rough)));
            double fraction = rough / power;
            double nice = fraction <= 1 ? 1 : fraction <= 2 ? 2 : fraction <= 5 ? 5 : 10;
            return nice * power;
        }

        public IEnumerable<double> Ticks()
        {
            double first = Math.Ceiling((Min / Step) - 1e-9) * Step;
            for (int i = 0; first + (i * Step) <= Max + (Step * 1e-9); i++)
            {
                yield return first + (i * Step);
            }
        }

        public string Label(double value)
        {
            if (Math.Abs(value) < Step * 1e-9)
            {
                value = 0;
            }
            int decimals = Math.Max(0, (int)-Math.Floor(Math.Log10(Step) + 1e-9));
            return value.ToString("F" + Math.Min(decimals, 10), CultureInfo.CurrentCulture);
        }
    }
}
