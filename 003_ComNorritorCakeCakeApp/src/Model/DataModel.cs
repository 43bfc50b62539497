namespace Com.Norritor.Cake.CakeApp.Model;

using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The study document: data sets and their groups, one topology per group, the options, the
/// system parameters and the completed fits. Bindings and forms share one instance, so it is
/// cleared and copied into in place.
/// </summary>
public class DataModel
{
	/// <summary>
	/// The names compartments can take, each its own user-defined name by default.
	/// </summary>
	private static readonly string[] DefaultComponentNames =
	[
		Compartment.ParentName,
		"A1", "A2", "A3", "A4",
		"B1", "B2", "B3", "B4",
		"C1", "C2", "C3", "C4",
		"D1", "D2", "D3", "D4",
	];

	public DataModel()
	{
		this.Clear();
	}

	public List<DataSet> Data { get; } = [];

	public List<DataGroup> DataGroups { get; set; } = [];

	public Dictionary<DataSet, DataGroup> DataGroupAssignments { get; } = [];

	public Dictionary<DataGroup, Topology> DataGroupToTopologyDictionary { get; } = [];

	/// <summary>
	/// The topology of data sets without a group.
	/// </summary>
	public Topology DefaultTopology { get; set; } = new Topology();

	public StudyOptions StudyOptions { get; } = new StudyOptions();

	public FitOptions FitOptions { get; } = new FitOptions();

	public SystemParameters SystemParameters { get; set; } = new SystemParameters();

	public List<CompletedFitSequence> CompletedFits { get; } = [];

	/// <summary>
	/// Compartment names mapped to the names the user gave them.
	/// </summary>
	public Dictionary<string, string> ComponentNameMap { get; } = [];

	/// <summary>
	/// The version of the file the study was loaded from; null for a new study.
	/// </summary>
	public float? OriginalFileVersion { get; set; }

	public Topology GetTopology(DataSet dataSet) =>
		this.GetTopology(this.DataGroupAssignments.TryGetValue(dataSet, out var dataGroup) ? dataGroup : null);

	/// <summary>
	/// The group's topology, or the default topology for null or a group without one.
	/// </summary>
	public Topology GetTopology(DataGroup? dataGroup) =>
		dataGroup != null && this.DataGroupToTopologyDictionary.TryGetValue(dataGroup, out var topology)
			? topology
			: this.DefaultTopology;

	public IEnumerable<Topology> GetTopologies(IEnumerable<DataSet> dataSets) => dataSets.Select(this.GetTopology).Distinct();

	public Compartment GetParentCompartment(DataGroup? dataGroup) => this.GetTopology(dataGroup).ParentCompartments[0];

	public string GetUserDefinedComponentName(string componentName) =>
		this.ComponentNameMap.TryGetValue(componentName, out var name) ? name : componentName;

	public void SetUserDefinedComponentName(string componentName, string userDefinedName) =>
		this.ComponentNameMap[componentName] = userDefinedName;

	/// <summary>
	/// Resets to a new default study.
	/// </summary>
	public void Clear()
	{
		this.Data.Clear();
		this.DataGroups.Clear();
		this.DataGroupAssignments.Clear();
		this.DataGroupToTopologyDictionary.Clear();
		this.DefaultTopology = new Topology();
		this.StudyOptions.CopyFrom(new StudyOptions());
		this.FitOptions.CopyFrom(new FitOptions());
		this.SystemParameters = new SystemParameters();
		this.CompletedFits.Clear();
		this.ComponentNameMap.Clear();
		foreach (string name in DefaultComponentNames)
		{
			this.ComponentNameMap[name] = name;
		}

		this.OriginalFileVersion = null;
	}

	/// <summary>
	/// Makes target hold this study, keeping target's own collections and option objects.
	/// </summary>
	public void CopyTo(DataModel target)
	{
		target.Data.Clear();
		target.Data.AddRange(this.Data);
		target.DataGroups.Clear();
		target.DataGroups.AddRange(this.DataGroups);
		Replace(target.DataGroupAssignments, this.DataGroupAssignments);
		Replace(target.DataGroupToTopologyDictionary, this.DataGroupToTopologyDictionary);
		target.DefaultTopology = this.DefaultTopology;
		target.StudyOptions.CopyFrom(this.StudyOptions);
		target.FitOptions.CopyFrom(this.FitOptions);
		target.SystemParameters = this.SystemParameters;
		target.CompletedFits.Clear();
		target.CompletedFits.AddRange(this.CompletedFits);
		Replace(target.ComponentNameMap, this.ComponentNameMap);
		target.OriginalFileVersion = this.OriginalFileVersion;
	}

	private static void Replace<TKey, TValue>(Dictionary<TKey, TValue> target, Dictionary<TKey, TValue> source)
	{
		target.Clear();
		foreach (var pair in source)
		{
			target.Add(pair.Key, pair.Value);
		}
	}
}
