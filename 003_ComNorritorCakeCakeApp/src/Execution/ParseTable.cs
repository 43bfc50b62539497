/*
 * Splits text rows into whitespace-separated fields for each table found in a stream of lines. A
 * row starting with the start text opens a table, the next row supplies its headers, and later
 * rows go to the handler until a row contains the end text or is too short. State carries across
 * calls, so Parse must get every row once, in order.
 */
namespace Com.Norritor.Cake.CakeApp.Execution
{
    public class ParseTable
    {
        public delegate void RowHandler(string[] fields, List<string> headers);

        private readonly RowHandler rowHandler;
        private readonly string startText;
        private readonly string endText;
        private readonly int minLen;
        /// <summary>
        /// Starts as NOT_READING, the enum's first value, so nothing is handled before a start row.
        /// </summary>
        private ReadState state;
        private List<string> blockHeaders;

        private enum ReadState
        {
            NOT_READING,
            HEADER,
            READING
        }

        public ParseTable(RowHandler rowHandler, string startText, string endText, int minLen)
        {
            this.rowHandler = rowHandler;
            this.startText = startText;
            this.endText = endText;
            this.minLen = minLen;
        }

        public void Parse(string row)
        {
            if (state == ReadState.READING)
            {
                if (endText != null && row.Contains(endText))
                {
                    state = ReadState.NOT_READING;
                }
                else
                {
                    var fields = row.Split([' ', '\t'], StringSplitOptions.RemoveEmptyEntries);
                    // A row with fewer than minLen fields ends the table and is dropped, not
                    // passed on.
                    if (fields.Length >= minLen)
                    {
                        rowHandler(fields, blockHeaders);
                    }
                    else
                    {
                        state = ReadState.NOT_READING;
                    }
                }
            }
            else if (state == ReadState.HEADER)
            {
                var fields = row.Split([' ', '\t'], StringSplitOptions.RemoveEmptyEntries);

                // The "NULL" entry at index 0 shifts headers by one, so a header row "a b" gives
                // NULL, a, b.
                blockHeaders = new List<string> { "NULL" };

                foreach (var field in fields)
                {
                    blockHeaders.Add(field);
                }

                state = ReadState.READING;
            }
            else
            {
                if (row.StartsWith(startText))
                {
                    state = ReadState.HEADER;
                }
            }
        }
    }
}
