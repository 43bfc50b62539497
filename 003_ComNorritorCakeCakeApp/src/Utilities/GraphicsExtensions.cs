/*
 * Drawing helpers for Graphics: a filled circle with a gray outline, and a black line that ends in
 * an arrowhead.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Com.Norritor.Cake.CakeApp.Utilities;

public static class GraphicsExtensions
{
  public static void DrawFilledCircle(this Graphics g, Point location, int diameter, Color fillColor)
  {
    using var outlinePen = new Pen(Color.DarkGray, 28);
    using var fillBrush = new SolidBrush(fillColor);
    // The fill is painted after the 28-wide outline, so it covers the outline's inner half.
    g.DrawEllipse(outlinePen, location.X, location.Y, diameter, diameter);
    g.FillEllipse(fillBrush, location.X, location.Y, diameter, diameter);
  }

  public static void DrawArrow(this Graphics g, Point source, Point destination, float width)
  {
    using var arrowPen = new Pen(Color.Black, width);
    using (var capPath = new GraphicsPath())
    {
      // Two strokes meet at the line's end point, forming a V-shaped head that scales with the pen
      // width.
      capPath.AddLine(-3, -3, 0, 0);
      capPath.AddLine(3, -3, 0, 0);
      arrowPen.CustomEndCap = new CustomLineCap(null, capPath);
      g.DrawLine(arrowPen, source, destination);
    }
  }
}
