/*
 * Renders a fit chart and a topology picture the way the program exports them, reads each back as
 * a bitmap, and checks that real drawing is present. DrawnPixels gives a rough measure of how much
 * is drawn: it samples pixels on an 8-pixel grid and counts those that are neither fully
 * transparent nor the background colour. The class is in the charts collection, so these tests
 * never draw charts at the same time as other chart tests.
 */
using System.Drawing;
using System.Windows.Forms.DataVisualization.Charting;
using Com.Norritor.Cake.CakeApp.Model.Reports;
using Com.Norritor.Cake.CakeApp.Model.TopologyImage;

namespace Com.Norritor.Cake.CakeApp.Tests.Reports;

[Collection(ReportStudies.ChartsCollection)]
public class ImageExportTests
{
    /// <summary>
    /// Only every 8th column and row is read, so thresholds count samples, not pixels: an 800x600
    /// bitmap gives 100 × 75 = 7500 samples.
    /// </summary>
    private static int DrawnPixels(Bitmap bitmap, Color background)
    {
        int count = 0;
        for (int x = 0; x < bitmap.Width; x += 8)
        {
            for (int y = 0; y < bitmap.Height; y += 8)
            {
                Color c = bitmap.GetPixel(x, y);
                // The colours are compared with ToArgb because Color equality also compares the
                // colour's name; a pixel with alpha 0 never counts, whatever its RGB value.
                if (c.A != 0 && c.ToArgb() != background.ToArgb())
                {
                    count++;
                }
            }
        }

        return count;
    }

    /// <summary>
    /// A fit chart saved as PNG, as the chart export dialog saves it.
    /// </summary>
    [Fact]
    public void FitChartSavedAsPngIsNotBlank()
    {
        var model = ReportStudies.Load("soil.csf");
        var results = model.Sequence("Soil B (SFO)").Steps.Last();
        var chart = new ChartGenerator(model, results).GetMainChart().mainChart.Chart;
        string file = ReportStudies.TempFile(".png");
        try
        {
            chart.SaveImage(file, ChartImageFormat.Png);

            using var image = new Bitmap(file);
            // The saved PNG must keep the chart control's pixel size.
            Assert.Equal(new Size(chart.Width, chart.Height), image.Size);
            Assert.True(DrawnPixels(image, chart.BackColor) > 100);
        }
        finally
        {
            File.Delete(file);
        }
    }

    /// <summary>
    /// The topology picture of a sequence's model, as the topology copy button and the report
    /// header draw it.
    /// </summary>
    [Fact]
    public void TopologyImageIsNotBlank()
    {
        var model = ReportStudies.Load("soil.csf");
        var topology = model.Sequence("Soil B (SFO)").InitialModelState.FlattenedTree;

        using var stream = TopologyImageGenerator.DrawTopology(topology, new TopologyGraphicsProvider());
        // The stream is rewound so that Image.FromStream reads from its start.
        stream.Position = 0;
        using var image = new Bitmap(Image.FromStream(stream));

        Assert.Equal(TopologyImageGenerator.ImageWidth, image.Width);
        // Color.Transparent's ARGB value has alpha 0, so no visible pixel can match it; this count
        // is just the number of samples that are not fully transparent.
        Assert.True(DrawnPixels(image, Color.Transparent) > 1000);
    }
}
