/*
 * Serialises every data set in the model as a "NewDataSet: " line followed by its tab-delimited
 * table from GetCsvText, with a blank line after each set. That table is a Time-first header plus
 * one row per observation, the layout DataReader expects.
 */
using Com.Norritor.Cake.CakeApp.Model;
using System.Text;

namespace Com.Norritor.Cake.CakeApp.IO
{
    public class DataWriter : IWriter
    {
        public DataWriter(DataModel model)
        {
            Model = model;
        }

        public DataModel Model { get; }

        public string Write()
        {
            var result = new StringBuilder();

            foreach (var dataSet in Model.Data)
            {
                result.AppendLine("NewDataSet: " + dataSet.Name);
                result.Append(DataSetCsvIo.GetCsvText(dataSet, "\t", null));
                result.AppendLine();
            }
            return result.ToString();
        }
    }
}
