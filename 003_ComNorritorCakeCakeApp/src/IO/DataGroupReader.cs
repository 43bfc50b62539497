/*
 * Rebuilds the model's data groups from saved text, one line at a time. A line starting
 * "NewDataGroup: " creates a group and makes it the current one. Every other line is a
 * tab-separated list of data set names assigned to that current group. The constructor empties the
 * groups and assignments, and each name is looked up in Model.Data, so data sets must be loaded
 * before these lines arrive.
 */
using Com.Norritor.Cake.CakeApp.Model;
using System.Linq;

namespace Com.Norritor.Cake.CakeApp.IO
{
    public class DataGroupReader : IReader
    {
        public const string ChunkName = "DataGroups";

        public DataGroupReader(DataModel model)
        {
            Model = model;

            // Clear any existing data groups and their assignments
            model.DataGroups.Clear();
            model.DataGroupAssignments.Clear();
        }

        private DataModel Model { get; }

        public void Complete()
        {
        }

        private DataGroup currentDataGroup;
        private int dataGroupCount;

        public void ReadLine(string line)
        {
            if (line.Length > 13 && line.Substring(0, 14) == "NewDataGroup: ")
            {
                // New data group; extract name
                var name = line[14..];
                // The colour scheme is picked by creation order, so the first group gets scheme 0
                // and the second gets scheme 1.
                currentDataGroup = new DataGroup(name, DataGroupColorSchemes.ColorSchemes[dataGroupCount]);
                Model.DataGroups.Add(currentDataGroup);
                dataGroupCount++;
            }
            else
            {
                var dataNames = line.Trim().Split('\t');
                foreach (var dataSetName in dataNames)
                {
                    // Single throws if no data set, or more than one, has exactly this name.
                    var dataSet = Model.Data.Single(x => x.Name == dataSetName);
                    Model.DataGroupAssignments.Add(dataSet, currentDataGroup);
                }
            }
        }
    }
}
