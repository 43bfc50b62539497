/*
 * Imports one data set from a CSV file and exports a data set as delimited text. ReadFromCsv runs
 * checks in order: empty file, duplicate headers, then data and separator detection. It returns a
 * null set with the message at the first failure and a null message on success. If headers are
 * missing, a task dialog asks the user to accept default column names. Each record becomes an
 * Observation filled by ReadObservationField under headers normalised by DeAlias, and GetCsvText
 * writes a Time column followed by every concentration name found.
 */
using Com.Norritor.Cake.CakeApp.Execution;
using Com.Norritor.Cake.CakeApp.Model;
using Com.Norritor.Cake.CakeApp.Utilities;
using LumenWorks.Framework.IO.Csv;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Com.Norritor.Cake.CakeApp.IO
{
    public static class DataSetCsvIo
    {
        /// <summary>
        /// The current culture's list separator comes first; Distinct drops it from the later
        /// entries when it is already ',' or ';'.
        /// </summary>
        public static readonly IEnumerable<char> AllowedDelimiters = new List<char>
        {
            CultureInfo.CurrentCulture.TextInfo.ListSeparator[0],
            ',',
            '\t',
            ';',
        }.Distinct();

        public static (DataSet dataset, CsvImportMessage importResult) ReadFromCsv(DataModel model, string filename)
        {
            var data = new DataSet { Name = Path.GetFileNameWithoutExtension(filename) };
            var text = File.ReadAllText(filename).Trim();
            var message = CsvImportValidator.IsEmptyFile(text);
            // The empty-file check aborts on any severity, including warnings.
            if(message.Severity is not Severity.None)
            {
                return (null, message);
            }
            message = CsvImportValidator.IsDuplicateHeaders(text);
            // Only errors abort here, so a missing-header warning lets the import continue.
            if (message.Severity is Severity.Error)
            {
                return (null, message);
            }
            // Missing headers are detected by comparing the message description with the known
            // warning's text.
            var missingHeaders = message.Description == CsvImportValidator.MissingHeaderWarning.Description;
            var (csvImportMessage, separator) = CsvImportValidator.ValidateData(text);
            if (csvImportMessage.Severity is not Severity.None)
            {
                return (null, csvImportMessage);
            }

            // If the separator equals the local decimal separator, for example ',' in a culture
            // that writes 1,5, local number parsing would clash with it, so fields are read in
            // invariant format only.
            var expectsInvariantCsv = separator.ToString(CultureInfo.InvariantCulture) ==
                                      CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            // The second argument tells the CSV reader whether the first row holds headers.
            using (var csv = new CsvReader(new StreamReader(filename), !missingHeaders, separator))
            {
                var headers = new string[] { string.Empty };
                var numberOfFields = csv.FieldCount;
                if (!missingHeaders)
                {
                    headers = csv.GetFieldHeaders();
                    var validationError = CsvImportValidator.ValidateHeader(model, headers);
                    if (validationError.Severity is not Severity.None)
                    {
                        return (null, validationError);
                    }
                    headers = headers.Select(x => DeAlias(x)).ToArray();
                }
                else
                {
                    // Defaults are cut to the field count, so a three-field file is offered Time,
                    // Parent and A1.
                    var columnSuggestions = new[]
                    {
                        "Time", "Parent",
                        "A1", "A2", "A3", "A4",
                        "B1", "B2", "B3", "B4",
                        "C1", "C2", "C3", "C4",
                        "D1", "D2", "D3", "D4",
                    }.Take(numberOfFields).ToArray();
                    var page = new TaskDialogPage
                    {
                        Text = $"{Path.GetFileName(filename)} data file is {CsvImportValidator.MissingHeaderWarning.Description}\n\n" +
                               $"Proceed with default field headers ({string.Join(",", columnSuggestions)})?",
                        Caption = "CAKE",
                    };
                    page.Buttons.Add(TaskDialogButton.Yes);
                    page.Buttons.Add(TaskDialogButton.No);
                    page.DefaultButton = TaskDialogButton.No;
                    page.Icon = TaskDialogIcon.Warning;
                    page.SizeToContent = true;
                    // Any result other than Yes, including closing the dialog, cancels the import
                    // with the missing-header warning.
                    if (TaskDialog.ShowDialog(page, TaskDialogStartupLocation.CenterOwner) != TaskDialogButton.Yes)
                    {
                        return (null, CsvImportValidator.MissingHeaderWarning);
                    }
                    headers = columnSuggestions;
                }
                // Read each record
                while (csv.ReadNextRecord())
                {
                    // Time starts as NaN and stays so if the time field is NA or does not parse.
                    var observation = new Observation(double.NaN, null);
                    for (var c = 0; c < numberOfFields; c++)
                    {
                        ReadObservationField(observation, headers[c], csv[c], expectsInvariantCsv);
                    }

                    data.Data.Add(observation);
                }
                // This check gets the reader's own headers, not the de-aliased ones.
                var headerWithoutData = CsvImportValidator.IsHeaderWithoutData(data, csv.GetFieldHeaders());
                if (headerWithoutData.Severity is not Severity.None)
                {
                    return (null, headerWithoutData);
                }
            }

            return (data, null);
        }

        public static void SaveToCsv
            (DataSet data, string filename, string delimiter, IList<string> compartments)
        {
            using (var file = new StreamWriter(filename))
            {
                file.Write(GetCsvText(data, delimiter, compartments));
            }
        }

        /// <summary>
        /// Normalises a CSV header: any casing of "time" becomes "Time". A reserved alias, matched
        /// case-insensitively, becomes its mapped column name, and that name is swapped for its
        /// display name when displayNameMapping has it. Any other header is returned unchanged.
        /// </summary>
        public static string DeAlias(string header, IDictionary<string, string> displayNameMapping = null)
        {
            // Exception for time: time param is InvariantCultureIgnoreCase not CultureIgnoreCase
            if (string.Equals("Time", header, StringComparison.InvariantCultureIgnoreCase))
            {
                header = "Time";
            }

            // SingleOrDefault throws if two reserved aliases match the header ignoring case.
            var reservedAlias = FocusConstants.ReservedAliases.SingleOrDefault(x =>
                string.Equals(x, header, StringComparison.InvariantCultureIgnoreCase));
            if (reservedAlias != null)
            {
                var focusName = FocusConstants.ColumnAliases[reservedAlias];
                header = displayNameMapping != null &&
                                 displayNameMapping.TryGetValue(focusName, out var aliasedName)
                           ? aliasedName
                           : focusName;
            }
            return header;
        }

        public static string GetCsvText
            (DataSet data, string delimiter, IList<string> compartments)
        {
            var text = new System.Text.StringBuilder();
            var names = new List<string>();
            // Names are gathered in first-seen order across all observations; a null compartments
            // list keeps every name, otherwise only the listed ones.
            foreach (var obs in data.Data)
            {
                foreach(var name in obs.Concentrations.Keys)
                {
                    if ((compartments == null || compartments.Contains(name)) && !names.Contains(name))
                    {
                        names.Add(name);
                    }
                }
            }
            text.AppendLine("Time" + delimiter + string.Join(delimiter, names.ToArray()));
            foreach (var obs in data.Data)
            {
                // Numbers are always written in invariant format, whatever the delimiter.
                text.Append(IoUtils.WriteNumberInvariant(obs.Time));
                foreach (var name in names)
                {
                    // A missing concentration writes an empty cell so later columns stay aligned;
                    // with names Parent and A1, an observation at time 1 with only Parent 5 gives
                    // "1\t5\t".
                    var value = obs.Concentrations.TryGetValue(name, out var concentration)
                        ? IoUtils.WriteNumberInvariant(concentration)
                        : string.Empty;
                    text.Append(delimiter + value);
                }
                text.AppendLine();
            }
            return text.ToString();
        }

        private static void ReadObservationField
            (Observation observation, string header, string field, bool invariantLocaleOnly)
        {
            // NA fields leave the observation untouched.
            if (IoUtils.IsNA(field))
            {
                // Leave the value as null - don't overwrite with empty string
                return;
            }
            var value = invariantLocaleOnly
                ? IoUtils.ReadNumber(field, CultureInfo.InvariantCulture, true)
                : IoUtils.ReadNumberLocalOrInvariant(field, true);
            // Values that parse to NaN are dropped too, leaving the field unset.
            if (double.IsNaN(value))
            {
                return;
            }
            // The comparison is exact; DeAlias and the default headers both supply "Time" in this
            // casing.
            if (header == "Time")
            {
                observation.Time = value;
            }
            else
            {
                // NA already checked above
                observation.Concentrations[header] = value;
            }
        }
    }
}
