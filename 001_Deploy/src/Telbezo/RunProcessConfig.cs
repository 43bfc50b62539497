namespace Telbezo.Deploy
{
    /// <summary>
    /// Describes one process run for <see cref="ExecuteStrategy"/>.
    /// </summary>
    public class RunProcessConfig
    {
        public RunProcessConfig(string fileName, string arguments)
        {
            FileName = fileName;
            Arguments = arguments;
        }

        public string FileName { get; }

        public string Arguments { get; }

        /// <summary>
        /// Hands stdout and stderr back to the caller instead of writing them to the log.
        /// </summary>
        public bool ReturnMessages { get; set; }

        /// <summary>
        /// The output is read to its end in any case, which also ends with the process, so there is
        /// no separate wait for the exit.
        /// </summary>
        public bool SkipWaitForExit { get; set; }

        /// <summary>
        /// Runs the command through sudo (not on Windows, where the tool itself has to be started
        /// elevated).
        /// </summary>
        public bool AsSudo { get; set; }

        public RunProcessConfig WithSudo()
        {
            AsSudo = true;
            return this;
        }
    }
}
