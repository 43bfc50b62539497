namespace Com.Norritor.Cake.CakeApp.Utilities;

/// <summary>
/// Fixed compartment names of fit results: Parent_Total is the whole-fit row.
/// </summary>
public enum CompartmentNames
{
  Parent_Total,
}
