/*
 * Describes one fit by its data set, optimiser and model types, either from parts passed in
 * directly or by parsing a display name. The parsing constructor first tries plain names and then
 * names with a trailing " - " part, which are marked as NAFTA. Each form has an older variant
 * without " with OLS|MCMC", which implies IRLS. A name that matches none of the four patterns
 * throws ArgumentException.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.Utilities;

public class UniqueFitIdentifier
{
	/// <summary>
	/// FitName stays null, IsNafta stays false and the metabolite model types keep their default
	/// values.
	/// </summary>
	public UniqueFitIdentifier(string dataSet, OptimiserType optimiserType, ModelType parentModelType)
	{
		DataSet = dataSet;
		OptimiserType = optimiserType;
		ParentModelType = parentModelType;
	}

	public UniqueFitIdentifier(string fitName)
	{
		FitName = fitName;

		// Old fit name: ^(.+) \((.+?)\)$
		Match oldFitNameMatch = Regex.Match(fitName, @"^(.+) \((.+?)\)$");

		// New fit name: ^(.+) \((.+?)\) with (OLS|MCMC)$
		Match newFitNameMatch = Regex.Match(fitName, @"^(.+) \((.+?)\) with (OLS|MCMC)$");

		// Example: "Soil A (DFOP, A1=DFOP) with MCMC" fails the old pattern, which needs a closing
		// bracket at the end. The new pattern gives DataSet "Soil A", parent DFOP, A1 DFOP and
		// MCMC.
		if (oldFitNameMatch.Success || newFitNameMatch.Success)
		{
			Match bestMatch = oldFitNameMatch.Success ? oldFitNameMatch : newFitNameMatch;
			DataSet = bestMatch.Groups[1].Value;
			this.SetModelType(bestMatch.Groups[2].Value);
			if (oldFitNameMatch.Success)
			{
				OptimiserType = OptimiserType.IRLS;
			}
			else
			{
				this.SetOptimiserType(bestMatch.Groups[3].Value);
			}
			
			return;
		}

		// Old nafta fit name: ^(.+) \((.+?)\) - (.+?)$
		oldFitNameMatch = Regex.Match(fitName, @"^(.+) \((.+?)\) - (.+?)$");

		// New nafta fit name: ^(.+) \((.+?)\) with (OLS|MCMC) - (.+?)$
		newFitNameMatch = Regex.Match(fitName, @"^(.+) \((.+?)\) with (OLS|MCMC) - (.+?)$");

		if (oldFitNameMatch.Success || newFitNameMatch.Success)
		{
			// NAFTA (unlike buildable process)
			IsNafta = true;

			Match bestMatch = oldFitNameMatch.Success ? oldFitNameMatch : newFitNameMatch;
			DataSet = bestMatch.Groups[1].Value;
			// Both NAFTA forms read the model list from the text after " - ", and the bracketed
			// group is not parsed. The new form puts the optimiser in group 3, which moves the
			// model list to group 4.
			int groupIndexForModel = oldFitNameMatch.Success ? 3 : 4;
			this.SetModelType(bestMatch.Groups[groupIndexForModel].Value);
			if (oldFitNameMatch.Success)
			{
				OptimiserType = OptimiserType.IRLS;
			}
			else
			{
				this.SetOptimiserType(bestMatch.Groups[3].Value);
			}

			return;
		}

		throw new ArgumentException("String fitName did not match any of the valid patterns, got " + fitName);
	}

	public string FitName { get; }

	public string DataSet { get; }

	public OptimiserType OptimiserType { get; private set; }

	public ModelType ParentModelType { get; private set; }

	public ModelType A1ModelType { get; private set; }

	public ModelType B1ModelType { get; private set; }

	public ModelType C1ModelType { get; private set; }

	public ModelType D1ModelType { get; private set; }

	public bool IsNafta { get; private set; }

	private void SetOptimiserType(string optimiserType)
	{
		switch (optimiserType)
		{
			case "OLS":
				OptimiserType = OptimiserType.OLS;
				break;
			case "MCMC":
				OptimiserType = OptimiserType.MCMC;
				break;
			default:
				throw new ArgumentException("Expected optimiser type to be 'OLS' or 'MCMC', but got '" + optimiserType + "'");
		}
	}

	/// <summary>
	/// Splits a comma-separated list and trims each entry. The first entry picks the parent model
	/// and must be known, or the method throws. Later entries such as "A1=DFOP" set a metabolite
	/// type, and any other entry is ignored.
	/// </summary>
	private void SetModelType(string modelType)
	{
		var split = modelType.Split(',').Select(x => x.Trim());
		string parentModelType = split.First();
		switch (parentModelType)
		{
			case "SFO":
				ParentModelType = ModelType.SFO;
				break;
			case "DFOP":
				ParentModelType = ModelType.DFOP;
				break;
			case "HS":
				ParentModelType = ModelType.HS;
				break;
			case "FOMC":
				ParentModelType = ModelType.FOMC;
				break;
			case "IORE":
				ParentModelType = ModelType.IORE;
				break;
			case "WS_SFO_Reg":
				ParentModelType = ModelType.WS_SFO_Reg;
				break;
			case "WS_SFO_Mod":
				ParentModelType = ModelType.WS_SFO_Mod;
				break;
			// Only flags NAFTA and leaves ParentModelType unchanged.
			case "NAFTA Process":
				IsNafta = true;
				break;
			default:
				throw new ArgumentException("Unrecognised model type: '" + modelType + "'");
		}

		foreach (string metabolite in split.Skip(1))
		{
			switch (metabolite)
			{
				case "A1=DFOP":
					A1ModelType = ModelType.DFOP;
					break;
				case "B1=DFOP":
					B1ModelType = ModelType.DFOP;
					break;
				case "C1=DFOP":
					C1ModelType = ModelType.DFOP;
					break;
				case "D1=DFOP":
					D1ModelType = ModelType.DFOP;
					break;
			}
		}
	}
}
