using System.Threading;
using Com.Norritor.Cake.CakeApp.Execution;
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.Tests.Execution;

/// <summary>
/// The fitting jobs, run against the real R. The data sets in tests/Data/Fits are exact model
/// curves with two replicates per time at +/- d, so least squares gives back the generating
/// parameters exactly while the residuals are not zero.
/// </summary>
[Collection("R")]
public class FitJobsTests(RSession r)
{
    private static readonly double Ln2 = Math.Log(2), Ln10 = Math.Log(10);

    [Fact]
    public void RStartsAndPassesTheVersionHandshake()
    {
        var lines = new RSession.Lines();
        r.Controller.OutputParser = lines;
        // MainForm.RVersionChecker's two lines.
        r.Controller.SendToR("cat('CAKE Version: ', CAKE.version, '\n', sep='')");
        r.Controller.SendToR("cat('R Version: ', R.version$version.string, '\n', sep='')");

        string cake = lines.Next()!, rVersion = lines.Next()!;
        Assert.StartsWith("CAKE Version: ", cake);
        Assert.True(VersionInfo.Verify(cake.Substring("CAKE Version: ".Length), false, false));
        Assert.StartsWith("R Version: R version ", rVersion);
    }

    [Fact]
    public void SfoParentFitWithIrlsGivesBackItsRateDecayTimesChi2DataAndCurve()
    {
        var results = r.Run(RSession.Study("sfo.csv"), ModelType.SFO).Final();

        // The data are made with k 0.07 and M0 95, away from the start values 0.1 and 100.
        Assert.Equal(0.07, results.FittedMeans["k_Parent"], 1e-6);
        Assert.Equal(95, results.FittedMeans["Parent_0"], 1e-4);
        var parent = results.DataResults["Parent"];
        Assert.Equal(Ln2 / 0.07, parent.Dt50, 1e-4);
        Assert.Equal(Ln10 / 0.07, parent.Dt90, 1e-4);
        // The replicate means lie on the curve: 0 % error, 2 parameters, 8 times - 2 = 6 df.
        Assert.Equal(0, parent.Chi2.Error, 1e-3);
        Assert.Equal(new[] { 2.0, 6.0 }, new[] { parent.Chi2.Parameters, parent.Chi2.DegreesOfFreedom });
        var observed = RSession.Study("sfo.csv").Data[0].Data.Select(o => o.GetValue("Parent"));
        Assert.Equal(observed.OrderBy(v => v), parent.Observed.OrderBy(v => v));
        for (int i = 0; i < parent.Times.Count; i++)
        {
            Assert.Equal(95 * Math.Exp(-0.07 * parent.Times[i]), parent.Fitted[i], 1e-4);
            Assert.Equal(parent.Observed[i] - parent.Fitted[i], parent.Residuals[i], 1e-6);
        }

        Assert.Equal(101, results.ModelTimes.Count);
        Assert.Equal(50, results.ModelTimes.Last());
        for (int i = 0; i < results.ModelTimes.Count; i++)
        {
            Assert.Equal(95 * Math.Exp(-0.07 * results.ModelTimes[i]), parent.Modelled[i], 1e-4);
        }
    }

