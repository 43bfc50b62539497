using System;

using SysDrawing = System.Drawing;
using SysDrawDrawing2D = System.Drawing.Drawing2D;

using Com.Norritor.Cake.CakeApp.Utilities;

namespace Com.Norritor.Cake.CakeApp.Model.TopologyImage
{
	/// <summary>
	/// Wraps a GDI+ Graphics that draws the water-sediment diagram; every position comes from the
	/// layout tables in PiiTopologyImageGenerator, keyed by compartment name.
	/// </summary>
	public class PiiTopologyGraphics : ITopologyGraphics
	{
		/// <summary>
		/// Arrows stop this far outside a circle, as in the default diagram.
		/// </summary>
		private static readonly int ArrowGap = Convert.ToInt32((Math.Sqrt(2) - 1) / 2 * PiiTopologyImageGenerator.CompartmentDiameter / 2);
		/// <summary>
		/// The two exchange arrows run side by side, this far left and right of the circle centres.
		/// </summary>
		private const int ExchangeArrowOffset = 120;
		private readonly SysDrawing.Graphics internalGraphics;

		public PiiTopologyGraphics(SysDrawing.Image image) {
			internalGraphics = SysDrawing.Graphics.FromImage(image);
			internalGraphics.SmoothingMode = SysDrawDrawing2D.SmoothingMode.AntiAlias;
		}
		public void DrawCompartment(IDrawableCompartment compartment, bool isActive) {
			SysDrawing.Point location = PiiTopologyImageGenerator.CompartmentLocations[compartment.Name];
			internalGraphics.DrawFilledCircle(
				location: location,
				diameter: PiiTopologyImageGenerator.CompartmentDiameter,
				fillColor: isActive ? SysDrawing.Color.FromArgb(0x82, 0xC8, 0xDC) : SysDrawing.Color.LightGray
			);
		}
		/// <summary>
		/// Draws the exchange arrow from the compartment to its partner: downwards on the left when
		/// the partner lies below, upwards on the right when it lies above.
		/// </summary>
		public void DrawCompartmentArrows(IDrawableCompartment compartment) {
			SysDrawing.Point location = PiiTopologyImageGenerator.CompartmentLocations[compartment.Name];
			SysDrawing.Point partnerLocation = PiiTopologyImageGenerator.CompartmentLocations[PiiTopologyImageGenerator.ExchangePartners[compartment.Name]];
			int centreX = location.X + (PiiTopologyImageGenerator.CompartmentDiameter / 2);
			SysDrawing.Point fromPoint; SysDrawing.Point toPoint;
			if (partnerLocation.Y > location.Y) {
				fromPoint = new SysDrawing.Point(centreX - ExchangeArrowOffset, location.Y + PiiTopologyImageGenerator.CompartmentDiameter + ArrowGap);
				toPoint = new SysDrawing.Point(centreX - ExchangeArrowOffset, partnerLocation.Y - ArrowGap);
			} else {
				fromPoint = new SysDrawing.Point(centreX + ExchangeArrowOffset, location.Y - ArrowGap);
				toPoint = new SysDrawing.Point(centreX + ExchangeArrowOffset, partnerLocation.Y + PiiTopologyImageGenerator.CompartmentDiameter + ArrowGap);
			}
			internalGraphics.DrawArrow(source: fromPoint, destination: toPoint, width: 17f);
		}
		/// <summary>
		/// The sink sits to the right of the compartment, level with its centre.
		/// </summary>
		public void DrawSink(IDrawableCompartment compartment) {
			SysDrawing.Point location = PiiTopologyImageGenerator.CompartmentLocations[compartment.Name];
			int centreY = location.Y + (PiiTopologyImageGenerator.CompartmentDiameter / 2);
			SysDrawing.Point sinkLocation = new SysDrawing.Point(
				location.X + PiiTopologyImageGenerator.CompartmentDiameter + ArrowGap + 315,
				centreY - (PiiTopologyImageGenerator.SinkDiameter / 2));
			SysDrawing.Point fromPoint = new SysDrawing.Point(location.X + PiiTopologyImageGenerator.CompartmentDiameter + ArrowGap, centreY);
			SysDrawing.Point toPoint = new SysDrawing.Point(sinkLocation.X - ArrowGap, centreY);
			internalGraphics.DrawArrow(source: fromPoint, destination: toPoint, width: 17f);
			internalGraphics.DrawFilledCircle(location: sinkLocation, diameter: PiiTopologyImageGenerator.SinkDiameter, fillColor: SysDrawing.Color.FromArgb(0, 160, 190));
		}
		public void LabelCompartment(IDrawableCompartment compartment) {
			SysDrawing.Point location = PiiTopologyImageGenerator.CompartmentLocations[compartment.Name];
			string text = compartment.ExportedName;
			// The same font and shortening as the default diagram's labels.
			SysDrawing.Font drawFont = new SysDrawing.Font("Segoe UI", 1F / 0.75F * 80, SysDrawing.GraphicsUnit.Pixel);
			SysDrawing.SizeF measureSize = internalGraphics.MeasureString(text, drawFont);
			if (measureSize.Width > PiiTopologyImageGenerator.CompartmentDiameter) {
				while (measureSize.Width > PiiTopologyImageGenerator.CompartmentDiameter) {
					text = text.Substring(0, text.Length - 1);
					measureSize = internalGraphics.MeasureString(text + "...", drawFont);
				}
				text += "...";
			}
			SysDrawing.Point textLocation = new SysDrawing.Point(
				Convert.ToInt32(location.X + (PiiTopologyImageGenerator.CompartmentDiameter / 2) - (measureSize.Width / 2)),
				Convert.ToInt32(location.Y + (PiiTopologyImageGenerator.CompartmentDiameter / 2) - (measureSize.Height / 2))
			);
			internalGraphics.DrawString(text, drawFont, SysDrawing.Brushes.Black, textLocation);
		}

		public void Dispose() {
			internalGraphics.Dispose();
		}
	}
}
