using Cake.Core.Diagnostics;
using Cake.Core.IO;

namespace Cake.Common {
    /// <summary>
    /// Contains settings used by <see cref="ProcessRunner"/>
    /// </summary>
    public sealed class ProcessSettings {
        /// <summary>
        /// Gets or sets the arguments.
        /// </summary>
        /// <value>The arguments.</value>
        public string Arguments { get; set; }

        /// <summary>
        /// Gets or sets the working directory.
        /// </summary>
        /// <value>The working directory.</value>
        public DirectoryPath WorkingDirectory { get; set; }
    }
}
