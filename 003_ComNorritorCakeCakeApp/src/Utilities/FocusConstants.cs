using System.Collections.Generic;
using System.Linq;

namespace Com.Norritor.Cake.CakeApp.Utilities;

public static class FocusConstants
{
  /// <summary>
  /// Gets the column name aliases mapped to the column names they stand for.
  /// </summary>
  public static Dictionary<string, string> ColumnAliases
  {
    // A new dictionary is built on every read, so callers cannot change the shared aliases.
    get { return new() { { "T", "Time" }, { "P", "Parent" }, { "Parent", "Parent" }, { "M", "A1" }, { "Metabolite", "A1" } }; }
  }

  /// <summary>
  ///   Gets an enumeration of all the aliases that are not allowed to be compound names.
  /// </summary>
  public static IEnumerable<string> ReservedAliases => ColumnAliases.Keys;

  /// <summary>
  /// Gets the sets of synonymous column names i.e. aliases and their preferred name equivalent.
  /// </summary>
  public static IEnumerable<IEnumerable<string>> EquivalentColumnNames
  {
    get
    {
      // Each group contains the aliases plus the name they map to, de-duplicated, e.g.
      // {"P","Parent"} and {"M","Metabolite","A1"}.
      return ColumnAliases
        .GroupBy(kvp => kvp.Value)
        .Select(group => group.Select(dictEntry => dictEntry.Key)
        .Append(group.Key).Distinct());
    }
  }
}
