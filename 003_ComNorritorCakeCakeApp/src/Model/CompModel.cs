/*
 * Holds the parameter set of one compartment's kinetic model, keyed by parameter name. The main
 * constructor fills defaults through Clear, which picks parameters by model type and then always
 * appends M0. The copy constructor builds a new ModelParam from each source entry rather than
 * sharing the source dictionary. M0 reads that entry straight from Parameters, so it throws if the
 * entry has been removed.
 */
namespace Com.Norritor.Cake.CakeApp.Model;

using System;
using System.Collections.Generic;

public class CompModel
{
	/// <summary>
	/// Clear must run after Type and TopLevel are set, because both decide which parameters it adds
	/// and what M0 starts at.
	/// </summary>
	public CompModel(ModelType type, bool topLevel)
	{
		this.Type = type;
		this.TopLevel = topLevel;
		this.Clear();
	}

	/// <summary>
	/// A null source throws ArgumentNullException before any property is set.
	/// </summary>
	public CompModel(CompModel source)
	{
		_ = source ?? throw new ArgumentNullException(nameof(source));
		this.Type = source.Type;
		this.Parameters = [];
		foreach (string key in source.Parameters.Keys)
		{
			this.Parameters.Add(key, new ModelParam(source.Parameters[key]));
		}

		this.TopLevel = source.TopLevel;
	}

	public ModelType Type { get; }

	public bool TopLevel { get; }

	public Dictionary<string, ModelParam> Parameters { get; private set; }

	public ModelParam M0 => this.Parameters[ModelParameterNames.M0];

	/// <summary>
	/// Flow fractions are bounded to [0, 1]; with the default argument a new fraction starts at 0.
	/// </summary>
	public static ModelParam GetNewFlowFraction(double initialValue = 0) => new ModelParam(
			initialValue,
			0.0,
			1.0);

	public bool IsModelType(ModelType type)
	{
		return this.Type.Equals(type);
	}

	/// <summary>
	/// Assigns a fresh dictionary instead of emptying the old one, so references to the previous
	/// dictionary keep their entries. A ModelType not listed in the switch gets only M0.
	/// </summary>
	public void Clear()
	{
		this.Parameters = [];
		switch (this.Type)
		{
			case ModelType.SFO:
				this.Parameters.Add(ModelParameterNames.k, new ModelParam(0.1));
				break;

			case ModelType.FOMC:
				this.Parameters.Add(ModelParameterNames.alpha, new ModelParam(0.1));
				this.Parameters.Add(ModelParameterNames.beta, new ModelParam(0.01));
				break;

			case ModelType.HS:
				this.Parameters.Add(ModelParameterNames.k1, new ModelParam(0.1));
				this.Parameters.Add(ModelParameterNames.k2, new ModelParam(0.01));
				this.Parameters.Add(ModelParameterNames.tb, new ModelParam(10));
				break;

			case ModelType.DFOP:
				this.Parameters.Add(ModelParameterNames.k1, new ModelParam(0.1));
				this.Parameters.Add(ModelParameterNames.k2, new ModelParam(0.01));
				this.Parameters.Add(ModelParameterNames.g, new ModelParam(0.5, 0, 1));
				break;

			case ModelType.IORE:
				this.Parameters.Add(ModelParameterNames.k, new ModelParam(0.1));
				this.Parameters.Add(ModelParameterNames.N, new ModelParam(2.15, 0, 25));
				break;

			case ModelType.WS_SFO_Reg:
				this.Parameters.Add(ModelParameterNames.kw, new ModelParam(0.1));
				this.Parameters.Add(ModelParameterNames.ks, new ModelParam(0.1));
				this.Parameters.Add(ModelParameterNames.alphaw, new ModelParam(0.1));
				this.Parameters.Add(ModelParameterNames.alphas, new ModelParam(0.1));
				this.Parameters.Add(ModelParameterNames.M0sed, new ModelParam(0.0));
				// M0sed starts at 0 and is marked fixed in both water-sediment variants.
				this.Parameters[ModelParameterNames.M0sed].IsFixed = true;
				break;

			case ModelType.WS_SFO_Mod:
				this.Parameters.Add(ModelParameterNames.kw, new ModelParam(0.1));
				this.Parameters.Add(ModelParameterNames.ks, new ModelParam(0.1));
				this.Parameters.Add(ModelParameterNames.alphas, new ModelParam(0.1));
				this.Parameters.Add(ModelParameterNames.M0sed, new ModelParam(0.0));
				this.Parameters[ModelParameterNames.M0sed].IsFixed = true;
				break;
		}

		// Top-level models start with M0 = 100 and unfixed; any other model gets M0 = 0 with
		// IsFixed true.
		this.Parameters.Add(ModelParameterNames.M0, new ModelParam(this.TopLevel ? 100 : 0));
		this.Parameters[ModelParameterNames.M0].IsFixed = !this.TopLevel;
	}
}
