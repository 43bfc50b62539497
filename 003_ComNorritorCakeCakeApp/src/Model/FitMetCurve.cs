namespace Com.Norritor.Cake.CakeApp.Model;

using System.ComponentModel;
using System.Drawing;

/// <summary>
/// Extra curves drawn for a metabolite: the confidence and tolerance bands, and the modelled
/// curve with its decay time or formation fraction replaced (DT 1000, formation fraction 1, or the
/// fitted values taken from the data).
/// </summary>
public enum FitMetCurve
{
	[Description("None")]
	[DisplayCurveName("None")]
	[PlotColour(KnownColor.Black)]
	None,

	[Description("Lower 95% confidence")]
	[DisplayCurveName("Lower 95%")]
	[PlotColour(KnownColor.Gray)]
	Lower95,

	[Description("Upper 95% confidence")]
	[DisplayCurveName("Upper 95%")]
	[PlotColour(KnownColor.Gray)]
	Upper95,

	[Description("Tolerance")]
	[DisplayCurveName("Tolerance")]
	[PlotColour(KnownColor.DarkGray)]
	Tolerance,

	[Description("DT50 = 1000, formation fraction = 1")]
	[DisplayCurveName("DT1000 FF1")]
	[PlotColour(KnownColor.Red)]
	DT1000_FFM1,

	[Description("DT50 = 1000, fitted formation fraction")]
	[DisplayCurveName("DT1000 FF(data)")]
	[PlotColour(KnownColor.Green)]
	DT1000_FFM_DATA,

	[Description("Fitted DT50, formation fraction = 1")]
	[DisplayCurveName("DT(data) FF1")]
	[PlotColour(KnownColor.Blue)]
	DT_DATA_FFM1,
}
