using Com.Norritor.Cake.CakeApp.Model;
using Com.Norritor.Cake.CakeApp.Utilities;

namespace Com.Norritor.Cake.CakeApp.Execution
{
    public class ParameterEstimator : IParameterEstimator
    {
        public static readonly double DefaultIoreExponent = 2.15;

        public double FindEstimatedIoreExponent(IEnumerable<PointD> observations)
        {
            // Create a list of points to fit the regression to
            var observationsList = observations as IList<PointD> ?? observations.ToList();
            // Repeated times are collapsed to one point holding their mean value, and the points
            // are sorted by time.
            var pointsToFitRegressionLine = observationsList.Select(p => p.X).Distinct().ToList()
                .OrderBy(p => p)
                .Select(t => new PointD(t,
                    observationsList.Where(p => p.X == t).Select(p => p.Y).Mean()))
                .ToList();

            // Create a list of points to fit the line through: these are the logged gradients between beginning and end times for pairs
            // in pointsToFitRegressionLine for which gradient is negative
            var logPointsToFitLine = new List<PointD>();
            // Each step spans three consecutive times, i to i+2, so at least three distinct times
            // are needed.
            for (var i = 0; i < pointsToFitRegressionLine.Count - 2; i++)
            {
                var additionalYValue = pointsToFitRegressionLine[i + 2].Y - pointsToFitRegressionLine[i].Y;
                var additionalXValue = pointsToFitRegressionLine[i + 2].X - pointsToFitRegressionLine[i].X;

                // Only falling spans are used, because the log of a non-negative rate is undefined
                // or infinite.
                if (additionalYValue >= 0) continue;

                // x is the log of the mean of the three values and y is the log of the falling
                // rate. The slope of log(rate) against log(value) is the order exponent.
                logPointsToFitLine.Add(new PointD(
                    Math.Log(new List<double>
                    {
                        pointsToFitRegressionLine[i].Y, pointsToFitRegressionLine[i + 1].Y,
                        pointsToFitRegressionLine[i + 2].Y
                    }.Mean()),
                    Math.Log(-additionalYValue / additionalXValue)));
            }

            // A line needs two points, so the fixed default is returned otherwise.
            if (logPointsToFitLine.Count < 2)
            {
                return DefaultIoreExponent;
            }

            var regressionLine = new LinearRegressionLine(logPointsToFitLine);

            return Math.Round(regressionLine.Gradient, 2);
        }

        /// <summary>
        ///     Attempts to find a break point by calculating the regression lines over partitions of the log transformed points and
        ///     choosing the intersection with the least error. If no partition gives a usable break point then it uses an
        ///     alternative single break point regression.
        /// </summary>
        /// <param name="observations">
        ///     The observations to use to calculate error scores for the
        ///     different candidate break points.
        /// </param>
        /// <returns>Returns the candidate break point with the best error score.</returns>
        public double FindEstimatedHockeyStickBreakPoint(IEnumerable<PointD> observations)
        {
            // Non-positive values are dropped because they have no logarithm.
            var logObservationsList = observations.Where(p => p.Y > 0).OrderBy(p => p.X).Select(p => new PointD(p.X, Math.Log(p.Y))).ToList();

            var distinctTimeValues = logObservationsList.Select(x => x.X).Distinct().ToList();

            if (!distinctTimeValues.Any()) return double.NaN;

            // With fewer than five distinct times the partitions are too small, so the midpoint of
            // the time range is used. For times 0 and 8 that gives 4.
            if (distinctTimeValues.Count < 5)
                return (distinctTimeValues.Max() + distinctTimeValues.Min()) / 2.0;

            // Candidate cut times keep at least two distinct times on each side, so each side can
            // support a fitted line.
            var partitions = distinctTimeValues.Where(x => distinctTimeValues.Count(y => y <= x) > 1 && distinctTimeValues.Count(y => y > x) > 1)
                .Select(x => (logObservationsList.Where(y => y.X <= x), logObservationsList.Where(y => y.X > x)));

            // These partitions include the cut time on both sides, so observations at that time
            // are shared by the two line fits.
            var sharedBoundaryPartitions = distinctTimeValues.Where(x => distinctTimeValues.Count(y => y <= x) > 1 && distinctTimeValues.Count(y => y >= x) > 1)
                .Select(x => (logObservationsList.Where(y => y.X <= x), logObservationsList.Where(y => y.X >= x)));

            var candidateBreakPoints = partitions.Concat(sharedBoundaryPartitions)
                .Select(CalculatePartitionBreakPointWithError)
                .Where(x => !double.IsNaN(x.Item2)
                         && !double.IsNaN(x.Item1)).ToList();

            if (!candidateBreakPoints.Any())
                return FindBackUpEstimatedHockeyStickBreakPoint(observations);
            
            // The candidate with the smallest summed squared error wins, and ties go to the
            // earliest in concatenation order.
            return candidateBreakPoints.OrderBy(x => x.Item2).First().Item1;
        }

