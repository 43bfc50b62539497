// Stand-in for the Chart control of System.Windows.Forms.DataVisualization.Charting (Mono's is only a shell).
// Written from 003's call sites: keeps chart areas, legends, series and titles, draws them with System.Drawing on
// the control and in SaveImage, raises PostPaint, and copies itself through Serializer.

using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace System.Windows.Forms.DataVisualization.Charting;

/// <summary>A chart control that draws line and point series on numeric axes.</summary>
public class Chart : Control, ISupportInitialize
{
    private bool initializing;

    public Chart()
    {
        SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
            | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
        ChartAreas = new ChartNamedElementCollection<ChartArea>(this);
        Legends = new ChartNamedElementCollection<Legend>(this);
        Series = new ChartNamedElementCollection<Series>(this);
        Titles = new ChartNamedElementCollection<Title>(this);
        Serializer = new ChartSerializer(this);
        BackColor = Color.White;
        Size = new Size(300, 300);
    }

    public ChartNamedElementCollection<ChartArea> ChartAreas { get; }

    public ChartNamedElementCollection<Legend> Legends { get; }

    public ChartNamedElementCollection<Series> Series { get; }

    public ChartNamedElementCollection<Title> Titles { get; }

    public ChartSerializer Serializer { get; }

    /// <summary>Raised after the chart is drawn, once for each legend symbol cell and once for the chart.</summary>
    public event EventHandler<ChartPaintEventArgs>? PostPaint;

    public void BeginInit()
    {
        initializing = true;
    }

    public void EndInit()
    {
        initializing = false;
        Invalidate();
    }

    /// <summary>Writes the chart at its current size to a file.</summary>
    public void SaveImage(string imageFileName, ChartImageFormat format)
    {
        using FileStream stream = new FileStream(imageFileName, FileMode.Create, FileAccess.Write);
        SaveImage(stream, format);
    }

    /// <summary>
    /// Writes the chart at its current size: Png as a PNG image, Emf and EmfDual as an enhanced metafile holding
    /// the drawing as a bitmap, which Metafile and Image.FromStream read back here and Windows programs display.
    /// </summary>
    public void SaveImage(Stream imageStream, ChartImageFormat format)
    {
        if (imageStream == null)
        {
            throw new ArgumentNullException(nameof(imageStream));
        }
        int width = Math.Max(1, Width);
        int height = Math.Max(1, Height);
        switch (format)
        {
            case ChartImageFormat.Png:
                using (Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb))
                {
                    using (Graphics g = Graphics.FromImage(bitmap))
                    {
                        Draw(g, width, height);
                    }
                    bitmap.Save(imageStream, ImageFormat.Png);
                }
                break;
            case ChartImageFormat.Emf:
            case ChartImageFormat.EmfDual:
                EmfWriter.Write(imageStream, width, height, (g, w, h) => Draw(g, w, h));
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(format));
        }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        Draw(e.Graphics, ClientSize.Width, ClientSize.Height);
    }

    /// <summary>Draws the whole chart into a width × height pixel area and raises PostPaint.</summary>
    internal void Draw(Graphics g, int width, int height)
    {
        ChartRenderer renderer = new ChartRenderer(this, g, width, height);
        renderer.Render();
    }

    internal void RaisePostPaint(ChartPaintEventArgs e) => PostPaint?.Invoke(this, e);

    internal void ElementChanged()
    {
        if (!initializing)
        {
            Invalidate();
        }
    }
}
