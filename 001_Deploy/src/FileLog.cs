/*
 * A Cake log that appends each message, with a time and a level tag, to a file and then passes the
 * formatted text on to a second log. The arguments are formatted once, so both outputs receive the
 * same text.
 */
using Cake.Core.Diagnostics;

namespace Deploy
{
    public class FileLog : ICakeLog, IDisposable
    {
        private readonly StreamWriter _writer;
        private readonly Verbosity _fileVerbosity;
        private readonly ICakeLog _other;

        public FileLog(string fileName, Verbosity fileVerbosity, ICakeLog other)
        {
            // The true argument opens the file in append mode, so lines from earlier runs are
            // kept.
            _writer = new StreamWriter(fileName, true);
            _fileVerbosity = fileVerbosity;
            _other = other;
        }

        public Verbosity Verbosity { get; set; }

        public void Write(Verbosity verbosity, LogLevel level, string format, params object[] args)
        {
            // Warning and more severe levels always pass. Lower levels pass only when their
            // verbosity is within the file verbosity. A message dropped here reaches neither the
            // file nor the other log.
            if (verbosity > _fileVerbosity && level > LogLevel.Warning)
            {
                return;
            }

            var content = format;
            if (args.Length > 0)
            {
                try
                {
                    content = string.Format(format, args);
                }
                catch
                {
                    // A format that does not match its arguments falls back to the raw format
                    // followed by the arguments. For example, "x {1}" with one argument a gives "x
                    // {1} a".
                    content = format + " " + string.Join(", ", args);
                }
            }

            // The tag is the first three letters of the level name in upper case, so Information
            // becomes INF. Flushing after each line keeps the file complete if the process stops.
            _writer.WriteLine($"{DateTime.Now.ToLongTimeString()} [{level.ToString()[..3].ToUpper()}] {content}");
            _writer.Flush();
            _other.Write(verbosity, level, content);
        }

        public void Dispose()
        {
            _writer.Dispose();
        }
    }
}
