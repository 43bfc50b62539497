using System;

namespace Com.Norritor.Cake.CakeApp;

/// <summary>
/// This attribute is used to define the build date of the assembly.
/// This is useful in other parts of the code to provide details on the version of CAKE the data was generated with.
/// </summary>
/// <param name="value">The build date of the assembly.</param>
[AttributeUsage(AttributeTargets.Assembly)]
internal class BuildDateAttribute(string value) : Attribute
{
  internal DateTime? BuildDate { get; } = DateTime.TryParseExact(value, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime date) ? date : null;
}

/// <summary>
/// This attribute is used to define if the assembly is a prototype or not.
/// This is useful in other parts of the code to provide details on the version of CAKE the data was generated with.
/// </summary>
/// <param name="value">True if the assembly is a prototype, otherwise false.</param>
[AttributeUsage(AttributeTargets.Assembly)]
internal class IsPrototypeAttribute(bool value) : Attribute
{
  internal bool IsPrototype { get; } = value;
}
