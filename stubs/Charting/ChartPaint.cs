// Stand-in for the PostPaint types of System.Windows.Forms.DataVisualization.Charting that 003 uses
// (ChartPaintEventArgs, ChartGraphics, ElementPosition, LegendCell, LegendItem). Written from FitChart's handler.

using System.Drawing;

namespace System.Windows.Forms.DataVisualization.Charting;

/// <summary>Tells a PostPaint handler which element was just drawn, where, and on what.</summary>
public class ChartPaintEventArgs : EventArgs
{
    internal ChartPaintEventArgs(object chartElement, ElementPosition position, ChartGraphics chartGraphics)
    {
        ChartElement = chartElement;
        Position = position;
        ChartGraphics = chartGraphics;
    }

    /// <summary>The chart itself, or a <see cref="LegendCell"/>.</summary>
    public object ChartElement { get; }

    /// <summary>Where the element was drawn, in percent of the chart's width and height.</summary>
    public ElementPosition Position { get; }

    public ChartGraphics ChartGraphics { get; }
}

/// <summary>The drawing surface of a chart, with conversion from relative (percent) to pixel coordinates.</summary>
public class ChartGraphics
{
    private readonly float width;
    private readonly float height;

    internal ChartGraphics(Graphics graphics, float width, float height)
    {
        Graphics = graphics;
        this.width = width;
        this.height = height;
    }

    public Graphics Graphics { get; }

    /// <summary>Converts a point given in percent of the chart size into pixels.</summary>
    public PointF GetAbsolutePoint(PointF point) => new PointF(point.X * width / 100f, point.Y * height / 100f);
}

/// <summary>A rectangle in percent of the chart's width and height.</summary>
public class ElementPosition
{
    public ElementPosition(float x, float y, float width, float height)
    {
        X = x;
        Y = y;
        Width = width;
        Height = height;
    }

    public float X { get; set; }

    public float Y { get; set; }

    public float Width { get; set; }

    public float Height { get; set; }

    public float Right => X + Width;
}

/// <summary>One cell of a legend row: the series symbol or the text.</summary>
public class LegendCell
{
    internal LegendCell(LegendCellType cellType, LegendItem legendItem)
    {
        CellType = cellType;
        LegendItem = legendItem;
    }

    public LegendCellType CellType { get; }

    public LegendItem LegendItem { get; }
}

/// <summary>One row of a legend, standing for a series.</summary>
public class LegendItem
{
    internal LegendItem(string seriesName)
    {
        SeriesName = seriesName;
    }

    public string SeriesName { get; }
}
