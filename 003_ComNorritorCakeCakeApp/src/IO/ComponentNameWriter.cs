/*
 * Turns the DataModel's component name map into text with one "key:value" line per entry, using
 * invariant culture formatting so the output does not depend on the user's locale.
 */
using System.Globalization;
using System.Text;
using Com.Norritor.Cake.CakeApp.IO;
using Com.Norritor.Cake.CakeApp.Utilities;
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.IO
{
    /// <summary>
    /// This class writes component names to a stream
    /// </summary>
    public class ComponentNameWriter : IWriter
    {
        /// <summary>
        /// Initialize a new <see cref="ComponentNameWriter"/>
        /// </summary>
        public ComponentNameWriter(DataModel model)
        {
            Model = model;
        }



        /// <inheritdoc />
        public string Write()
        {
            StringBuilder summaryText = new();

            // Each entry yields one line; for example, key "C1" with value "Metabolite A" gives
            // "C1:Metabolite A". ComponentNameReader splits each line on ':' and keeps the first
            // two parts.
            foreach (string key in Model.ComponentNameMap.Keys)
            {
                summaryText.AppendFormat(CultureInfo.InvariantCulture, "{0}:{1}", key, Model.ComponentNameMap[key]);
                summaryText.AppendLine();
            }
            return summaryText.ToString();
        }

        public DataModel Model { get; }
    }
}
