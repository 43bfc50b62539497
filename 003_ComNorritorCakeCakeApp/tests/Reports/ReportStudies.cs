using System.Runtime.CompilerServices;
using Com.Norritor.Cake.CakeApp.IO;
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.Tests.Reports;

/// <summary>
/// The study files in tests/Data/Reports, saved by the program after real fits: soil.csf (data set
/// "Soil A" with the NAFTA sequence and single SFO, DFOP and IORE fits; "Soil B" with Parent and
/// metabolite A1, fitted SFO in three steps) and ws.csf (a water-sediment WS_SFO_Reg fit).
/// </summary>
internal static class ReportStudies
{
    /// <summary>
    /// ChartGenerator draws every chart on one shared control, so tests that make charts run one
    /// at a time in this collection.
    /// </summary>
    public const string ChartsCollection = "Report charts";

    public static string PathOf(string file) => Path.Combine(Path.GetDirectoryName(SourcePath())!, "..", "Data", "Reports", file);

    public static DataModel Load(string file)
    {
        var model = new DataModel();
        Loader.Load(model, PathOf(file));
        return model;
    }

    public static CompletedFitSequence Sequence(this DataModel model, string displayName) =>
        model.CompletedFits.Single(s => s.DisplayName == displayName);

    public static string TempFile(string extension) => Path.Combine(Path.GetTempPath(), $"cake-reports-{Guid.NewGuid():N}{extension}");

    private static string SourcePath([CallerFilePath] string path = "") => path;
}
