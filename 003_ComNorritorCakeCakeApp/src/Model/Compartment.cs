namespace Com.Norritor.Cake.CakeApp.Model;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Com.Norritor.Cake.CakeApp.Utilities;

/// <summary>
/// A compartment in the decline model. Each compartment potentially involves
/// flow to one or more child Compartments.
/// </summary>
public class Compartment : IComparable<Compartment>, INotifyPropertyChanged, IDrawableCompartment
{
	public const string ParentName = "Parent";

	public const string PrimaryMetaboliteName = "A1";

	public const int MaxExportedNameLength = 18;

	public const int InitialValueRoundingDecimals = 6;

	private string myDisplayCompartmentName;

	private bool hasSink, hasPseudoSink;

	/// <summary>
	/// Needed for deserialization.
	/// </summary>
	internal Compartment()
	{
		this.hasSink = true;
		this.Metabolites = new SortedCompartmentsCollection();
	}

	/// <summary>
	/// Initializes a new instance of the Compartment class.
	/// </summary>
	/// <param name="name">The compartment's name.</param>
	/// <param name="model">The compartment's decline model.</param>
	public Compartment(string name, CompModel model)
		: this(name, model, null, null)
	{
	}

	/// <summary>
	/// Initializes a new instance of the Compartment class.
	/// </summary>
	/// <param name="name">The compartment's name.</param>
	/// <param name="model">The compartment's decline model.</param>
	/// <param name="metabolites">The compartment's list of child metabolites.</param>
	public Compartment(string name, CompModel model, SortedCompartmentsCollection metabolites)
		: this(name, model, metabolites, null)
	{
	}

	/// <summary>
	/// Initializes a new instance of the Compartment class.
	/// </summary>
	/// <param name="name">The compartment's name.</param>
	/// <param name="model">The compartment's decline model.</param>
	/// <param name="metabolites">The compartment's list of child metabolites.</param>
	/// <param name="flowFractions">The compartment's flow fractions.</param>
	public Compartment(string name, CompModel model, SortedCompartmentsCollection metabolites, Dictionary<Compartment, ModelParam> flowFractions)
	{
		this.Name = name;
		this.ExportedName = name;
		this.Model = model;

		metabolites ??= new SortedCompartmentsCollection();

		this.Metabolites = metabolites;
		this.hasSink = true;

		if (flowFractions == null)
		{
			// The sink takes one share, so with three metabolites each flow fraction starts at 1/4
			// = 0.25.
			double flowFraction = 1.0 / (metabolites.Count + 1);
			flowFractions = metabolites.ToDictionary(x => x, x => CompModel.GetNewFlowFraction(flowFraction));
		}

		this.FlowFractions = flowFractions;
	}

	/// <summary>
	/// Initializes a new instance of the Compartment class as a copy of an
	/// existing Compartment.
	/// </summary>
	/// <param name="root">The Compartment to copy.</param>
	public Compartment(Compartment root)
		: this(root, [])
	{
	}

	/// <summary>
	/// Deep copy that keeps shared structure: oldToNew maps each source compartment to its copy, so
	/// a metabolite reached by two paths is copied once and both copies point at it.
	/// </summary>
	private Compartment(Compartment root, Dictionary<Compartment, Compartment> oldToNew)
	{
		this.Name = root.Name;
		this.ExportedName = root.ExportedName;
		this.hasSink = root.HasSink;
		this.hasPseudoSink = root.HasPseudoSink;
		this.Model = new CompModel(root.Model);
		// Registered before recursing so that a metabolite referring back to this compartment
		// finds the copy instead of recursing without end.
		oldToNew[root] = this;

		this.Metabolites = [];
		foreach (Compartment meta in root.Metabolites)
		{
			this.Metabolites.Add(GetOrCreateCopy(meta, oldToNew));
		}

		this.FlowFractions = [];
		foreach (var pair in root.FlowFractions)
		{
			// Every flow-fraction key is expected to be one of root's metabolites, already copied
			// by the loop above; any other key would throw KeyNotFoundException.
			this.FlowFractions.Add(oldToNew[pair.Key], new ModelParam(pair.Value));
		}
	}

	/// <summary>
	/// Gets a collection of subcompartments for which this compartment is the
	/// parent. Each subcompartment will potentially have rate transfer from
	/// this compartment, based on the kinetic model of that subcompartment and
	/// FlowFractions of this compartment.
	/// 
	/// The order of the Metabolites list makes a difference when distributing
	/// the initial amount of the parent among its subpathways at the time of
	/// fitting. The higher a Metabolite is in the list, the closer it will be
	/// to getting 100% of the flow fraction to which the Metabolites are sorted
	/// at model-simulation time.
	/// </summary>
	public SortedCompartmentsCollection Metabolites { get; }

