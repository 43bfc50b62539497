/*
 * Parses the "Data" chunk into data sets. A "NewDataSet: " line creates and adds a set, and flags
 * that the next line is its column header. That header must start with Time, compared
 * case-insensitively, and must name at least one more column. The header's columns persist and are
 * used by position for every following row until the next set. The constructor empties Model.Data.
 */
using Com.Norritor.Cake.CakeApp.Model;
using System;
using System.Collections.Generic;
using System.IO;

namespace Com.Norritor.Cake.CakeApp.IO
{
    public class DataReader : IReader
    {
        public const string ChunkName = "Data";

        private bool expectingColumns;
        private List<string> columns;

        public DataReader(DataModel model)
        {
            Model = model;

            // Clear any existing data sets
            model.Data.Clear();
        }

        private DataModel Model { get; }

        private DataSet currentDataSet;

        public void Complete()
        {
        }

        public void ReadLine(string line)
        {
            if (line.Length > 11 && line.Substring(0, 12) == "NewDataSet: ")
            {
                currentDataSet = new DataSet(Model) { Name = line[12..] };
                Model.Data.Add(currentDataSet);
                expectingColumns = true;
            }
            else if (expectingColumns)
            {
                columns = new List<string>(line.Split('\t'));
                if (!string.Equals(columns[0], "Time", StringComparison.InvariantCultureIgnoreCase))
                {
                    throw new InvalidDataException("Incorrect column list in data set " + currentDataSet.Name + $"; time column not first\nLine: {line}");
                }
                columns.RemoveAt(0);
                // A header containing only Time is rejected.
                if (columns.Count < 1)
                {
                    throw new InvalidDataException("No data columns in data set " + currentDataSet.Name + $"\nLine: {line}");
                }
                expectingColumns = false;
            }
            else
            {
                var fields = line.Split('\t');
                var data = new double[fields.Length];
                for (var i = 0; i < data.Length; i++)
                {
                    data[i] = IoUtils.ReadNumber(fields[i]);
                }

                var observation = new Observation(data[0], columns);
                // Field 0 is the time and field i goes to column i-1; with columns Parent and A1,
                // the row "0\t100\t2" gives time 0, Parent 100 and A1 2.
                for (var i = 1; i < data.Length; i++)
                {
                    observation.Concentrations[columns[i - 1]] = data[i];
                }
                currentDataSet.Data.Add(observation);
            }
        }
    }
}