    [Fact]
    public void ParentAndMetaboliteFitGivesBackRatesAndFormationFraction()
    {
        var model = RSession.Study("sfo_sfo.csv");
        model.DefaultTopology.ParentCompartments[0].AddMetabolite(new Compartment("A1", new CompModel(ModelType.SFO, false)));

        var runner = r.Run(model, ModelType.SFO);

        // Parent to sink, then A1 with Parent fixed, then both together.
        Assert.Equal(new[] { "Parent", "A1", "Final" }, runner.CompletedFits.Select(s => s.Step.Name()));
        var results = runner.Final();
        Assert.Equal(0.07, results.FittedMeans["k_Parent"], 1e-5);
        Assert.Equal(0.05, results.FittedMeans["k_A1"], 1e-5);
        Assert.Equal(0.6, results.FittedMeans["f_Parent_to_A1"], 1e-4);
        Assert.Equal(Ln2 / 0.05, results.DataResults["A1"].Dt50, 1e-3);
        Assert.Equal(20, results.DataResults["A1"].Fitted.Count);

        // R's extra curve, A1 with a DT50 of 1000 and the fitted formation fraction, is the curve
        // the report draws for "DT50 = 1000; ffm = as fitted".
        var extra = results.ExtraDataResults["A1_DT1000"];
        var drawn = new FitCurveModel(results).GetFitMetCurve("A1", FitMetCurve.DT1000_FFM_DATA, true).data;
        Assert.Equal(extra.Select(p => p.X), drawn.Select(p => p.X));
        Assert.All(extra.Zip(drawn, (a, b) => a.Y - b.Y), d => Assert.Equal(0, d, 1e-3));
    }

    public static IEnumerable<object[]> ParentModels() =>
    [
        // DT50 and DT90 from the closed forms of the generating curves (tests/Data/Fits/*.csv).
        [ModelType.FOMC, "fomc.csv", "alpha=1.5 beta=10", 10 * (Math.Pow(2, 1 / 1.5) - 1), 10 * (Math.Pow(10, 1 / 1.5) - 1)],
        [ModelType.HS, "hs.csv", "k1=0.2 k2=0.05 tb=5", Ln2 / 0.2, 5 + (Ln10 - 0.2 * 5) / 0.05],
        // Roots of 0.6 exp(-0.3 t) + 0.4 exp(-0.02 t) = 0.5 and 0.1, found by bisection.
        [ModelType.DFOP, "dfop.csv", "k1_Parent=0.3 k2_Parent=0.02 g_Parent=0.6", 4.9126616165, 69.3147183354],
        // (2^(N-1) - 1) / ((N-1) k M0^(N-1)) with N 1.5, k 0.01, M0 100, and the same with 10.
        [ModelType.IORE, "iore.csv", "k_Parent=0.01 N=1.5", (Math.Sqrt(2) - 1) / 0.05, (Math.Sqrt(10) - 1) / 0.05],
    ];

    [Theory]
    [MemberData(nameof(ParentModels))]
    public void ParentModelFitGivesBackItsParametersAndDecayTimes(ModelType type, string file, string parameters, double dt50, double dt90)
    {
        var results = r.Run(RSession.Study(file), type).Final();

        foreach (var parameter in parameters.Split(' ').Select(p => p.Split('=')))
        {
            double expected = double.Parse(parameter[1], System.Globalization.CultureInfo.InvariantCulture);
            Assert.Equal(expected, results.FittedMeans[parameter[0]], expected * 1e-4);
        }

        Assert.Equal(dt50, results.DataResults["Parent"].Dt50, dt50 * 1e-4);
        Assert.Equal(dt90, results.DataResults["Parent"].Dt90, dt90 * 1e-4);
    }

    [Fact]
    public void OlsFitMinimisesTheUnweightedSumOfSquares()
    {
        var model = RSession.Study("sfo_sfo.csv");
        model.DefaultTopology.ParentCompartments[0].AddMetabolite(new Compartment("A1", new CompModel(ModelType.SFO, false)));
        model.FitOptions.OptimiserType = OptimiserType.OLS;

        var results = r.Run(model, ModelType.SFO).Final();

        Assert.Equal(0.05, results.FittedMeans["k_A1"], 1e-5);
        // At the generating curves every residual is +/- d: 2 x (24.28 (Parent) + 9.35 (A1)).
        Assert.Equal(67.26, results.SumOfSquaredResiduals, 1e-3);
    }

