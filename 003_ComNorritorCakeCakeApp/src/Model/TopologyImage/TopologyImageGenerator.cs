/*
 * Lays out and renders a fixed diagram: a Parent compartment above a four-by-four grid with
 * columns A to D and rows 1 to 4, plus arrows to metabolites and sinks. The static tables give
 * each name's top-left position, the anchor each metabolite arrow leaves from, and the sink
 * anchor. GetAnchorPoint turns an anchor number into pixels. DrawTopology adds any omitted grid
 * names as inactive placeholders, then records the drawing through an ITopologyGraphics into an
 * EMF+ dual metafile. It falls back to a PNG when nothing is recorded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using SysDrawing = System.Drawing;
using SysDrawImaging = System.Drawing.Imaging;
using Microsoft.Extensions.DependencyInjection;
using Com.Norritor.Cake.CakeApp.Utilities;

namespace Com.Norritor.Cake.CakeApp.Model.TopologyImage
{
    public static class TopologyImageGenerator
    {
		/// <summary>
		/// Layout values are pixels of the output image, and a compartment circle's bounding box is
		/// 575 square.
		/// </summary>
		internal const int CompartmentDiameter = 575;
		private const int CompartmentSeparationHoriz = 375;
		/// <summary>
		/// Convert.ToInt32 rounds 172.5 to the even value, so the sink diameter is 172.
		/// </summary>
		public static readonly int SinkDiameter = Convert.ToInt32(172.5);
		private static readonly int CompartmentSeparationVert = Convert.ToInt32(525.0);
		/// <summary>
		/// 4 × 575 + 5 × 375 + 172 = 4347: four circle widths, five horizontal gaps and one sink
		/// diameter.
		/// </summary>
		public static readonly int ImageWidth = (4 * CompartmentDiameter) + (5 * CompartmentSeparationHoriz) + SinkDiameter;
		/// <summary>
		/// 2875 + 2415 + 172 = 5462. DrawTopology uses 60 per cent of this when rows 3 and 4 are
		/// left out.
		/// </summary>
		public static readonly int FullImageHeight = (5 * CompartmentDiameter) + Convert.ToInt32(4.6 * CompartmentSeparationVert) + SinkDiameter;
		/// <summary>
		/// (4347 − 747) / 2 = 1800, which leaves equal margins on both sides of Parent's circle
		/// plus one sink width.
		/// </summary>
		public static readonly int ParentFromEdge = Convert.ToInt32((TopologyImageGenerator.ImageWidth - (TopologyImageGenerator.CompartmentDiameter + TopologyImageGenerator.SinkDiameter)) / 2);

		private const string ParentString = "Parent";
		private const string A1String = "A1";
		private const string A2String = "A2";
		private const string A3String = "A3";
		private const string A4String = "A4";
		private const string B1String = "B1";
		private const string B2String = "B2";
		private const string B3String = "B3";
		private const string B4String = "B4";
		private const string C1String = "C1";
		private const string C2String = "C2";
		private const string C3String = "C3";
		private const string C4String = "C4";
		private const string D1String = "D1";
		private const string D2String = "D2";
		private const string D3String = "D3";
		private const string D4String = "D4";

		/// <summary>
		/// Gives the top-left corner of each circle. Columns start at x = 375, 1325, 2275 and 3225.
		/// Row n starts near y = n × 575 + (n + 0.3) × 525. Parent sits at x = 1800, about 0.3 ×
		/// 525 down. These keys are also the full list of names that
		/// AddMissingCompartmentsAsDisabled fills in.
		/// </summary>
		internal static readonly Dictionary<string, SysDrawing.Point> CompartmentLocations = new Dictionary<string, SysDrawing.Point>()
		{
			{ ParentString, new SysDrawing.Point(TopologyImageGenerator.ParentFromEdge, Convert.ToInt32(0.3 * TopologyImageGenerator.CompartmentSeparationVert)) },
			{ A1String, new SysDrawing.Point(TopologyImageGenerator.CompartmentSeparationHoriz, Convert.ToInt32(TopologyImageGenerator.CompartmentDiameter + (1.3 * TopologyImageGenerator.CompartmentSeparationVert))) },
			{ A2String, new SysDrawing.Point(TopologyImageGenerator.CompartmentSeparationHoriz, Convert.ToInt32((2 * TopologyImageGenerator.CompartmentDiameter) + (2.3 * TopologyImageGenerator.CompartmentSeparationVert))) },
			{ A3String, new SysDrawing.Point(TopologyImageGenerator.CompartmentSeparationHoriz, Convert.ToInt32((3 * TopologyImageGenerator.CompartmentDiameter) + (3.3 * TopologyImageGenerator.CompartmentSeparationVert))) },
			{ A4String, new SysDrawing.Point(TopologyImageGenerator.CompartmentSeparationHoriz, Convert.ToInt32((4 * TopologyImageGenerator.CompartmentDiameter) + (4.3 * TopologyImageGenerator.CompartmentSeparationVert))) },
			{ B1String, new SysDrawing.Point(2 * TopologyImageGenerator.CompartmentSeparationHoriz + TopologyImageGenerator.CompartmentDiameter, Convert.ToInt32(TopologyImageGenerator.CompartmentDiameter + (1.3 * TopologyImageGenerator.CompartmentSeparationVert))) },
			{ B2String, new SysDrawing.Point(2 * TopologyImageGenerator.CompartmentSeparationHoriz + TopologyImageGenerator.CompartmentDiameter, Convert.ToInt32((2 * TopologyImageGenerator.CompartmentDiameter) + (2.3 * TopologyImageGenerator.CompartmentSeparationVert))) },
			{ B3String, new SysDrawing.Point(2 * TopologyImageGenerator.CompartmentSeparationHoriz + TopologyImageGenerator.CompartmentDiameter, Convert.ToInt32((3 * TopologyImageGenerator.CompartmentDiameter) + (3.3 * TopologyImageGenerator.CompartmentSeparationVert))) },
			{ B4String, new SysDrawing.Point(2 * TopologyImageGenerator.CompartmentSeparationHoriz + TopologyImageGenerator.CompartmentDiameter, Convert.ToInt32((4 * TopologyImageGenerator.CompartmentDiameter) + (4.3 * TopologyImageGenerator.CompartmentSeparationVert))) },
			{ C1String, new SysDrawing.Point(3 * TopologyImageGenerator.CompartmentSeparationHoriz + 2 * TopologyImageGenerator.CompartmentDiameter, Convert.ToInt32((TopologyImageGenerator.CompartmentDiameter) + ((double)1.3 * TopologyImageGenerator.CompartmentSeparationVert))) },
			{ C2String, new SysDrawing.Point(3 * TopologyImageGenerator.CompartmentSeparationHoriz + 2 * TopologyImageGenerator.CompartmentDiameter, Convert.ToInt32((2 * TopologyImageGenerator.CompartmentDiameter) + ((double)2.3 * TopologyImageGenerator.CompartmentSeparationVert))) },
			{ C3String, new SysDrawing.Point(3 * TopologyImageGenerator.CompartmentSeparationHoriz + 2 * TopologyImageGenerator.CompartmentDiameter, Convert.ToInt32((3 * TopologyImageGenerator.CompartmentDiameter) + ((double)3.3 * TopologyImageGenerator.CompartmentSeparationVert))) },
			{ C4String, new SysDrawing.Point(3 * TopologyImageGenerator.CompartmentSeparationHoriz + 2 * TopologyImageGenerator.CompartmentDiameter, Convert.ToInt32((4 * TopologyImageGenerator.CompartmentDiameter) + ((double)4.3 * TopologyImageGenerator.CompartmentSeparationVert))) },
			{ D1String, new SysDrawing.Point(4 * TopologyImageGenerator.CompartmentSeparationHoriz + 3 * TopologyImageGenerator.CompartmentDiameter, Convert.ToInt32(TopologyImageGenerator.CompartmentDiameter + ((double)1.3 * TopologyImageGenerator.CompartmentSeparationVert))) },
			{ D2String, new SysDrawing.Point(4 * TopologyImageGenerator.CompartmentSeparationHoriz + 3 * TopologyImageGenerator.CompartmentDiameter, Convert.ToInt32((2 * TopologyImageGenerator.CompartmentDiameter) + ((double)2.3 * TopologyImageGenerator.CompartmentSeparationVert))) },
			{ D3String, new SysDrawing.Point(4 * TopologyImageGenerator.CompartmentSeparationHoriz + 3 * TopologyImageGenerator.CompartmentDiameter, Convert.ToInt32((3 * TopologyImageGenerator.CompartmentDiameter) + ((double)3.3 * TopologyImageGenerator.CompartmentSeparationVert))) },
			{ D4String, new SysDrawing.Point(4 * TopologyImageGenerator.CompartmentSeparationHoriz + 3 * TopologyImageGenerator.CompartmentDiameter, Convert.ToInt32((4 * TopologyImageGenerator.CompartmentDiameter) + ((double)4.3 * TopologyImageGenerator.CompartmentSeparationVert))) }
		};
		/// <summary>
		/// Gives the start anchor for each arrow Parent may draw, all into row 1: 6 (lower left) to
		/// A1, 5 (below) to B1 and C1, and 4 (lower right) to D1.
		/// </summary>
		internal static readonly Dictionary<string, int> ParentMetaboliteAnchors = new Dictionary<string, int>
		{
			{ A1String, 6 },
			{ B1String, 5 },
			{ C1String, 5 },
			{ D1String, 4 }
		};
		/// <summary>
		/// In the grid tables, 3 points right to the next column in the same row and 5 points down
		/// to the next row. 6 points down to the column on the left, and 7 points left in the same
		/// row. Links that would leave the grid are absent, so A4 has only 3 and D4 only 7.
		/// </summary>
		internal static readonly Dictionary<string, int> A1MetaboliteAnchors = new Dictionary<string, int>
		{
			{ A2String, 5 },
			{ B1String, 3 }
		};
		internal static readonly Dictionary<string, int> A2MetaboliteAnchors = new Dictionary<string, int>
		{
			{ A3String, 5 },
			{ B2String, 3 }
		};
		internal static readonly Dictionary<string, int> A3MetaboliteAnchors = new Dictionary<string, int>
		{
			{ A4String, 5 },
			{ B3String, 3 }
		};
		internal static readonly Dictionary<string, int> A4MetaboliteAnchors = new Dictionary<string, int>
		{
			{ B4String, 3 }
		};
		internal static readonly Dictionary<string, int> B1MetaboliteAnchors = new Dictionary<string, int>
		{
			{ A1String, 7 },
			{ A2String, 6 },
			{ B2String, 5 },
			{ C1String, 3 }
		};
		internal static readonly Dictionary<string, int> B2MetaboliteAnchors = new Dictionary<string, int>
		{
			{ A2String, 7 },
			{ A3String, 6 },
			{ B3String, 5 },
			{ C2String, 3 }
		};
		internal static readonly Dictionary<string, int> B3MetaboliteAnchors = new Dictionary<string, int>
		{
			{ A3String, 7 },
			{ A4String, 6 },
			{ B4String, 5 },
			{ C3String, 3 }
		};
		internal static readonly Dictionary<string, int> B4MetaboliteAnchors = new Dictionary<string, int>
		{
			{ A4String, 7 },
			{ C4String, 3 }
		};
		internal static readonly Dictionary<string, int> C1MetaboliteAnchors = new Dictionary<string, int>
		{
			{ B1String, 7 },
			{ B2String, 6 },
			{ C2String, 5 },
			{ D1String, 3 }
		};
		internal static readonly Dictionary<string, int> C2MetaboliteAnchors = new Dictionary<string, int>
		{
			{ B2String, 7 },
			{ B3String, 6 },
			{ C3String, 5 },
			{ D2String, 3 }
		};
		internal static readonly Dictionary<string, int> C3MetaboliteAnchors = new Dictionary<string, int>
		{
			{ B3String, 7 },
			{ B4String, 6 },
			{ C4String, 5 },
			{ D3String, 3 }
		};
		internal static readonly Dictionary<string, int> C4MetaboliteAnchors = new Dictionary<string, int>
		{
			{ B4String, 7 },
			{ D4String, 3 }
		};
		internal static readonly Dictionary<string, int> D1MetaboliteAnchors = new Dictionary<string, int>
		{
			{ C1String, 7 },
			{ C2String, 6 },
			{ D2String, 5 }
		};
		internal static readonly Dictionary<string, int> D2MetaboliteAnchors = new Dictionary<string, int>
		{
			{ C2String, 7 },
			{ C3String, 6 },
			{ D3String, 5 }
		};
		internal static readonly Dictionary<string, int> D3MetaboliteAnchors = new Dictionary<string, int>
		{
			{ C3String, 7 },
			{ C4String, 6 },
			{ D4String, 5 }
		};
		internal static readonly Dictionary<string, int> D4MetaboliteAnchors = new Dictionary<string, int>
		{
			{ C4String, 7 }
		};
		/// <summary>
		/// The outer key is the source compartment and the inner key is the metabolite.
		/// DrawCompartmentArrows indexes both, so any pair absent here throws.
		/// </summary>
		internal static readonly Dictionary<string, Dictionary<string, int>> CompartmentMetaboliteAnchors = new Dictionary<string, Dictionary<string, int>>()
		{
			{ ParentString, TopologyImageGenerator.ParentMetaboliteAnchors },
			{ A1String, TopologyImageGenerator.A1MetaboliteAnchors },
			{ A2String, TopologyImageGenerator.A2MetaboliteAnchors },
			{ A3String, TopologyImageGenerator.A3MetaboliteAnchors },
			{ A4String, TopologyImageGenerator.A4MetaboliteAnchors },
			{ B1String, TopologyImageGenerator.B1MetaboliteAnchors },
			{ B2String, TopologyImageGenerator.B2MetaboliteAnchors },
			{ B3String, TopologyImageGenerator.B3MetaboliteAnchors },
			{ B4String, TopologyImageGenerator.B4MetaboliteAnchors },
			{ C1String, TopologyImageGenerator.C1MetaboliteAnchors },
			{ C2String, TopologyImageGenerator.C2MetaboliteAnchors },
			{ C3String, TopologyImageGenerator.C3MetaboliteAnchors },
			{ C4String, TopologyImageGenerator.C4MetaboliteAnchors },
			{ D1String, TopologyImageGenerator.D1MetaboliteAnchors },
			{ D2String, TopologyImageGenerator.D2MetaboliteAnchors },
			{ D3String, TopologyImageGenerator.D3MetaboliteAnchors },
			{ D4String, TopologyImageGenerator.D4MetaboliteAnchors }
		};

		/// <summary>
		/// These values are added to Parent's anchor for arrows to B1 and C1 to pick a different
		/// landing anchor on those metabolites. The arrow's start is unchanged.
		/// </summary>
		internal static readonly Dictionary<string, int> ParentDestinationAnchorAdjustments = new Dictionary<string, int>
		{
			{ C1String, -1 },
			{ B1String, +1 }
		};
		/// <summary>
		/// Parent's sink sits to the right (anchor 3), and every grid compartment's sink sits at
		/// the lower right (anchor 4). DrawSink has a layout only for 1, 3 and 4.
		/// </summary>
		internal static readonly Dictionary<string, int> CompartmentSinkAnchors = new Dictionary<string, int>()
		{
			{ ParentString, 3 },
			{ A1String, 4 },
			{ A2String, 4 },
			{ A3String, 4 },
			{ A4String, 4 },
			{ B1String, 4 },
			{ B2String, 4 },
			{ B3String, 4 },
			{ B4String, 4 },
			{ C1String, 4 },
			{ C2String, 4 },
			{ C3String, 4 },
			{ C4String, 4 },
			{ D1String, 4 },
			{ D2String, 4 },
			{ D3String, 4 },
			{ D4String, 4 }
		};

		public static MemoryStream DrawTopology(IEnumerable<IDrawableCompartment> compartments, ITopologyGraphicsProvider topologyGraphicsProvider) {
			// Rows 3 and 4 are dropped only when no given name contains '3'; a name containing '4'
			// alone does not keep them.
			bool limitedDisplay = !compartments.Select(x => x.Name).Any(component => component.Contains('3'));
			// 60 per cent of 5462 is 3277. That cuts the image between the bottom of row 2's
			// circles, near 2932, and the top of row 3's, near 3457.
			int imageHeight = limitedDisplay ? Convert.ToInt32(0.6 * TopologyImageGenerator.FullImageHeight) : TopologyImageGenerator.FullImageHeight;
			// Placeholders are added before drawing, so every grid position in view gets a circle.
			// The circle is gray unless it is in Parent's tree.
			compartments = compartments.AddMissingCompartmentsAsDisabled(limitedDisplay);
			// The stream stays open for the caller, and its Position is not reset after writing.
			MemoryStream imageStream = new MemoryStream();
			using SysDrawing.Bitmap bitmap = new SysDrawing.Bitmap(TopologyImageGenerator.ImageWidth, imageHeight);
			using (SysDrawing.Graphics bitmapGraphics = SysDrawing.Graphics.FromImage(bitmap)) {
				// The metafile records into imageStream, using the bitmap's device context as
				// reference and sized to the image in pixels. It writes both EMF+ and plain EMF
				// records.
				using (var metafile = new SysDrawImaging.Metafile(imageStream, bitmapGraphics.GetHdc(), new SysDrawing.Rectangle(0, 0, TopologyImageGenerator.ImageWidth, imageHeight), SysDrawImaging.MetafileFrameUnit.Pixel, SysDrawImaging.EmfType.EmfPlusDual)) {
					DrawCompartments(compartments, topologyGraphicsProvider, metafile);
					// The HDC must be released before the metafile is disposed.
					bitmapGraphics.ReleaseHdc();
				}
			}
			// libgdiplus (Mono) records nothing into a metafile stream. There the diagram is drawn
			// on the bitmap instead and returned as a PNG.
			if (imageStream.Length == 0) {
				// Draws the same compartments again, straight onto the bitmap, then saves the
				// bitmap as a PNG into the stream, which is still empty.
				DrawCompartments(compartments, topologyGraphicsProvider, bitmap);
				bitmap.Save(imageStream, SysDrawImaging.ImageFormat.Png);
			}
			return imageStream;
		}

		/// <summary>
		/// Paints each compartment in enumeration order: circle, label, outgoing arrows, then sink.
		/// A circle drawn later can cover arrows drawn earlier. A compartment is active only when
		/// it is in the flattened tree of the single compartment named Parent. Single throws if
		/// there is no Parent or more than one.
		/// </summary>
		private static void DrawCompartments(IEnumerable<IDrawableCompartment> compartments, ITopologyGraphicsProvider topologyGraphicsProvider, SysDrawing.Image image) {
			using ITopologyGraphics topologyGraphics = topologyGraphicsProvider.FromImage(image);
			IEnumerable<IDrawableCompartment> parentTree = compartments.Single(x => x.Name == ParentString).DrawableFlattenedTree;
			foreach (IDrawableCompartment comp in compartments) {
				bool isActive = parentTree.Contains(comp);
				topologyGraphics.DrawCompartment(comp, isActive);
				topologyGraphics.LabelCompartment(comp);
				// Arrows are drawn for inactive compartments too; only the sink depends on
				// isActive.
				if (comp.DrawableMetabolites != null && comp.DrawableMetabolites.Any()) {
					topologyGraphics.DrawCompartmentArrows(comp);
				}
				if (isActive && comp.HasSink) {
					topologyGraphics.DrawSink(comp);
				}
			}
		}

		/// <summary>
		/// Walks the layout table and appends a new Compartment with an SFO CompModel for each name
		/// the caller did not supply. With limitedDisplay, names containing '3' or '4' are skipped.
		/// Supplied compartments stay first and are never replaced, so a duplicate name stays
		/// duplicated.
		/// </summary>
		private static IEnumerable<IDrawableCompartment> AddMissingCompartmentsAsDisabled(this IEnumerable<IDrawableCompartment> compartments, bool limitedDisplay) {
			IEnumerable<String> componentIDs = compartments.Select(x => x.Name);
			List<Compartment> newList = new List<Compartment>();
			foreach (String componentID in TopologyImageGenerator.CompartmentLocations.Keys) {
				if (limitedDisplay && (componentID.Contains('3') || componentID.Contains('4'))) {
					continue;
				}
				if (!componentIDs.Contains(componentID)) {
					CompModel newCompModel = new CompModel(ModelType.SFO, false);
					Compartment blankCompartment = new Compartment(componentID, newCompModel);
					newList.Add(blankCompartment);
				}
			}
			return compartments.Concat(newList);
		}

		/// <summary>
		/// Numbers eight anchors clockwise from 0 at the upper left, relative to the circle's
		/// top-left location. The offset is Convert.ToInt32(0.2071 × 575 / 2) = 60. Diagonal
		/// anchors 0, 2, 4 and 6 lie 60 inside the box corners; 4, for example, is at (515, 515).
		/// Anchors 1, 3, 5 and 7 sit 60 outside the box at mid-edge, such as 1 at (287, −60) and 3
		/// at (635, 287).
		/// </summary>
		internal static SysDrawing.Point GetAnchorPoint(IDrawableCompartment compartment, int anchor) {
			SysDrawing.Point location = CompartmentLocations[compartment.Name];
			int diameterOffset;
			int cornerOffset = Convert.ToInt32((Math.Sqrt(2) - 1) / 2 * TopologyImageGenerator.CompartmentDiameter / 2);
			switch (anchor) {
				// diameterOffset becomes the x offset, and cornerOffset, reassigned in each case,
				// becomes the y offset.
				case 0: diameterOffset = cornerOffset; cornerOffset = cornerOffset; break;
				case 1: diameterOffset = Convert.ToInt32(TopologyImageGenerator.CompartmentDiameter / 2); cornerOffset = -cornerOffset; break;
				case 2: diameterOffset = TopologyImageGenerator.CompartmentDiameter - cornerOffset; cornerOffset = cornerOffset; break;
				case 3: diameterOffset = TopologyImageGenerator.CompartmentDiameter + cornerOffset; cornerOffset = Convert.ToInt32(TopologyImageGenerator.CompartmentDiameter / 2); break;
				case 4: diameterOffset = TopologyImageGenerator.CompartmentDiameter - cornerOffset; cornerOffset = TopologyImageGenerator.CompartmentDiameter - cornerOffset; break;
				case 5: diameterOffset = Convert.ToInt32(TopologyImageGenerator.CompartmentDiameter / 2); cornerOffset = TopologyImageGenerator.CompartmentDiameter + cornerOffset; break;
				case 6: diameterOffset = cornerOffset; cornerOffset = TopologyImageGenerator.CompartmentDiameter - cornerOffset; break;
				case 7: diameterOffset = -cornerOffset; cornerOffset = Convert.ToInt32(TopologyImageGenerator.CompartmentDiameter / 2); break;
				default: throw new System.ArgumentException($"Expected {nameof(anchor)} to be an integer (0-7), got {anchor}.");
			}
			SysDrawing.Point anchorPoint = new SysDrawing.Point(location.X + diameterOffset, location.Y + cornerOffset);
			return anchorPoint;
		}
	}
}
