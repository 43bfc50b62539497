using System.Globalization;
using System.Text;

namespace Com.Norritor.Cake.CakeApp.Model.Reports
{
    /// <summary>
    /// A helper class that can build RTF tables from DataModel information
    /// </summary>
    public static class TableGenerator
    {
        /// <summary>
        /// Create a table of initial values and associated bounds
        /// </summary>
        /// <param name="initials">A mapping of parameter names to rows</param>
        /// <returns>A string containing an RTF table with the specified parameters in it, in the form of initials</returns>
        public static string MakeInitialsTable(Dictionary<string, ModelParam> initials, CultureInfo locale, bool labelAutomaticParameters = true)
        {
            return MakeTable(initials,
                headers: ["Parameter", "Initial Value", "Bounds", "Fixed"],
                rowObjectToRtf: x => InitialsTableParameterFormatter(x, labelAutomaticParameters, locale),
                columnWidths: null,
                keepTogether: true);
        }

        /// <summary>
        /// Create a table of literal values
        /// </summary>
        /// <param name="values">A mapping of parameter names to rows</param>
        /// <returns>A string containing an RTF table with the specified parameters in it, in the form of values</returns>
        public static string MakeValuesTable(Dictionary<string, ModelParam> values, CultureInfo locale, bool labelAutomaticParameters = true)
        {
            return MakeTable(values,
                headers: ["Parameter", "Value"],
                rowObjectToRtf: x => ValuesTableParameterFormatter(x, labelAutomaticParameters, locale),
                columnWidths: null,
                keepTogether: true);
        }

        /// <summary>
        /// Create a table, using general-purpose scripts
        /// </summary>
        /// <typeparam name="T">The type of objects to use as rows in the table</typeparam>
        /// <param name="list">A list of objects to use as rows in the table</param>
        /// <param name="headers">The names of the columns in the table</param>
        /// <param name="rowObjectToRtf">A function that can convert an object to an RTF string. Values will need to be escaped first!</param>
        /// <param name="columnWidths">The maximum width of each column (inches/1440)</param>
        /// <param name="scale">The desired table scale</param>
        /// <returns>A string containing an RTF table with the desired characteristics in it</returns>
        public static string MakeTable<T>(IEnumerable<T> list, string[] headers, Func<T, string> rowObjectToRtf, int[] columnWidths, bool keepTogether, double scale = 0.8)
        {
            // Every row is printed; the overload with rowValid allows filtering.
            return MakeTable(list, headers, rowObjectToRtf, columnWidths, keepTogether, scale, rowValid: x => true);
        }

        /// <summary>
        /// Create a table, using general-purpose scripts
        /// </summary>
        /// <typeparam name="T">The type of objects to use as rows in the table</typeparam>
        /// <param name="rowObjects">A list of objects to use as rows in the table</param>
        /// <param name="headers">The names of the columns in the table</param>
        /// <param name="rowObjectToRtf">A function that can convert an object to an RTF string. Values will need to be escaped first!</param>
        /// <param name="columnWidths">The maximum width of each column (inches/1440)</param>
        /// <param name="scale">The desired table scale</param>
        /// <param name="rowValid">A boolean function to check if the row should be printed or not</param>
        /// <returns>A string containing an RTF table with the desired characteristics in it</returns>
        private static string MakeTable<T>(IEnumerable<T> rowObjects, string[] headers, Func<T, string> rowObjectToRtf, int[] columnWidths, bool keepTogether, double scale, Func<T, bool> rowValid)
        {
            StringBuilder table = new();
            // Without headers the result is an empty string, even if rows exist.
            if (headers != null && headers.Length > 0)
            {
                int columns = headers.Length;
                string tableHeader = TableHeader(columns, columnWidths, scale);
                table.AppendLine("{" + tableHeader);

                // RTF font size is in half-points, so scale 0.8 gives \fs16 (8 pt); at scale 1 the
                // default 20 is left unset.
                int fontSize = (int)(scale * 20);
                if (fontSize != 20)
                {
                    table.AppendLine(@"\fs" + fontSize);
                }

                table.Append(@"\b\qc ");
                for (int i = 0; i < columns; i++)
                {
                    table.Append(@"{\intbl{" + headers[i] + @"}}\cell ");
                }
                table.Append(@"\row\b0");

                foreach (T rowObject in rowObjects)
                {
                    if (rowValid(rowObject))
                    {
                        // Each RTF row must redeclare its row and cell definitions, so the same
                        // header string is repeated per row.
                        table.Append("{" + tableHeader + "}");
                        if (keepTogether)
                        {
                            table.Append("\\trkeepfollow");
                        }
                        table.Append(rowObjectToRtf(rowObject) + @"\row ");
                    }
                }

                // Closes the table group and resets paragraph formatting so following text is not
                // laid out inside the table.
                table.AppendLine(@"}\pard" + StringFormatter.StyleText(0));
            }
            return table.ToString();
        }

