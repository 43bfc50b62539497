namespace Com.Norritor.Cake.CakeApp.Model;

using System;
using System.Drawing;

/// <summary>
/// The name a <see cref="FitMetCurve"/> is shown under in charts.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public sealed class DisplayCurveNameAttribute(string curveName) : Attribute
{
	public string CurveName { get; } = curveName;
}

/// <summary>
/// The colour a <see cref="FitMetCurve"/> is plotted in; attribute arguments cannot be colours, so
/// it is given as a known colour.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public sealed class PlotColourAttribute(KnownColor colour) : Attribute
{
	public Color Colour { get; } = Color.FromKnownColor(colour);
}
