/*
 * Holds what a property panel shows: the selected model object, the chosen data set, fit and
 * water/sediment indices, and titles and lists derived from them and from the DataModel. Derived
 * lists are rebuilt from the model on every read, so the indices stored here only make sense
 * against the current AvailableDataSets and AvailableFits. Setting SelectedObject moves the
 * Selected flag and calls UpdateAll. Each index setter notifies only when the new value is not
 * Equals to the old one, which for a List means a different instance.
 */
using Com.Norritor.Cake.CakeApp.Model;
using System.Collections.Generic;
using System.Linq;
using Com.Norritor.Cake.CakeApp.UI;
using Com.Norritor.Cake.CakeApp.Utilities;

namespace Com.Norritor.Cake.CakeApp.DataBinding
{
    public class PropertyPanelBindings : BaseBindings
    {
        private readonly DataModel source;
                
        private IEnumerable<int> selectedDataSetIndices;
        private IEnumerable<int> selectedFitIndices;
        private IEnumerable<int> selectedWSSubcompartmentIndices;
        
        #nullable enable
        
        /// <summary>
        /// Null means nothing is selected; the derived properties then fall back to study-level
        /// values or return false or null.
        /// </summary>
        private IPropertyProvider? selectedObject;

        #nullable disable
        
        internal PropertyPanelBindings(DataModel source)
        {
            this.source = source;

            // Assigned through the setters so the LINQ queries below start from empty lists
            // instead of null.
            SelectedDataSetIndices = new List<int>();
            SelectedFitIndices = new List<int>();
            SelectedWSSubcompartmentIndices = new List<int>();
        }

        public IPropertyProvider SelectedObject
        {
            get => selectedObject;
            set
            {
                // Clearing the old object first keeps at most one object flagged Selected through
                // this binding; reassigning the same object clears and then sets its flag again.
                if (selectedObject != null)
                    selectedObject.Selected = false;

                selectedObject = value;

                if (selectedObject != null)
                    selectedObject.Selected = true;

                UpdateAll();
            }
        }

        public bool GraphVisible => selectedObject != null && selectedObject.GraphVisible;
        
        public bool ExtendedPropertiesVisible => selectedObject != null && selectedObject.ExtendedPropertiesVisible;
        
        public bool ParametersVisible => selectedObject != null && selectedObject.ParametersVisible;

        public IList<IList<PointD>> DisplaySeries => selectedObject?.DisplaySeries;

        /// <summary>
        /// Title is also the key used to look up DataResults in
        /// AvailableFitSequencesWithNoValidFit.
        /// </summary>
        public string Title => selectedObject == null ? source.StudyOptions.Name : selectedObject.Title;

