namespace Com.Norritor.Cake.CakeApp.Model;

using System.ComponentModel;

/// <summary>
/// The decline model of a compartment. The names are written to study files and parent
/// compartments are sorted by this order, so neither may change. SFO comes first so that a
/// metabolite whose type a fit name leaves out is SFO.
/// </summary>
public enum ModelType
{
	[Description("SFO")]
	SFO,

	[Description("FOMC")]
	FOMC,

	[Description("HS")]
	HS,

	[Description("DFOP")]
	DFOP,

	[Description("IORE")]
	IORE,

	[Description("WS SFO Regulatory")]
	WS_SFO_Reg,

	[Description("WS SFO Modified")]
	WS_SFO_Mod,

	[Description("Standard")]
	Standard,
}
