/*
 * Adapts Microsoft.Extensions.Logging calls to the Cake context's log. Library code that takes an
 * ILogger, such as the process runner and the .NET info query used by the tasks, then writes into
 * the same build output as the tasks. Each call is formatted once by the caller's formatter and
 * sent to the Cake method for that severity.
 */
using Cake.Common.Diagnostics;
using Microsoft.Extensions.Logging;

namespace Deploy
{
    internal class CakeLoggerWrapper : ILogger
    {
        private readonly Cake.Core.ICakeContext _context;

        public CakeLoggerWrapper(Cake.Core.ICakeContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Every level reports as enabled, so which messages show is decided by the Cake log's own
        /// verbosity.
        /// </summary>
        public bool IsEnabled(LogLevel logLevel)
        {
            return true;
        }

        /// <summary>
        /// Scopes hold no state; the returned object exists only so callers can dispose it.
        /// </summary>
        public IDisposable BeginScope<TState>(TState state)
        {
            return new DisposableScope();
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            var message = formatter(state, exception);

            // Error and Critical both go to Cake's Error. LogLevel.None and any unlisted value
            // match no case and produce no output.
            switch (logLevel)
            {
                case LogLevel.Error:
                case LogLevel.Critical:
                    _context.Error(message);
                    break;
                case LogLevel.Warning:
                    _context.Warning(message);
                    break;
                case LogLevel.Trace:
                    _context.Verbose(message);
                    break;
                case LogLevel.Debug:
                    _context.Debug(message);
                    break;
                case LogLevel.Information:
                    _context.Information(message);
                    break;
            }
        }

        private class DisposableScope : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