	public IEnumerable<IDrawableCompartment> DrawableMetabolites => this.Metabolites.Cast<IDrawableCompartment>();

	public bool HasSink
	{
		get
		{
			return this.hasSink;
		}

		set
		{
			if (this.hasSink == value)
			{
				return;
			}

			// Checked before hasSink changes, because the equalized value depends on whether a
			// sink counts as a share.
			bool werePreviouslyEqualized = this.UnfixedFlowFractionsAreEqualized();

			ModelParam newFlowFraction = null;

			// Only when a sink is being added: the last flow fraction in parent-then-alphabetical
			// order was the implied one and is treated as the new value to rebalance.
			if (!this.hasSink)
			{
				newFlowFraction = this.FlowFractions
					.OrderBy(ff => ff.Key.Name, new Utilities.ParentThenAlphabeticallyComparer())
					.LastOrDefault()
					.Value;
			}

			this.hasSink = value;

			this.ReBalanceFlowFractions(werePreviouslyEqualized, newFlowFraction);
		}
	}

	public bool HasPseudoSink
	{
		get
		{
			return this.hasPseudoSink;
		}

		set
		{
			// A pseudosink forces a real sink on, set directly on the field so no flow-fraction
			// rebalancing happens; turning the pseudosink off leaves the sink as it is.
			if (value)
			{
				this.hasSink = true;
			}

			this.hasPseudoSink = value;
		}
	}

	/// <summary>
	/// Gets the compartment's model interface. (Top-level compartments have a
	/// model containing data applied to the top level, regardless of scaling
	/// or a pseudosink).
	/// </summary>
	public CompModel Model { get; private set; }

	/// <summary>
	/// Gets the compartment name.
	/// </summary>
	public string Name { get; }

	/// <summary>
	/// Gets or sets the name of the compartment as it will appear in reports.
	/// </summary>
	public string ExportedName
	{
		get
		{
			return this.myDisplayCompartmentName;
		}

		set
		{
			// Blank input falls back to Name, so ExportedName is never empty unless Name is.
			this.myDisplayCompartmentName = AdjustCompartmentName(
					string.IsNullOrWhiteSpace(value) ? this.Name : value);

			this.NotifyPropertyChanged(nameof(this.ExportedName));
		}
	}

	/// <summary>
	/// Adjusts the provided compartment <c>value</c> by:
	/// 1) Removing any tab characters.
	/// 2) Eliminating any characters past index <c>MaxExportedNameLength</c>.
	/// </summary>
	public static string AdjustCompartmentName(string value)
	{
		value = value.Replace("\t", string.Empty);
		if (value.Length <= MaxExportedNameLength)
		{
			return value;
		}

		// For example, a 25-character name keeps only its first 18 characters.
		return value[..MaxExportedNameLength];
	}

	/// <summary>
	/// Gets the fraction of out-rate relative to the rate of the
	/// compartment.
	/// </summary>
	public Dictionary<Compartment, ModelParam> FlowFractions { get; }

	/// <summary>
	/// Returns a list of the names of the compartment and all of its metabolites.
	/// </summary>
	public List<string> Names => [.. this.FlattenedTree.Select(c => c.Name)];

	/// <summary>
	/// Returns a list of the display names of the compartment and all of its metabolites.
	/// </summary>
	public List<string> DisplayNames => [.. this.FlattenedTree.Select(c => c.ExportedName)];

	/// <summary>
	/// Gets a list of compartments containing the current (this) compartment
	/// and its metabolite children. The compartments are
	/// retrieved via a deep-first traversal of decline kinetics networks.
	/// </summary>
	/// <value>The list of compartments.</value>
	public IEnumerable<IDrawableCompartment> DrawableFlattenedTree => this.FlattenedTree.Cast<IDrawableCompartment>();

	/// <summary>
	/// Gets a list of compartments containing the current (this) compartment
	/// and its metabolite children. The compartments are
	/// retrieved via a deep-first traversal of decline kinetics networks.
	/// </summary>
	/// <value>The list of compartments.</value>
	public List<Compartment> FlattenedTree
	{
		get
		{
			List<Compartment> treeList = [this];

			if (!this.HasMetabolites)
			{
				return treeList;
			}

			foreach (Compartment met in this.Metabolites)
			{
				// Duplicates are skipped, so a metabolite shared by several parents is listed
				// once, at its first depth-first position.
				foreach (Compartment tempMet in met.FlattenedTree)
				{
					if (!treeList.Contains(tempMet))
					{
						treeList.Add(tempMet);
					}
				}
			}

			return treeList;
		}
	}

