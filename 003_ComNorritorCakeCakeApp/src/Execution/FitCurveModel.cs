using System.Text.RegularExpressions;
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.Execution
{
    /// <summary>
    /// Simulates the extra metabolite curves (<see cref="FitMetCurve"/>) of one fit from the fit's own
    /// results: the fitted curves of the metabolite's precursors and the fitted parameters. A curve
    /// re-runs the metabolite's formation and decline, dM/dt = Σ ffm · r_P(t) − r_M(t), over the
    /// model times of the fit with either the decay time or the formation fraction replaced.
    /// </summary>
    public class FitCurveModel
    {
        /// <summary>
        /// The DT50 used by the "DT50 = 1000" curves.
        /// </summary>
        private const double ReplacementDt50 = 1000;

        /// <summary>
        /// Integration steps between two neighbouring model times; R reports the model curves at
        /// 101 times, so a curve is integrated in 2000 steps.
        /// </summary>
        private const int StepsPerInterval = 20;

        private static readonly double ReplacementRate = Math.Log(2) / ReplacementDt50;

        private readonly FitResults results;

        public FitCurveModel(FitResults results)
        {
            this.results = results;
        }

        /// <summary>
        /// Gets the points of an extra curve for a metabolite, at the model times of the fit.
        /// </summary>
        /// <param name="compartment">The metabolite the curve is for.</param>
        /// <param name="curve">The curve to simulate.</param>
        /// <param name="xUnscaledByUser">True while no curve of the chart being built has reported a
        /// data skip yet; once one has, later curves of the same chart do not report it again, so a
        /// compartment is listed once.</param>
        /// <returns>The points, empty when the curve cannot be made from the results (the parent, a
        /// water-sediment phase, missing parameters or curves, or a curve that is not a decay time or
        /// formation fraction variant), and whether a "DT50 = 1000" curve replaced a fitted DT50 that
        /// is already above 1000, so that the curve may show lower residues than the fit.</returns>
        public (List<PointD> data, bool dataSkip) GetFitMetCurve(string compartment, FitMetCurve curve, bool xUnscaledByUser)
        {
            bool replaceDt50 = curve is FitMetCurve.DT1000_FFM1 or FitMetCurve.DT1000_FFM_DATA;
            bool formationFractionOfOne = curve is FitMetCurve.DT1000_FFM1 or FitMetCurve.DT_DATA_FFM1;

            // The confidence and tolerance bands cannot be derived from the fitted curves.
            if (!replaceDt50 && !formationFractionOfOne)
            {
                return (new List<PointD>(), false);
            }

            // Only a compartment that something flows into has formation fractions to replace.
            List<string> precursors = GetPrecursors(compartment);
            if (!precursors.Any())
            {
                return (new List<PointD>(), false);
            }

            // DFOP metabolites get the DT50 of 1000 on their slow rate, k2; SFO ones on k.
            ModelType metaboliteType = GetModelType(compartment);
            string replacedRateName = metaboliteType == ModelType.DFOP ? $"k2_{compartment}" : $"k_{compartment}";
            double fittedRate = GetParameterValue(replacedRateName, replacedRateName);
            double rate = replaceDt50 ? ReplacementRate : fittedRate;

            Func<double, double> cumulativeDecay = GetCumulativeDecay(compartment, metaboliteType, rate);
            double initialAmount = GetParameterValue($"{compartment}_0", $"{compartment}_0");

            // The precursor curves must cover the model times; a shorter curve shortens the result.
            int count = this.results.ModelTimes.Count;
            List<(double FormationFraction, List<double> Amounts, Func<double, double, double> Rate)> sources = new List<(double, List<double>, Func<double, double, double>)>();
            foreach (string precursor in precursors)
            {
                List<double> amounts = this.results.GetFit(precursor).Select(p => p.Y).ToList();
                double formationFraction = formationFractionOfOne ? 1 : GetFormationFraction(precursor, compartment);
                Func<double, double, double> precursorRate = GetDegradationRate(precursor, GetModelType(precursor));
                if (amounts.Count == 0 || precursorRate == null || double.IsNaN(formationFraction))
                {
                    return (new List<PointD>(), false);
                }

                count = Math.Min(count, amounts.Count);
                sources.Add((formationFraction, amounts, precursorRate));
            }

            if (count == 0 || cumulativeDecay == null || double.IsNaN(initialAmount))
            {
                return (new List<PointD>(), false);
            }

            List<double> times = this.results.ModelTimes;

            // The inflow at time t, interpolating each precursor's fitted amount between model times.
            double Formation(int interval, double t)
            {
                double total = 0;
                foreach ((double formationFraction, List<double> amounts, Func<double, double, double> precursorRate) in sources)
                {
                    double amount = Interpolate(times[interval], amounts[interval], times[interval + 1], amounts[interval + 1], t);
                    total += formationFraction * precursorRate(t, amount);
                }

                return total;
            }

            // Each step solves the decline exactly and takes the inflow by the trapezium rule:
            // M(t + h) = e^-K (M(t) + h/2 S(t)) + h/2 S(t + h), where K is the integral of the decay
            // rate over the step. This is stable however fast the metabolite declines.
            List<PointD> data = new List<PointD>(count) { new PointD(times[0], initialAmount) };
            double amountNow = initialAmount;
            for (int i = 0; i + 1 < count; i++)
            {
                double h = (times[i + 1] - times[i]) / StepsPerInterval;
                for (int step = 0; step < StepsPerInterval; step++)
                {
                    double t0 = times[i] + (step * h);
                    double t1 = step == StepsPerInterval - 1 ? times[i + 1] : t0 + h;
                    double decay = Math.Exp(-(cumulativeDecay(t1) - cumulativeDecay(t0)));
                    amountNow = (decay * (amountNow + (h / 2 * Formation(i, t0)))) + (h / 2 * Formation(i, t1));
                }

                data.Add(new PointD(times[i + 1], amountNow));
            }

            if (data.Any(p => double.IsNaN(p.Y) || double.IsInfinity(p.Y)))
            {
                return (new List<PointD>(), false);
            }

            // A fitted rate below ln 2 / 1000 (a DT50 above 1000, or no decline at all) is made
            // faster by the replacement, so the curve lies below what was fitted.
            bool dataSkip = replaceDt50 && xUnscaledByUser && !double.IsNaN(fittedRate) && fittedRate < ReplacementRate;
            return (data, dataSkip);
        }

        /// <summary>
        /// The compartments with a formation fraction into the given one, e.g. "Parent" for
        /// f_Parent_to_A1 when asked for A1.
        /// </summary>
        private List<string> GetPrecursors(string compartment)
        {
            Regex flowFraction = new Regex($"^f_(.+)_to_{Regex.Escape(compartment)}$");
            return this.results.Initials.Keys.Concat(this.results.FittedMeans.Keys)
                .Select(x => flowFraction.Match(x))
                .Where(x => x.Success)
                .Select(x => x.Groups[1].Value)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// The root (the compartment nothing flows into) has the fit's root model type; metabolites
        /// are SFO unless they are DFOP primary metabolites.
        /// </summary>
        private ModelType GetModelType(string compartment)
        {
            if (!GetPrecursors(compartment).Any())
            {
                return this.results.RootModelType ?? ModelType.SFO;
            }

            return this.results.DfopPrimaryMetaboliteNames.Contains(compartment) ? ModelType.DFOP : ModelType.SFO;
        }

        /// <summary>
        /// The fitted formation fraction, else its value in the initials. An implicit fraction (the
        /// last metabolite of a compartment without sink) is one minus the other fractions from the
        /// same source.
        /// </summary>
        private double GetFormationFraction(string precursor, string compartment)
        {
            string name = $"f_{precursor}_to_{compartment}";
            if (this.results.FittedMeans.TryGetValue(name, out double fitted))
            {
                return fitted;
            }

            if (!this.results.Initials.TryGetValue(name, out ModelParam initial))
            {
                return double.NaN;
            }

            if (!initial.IsImplicit)
            {
                return initial.InitialValue;
            }

            Regex siblingFraction = new Regex($"^f_{Regex.Escape(precursor)}_to_(.+)$");
            return 1 - this.results.Initials.Keys.Concat(this.results.FittedMeans.Keys)
                .Where(x => x != name && siblingFraction.IsMatch(x))
                .Distinct()
                .Sum(x => GetParameterValue(x, x));
        }

        /// <summary>
        /// The degradation rate r(t, amount) of a precursor, or null for the water-sediment models.
        /// FOMC, HS and IORE parameters are fitted under their bare names (alpha, beta, k1, k2, tb,
        /// N) but stored in the initials with the compartment suffix.
        /// </summary>
        private Func<double, double, double> GetDegradationRate(string compartment, ModelType modelType)
        {
            switch (modelType)
            {
                case ModelType.Standard:
                case ModelType.SFO:
                    {
                        double k = GetParameterValue($"k_{compartment}", $"k_{compartment}");
                        return (t, amount) => k * amount;
                    }

                case ModelType.FOMC:
                    {
                        double alpha = GetParameterValue("alpha", $"alpha_{compartment}");
                        double beta = GetParameterValue("beta", $"beta_{compartment}");
                        return (t, amount) => alpha / (beta + t) * amount;
                    }

                case ModelType.DFOP:
                    {
                        double k1 = GetParameterValue($"k1_{compartment}", $"k1_{compartment}");
                        double k2 = GetParameterValue($"k2_{compartment}", $"k2_{compartment}");
                        double g = GetParameterValue($"g_{compartment}", $"g_{compartment}");
                        return (t, amount) => DfopRate(k1, k2, g, t) * amount;
                    }

                case ModelType.HS:
                    {
                        double k1 = GetParameterValue("k1", $"k1_{compartment}");
                        double k2 = GetParameterValue("k2", $"k2_{compartment}");
                        double tb = GetParameterValue("tb", $"tb_{compartment}");
                        return (t, amount) => (t <= tb ? k1 : k2) * amount;
                    }

                case ModelType.IORE:
                    {
                        double k = GetParameterValue($"k_{compartment}", $"k_{compartment}");
                        double n = GetParameterValue("N", $"N_{compartment}");
                        return (t, amount) => amount > 0 ? k * Math.Pow(amount, n) : 0;
                    }

                default:
                    return null;
            }
        }

        /// <summary>
        /// The integral of the metabolite's decay rate from 0 to t, with the given rate in place of k
        /// (SFO) or k2 (DFOP). For DFOP this is −ln(g e^−k1·t + (1 − g) e^−k2·t), with t the time
        /// since the start.
        /// </summary>
        private Func<double, double> GetCumulativeDecay(string compartment, ModelType modelType, double rate)
        {
            switch (modelType)
            {
                case ModelType.SFO:
                    return t => rate * t;

                case ModelType.DFOP:
                    {
                        double k1 = GetParameterValue($"k1_{compartment}", $"k1_{compartment}");
                        double g = GetParameterValue($"g_{compartment}", $"g_{compartment}");
                        return t =>
                        {
                            // The larger exponent is taken out so neither term underflows for large t.
                            double a = -k1 * t;
                            double b = -rate * t;
                            double m = Math.Max(a, b);
                            return -(m + Math.Log((g * Math.Exp(a - m)) + ((1 - g) * Math.Exp(b - m))));
                        };
                    }

                default:
                    return null;
            }
        }

        /// <summary>
        /// The DFOP rate k(t) = (g k1 e^−k1·t + (1 − g) k2 e^−k2·t) / (g e^−k1·t + (1 − g) e^−k2·t).
        /// </summary>
        private static double DfopRate(double k1, double k2, double g, double t)
        {
            double a = -k1 * t;
            double b = -k2 * t;
            double m = Math.Max(a, b);
            double w1 = g * Math.Exp(a - m);
            double w2 = (1 - g) * Math.Exp(b - m);
            return ((w1 * k1) + (w2 * k2)) / (w1 + w2);
        }

        /// <summary>
        /// Between two model times an amount is interpolated exponentially when both ends are
        /// positive, which follows a declining curve closely, and linearly otherwise.
        /// </summary>
        private static double Interpolate(double t0, double y0, double t1, double y1, double t)
        {
            if (t1 <= t0)
            {
                return y0;
            }

            double s = (t - t0) / (t1 - t0);
            return y0 > 0 && y1 > 0
                ? y0 * Math.Pow(y1 / y0, s)
                : y0 + ((y1 - y0) * s);
        }

        /// <summary>
        /// The fitted mean, else the value in the initials (a fixed parameter, or one not fitted in
        /// this step), else NaN.
        /// </summary>
        private double GetParameterValue(string fittedMeansName, string initialsName)
        {
            if (this.results.FittedMeans.TryGetValue(fittedMeansName, out double value))
            {
                return value;
            }

            return this.results.Initials.TryGetValue(initialsName, out ModelParam initial) ? initial.InitialValue : double.NaN;
        }
    }
}
