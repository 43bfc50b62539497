using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms.DataVisualization.Charting;

using Com.Norritor.Cake.CakeApp.Execution;
using Com.Norritor.Cake.CakeApp.UI;

namespace Com.Norritor.Cake.CakeApp.Model.Reports
{
    /// <summary>
    /// Builds report charts of observed against fitted values and of residuals from one FitResults.
    /// </summary>
    public class ChartGenerator
    {
		public const int TwipsPerInch = 1440;
		public const int HmmPerInch = 2540;
		public const int TwipsPerCm = 567;
		/// <summary>
		/// One Chart is shared by all instances through a static field, so charts from separate
		/// calls are backed by the same control and are not safe to build concurrently.
		/// </summary>
		private static Chart chartObject = null; //just so we're not recreating this object

		private readonly DataModel model;
		private readonly FitResults results;
		public ChartGenerator(DataModel model, FitResults results) {
			this.model = model;
			this.results = results;
		}
		/// <summary>
		/// Output the Chart as an RTF string object. This is not currently used but is here in case.
		/// </summary>
		/// <param name="c">A Chart with at least one compartment with included Observed and Fit curves.</param>
		/// <returns>RTF representation of the given Chart c.</returns>
		public static string GetChartRtf(FitChart c) {
			MemoryStream stream = new MemoryStream();
			c.Chart.SaveImage(stream, ChartImageFormat.EmfDual);
			stream.Position = 0;
			// This treats Chart.Width as thousandths of an inch and scales it to 95%. For example,
			// 3000 gives 3 * 0.95 * 1440 = 4104 twips.
			int width = (int)((c.Chart.Width / 1000F) * 0.95 * TwipsPerInch);
			int height = (int)((c.Chart.Height / 1000F) * 0.95 * TwipsPerInch);;
			return ImageGenerator.GetImageRtf(stream, width, height);
		}
		/// <summary>
		/// Creates a selectable main fit chart that also contains all of the individual compartments fits provided in the class given.
		/// </summary>
		/// <returns>Item1: A FitChart with all observed and fit curves for all compartments contained in the FitResults class provided at construction of this class.
		/// Item2: A List of any compartments that have malformed observed data for scaled chart generation.
		/// </returns>
		public (FitChart mainChart, List<string> dataSkips) GetMainChart() {
			// Takes a copy of the keys because the private overload sorts the list in place.
			return GetMainChart(results.DataResults.Keys.ToList(), 6000, 4000, Enumerable.Empty<FitMetCurve>());
		}
		/// <summary>
		/// Creates a selectable main fit chart for only a single compartment requested. The name of the compartment is matched to the FitResult name case-insensitive
		/// </summary>
		/// <param name="name">Compartment name to keep from the FitResults given at construction of this class object.</param>
		/// <param name="curves">Met curves to add to the graph.</param>
		/// <returns>Item1: FitChart with only the observed and fit curve for the given compartment that matched the FitResult name.
		/// Item2: A List of any compartments that have malformed observed data for scaled chart generation.
		/// </returns>
		public (FitChart mainChart, List<string> dataSkips) GetMainChart(string name, ICollection<FitMetCurve> curves) {
			return GetMainChart(new List<string>(){name}, 3000, 2000, curves); //This width and height worked better to fill whole page
		}
		/// <summary>
		/// Creates a selectable residual chart that also contains all of the individual compartments fits provided in the class given.
		/// </summary>
		/// <returns>A FitChart with all residual curves for all compartments contained in the FitResults class provided at construction of this class.
		/// </returns>
		public FitChart GetResidualChart() {
			return GetResidualChart(results.DataResults.Keys.ToList(), 6000, 4000, Enumerable.Empty<FitMetCurve>());
		}
		/// <summary>
		/// Creates a selectable residual chart for only a single requested compartment. The name of the compartment is matched to the FitResult name case-insensitive
		/// </summary>
		/// <param name="name">Compartment name to keep from the FitResults given at construction of this class object.</param>
		/// <param name="curves">Met curves to add to the graph.</param>
		/// <returns>A FitChart with only the residual curve for the given compartment that matched the FitResult name.
		/// </returns>
		public FitChart GetResidualChart(string name, ICollection<FitMetCurve> curves) {
			return GetResidualChart(new List<string>(){name}, 3000, 2000, curves); //This width and height worked better to fill whole page
		}

		private static Chart GetChartObject() => chartObject ??= new Chart();

		private (FitChart mainChart, List<string> dataSkips) GetMainChart(List<string> compartments, int width, int height, IEnumerable<FitMetCurve> curves) {
			// Starts true and turns false for good after the first compartment whose met curve
			// reports a data skip.
			bool xUnscaledByUser = true;
			compartments.Sort(Compartment.NameSortComparer);
			FitChart newChart;
			// Water-sediment models use PiiFitChart, and all other models use FitChart.
			if (results.RootModelType is ModelType rootModelType && rootModelType.IsWaterSedimentStudyModel()) {
				PiiFitChart chart = new PiiFitChart(model, GetChartObject(), compartments, FitChartMode.ObservedAndFit, curves);
				chart.Chart.Width = width;
				chart.Chart.Height = height;
				newChart = chart;
			} else {
				FitChart chart = new FitChart(model, GetChartObject(), compartments, FitChartMode.ObservedAndFit, curves);
				chart.Chart.Width = width;
				chart.Chart.Height = height;
				newChart = chart;
			}
			FitCurveModel fitCurveModel = new FitCurveModel(this.results);
			List<string> dataSkips = new List<string>();
			foreach (string name in compartments) {
				// Series index 0 holds observed data and index 1 holds fitted data.
				newChart.SetSeries(name, 0, results.GetObserved(name));
				newChart.SetSeries(name, 1, results.GetFit(name));
				foreach (FitMetCurve curve in curves) {
					(List<PointD> data, bool dataSkip) = fitCurveModel.GetFitMetCurve(name, curve, xUnscaledByUser);
					newChart.SetMetCurve(curve, data);
					if (dataSkip){
						dataSkips.Add(name);
						xUnscaledByUser = false; //NAMING: Our user set the X axis values, so if all dataSkips were none then this should be true. Otherwise, we expect user to use scaled charts.
					}
				}
			}
			// Called after every series is set so that scaled elements reflect all the data.
			newChart.UpdateScaledElements();
			return (newChart, dataSkips);
		}
		private FitChart GetResidualChart(List<string> compartments, int width, int height, IEnumerable<FitMetCurve> curves) {
			// Sorts the list passed in by the caller.
			compartments.Sort(Compartment.NameSortComparer);
			FitChart newChart;
			if (results.RootModelType is ModelType rootModelType && rootModelType.IsWaterSedimentStudyModel()) {
				PiiFitChart chart = new PiiFitChart(model, GetChartObject(), compartments, FitChartMode.Residuals, curves);
				chart.Chart.Width = width;
				chart.Chart.Height = height;
				newChart = chart;
			} else {
				FitChart chart = new FitChart(model, GetChartObject(), compartments, FitChartMode.Residuals, curves);
				chart.Chart.Width = width;
				chart.Chart.Height = height;
				newChart = chart;
			}
			foreach (string name in compartments) {
				newChart.SetSeries(name, 0, results.GetResiduals(name));
			}
			newChart.UpdateScaledElements();
			return newChart;
		}
    }
}
