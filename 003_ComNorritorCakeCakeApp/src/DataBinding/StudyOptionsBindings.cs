using Com.Norritor.Cake.CakeApp.Model;
using CmpNames = Com.Norritor.Cake.CakeApp.Utilities.CompartmentNames;

namespace Com.Norritor.Cake.CakeApp.DataBinding
{
    /// <summary>
    /// Provides a way to bind study options data to form controls.
    /// </summary>
    public class StudyOptionsBindings : BaseBindings
    {
        /// <summary>
        /// Study options source.
        /// </summary>
        public StudyOptions Source { get; set; }

        /// <summary>
        /// Creates a StudyOptionsBindings object with the given source.
        /// </summary>
        /// <param name="source">The source StudyOptions object.</param>
        public StudyOptionsBindings(StudyOptions source)
        {
            Source = source;
        }

        /// <summary>
        /// Security classification of report documents.
        /// </summary>
        public string SecurityClassifier
        {
            get => Source.SecurityClassifier;
            set
            {
                Source.SecurityClassifier = value;
                NotifyPropertyChanged(nameof(SecurityClassifier));
                Dirty();
            }
        }

        /// <summary>
        /// Whether or not to run the extra advanced reports.
        /// </summary>
        public bool AdvancedReports
        {
            get => Source.AdvancedReports;
            set
            {
                Source.AdvancedReports = value;
                NotifyPropertyChanged(nameof(AdvancedReports));
                Dirty();
            }
        }

        /// <summary>
        /// Flag that indicates that this study is an Hydrolysis - Aqueous study.
        /// </summary>
        public bool HydrolysisAqueousStudy
        {
            get => Source.HydrolysisAqueousStudy;
            set
            {
                Source.HydrolysisAqueousStudy = value;
                NotifyPropertyChanged(nameof(HydrolysisAqueousStudy));
                Dirty();
            }
        }

        /// <summary>
        /// Whether or not to create individual charts within reports.
        /// </summary>
        public IndividualChartOptions IndividualCharts
        {
            get => Source.IndividualCharts;
            set
            {
                Source.IndividualCharts = value;
                NotifyPropertyChanged(nameof(IndividualCharts));
                Dirty();
            }
        }

        /// <summary>
        /// Integer representation of IndividualCharts.
        /// </summary>
        public int IndividualChartsAsInt
        {
            get => (int)IndividualCharts;
            set => IndividualCharts = (IndividualChartOptions)value;
        }

        /// <summary>
        /// Threshold value to determine what are the Day Values for Decay report
        /// </summary>
        public DecayTimeThreshold DecayTimeThreshold
        {
            get => Source.DecayTimeThreshold;
            set
            {
                Source.DecayTimeThreshold = value;
                NotifyPropertyChanged(nameof(DecayTimeThreshold));
                Dirty();
            }
        }
    }
}