        private static (double, double) CalculatePartitionBreakPointWithError(
            (IEnumerable<PointD> partitionLeft, IEnumerable<PointD> partitionRight) partition)
        {
            if (partition.partitionLeft.Count() < 2 || partition.partitionRight.Count() < 2)
            {
                return (double.NaN, double.NaN);
            }

            var leftRegressionLine = new LinearRegressionLine(partition.partitionLeft);
            var rightRegressionLine = new LinearRegressionLine(partition.partitionRight);

            // This is the x where the left and right log-space lines cross. Parallel lines give a
            // division by zero, which yields infinity or NaN.
            var candidateBreakPoint = (leftRegressionLine.Intercept - rightRegressionLine.Intercept) /
                                      (rightRegressionLine.Gradient - leftRegressionLine.Gradient);

            // A crossing outside the partition's time span keeps its position but gets a NaN
            // error, so it is filtered out as a candidate.
            if (candidateBreakPoint < partition.partitionLeft.Min(x => x.X)
             || candidateBreakPoint > partition.partitionRight.Max(x => x.X))
            {
                return (candidateBreakPoint, double.NaN);
            }

            // Shared-boundary points are added only once, so the real values are not double
            // counted.
            var allObservationsSortedByX =
                partition.partitionLeft.Concat(partition.partitionRight.Where(x => !partition.partitionLeft.Contains(x)));

            // Left predictions cover points at or before the crossing, while right predictions
            // cover the points after it. Both sequences follow the same points in the same order.
            var allPredictedYValues = allObservationsSortedByX.Select(x =>
                    Math.Exp(x.X <= candidateBreakPoint
                        ? leftRegressionLine.Evaluate(x.X)
                        : rightRegressionLine.Evaluate(x.X)));

            var allRealYValues = allObservationsSortedByX.Select(x => Math.Exp(x.Y));

            // The error is the squared difference in the original scale, because both values are
            // exponentiated back from logs.
            var error = allPredictedYValues
                .Zip(allRealYValues, (pred, real) => Math.Pow(pred - real, 2))
                .Sum();

            return (candidateBreakPoint, error);
        }

