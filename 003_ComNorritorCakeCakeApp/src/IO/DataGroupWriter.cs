/*
 * Serialises each data group as a "NewDataGroup: " line with its display name, followed by one
 * line of the tab-joined names of the data sets assigned to it. This is the layout DataGroupReader
 * parses.
 */
using Com.Norritor.Cake.CakeApp.Model;
using System.Linq;
using System.Text;

namespace Com.Norritor.Cake.CakeApp.IO
{
    public class DataGroupWriter : IWriter
    {
        public DataGroupWriter(DataModel model)
        {
            Model = model;
        }

        public DataModel Model { get; }

        public string Write()
        {
            var result = new StringBuilder();

            foreach (var dataGroup in Model.DataGroups)
            {
                result.AppendLine("NewDataGroup: " + dataGroup.DisplayName);
                // Assignments map data set to group, so filtering on the value gives the sets in
                // this group; a group with none gets an empty line.
                var dataSetNames = Model.DataGroupAssignments.Where(x => x.Value == dataGroup).Select(x => x.Key.Name);

                result.Append(string.Join("\t", dataSetNames));
                result.AppendLine();
            }

            return result.ToString();
        }
    }
}
