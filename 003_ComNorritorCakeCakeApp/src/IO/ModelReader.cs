using System.Globalization;
using System.IO;
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.IO
{
    /// <summary>
    /// This class provides the ability to load a CakeModel from a file.
    /// File loading assumes English (US) representation of all numbers.</summary>
    public class ModelReader : IReader
    {
        /// <summary>
        /// The file data format version (the file might not contain this value, in which case it will be 0)</summary>
        private readonly float fileVersionNumber;

        /// <summary>
        /// The current one we are going to add metabolites to and stuff like that: if we see Compartment then this becomes the new object</summary>
        private Compartment? currentCompartment;

        /// <summary>
        /// The data group whose topology the parent compartments currently being read belong to</summary>
        private DataGroup? currentDataGroup;

        /// <summary>
        /// The current compartment that hosts other compartments with flow links: eg parentX.Metabolites.Add(Compartment)</summary>
        private SortedCompartmentsCollection parentMetabolites;

        /// <summary>
        /// All compartments we've seen so far, eg so we can find their name when doing a ParentMetabolite (which are usually defined in terms of metabolites of other parents)</summary>
        private Dictionary<string, Compartment> compartments;

        /// <summary>
        /// Use for scoping flow fractions, prior to CAKE 3.0</summary>
        private Dictionary<Compartment, ModelParam> parentFlowFractions;

        /// <summary>
        /// Our data model. Is only null if we are loading an incoming model for use with topology.compatible check (an architectural decision).</summary>
        public DataModel? Model { get; }

        public ModelReader(DataModel? model, float? fileVersionNumber)
        {
            // Reading compartments depends on the version to tell 2.x from later layouts, so a
            // missing version stops the load.
            if (!fileVersionNumber.HasValue)
            {
                throw new ArgumentNullException(
                    nameof(fileVersionNumber), "Unable to determine file version.");
            }
            Model = model;
            // The default topology is emptied so that ParentCompartment lines do not add to
            // compartments left from an earlier model.
            model?.DefaultTopology.ParentCompartments.Clear();
            if (model != null)
            {
                // We MUST clear model topologies, which are *cloned* versions of the default one
                foreach (var dataGroup in model.DataGroups)
                {
                    // Each data group gets a new empty topology; Add throws if the group already
                    // has an entry in the dictionary.
                    var dataGroupTopology = new Topology();
                    dataGroupTopology.ParentCompartments.Clear();
                    model.DataGroupToTopologyDictionary.Add(dataGroup, dataGroupTopology);
                }
            }
            this.parentMetabolites = new SortedCompartmentsCollection();
            this.compartments = new Dictionary<string, Compartment>();
            this.fileVersionNumber = fileVersionNumber.Value;
            this.parentFlowFractions = new Dictionary<Compartment, ModelParam>();
        }

        // Parser to build the model: it can read Compartment definition lines, Model parameter lines,
        // Link (metabolite) lines and the DataGroup names.
        public void ReadLine(string line)
        {
            var colon = line.IndexOf(':');
            if (colon < 0)
            {
                return;
            }

            // Only leading whitespace is stripped, so the indentation the writer puts before
            // nested lines does not affect the keyword.
            var first = line[..colon].TrimStart([' ', '\t']);
            line = line[(colon + 1)..].TrimStart([' ', '\t']);
            // Only the first colon separates keyword and data, so values may contain colons but
            // fields must be tab separated.
            var parts = line.Split('\t');

            switch (first)
            {
                case "ParentCompartment":
                case "Compartment":
                    var top = (first == "ParentCompartment");
                    // The operators group as (Model null and version >= 2) or (model version >=
                    // 2); when the model is null, its own version comparison is false.
                    if (Model is null && fileVersionNumber >= 2f || Model?.OriginalFileVersion >= 2f)
                    {
                        // From version 2 on the fields are name, exported name, a second exported
                        // name and an optional model type, so at least three parts are needed.
                        if (parts.Length < 3)
                        {
                            throw new InvalidDataException("Compartment entry with no data part: " + line);
                        }
                        // The next compartment will be the top level one if this flagged as a top level one, OR if it is the first one.
                        var topForThisOne = top || compartments.Count == 0;
                        // An unknown type name makes Enum.Parse throw, so the load fails instead
                        // of defaulting to Standard.
                        var model = new CompModel(parts.Length > 3 ? Enum.Parse<ModelType>(parts[3]) : ModelType.Standard, topForThisOne);
                        this.currentCompartment = new Compartment(parts[0],
                            model,
                            top ? this.parentMetabolites : null, // re-use the sorted collection of metabolites for the parent
                            top ? this.parentFlowFractions : null); // similarly from 3.0 on, it's per group, but use for synch
                        // The exported name is set only on this path; older files have no
                        // exported-name field.
                        currentCompartment.ExportedName = parts[1]; // better than detecting 2 vs 1 min index parts length
                    }
                    else
                    {
                        // CAKE 2 compatibility
                        if (parts.Length < 2)
                        {
                            throw new InvalidDataException("Compartment entry with no data part: " + line);
                        }

                        // The next compartment will be the top level one if this flagged as a top level one, OR if it is the first one.
                        var topForThisOne = top || compartments.Count == 0;
                        // In the older layout the type name is the third field, directly after the
                        // name and exported name.
                        var model = new CompModel(parts.Length > 2 ? Enum.Parse<ModelType>(parts[2]) : ModelType.Standard, topForThisOne);
                        this.currentCompartment = new Compartment(parts[0],
                            model,
                            top ? this.parentMetabolites : null, // re-use the sorted collection of metabolites for the parent
                            top ? this.parentFlowFractions : null); // similarly from 3.0 on, it's per group, but use for synch
                    }
                    if (top)
                    {
                        // Parents are attached to the topology of the data group most recently
                        // named, or to the one GetTopology gives for null when no DataGroup line
                        // has come yet.
                        Model!.GetTopology(this.currentDataGroup)!.ParentCompartments.Add(this.currentCompartment!); // Tell the model we can see a new potential
                        // parent.  Because we might be loading a file with more than one
                        // (which leads to complex models),
                        // after this we will see Sink lines and Link lines relevant to the
                        // previous parent compartment, and then Compartment lines or
                        // ParentCompartment lines as appropriate
                    }
                    // A repeated name replaces the earlier entry, so later Link lines refer to the
                    // compartment read last.
                    compartments[this.currentCompartment.Name] = this.currentCompartment; // Make sure we remember its name.
                    break;
                case "Sink":
                    // Any "No" anywhere in the data turns the sink off; if it does not appear, the
                    // compartment's HasSink is left unchanged.
                    if (line.Contains("No"))
                    {
                        if (currentCompartment == null)
                        {
                            throw new InvalidOperationException(
                                "Sink entry in file found before current compartment was set.");
                        }

                        // Turn off the sink
                        this.currentCompartment.HasSink = false;
                    }

                    break;
                case "ModelParam":
                    // Create a new ModelParam from the Name:Initial:Low:UP:Fixed format of dataline, trimming whitespace from each component following the first
                    // colon.
                    if (parts.Length < 5)
                    {
                        throw new InvalidDataException("ModelParam entry with " +
                             "insufficient data (expect Name Initial Lower Upper Fixed): " +
                             line);
                    }
                    ModelParam param;
                    // An empty initial field reads as null and the cast throws, so an initial
                    // value is required while the limits may be empty.
                    param = new ModelParam((double)ReadNumber(parts[1])!)
                    {
                        LowerLimit = ReadNumber(parts[2]),
                        UpperLimit = ReadNumber(parts[3]),
                        IsFixed = parts[4].ToLowerInvariant() == "fixed"
                    };

                    // Add the parameter to the current compartment.

                    currentCompartment!.Model.Parameters[parts[0]] = param;
                    break;

                case "Link":
                    if (parts.Length < 6)
                    {
                        throw new InvalidDataException("Link entry with insufficient " +
                             "data (expect Source Dest FFinit FFlower FFupper FFfixed): " + line);
                    }
                    // Both ends must already be defined in the current data group, or the
                    // dictionary lookup throws KeyNotFoundException.
                    var source = this.compartments[parts[0]];
                    var dest = this.compartments[parts[1]];
                    // Create a new metabolite links from this to any destination compartments.
                    param = new ModelParam((double)ReadNumber(parts[2])!)
                    {
                        LowerLimit = ReadNumber(parts[3]),
                        UpperLimit = ReadNumber(parts[4]),
                        IsFixed = parts[5].ToLowerInvariant() == "fixed"
                    };
                    // A repeated link adds the destination again to Metabolites, while the flow
                    // fraction is overwritten.
                    source.Metabolites.Add(dest); // These lines can occur after a compartment has been created as a destination of something else
                    source.FlowFractions[dest] = param; // Create the flowfraction                 
                    break;

                case "DataGroup":
                    {
                        // The group name must match exactly one data group, so data groups must be
                        // loaded before [Model].
                        this.currentDataGroup = Model!.DataGroups.Single(x => x.DisplayName == line);
                        // The ModelReader.Complete handler will receive this new data group and attach it's topology
                        this.parentMetabolites = new SortedCompartmentsCollection();
                        this.compartments = new Dictionary<string, Compartment>();
                        this.parentFlowFractions = new Dictionary<Compartment, ModelParam>();
                        break;
                    }
            }
        } // end of ReadLine()

        public void Complete()
        {
            // Without data groups the default topology of the last group read (null) is synced.
            if (!Model!.DataGroups.Any())
            {
                this.Complete(this.currentDataGroup!);
                return;
            }
            foreach (var dataGroup in Model!.DataGroups)
            {
                Complete(dataGroup);
            }
        }

        public Compartment? GetCompartment(string key) =>
            !this.compartments.TryGetValue(key, out var compartment) ? null : compartment;

        /// <summary>
        /// Pads every parent list to the full set of parent model types, then checks the count
        /// matches a fresh topology.
        /// </summary>
        private void Complete(DataGroup dataGroup)
        {
            // syncs types of parent Compartments to include all types in the topology that exist (taken from a topology with more types)

            var thisTopology = Model!.GetTopology(dataGroup)!;
            var otherTopology = new Topology();
            var modelTypesLoaded = thisTopology.ParentCompartments.Select(x => x.Model.Type).ToList();
            // Throws when a group has no parent compartments, because First needs at least one to
            // use as the template.
            var template = thisTopology.ParentCompartments.First();
            foreach (var compartment in
                     otherTopology.ParentCompartments.Where(x => !modelTypesLoaded.Contains(x.Model.Type)))
            {
                // The parent here is a metabolite (aka external flow) collection. It's important we add on by Add rather than assigning a new collection.
                var newParent = new Compartment(template.Name, compartment.Model, template.Metabolites, template.FlowFractions);
                thisTopology.ParentCompartments.Add(newParent); // the add is the important bit, the rest is detail for user comprehension
            }
            // Parents are sorted by model type so the order does not depend on the order of lines
            // in the file.
            thisTopology.ParentCompartments.Sort((x, y) => x.Model.Type.CompareTo(y.Model.Type));
            // Extra or duplicate parent types make the count differ, which is reported as a bad
            // [Model] section.
            if (thisTopology.ParentCompartments.Count != otherTopology.ParentCompartments.Count)
            {
                throw new InvalidDataException("The [Model] section contains the wrong number of parent compartments.");
            }
        }

        /// <summary>Return a double from s, or null if s is empty.</summary>
        private static double? ReadNumber(string s) =>
            s.Trim().Length <= 0 ? (null) : double.Parse(s, CultureInfo.InvariantCulture);
    }
}
