/*
 * Defines five preset color schemes and exposes them in a fixed order through ColorSchemes. Each
 * scheme uses the same color for compartment fill and table highlight, a darker shade for the
 * selected boundary, and a separate sink color.
 */
namespace Com.Norritor.Cake.CakeApp.Model;

using System.Collections.Generic;
using System.Drawing;

public static class DataGroupColorSchemes
{
	/// <summary>
	/// Color.FromArgb with three arguments sets red, green and blue at full opacity.
	/// </summary>
	private static readonly ColorScheme BlueColorScheme = new ColorScheme
	{
		CompartmentFillColor = Color.FromArgb(130, 200, 220),
		CompartmentSelectedBoundaryColor = Color.FromArgb(0, 0, 128),
		ActiveSinkColor = Color.FromArgb(0, 160, 190),
		TableHighlightColor = Color.FromArgb(130, 200, 220)
	};

	private static readonly ColorScheme RedColorScheme = new ColorScheme
	{
		CompartmentFillColor = Color.FromArgb(255, 134, 134),
		CompartmentSelectedBoundaryColor = Color.FromArgb(128, 0, 0),
		ActiveSinkColor = Color.FromArgb(255, 100, 100),
		TableHighlightColor = Color.FromArgb(255, 134, 134)
	};

	private static readonly ColorScheme GreenColorScheme = new ColorScheme
	{
		CompartmentFillColor = Color.FromArgb(130, 230, 130),
		CompartmentSelectedBoundaryColor = Color.FromArgb(0, 128, 0),
		ActiveSinkColor = Color.FromArgb(100, 255, 100),
		TableHighlightColor = Color.FromArgb(130, 230, 130)
	};

	private static readonly ColorScheme PurpleColorScheme = new ColorScheme
	{
		CompartmentFillColor = Color.FromArgb(200, 120, 255),
		CompartmentSelectedBoundaryColor = Color.FromArgb(100, 0, 175),
		ActiveSinkColor = Color.FromArgb(145, 0, 255),
		TableHighlightColor = Color.FromArgb(200, 120, 255)
	};

	private static readonly ColorScheme OrangeColorScheme = new ColorScheme
	{
		CompartmentFillColor = Color.FromArgb(255, 195, 90),
		CompartmentSelectedBoundaryColor = Color.FromArgb(190, 120, 0),
		ActiveSinkColor = Color.FromArgb(255, 162, 0),
		TableHighlightColor = Color.FromArgb(255, 195, 90)
	};

	/// <summary>
	/// The order is Blue, Red, Green, Purple, Orange. The entries are shared instances, so setting
	/// a color on one changes it for every holder of that scheme.
	/// </summary>
	public static readonly List<ColorScheme> ColorSchemes =
	[
		DataGroupColorSchemes.BlueColorScheme,
		DataGroupColorSchemes.RedColorScheme,
		DataGroupColorSchemes.GreenColorScheme,
		DataGroupColorSchemes.PurpleColorScheme,
		DataGroupColorSchemes.OrangeColorScheme
	];
}
