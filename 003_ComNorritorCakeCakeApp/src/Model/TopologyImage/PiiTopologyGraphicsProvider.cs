using SysDrawing = System.Drawing;


namespace Com.Norritor.Cake.CakeApp.Model.TopologyImage
{
    /// <summary>
    /// Gives PiiTopologyImageGenerator the graphics that draw the water-sediment layout.
    /// </summary>
    class PiiTopologyGraphicsProvider : ITopologyGraphicsProvider
    {
		/// <summary>
		/// The caller owns the returned object and must dispose it.
		/// </summary>
		public ITopologyGraphics FromImage(SysDrawing.Image image) {
			return new PiiTopologyGraphics(image);
		}
    }
}
