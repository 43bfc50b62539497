namespace Com.Norritor.Cake.CakeApp.Model;

using System;

/// <summary>
/// A model parameter: its initial value, optional limits, and whether it is fixed or implied by
/// others. Two parameters with the same settings are equal, so a parameter can be compared with
/// the default of its model.
/// </summary>
[Serializable]
public class ModelParam : IEquatable<ModelParam>
{
	public ModelParam(double initialValue)
		: this(initialValue, null, null)
	{
	}

	public ModelParam(double initialValue, double? lowerLimit, double? upperLimit)
	{
		this.InitialValue = initialValue;
		this.LowerLimit = lowerLimit;
		this.UpperLimit = upperLimit;
	}

	public ModelParam(ModelParam source)
	{
		this.InitialValue = source.InitialValue;
		this.LowerLimit = source.LowerLimit;
		this.UpperLimit = source.UpperLimit;
		this.IsFixed = source.IsFixed;
		this.IsImplicit = source.IsImplicit;
	}

	public double InitialValue { get; set; }

	public double? LowerLimit { get; set; }

	public double? UpperLimit { get; set; }

	public bool IsFixed { get; set; }

	public bool IsImplicit { get; set; }

	public static bool operator ==(ModelParam? a, ModelParam? b) => a is null ? b is null : a.Equals(b);

	public static bool operator !=(ModelParam? a, ModelParam? b) => !(a == b);

	public bool Equals(ModelParam? other) =>
		other is not null
		&& this.InitialValue.Equals(other.InitialValue)
		&& this.LowerLimit.Equals(other.LowerLimit)
		&& this.UpperLimit.Equals(other.UpperLimit)
		&& this.IsFixed == other.IsFixed
		&& this.IsImplicit == other.IsImplicit;

	public override bool Equals(object? obj) => this.Equals(obj as ModelParam);

	public override int GetHashCode() => (this.InitialValue, this.LowerLimit, this.UpperLimit, this.IsFixed, this.IsImplicit).GetHashCode();

	public override string ToString() => $"{this.InitialValue} [{this.LowerLimit}, {this.UpperLimit}]{(this.IsFixed ? " fixed" : string.Empty)}";
}
