/*
 * Bundles four settable colors; each DataGroup carries one, and DataGroupColorSchemes defines the
 * preset ones.
 */
namespace Com.Norritor.Cake.CakeApp.Model;

using System.Drawing;

public class ColorScheme
{
	public Color CompartmentFillColor { get; set; }

	public Color CompartmentSelectedBoundaryColor { get; set; }

	public Color ActiveSinkColor { get; set; }

	public Color TableHighlightColor { get; set; }
}