        /// <summary>
        /// Create a table header that defines the number of columns and their maximum widths
        /// </summary>
        /// <param name="columns">The number of columns in the table</param>
        /// <param name="columnWidths">Their maximum widths</param>
        /// <param name="scale">The desired table scale</param>
        /// <returns>An RTF string with header information only</returns>
        private static string TableHeader(int columns, int[] columnWidths, double scale)
        {
            StringBuilder header = new();
            // Cell gap in twips; scale 0.8 gives \trgaph160.
            header.Append(@"\trowd\trautofit1\trgaph" + ((int)(scale * 200)).ToString());
            header.Append(@"\trkeep\trkeepfollow");

            if (columnWidths == null)
            {
                columnWidths = new int[columns];
                for (int i = 0; i < columnWidths.Length; i++)
                {
                    // \cellx values are right edges from the margin, so widths accumulate: at
                    // scale 0.8, 1843, 3686, 5529 twips.
                    columnWidths[i] = (int)((i + 1) * 1440 * 1.6 * scale);
                }
            }
            // Supplied widths must hold at least columns entries and are taken as cumulative right
            // edges.
            for (int i = 0; i < columns; i++)
            {
                header.Append(@"\clbrdrt\brdrs\clbrdrl\brdrs\clbrdrb\brdrs\clbrdrr\brdrs\cellx" + columnWidths[i]);
            }
            header.Append(@"\intbl ");

            return header.ToString();
        }


        private static string InitialsTableParameterFormatter(KeyValuePair<string, ModelParam> parameter, bool labelAutomaticParameters, CultureInfo locale)
        {
            StringBuilder text = new();

            text.Append(@"\ql ");
            // The colour group opened here for implicit parameters is closed after the last cell,
            // so all cells of the row share it.
            if (parameter.Value.IsImplicit)
            {
                text.Append(@"{\cf1 ");
            }
            text.Append(StringFormatter.EscapeRtf(parameter.Key));
            text.Append(@"\cell");

            text.Append(@"\qr ");
            text.Append(StringFormatter.RenderInitialValueForInitialsTable(parameter, labelAutomaticParameters, locale));
            text.Append(@"\cell");

            text.Append(@"\qc ");
            text.Append(StringFormatter.BoundsText(parameter.Value, locale));
            text.Append(@"\cell");

            text.Append(@"\qc ");
            text.Append(parameter.Value.IsFixed ? "Yes" : "No");
            text.Append(@"\cell");

            if (parameter.Value.IsImplicit)
            {
                text.Append('}');
            }

            return text.ToString();
        }

        private static string ValuesTableParameterFormatter(KeyValuePair<string, ModelParam> parameter, bool labelAutomaticParameters, CultureInfo locale)
        {
            StringBuilder text = new();

            text.Append(@"\ql ");
            if (parameter.Value.IsImplicit)
            {
                text.Append(@"{\cf1 ");
            }
            text.Append(StringFormatter.EscapeRtf(parameter.Key));
            text.Append(@"\cell");

            text.Append(@"\qr ");
            // Shares the initials-table value renderer, so values appear as they would in the
            // initials table.
            text.Append(StringFormatter.RenderInitialValueForInitialsTable(parameter, labelAutomaticParameters, locale));
            text.Append(@"\cell");

            if (parameter.Value.IsImplicit)
            {
                text.Append('}');
            }

            return text.ToString();
        }
    }
}
