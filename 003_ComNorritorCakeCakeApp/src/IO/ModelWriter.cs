using System.Text;
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.IO
{
    /// <summary>
    /// This class provides the ability to save a CakeModel to a file.
    /// File saving writes culture invariant formats into files.</summary>
    public class ModelWriter : IWriter
    {
        /// The model to write, as a master object from which to obtain topologies as desired.
        public DataModel Model { get; }

        /// Tracks what we did with in the multilevel parent (that occurs potentially multiple times for multiple models within)
        private readonly List<Compartment> done = new();

        /// <summary>
        /// The done list lives as long as the writer, so the same writer must not be used for a
        /// second Write without clearing it.
        /// </summary>
        public ModelWriter(DataModel model) => this.Model = model;

        // Use the appropriate object model to get the topology for the datagroup.
        public string Write()
        {
            var sb = new StringBuilder();
            // Without data groups only the default topology is written, and without any DataGroup
            // lines ModelReader reads it as the default.
            if (Model.DataGroups.Count == 0)
            {
                // The topology is mandatory, so it is always written.
                // This means we should do data groups before topology (in Saver.cs)
                AppendTopologyText(sb, Model.DefaultTopology);
            }
            else
            {
                foreach (var pair in Model.DataGroupToTopologyDictionary)
                {
                    // Mandatory topology as discussed above, so just write it!
                    sb.AppendLine("DataGroup: " + pair.Key);
                    AppendTopologyText(sb, pair.Value);
                }
            }
            return sb.ToString();
        }

        // helper
        /// Writes each parent compartment of the topology; only the first one has its children written.
        private void AppendTopologyText(StringBuilder stringBuilder, Topology topology)
        {
            // Only the first parent writes its linked compartments; all parents share the same
            // links, so writing them once avoids repeated definitions.
            var first = true;
            foreach (var compartment in topology.ParentCompartments)
            {
                this.AppendCompartmentText(stringBuilder, compartment, "ParentCompartment", first, 0); // 0 width indent for text
                first = false;
            }
        }

        /// Recursive function that writes a compartment and its clientsm their params and thei clients params etc.
        /// <remarks>
        /// First a simple data group, then a hierarchy
        /// Constraint: each compartment is only defined once, so the metabolite references have to have been already made and  no subsequent references made.
        /// written, and the structure has to be un-changing (ie topological order)
        /// doChildren parameter is false if we aren't allowed to do children to obey multiple compartments per file in a format maintaining the above constraint
        /// </remarks>
        private void AppendCompartmentText(StringBuilder stringBuilder, Compartment compartment, string typeText, bool doChildren,
            int indentLength)
        {
            var indentStr = new string(' ', indentLength);
            // Always write Compartment line, even though the first one is a parent compartment. This makes the loader more canonical in what it can expect.
            stringBuilder.Append(indentStr);
            stringBuilder.Append(typeText);
            stringBuilder.Append(": ");
            stringBuilder.Append(compartment.Name);
            stringBuilder.Append('\t');
            stringBuilder.Append(compartment.ExportedName);
            // The exported name is written twice, so version 2 and later readers see at least
            // three fields.
            stringBuilder.Append('\t'); // for very many files prior to this, before we enforced 0 or 4 entries, this syncs up with a CAKE 2.0 file that doesn't have export names
            stringBuilder.Append(compartment.ExportedName);
            // Standard is omitted because the reader defaults to Standard when the fourth field is
            // missing.
            if (compartment.Model.Type != ModelType.Standard)
            {
                stringBuilder.Append("\t" + compartment.Model.Type.ToString());
            }

            stringBuilder.AppendLine();

            if (!compartment.HasSink)
            {
                stringBuilder.AppendLine(indentStr + " Sink: No");
            }

            // We don't write default values: only parameters that differ from those
            // of a fresh model of the same type are written.
            var defaultModel = new CompModel(compartment.Model.Type, compartment.Model.TopLevel);
            foreach (var pair in compartment.Model.Parameters)
            {
                // This is reference inequality unless ModelParam overloads !=, in which case it
                // compares values.
                if (defaultModel.Parameters[pair.Key] != pair.Value)
                {
                    stringBuilder.AppendLine(indentStr + " ModelParam: " + pair.Key + "\t" +
                        IoUtils.ParameterString(pair.Value, false));
                    // No need to do metabolites
                }
            }

            // Write the list of metabolites for this cjmpartment, doing linked compartments in the same way
            // as the parent one (ie we have a reference to the parent one!))
            if (!doChildren || !compartment.HasMetabolites)
            {
                return;
            }

            foreach (var other in compartment.Metabolites)
            {
                // A compartment reached from several others is defined the first time only, so
                // each Link line refers to a compartment already written.
                if (!this.done.Contains(other))
                {
                    this.done.Add(other);
                    // The indent is not increased, so nested compartments are written at the same
                    // depth as their parent.
                    this.AppendCompartmentText(stringBuilder, other, "Compartment", true, indentLength); // no recursive parents!
                }
                // Write the link between this compartment and the one we've already written.
                stringBuilder.AppendLine(indentStr + "Link: " + compartment.Name + "\t" + other.Name + "\t" + IoUtils.ParameterString(
                    compartment.FlowFractions[other], false));
            }
        }

        /// Formats a compartment (into a string but doesn't write the file)but in a way that it can be haps loaded back individually
        public string GetCompartmentText(Compartment c, int indent)
        {
            var stringBuilder = new StringBuilder();
            // Clearing done makes this text independent of earlier writes by this writer.
            done.Clear();
            AppendCompartmentText(stringBuilder, c, "Compartment", true, indent);
            return stringBuilder.ToString();
        }
    }
}
