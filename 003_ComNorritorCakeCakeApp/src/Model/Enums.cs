namespace Com.Norritor.Cake.CakeApp.Model;

using System.ComponentModel;

/// <summary>
/// Stored as an integer in the study header.
/// </summary>
public enum StudyMode
{
	Default = 0,
	WaterSediment = 1,
}

/// <summary>
/// Stored by name in study files.
/// </summary>
public enum OptimiserType
{
	IRLS,
	OLS,
	MCMC,
}

/// <summary>
/// When the extra solver is used. Stored as an integer in each fit sequence; files that only hold
/// the old True/False flag read as UseAlways/DoNotUse.
/// </summary>
public enum ExtraSolverOptions
{
	[Description("Do not use")]
	DoNotUse = 0,

	[Description("Use if required")]
	UseIfRequired = 1,

	[Description("Use always")]
	UseAlways = 2,
}

/// <summary>
/// Decay times above the threshold are reported as "&gt;threshold"; each value is its threshold in
/// time units, and is stored as that integer in the study header.
/// </summary>
public enum DecayTimeThreshold
{
	Threshold1000 = 1000,
	Threshold10000 = 10000,
}

/// <summary>
/// Whether reports show one chart per fit step. Stored by name.
/// </summary>
public enum IndividualChartOptions
{
	No,
	Yes,
	FinalOnly,
}

/// <summary>
/// The kinetics guidelines the application follows, which limit the models offered.
/// </summary>
public enum KineticsGuidelines
{
	NotSet,
	Focus,
	Epa,
	FocusEpa,
	Icama,
}

/// <summary>
/// How a compartment takes part in a fit step.
/// </summary>
public enum FitState
{
	FIXED,
	ACTIVE,
	FIT,
	FIT_TO_SINK,
}

/// <summary>
/// Why a report value is missing.
/// </summary>
public enum MissingValueType
{
	NotApplicable,
	NotDetermined,
	NotRequired,
	NotTested,
	NotConverged,
	MissingDueToImplicitModel,
	Fixed,
	MsSpecified,
}
