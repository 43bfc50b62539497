using System.Diagnostics;
using System.IO;
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.IO
{
    /// <summary>
    /// Loader for CAKE .csv files.</summary>
    public static class Loader
    {
        /// Loads text from filename, creating applicable compartments, topologies etc
        public static void Load(DataModel model, string filename)
        {
            // load model (including parameters)
            // load fit
            // load data and place data in data groups.
            IReader? currentReader = null;
            // A file with no header section is rejected only after the whole file has been read,
            // in the check at the end.
            var gotHeader = false;
            if (model == null)
            {
                Debugger.Break();
            }
            // The file is read by the platform's default encoding detection; since numbers are
            // written invariant, the locale of the reading machine does not matter.
            using (var sr = new StreamReader(filename))
            {
                while (!sr.EndOfStream)
                {
                    var line = sr.ReadLine()!; // This DOES accept # characters in lines, to allow a comment

                    // Ignore any such comment line or blank lines, and don't pass them to IReader for processing.
                    if (line.Trim().Length == 0 || line[0] == '#')
                    {
                        continue;
                    }

                    // Test for named header of a section. This is the start of a section in the file.
                    if (line[0] == '[')
                    {
                        // Each section is completed before the next starts, so a reader can finish
                        // cross-references (ModelReader syncs topologies here) before later
                        // sections run.
                        if (currentReader != null)
                        {
                            currentReader.Complete();
                        }
                        // The section name is the text between '[' and the first ']'; a header
                        // line without ']' makes IndexOf return -1 and the range throw.
                        switch (line[1..line.IndexOf(']')])
                        {
                            // Sections may come in any order, but ModelReader needs the file
                            // version and data groups, so the header and data groups must come
                            // before [Model].
                            case HeaderIO.ChunkName:
                                currentReader = new HeaderIO(model);
                                gotHeader = true; // Note that we did encounter a header section
                                break;
                            case DataReader.ChunkName:
                                currentReader = new DataReader(model);
                                break;
                            case DataGroupReader.ChunkName:
                                currentReader = new DataGroupReader(model);
                                break;
                            case "Model":
                                // The version is passed on the assumption that the header section
                                // has already set it; if it is null, ModelReader throws.
                                currentReader = new ModelReader(model, model.OriginalFileVersion);
                                break;
                            case FitReader.ChunkName:
                                currentReader = new FitReader(model);
                                break;
                            case ComponentNameReader.ChunkName:
                                currentReader = new ComponentNameReader(model);
                                break;
                            case "SystemParameters":
                                currentReader = new SystemParametersReader(model); // only used and read in a CAKE 4.xx file
                                break;
                            default:
                                // Lines of an unknown section are dropped, so newer files with
                                // extra sections still load.
                                currentReader = null; // unrecognised - don't handle.
                                break;
                        }

                        continue;
                    }

                    // Lines before the first section header have no reader and are ignored.
                    currentReader?.ReadLine(line);
                } // End of while (!sr.EndOfStream)
            } // using (StreamReader sr = new StreamReader(filename) // end of section where we read into currentReader.

            // Close off any currentReader
            currentReader?.Complete();

            // A file with no header section is rejected even if other sections loaded, so partly
            // filled models can reach the caller only as an exception.
            if (!gotHeader)
            {
                throw new InvalidDataException("No FileInfo section found");
            }
        }
    }
}
