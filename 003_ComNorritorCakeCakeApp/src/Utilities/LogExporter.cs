using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Com.Norritor.Cake.CakeApp.Utilities;

/// <summary>
/// A utility class used to export logging information to an external file.
/// </summary>
public static class LogExporter
{
  /// <summary>
  /// Creates and exports an log file to a specified location.
  /// </summary>
  /// <param name="fileName">The file path to save the log file to.</param>
  public static async Task ExportToLogfile(string fileName)
  {
    var logs = Program.LogWriter.GetCurrentLogs();

    // Written as UTF-8, matching the Encoding LogWriter reports.
    byte[] bytes = Encoding.UTF8.GetBytes(logs);

    using FileStream fileStream = new(fileName, FileMode.Create, FileAccess.Write, FileShare.None, 4096, useAsync: true);
    await fileStream.WriteAsync(bytes).ConfigureAwait(false);
  }
}