    [Fact]
    public void McmcWithAFixedSeedReproducesItsResult()
    {
        FitResults Mcmc()
        {
            var model = RSession.Study("sfo.csv");
            model.FitOptions.OptimiserType = OptimiserType.MCMC;
            model.FitOptions.McmcRandomSeed = 4711;
            model.FitOptions.McmcIterations = 3000;
            return r.Run(model, ModelType.SFO).Final();
        }

        FitResults first = Mcmc(), second = Mcmc();

        Assert.Equal(4711, first.MCMCSeed);
        Assert.Equal(first.FittedMeans.ToArray(), second.FittedMeans.ToArray());
        Assert.Equal(0.07, first.FittedMeans["k_Parent"], 0.002);
        Assert.True(first.FittedErrors["k_Parent"] > 0);
    }

    [Fact]
    public void FullyFixedModelIsSimulatedWithoutFitting()
    {
        var model = RSession.Study("sfo.csv");
        var sfo = model.DefaultTopology.ParentCompartments[0].Model;
        sfo.M0.IsFixed = true;
        sfo.Parameters[ModelParameterNames.k].InitialValue = 0.2;
        sfo.Parameters[ModelParameterNames.k].IsFixed = true;

        var results = r.Run(model, ModelType.SFO).Final();

        Assert.Empty(results.FittedMeans);
        var parent = results.DataResults["Parent"];
        Assert.Equal(Ln2 / 0.2, parent.Dt50, 1e-6);
        Assert.Equal(16, parent.Fitted.Count);
        for (int i = 0; i < parent.Times.Count; i++)
        {
            Assert.Equal(100 * Math.Exp(-0.2 * parent.Times[i]), parent.Fitted[i], 1e-4);
        }

        Assert.Equal(101, parent.Modelled.Count);
    }

    [Fact]
    public void EpaSequenceFitsSfoDfopAndIoreWithTheEstimatedN()
    {
        var runner = r.Run(RSession.Study("iore.csv"), ModelType.SFO, epa: true);

        var steps = runner.CompletedFits.Select(s => s.Step).ToList();
        Assert.Equal(new[] { "SFO", "DFOP", "IORE" }, steps.Select(s => s.Name()));
        var dfop = steps[1].Results!;
        Assert.True(dfop.IsFitValid);
        // IORE starts from the N estimated on the DFOP model curve, not from the default 2.15.
        var dfopCurve = dfop.ModelTimes.Select((t, i) => new PointD(t, dfop.DataResults["Parent"].Modelled[i]));
        double estimatedN = new ParameterEstimator().FindEstimatedIoreExponent(dfopCurve);
        var iore = steps[2].Results!;
        Assert.Equal(estimatedN, iore.Initials["N_Parent"].InitialValue);
        Assert.Equal(1.5, iore.FittedMeans["N"], 1e-4);
        Assert.Equal(0.01, iore.FittedMeans["k_Parent"], 1e-6);
    }

