using Com.Norritor.Cake.CakeApp.IO;
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.IO
{
    /// <summary>
    /// This class reads component names from a stream
    /// </summary>
    public class ComponentNameReader : IReader
    {
        public const string ChunkName = "ComponentNames";

        private DataModel Model { get; }

        /// <summary>
        /// Iniitalize a new <see cref="ComponentNameReader"/>
        /// </summary>
        /// <param name="model">The <see cref="DataModel"/> to read into</param>
        public ComponentNameReader(DataModel model)
        {
            Model = model;
        }

        /// <inheritdoc />
        public void ReadLine(string line)
        {
            // Only the part before the first colon is the key and only the part after it the
            // value; anything after a second colon is dropped.
            line = line.Trim(); //Remove anything extraneous
            string[] bits = line.Split(":");
            // Lines without a colon, including blank lines, are ignored.
            if (bits.Length < 2)
            {
                return;
            }
            // A repeated key overwrites the earlier mapping, so the last line wins.
            Model.ComponentNameMap[bits[0]] = bits[1];
        }

        /// <inheritdoc />
        public void Complete()
        {
            //This is a no-op as the write is entirely encapsulated in the ReadLine step.
        }
    }
}
