/*
 * Draws observed data and fitted curves for the compartment selected in a property panel, and
 * rebuilds the chart whenever the panel's display series change. UpdateChart resolves the selected
 * data sets and subcompartment names, gathers matching completed fits and keeps only the fits the
 * user picked. It then adds fit lines before observed point series, because each group takes its
 * series indices from the chart's current count. A shared color map, keyed by data set name plus a
 * compartment suffix in water-sediment mode, ties each fit line to its observations. When nothing
 * can be plotted, the series are cleared, a message title is shown and IsBlankChart becomes true.
 */
using System.Collections;
using System.ComponentModel;

using Com.Norritor.Cake.CakeApp.Model;
using Com.Norritor.Cake.CakeApp.Execution;
using Com.Norritor.Cake.CakeApp.UI;
using Com.Norritor.Cake.CakeApp.Utilities;

using Series = System.Windows.Forms.DataVisualization.Charting.Series;
using Title = System.Windows.Forms.DataVisualization.Charting.Title;
using ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType;
using CmptNames = Com.Norritor.Cake.CakeApp.Utilities.CompartmentNames;
using CultureInfo = System.Globalization.CultureInfo;
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;
using System;

namespace Com.Norritor.Cake.CakeApp.DataBinding
{
    internal class PropertyPanelChart : FitChart
    {
        private readonly PropertyPanelBindings bindings;

        private readonly DataPanelBindings dataBindings;

        /// <summary>
        /// Observed series copied from the bindings before each rebuild. AddObservationsToChart
        /// reads them as one series per selected data set, or one per data set and selected
        /// water-sediment item.
        /// </summary>
        private IList<IList<PointD>> displaySeries;

        private bool isBlankChart;