    [Theory]
    [InlineData(ModelType.WS_SFO_Reg, "alpha_Parent_W_to_Parent_S", 0.1)]
    [InlineData(ModelType.WS_SFO_Mod, "alpha_Parent_S", 0.05)]
    public void WaterSedimentFitGivesBackPhaseRatesAndTotals(ModelType type, string alphaName, double alpha)
    {
        var model = RSession.Study("ws.csv");
        model.StudyOptions.StudyMode = StudyMode.WaterSediment;
        // beta = Vw / (Vpw + G Koc OC / 100) = 140 / (20 + 50 x 1) = 2, so the modified model's
        // alpha_Parent_S of 0.05 gives the water-to-sediment rate 0.1 of the data.
        model.SystemParameters = new SystemParameters { WaterColumnVolume = 140, WaterPoreVolume = 20, SedimentMass = 50, OrganicCarbon = 2, Koc = 50 };

        var results = r.Run(model, type).Final();

        Assert.Equal(0.05, results.FittedMeans["k_Parent_W"], 1e-5);
        Assert.Equal(0.02, results.FittedMeans["k_Parent_S"], 1e-5);
        Assert.Equal(alpha, results.FittedMeans[alphaName], 1e-5);
        Assert.Equal(100, results.FittedMeans["Parent_0"], 1e-3);
        Assert.Equal(Ln2 / 0.05, results.DataResults["Parent_W"].Dt50, 1e-3);
        Assert.Equal(16, results.DataResults["Parent_S"].Observed.Count);
        var total = results.DataResults["Parent_Total"];
        // Where W + S falls to 50 and 10 on the generating system (bisection on its closed form).
        Assert.Equal(19.4511620832, total.Dt50, 1e-3);
        Assert.Equal(75.1918761937, total.Dt90, 1e-3);
        Assert.Equal(100, total.Observed[0], 1e-6);

        if (type == ModelType.WS_SFO_Mod)
        {
            // The simple statistical summary lists the derived alpha_Parent_W before alpha_Parent_S
            // in every cell: its bounds are those of alpha_Parent_S times beta, its p-value theirs.
            var parent = model.DefaultTopology.ParentCompartments.Single(c => c.Model.Type == type);
            var summary = new FitSequenceCompartmentSimpleStatisticalSummaryData(results, parent, type, "Parent_W", "System 1", 50);
            string[] Alphas(string cell) => cell.Split([Environment.NewLine], StringSplitOptions.None).Skip(1).Take(2).ToArray();
            Assert.Equal(["alpha_Parent_W", "alpha_Parent_S"], Alphas(summary.FittedValues).Select(l => l.Split(':')[0]));
            Assert.Equal(Alphas(summary.PValues)[1], Alphas(summary.PValues)[0]);
            var lower = Alphas(summary.LowerCI).Select(double.Parse).ToArray();
            Assert.Equal(2 * lower[1], lower[0], 2 * lower[1] * 1e-3);
        }
    }

    [Fact]
    public void StoppingAFitLeavesRRunningForTheNextFit()
    {
        var model = RSession.Study("sfo.csv");
        model.FitOptions.OptimiserType = OptimiserType.MCMC;
        model.FitOptions.McmcIterations = 1_000_000;
        var runner = new FitRunner(model, new ParameterEstimator());
        var progress = new ManualResetEventSlim();
        var finished = new ManualResetEventSlim();
        runner.FitProgress += (_, _) => progress.Set();
        runner.FitComplete += (_, _) => finished.Set();
        runner.Initialise(new[] { 0 }, new[] { 0 }, ExtraSolverOptions.DoNotUse, false);
        runner.StartNewFit(r.Controller);
        Assert.True(progress.Wait(TimeSpan.FromSeconds(30)));

        // The Stop button (ReportsControl): stop the runner, then kill and restart R.
        runner.Stop();
        r.Controller.StopAndRestart();

        Assert.True(finished.Wait(TimeSpan.FromSeconds(30)));
        Assert.False(runner.Running);
        r.WaitUntilReady();
        Assert.Equal(0.07, r.Run(RSession.Study("sfo.csv"), ModelType.SFO).Final().FittedMeans["k_Parent"], 1e-6);
    }

    [Fact]
    public void RCodeThatFailsInsideAFitIsReportedAndTheProgramCarriesOn()
    {
        var model = RSession.Study("sfo.csv");
        var k = model.DefaultTopology.ParentCompartments[0].Model.Parameters[ModelParameterNames.k];
        k.LowerLimit = 1;
        k.UpperLimit = 0.5;

        var failed = r.Run(model, ModelType.SFO).Final();

        Assert.True(failed.ErrorMessage.Contains("lower bound above upper bound for: k_Parent"), failed.ErrorMessage);
        Assert.False(failed.IsFitValid);
        Assert.Equal(0.07, r.Run(RSession.Study("sfo.csv"), ModelType.SFO).Final().FittedMeans["k_Parent"], 1e-6);
    }
}
