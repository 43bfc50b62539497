/*
 * Writes one message at each Cake log level, from Debug to Error. This shows which levels the
 * configured logs let through to the console and to the optional log file.
 */
using Cake.Common.Diagnostics;
using Cake.Core;
using Cake.Frosting;

namespace Deploy
{
    [TaskName("Logging")]
    public class LoggingTask : FrostingTask
    {
        public override void Run(ICakeContext context)
        {
            context.Debug("Debug");
            context.Verbose("Verbose");
            context.Information("Information");
            context.Warning("Warning");
            context.Error("Error");
        }
    }
}