	/// <summary>
	/// Gets a value indicating whether this Compartment has metabolites.
	/// </summary>
	public bool HasMetabolites => this.Metabolites != null && this.Metabolites.Count > 0;

	public IDictionary<string, IEnumerable<string>> ImplicitFlowFractionsMap
	{
		get
		{
			var implicitFlowFractions = new Dictionary<string, IEnumerable<string>>();
			AddToImplicitFlowFractionsMapForCompartment(implicitFlowFractions, [], this);
			return implicitFlowFractions;
		}
	}

	/// <summary>
	/// Returns the copy already made for source, or makes one and records it in mapping.
	/// </summary>
	private static Compartment GetOrCreateCopy(Compartment source, Dictionary<Compartment, Compartment> mapping)
	{
		if (!mapping.TryGetValue(source, out Compartment result))
		{
			result = new Compartment(source, mapping);
			mapping[source] = result;
		}

		return result;
	}

	/// <summary>
	/// Returns a <see cref="string" /> that represents this instance.
	/// </summary>
	/// <returns>
	/// A <see cref="string" /> that represents this instance.
	/// </returns>
	public override string ToString()
	{
		if (!string.IsNullOrWhiteSpace(this.Name))
		{
			return this.Name;
		}

		return base.ToString();
	}

	public ModelType? GetMetaboliteModelType(string metaboliteName)
	{
		Compartment matchingMetabolite
				= this.Metabolites.FirstOrDefault(x => x.Name == metaboliteName);
		return matchingMetabolite?.Model.Type;
	}

	/// <summary>
	/// If this compartment doesn't already use the SFO model, it is replaced
	/// with the provided one (if there is one), or a default SFO model.
	/// </summary>
	public void ChangeToSfo(CompModel sfoModel = null)
	{
		if (sfoModel != null)
		{
			// A replacement must be SFO and must match this compartment's top-level flag; this is
			// checked even when the current model is already SFO.
			if (sfoModel.Type != ModelType.SFO || sfoModel.TopLevel != this.Model.TopLevel)
			{
				throw new ArgumentException("Inappropriate replacement SFO model.");
			}
		}

		// An existing SFO model is kept, together with its parameter values, and the given model
		// is ignored.
		if (this.Model.Type == ModelType.SFO)
		{
			return;
		}

		this.Model = sfoModel ?? new CompModel(ModelType.SFO, this.Model.TopLevel);
	}

	/// <summary>
	/// If this compartment doesn't already use the DFOP model, it is replaced
	/// with the provided one (if there is one), or a default DFOP model.
	/// </summary>
	public void ChangeToDfop(CompModel dfopModel = null)
	{
		if (dfopModel != null)
		{
			// Same checks as ChangeToSfo, for DFOP.
			if (dfopModel.Type != ModelType.DFOP || dfopModel.TopLevel != this.Model.TopLevel)
			{
				throw new ArgumentException("Inappropriate replacement DFOP model.");
			}
		}

		if (this.Model.Type == ModelType.DFOP)
		{
			return;
		}

		this.Model = dfopModel ?? new CompModel(ModelType.DFOP, this.Model.TopLevel);
	}

	public void AddMetabolite(Compartment metabolite)
	{
		_ = metabolite ?? throw new ArgumentNullException(nameof(metabolite));
		if (this.Metabolites.Contains(metabolite))
		{
			throw new InvalidOperationException("Cannot add a metabolite that already exists.");
		}

		// Read before the change, since afterwards the count of shares differs and the old
		// fractions would no longer compare as equal.
		bool werePreviouslyEqualized = this.UnfixedFlowFractionsAreEqualized();

		this.Metabolites.Add(metabolite);
		var newFlowFraction = CompModel.GetNewFlowFraction();
		this.FlowFractions[metabolite] = newFlowFraction;

		this.ReBalanceFlowFractions(werePreviouslyEqualized, newFlowFraction);
	}

	public void RemoveMetabolite(Compartment metabolite)
	{
		_ = metabolite ?? throw new ArgumentNullException(nameof(metabolite));
		if (!this.Metabolites.Contains(metabolite))
		{
			throw new InvalidOperationException("Cannot remove a metabolite that doesn't exist.");
		}

		bool werePreviouslyEqualized = this.UnfixedFlowFractionsAreEqualized();

		// The flow fraction is removed first so the rebalance below sees only the remaining
		// metabolites.
		this.FlowFractions.Remove(metabolite);
		this.Metabolites.Remove(metabolite);

		this.ReBalanceFlowFractions(werePreviouslyEqualized);
	}

