/*
 * Drives a Windows Forms chart that plots kinetic fits. Depending on Mode it shows observation and
 * fit series per compartment, or residual series, plus optional dashed reference curves. The
 * constructor styles the chart and then assigns Compartments, whose setter rebuilds every series
 * in a fixed order. SetSeries and PrimarySeries find series by that position, while SetMetCurve
 * finds reference curves by their tag. UpdateScaledElements resizes fonts, lines and markers to
 * the chart's current height.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms.DataVisualization.Charting;
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.UI;

public class FitChart
{
	public const string FontName = "Segoe UI";
	public const int MarkerScale = 5;

	/// <summary>
	/// Keyed by compartment name; the Compartments setter uses Maroon for any name not listed here.
	/// </summary>
	public static readonly Dictionary<string, Color> ColourCycle = new Dictionary<string, Color>
	{
		{ "Parent", Color.FromArgb(0, 117, 220) },
		{ "A1", Color.FromArgb(255, 0, 16) },
		{ "A2", Color.FromArgb(255, 164, 5) },
		{ "A3", Color.FromArgb(255, 80, 5) },
		{ "A4", Color.FromArgb(255, 168, 187) },
		{ "B1", Color.FromArgb(43, 206, 72) },
		{ "B2", Color.FromArgb(143, 124, 0) },
		{ "B3", Color.FromArgb(0, 92, 49) },
		{ "B4", Color.FromArgb(148, 255, 181) },
		{ "C1", Color.FromArgb(194, 0, 136) },
		{ "C2", Color.FromArgb(116, 10, 255) },
		{ "C3", Color.FromArgb(153, 0, 0) },
		{ "C4", Color.FromArgb(240, 163, 255) },
		{ "D1", Color.FromArgb(255, 225, 0) },
		{ "D2", Color.FromArgb(128, 128, 128) },
		{ "D3", Color.FromArgb(0, 153, 143) },
		{ "D4", Color.FromArgb(255, 204, 153) }
	};

	/// <summary>
	/// Indexed by the numeric value of Mode. Each entry must equal the number of series the
	/// Compartments setter adds per compartment, which is two in ObservedAndFit and one in
	/// Residuals.
	/// </summary>
	private static readonly int[] SeriesPerCompartment = new[] { 2, 1 };
	private List<string> compartments;

	public DataModel Model { get; }

	/// <summary>
	/// Chart, Model, Mode and Curves are stored and the "Main" chart area is created before
	/// Compartments is assigned, because its setter reads all of them.
	/// </summary>
	public FitChart(DataModel model, System.Windows.Forms.DataVisualization.Charting.Chart c, List<string> compartments, FitChartMode mode, IEnumerable<FitMetCurve> curves)
	{
		this.Chart = c;
		this.Model = model;
		this.Mode = mode;
		this.Curves = curves;

		// Set up the chart
		c.ChartAreas.Clear();
		ChartArea ca = c.ChartAreas.Add("Main");
		ca.BackColor = Color.Transparent;
		ca.AxisX.MajorGrid.Enabled = false;
		ca.AxisY.MajorGrid.Enabled = false;
		ca.AxisX.TitleAlignment = StringAlignment.Far;
		ca.AxisY.TitleAlignment = StringAlignment.Far;

		// Keeps the time axis starting at zero in both modes.
		ca.AxisX.Minimum = 0.0;

		c.Legends.Clear();
		Legend leg = c.Legends.Add("Key");
		leg.Docking = Docking.Bottom;
		leg.BackColor = Color.Transparent;

		c.BackColor = Color.Transparent;

		// Fit line legend fix
		c.PostPaint += (s, e) =>
		{
			// draw a line in the legend in cells pointed by DataPoints designated as Line
			if (e.ChartElement is LegendCell { CellType: LegendCellType.SeriesSymbol } cell)
			{
				Series series = c.Series[cell.LegendItem.SeriesName];
				if (series.ChartType == SeriesChartType.Spline)
				{
					Pen pen = new Pen(series.Color, series.BorderWidth);
					// Spline series get a horizontal line across the middle 80% of their legend
					// symbol cell, at half its height. The positions are relative, so
					// GetAbsolutePoint converts them before drawing.
					PointF pointFrom = new PointF(e.Position.X + (e.Position.Width * 0.1f), e.Position.Y + (e.Position.Height / 2));
					PointF pointTo = new PointF(e.Position.Right - (e.Position.Width * 0.1f), e.Position.Y + (e.Position.Height / 2));
					e.ChartGraphics.Graphics.DrawLine(pen, e.ChartGraphics.GetAbsolutePoint(pointFrom), e.ChartGraphics.GetAbsolutePoint(pointTo));
					pen.Dispose();
				}
			}
		};

		this.Compartments = compartments;
	}

	public List<string> Compartments
	{
		get => this.compartments;
		// Clears every series and adds them again in this order: each compartment's series in list
		// order, then the reference curves. Any points set earlier are lost.
		protected set
		{
			this.compartments = value;

			// Set up series
			this.Chart.Series.Clear();
			ChartArea ca = this.Chart.ChartAreas[0];
			foreach (string compartment in value)
			{
				Color color = ColourCycle.TryGetValue(compartment, out Color cycle) ? cycle : Color.Maroon;

				switch (this.Mode)
				{
					case FitChartMode.ObservedAndFit:
						// With one compartment the series get generic names; with several they
						// take the compartment name, for example "A1" and "A1 Fit".
						Series obs = this.Chart.Series.Add((value.Count > 1) ? (compartment) : "Observations");
						obs.ChartType = SeriesChartType.Bubble;
						obs.Color = color;
						obs.MarkerSize = MarkerScale;

						Series fit = this.Chart.Series.Add((value.Count > 1) ? (compartment + " Fit") : "Fit");
						fit.ChartType = SeriesChartType.Spline;
						fit.Color = color;

						ca.AxisX.Title = $"Time ({this.Model.StudyOptions.TimeUnits})";
						ca.AxisY.Title = $"Concentration ({this.Model.StudyOptions.MeasurementUnits})";
						ca.AxisY.Minimum = 0;
						break;
					case FitChartMode.Residuals:
						Series res = this.Chart.Series.Add((value.Count > 1) ? (compartment) : "Residuals");
						res.ChartType = SeriesChartType.Bubble;
						res.Color = color;
						res.MarkerSize = MarkerScale;

						// The legend appears only when several residual series need telling apart.
						this.Chart.Legends[0].Enabled = value.Count > 1;

						ca.AxisX.Title = $"Time ({this.Model.StudyOptions.TimeUnits})";
						ca.AxisY.Title = $"Residual ({this.Model.StudyOptions.MeasurementUnits})";
						// Minimum NaN returns the Y axis to automatic scaling so that negative
						// residuals show, which undoes the zero minimum set in the other mode.
						ca.AxisY.Crossing = 0;
						ca.AxisY.Minimum = double.NaN;
						break;
				}
			}

			// These curves are added once, after every compartment's series, which SetSeries
			// counts by position.
			foreach (FitMetCurve curve in this.Curves)
			{
				switch (curve)
				{
					// Only these six curves get a series, and any other curve is skipped. The
					// series is named by GetDescription but tagged with DisplayCurveName, which is
					// what SetMetCurve matches on.
					case FitMetCurve.Lower95:
					case FitMetCurve.Upper95:
					case FitMetCurve.Tolerance:
					case FitMetCurve.DT1000_FFM1:
					case FitMetCurve.DT1000_FFM_DATA:
					case FitMetCurve.DT_DATA_FFM1:
					{
						Series metCurve = this.Chart.Series.Add(curve.GetDescription());
						metCurve.ChartType = SeriesChartType.Spline;
						metCurve.Color = curve.PlotColour();
						metCurve.MarkerSize = MarkerScale;
						metCurve.BorderWidth = 1;
						metCurve.MarkerStyle = MarkerStyle.None;
						metCurve.BorderDashStyle = ChartDashStyle.Dash;
						metCurve.Tag = curve.DisplayCurveName();
						break;
					}
				}
			}
		}
	}

	public List<PointD> PrimarySeries
	{
		// Series 0 is the first compartment's observations or residuals.
		get => this.Chart.Series[0].Points.Select(dp => new PointD(dp.XValue, dp.YValues[0])).ToList();
		protected set => DoSetSeries(this.Chart.Series[0], value);
	}

	public System.Windows.Forms.DataVisualization.Charting.Chart Chart { get; set; }

	public FitChartMode Mode { get; set; }

	private IEnumerable<FitMetCurve> Curves { get; }

	public void SetSeries(string compartment, int subIndex, List<PointD> points)
	{
		// Example: with compartments Parent and A1 in ObservedAndFit, SetSeries("A1", 1, pts)
		// targets series 1*2+1 = 3, which is "A1 Fit". A subIndex at or above the per-compartment
		// count would reach the next compartment's series.
		DoSetSeries(this.Chart.Series[(this.compartments.IndexOf(compartment) * SeriesPerCompartment[(int)this.Mode]) + subIndex], points);
	}

	public void SetMetCurve(FitMetCurve curve, List<PointD> points)
	{
		// An empty list removes the curve's series, and later calls for that curve then find
		// nothing until Compartments is set again.
		Series s = this.Chart.Series.SingleOrDefault(s => (s.Tag as string)?.Equals(curve.DisplayCurveName(), System.StringComparison.InvariantCulture) == true);
		if (s != null)
		{
			if (points.Count == 0)
			{
				this.Chart.Series.Remove(s);
			}
			else
			{
				DoSetSeries(s, points);
			}
		}
	}

	private static void DoSetSeries(Series s, List<PointD> points)
	{
		s.Points.Clear();
		// A null list only clears the series.
		points?.ForEach(point => { s.Points.AddXY(point.X, point.Y); });
	}

	public void UpdateScaledElements()
	{
		// Scales against a 400-pixel height. For example, a height of 600 gives 1.5: series fonts
		// of 12 pt, a border width of (int)2.4 = 2, markers of 9 and axis titles of 15 pt.
		float windowScale = this.Chart.Height / 400.0f;

		foreach (Series series in this.Chart.Series)
		{
			series.Font = new Font(FontName, 8.0f * windowScale);
			series.BorderWidth = (int)(1.6 * windowScale);
			series.MarkerSize = (int)(6 * windowScale);
		}

		foreach (Legend legend in this.Chart.Legends)
		{
			legend.Font = new Font(FontName, 8.0f * windowScale);
		}

		foreach (Axis axis in this.Chart.ChartAreas[0].Axes)
		{
			axis.TitleFont = new Font(FontName, 10.0f * windowScale);
			axis.LabelStyle.Font = new Font(FontName, 8.0f * windowScale);
			axis.LineWidth = (int)(2.0f * windowScale);
		}
	}
}
