namespace Com.Norritor.Cake.CakeApp.Model;

using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A named table of observations (one data sheet of the study).
/// </summary>
public class DataSet
{
	private string? duplicationSourceDataSetName;

	public DataSet()
	{
		this.Name = string.Empty;
	}

	/// <summary>
	/// A new empty data set named "Data n", with n the lowest number not yet taken in the model.
	/// </summary>
	public DataSet(DataModel model)
	{
		this.Name = UniqueName(model, "Data ", 1);
	}

	/// <summary>
	/// A copy of source's observations, named after the data set the chain of duplicates started
	/// from: "Data 1" gives "Data 1(2)", and duplicating either gives "Data 1(3)".
	/// </summary>
	public DataSet(DataModel model, DataSet source)
	{
		this.duplicationSourceDataSetName = source.DuplicationSourceDataSetName;
		this.Name = UniqueName(model, this.duplicationSourceDataSetName + "(", 2, ")");
		foreach (Observation observation in source.Data)
		{
			var copy = new Observation(observation.Time, null);
			foreach (var pair in observation.Concentrations)
			{
				copy.Concentrations[pair.Key] = pair.Value;
			}

			this.Data.Add(copy);
		}
	}

	public string Name { get; set; }

	public List<Observation> Data { get; } = [];

	/// <summary>
	/// The name of the data set this one was duplicated from, or its own name if it is an
	/// original.
	/// </summary>
	public string DuplicationSourceDataSetName => this.duplicationSourceDataSetName ?? this.Name;

	/// <summary>
	/// True if any observation has a value for the compartment, or for its water or sediment part.
	/// </summary>
	public bool HasDataFor(string compartmentName) => this.Data.Any(o =>
		!double.IsNaN(o.GetValue(compartmentName))
		|| !double.IsNaN(o.GetValue(compartmentName + "_W"))
		|| !double.IsNaN(o.GetValue(compartmentName + "_S")));

	public override string ToString() => this.Name;

	private static string UniqueName(DataModel model, string prefix, int first, string suffix = "")
	{
		int n = first;
		while (model.Data.Any(d => d.Name == prefix + n + suffix))
		{
			n++;
		}

		return prefix + n + suffix;
	}
}
