// Stand-in for the chart serializer of System.Windows.Forms.DataVisualization.Charting. Written from
// PropertiesChartExportForm's use (Save to a stream, then Load from that same stream into a new chart, as a deep
// copy): writes the chart's state as XML and reads it back from the stream's current position.

using System.Drawing;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace System.Windows.Forms.DataVisualization.Charting;

/// <summary>Saves a chart's areas, legends, series (with points) and titles to a stream and loads them back.</summary>
public class ChartSerializer
{
    private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    private readonly Chart chart;

    internal ChartSerializer(Chart chart)
    {
        this.chart = chart;
    }

    public void Save(Stream stream)
    {
        XElement root = new XElement("Chart",
            new XAttribute("BackColor", ColorText(chart.BackColor)),
            new XAttribute("Width", chart.Width),
            new XAttribute("Height", chart.Height));
        foreach (ChartArea area in chart.ChartAreas)
        {
            root.Add(new XElement("ChartArea",
                new XAttribute("Name", area.Name),
                new XAttribute("BackColor", ColorText(area.BackColor)),
                AxisElement("AxisX", area.AxisX),
                AxisElement("AxisY", area.AxisY)));
        }
        foreach (Legend legend in chart.Legends)
        {
            root.Add(new XElement("Legend",
                new XAttribute("Name", legend.Name),
                new XAttribute("Docking", legend.Docking),
                new XAttribute("BackColor", ColorText(legend.BackColor)),
                new XAttribute("Enabled", legend.Enabled),
                FontElement("Font", legend.Font)));
        }
        foreach (Series series in chart.Series)
        {
            XElement element = new XElement("Series",
                new XAttribute("Name", series.Name),
                new XAttribute("ChartArea", series.ChartArea),
                new XAttribute("Legend", series.Legend),
                new XAttribute("ChartType", series.ChartType),
                new XAttribute("Color", ColorText(series.Color)),
                new XAttribute("MarkerSize", series.MarkerSize),
                new XAttribute("MarkerStyle", series.MarkerStyle),
                new XAttribute("BorderWidth", series.BorderWidth),
                new XAttribute("BorderDashStyle", series.BorderDashStyle),
                new XAttribute("LegendText", series.LegendText),
                new XAttribute("IsVisibleInLegend", series.IsVisibleInLegend),
                FontElement("Font", series.Font));
            // Only text tags can be written out; other tags are not copied.
            if (series.Tag is string tag)
            {
                element.Add(new XAttribute("Tag", tag));
            }
            foreach (DataPoint point in series.Points)
            {
                element.Add(new XElement("Point",
                    new XAttribute("X", point.XValue.ToString("R", Inv)),
                    new XAttribute("Y", string.Join(" ", Array.ConvertAll(point.YValues, y => y.ToString("R", Inv))))));
            }
            root.Add(element);
        }
        foreach (Title title in chart.Titles)
        {
            root.Add(new XElement("Title",
                new XAttribute("Name", title.Name),
                new XAttribute("Text", title.Text),
                FontElement("Font", title.Font)));
        }
        new XDocument(root).Save(stream);
    }

