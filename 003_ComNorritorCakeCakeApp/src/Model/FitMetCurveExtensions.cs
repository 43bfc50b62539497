using System;
using System.Linq;
using System.Reflection;

namespace Com.Norritor.Cake.CakeApp.Model;

using Color = System.Drawing.Color;

/// <summary>
/// Methods extending functionality of the <see cref="FitMetCurve"/>
/// </summary>
public static class FitMetCurveExtensions
{
	/// <summary>
	/// Extract the <see cref="CakeApp.Model.DisplayCurveNameAttribute"/> attribute for the given <see cref="FitMetCurve"/>
	/// </summary>
	/// <param name="curve">The <see cref="FitMetCurve"/> to extract the attribute from</param>
	/// <returns>Returns the <see cref="CakeApp.Model.DisplayCurveNameAttribute"/> on the given <see cref="FitMetCurve"/></returns>
	public static string DisplayCurveName(this FitMetCurve curve)
	{
		DisplayCurveNameAttribute attribute = curve.GetCustomAttribute<DisplayCurveNameAttribute>();

		return attribute?.CurveName;
	}
	
	/// <summary>
	/// Extract the plot colour for the given <see cref="FitMetCurve"/>
	/// </summary>
	/// <param name="curve">The <see cref="FitMetCurve"/> to extract the attribute from</param>
	/// <returns>Returns the <see cref="CakeApp.Model.PlotColourAttribute"/> on the given <see cref="FitMetCurve"/>, or <see cref="Color.Black"/> if it doesn't have one</returns>
	public static Color PlotColour(this FitMetCurve curve)
	{
		PlotColourAttribute attribute = curve.GetCustomAttribute<PlotColourAttribute>();

		return attribute?.Colour ?? Color.Black;
	}

	/// <summary>
	/// Reads the attribute from the enum field that matches the value; Single throws if the value
	/// has no named member, such as a combined flag value.
	/// </summary>
	private static TAttribute GetCustomAttribute<TAttribute>(this FitMetCurve curve)
	{
		var valueType = curve.GetType();
		var valueName = Enum.GetName(valueType, curve);
		var fieldInfo = valueType.GetMember(valueName).Single();

		return (TAttribute)fieldInfo.GetCustomAttributes(typeof(TAttribute), false).SingleOrDefault();
	}
}