	private void ReBalanceFlowFractions(bool werePreviouslyEqualized, ModelParam newFlowFraction = null)
	{
		if (werePreviouslyEqualized)
		{
			this.EqualizeUnfixedFlowFractions();
			return;
		}

		// Without a new fraction there is nothing to place, and the existing non-equal values are
		// left alone.
		if (newFlowFraction == null)
		{
			return;
		}

		var otherFlowFractions = this.FlowFractions
			.Where(ff => !ReferenceEquals(ff.Value, newFlowFraction))
			.OrderBy(ff => ff.Key.Name, new Utilities.ParentThenAlphabeticallyComparer());
		// Without a sink, the last fraction in parent-then-alphabetical order is implied and is
		// left out of the total.
		double flowFractionsTotal = otherFlowFractions
			.Take(otherFlowFractions.Count() - (this.hasSink ? 0 : 1))
			.Sum(ff => ff.Value.InitialValue);

		// The new fraction takes half of what is left, and at least 0. For example, others summing
		// to 0.6 give (1 - 0.6) / 2 = 0.2.
		Compartment.UpdateModelParameterInitialValue(
				newFlowFraction,
				Math.Max(0, (1.0 - flowFractionsTotal) / 2));
	}

	private double EqualizedValueForUnfixedFlowFractions()
	{
		var fixedFlowFractionCount = this.FlowFractions.Count(ff => ff.Value.IsFixed);
		var fixedFlowFractionsTotal = this.FlowFractions
			.Sum(ff => ff.Value.IsFixed ? ff.Value.InitialValue : 0);

		// The amount not taken by fixed fractions is shared across the unfixed fractions plus the
		// sink. For example, one fixed at 0.4, two unfixed and a sink give 0.6 / 3 = 0.2.
		return (1.0 - fixedFlowFractionsTotal)
			/ ((this.HasSink ? 1 : 0) + this.FlowFractions.Count - fixedFlowFractionCount);
	}

	private bool UnfixedFlowFractionsAreEqualized()
	{
		var equalizedValue = this.EqualizedValueForUnfixedFlowFractions();
		// The tolerance of 0.0001 absorbs the 6-decimal rounding applied to stored values. With no
		// unfixed fractions this is true.
		return this.FlowFractions.Values
			.Where(modelParam => !modelParam.IsFixed)
			.All(modelParam => Math.Abs(modelParam.InitialValue - equalizedValue) < 0.0001);
	}

	private void EqualizeUnfixedFlowFractions()
	{
		var equalizedValue = this.EqualizedValueForUnfixedFlowFractions();
		foreach (var unfixedFlowFraction in this.FlowFractions.Values.Where(
			modelParam => !modelParam.IsFixed))
		{
			Compartment.UpdateModelParameterInitialValue(unfixedFlowFraction, equalizedValue);
		}
	}

	private static void UpdateModelParameterInitialValue(
		ModelParam modelParam,
		double initialValue)
	{
		// round InitialValue to InitialValueRoundingDecimals for display
		modelParam.InitialValue = Math.Round(
			initialValue,
			Compartment.InitialValueRoundingDecimals);
	}

	/// <summary>
	/// Copies the initial amounts of every compartment of the tree involving
	/// compartment and all its metabolites to the dictionary.
	/// </summary>
	/// <param name="dict">Dictionary to put initial values in.</param>
	public void SaveParameterStateTo(Dictionary<string, ModelParam> dict)
	{
		_ = dict ?? throw new ArgumentNullException(nameof(dict));

		AddToInitials(dict, [], this);
	}

	public IList<Compartment> GetCompartmentListIncludingAllMetabolites() =>
		[.. this.GetCompartmentAndAllMetabolites().Distinct()];

	public IEnumerable<string> GetDfopMetaboliteNames()
	{
		if (!this.HasMetabolites)
		{
			return [];
		}

		// Compartments in this subtree, other than this one, that have metabolites of their own.
		var compartmentsWithMetabolitesExceptThis = this
			.GetCompartmentListIncludingAllMetabolites()
			.Where(x => x != this ? x.HasMetabolites : false);

		// DFOP metabolites of this compartment that are not also a metabolite of another
		// compartment in the subtree.
		return this.Metabolites
			.Where(x => x.Model.Type == ModelType.DFOP
				&& !compartmentsWithMetabolitesExceptThis.Any(y => y.Metabolites.Contains(x)))
			.Select(x => x.Name);
	}