        /// <summary>
        /// The chart plots one compartment at a time, so the base chart gets a single placeholder
        /// compartment: SetSeries then addresses series by absolute index. The chart is rebuilt
        /// whenever the panel bindings announce new display series or refresh everything.
        /// </summary>
        public PropertyPanelChart(DataModel model, System.Windows.Forms.DataVisualization.Charting.Chart chart,
            PropertyPanelBindings bindings, DataPanelBindings dataBindings, IEnumerable<FitMetCurve> curves)
            : base(model, chart, new List<string> { Compartment.ParentName }, FitChartMode.ObservedAndFit, curves)
        {
            this.bindings = bindings;
            this.dataBindings = dataBindings;

            // A null property name is treated like a full refresh, so both it and a DisplaySeries
            // change copy the new series and rebuild the chart.
            bindings.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == null || e.PropertyName == nameof(PropertyPanelBindings.DisplaySeries))
                {
                    displaySeries = bindings.DisplaySeries;
                    UpdateChart();
                }
            };
        }

        /// <summary>
        /// Set true by ClearChart and false at the start of each rebuild. Every set is announced
        /// through the panel bindings.
        /// </summary>
        public bool IsBlankChart
        {
            get => isBlankChart;
            set
            {
                isBlankChart = value;
                bindings?.NotifyPropertyChanged(nameof(IsBlankChart));
            }
        }

        /// <summary>
        /// Keeps completed fit sequences whose display name matches the data set and that have at
        /// least one step with results for the compartment. It then flattens each sequence into
        /// named entries through GetDictOfFitsForSequence.
        /// </summary>
        private Dictionary<string, FitResults> FindFits(
            string compartmentName, DataSet dataSet) =>
                Model.CompletedFits
                    .Where(x => UIUtils.FitMatchesDataSet(x.DisplayName, dataSet.Name)
                        && x.Steps.Any(y => y.DataResults.ContainsKey(compartmentName)))
                    .SelectMany(x => GetDictOfFitsForSequence(x, compartmentName))
                    .ToDictionary(pair => pair.Key, pair => pair.Value);

        private static Dictionary<string, FitResults> GetDictOfFitsForSequence(CompletedFitSequence completedFitSequence, string compartmentName)
        {
            UniqueFitIdentifier uniqueFitIdentifier = new UniqueFitIdentifier(completedFitSequence.DisplayName);
            // A NAFTA sequence yields three entries, one per step name, each being the last step
            // with that name that holds results for the compartment. A missing step gives a null
            // value, which AddFitsToChart skips.
            if (uniqueFitIdentifier.IsNafta)
            {
                return new Dictionary<string, FitResults>
                {
                    {
                        $"{completedFitSequence.DisplayName} - SFO",
                        completedFitSequence.Steps.LastOrDefault(fr => fr.DataResults.ContainsKey(compartmentName) & fr.Name=="SFO")
                    },
                    {
                        $"{completedFitSequence.DisplayName} - DFOP",
                        completedFitSequence.Steps.LastOrDefault(fr => fr.DataResults.ContainsKey(compartmentName) & fr.Name=="DFOP")
                    },
                    {
                        $"{completedFitSequence.DisplayName} - IORE",
                        completedFitSequence.Steps.LastOrDefault(fr => fr.DataResults.ContainsKey(compartmentName) & fr.Name=="IORE")
                    }
                };
            }else
            return new Dictionary<string, FitResults>
                {
                    { completedFitSequence.DisplayName, completedFitSequence.Steps.LastOrDefault(fr => fr.DataResults.ContainsKey(compartmentName))}
                };
        }

        private void UpdateChart()
        {
        // Reset first so a previous no-data state does not linger. Every early exit below goes
        // through ClearChart, which sets it back to true.
        IsBlankChart = false;
            // Remove existing titles in case of "No Data" message
            Chart.Titles.Clear();
            CompartmentDisplayPropertyProvider provider = bindings.SelectedObject as CompartmentDisplayPropertyProvider;
            string compartmentName = provider?.Key;

            // compartment selected in tree
            List<string> subcompartmentNames = new List<string>();
            List<int> selectedDataSetIndices = bindings.SelectedDataSetIndices.ToList();
            // A -1 among the selected indices ends the rebuild with the no-data message before any
            // data sets are resolved.
            if (selectedDataSetIndices.Contains(-1))
            {
                ClearChart();
                return;
            }
            // Selected indices are turned into names through AvailableDataSets, and the source
            // data sets with those names are kept in source order.
            List<DataSet> selectedDataSets = dataBindings.Source.Data.
                Where(x => selectedDataSetIndices
                .Select(i => bindings.AvailableDataSets[i])
                .Contains(x.Name)).ToList();

            if (provider == null || !selectedDataSets.Any())
            {
                ClearChart();
                return;
            }
            // Default (soil) mode plots the bare compartment. Each ticked water-sediment item adds a
            // suffixed name, so "Parent" with Water and Total selected gives "Parent_W" and
            // "Parent_Total".
            if (Model.StudyOptions.StudyMode == StudyMode.Default)
            {
                subcompartmentNames.Add(compartmentName);
            }
            if (bindings.SelectedWSSubcompartmentItems.Contains("Water"))
            {
                subcompartmentNames.Add($"{compartmentName}_W");
            }
            if (bindings.SelectedWSSubcompartmentItems.Contains("Sediment"))
            {
                subcompartmentNames.Add($"{compartmentName}_S");
            }
            if (bindings.SelectedWSSubcompartmentItems.Contains("Total"))
            {
                subcompartmentNames.Add($"{compartmentName}_Total");
            }



            Dictionary<string, FitResults> selectedDataSetFits = new Dictionary<string, FitResults>();
            // Fits are collected per subcompartment and merged by key. When two subcompartments
            // yield the same key, the entry found first is kept.
            foreach (string subcompartment in subcompartmentNames)
            {
                Dictionary<string, FitResults> distinctFits = selectedDataSets.SelectMany(dataSet => FindFits(subcompartment, dataSet))
                    .ToDictionary(pair => pair.Key, pair => pair.Value);

                
                foreach (var kvp in distinctFits)
                {
                    if (!selectedDataSetFits.ContainsKey(kvp.Key))
                    {
                        selectedDataSetFits.Add(kvp.Key, kvp.Value);
                    }
                }
            }
            IEnumerable<int> selectedFitIndices = bindings.SelectedFitIndices;
            // Only fits whose key is the AvailableFits entry at a selected index are kept. An
            // index past the end yields null there and matches no key.
            List<KeyValuePair<string, FitResults>> selectedFits = selectedDataSetFits
                .Where(x => selectedFitIndices.Select(i => bindings.AvailableFits.ElementAtOrDefault(i)).Contains(x.Key))
                .ToList();


            Dictionary<string, Color> plotColors = GetPlotColorMap();

            // Fit series go in first for every subcompartment and observations are appended after
            // them, so each adding method takes its starting index from the current series count.
            Chart.Series.Clear();
            foreach (string subcompartment in subcompartmentNames)
            {
                AddFitsToChart(plotColors, selectedFits, subcompartment);
            }

            
            AddObservationsToChart(plotColors);
        }


        private void AddObservationsToChart(Dictionary<string, Color> plotColors)
        {
            // With no observed series, the chart is cleared, which also removes the fit lines just
            // added.
            if (!displaySeries.Any())
            {
                ClearChart();
                return;
            }

            bool noDataPresent = true;
            int observedSeriesOffset = Chart.Series.Count;
            int i = 0;
            foreach (IList<PointD> observationSeries in displaySeries)
            {
                // Observed series are grouped by data set, with one series per selected
                // water-sediment item. With two items selected, i = 3 gives datasetIndex 1 and
                // position 3 - 2 = 1, which is the second selected item of the second data set.
                int numberOfWSSubpointsPerDataset = bindings.SelectedWSSubcompartmentIndices.Any() ? bindings.SelectedWSSubcompartmentIndices.Count() : 1;
                int datasetIndex = (int)Math.Floor((double)i / (double)numberOfWSSubpointsPerDataset);
                string selectedData = dataBindings.Source.Data[bindings.SelectedDataSetIndices.ElementAt(datasetIndex)].Name;
                string wsSubpoint = string.Empty;
                if (bindings.SelectedWSSubcompartmentIndices.Any())
                {
                    List<string> wsSubcompartmentNames = new List<string>();
                    string compartmentName = (bindings.SelectedObject as CompartmentDisplayPropertyProvider)?.Key;
                    // The leading space makes the series name, such as "A Parent_W", match the
                    // color keys built by GetPlotColorMap.
                    wsSubcompartmentNames.Add($" {compartmentName}_W");
                    wsSubcompartmentNames.Add($" {compartmentName}_S");
                    wsSubcompartmentNames.Add($" {compartmentName}_Total");

                    int sourceIndex = bindings.SelectedWSSubcompartmentIndices.ElementAt(i - (numberOfWSSubpointsPerDataset * datasetIndex));
                    wsSubpoint = wsSubcompartmentNames[sourceIndex];
                }
                string observedSeriesName = $"{selectedData}{wsSubpoint}";
                Series observedSeries = Chart.Series.Add($"Observed {observedSeriesName}");
                observedSeries.ChartType = ChartType.Point;
                observedSeries.Color = plotColors[observedSeriesName];
                // Observed series come after the fit series, so the index is offset by the count
                // taken before the loop.
                var index = i + observedSeriesOffset;
                SetSeries(Compartments[0], index, (List<PointD>)observationSeries);
                Chart.Series[index].LegendText = observedSeriesName;
                i++;
                // Empty series stay on the chart but are hidden from the legend. If every series
                // is empty, the whole chart is cleared after the loop.
                if (!observationSeries.Any())
                {
                    Chart.Series[index].IsVisibleInLegend = false;
                }

                noDataPresent &= !observationSeries.Any();
            }

            if (noDataPresent)
            {
                ClearChart();
            }
        }

        private void AddFitsToChart(Dictionary<string, Color> plotColors, List<KeyValuePair<string, FitResults>> selectedFits, string compartmentName)
        {
            // Called once per subcompartment, so indices continue after the series added by
            // earlier calls.
            int fitSeriesOffset = Chart.Series.Count;
            int seriesCount = 0;

            List<Color> usedColors = new List<Color>();

            foreach (KeyValuePair<string, FitResults> folderNamePair in selectedFits)
            {
                
                FitResults fitResults = folderNamePair.Value;
                // Null entries come from NAFTA sequences that lack one of the named model steps.
                if (fitResults == null)
                {
                    continue;
                }
                string folderName = folderNamePair.Key;

                List<PointD> selectedFit = fitResults.GetFit(compartmentName);
                UniqueFitIdentifier uniqueFitIdentifier = new UniqueFitIdentifier(folderName);

                Series fitSeries = Model.StudyOptions.StudyMode == StudyMode.Default ?
                    Chart.Series.Add($"Fit {uniqueFitIdentifier.FitName}") :
                    Chart.Series.Add($"Fit {uniqueFitIdentifier.FitName} {compartmentName}");

                fitSeries.ChartType = ChartType.Line;
                // In water-sediment mode the color key is the data set plus compartment name, such
                // as "A Parent_W", matching the keys built for the selected compartment.
                string fitIndex = Model.StudyOptions.StudyMode == StudyMode.Default ?
                    uniqueFitIdentifier.DataSet :
                    uniqueFitIdentifier.DataSet+" "+compartmentName;
                fitSeries.Color = plotColors[fitIndex];
                // usedColors holds base colors, so the count is the number of earlier fits in this
                // call that shared this fit's base color.
                int numberOfOccurrences = usedColors.Count(x => x == fitSeries.Color);
                fitSeries.Color = AdjustColorByNumber(fitSeries.Color, numberOfOccurrences);
                usedColors.Add(plotColors[fitIndex]);
                int index = seriesCount + fitSeriesOffset;
                SetSeries(Compartments[0], index, selectedFit);
                Chart.Series[index].IsVisibleInLegend = true;
                seriesCount++;
            }
        }

        /// <summary>
        /// Removes all series, adds a message title that UpdateChart clears on its next run, and
        /// flags the chart as blank.
        /// </summary>
        private void ClearChart()
        {
            Chart.Series.Clear();
            Title textTitle = new Title
            {
                Font = new Font(FontName, 12, FontStyle.Regular),
                Text = "No Data Available In Current Selection."
            };
            Chart.Titles.Add(textTitle);
            IsBlankChart = true;
        }

        /// <summary>
        /// Maps each selected data set name to a color by its position in the list. In
        /// water-sediment mode each data set adds four keys. Data set "A" with compartment "Parent"
        /// gives "A", "A Parent_W", "A Parent_S" and "A Parent_Total" at positions 0 to 3.
        /// </summary>
        private Dictionary<string, Color> GetPlotColorMap()
        {
            List<string> dataList = bindings.SelectedDataSetIndices
                .Select(x => bindings.AvailableDataSets.ElementAt(x)).ToList();
            if (this.Model.StudyOptions.StudyMode == StudyMode.WaterSediment)
            {
                string compartmentName = (bindings.SelectedObject as CompartmentDisplayPropertyProvider)?.Key;
                List<string> wsDataList = new List<string>();
                foreach (string data in dataList)
                {
                    wsDataList.Add(data);
                    wsDataList.Add($"{data} {compartmentName}_W");
                    wsDataList.Add($"{data} {compartmentName}_S");
                    wsDataList.Add($"{data} {compartmentName}_Total");
                }
                return wsDataList.ToDictionary(x => x, x => WSPlotColors[wsDataList.IndexOf(x)]);
            }
            return dataList.ToDictionary(x => x, x => DefaultPlotColors[dataList.IndexOf(x)]);
        }

        /// <summary>
        /// A new list is built on each access. GetPlotColorMap picks from it by key position.
        /// </summary>
        private static List<Color> DefaultPlotColors =>
            new List<Color>
            {
                Color.Navy,
                Color.Red,
                Color.FromArgb(30, 90, 40),
                Color.FromArgb (128, 75, 24)
            };

        private static List<Color> WSPlotColors =>
            new List<Color>
            {
                Color.White,
                Color.FromArgb(0, 117, 220),
                Color.FromArgb(150, 75, 0),
                Color.Black
            };

        /// <summary>
        /// A count of 0 keeps the color, and 1 and 2 lighten it by the given factor through
        /// ControlPaint.Light. Any higher count returns black.
        /// </summary>
        private static Color AdjustColorByNumber(
            Color color, int numberAlreadyPlotted)
        {
            switch(numberAlreadyPlotted)
            {
                case 0: 
                    return color;
                case 1:
                    return ControlPaint.Light(color, 0.8f);
                case 2:
                    return ControlPaint.Light(color, 1.2f);
                default: 
                        return Color.Black;
            }
        }
    }
}
