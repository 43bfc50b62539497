// Stand-in for the enumerations of System.Windows.Forms.DataVisualization.Charting that 003 uses
// (Mono's charting assembly is only a shell). Written from 003's call sites; values as the callers need them.

namespace System.Windows.Forms.DataVisualization.Charting;

/// <summary>How a series is drawn: lines (Line, Spline) or markers (Point, Bubble).</summary>
public enum SeriesChartType
{
    Line,
    Spline,
    Point,
    Bubble,
}

/// <summary>Marker drawn at each point of a line series; point and bubble series always draw circles.</summary>
public enum MarkerStyle
{
    None,
    Circle,
}

/// <summary>Dash pattern of a series line.</summary>
public enum ChartDashStyle
{
    Solid,
    Dash,
    Dot,
}

/// <summary>Edge of the chart a legend is placed at.</summary>
public enum Docking
{
    Top,
    Right,
    Bottom,
    Left,
}

/// <summary>Part of a legend row reported to PostPaint.</summary>
public enum LegendCellType
{
    Text,
    SeriesSymbol,
}

/// <summary>Formats of <see cref="Chart.SaveImage(IO.Stream, ChartImageFormat)"/>. Emf and EmfDual both write an
/// enhanced metafile holding the chart as a bitmap (libgdiplus cannot record vector metafiles).</summary>
public enum ChartImageFormat
{
    Png,
    Emf,
    EmfDual,
}
