namespace Com.Norritor.Cake.CakeApp.Model;

using System;

/// <summary>
/// The study's descriptive settings, written to the file header.
/// </summary>
public class StudyOptions
{
	public string Name { get; set; } = string.Empty;

	public string Description { get; set; } = string.Empty;

	public string MeasurementUnits { get; set; } = "%";

	public string TimeUnits { get; set; } = "days";

	public DecayTimeThreshold DecayTimeThreshold { get; set; } = DecayTimeThreshold.Threshold1000;

	/// <summary>
	/// The threshold in time units; decay times above it are reported as "&gt;N".
	/// </summary>
	public int DecayTimeThresholdAsInt => (int)this.DecayTimeThreshold;

	public string? SecurityClassifier { get; set; }

	public string Comments { get; set; } = string.Empty;

	public DateTime Date { get; set; } = DateTime.Today;

	public bool AdvancedReports { get; set; }

	public bool HydrolysisAqueousStudy { get; set; }

	public StudyMode StudyMode { get; set; } = StudyMode.Default;

	public IndividualChartOptions IndividualCharts { get; set; } = IndividualChartOptions.No;

	/// <summary>
	/// Copies every setting of source into this instance, which bindings may be holding.
	/// </summary>
	internal void CopyFrom(StudyOptions source)
	{
		this.Name = source.Name;
		this.Description = source.Description;
		this.MeasurementUnits = source.MeasurementUnits;
		this.TimeUnits = source.TimeUnits;
		this.DecayTimeThreshold = source.DecayTimeThreshold;
		this.SecurityClassifier = source.SecurityClassifier;
		this.Comments = source.Comments;
		this.Date = source.Date;
		this.AdvancedReports = source.AdvancedReports;
		this.HydrolysisAqueousStudy = source.HydrolysisAqueousStudy;
		this.StudyMode = source.StudyMode;
		this.IndividualCharts = source.IndividualCharts;
	}
}
