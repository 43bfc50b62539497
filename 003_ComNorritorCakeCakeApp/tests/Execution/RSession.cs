using System.Collections.Concurrent;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;
using Com.Norritor.Cake.CakeApp.Execution;
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.Tests.Execution;

/// <summary>
/// One real R process for all fit tests, started as MainForm.InitialiseR starts it: the launcher
/// found by RController.FindR under the repository's stubs/R, "source('CakeInit.R')" and the
/// RScript folder as working directory.
/// </summary>
public sealed class RSession : IDisposable
{
    public static readonly string TestsDir = Path.GetDirectoryName(Path.GetDirectoryName(SourcePath()))!;

    public RSession()
    {
        string appDir = Path.GetDirectoryName(TestsDir)!;
        string exe = RController.FindR(Path.Combine(Path.GetDirectoryName(appDir)!, "stubs", "R"));
        Controller = new RController(exe, "source('CakeInit.R')", Path.Combine(appDir, "RScript"), null!);
    }

    public RController Controller { get; }

    /// <summary>
    /// A study with one data set read from tests/Data/Fits (a time column, then one column per
    /// compartment; lines starting with # are comments).
    /// </summary>
    public static DataModel Study(string file)
    {
        var model = new DataModel();
        var lines = File.ReadAllLines(Path.Combine(TestsDir, "Data", "Fits", file)).Where(l => !l.StartsWith("#")).ToList();
        var columns = lines[0].Split(',');
        var dataSet = new DataSet(model);
        foreach (var line in lines.Skip(1))
        {
            var values = line.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            var observation = new Observation(values[0], columns.Skip(1));
            for (int i = 1; i < columns.Length; i++)
            {
                observation.SetValue(columns[i], values[i]);
            }

            dataSet.Data.Add(observation);
        }

        model.Data.Add(dataSet);
        return model;
    }

    /// <summary>
    /// Runs one model (or the NAFTA sequence) on data set 0 as MainForm.RunFits does, and waits
    /// until the runner has finished.
    /// </summary>
    public FitRunner Run(DataModel model, ModelType type, bool epa = false)
    {
        var runner = new FitRunner(model, new ParameterEstimator());
        var done = new ManualResetEventSlim();
        runner.FitComplete += (_, _) => { if (!runner.Running) done.Set(); };
        int index = model.DefaultTopology.ParentCompartments.FindIndex(c => c.Model.Type == type);
        runner.Initialise(epa ? new int[0] : new[] { index }, new[] { 0 }, ExtraSolverOptions.DoNotUse, epa);
        runner.StartNewFit(Controller);
        Assert.True(done.Wait(TimeSpan.FromSeconds(90)), "the fit did not complete");
        return runner;
    }

    /// <summary>
    /// Waits until a restarted R has sourced CakeInit.R.
    /// </summary>
    public void WaitUntilReady()
    {
        var deadline = DateTime.Now.AddSeconds(30);
        while (DateTime.Now < deadline)
        {
            if (Controller.IsRRunning && !Controller.Restarting)
            {
                var lines = new Lines();
                Controller.OutputParser = lines;
                Controller.SendToR("cat('ready', exists('CakeModel'), '\\n')");
                if (lines.Next() == "ready TRUE ")
                {
                    return;
                }
            }

            Thread.Sleep(100);
        }

        Assert.Fail("R did not come back");
    }

    public void Dispose()
    {
        Controller.SuppressAutoRestart = true;
        Controller.Stop();
    }

    private static string SourcePath([CallerFilePath] string path = "") => path;

    /// <summary>
    /// Collects R's output lines.
    /// </summary>
    public sealed class Lines : IROutputParser
    {
        private readonly BlockingCollection<string> lines = new();

        public void ParseText(string text) => lines.Add(text);

        public void ProcessClosed()
        {
        }

        public string? Next() => lines.TryTake(out var line, TimeSpan.FromSeconds(30)) ? line : null;
    }
}

[CollectionDefinition("R")]
public class RCollection : ICollectionFixture<RSession>
{
}

internal static class FitRunnerExtensions
{
    public static FitResults Final(this FitRunner runner) => runner.CompletedFits.Last().Step.Results!;
}
