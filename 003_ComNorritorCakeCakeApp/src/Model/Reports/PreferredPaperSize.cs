namespace Com.Norritor.Cake.CakeApp.Model.Reports;

/// <summary>
/// The paper size reports are laid out for.
/// </summary>
public enum PreferredPaperSize
{
	NotSet,
	A4,
	USLetter,
}
