/*
 * Draws the parts of a compartment topology diagram onto a System.Drawing image: filled circles,
 * name labels, arrows to metabolites and sink markers. The drawing goes through one anti-aliased
 * Graphics that the image constructor creates. Every position comes from the static tables and
 * GetAnchorPoint in TopologyImageGenerator, keyed by compartment name, so a name missing from
 * those tables throws KeyNotFoundException.
 */
using System;

using SysDrawing = System.Drawing;
using SysDrawDrawing2D = System.Drawing.Drawing2D;

using Com.Norritor.Cake.CakeApp.Utilities;

namespace Com.Norritor.Cake.CakeApp.Model.TopologyImage
{
	public class TopologyGraphics : ITopologyGraphics
	{
		private SysDrawing.Graphics internalGraphics;
		public TopologyGraphics() { }
		public TopologyGraphics(SysDrawing.Image image) {
			internalGraphics = SysDrawing.Graphics.FromImage(image);
			internalGraphics.SmoothingMode = SysDrawDrawing2D.SmoothingMode.AntiAlias;
		}
		/// <summary>
		/// Fills the circle at the compartment's table location, blue when isActive and light gray
		/// otherwise.
		/// </summary>
		public virtual void DrawCompartment(IDrawableCompartment compartment, bool isActive) {
			SysDrawing.Point location = TopologyImageGenerator.CompartmentLocations[compartment.Name];
			internalGraphics.DrawFilledCircle(
				location: location,
				diameter: TopologyImageGenerator.CompartmentDiameter,
				fillColor: isActive ? SysDrawing.Color.FromArgb(0x82, 0xC8, 0xDC) : SysDrawing.Color.LightGray
			);
		}
		/// <summary>
		/// Draws one arrow per metabolite. The arrow runs from the anchor listed for that
		/// compartment–metabolite pair to the anchor on the metabolite that faces it.
		/// </summary>
		public void DrawCompartmentArrows(IDrawableCompartment compartment) {
			foreach (IDrawableCompartment metabolite in compartment.DrawableMetabolites) {
				int fromAnchor = TopologyImageGenerator.CompartmentMetaboliteAnchors[compartment.Name][metabolite.Name];
				SysDrawing.Point fromPoint = TopologyImageGenerator.GetAnchorPoint(compartment, fromAnchor);
				// fromPoint is already fixed, so this adjustment moves only the arrow's end. For
				// Parent to C1, anchor 5 becomes 4 and the arrow lands on C1's anchor 0. For B1,
				// anchor 5 becomes 6 and the arrow lands on anchor 2.
				if (compartment.Name == "Parent"
					&& TopologyImageGenerator.ParentDestinationAnchorAdjustments.TryGetValue(metabolite.Name, out int anchorAdjust)) {
					fromAnchor += anchorAdjust;
				}
				// Four steps round the eight anchors give the facing side: 5 (below) pairs with 1
				// (above), and 6 pairs with 2.
				int toAnchor = MoreMath.Modulo(fromAnchor - 4, 8);
				SysDrawing.Point toPoint = TopologyImageGenerator.GetAnchorPoint(metabolite, toAnchor);
				internalGraphics.DrawArrow(source: fromPoint, destination: toPoint, width: 17f);
			}
		}
		public void DrawSink(IDrawableCompartment compartment) {
			SysDrawing.Point location = TopologyImageGenerator.CompartmentLocations[compartment.Name];
			int sinkAnchor = TopologyImageGenerator.CompartmentSinkAnchors[compartment.Name];
			SysDrawing.Point fromPoint = TopologyImageGenerator.GetAnchorPoint(compartment, sinkAnchor);
			int sinkOffsetFromCircle = 95;
			// With SinkDiameter 172 this is about 17.8, rounded to 18.
			int sinkDiameterCornerOffset = Convert.ToInt32((Math.Sqrt(2) - 1) / 2 * TopologyImageGenerator.SinkDiameter / 2);
			SysDrawing.Point sinkCenter; SysDrawing.Point toPoint;
			switch (sinkAnchor) {
				// Anchor 1 places the sink 201 right of the compartment and 95 + 258 = 353 above
				// it. The arrow ends 86 across and 18 below the sink's box.
				case 1:
					sinkCenter = new SysDrawing.Point(location.X + Convert.ToInt32(201.25), location.Y - (sinkOffsetFromCircle + Convert.ToInt32(1.5 * TopologyImageGenerator.SinkDiameter)));
					toPoint = new SysDrawing.Point(sinkCenter.X + (TopologyImageGenerator.SinkDiameter / 2), sinkCenter.Y + TopologyImageGenerator.SinkDiameter + sinkDiameterCornerOffset);
					break;
				// Anchor 3, which Parent uses, places the sink 4 × 172 + 95 = 783 right of the
				// circle's left edge and 201 down. The arrow stops 18 short of the sink's left
				// side.
				case 3:
					sinkCenter = new SysDrawing.Point(location.X + 4 * TopologyImageGenerator.SinkDiameter + sinkOffsetFromCircle, location.Y + Convert.ToInt32(201.25));
					toPoint = new SysDrawing.Point(sinkCenter.X - sinkDiameterCornerOffset, sinkCenter.Y + (TopologyImageGenerator.SinkDiameter / 2));
					break;
				// Anchor 4, which every grid compartment uses, shifts both coordinates by 575 +
				// Convert.ToInt32(113 / (4√2)) = 595. The arrow ends at that point.
				case 4:
					sinkCenter = new SysDrawing.Point(
						location.X + TopologyImageGenerator.CompartmentDiameter + Convert.ToInt32((sinkOffsetFromCircle + sinkDiameterCornerOffset) / (Math.Sqrt(2) * 4)),
						location.Y + TopologyImageGenerator.CompartmentDiameter + Convert.ToInt32((sinkOffsetFromCircle + sinkDiameterCornerOffset) / (Math.Sqrt(2) * 4))
					);
					toPoint = sinkCenter;
					break;
				default:
					throw new InvalidProgramException($"Sinks should only be anchored to positions 1, 3 and 4, got {sinkAnchor}.");
			}
			// The arrow is drawn first, so the sink circle paints over the end of it.
			internalGraphics.DrawArrow(source: fromPoint, destination: toPoint, width: 17f);
			internalGraphics.DrawFilledCircle(location: sinkCenter, diameter: TopologyImageGenerator.SinkDiameter, fillColor: SysDrawing.Color.FromArgb(0, 160, 190));
		}
		public void LabelCompartment(IDrawableCompartment compartment) {
			SysDrawing.Point location = TopologyImageGenerator.CompartmentLocations[compartment.Name];
			string text = compartment.ExportedName;
			// Scales 80 by 4/3, giving a font of about 106.7 pixels.
			float preserveTextSizeMagicNumber = 1F/0.75F;
			SysDrawing.Font drawFont = new SysDrawing.Font("Segoe UI", preserveTextSizeMagicNumber * 80, SysDrawing.GraphicsUnit.Pixel);
			SysDrawing.SizeF measureSize = internalGraphics.MeasureString(text, drawFont);
			// A name wider than the circle loses one trailing character at a time, measured with
			// "..." attached, until the shortened text fits.
			if (measureSize.Width > TopologyImageGenerator.CompartmentDiameter) {
				while (measureSize.Width > TopologyImageGenerator.CompartmentDiameter) {
					text = text.Substring(0, text.Length - 1);
					measureSize = internalGraphics.MeasureString(text + "...", drawFont);
				}
				text += "...";
			}
			// Centres the text using the last measured size, which for a shortened name includes
			// the ellipsis. 575 / 2 is integer division, so the offset is 287.
			SysDrawing.Point location2 = new SysDrawing.Point(
				Convert.ToInt32(location.X + (TopologyImageGenerator.CompartmentDiameter / 2) - (measureSize.Width / 2)),
				Convert.ToInt32(location.Y + (TopologyImageGenerator.CompartmentDiameter / 2) - (measureSize.Height / 2))
			);
			internalGraphics.DrawString(text, drawFont, SysDrawing.Brushes.Black, location2);
		}

		public void Dispose() {
			// Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// Releases the Graphics only on an explicit Dispose call, and only when the image
		/// constructor created one.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				if(internalGraphics != null) {
					((IDisposable)internalGraphics).Dispose();
				}
			}
		}
    }
}
