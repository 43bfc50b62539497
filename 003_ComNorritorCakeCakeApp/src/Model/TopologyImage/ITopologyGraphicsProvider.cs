using SysDrawing = System.Drawing;

namespace Com.Norritor.Cake.CakeApp.Model.TopologyImage
{
    /// <summary>
    /// Creates the ITopologyGraphics that draws a topology diagram onto an image.
    /// </summary>
    public interface ITopologyGraphicsProvider
    {
        ITopologyGraphics FromImage(SysDrawing.Image image);
    }
}
