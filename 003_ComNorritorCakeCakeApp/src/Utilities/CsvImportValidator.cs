/*
 * Checks raw CSV text and parsed data before import, returning a CsvImportMessage with a severity
 * and a description for each check. ValidateData also picks the delimiter: it tries each allowed
 * one and keeps the first that gives consistent numeric rows. The header checks treat a first row
 * whose fields all read as numbers or NA markers as data, and return a warning instead of an
 * error.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Com.Norritor.Cake.CakeApp.IO;
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.Utilities;

public class CsvImportMessage(Severity severity, string description)
{
  public Severity Severity { get; } = severity;
  public string Description { get; } = description;
}

public static class CsvImportValidator
{
  public static CsvImportMessage Valid => new(Severity.None, "Validation successful.");

  private static CsvImportMessage EmptyFileError => new(Severity.Error, "File is empty or consists of only whitespaces.");

  private static CsvImportMessage DuplicateHeadersError => new(Severity.Error, "File contains duplicate header names.");

  private static CsvImportMessage InconsistentColumnNumberError => new(Severity.Error, "File contains inconsistent number of columns.");

  private static CsvImportMessage WrongFileFormatError => new(Severity.Error, "Data in file is not in a valid format. Data should be separated by either comma(,), tab, or semicolon(;).");

  private static CsvImportMessage InvalidHeaderError => new(Severity.Error, "Given header is not valid.");

  public static CsvImportMessage MissingHeaderWarning => new(Severity.Warning, "missing a header.");

  private static CsvImportMessage HeaderWithoutDataError => new(Severity.Error, "File consists of field header but no data.");

  public static CsvImportMessage IsEmptyFile(string rawFileContent)
  {
    // Regex to remove line breaks and spaces.
    string trimmedString = Regex.Replace(rawFileContent, "[\r\n ]", string.Empty);

    return trimmedString.Length == 0 ? EmptyFileError : Valid;
  }

  public static CsvImportMessage IsHeaderWithoutData(DataSet readDataSet, string[] headers)
  {
    return headers.Length > 0 && readDataSet.Data.Count == 0 ? HeaderWithoutDataError : Valid;
  }

  public static (CsvImportMessage Message, char Delimiter) ValidateData(string rawFileContent)
  {
    bool inconsistentColumns = false;

    foreach (char delimiter in DataSetCsvIo.AllowedDelimiters)
    {
      // Lines are split on CRLF or LF and blank lines are dropped, so trailing newlines add no
      // empty rows.
      IEnumerable<string[]> rows = rawFileContent
        .Split(new[] { "\r\n", "\n" }, StringSplitOptions.None)
        .Where(x => !string.IsNullOrWhiteSpace(x))
        .Select(x => x.Split(delimiter));

      // When the delimiter equals the current culture's decimal separator, cells are read with the
      // invariant culture only, not with the local-or-invariant reader.
      bool delimiterIsDecimalSeparator = delimiter.ToString(CultureInfo.InvariantCulture) == CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
      IEnumerable<int> columnCounts = rows.Select(x => x.Length).Distinct();
      IEnumerable<bool> rowsAreNumeric = rows.Select(x => IsRowValidNumeric(x, delimiterIsDecimalSeparator));

      // The first row may be a header row, so only the rows after it have to be numeric.
      bool isNumeric = (rowsAreNumeric.Count() > 1 && rowsAreNumeric.Skip(1).All(x => x))
        || (rowsAreNumeric.Count() == 1 && rowsAreNumeric.First());

      // A delimiter that parses numerically but gives differing column counts is remembered, so
      // the final error reports inconsistent columns rather than a wrong format.
      inconsistentColumns |= isNumeric && columnCounts.Count() != 1;

      // Example: "Time,Parent\n0,100\n1,90" split on a comma gives column counts {2} and numeric
      // data rows, so comma is returned. A single-column file never succeeds here.
      if (isNumeric && columnCounts.Count() == 1 && columnCounts.Single() > 1)
      {
        return (Valid, delimiter);
      }
    }

    return inconsistentColumns ? (InconsistentColumnNumberError, 'x') : (WrongFileFormatError, 'x');
  }

  public static CsvImportMessage IsDuplicateHeaders(string rawFileContent)
  {
    string[] lines = rawFileContent.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
    // The header line is split on every allowed delimiter at once, because no delimiter has been
    // chosen at this point.
    string[] headers = lines[0].Split(DataSetCsvIo.AllowedDelimiters.ToArray());

    if (IsAnyElementValidNumeric(headers, false))
    {
      return MissingHeaderWarning;
    }

    // Aliases count as duplicates too: headers "P" and "parent" both fall in the Parent group,
    // which is matched case-insensitively, so the check gives an error.
    bool equivalentHeaders = FocusConstants.EquivalentColumnNames.Any(aliases => aliases.Count(columnName => headers.Contains(columnName, StringComparer.InvariantCultureIgnoreCase)) > 1);

    return headers.Length == headers.Distinct().Count() && !equivalentHeaders ? Valid : DuplicateHeadersError;
  }

  public static CsvImportMessage ValidateHeader(DataModel model, string[] firstRowOfContent)
  {
    if (IsAnyElementValidNumeric(firstRowOfContent, false))
    {
      return MissingHeaderWarning;
    }

    // Component keys must match exactly, while reserved aliases and "Time" match in any case.
    var caseSensitiveColumns = model.ComponentNameMap.Keys;
    IEnumerable<string> caseInsensitiveColumns = FocusConstants.ReservedAliases.Append("Time");

    // Any other column must equal some map value. If none does, FirstOrDefault yields a default
    // pair whose key is null, and the header is rejected.
    return firstRowOfContent
        .Where(x => !caseSensitiveColumns.Contains(x, StringComparer.InvariantCulture) && !caseInsensitiveColumns.Contains(x, StringComparer.InvariantCultureIgnoreCase))
        .Select(col => model.ComponentNameMap.FirstOrDefault(x => x.Value == col))
        .Any(x => x.Key is null)
      ? InvalidHeaderError
      : Valid;
  }

  private static bool IsRowValidNumeric(string[] row, bool invariantLocaleOnly)
  {
    // Returns true only when every cell is an NA marker or reads as a number. An empty row passes.
    return row.All(x => IoUtils.IsNA(x) || !double.IsNaN(invariantLocaleOnly
      ? IoUtils.ReadNumber(x, CultureInfo.InvariantCulture, false)
      : IoUtils.ReadNumberLocalOrInvariant(x, false)));
  }

  private static bool IsAnyElementValidNumeric(string[] row, bool invariantLocaleOnly)
  {
    return row.All(element => IoUtils.IsNA(element) || !double.IsNaN(invariantLocaleOnly
      ? IoUtils.ReadNumber(element, CultureInfo.InvariantCulture, false)
      : IoUtils.ReadNumberLocalOrInvariant(element, false)));
  }
}