        /// <summary>
        ///     Obtains the upper and lower bound around the vertex: [break point; break point + delta], then constructs a line
        ///     through the upper and lower bound and gets the intersection with zero to find the break point.
        /// </summary>
        /// <param name="observations">
        ///     The observations to use to calculate a break point from by calculating the minimum error
        ///     for candidate break points.
        /// </param>
        /// <returns>Returns the candidate break point with the minimum error, returns NaN if the list is empty.</returns>
        private static double FindBackUpEstimatedHockeyStickBreakPoint(IEnumerable<PointD> observations)
        {
            var logObservationsList = observations.Where(p => p.Y > 0).OrderBy(p => p.X).Select(p => new PointD(p.X, Math.Log(p.Y))).ToList();

            var distinctTimeValues = logObservationsList.Select(p => p.X).Distinct().ToList();

            if (!distinctTimeValues.Any()) return double.NaN;

            if (distinctTimeValues.Count < 5)
                return (distinctTimeValues.Max() + distinctTimeValues.Min()) / 2.0;

            var candidateBreakPoints = CalculateCandidateBreakPointErrorScores(logObservationsList);

            // Each score is the vertical gap between the two lines at that time, and the smallest
            // absolute gap is closest to a crossing.
            var bestError = candidateBreakPoints.Min(x => Math.Abs(x.Value));

            var observationTimeWithBestError = candidateBreakPoints.First(x => Math.Abs(x.Value) == bestError).Key;

            // LastOrDefault returns 0 when nothing is earlier. The lookup then fails unless 0
            // happens to be a scored time.
            var pointBeforeZero = distinctTimeValues.LastOrDefault(x => x < observationTimeWithBestError);

            var pointAfterZero = distinctTimeValues.FirstOrDefault(x => x > observationTimeWithBestError);

            // A sign change between adjacent scores brackets a zero, which is found by linear
            // interpolation. For scores -1 at t=2 and 1 at t=4, this gives 3.
            if (candidateBreakPoints.TryGetValue(pointBeforeZero, out var pointBeforeZeroError) &&
                HaveOppositeSigns(pointBeforeZeroError,
                    candidateBreakPoints[observationTimeWithBestError]))
            {
                var zeroLine =
                    new LinearRegressionLine(new List<PointD>
                    {
                        new PointD(pointBeforeZero, pointBeforeZeroError),
                        new PointD(observationTimeWithBestError,
                            candidateBreakPoints[observationTimeWithBestError])
                    });

                return Math.Round(zeroLine.InverseEvaluate(0), 2);
            }

            // Without a sign change on either side, the best scored time itself is returned.
            if (!candidateBreakPoints.TryGetValue(pointAfterZero, out var pointAfterZeroError) ||
                !HaveOppositeSigns(pointAfterZeroError,
                    candidateBreakPoints[observationTimeWithBestError])) return Math.Round(observationTimeWithBestError, 2);
            {
                var zeroLine =
                    new LinearRegressionLine(new List<PointD>
                    {
                        new PointD(observationTimeWithBestError,
                            candidateBreakPoints[observationTimeWithBestError]),
                        new PointD(pointAfterZero, pointAfterZeroError)
                    });

                return Math.Round(zeroLine.InverseEvaluate(0), 2);
            }
        }

        /// <summary>
        ///     Calculates, for each candidate break point, the difference at that point between the regression lines fitted to
        ///     the observations before it and from it onwards. Will take into account duplicate observations.
        /// </summary>
        /// <param name="logObservationsList">
        ///     A list of all the observations calculate the error from using all the observations log
        ///     transformed y values.
        /// </param>
        /// <returns>
        ///     Returns a dictionary of the candidate break point mapped to its error
        /// </returns>
        private static Dictionary<double, double> CalculateCandidateBreakPointErrorScores(
            IEnumerable<PointD> logObservationsList)
        {
            var logObservationsListAsList = logObservationsList as IList<PointD> ?? logObservationsList.ToList();


            var observationTimes = logObservationsListAsList.Select(p => p.X).Distinct().ToList();

            var candidateBreakPointErrorScores = new Dictionary<double, double>();

            // Scoring starts at the third time so the left fit has at least two distinct times. It
            // stops before the last time so the right fit keeps at least two.
            for (var i = 2; i < observationTimes.Count - 1; i++)
            {
                var candidateBreakPoint = observationTimes[i];

                var leftRegressionLine =
                    new LinearRegressionLine(
                        logObservationsListAsList.Where(p => p.X < candidateBreakPoint));

                var rightRegressionLine =
                    new LinearRegressionLine(logObservationsListAsList.Where(p =>
                        p.X >= candidateBreakPoint));

                var error = rightRegressionLine.Evaluate(candidateBreakPoint) -
                            leftRegressionLine.Evaluate(candidateBreakPoint);

                candidateBreakPointErrorScores.Add(candidateBreakPoint, error);
            }

            return candidateBreakPointErrorScores;
        }

        private static bool HaveOppositeSigns(double x, double y)
        {
            // This is true only when one sign is 1 and the other is -1. A zero never counts as
            // opposite.
            return Math.Abs(Math.Sign(x) - Math.Sign(y)) == 2;
        }
    }
}
