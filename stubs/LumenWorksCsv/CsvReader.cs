// Stand-in for LumenWorks.Framework.IO.Csv (the LumenWorksCsvReader package is not available here).
// Only what CAKE calls: a forward-only reader of delimited text with an optional header row,
// double-quoted fields (delimiters and line breaks inside quotes, "" for a quote) and surrounding
// spaces trimmed from unquoted fields. Blank lines are skipped.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LumenWorks.Framework.IO.Csv
{
    public sealed class CsvReader : IDisposable
    {
        private readonly TextReader reader;
        private readonly char delimiter;
        private readonly string[] headers;
        private List<string>? pending;
        private List<string>? current;

        public CsvReader(TextReader reader, bool hasHeaders, char delimiter)
        {
            this.reader = reader ?? throw new ArgumentNullException(nameof(reader));
            this.delimiter = delimiter;

            // The first record fixes the field count; without headers it is kept as the first data record.
            var first = ReadRecord();
            FieldCount = first?.Count ?? 0;
            if (hasHeaders)
            {
                headers = first?.ToArray() ?? Array.Empty<string>();
            }
            else
            {
                headers = Array.Empty<string>();
                pending = first;
            }
        }

        public int FieldCount { get; }

        public string this[int field]
        {
            get
            {
                if (current == null)
                {
                    throw new InvalidOperationException("No current record; call ReadNextRecord first.");
                }

                if (field < 0 || field >= FieldCount)
                {
                    throw new ArgumentOutOfRangeException(nameof(field));
                }

                // A short record reads as empty in its missing fields.
                return field < current.Count ? current[field] : string.Empty;
            }
        }

        public string[] GetFieldHeaders() => (string[])headers.Clone();

        public bool ReadNextRecord()
        {
            if (pending != null)
            {
                current = pending;
                pending = null;
            }
            else
            {
                current = ReadRecord();
            }

            if (current != null && current.Count > FieldCount)
            {
                throw new InvalidDataException($"Record has {current.Count} fields where {FieldCount} were expected.");
            }

            return current != null;
        }

        public void Dispose() => reader.Dispose();

        /// <summary>
        /// Reads the next non-blank record, or null at the end of the text.
        /// </summary>
        private List<string>? ReadRecord()
        {
            while (true)
            {
                int c = reader.Read();
                if (c == -1)
                {
                    return null;
                }

                if (c == '\r' || c == '\n')
                {
                    continue;
                }

                var fields = new List<string>();
                var field = new StringBuilder();
                bool quoted = false;
                bool atFieldStart = true;
                while (true)
                {
                    if (c == -1 || c == '\r' || c == '\n')
                    {
                        fields.Add(quoted ? field.ToString() : field.ToString().Trim());
                        if (c == '\r' && reader.Peek() == '\n')
                        {
                            reader.Read();
                        }

                        // A line holding only spaces is blank.
                        return fields.Count == 1 && fields[0].Length == 0 && !quoted ? ReadRecord() : fields;
                    }

                    if (c == delimiter)
                    {
                        fields.Add(quoted ? field.ToString() : field.ToString().Trim());
                        field.Clear();
                        quoted = false;
                        atFieldStart = true;
                    }
                    else if (c == '"' && atFieldStart && field.ToString().Trim().Length == 0)
                    {
                        field.Clear();
                        quoted = true;
                        ReadQuoted(field);
                        atFieldStart = false;
                    }
                    else
                    {
                        if (!quoted || c != ' ')
                        {
                            field.Append((char)c);
                        }

                        if (c != ' ')
                        {
                            atFieldStart = false;
                        }
                    }

                    c = reader.Read();
                }
            }
        }

        /// <summary>
        /// Reads a quoted field's content up to its closing quote.
        /// </summary>
        private void ReadQuoted(StringBuilder field)
        {
            while (true)
            {
                int c = reader.Read();
                if (c == -1)
                {
                    throw new InvalidDataException("A quoted field is not closed.");
                }

                if (c == '"')
                {
                    if (reader.Peek() == '"')
                    {
                        reader.Read();
                        field.Append('"');
                        continue;
                    }

                    return;
                }

                field.Append((char)c);
            }
        }
    }
}
