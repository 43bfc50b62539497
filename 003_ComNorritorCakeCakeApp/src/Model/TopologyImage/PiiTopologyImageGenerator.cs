using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using SysDrawing = System.Drawing;
using SysDrawImaging = System.Drawing.Imaging;

namespace Com.Norritor.Cake.CakeApp.Model.TopologyImage
{
	/// <summary>
	/// Holds the fixed layout of the water-sediment (P-II) diagram: the water compartment above the
	/// sediment compartment, an exchange arrow each way between them and a sink to the right of
	/// each. Sizes are those of TopologyImageGenerator, so both diagrams print at the same scale.
	/// </summary>
	public static class PiiTopologyImageGenerator
	{
		internal const int CompartmentDiameter = 575;
		private const int CompartmentSeparationHoriz = 375;
		private static readonly int CompartmentSeparationVert = Convert.ToInt32(525.0);
		public static readonly int SinkDiameter = Convert.ToInt32(172.5);
		/// <summary>
		/// 375 + 575 + 375 + 172 + 375 = 1872 pixels: the circles, the gap to the sinks, the sinks and
		/// margins.
		/// </summary>
		public static readonly int ImageWidth = CompartmentSeparationHoriz + CompartmentDiameter + CompartmentSeparationHoriz + SinkDiameter + CompartmentSeparationHoriz;
		/// <summary>
		/// 2*575 + 1.6*525 = 1990 pixels: both circles, the gap between them and 0.3 margins.
		/// </summary>
		public static readonly int ImageHeight = (2 * CompartmentDiameter) + Convert.ToInt32(1.6 * CompartmentSeparationVert);

		internal const string WaterString = "Parent_W";
		internal const string SedimentString = "Parent_S";

		/// <summary>
		/// Top-left corners of each circle's bounding box, not the centres.
		/// </summary>
		internal static readonly Dictionary<string, SysDrawing.Point> CompartmentLocations = new Dictionary<string, SysDrawing.Point>()
		{
			{ WaterString, new SysDrawing.Point(CompartmentSeparationHoriz, Convert.ToInt32(0.3 * CompartmentSeparationVert)) },
			{ SedimentString, new SysDrawing.Point(CompartmentSeparationHoriz, CompartmentDiameter + Convert.ToInt32(1.3 * CompartmentSeparationVert)) }
		};

		/// <summary>
		/// Each compartment's exchange partner: water to sediment and sediment to water.
		/// </summary>
		internal static readonly Dictionary<string, string> ExchangePartners = new Dictionary<string, string>()
		{
			{ WaterString, SedimentString },
			{ SedimentString, WaterString }
		};

		public static MemoryStream DrawTopology(IEnumerable<IDrawableCompartment> compartments, ITopologyGraphicsProvider topologyGraphicsProvider) {
			MemoryStream imageStream = new MemoryStream();
			using SysDrawing.Bitmap bitmap = new SysDrawing.Bitmap(ImageWidth, ImageHeight);
			using (SysDrawing.Graphics bitmapGraphics = SysDrawing.Graphics.FromImage(bitmap)) {
				// As in TopologyImageGenerator, the bitmap only supplies a reference device context
				// for the EMF+ metafile.
				using (var metafile = new SysDrawImaging.Metafile(imageStream, bitmapGraphics.GetHdc(), new SysDrawing.Rectangle(0, 0, ImageWidth, ImageHeight), SysDrawImaging.MetafileFrameUnit.Pixel, SysDrawImaging.EmfType.EmfPlusDual)) {
					DrawCompartments(compartments, topologyGraphicsProvider, metafile);
					bitmapGraphics.ReleaseHdc();
				}
			}
			// libgdiplus (Mono) records nothing into a metafile stream. There the diagram is drawn
			// on the bitmap instead and returned as a PNG.
			if (imageStream.Length == 0) {
				DrawCompartments(compartments, topologyGraphicsProvider, bitmap);
				bitmap.Save(imageStream, SysDrawImaging.ImageFormat.Png);
			}
			// The stream is returned with its position at the end, so readers must rewind it
			// first.
			return imageStream;
		}

		private static void DrawCompartments(IEnumerable<IDrawableCompartment> compartments, ITopologyGraphicsProvider topologyGraphicsProvider, SysDrawing.Image image) {
			using ITopologyGraphics topologyGraphics = topologyGraphicsProvider.FromImage(image);
			// Both phases of the parent are always part of the model, so every compartment is drawn
			// active; names other than Parent_W and Parent_S have no place in this layout.
			foreach (IDrawableCompartment comp in compartments.Where(x => CompartmentLocations.ContainsKey(x.Name))) {
				topologyGraphics.DrawCompartment(comp, true);
				topologyGraphics.LabelCompartment(comp);
				topologyGraphics.DrawCompartmentArrows(comp);
				if (comp.HasSink) {
					topologyGraphics.DrawSink(comp);
				}
			}
		}
	}
}
