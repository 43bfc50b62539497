using Microsoft.Extensions.Logging;
using OneOf;

namespace Telbezo.Deploy
{
    /// <summary>
    /// Shared runtimes that dotnet reports; the names are the runtime names with '_' for '.'.
    /// </summary>
    public enum DotnetRuntime
    {
        Microsoft_NETCore_App,
        Microsoft_AspNetCore_App,
        Microsoft_WindowsDesktop_App,
    }

    public record DotnetInfoResponse(IReadOnlyDictionary<DotnetRuntime, IEnumerable<string>> Runtimes);

    public record DotnetInfoError(string Message);

    public static class DotnetInfo
    {
        /// <summary>
        /// Runs "dotnet --list-runtimes" and groups the versions by runtime. Lines look like
        /// "Microsoft.NETCore.App 10.0.1 [/usr/lib/dotnet/shared/Microsoft.NETCore.App]"; unknown
        /// runtimes are left out.
        /// </summary>
        public static async Task<OneOf<DotnetInfoResponse, DotnetInfoError>> GetDotnetInfoResponse(ILogger logger)
        {
            var (success, stdOut, stdErr) = await new ExecuteStrategy(logger).RunProcess(new RunProcessConfig("dotnet", "--list-runtimes") { ReturnMessages = true });
            if (!success)
            {
                logger.LogError("dotnet --list-runtimes failed: {0}", stdErr);
                return new DotnetInfoError(stdErr);
            }

            var runtimes = new Dictionary<DotnetRuntime, List<string>>();
            foreach (var line in stdOut.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length < 2 || !Enum.TryParse<DotnetRuntime>(parts[0].Replace(".", "_"), out var runtime))
                {
                    continue;
                }
                if (!runtimes.TryGetValue(runtime, out var versions))
                {
                    runtimes[runtime] = versions = [];
                }
                versions.Add(parts[1]);
            }
            return new DotnetInfoResponse(runtimes.ToDictionary(x => x.Key, x => (IEnumerable<string>)x.Value));
        }
    }
}
