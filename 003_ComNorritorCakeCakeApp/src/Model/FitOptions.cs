namespace Com.Norritor.Cake.CakeApp.Model;

/// <summary>
/// How fits are run: the optimiser and its limits. Written to the study header and with each
/// completed fit sequence.
/// </summary>
public class FitOptions
{
	public FitOptions()
	{
	}

	public FitOptions(FitOptions source)
	{
		this.CopyFrom(source);
	}

	public OptimiserType OptimiserType { get; set; } = OptimiserType.IRLS;

	public double ConvergenceTolerance { get; set; } = 1E-05;

	public int FitStepIterations { get; set; } = 100;

	public int IrlsMaxIterations { get; set; } = 10;

	public double IrlsTolerance { get; set; } = 1E-05;

	/// <summary>
	/// Null lets R pick the seed.
	/// </summary>
	public int? McmcRandomSeed { get; set; }

	public int McmcIterations { get; set; } = 10000;

	public ExtraSolverOptions UseExtraSolver { get; set; } = ExtraSolverOptions.DoNotUse;

	public bool UseAutomaticHockeyStickBreakPoint { get; set; }

	public bool UseAutomaticIoreParameters { get; set; }

	/// <summary>
	/// Copies every setting of source into this instance, which bindings may be holding.
	/// </summary>
	internal void CopyFrom(FitOptions source)
	{
		this.OptimiserType = source.OptimiserType;
		this.ConvergenceTolerance = source.ConvergenceTolerance;
		this.FitStepIterations = source.FitStepIterations;
		this.IrlsMaxIterations = source.IrlsMaxIterations;
		this.IrlsTolerance = source.IrlsTolerance;
		this.McmcRandomSeed = source.McmcRandomSeed;
		this.McmcIterations = source.McmcIterations;
		this.UseExtraSolver = source.UseExtraSolver;
		this.UseAutomaticHockeyStickBreakPoint = source.UseAutomaticHockeyStickBreakPoint;
		this.UseAutomaticIoreParameters = source.UseAutomaticIoreParameters;
	}
}
