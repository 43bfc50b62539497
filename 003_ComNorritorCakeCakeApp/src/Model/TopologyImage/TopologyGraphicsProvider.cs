/*
 * Creates a TopologyGraphics that draws on the given image, for ITopologyGraphicsProvider.
 */
using SysDrawing = System.Drawing;


namespace Com.Norritor.Cake.CakeApp.Model.TopologyImage
{
    class TopologyGraphicsProvider : ITopologyGraphicsProvider
    {
		public ITopologyGraphics FromImage(SysDrawing.Image image) {
			return new TopologyGraphics(image);
		}
    }
}
