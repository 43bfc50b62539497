namespace Com.Norritor.Cake.CakeApp.Model;

using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The concentrations measured at one time, keyed by compartment name. Observations sort by time.
/// </summary>
[Serializable]
public class Observation : IComparable<Observation>
{
	/// <summary>
	/// Each named compartment starts without a value (NaN).
	/// </summary>
	public Observation(double time, IEnumerable<string>? compartmentNames)
	{
		this.Time = time;
		foreach (string name in compartmentNames ?? [])
		{
			this.Concentrations[name] = double.NaN;
		}
	}

	public double Time { get; set; }

	public Dictionary<string, double> Concentrations { get; } = [];

	/// <summary>
	/// True when the time and at least one concentration are known.
	/// </summary>
	public bool ContainsData => !double.IsNaN(this.Time) && this.Concentrations.Values.Any(c => !double.IsNaN(c));

	public double GetValue(string compartmentName) =>
		this.Concentrations.TryGetValue(compartmentName, out double value) ? value : double.NaN;

	public void SetValue(string compartmentName, double value) => this.Concentrations[compartmentName] = value;

	public int CompareTo(Observation? other) => other is null ? 1 : this.Time.CompareTo(other.Time);
}
