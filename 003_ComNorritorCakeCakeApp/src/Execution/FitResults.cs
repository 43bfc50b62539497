/*
 * Holds the outcome of one model fit: fitted parameter estimates with their errors, t-tests,
 * confidence intervals and correlations, per-compartment observed, fitted and residual series, and
 * summary statistics. After a fit fills these collections, callers can reorder each compartment's
 * series into observation order, relabel DFOP rates so k1 is the fast one, add water-plus-sediment
 * totals, and check parameters for degeneracy. Parameter lookups try the fitted means first, then
 * the initial values, then give NaN. Equality identifies a fit by its name, its data set instance
 * and its MCMC seed, not by any fitted number.
 */
using System.Diagnostics.CodeAnalysis;

namespace Com.Norritor.Cake.CakeApp.Execution
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Com.Norritor.Cake.CakeApp.Model;
    using Com.Norritor.Cake.CakeApp.Utilities;

    /// <summary>
    /// Two instances compare equal when Name, data set name, MCMCSeed and the very same
    /// OriginalData instance match; Id and every fitted value are ignored, so two distinct fits of
    /// the same setup count as one in hashed collections.
    /// </summary>
    [Serializable]
    public class FitResults : IEquatable<FitResults>, IResultsWithStatistics
    {
        // The trigger points for degeneracy tests come straight from EFSA xls spreadsheets reported in their
        // documentation entirely. i.e. 0.01 is used for both DFOP and HS rate comparisons, when DegeneracyTolerance
        // is equal to 1%. Thus, degeneracy tests are not confirmed to be 1 dp of transformed rates,
        // but very similar to EFSA nevertheless
          private const double DegeneracyTolerance = 0.01; // 1%

        /// <summary>
        /// Has a null key and a value of 0; a real dictionary entry never has a null key, so a
        /// SingleOrDefault result equal to this pair means the parameter was not found.
        /// </summary>
        private static readonly KeyValuePair<string, double> DefaultKeyValuePair = default(KeyValuePair<string, double>);

        /// <summary>
        /// Filled on the first read of ModelMapping from DataResults and returned unchanged
        /// afterwards, so compartments added later, such as the _Total entries, do not appear in
        /// it.
        /// </summary>
        private volatile Dictionary<string,string> modelMapping;

        /// <summary>
        /// NaN means no value has been assigned; nothing in this class sets these two.
        /// </summary>
        public double IoreRepresentativeHalfLife { get; set; } = double.NaN; // ECF TOP SPREADSHEET OUTPUT
        public double FomcRepresentativeHalfLife { get; set; } = double.NaN; // ECF TOP SPREADSHEET OUTPUT

        /// <summary>
        /// NaN until assigned from outside; no method here computes it.
        /// </summary>
        public double SumOfSquaredResiduals { get; set; } = double.NaN;




        /// <summary>
        /// Every instance gets a fresh Id, a seed of 0 and all status flags cleared; the fitted
        /// collections start empty and are filled by the caller after construction.
        /// </summary>
        public FitResults(ModelType? rootModelType, string name, DataSet data, bool isEpaFit, IEnumerable<string> dfopPrimaryMetaboliteNames, SystemParameters systemParameters)
        {
            this.RootModelType = rootModelType;
            this.Name = name;
            // MCMCSeed feeds Equals and GetHashCode, so changing it after the instance is stored
            // in a hashed collection moves its hash.
            this.MCMCSeed = 0;

            this.OriginalData = data;
            this.IsEpaFit = isEpaFit;
            this.DfopPrimaryMetaboliteNames = dfopPrimaryMetaboliteNames;

            this.FlowFractionsNormalized = false;
            this.Id = Guid.NewGuid();
            this.StepSkipped = false;
            this.SystemParameters = systemParameters;
        }

        public ModelType? RootModelType { get; }

        public string Name { get; }

        /// <summary>
        /// An ordinal, case-sensitive match on "Final"; ContainsDegenerateHigherOrderModel checks
        /// every candidate compartment for a final fit and only name-matched ones otherwise.
        /// </summary>
        public bool Final => this.Name == "Final";

        public bool IsEpaFit { get; set; }

        public IEnumerable<string> DfopPrimaryMetaboliteNames { get; }

        public Dictionary<string,ModelParam> Initials { get; } = new Dictionary<string,ModelParam>();

        /// <summary>
        /// True when any fitted mean lacks an entry in FittedErrors or has a NaN error; an empty
        /// FittedMeans gives false.
        /// </summary>
        public bool FittedMeansIsInvalid => this.FittedMeans.Keys.Any(k => !this.FittedErrors.ContainsKey(k) || double.IsNaN(this.FittedErrors[k]));

        /// <summary>
        /// Also requires at least one compartment with observations, so an empty DataResults always
        /// makes the fit invalid.
        /// </summary>
        public bool IsFitValid => !this.FittedMeansIsInvalid && this.DataResults.Any(o => o.Value.Observed.Count > 0);

        /// <summary>
        /// Use the name of each fitted formation fraction i.e. f_x_to_y to group them by source compartment x.
        /// Then retain only the groups where
        /// 1) None of the initial f_x_to_y's of the source compartment is implicit.
        /// 2) The sum of the fitted f_x_to_y's plus the fixed initial f_x_to_y's exceeds 0.9999.
        /// </summary>
        public IEnumerable<IDictionary<string, double>> FormationFractionsOptimisedTo1WithSink =>
            (from x in FittedMeans.GroupBy(x => Regex.Match(x.Key, @"^f_(.*?)_to_(.*?)$").Groups
                                                                .OfType<Group>().Select(y => y.Value).Skip(1).FirstOrDefault())
            where x.Key != null
            select new { SourceCompartmentName = x.Key, KeyValue = x.Select(y => new KeyValuePair<string, double>(y.Key, y.Value))
                                                                    .ToDictionary(y => y.Key, y => y.Value) }
            into fittedFormationFractionGrouping
            let initialFormationFractionsList = Initials.Where(x => Regex.Match(x.Key, $@"^f_{fittedFormationFractionGrouping.SourceCompartmentName}_to_(.*?)$").Success).Select(x => x.Value).ToList()
            where !initialFormationFractionsList.Any(x => x.IsImplicit)
            let sumOfFornFractionGroup = fittedFormationFractionGrouping.KeyValue.Values.Sum()
            let sumOfFixedInitialsValues = initialFormationFractionsList.Where(x => x.IsFixed).Select(x => x.InitialValue).Sum()
            where sumOfFornFractionGroup + sumOfFixedInitialsValues > 0.9999
            select fittedFormationFractionGrouping.KeyValue).ToList();

        /// <summary>Gets the fitted means.
        /// Dictionary of names and corresponding values calculated by the optimisation algorithm.</summary>
        public Dictionary<string, double> FittedMeans { get; } = new Dictionary<string, double>();

        /// <summary>
        /// Keyed by the same parameter names as FittedMeans; the other statistics dictionaries
        /// below follow the same keys, which the DFOP relabelling relies on when it swaps k1 and k2
        /// across all of them.
        /// </summary>
        public Dictionary<string, double> FittedErrors { get; } = new Dictionary<string, double>();

        public Dictionary<string, double> FittedTTests { get; } = new Dictionary<string, double>();

        public Dictionary<string, double> FittedUpper95CI { get; } = new Dictionary<string, double>();

        public Dictionary<string, double> FittedLower95CI { get; } = new Dictionary<string, double>();

        public Dictionary<string, double> FittedUpper90CI { get; } = new Dictionary<string, double>();

        public Dictionary<string, double> FittedLower90CI { get; } = new Dictionary<string, double>();

        public Dictionary<string, double> Penalties { get; } = new Dictionary<string, double>();

        public Guid Id { get; }

        public string ErrorMessage { get; set; }
        public Chi2 Chi2 { get; set; } = new Chi2();
        /// <summary>
        /// Time grid for the modelled curves; GetFit pairs ModelTimes[i] with each compartment's
        /// Modelled[i] by index.
        /// </summary>
        public List<double> ModelTimes { get; } = new List<double>();
        /// <summary>
        /// Keyed by compartment name; the HS degeneracy check reads the "Parent" entry directly and
        /// PopulateWaterSedimentTotals adds or replaces _Total entries.
        /// </summary>
        public Dictionary<string, CompartmentResults> DataResults { get; } = new Dictionary<string, CompartmentResults>();
        public Dictionary<string, List<PointD>> ExtraDataResults { get; } = new Dictionary<string, List<PointD>>();
        /// <summary>
        /// Outer key is one parameter, inner key the other; the DFOP relabelling swaps both outer
        /// and inner k1/k2 keys so rows and columns stay consistent.
        /// </summary>
        public Dictionary<string, Dictionary<string, double>> ParamCorrelations { get; } = new Dictionary<string, Dictionary<string, double>>();
        public int DegreesOfFreedom { get; set; }
        public double ResidualStandardError { get; set; }
        public int MCMCSeed { get; set; }
        public double ObservedPredictedR2 { get; set; }
        public double ModelEfficiency { get; set; }
        /// <summary>
        /// The data set that was fitted; SortDataBasedOnModel reorders compartment series by its
        /// observations, and Equals requires the same instance.
        /// </summary>
        public DataSet OriginalData { get; }


        public bool? UsedExtraSolver { get; set; }
        public bool? UsedFomcModelForIoreFit { get; set; }
        public bool? UsedFomcFittedMeansForIoreInitials { get; set; }
        public bool? UsedExtraSolverWhenFittingPrecursorModel { get; set; }
        /// <summary>
        /// Set by EnsureK1IsDfopFastRate once any compartment has been relabelled; nothing here
        /// clears it.
        /// </summary>
        public bool DfopParametersHaveBeenTransformed { get; set; }
        public bool InapplicableCompartmentsWarningAlreadyShown { get; set; }
        public bool StepSkipped { get; set; }
        public SystemParameters SystemParameters { get; set; }

        /// <summary>
        /// The reference check covers both operands being null; after that a single null operand
        /// gives false, so Equals(FitResults) is only reached with non-null arguments.
        /// </summary>
        public static bool operator ==(FitResults x, FitResults y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (x is null || y is null)
            {
                return false;
            }

            return x.Equals(y);
        }

        public static bool operator !=(FitResults x, FitResults y)
        {
            return !(x == y);
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown compartment, unlike GetFit; pairs Times[i]
        /// with Observed[i], so Times must be at least as long as Observed.
        /// </summary>
        public List<PointD> GetObserved(string compartment)
        {
            var results = this.DataResults[compartment];
            var observed = new List<PointD>(results.Observed.Count);
            for (int i = 0; i < results.Observed.Count; i++)
            {
                observed.Add(new PointD(results.Times[i], results.Observed[i]));
            }

            return observed;
        }

        /// <summary>
        /// Returns an empty list for an unknown compartment; the length is the shorter of
        /// ModelTimes and Modelled, e.g. 100 times and 98 modelled values give 98 points.
        /// </summary>
        public List<PointD> GetFit(string compartment)
        {
            var retVal = new List<PointD>(this.ModelTimes.Count);
            if (this.DataResults.TryGetValue(compartment, out var results))
            {
                for (int i = 0; i < Math.Min(this.ModelTimes.Count, results.Modelled.Count); i++)
                {
                    retVal.Add(new PointD(this.ModelTimes[i], results.Modelled[i]));
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns the stored list itself when present, so changes made by the caller show up in
        /// ExtraDataResults; an unknown compartment gets a new empty list.
        /// </summary>
        public List<PointD> GetExtraFitCurve(string compartment)
        {
            return this.ExtraDataResults.TryGetValue(compartment, out var curve) ? curve : new List<PointD>();
        }

        /// <summary>
        /// Throws for an unknown compartment; stops at the shorter of Observed and Residuals so a
        /// short residual list truncates the result.
        /// </summary>
        public List<PointD> GetResiduals(string compartment)
        {
            var results = this.DataResults[compartment];
            var residuals = new List<PointD>(results.Observed.Count);
            for (int i = 0; i < Math.Min(results.Observed.Count, results.Residuals.Count); i++)
            {
                residuals.Add(new PointD(results.Times[i], results.Residuals[i]));
            }

            return residuals;
        }

        /// <summary>
        /// Runs only when the root model is a water-sediment model, a null model type included as
        /// not one. For each base name X with both X_W and X_S it builds or replaces X_Total from
        /// the summed series.
        /// </summary>
        public void PopulateWaterSedimentTotals()
        {
            if (!(this.RootModelType?.IsWaterSedimentStudyModel() ?? false))
            {
                return;
            }

            // E.g. keys Parent_W, Parent_S and M1_W give the bases Parent and M1; M1 is skipped
            // below because there is no M1_S.
            var waterSedimentCompartmentPairs = this.DataResults.Keys.Where(k => k != null && k.EndsWith("_W", StringComparison.InvariantCulture)).Select(k => k.Substring(0, k.Length - 2)).Distinct().ToList();

            foreach (var recovery in waterSedimentCompartmentPairs)
            {
                var waterName = recovery + "_W";
                var sedimentName = recovery + "_S";
                var totalName = recovery + "_Total";

                if (this.DataResults.TryGetValue(waterName, out var waterResults) && this.DataResults.TryGetValue(sedimentName, out var sedimentResults))
                {
                    var totalObs = BuildTotalSystemDictionary(waterResults.Times, waterResults.Observed, sedimentResults.Times, sedimentResults.Observed);
                    var totalFit = BuildTotalSystemDictionary(waterResults.Times, waterResults.Fitted, sedimentResults.Times, sedimentResults.Fitted);
                    var totalResidual = BuildTotalSystemDictionary(waterResults.Times, waterResults.Residuals, sedimentResults.Times, sedimentResults.Residuals);

                    // Prefers the water export name with _W replaced by _Total, e.g. P_W becomes
                    // P_Total, then the sediment one with _S replaced, and otherwise the internal
                    // total name.
                    var exportName = totalName;
                    if (waterResults.ExportName.EndsWith("_W", StringComparison.InvariantCulture))
                    {
                        exportName = waterResults.ExportName[..^2] + "_Total";
                    }
                    else if (sedimentResults.ExportName.EndsWith("_S", StringComparison.InvariantCulture))
                    {
                        exportName = sedimentResults.ExportName[..^2] + "_Total";
                    }

                    var totalResults = new CompartmentResults(totalName, exportName);

                    // Times come from totalObs in ascending order; each such time must also be in
                    // the fitted and residual totals, otherwise the indexer throws
                    // KeyNotFoundException.
                    foreach (var key in totalObs.Keys.ToList())
                    {
                        totalResults.Times.Add(key);
                        totalResults.Observed.Add(totalObs[key]);
                        totalResults.Fitted.Add(totalFit[key]);
                        totalResults.Residuals.Add(totalResidual[key]);
                    }

                    // The modelled curve is summed point by point only when both exist with equal
                    // length; otherwise the total has no modelled points and GetFit returns an
                    // empty list for it.
                    if (waterResults.Modelled != null && sedimentResults.Modelled != null && waterResults.Modelled.Count == sedimentResults.Modelled.Count)
                    {
                        totalResults.Modelled.AddRange(waterResults.Modelled.Zip(sedimentResults.Modelled, (w, s) => w + s));
                    }

                    // Dt50 and Dt90 of an earlier total entry survive a repeated call, while the
                    // two DFOP half-lives become NaN and Chi2 starts fresh for the summed series.
                    if (this.DataResults.TryGetValue(totalName, out var existing))
                    {
                        totalResults.Dt50 = existing.Dt50;
                        totalResults.Dt90 = existing.Dt90;
                    }

                    totalResults.Dt50K1 = double.NaN;
                    totalResults.Dt50K2 = double.NaN;
                    totalResults.Chi2 = new Chi2();

                    this.DataResults[totalName] = totalResults;
                }
            }
        }

        /// <summary>
        /// Drops NaN values, averages replicates at each time, then sums water and sediment only at
        /// times both share, in ascending order. E.g. water 40 and 42 at t=3 average 41, plus
        /// sediment 10 gives 51; a time present only in water is dropped.
        /// </summary>
        private static SortedDictionary<double, double> BuildTotalSystemDictionary(List<double> waterTimes, List<double> water, List<double> sedimentTimes, List<double> sediment)
        {
            var retVal = new SortedDictionary<double, double>();
            var waterDictionary = waterTimes.Zip(water, (t, v) => new { Time = t, Value = v }).Where(x => !double.IsNaN(x.Value)).GroupBy(x => x.Time).ToDictionary(x => x.Key, x => x.Average(y => y.Value));
            var sedimentDictionary = sedimentTimes.Zip(sediment, (t, v) => new { Time = t, Value = v }).Where(x => !double.IsNaN(x.Value)).GroupBy(x => x.Time).ToDictionary(x => x.Key, x => x.Average(y => y.Value));

            foreach (var time in waterDictionary.Keys.Intersect(sedimentDictionary.Keys))
            {
                retVal[time] = waterDictionary[time] + sedimentDictionary[time];
            }

            return retVal;
        }

        /// <summary>
        /// For each compartment, takes the data set's observations that hold data and a non-NaN
        /// value for it, numbers them in data set order, sorts them with Observation.CompareTo and
        /// applies the resulting order to the compartment's four lists.
        /// </summary>
        public void SortDataBasedOnModel()
        {
            if (this.OriginalData == null)
            {
                return; 
            }

            if (DataResults.Count > 0)
            {
                foreach (var kvp in this.DataResults)
                {
                    var d = this.OriginalData.Data.Where(s => s.ContainsData && !double.IsNaN(s.GetValue(kvp.Key)));
                    var indexedData = new List<Tuple<Observation, int>>();
                    // Zipping with a lazy range numbers each observation by its original position;
                    // the range stops with the data.
                    var dataWithKey = d.Zip(Enumerable.Range(0, Int32.MaxValue), Tuple.Create);
                    indexedData.AddRange(dataWithKey);
                    indexedData.Sort((a, b) => a.Item1.CompareTo(b.Item1));
                    var indices = indexedData.Select(s => s.Item2).ToArray();
                    Swap(kvp, indices);
                }
            }
        }

        /// <summary>
        /// Groups fitted names by the text after the first underscore, e.g. k1_Parent, k2_Parent
        /// and g_Parent into Parent. When all three exist, rates are non-negative, g lies in [0, 1]
        /// and k2 &gt; k1, the parameters are relabelled: k1=0.02, k2=0.3, g=0.4 become k1=0.3,
        /// k2=0.02, g=0.6.
        /// </summary>
        public void EnsureK1IsDfopFastRate()
        {
            foreach (var compartmentParameters in FittedMeans.GroupBy(x => Regex.Match(x.Key, @"^(.*?)_(.*?)$").Groups.OfType<Group>().Select(y => y.Value).Skip(2).FirstOrDefault()).Where(x => x.Key != null))
            {
                var k1 = compartmentParameters.SingleOrDefault(x => x.Key == "k1_" + compartmentParameters.Key);
                var k2 = compartmentParameters.SingleOrDefault(x => x.Key == "k2_" + compartmentParameters.Key);
                var g = compartmentParameters.SingleOrDefault(x => x.Key == "g_" + compartmentParameters.Key);
                // Each check only tests that the parameter exists; a zero value still passes here.
                var valuesAreNonZero = !DefaultKeyValuePair.Equals(k1) && !DefaultKeyValuePair.Equals(k2) && !DefaultKeyValuePair.Equals(g);
                if (valuesAreNonZero && k1.Value >= 0 && k2.Value >= 0 && g.Value >= 0 && g.Value <= 1 && k2.Value > k1.Value)
                {
                    this.DoDfopParameterTransformation(k1.Key, k2.Key, g.Key);

                    // The half-lives follow the rates so Dt50K1 stays the half-life of the new k1.
                    if (DataResults.TryGetValue(compartmentParameters.Key, out CompartmentResults compartment))
                    {
                        var swap = compartment.Dt50K1;
                        compartment.Dt50K1 = compartment.Dt50K2;
                        compartment.Dt50K2 = swap;
                    }

                    this.DfopParametersHaveBeenTransformed = true;
                }
            }
        }

        /// <summary>
        /// Swaps every k1/k2 entry, then maps g to 1-g. Because 1-g reverses order, the new lower
        /// bound is 1 minus the old upper and vice versa, e.g. a CI of [0.3, 0.5] becomes [0.5,
        /// 0.7]; a missing bound becomes NaN.
        /// </summary>
        private void DoDfopParameterTransformation(string k1ParameterName, string k2ParameterName, string gParameterName)
        {
            // K1 -> K2
            this.FittedMeans.Swap(k1ParameterName, k2ParameterName);
            this.FittedErrors.TrySwap(k1ParameterName, k2ParameterName);
            this.FittedTTests.TrySwap(k1ParameterName, k2ParameterName);
            this.FittedUpper90CI.TrySwap(k1ParameterName, k2ParameterName);
            this.FittedLower90CI.TrySwap(k1ParameterName, k2ParameterName);
            this.FittedUpper95CI.TrySwap(k1ParameterName, k2ParameterName);
            this.FittedLower95CI.TrySwap(k1ParameterName, k2ParameterName);
            this.Initials.TrySwap(k1ParameterName, k2ParameterName);
            this.ParamCorrelations.TrySwap(k1ParameterName, k2ParameterName);
            // Inner dictionaries are swapped too, so the k1 and k2 columns move along with the
            // rows.
            foreach (var fittedParameter in this.ParamCorrelations)
            {
                fittedParameter.Value.TrySwap(k1ParameterName, k2ParameterName);
            }

            // G -> 1-G
            this.FittedMeans[gParameterName] = 1 - this.FittedMeans[gParameterName];

            // Both bounds are read before either is written, since each new bound comes from the
            // opposite old one.
            double? gU90CI = this.FittedUpper90CI.TryGetValue(gParameterName, out double gCI90) ? gCI90 : (double?)null;
            double? gL90CI = this.FittedLower90CI.TryGetValue(gParameterName, out double hCI90) ? hCI90 : (double?)null;
            this.FittedLower90CI[gParameterName] = gU90CI.HasValue ? (1 - gU90CI.Value) : double.NaN;
            this.FittedUpper90CI[gParameterName] = gL90CI.HasValue ? (1 - gL90CI.Value) : double.NaN;

            double? gU95CI = this.FittedUpper95CI.TryGetValue(gParameterName, out double gCI95) ? gCI95 : (double?)null;
            double? gL95CI = this.FittedLower95CI.TryGetValue(gParameterName, out double hCI95) ? hCI95 : (double?)null;
            this.FittedLower95CI[gParameterName] = gU95CI.HasValue ? (1 - gU95CI.Value) : double.NaN;
            this.FittedUpper95CI[gParameterName] = gL95CI.HasValue ? (1 - gL95CI.Value) : double.NaN;

            // The indexer requires g to have an initial entry; its initial value and limits are
            // mirrored the same way, e.g. limits [0, 0.8] become [0.2, 1].
            this.Initials[gParameterName].InitialValue = 1 - this.Initials[gParameterName].InitialValue;

            var gLowerLimit = this.Initials[gParameterName].LowerLimit; // Sometimes null becasue of mistake by TopModelX3
            var gUpperLimit = this.Initials[gParameterName].UpperLimit; // Sometimes null becasue of mistake by TopModelX3
            this.Initials[gParameterName].UpperLimit = 1-gLowerLimit;
            this.Initials[gParameterName].LowerLimit = 1-gUpperLimit;
            // Correlations with g change sign under g to 1-g. The whole g row is negated here, and
            // the loop below negates g's column; a g-to-g self entry is negated twice and keeps
            // its sign.
            if (this.ParamCorrelations.TryGetValue(gParameterName, out var relationships))
            {
                this.ParamCorrelations[gParameterName] =
                    relationships?.ToDictionary(x => x.Key, x => -x.Value);
            }

            foreach (var relationships2 in this.ParamCorrelations.Where(x => x.Value.ContainsKey(gParameterName)))
            {
                relationships2.Value[gParameterName] = -relationships2.Value[gParameterName];
            }
        }

        /// <summary>
        /// The same permutation goes to all four lists so each time stays paired with its fitted,
        /// observed and residual values.
        /// </summary>
        private static void Swap(KeyValuePair<string, CompartmentResults> kvp, int[] indices)
        {
            Swap(kvp.Value.Fitted, indices);
            Swap(kvp.Value.Observed, indices);
            Swap(kvp.Value.Residuals, indices);
            Swap(kvp.Value.Times, indices);
        }

        /// <summary>
        /// Copies the list, then writes element i to position indices[i]: indices [2, 0, 1] on [a,
        /// b, c] give [b, c, a]. Targets beyond the list are skipped, but indices must have at
        /// least as many entries as the list.
        /// </summary>
        private static void Swap<T>(List<T> lst, int[] indices)
        {
            List<T> clone = new List<T>(lst);
            for (int i = 0; i < clone.Count; i++)
            {
                if (indices[i] < lst.Count)
                {
                    lst[indices[i]] = clone[i];
                }
            }
        }

        /// <summary>
        /// Indicates whether the current FitResult is equal to another FitResult.
        /// The equality should ideally be true if the fit results come from the same experiment.
        /// That is, if we were to simulate the experiment and refit the model from the initial values using same random number seed, we would get the same final estimates.
        /// </summary>
        public bool Equals([SuppressMessage("ReSharper", "ParameterHidesMember") ] FitResults other)
        {
            // A data set on one side only rules out equality; when both are null only name and
            // seed are compared. other must be non-null, which operator == ensures.
            if ((this.OriginalData == null && other.OriginalData != null) || (other.OriginalData == null && this.OriginalData != null))
            {
                return false;
            }

            return this.Name.Equals(other.Name, StringComparison.InvariantCulture)
                && (this.OriginalData == null || this.OriginalData.Name.Equals(other.OriginalData.Name, StringComparison.InvariantCulture))
                && this.MCMCSeed == other.MCMCSeed
                && ReferenceEquals(this.OriginalData, other.OriginalData);
        }

        /// <summary>
        /// Requires the exact runtime type, so an instance of a derived type never equals a
        /// FitResults.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (obj.GetType() != typeof(FitResults))
            {
                return false;
            }

            return Equals((FitResults)obj);
        }

        public override int GetHashCode()
        {
            // Combines the same four fields Equals compares with seed 17 and multiplier 23; a null
            // data set adds 0 for both its name and itself.
            return (((((unchecked((17 * 23) + this.Name.GetHashCode()) * 23) + (this.OriginalData?.Name.GetHashCode() ?? 0)) * 23) + this.MCMCSeed.GetHashCode()) * 23) + (this.OriginalData?.GetHashCode() ?? 0);
        }

        /// <summary>
        /// Maps each compartment's internal name to its export name; Add throws if two results
        /// share a Name, and later changes to DataResults are not reflected once built.
        /// </summary>
        public IDictionary<string, string> ModelMapping
        {
            get
            {
                if (this.modelMapping == null)
                {
                    this.modelMapping = new Dictionary<string, string>();
                    foreach (var result in this.DataResults.Values)
                    {
                        this.modelMapping.Add(result.Name, result.ExportName);
                    }
                }

                return this.modelMapping;
            }
        }

        public bool FlowFractionsNormalized { get; set; }

        // Used by CollectionOfListBoxItems#Sorting routine. Do not remove or bad things will happen!
        public override string ToString()
        {
            // Falls back to the type name when Name is null, empty or whitespace.
            return !string.IsNullOrWhiteSpace(this.Name) ? this.Name : base.ToString();
        }

        /// <summary>
        /// Candidates are "Parent" unless the root model is SFO, plus every DFOP primary
        /// metabolite. A final fit checks all candidates; otherwise only those whose name occurs in
        /// Name, e.g. a fit named "Parent DFOP" checks Parent only. Returns whether any message
        /// arose and the messages joined by commas.
        /// </summary>
        public (bool IsDegenerate, string DegenerateInformationMessage) ContainsDegenerateHigherOrderModel()
        {
            List<string> fittedFormationFractionsOptimisedTo1Keys = new List<string>();

            if (this.RootModelType != ModelType.SFO)
            {
                fittedFormationFractionsOptimisedTo1Keys.Add("Parent");
            }

            fittedFormationFractionsOptimisedTo1Keys.AddRange(this.DfopPrimaryMetaboliteNames);

            List<string> compartmentNames = new List<string>();
            if (this.Final)
            {
                compartmentNames = fittedFormationFractionsOptimisedTo1Keys;
            }
            else
            {
                compartmentNames = fittedFormationFractionsOptimisedTo1Keys.Where(x => this.Name.Contains(x)).ToList();
            }
            var degeneracyResults = compartmentNames.SelectMany(IsCompartmentDegenerate);

            string concatenated = string.Join(", ", degeneracyResults);

            return (degeneracyResults.Any(), concatenated);
        }

        /// <summary>
        /// Uses one name for both the fitted-mean and the initial-value lookup.
        /// </summary>
        public double GetParameterValue(string parameterName)
        {
            return GetParameterValue(parameterName, parameterName);
        }

        /// <summary>
        /// Parent uses the root model type; other compartments count as DFOP when listed as DFOP
        /// metabolites and as SFO otherwise. SFO types add no message, and an unlisted model type
        /// throws.
        /// </summary>
        private List<string> IsCompartmentDegenerate(string compartmentName)
        {
            List<string> returnList = new List<string>();
            ModelType modelType;

            switch (compartmentName)
            {
                case "Parent":
                    modelType = this.RootModelType.GetValueOrDefault();
                    break;
                default:
                    modelType = this.DfopPrimaryMetaboliteNames.Contains(compartmentName) ? ModelType.DFOP : ModelType.SFO;
                    break;
            }

            switch (modelType)
            {
                case ModelType.SFO:
                case ModelType.WS_SFO_Mod:
                case ModelType.WS_SFO_Reg:
                    break;
                case ModelType.DFOP:
                    // Compares rates on a log scale: k1=0.100 and k2=0.1005 differ by about 0.005
                    // in log and are flagged. A missing parameter yields NaN, which makes every
                    // comparison false and adds no message.
                    var k1k2Degenerate = Math.Abs(Math.Log(this.GetParameterValue("k1_" + compartmentName)) - Math.Log(this.GetParameterValue("k2_" + compartmentName))) < DegeneracyTolerance;
                    // g within 0.01 of 0 or of 1 means one of the two phases carries almost no
                    // weight.
                    var gDegenerate1 = Math.Abs(this.GetParameterValue("g_" + compartmentName)) < DegeneracyTolerance;
                    var gDegenerate2 = Math.Abs(this.GetParameterValue("g_" + compartmentName) - 1) < DegeneracyTolerance;

                    if (k1k2Degenerate)
                    {
                        returnList.Add($"k1_{compartmentName} and k2_{compartmentName} are approximately equal");
                    }

                    if (gDegenerate1)
                    {
                        returnList.Add("g_" + compartmentName + " is approximately 0");
                    }

                    if (gDegenerate2)
                    {
                        returnList.Add("g_" + compartmentName + " is approximately 1");
                    }

                    break;
                case ModelType.FOMC:
                    // 1/alpha below 0.01 means alpha beyond 100 in magnitude.
                    var alphaDegenerate = Math.Abs(1 / this.GetParameterValue("alpha")) < DegeneracyTolerance;

                    if (alphaDegenerate)
                    {
                        returnList.Add("alpha is large");
                    }

                    break;
                case ModelType.HS:
                    // The fitted means hold plain k1 and k2 here, while the initial-value fallback
                    // uses the _Parent names.
                    var k1k2DegeneratePar = Math.Abs(Math.Log(this.GetParameterValue("k1", "k1_Parent")) - Math.Log(this.GetParameterValue("k2", "k2_Parent"))) < DegeneracyTolerance;

                    // With fewer than two time entries both HS checks are skipped; the times also
                    // need at least two distinct values, or the Min and Max over an empty sequence
                    // throw.
                    if (this.DataResults["Parent"].Times.Count > 1)
                    {
                        var chronologicalMin = this.DataResults["Parent"].Times.Min();

                        var chronologicalSecMin = this.DataResults["Parent"].Times.Where(x => x != chronologicalMin).Min();

                        var chronologicalMax = this.DataResults["Parent"].Times.Max();

                        var chronologicalSecMax = this.DataResults["Parent"].Times.Where(x => x != chronologicalMax).Max();

                        // Each margin is the smaller of 1% of the first or last sampling gap and
                        // 1e-4 of the whole span. E.g. times 0, 1, ..., 60, 100 give min(0.01,
                        // 0.01) = 0.01 at the start and min(0.4, 0.01) = 0.01 at the end, so tb
                        // below 0.01 or above 99.99 is flagged.
                        var diff1Abs = Math.Min(DegeneracyTolerance * (chronologicalSecMin - chronologicalMin), 1e-4 * (chronologicalMax - chronologicalMin));

                        var diff2Abs = Math.Min(DegeneracyTolerance * (chronologicalMax - chronologicalSecMax), 1e-4 * (chronologicalMax - chronologicalMin));

                        var tbDegenerate1 = this.GetParameterValue("tb") < chronologicalMin + diff1Abs;

                        var tbDegenerate2 = this.GetParameterValue("tb") > chronologicalMax - diff2Abs;

                        if (k1k2DegeneratePar)
                        {
                            returnList.Add("k1_Parent and k2_Parent are approximately equal");
                        }

                        if (tbDegenerate1 || tbDegenerate2)
                        {
                            returnList.Add("tb is not adequately inside the observation range");
                        }
                    }

                    break;
                case ModelType.IORE:
                    // N within 0.01 of 1 means the fit is close to first order.
                    var nDegenerate = Math.Abs(this.GetParameterValue("N") - 1) < DegeneracyTolerance;

                    if (nDegenerate)
                    {
                        returnList.Add("N is approximately 1");
                    }

                    break;
                default:
                    throw new InvalidOperationException($"Degeneracy of unknown model type {modelType} could not be determined.");
            }

            return returnList;
        }

        /// <summary>
        /// Order is fitted mean, then the initial value under the second name, then NaN, so
        /// unfitted fixed parameters still report their start value.
        /// </summary>
        private double GetParameterValue(string parameterFittedMeansName, string parameterInitialsName)
        {
            if (this.FittedMeans.TryGetValue(parameterFittedMeansName, out var value))
            {
                return value;
            }

            if (this.Initials.TryGetValue(parameterInitialsName, out var initialValue))
            {
                return initialValue.InitialValue;
            }

            return double.NaN;
        }
    }
}
