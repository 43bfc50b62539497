/*
 * Supplies the property panel with what it shows for one compartment display. This covers fixed
 * visibility flags and type text, plus a title, key and active state taken from the compartment.
 * The selected state is passed through to the display, and each read of ParameterBindings builds a
 * new list. Chart series come from the data sets and subcompartments selected in the property
 * panel bindings. Each data set is matched by name against the data panel's source, and
 * concentrations are read under keys derived from the compartment name.
 */
using Com.Norritor.Cake.CakeApp.Model;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Collections.ObjectModel;
using Com.Norritor.Cake.CakeApp.UI.Controls;
namespace Com.Norritor.Cake.CakeApp.DataBinding
{
    class CompartmentDisplayPropertyProvider : IPropertyProvider
    {
        readonly CompartmentDisplay compartmentDisplay;
        readonly PropertyPanelBindings propertyPanelBindings;
        readonly DataPanelBindings dataPanelBindings;

        internal CompartmentDisplayPropertyProvider(CompartmentDisplay compartmentDisplay, PropertyPanelBindings propertyPanelBindings, DataPanelBindings dataPanelBindings)
        {
            this.compartmentDisplay = compartmentDisplay;
            this.propertyPanelBindings = propertyPanelBindings;
            this.dataPanelBindings = dataPanelBindings;
        }

        /// <summary>
        /// Returns null when no data set ends up selected. Otherwise it returns a list of point
        /// series, all rebuilt from the current selections on every read.
        /// </summary>
        public IList<IList<PointD>> DisplaySeries
        {
            get
            {
                List<int> sIndices = propertyPanelBindings.SelectedDataSetIndices.ToList();

                List<DataSet> selectedDataSets;
                // If the selected indices include -1, no data set is used at all, even when other
                // indices are also present.
                if (!sIndices.Contains(-1))
                {
                    // Indices are turned into names through AvailableDataSets, and data sets are
                    // then matched by Name, so several source data sets sharing a selected name
                    // are all included.
                    IEnumerable<string> selectedNames = sIndices.Select(i => propertyPanelBindings.AvailableDataSets[i]);
                    selectedDataSets = dataPanelBindings.Source.Data
                        .Where(x => selectedNames.Contains(x.Name)).ToList();
                }
                else
                {
                    selectedDataSets = new List<DataSet>();
                }

                // Both an index list containing -1 and names matching nothing in the source end
                // here, giving null rather than an empty list.
                if (!selectedDataSets.Any())
                {
                    return null;
                }


                IEnumerable<string> selectedSubcompartments = propertyPanelBindings.SelectedWSSubcompartmentItems;
                List<string> keys = new List<string>();
                // With no subcompartment selected, the compartment name itself is the key. For
                // compartment "A" with Water and Sediment selected, the keys are "A_W" and "A_S".
                // With only "Total" selected, there are no keys, so each data set yields just the
                // total series.
                if (!selectedSubcompartments.Any()) keys.Add(compartmentDisplay.Compartment.Name);
                else
                {
                    if (selectedSubcompartments.Contains("Water")) keys.Add(compartmentDisplay.Compartment.Name + "_W");
                    if (selectedSubcompartments.Contains("Sediment")) keys.Add(compartmentDisplay.Compartment.Name + "_S");
                }

                // Series are ordered per data set: one per key in key order, then the total if
                // selected. A series with no valid points is still added, so each data set
                // contributes the same number of series.
                List<IList<PointD>> displaySeries = new List<IList<PointD>>();
                foreach (DataSet dataSet in selectedDataSets)
                {
                    foreach (string key in keys)
                    {
                        List<PointD> displayList = new List<PointD>();
                        foreach (var datum in dataSet.Data)
                        {
                            // Points with a NaN time, a missing key or a NaN concentration are
                            // skipped. Kept points stay in the data set's order and are not
                            // sorted.
                            if (!double.IsNaN(datum.Time) && datum.Concentrations.TryGetValue(key, out double value) && !double.IsNaN(value))
                            {
                                displayList.Add(new PointD(datum.Time, value));
                            }
                        }
                        displaySeries.Add(displayList);
                    }
                    if (selectedSubcompartments.Contains("Total"))
                    {
                        // Observations are grouped by time, and the non-NaN water and sediment
                        // values in each group are averaged separately. Times lacking either value
                        // are dropped, and each remaining point is their sum, ordered by time. For
                        // example, at t=1 with waters 2 and 4 and sediment 1, the point is (1,
                        // 3+1=4).
                        List<PointD> totalList = dataSet.Data.Where(obs => !double.IsNaN(obs.Time))
                            .Select(obs =>
                            {
                                double waterValue = obs.Concentrations.TryGetValue(compartmentDisplay.Compartment.Name + "_W", out double v) ? v : double.NaN;
                                double sedimentValue = obs.Concentrations.TryGetValue(compartmentDisplay.Compartment.Name + "_S", out double v2) ? v2 : double.NaN;

                                return new { obs.Time, Water = waterValue, Sediment = sedimentValue };
                            })
                            .GroupBy(x => x.Time)
                            .Select(g => new
                            {
                                Time = g.Key,
                                Water = g.Where(x => !double.IsNaN(x.Water)).Select(x => x.Water).DefaultIfEmpty(double.NaN).Average(),
                                Sediment = g.Where(x => !double.IsNaN(x.Sediment)).Select(x => x.Sediment).DefaultIfEmpty(double.NaN).Average()
                            })
                            .Where(x => !double.IsNaN(x.Water) && !double.IsNaN(x.Sediment))
                            .OrderBy(x => x.Time)
                            .Select(x => new PointD(x.Time, x.Water + x.Sediment))
                            .ToList();

                        displaySeries.Add(totalList);
                    }
                }

                return displaySeries;
            }
        }

        public bool ExtendedPropertiesVisible
        {
            get
            {
                return false;
            }
        }

        public bool ParametersVisible
        {
            get
            {
                return true;
            }
        }

        public bool GraphVisible
        {
            get
            {
                return true;
            }
        }

        public string TypeText
        {
            get
            {
                return "Compartment";
            }
        }

        public string Title => compartmentDisplay.Compartment.ExportedName;

        public string Key => compartmentDisplay.Compartment.Name;

        public bool Active => compartmentDisplay.Active;

        /// <summary>
        /// Writes go straight to the compartment display, so selection is shared with it.
        /// </summary>
        public bool Selected
        {
            get
            {
                return compartmentDisplay.Selected;
            }
            set
            {
                compartmentDisplay.Selected = value;
            }
        }

        public IList<IModelParamBinding> ParameterBindings
        {
            get
            {
                // A new collection is built on every get, so changes made to a returned list are
                // not seen by later reads.
                return new ObservableCollection<IModelParamBinding>(ModelParamBinding.GetBindingList(compartmentDisplay.Compartment, null));
            }
        }
    }
}
