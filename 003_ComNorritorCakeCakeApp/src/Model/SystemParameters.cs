namespace Com.Norritor.Cake.CakeApp.Model;

using System;

/// <summary>
/// The physical constants of a water-sediment system. Unset values are NaN; the pore-water volume
/// is optional and otherwise estimated from the sediment's porosity.
/// </summary>
[Serializable]
public class SystemParameters
{
	public const string SedimentMassText = "G";
	public const string ColumnSedRatioText = "ColumnSedRatio";
	public const string WaterColumnVolumeText = "Vw";
	public const string WaterPoreVolumeText = "Vpw";
	public const string OrganicCarbonText = "OC";
	public const string KocText = "Koc";

	/// <summary>
	/// Density of the sediment's solid particles (g/ml), used to estimate porosity.
	/// </summary>
	private const double ParticleDensity = 2.65;

	public SystemParameters()
	{
	}

	public SystemParameters(SystemParameters source)
	{
		this.SedimentMass = source.SedimentMass;
		this.ColumnSedRatio = source.ColumnSedRatio;
		this.WaterColumnVolume = source.WaterColumnVolume;
		this.WaterPoreVolume = source.WaterPoreVolume;
		this.OrganicCarbon = source.OrganicCarbon;
		this.Koc = source.Koc;
	}

	/// <summary>
	/// Dry sediment mass G (g).
	/// </summary>
	public double SedimentMass { get; set; } = double.NaN;

	/// <summary>
	/// Height of the water column over the height of the sediment layer.
	/// </summary>
	public double ColumnSedRatio { get; set; } = double.NaN;

	/// <summary>
	/// Water column volume (ml).
	/// </summary>
	public double WaterColumnVolume { get; set; } = double.NaN;

	/// <summary>
	/// Pore-water volume of the sediment (ml), NaN when not provided.
	/// </summary>
	public double WaterPoreVolume { get; set; } = double.NaN;

	/// <summary>
	/// Organic carbon content of the sediment (%).
	/// </summary>
	public double OrganicCarbon { get; set; } = double.NaN;

	/// <summary>
	/// Organic-carbon partition coefficient (ml/g).
	/// </summary>
	public double Koc { get; set; } = double.NaN;

	public bool IsWaterPoreVolumeProvided => !double.IsNaN(this.WaterPoreVolume);

	/// <summary>
	/// True when every parameter other than the optional pore-water volume is set.
	/// </summary>
	public bool ParametersFullySpecified =>
		!double.IsNaN(this.SedimentMass) && !double.IsNaN(this.ColumnSedRatio) && !double.IsNaN(this.WaterColumnVolume)
		&& !double.IsNaN(this.OrganicCarbon) && !double.IsNaN(this.Koc);

	/// <summary>
	/// Sediment volume (ml): the column of the same cross-section as the water, ColumnSedRatio
	/// times shorter.
	/// </summary>
	public double Vsed => this.WaterColumnVolume / this.ColumnSedRatio;

	/// <summary>
	/// Dry bulk density of the sediment (g/ml).
	/// </summary>
	public double Rho => this.SedimentMass / this.Vsed;

	/// <summary>
	/// Porosity: the pore-water share of the sediment volume, taken from the given pore-water
	/// volume or else from the bulk and particle densities.
	/// </summary>
	public double Theta => this.IsWaterPoreVolumeProvided ? this.WaterPoreVolume / this.Vsed : 1 - (this.Rho / ParticleDensity);

	/// <summary>
	/// Sediment-water distribution coefficient (ml/g).
	/// </summary>
	public double Kd => this.Koc * this.OrganicCarbon / 100;

	/// <summary>
	/// The given pore-water volume, or the one estimated from the porosity (ml).
	/// </summary>
	public double EffectiveWaterPoreVolume => this.IsWaterPoreVolumeProvided ? this.WaterPoreVolume : this.Theta * this.Vsed;

	/// <summary>
	/// Water-column volume over the sediment's capacity to hold the substance (pore water plus
	/// sorbed): Vw / (Vpw + G Kd). Dimensionless.
	/// </summary>
	public double Beta => this.WaterColumnVolume / (this.EffectiveWaterPoreVolume + (this.SedimentMass * this.Kd));
}
