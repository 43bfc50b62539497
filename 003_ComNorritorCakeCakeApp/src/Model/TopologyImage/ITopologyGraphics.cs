namespace Com.Norritor.Cake.CakeApp.Model.TopologyImage
{
    /// <summary>
    /// Draws the parts of a topology diagram onto an image.
    /// </summary>
    public interface ITopologyGraphics : IDisposable
    {
        void DrawCompartment(IDrawableCompartment compartment, bool isActive);

        void DrawCompartmentArrows(IDrawableCompartment compartment);

        void DrawSink(IDrawableCompartment compartment);

        void LabelCompartment(IDrawableCompartment compartment);
    }
}
