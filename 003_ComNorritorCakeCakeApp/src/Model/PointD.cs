namespace Com.Norritor.Cake.CakeApp.Model;

using System;
using System.Globalization;

/// <summary>
/// An immutable point of doubles, equal to another point with the same coordinates.
/// </summary>
[Serializable]
public class PointD(double x, double y) : IEquatable<PointD>
{
	public double X { get; } = x;

	public double Y { get; } = y;

	public bool Equals(PointD? other) => other is not null && this.X.Equals(other.X) && this.Y.Equals(other.Y);

	public override bool Equals(object? obj) => this.Equals(obj as PointD);

	public override int GetHashCode() => (this.X, this.Y).GetHashCode();

	/// <summary>
	/// "x,y" in invariant form, the list item study files store points as.
	/// </summary>
	public override string ToString() => this.X.ToString(CultureInfo.InvariantCulture) + "," + this.Y.ToString(CultureInfo.InvariantCulture);
}
