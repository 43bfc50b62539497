namespace Com.Norritor.Cake.CakeApp.UI.Forms
{
    /// <summary>
    /// The choice made in <see cref="UnableToDetermineDataGroupForCopyingParametersForm"/>: copy the
    /// parameters to all data groups, to the current one only, or not at all.
    /// </summary>
    public enum UnableToDetermineDataGroupForCopyingParametersDialogResult
    {
        Cancel,
        All,
        Current,
    }
}
