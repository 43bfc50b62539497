/*
 * Starts the Cake Frosting host with DeployContext as the task context. Before Cake parses the
 * command line, a --logFile option and its value are taken out of the arguments. When a value is
 * given, a FileLog is registered as ICakeLog. It writes every verbosity to that file and forwards
 * messages to a console log at Normal verbosity.
 */
using CliWrap;
using Cake.Core.Diagnostics;
using Cake.Frosting;
using Microsoft.Extensions.DependencyInjection;

namespace Deploy
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            (args, var logFile) = GetArgument(args, "logFile");
            return new CakeHost()
                .ConfigureServices(sc =>
                {
                    if (!string.IsNullOrEmpty(logFile))
                    {
                        sc.AddSingleton<ICakeLog>(sp =>
                        {
                            return new FileLog(
                                fileName: logFile,
                                fileVerbosity: Verbosity.Diagnostic,
                                other: new CakeBuildLog(sp.GetRequiredService<Cake.Core.IConsole>(), Verbosity.Normal)
                            );
                        });
                    }
                })
                .UseContext<DeployContext>()
                .Run(args);
        }

        private static (string[], string) GetArgument(string[] args, string name)
        {
            var o = string.Empty;
            // The option is matched case-insensitively after trimming. Only the separate --name
            // form is found, not --name=value.
            var arg = args.Where(x => string.Equals("--" + name, x.Trim(), StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            if (!string.IsNullOrEmpty(arg))
            {
                var index = Array.IndexOf(args, arg);
                // If no value follows, the option stays in args and an empty string is returned.
                // Otherwise quotes are stripped and both the option and its value are removed. For
                // example, [--logFile, "a.log", --target, X] yields a.log and [--target, X].
                if (args.Length > index + 1)
                {
                    o = args[index + 1].Trim().Replace("\"", "").Replace("'", "");
                    args = args.Where((w, index_) => index_ != index && index_ != index + 1).ToArray();
                }
            }
            return (args, o);
        }
    }
}
