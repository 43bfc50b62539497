// Stand-in for the chart elements of System.Windows.Forms.DataVisualization.Charting that 003 uses (chart areas,
// axes, legends, series with their points, titles) and their named collections. Written from 003's call sites;
// plain data holders that the Chart stand-in draws.

using System.Collections.ObjectModel;
using System.Drawing;

namespace System.Windows.Forms.DataVisualization.Charting;

/// <summary>An element that has a name and belongs to a chart; changes to the collections repaint the chart.</summary>
public abstract class ChartNamedElement
{
    public string Name { get; set; } = string.Empty;

    internal Chart? Owner { get; set; }

    internal static Font DefaultFont() => new Font(FontFamily.GenericSansSerif, 8f);
}

/// <summary>A list of chart elements that can also be reached and created by name.</summary>
public class ChartNamedElementCollection<T> : Collection<T> where T : ChartNamedElement, new()
{
    private readonly Chart owner;

    internal ChartNamedElementCollection(Chart owner)
    {
        this.owner = owner;
    }

    public T this[string name] =>
        FindByName(name) ?? throw new ArgumentException($"A chart element with the name '{name}' could not be found.", nameof(name));

    /// <summary>Creates an element with the given name, adds it and returns it. FitChart may add a series name twice
    /// (one set of met curves per compartment); the name then reaches the first of them.</summary>
    public T Add(string name)
    {
        T item = new T { Name = name };
        Add(item);
        return item;
    }

    internal T? FindByName(string name)
    {
        foreach (T item in this)
        {
            if (item.Name == name)
            {
                return item;
            }
        }
        return null;
    }

    protected override void InsertItem(int index, T item)
    {
        if (item == null)
        {
            throw new ArgumentNullException(nameof(item));
        }
        item.Owner = owner;
        base.InsertItem(index, item);
        owner.ElementChanged();
    }

    protected override void SetItem(int index, T item)
    {
        if (item == null)
        {
            throw new ArgumentNullException(nameof(item));
        }
        this[index].Owner = null;
        item.Owner = owner;
        base.SetItem(index, item);
        owner.ElementChanged();
    }

    protected override void RemoveItem(int index)
    {
        this[index].Owner = null;
        base.RemoveItem(index);
        owner.ElementChanged();
    }

    protected override void ClearItems()
    {
        foreach (T item in this)
        {
            item.Owner = null;
        }
        base.ClearItems();
        owner.ElementChanged();
    }
}

/// <summary>A plotting area with an X and a Y axis.</summary>
public class ChartArea : ChartNamedElement
{
    public ChartArea()
    {
        AxisX = new Axis();
        AxisY = new Axis();
    }

    public Color BackColor { get; set; } = Color.Empty;

    public Axis AxisX { get; }

    public Axis AxisY { get; }

    public Axis[] Axes => new[] { AxisX, AxisY };
}

/// <summary>One axis of a chart area. NaN in Minimum and Crossing means "automatic".</summary>
public class Axis
{
    public Grid MajorGrid { get; } = new Grid();

    public LabelStyle LabelStyle { get; } = new LabelStyle();

    public string Title { get; set; } = string.Empty;

    public Font TitleFont { get; set; } = ChartNamedElement.DefaultFont();

    public StringAlignment TitleAlignment { get; set; } = StringAlignment.Center;

    /// <summary>Lowest value shown; NaN lets the chart choose from the data.</summary>
    public double Minimum { get; set; } = double.NaN;

    /// <summary>Value on this axis at which the perpendicular axis line is drawn; NaN draws it at the edge.</summary>
    public double Crossing { get; set; } = double.NaN;

    public int LineWidth { get; set; } = 1;
}

/// <summary>Grid lines at the major ticks of an axis.</summary>
public class Grid
{
    public bool Enabled { get; set; } = true;
}

/// <summary>Look of the tick labels of an axis.</summary>
public class LabelStyle
{
    public Font Font { get; set; } = ChartNamedElement.DefaultFont();
}

/// <summary>The key listing the series of the chart.</summary>
public class Legend : ChartNamedElement
{
    public Docking Docking { get; set; } = Docking.Right;

    public Color BackColor { get; set; } = Color.Empty;

    public bool Enabled { get; set; } = true;

    public Font Font { get; set; } = DefaultFont();
}

/// <summary>A text drawn above the chart areas.</summary>
public class Title : ChartNamedElement
{
    public string Text { get; set; } = string.Empty;

    public Font Font { get; set; } = DefaultFont();
}

/// <summary>A named list of points drawn in one style.</summary>
public class Series : ChartNamedElement
{
    public Series()
    {
        Points = new DataPointCollection(this);
    }

    /// <summary>Name of the chart area it is drawn in; an unknown name means the first area.</summary>
    public string ChartArea { get; set; } = string.Empty;

    /// <summary>Name of the legend it is listed in; an unknown name means the first legend.</summary>
    public string Legend { get; set; } = string.Empty;

    public SeriesChartType ChartType { get; set; } = SeriesChartType.Line;

    /// <summary>Colour of lines and markers; Empty picks one from a palette by position.</summary>
    public Color Color { get; set; } = Color.Empty;

    public int MarkerSize { get; set; } = 5;

    public MarkerStyle MarkerStyle { get; set; } = MarkerStyle.None;

    /// <summary>Line width in pixels; 0 draws no line.</summary>
    public int BorderWidth { get; set; } = 1;

    public ChartDashStyle BorderDashStyle { get; set; } = ChartDashStyle.Solid;

    public object? Tag { get; set; }

    public Font Font { get; set; } = DefaultFont();

    /// <summary>Text shown in the legend; empty shows the name.</summary>
    public string LegendText { get; set; } = string.Empty;

    public bool IsVisibleInLegend { get; set; } = true;

    public DataPointCollection Points { get; }
}

/// <summary>One point of a series.</summary>
public class DataPoint
{
    public DataPoint(double xValue, double yValue)
    {
        XValue = xValue;
        YValues = new[] { yValue };
    }

    public double XValue { get; set; }

    public double[] YValues { get; set; }
}

/// <summary>The points of a series, in the order they are drawn.</summary>
public class DataPointCollection : Collection<DataPoint>
{
    private readonly Series series;

    internal DataPointCollection(Series series)
    {
        this.series = series;
    }

    /// <summary>Adds a point and returns its index.</summary>
    public int AddXY(double xValue, double yValue)
    {
        Add(new DataPoint(xValue, yValue));
        return Count - 1;
    }

    protected override void InsertItem(int index, DataPoint item)
    {
        base.InsertItem(index, item ?? throw new ArgumentNullException(nameof(item)));
        series.Owner?.ElementChanged();
    }

    protected override void SetItem(int index, DataPoint item)
    {
        base.SetItem(index, item ?? throw new ArgumentNullException(nameof(item)));
        series.Owner?.ElementChanged();
    }

    protected override void RemoveItem(int index)
    {
        base.RemoveItem(index);
        series.Owner?.ElementChanged();
    }

    protected override void ClearItems()
    {
        base.ClearItems();
        series.Owner?.ElementChanged();
    }
}
