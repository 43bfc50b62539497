/*
 * Cake Frosting task "Version", which logs the version of the assembly that contains the task.
 */
using Cake.Common.Diagnostics;
using Cake.Core;
using Cake.Frosting;

namespace Deploy;

[TaskName("Version")]
public class VersionTask : FrostingTask
{
    public override void Run(ICakeContext context)
    {
        context.Information("Version {0}", GetType().Assembly.GetName().Version?.ToString());
    }
}