	/// <summary>
	/// Keys look like "Parent_0" for M0, "k_Parent" for other parameters and "f_Parent_to_A1" for
	/// flow fractions. The visited list stops shared or cyclic metabolites from being written
	/// twice.
	/// </summary>
	private static void AddToInitials(
		IDictionary<string, ModelParam> initials,
		ICollection<Compartment> compartmentList,
		Compartment compartment)
	{
		if (compartmentList.Contains(compartment))
		{
			return;
		}

		compartmentList.Add(compartment);

		// Parent
		initials[$"{compartment.Name}_0"] = new ModelParam(compartment.Model.M0);

		foreach ((string key, ModelParam value) in compartment.Model.Parameters.Where(
			p => p.Key != ModelParameterNames.M0))
		{
			initials[$"{key}_{compartment.Name}"] = new ModelParam(value);
		}

		if (compartment.HasMetabolites)
		{
			// Without a sink the last metabolite in Metabolites order gets an implied fraction, 1
			// minus the others, which is fixed only if all the others are fixed.
			int metabolitesToReadCount = compartment.HasSink
					? compartment.Metabolites.Count
					: compartment.Metabolites.Count - 1;
			double flowFractionsTotal = 0;
			bool flowFractionsAreFixed = true;
			for (int i = 0; i < metabolitesToReadCount; i++)
			{
				Compartment met = compartment.Metabolites[i];
				// Copies are stored, so editing the dictionary does not change the model.
				initials[$"f_{compartment.Name}_to_{met.Name}"] = new ModelParam(compartment.FlowFractions[met]);
				flowFractionsTotal += compartment.FlowFractions[met].InitialValue;
				flowFractionsAreFixed &= compartment.FlowFractions[met].IsFixed;
			}

			if (!compartment.HasSink)
			{
				var met = compartment.Metabolites[^1];
				var modelParam = new ModelParam(1.0 - flowFractionsTotal)
					{ IsFixed = flowFractionsAreFixed, IsImplicit = true };
				initials[$"f_{compartment.Name}_to_{met.Name}"] = modelParam;
			}

			foreach (var child in compartment.Metabolites)
			{
				Compartment.AddToInitials(initials, compartmentList, child);
			}
		}
	}

	public static int NameSortComparer(string a, string b)
	{
		if (a == b)
		{
			return 0;
		}

		// Names starting with "Parent" sort first; if both start with it, a comes first, so this
		// order is not symmetric.
		if (a.StartsWith(Compartment.ParentName, StringComparison.InvariantCulture))
		{
			return -1;
		}

		if (b.StartsWith(Compartment.ParentName, StringComparison.InvariantCulture))
		{
			return 1;
		}

		return Comparer<string>.Default.Compare(a, b);
	}

	public int CompareTo(Compartment other)
	{
		return Compartment.NameSortComparer(this.Name, other.Name);
	}

	public event PropertyChangedEventHandler PropertyChanged;

	public void ResetName()
	{
		this.ExportedName = this.Name;
	}

	private static void AddToImplicitFlowFractionsMapForCompartment(
		IDictionary<string, IEnumerable<string>> implicitFlowFractionsMap,
		ICollection<Compartment> visitedCompartmentList,
		Compartment compartment)
	{
		if (visitedCompartmentList.Contains(compartment))
		{
			return;
		}

		visitedCompartmentList.Add(compartment);

		if (!compartment.HasMetabolites)
		{
			return;
		}

		if (!compartment.HasSink)
		{
			// Follows the same "last metabolite is implied" rule as AddToInitials, and maps that
			// name to the fraction names it is derived from.
			var impliedFlowFractionName
				= $"f_{compartment.Name}_to_{compartment.Metabolites[^1].Name}";
			var flowFractionsThatSumToImplied = compartment.Metabolites
				.Take(compartment.Metabolites.Count - 1)
				.Select(x => $"f_{compartment.Name}_to_{x.Name}");
			// Dictionary.Add throws on a duplicate key, which the visited check keeps from
			// happening for the same compartment.
			implicitFlowFractionsMap.Add(
				impliedFlowFractionName,
				flowFractionsThatSumToImplied);
		}

		foreach (Compartment m in compartment.Metabolites)
		{
			Compartment.AddToImplicitFlowFractionsMapForCompartment(
				implicitFlowFractionsMap,
				visitedCompartmentList,
				m);
		}
	}

	private void NotifyPropertyChanged(string info)
	{
		this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
	}

	private IEnumerable<Compartment> GetCompartmentAndAllMetabolites()
	{
		yield return this;

		if (this.HasMetabolites)
		{
			foreach (var meta in this.Metabolites.SelectMany(x => x.GetCompartmentAndAllMetabolites()))
			{
				yield return meta;
			}
		}
	}
}
