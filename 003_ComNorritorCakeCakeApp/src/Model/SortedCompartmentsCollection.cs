namespace Com.Norritor.Cake.CakeApp.Model;

using System.Collections.Generic;

/// <summary>
/// The metabolites of a compartment, kept in name order (parents first, then alphabetical), which
/// is the order flow fractions are distributed in.
/// </summary>
public class SortedCompartmentsCollection : List<Compartment>
{
	public new void Add(Compartment compartment)
	{
		int index = this.FindIndex(c => Compartment.NameSortComparer(c.Name, compartment.Name) > 0);
		this.Insert(index < 0 ? this.Count : index, compartment);
	}
}