    /// <summary>Replaces the chart's contents with those saved in the stream.</summary>
    public void Load(Stream stream)
    {
        XElement root = XDocument.Load(stream).Root ?? throw new InvalidDataException("No chart in the stream.");
        chart.BeginInit();
        try
        {
            chart.ChartAreas.Clear();
            chart.Legends.Clear();
            chart.Series.Clear();
            chart.Titles.Clear();
            chart.BackColor = ParseColor((string)root.Attribute("BackColor"));
            chart.Size = new Size((int)root.Attribute("Width"), (int)root.Attribute("Height"));
            foreach (XElement e in root.Elements("ChartArea"))
            {
                ChartArea area = chart.ChartAreas.Add((string)e.Attribute("Name"));
                area.BackColor = ParseColor((string)e.Attribute("BackColor"));
                ReadAxis(e.Element("AxisX"), area.AxisX);
                ReadAxis(e.Element("AxisY"), area.AxisY);
            }
            foreach (XElement e in root.Elements("Legend"))
            {
                Legend legend = chart.Legends.Add((string)e.Attribute("Name"));
                legend.Docking = ParseEnum<Docking>(e, "Docking");
                legend.BackColor = ParseColor((string)e.Attribute("BackColor"));
                legend.Enabled = (bool)e.Attribute("Enabled");
                legend.Font = ReadFont(e.Element("Font"));
            }
            foreach (XElement e in root.Elements("Series"))
            {
                Series series = chart.Series.Add((string)e.Attribute("Name"));
                series.ChartArea = (string)e.Attribute("ChartArea");
                series.Legend = (string)e.Attribute("Legend");
                series.ChartType = ParseEnum<SeriesChartType>(e, "ChartType");
                series.Color = ParseColor((string)e.Attribute("Color"));
                series.MarkerSize = (int)e.Attribute("MarkerSize");
                series.MarkerStyle = ParseEnum<MarkerStyle>(e, "MarkerStyle");
                series.BorderWidth = (int)e.Attribute("BorderWidth");
                series.BorderDashStyle = ParseEnum<ChartDashStyle>(e, "BorderDashStyle");
                series.LegendText = (string)e.Attribute("LegendText");
                series.IsVisibleInLegend = (bool)e.Attribute("IsVisibleInLegend");
                series.Font = ReadFont(e.Element("Font"));
                series.Tag = (string?)e.Attribute("Tag");
                foreach (XElement p in e.Elements("Point"))
                {
                    DataPoint point = new DataPoint(ParseDouble((string)p.Attribute("X")), 0);
                    point.YValues = Array.ConvertAll(((string)p.Attribute("Y")).Split(' '), ParseDouble);
                    series.Points.Add(point);
                }
            }
            foreach (XElement e in root.Elements("Title"))
            {
                Title title = chart.Titles.Add((string)e.Attribute("Name"));
                title.Text = (string)e.Attribute("Text");
                title.Font = ReadFont(e.Element("Font"));
            }
        }
        finally
        {
            chart.EndInit();
        }
    }

    private static XElement AxisElement(string name, Axis axis) =>
        new XElement(name,
            new XAttribute("MajorGrid", axis.MajorGrid.Enabled),
            new XAttribute("Title", axis.Title),
            new XAttribute("TitleAlignment", axis.TitleAlignment),
            new XAttribute("Minimum", axis.Minimum.ToString("R", Inv)),
            new XAttribute("Crossing", axis.Crossing.ToString("R", Inv)),
            new XAttribute("LineWidth", axis.LineWidth),
            FontElement("TitleFont", axis.TitleFont),
            FontElement("LabelFont", axis.LabelStyle.Font));

    private static void ReadAxis(XElement? e, Axis axis)
    {
        if (e == null)
        {
            return;
        }
        axis.MajorGrid.Enabled = (bool)e.Attribute("MajorGrid");
        axis.Title = (string)e.Attribute("Title");
        axis.TitleAlignment = ParseEnum<StringAlignment>(e, "TitleAlignment");
        axis.Minimum = ParseDouble((string)e.Attribute("Minimum"));
        axis.Crossing = ParseDouble((string)e.Attribute("Crossing"));
        axis.LineWidth = (int)e.Attribute("LineWidth");
        axis.TitleFont = ReadFont(e.Element("TitleFont"));
        axis.LabelStyle.Font = ReadFont(e.Element("LabelFont"));
    }

    private static XElement FontElement(string name, Font font) =>
        new XElement(name,
            new XAttribute("Family", font.FontFamily.Name),
            new XAttribute("Size", font.Size.ToString("R", Inv)),
            new XAttribute("Style", font.Style));

    private static Font ReadFont(XElement? e)
    {
        if (e == null)
        {
            return ChartNamedElement.DefaultFont();
        }
        return new Font((string)e.Attribute("Family"), float.Parse((string)e.Attribute("Size"), Inv),
            ParseEnum<FontStyle>(e, "Style"));
    }

    private static string ColorText(Color color) => color.IsEmpty ? string.Empty : color.ToArgb().ToString("X8", Inv);

    private static Color ParseColor(string text) =>
        text.Length == 0 ? Color.Empty : Color.FromArgb(int.Parse(text, NumberStyles.HexNumber, Inv));

    private static double ParseDouble(string text) => double.Parse(text, NumberStyles.Float, Inv);

    private static T ParseEnum<T>(XElement e, string attribute) where T : struct =>
        (T)Enum.Parse(typeof(T), (string)e.Attribute(attribute));
}
