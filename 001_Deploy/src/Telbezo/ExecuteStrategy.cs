using CliWrap;
using CliWrap.Buffered;
using Microsoft.Extensions.Logging;

namespace Telbezo.Deploy
{
    /// <summary>
    /// Runs a process with CliWrap and reports whether it started and exited with code 0.
    /// </summary>
    public class ExecuteStrategy
    {
        private readonly ILogger _logger;

        public ExecuteStrategy(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Returns success and, with ReturnMessages, the process' stdout and stderr. A process that
        /// cannot be started is reported as an error and counts as a failure.
        /// </summary>
        public async Task<(bool success, string stdOut, string stdErr)> RunProcess(RunProcessConfig config)
        {
            var fileName = config.FileName;
            var arguments = config.Arguments;
            if (config.AsSudo && !OperatingSystem.IsWindows())
            {
                arguments = $"\"{fileName}\" {arguments}";
                fileName = "sudo";
            }

            _logger.LogDebug("run {0} {1}", fileName, arguments);

            BufferedCommandResult result;
            try
            {
                result = await Cli.Wrap(fileName)
                    .WithArguments(arguments)
                    .WithValidation(CommandResultValidation.None)
                    .ExecuteBufferedAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError("could not start '{0}': {1}", fileName, ex.Message);
                return (false, string.Empty, ex.Message);
            }

            var success = result.ExitCode == 0;
            if (config.ReturnMessages)
            {
                return (success, result.StandardOutput, result.StandardError);
            }

            if (!string.IsNullOrWhiteSpace(result.StandardOutput))
            {
                _logger.LogDebug("{0}", result.StandardOutput.TrimEnd());
            }
            if (!success)
            {
                _logger.LogError("'{0} {1}' failed with exit code {2}: {3}", fileName, arguments, result.ExitCode, result.StandardError.TrimEnd());
            }
            else if (!string.IsNullOrWhiteSpace(result.StandardError))
            {
                _logger.LogWarning("{0}", result.StandardError.TrimEnd());
            }
            return (success, string.Empty, string.Empty);
        }
    }
}
