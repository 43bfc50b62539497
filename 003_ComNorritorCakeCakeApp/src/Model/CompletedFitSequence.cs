/*
 * Records one completed run of fits: the options used, the list of step results and a snapshot of
 * the starting compartment tree. The snapshot is built with the copying Compartment constructor at
 * creation, so later edits to the live tree do not reach it. Update swaps in new results for a
 * matching step.
 */
namespace Com.Norritor.Cake.CakeApp.Model;

using System.Collections.Generic;
using Com.Norritor.Cake.CakeApp.Execution;

public class CompletedFitSequence
{
	public CompletedFitSequence(
		string name,
		DataModel model,
		int? dataIndex,
		Compartment initialState,
		FitOptions options,
		string rVersion,
		string cakeVersion)
	{
		this.Steps = [];
		this.DisplayName = name;
		this.Options = options;
		this.RVersion = rVersion;
		this.GeneratorCakeVersion = cakeVersion;
		this.Model = model;
		this.DataIndex = dataIndex;
		// A null initial state leaves InitialModelState null.
		if (initialState != null)
		{
			this.InitialModelState = new Compartment(initialState);
		}
	}

	/// <summary>
	/// Builds a sequence with no data model and no data index.
	/// </summary>
	public CompletedFitSequence(
		string name,
		Compartment initialState,
		FitOptions options,
		string rVersion,
		string cakeVersion)
		: this(name, null, null, initialState, options, rVersion, cakeVersion)
	{
	}

	public List<FitResults> Steps { get; }

	public string DisplayName { get; }

	public Compartment InitialModelState { get; set; }

	public FitOptions Options { get; set; }

	public string RVersion { get; }

	public string GeneratorCakeVersion { get; }

	public DataModel Model { get; }

	public int? DataIndex { get; }

	public void Update(
		FitOptions fitOptions,
		FitResults fitResults)
	{
		// Replaces only the first step that Equals fitResults and stores fitOptions with it; if
		// nothing matches, neither Steps nor Options changes.
		for (int i = 0; i < this.Steps.Count; ++i)
		{
			if (fitResults.Equals(this.Steps[i]))
			{
				this.Options = fitOptions;
				this.Steps[i] = fitResults;
				break;
			}
		}
	}
}
