namespace Com.Norritor.Cake.CakeApp.UI.Controls
{
    /// <summary>
    /// Where a compartment display draws its sink circle relative to the body.
    /// </summary>
    public enum SinkLocation
    {
        LowerRight,
        Top,
        Right,
        Left
    }
}
