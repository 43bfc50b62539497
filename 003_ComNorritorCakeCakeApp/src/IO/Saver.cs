/*
 * Writes a whole model as a run of bracketed section headers, each followed by the text of one
 * IWriter, in a fixed order: header, data, data groups, model, system parameters, fit and
 * component names. On load, each bracketed name picks the reader for the lines after it.
 */
using System.IO;
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.IO
{
    /// <summary>
    /// Save a model to file.</summary>
    public static class Saver
    {
        /// Saves the file containing all the files to file
        public static void Save(DataModel model, string filename)
        {
            // The StreamWriter replaces any existing file. The using block closes it even if a
            // writer throws, which leaves a file holding only the sections written so far.
            using (var streamWriter = new StreamWriter(filename))
            {
                streamWriter.WriteLine("[" + HeaderIO.ChunkName + "]");
                IWriter writer = new HeaderIO(model);
                streamWriter.Write(writer.Write());

                streamWriter.WriteLine("[Data]");
                writer = new DataWriter(model);
                streamWriter.Write(writer.Write());

                // DataGroups is written before Model because, when the file is loaded, DataGroup
                // lines in the [Model] section are matched by display name against the groups
                // already read.
                streamWriter.WriteLine("[DataGroups]");
                writer = new DataGroupWriter(model);
                streamWriter.Write(writer.Write());

                streamWriter.WriteLine("[Model]");
                writer = new ModelWriter(model);
                streamWriter.Write(writer.Write());
                
                streamWriter.WriteLine("[SystemParameters]");
                writer = new SystemParametersWriter(model);
                streamWriter.Write(writer.Write());
                
                streamWriter.WriteLine("[Fit]");
                writer = new FitWriter(model);
                streamWriter.Write(writer.Write());

                streamWriter.WriteLine("[ComponentNames]");
                writer = new ComponentNameWriter(model);
                streamWriter.Write(writer.Write());
            }
        }
    }
}
