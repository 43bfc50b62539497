namespace Com.Norritor.Cake.CakeApp.UI.Controls
{
    /// <summary>
    /// The grid used throughout the panels. Its fonts and row heights follow the control's font,
    /// which the forms scale with AutoScaleMode; Mono raises no DPI-change events, so there is
    /// nothing more to rescale here.
    /// </summary>
    public class RescalingDataGridView : DataGridView
    {
    }
}
