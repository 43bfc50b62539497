/*
 * Registers the Default task, which only runs its VersionTask dependency.
 */
using Cake.Frosting;

namespace Deploy;

[TaskName("Default")]
[IsDependentOn(typeof(VersionTask))]
public class DefaultTask : FrostingTask;