        /// <summary>
        /// For example, an active object whose TypeText is "Fit" shows "Fit (Active)".
        /// </summary>
        public string TypeText =>
            selectedObject == null ? "Study" : $"{selectedObject.TypeText} ({(selectedObject.Active ? "Active)" : "Inactive)")}";

        public IList<IModelParamBinding> ParameterBindings => selectedObject?.ParameterBindings;

        public IList<string> AvailableDataSets => source.Data.Select(x => x.Name).ToList();

        public IEnumerable<int> SelectedDataSetIndices
        {
            get => selectedDataSetIndices;
            set
            {
                // Assigning a new list with the same contents still counts as a change and
                // notifies.
                if (!Equals(selectedDataSetIndices, value))
                {
                    selectedDataSetIndices = value;
                    NotifyPropertyChanged(nameof(SelectedDataSetIndices));
                    NotifyPropertyChanged(nameof(ViewingDataSheetText));
                }
            }
        }

        /// <summary>
        /// Keeps completed fits whose display name matches any selected data set, then expands each
        /// into one or more names. Every selected index must be in range for AvailableDataSets.
        /// </summary>
        public IList<string> AvailableFits =>
            source.CompletedFits
                .Where(x => SelectedDataSetIndices.Select(i => AvailableDataSets[i])
                    .Any(y => UIUtils.FitMatchesDataSet(x.DisplayName, y)))
                .SelectMany(GetFitNamesFromSequence)
                .ToList();

        private IEnumerable<string> GetFitNamesFromSequence(CompletedFitSequence completedFitSequence)
        {
            UniqueFitIdentifier fitIdentifier = new(completedFitSequence.DisplayName);

            var fitNames = new List<string>();

            // Names are added in the fixed order SFO, DFOP, IORE, for each type present as a step
            // name. Steps named SFO and IORE give "X - SFO" and "X - IORE". A sequence with none
            // of them adds nothing.
            if (fitIdentifier.IsNafta)
            {
                var modelTypes = new List<string> { "SFO", "DFOP", "IORE" };
                foreach (var modelType in modelTypes)
                {
                    if (completedFitSequence.Steps.Any(fr => fr.Name == modelType))
                    {
                        fitNames.Add($"{completedFitSequence.DisplayName} - {modelType}");
                    }
                }
                return fitNames;
            }

            fitNames.Add(completedFitSequence.DisplayName);

            return fitNames;
        }

        public IEnumerable<int> SelectedFitIndices
        {
            get => selectedFitIndices;
            set
            {
                if (!Equals(selectedFitIndices, value))
                {
                    selectedFitIndices = value;
                    NotifyPropertyChanged(nameof(SelectedFitIndices));
                }
            }
        }

        /// <summary>
        /// A fit counts as valid when some step has results under Title, or steps have both Title_W
        /// and Title_S, because &amp;&amp; binds tighter than ||. IndexOf gives the first position,
        /// so duplicate names share one index.
        /// </summary>
        public IEnumerable<int> AvailableFitSequencesWithNoValidFit =>
            AvailableFits
                .Where(fitName =>
                    !source.CompletedFits.Any(completedFitSequence =>
                        GetFitNamesFromSequence(completedFitSequence).Contains(fitName) &&
                        (completedFitSequence.Steps.Any(z => z.DataResults.ContainsKey(Title)) ||
                        completedFitSequence.Steps.Any(z => z.DataResults.ContainsKey($"{Title}_W")) &&
                        completedFitSequence.Steps.Any(z => z.DataResults.ContainsKey($"{Title}_S")))
                    )
                )
                .Select(x => AvailableFits.IndexOf(x));

        /// <summary>
        /// An out-of-range index yields null from ElementAtOrDefault, and that null is passed to
        /// UniqueFitIdentifier.
        /// </summary>
        public IDictionary<string, int> SelectedDataSetFitCount =>
            SelectedFitIndices
                .Select(x => new UniqueFitIdentifier(AvailableFits.ElementAtOrDefault(x)).DataSet)
                .GroupBy(i => i)
                .ToDictionary(x => x.Key, x => x.Count());

        public IEnumerable<int> SelectedWSSubcompartmentIndices
        {
            get => selectedWSSubcompartmentIndices;
            set
            {
                if (!Equals(selectedWSSubcompartmentIndices, value))
                {
                    selectedWSSubcompartmentIndices = value;
                    NotifyPropertyChanged(nameof(SelectedWSSubcompartmentIndices));
                }
            }
        }

        public IEnumerable<string> SelectedWSSubcompartmentItems
        {
            get
            {
                // Index 0 maps to Water, 1 to Sediment, 2 to Total, so [2, 0] gives Total, Water.
                var wsItems = new List<string> { "Water", "Sediment", "Total" };
                return SelectedWSSubcompartmentIndices.Select(i => wsItems[i]);
            }
        }

        public string ViewingDataSheetText
        {
            get
            {
                // For example, one selected data set named A gives "Viewing data sheet(s) A"; with
                // no selection it gives "(none)".
                var s = !SelectedDataSetIndices.Any()
                    ? "(none)"
                    : string.Join(", ", SelectedDataSetIndices.Select(x => AvailableDataSets[x]));

                return "Viewing data sheet(s) " + s;
            }
        }
    }
}
