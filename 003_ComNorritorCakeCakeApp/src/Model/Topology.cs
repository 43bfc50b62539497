namespace Com.Norritor.Cake.CakeApp.Model;

using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The compartment network of a data group. There is one parent compartment per parent model
/// type, in model-type order; the parents share one metabolite collection and one set of flow
/// fractions, so the network is the same whichever parent model is fitted.
/// </summary>
public class Topology
{
	public Topology()
	{
		var metabolites = new SortedCompartmentsCollection();
		var flowFractions = new Dictionary<Compartment, ModelParam>();
		foreach (ModelType type in Enum.GetValues(typeof(ModelType)).Cast<ModelType>().Where(t => t != ModelType.Standard))
		{
			this.ParentCompartments.Add(new Compartment(Compartment.ParentName, new CompModel(type, true), metabolites, flowFractions));
		}
	}

	public List<Compartment> ParentCompartments { get; } = [];

	/// <summary>
	/// The names of the parent and every metabolite, parent first.
	/// </summary>
	public List<string> CompartmentNames => this.ParentCompartments.Count == 0 ? [] : this.ParentCompartments[0].Names;

	/// <summary>
	/// The exported names, in the order of <see cref="CompartmentNames"/>.
	/// </summary>
	public List<string> CompartmentDisplayNames => this.ParentCompartments.Count == 0 ? [] : this.ParentCompartments[0].DisplayNames;

	/// <summary>
	/// Each compartment name mapped to its exported name.
	/// </summary>
	public Dictionary<string, string> CompartmentNamesAgainstExportedNames =>
		this.ParentCompartments.Count == 0
			? []
			: this.ParentCompartments[0].FlattenedTree.ToDictionary(c => c.Name, c => c.ExportedName);

	/// <summary>
	/// True if a metabolite formed directly from the parent uses the DFOP model.
	/// </summary>
	public bool AnyPrimaryMetabolitesDfop => this.ParentCompartments.SelectMany(p => p.Metabolites).Any(m => m.Model.Type == ModelType.DFOP);

	/// <summary>
	/// Replaces this topology's metabolites, flow fractions and parent sinks with copies of
	/// source's; the parent models are kept.
	/// </summary>
	public void CopyMetabolites(Topology source)
	{
		var sourceParent = source.ParentCompartments[0];
		var copy = new Compartment(sourceParent);
		var parent = this.ParentCompartments[0];
		parent.FlowFractions.Clear();
		parent.Metabolites.Clear();
		this.SetSinkValue(parent.Name, sourceParent.HasSink);
		foreach (Compartment metabolite in copy.Metabolites)
		{
			parent.Metabolites.Add(metabolite);
		}

		foreach (var pair in copy.FlowFractions)
		{
			parent.FlowFractions[pair.Key] = pair.Value;
		}
	}

	/// <summary>
	/// Sets the sink of every compartment of that name, which for the parent means every parent.
	/// </summary>
	public void SetSinkValue(string compartmentName, bool hasSink)
	{
		foreach (Compartment compartment in this.AllCompartments().Where(c => c.Name == compartmentName))
		{
			compartment.HasSink = hasSink;
		}
	}

	/// <summary>
	/// A data set can be fitted when it has a measured parent value at a known time: in a
	/// water-sediment study in the water or sediment column, otherwise in the parent column.
	/// </summary>
	public bool CanFit(DataSet dataSet, StudyMode studyMode)
	{
		var parentColumns = studyMode == StudyMode.WaterSediment
			? new[] { Compartment.ParentName + "_W", Compartment.ParentName + "_S" }
			: new[] { Compartment.ParentName };
		return dataSet.Data.Any(o => !double.IsNaN(o.Time) && parentColumns.Any(c => !double.IsNaN(o.GetValue(c))));
	}

	public bool AnyCompartment(Func<Compartment, bool> predicate) => this.AllCompartments().Any(predicate);

	/// <summary>
	/// The compartments that are left unreachable from the parent when compartment is removed:
	/// compartment itself and those of its descendants that no other path leads to.
	/// </summary>
	public IEnumerable<Compartment> GetCompartmentsToBeDeleted(Compartment compartment)
	{
		var reachable = new HashSet<Compartment>();
		var pending = new Stack<Compartment>(this.ParentCompartments.Where(p => p != compartment));
		while (pending.Count > 0)
		{
			var current = pending.Pop();
			if (reachable.Add(current))
			{
				foreach (Compartment metabolite in current.Metabolites.Where(m => m != compartment))
				{
					pending.Push(metabolite);
				}
			}
		}

		return compartment.FlattenedTree.Where(c => !reachable.Contains(c)).ToList();
	}

	private IEnumerable<Compartment> AllCompartments() => this.ParentCompartments.SelectMany(p => p.FlattenedTree).Distinct();
}
