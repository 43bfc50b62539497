/*
 * Shared placeholder strings written into CAKE output in place of values.
 */
namespace Com.Norritor.Cake.CakeApp.Utilities;

public class CakeOutputConstants
{
  public const string NrString = "n.r.";
  public const string NdString = "n.d.";
  public const string NaString = "N/A";
}
