/*
 * Connects the model's data sets and data groups to a tabbed data panel, with one tab page and one
 * DataSetBindings per data set. Adding, duplicating and removing data sets or groups updates the
 * model's data list, its data-set-to-group assignments and its group topologies along with the
 * tabs, then calls Dirty(). DataGroups is the list edited here, and after each group change in
 * this class it is copied back into Source.DataGroups so the two match. The fit runner's Running
 * flag is watched so tabs and multi-data-set buttons stop editing while a fit runs.
 */
using Com.Norritor.Cake.CakeApp.Model;
using Com.Norritor.Cake.CakeApp.UI;
using Com.Norritor.Cake.CakeApp.UI.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Com.Norritor.Cake.CakeApp.DataBinding
{
    public class DataPanelBindings : BaseBindings
    {
        private readonly FitRunnerBindings runnerBindings;
        private readonly IDataPanel dataPanel;
        private int selectedIndex;
        /// <summary>
        /// AddDataGroup uses this to insert each new group at its sorted position in DataGroups.
        /// </summary>
        private DataGroupComparer dataGroupComparer;

        internal DataPanelBindings(DataModel source, IDataPanel dataPanel, FitRunnerBindings runnerBindings)
        {
            Source = source;
            this.dataPanel = dataPanel;
            this.runnerBindings = runnerBindings;

            // The subscription lets Running changes reach every tab and Editable.
            runnerBindings.PropertyChanged += RunnerBindings_PropertyChanged;

            dataGroupComparer = new DataGroupComparer();

            // Wraps the model's groups as they are now; LoadDataGroups rebuilds this list after
            // the model's list has been replaced.
            DataGroups = new BindingList<DataGroup>(Source.DataGroups);
        }

        private void RunnerBindings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null property name means every property may have changed, so it is handled like a
            // Running change.
            if(e.PropertyName == nameof(FitRunnerBindings.Running) || e.PropertyName == null)
            {
                // Each tab's FitRunning reads the runner directly, so a change notification is all
                // it needs.
                foreach (var tab in dataPanel.DataTabPages.OfType<DataTabPage>())
                    tab.Bindings.NotifyPropertyChanged(nameof(DataSetBindings.FitRunning));
                NotifyPropertyChanged(nameof(Editable));
            }
        }
        internal DataModel Source { get; }

        // data groups
        public BindingList<DataGroup> DataGroups { get; set; }
        public DataGroup SelectedDataGroup { get; set; }
        public Dictionary<DataSet, DataGroup> DataGroupDictionary => Source.DataGroupAssignments;

        // observations
        public int DataSetCount => Source.Data.Count;
        public bool SeveralDataSets => DataSetCount > 1;
        /// <summary>
        /// RunnerBindings_PropertyChanged raises the notification for this when Running changes.
        /// </summary>
        public bool Editable => !runnerBindings.Running;
        public bool MultiDataSetButtonsEnabled => SeveralDataSets && Editable;

        public int SelectedIndex
        {
            get => selectedIndex;
            set
            {
                // Notifications fire only on a real change; RemoveCurrentDataSet sets the field to
                // -1 first to force them.
                if (value != selectedIndex)
                {
                    selectedIndex = value;
                    NotifyPropertyChanged(nameof(SelectedIndex));
                    // ViewingDataSheetText depends on the selected tab, so it is refreshed
                    // together with the index.
                    NotifyPropertyChanged(nameof(ViewingDataSheetText));
                }
            }
        }

        /// <summary>
        /// Pulls an out-of-range index back into range through the SelectedIndex setter, so reading
        /// this can raise change notifications; e.g. with 3 tabs and index 5 the selection becomes
        /// 2. Returns null when there are no tabs or the page isn't a DataTabPage.
        /// </summary>
        internal DataTabPage SelectedPage
        {
            get
            {
                if (dataPanel.DataTabPages.Count == 0)
                    return null;
                if (selectedIndex < 0)
                    SelectedIndex = 0;
                else if (selectedIndex >= dataPanel.DataTabPages.Count)
                    SelectedIndex = dataPanel.DataTabPages.Count - 1;
                return dataPanel.DataTabPages[SelectedIndex] as DataTabPage;
            }
        }

        /// <summary>
        /// Clamps the same way as SelectedPage, but on the local copy, so the selection is left
        /// unchanged.
        /// </summary>
        internal DataTabPage GetTabAtIndex(int index)
        {
            if (dataPanel.DataTabPages.Count == 0)
                return null;
            if (index < 0)
                index = 0;
            else if (index >= dataPanel.DataTabPages.Count)
                index = dataPanel.DataTabPages.Count - 1;
            return dataPanel.DataTabPages[index] as DataTabPage;
        }

        public string ViewingDataSheetText
        {
            get
            {
                // Reading SelectedPage here can move an out-of-range selection back into range.
                return "Viewing data sheet " + (SelectedPage == null ? "(none)" : SelectedPage.Bindings.Name);
            }
        }
        internal void LoadDataGroups()
        {
            DataGroups = new BindingList<DataGroup>(Source.DataGroups);
        }
        /// <summary>
        /// Makes a new empty data set in a group of its own. The group is assigned before
        /// AddDataSet runs, so AddDataSet finds the set already assigned and does not put it in
        /// SelectedDataGroup.
        /// </summary>
        internal void AddDataGroup()
        {
            var dataSet = new DataSet(Source);
            Source.Data.Add(dataSet);
            AddDataGroup([dataSet]);
            AddDataSet(dataSet);
        }
        public void AddDataGroup(IEnumerable<DataSet> dataSets)
        {
            // Taken before anything is added: only the very first group takes over the model's
            // DefaultTopology.
            var isFirstDataGroup = !DataGroups.Any();

            if (DataGroups.Count >= 5)
                throw new InvalidOperationException("There can be at most 5 data groups.");
            // Picks the lowest unused name from Group 1 to Group 5; e.g. with Group 1 and Group 3
            // present the new group is Group 2.
            var name = Enumerable.Range(1, 5).Select(x => $"Group {x}")
                .Where(x => !DataGroups.Select(y => y.DisplayName).Contains(x)).First();

            // Takes the first color scheme that no existing group uses.
            var colorScheme = DataGroupColorSchemes.ColorSchemes
                .Where(x => !DataGroups.Any(y => y.ColorScheme == x))
                .First();

            var dataGroup = new DataGroup(name, colorScheme);

            var topology = GetNewDataGroupTopology(isFirstDataGroup, dataSets);

            Source.DataGroupToTopologyDictionary.Add(dataGroup, topology);

            // Moves each given data set into the new group, replacing any earlier assignment.
            foreach (var dataSet in dataSets)
                Source.DataGroupAssignments[dataSet] = dataGroup;

            if (DataGroups.All(x => dataGroupComparer.Compare(dataGroup, x) > 0))
                DataGroups.Add(dataGroup);
            else
            {
                // The new group goes after every group that compares lower; e.g. if two existing
                // groups compare lower it is inserted at index 2, keeping the list sorted.
                var insertIndex = DataGroups.Count(x => dataGroupComparer.Compare(dataGroup, x) > 0);
                DataGroups.Insert(insertIndex, dataGroup);
            }
            // Moving data sets can leave their old group with no members; such groups and their
            // topologies are dropped before the list is copied back to the model.
            DeleteEmptyDataGroups();
            Source.DataGroups = DataGroups.ToList();
        }
        public void DeleteEmptyDataGroups()
        {
            // ToList takes a snapshot so groups can be removed from DataGroups inside the loop. A
            // group counts as empty when no assignment points to it.
            foreach (var dataGroup in DataGroups.Where(x => !Source.DataGroupAssignments.ContainsValue(x)).ToList())
            {
                DataGroups.Remove(dataGroup);
                Source.DataGroupToTopologyDictionary.Remove(dataGroup);
            }
            Source.DataGroups = DataGroups.ToList();
        }

        public void RemoveHiddenDataFromObservations()
        {
            foreach (var dataSet in Source.Data)
                RemoveHiddenDataFromObservations(dataSet);
        }

        /// <summary>
        /// Drops each concentration whose compartment key is not named in the flattened tree of the
        /// first parent compartment of the data set's topology, e.g. after the set's group changed
        /// to a topology without that compartment.
        /// </summary>
        private void RemoveHiddenDataFromObservations(DataSet dataSet)
        {
            var topology = Source.GetTopology(dataSet);

            foreach (var observation in dataSet.Data)
            {
                // Loops over a copy of the dictionary so entries can be removed from the original
                // during the loop.
                foreach (var compartment in new Dictionary<string, double>(observation.Concentrations).Keys)
                {
                    var compartments = topology.ParentCompartments[0].FlattenedTree.Select(x => x.Name);

                    if (!compartments.Contains(compartment))
                        observation.Concentrations.Remove(compartment);
                }
            }
        }
        /// <summary>
        /// Data sets of the removed group move to the first remaining group; if no group is left,
        /// all assignments are cleared. Concentrations the resulting topologies no longer contain
        /// are pruned at the end.
        /// </summary>
        public void DeleteDataGroup(DataGroup dataGroup)
        {
            DataGroups.Remove(dataGroup);

            // Read before the entry is removed from the dictionary below, so the last group's
            // topology becomes the model's default.
            if (!DataGroups.Any())
                Source.DefaultTopology = Source.DataGroupToTopologyDictionary[dataGroup];

            Source.DataGroupToTopologyDictionary.Remove(dataGroup);

            if (DataGroups.Any())
            {
                var assignmentsToChange = Source.DataGroupAssignments.Where(kvp => kvp.Value == dataGroup).Select(kvp => kvp.Key);

                // ToList gathers the keys first because the loop changes the dictionary being
                // queried.
                foreach (var dataSet in assignmentsToChange.ToList())
                    Source.DataGroupAssignments[dataSet] = DataGroups[0];
            }
            else
                Source.DataGroupAssignments.Clear();

            Source.DataGroups = DataGroups.ToList();

            RemoveHiddenDataFromObservations();
        }

        internal DataSet AddDataSet()
        {
            var dataSet = new DataSet(Source);
            Source.Data.Add(dataSet);
            AddDataSet(dataSet);
            return dataSet;
        }

        internal void AddDataSet(DataSet dataSet)
        {
            AddDataSet(dataSet, true);
        }

        /// <summary>
        /// The first group reuses DefaultTopology. Any other group gets a new Topology seeded with
        /// the metabolites of the one group the data sets share; if none of them is assigned it
        /// starts empty, and if they span several groups or mix assigned and unassigned sets,
        /// SingleOrDefault throws.
        /// </summary>
        private Topology GetNewDataGroupTopology(bool isFirstDataGroup, IEnumerable<DataSet> dataSets)
        {
            Topology topology;
            if (isFirstDataGroup)
                topology = Source.DefaultTopology;
            else
            {
                topology = new Topology();

                var dataGroup = dataSets
                    .Select(x => Source.DataGroupAssignments.TryGetValue(x, out var dataGroup) ? dataGroup : null)
                    .Distinct().SingleOrDefault();

                if (dataGroup != null)
                    topology.CopyMetabolites(Source.DataGroupToTopologyDictionary[dataGroup]);
            }

            return topology;
        }
        internal DataSet DuplicateDataSet(DataSet dataSet)
        {
            var duplicate = new DataSet(Source, dataSet);

            // The copy goes right after the last data set with the same
            // DuplicationSourceDataSetName, so copies of one source stay together; e.g. if indices
            // 0 and 1 share it, the copy lands at index 2 in both the model and the tab list and
            // is selected.
            var chain = Source.Data.Where(x => x.DuplicationSourceDataSetName == duplicate.DuplicationSourceDataSetName).ToList();
            var index = Source.Data.IndexOf(chain.Last());
            Source.Data.Insert(index + 1, duplicate);

            // Passing an index makes AddDataSet insert the tab rather than append it, and leaves
            // the selection to the next line.
            AddDataSet(duplicate, true, index + 1);
            SelectedIndex = index + 1;
            return duplicate;
        }

        /// <summary>
        /// Builds the bindings and tab page for a data set that is already in Source.Data. When
        /// groups exist, an unassigned set is put in SelectedDataGroup. With insertIndex -1 the tab
        /// is appended and selected; a valid index inserts it without changing the selection.
        /// Passing false for updateDataTabPage skips the tab's UpdateData.
        /// </summary>
        private void AddDataSet(DataSet dataSet, bool updateDataTabPage, int insertIndex = -1)
        {
            if (Source.DataGroups.Count > 0 && !Source.DataGroupAssignments.ContainsKey(dataSet))
                Source.DataGroupAssignments[dataSet] = SelectedDataGroup;

            NotifyMultiple(nameof(Source.Data.Count), nameof(SeveralDataSets), nameof(MultiDataSetButtonsEnabled));
            var bindings = new DataSetBindings(dataSet, Source, runnerBindings);
            bindings.Data.CurrentTopology = Source.GetTopology(dataSet);

            // Edits made inside the tab also mark this object dirty.
            bindings.BecameDirty += (s, e) => Dirty();
            var tab = new DataTabPage(bindings, new DataGridViewProvider());
            if (insertIndex > -1 && insertIndex < Source.Data.Count)
                dataPanel.InsertTabPage(insertIndex, tab);
            else
                dataPanel.AddTabPage(tab);
            if (insertIndex == -1)
                SelectedIndex = DataSetCount - 1;
            Dirty();

            if (updateDataTabPage)
                tab.UpdateData();
        }

        /// <summary>
        /// Returns the removed tab, or null when nothing is selected or the page is not a
        /// DataTabPage; in that case the page is still removed from the panel but the model is
        /// untouched.
        /// </summary>
        internal DataTabPage RemoveCurrentDataSet()
        {
            if (SelectedIndex < 0)
                return null;

            var currentIndex = selectedIndex;
            var page = dataPanel.DataTabPages[SelectedIndex];
            dataPanel.RemoveTabPage(page);
            Dirty();
            if (page is DataTabPage tab)
            {
                Source.Data.Remove(tab.Bindings.Source);
                Source.DataGroupAssignments.Remove(tab.Bindings.Source);
                tab.ClearBindings();
                NotifyMultiple(nameof(Source.Data.Count), nameof(SeveralDataSets), nameof(MultiDataSetButtonsEnabled));

                // E.g. removing tab 0 leaves the index at 0, which without this reset would raise
                // no notifications.
                selectedIndex = -1; // hack: this lets setting SelectedIndex to the usual value take effect
                // Selects the previous tab, or stays at 0 when the first tab was removed.
                SelectedIndex = currentIndex > 0 ? currentIndex - 1 : currentIndex;
                // The removed data set may have been the last member of its group.
                DeleteEmptyDataGroups();
                return tab;
            }

            return null;
        }

        public override void UpdateAll()
        {
            base.UpdateAll();
            // clear existing tab pages
            foreach (var tab in dataPanel.DataTabPages.OfType<DataTabPage>())
            {
                tab.ClearBindings();
            }
            // remove tab pages that aren't being shown anymore
            foreach (var tabToRemove in dataPanel.DataTabPages.OfType<DataTabPage>().Reverse().
                Where(x => !Source.Data.Contains(x.Bindings.Source)))
            {
                // Reverse buffers the tab sequence before this loop runs, so removing pages here
                // does not disturb the enumeration.
                dataPanel.RemoveTabPage(tabToRemove);
            }
            // add tab pages 
            foreach (var dataSet in Source.Data.Where(x => FindTabPage(x) == null))
            {
                // Passes false because the loop below calls UpdateData on every tab once.
                AddDataSet(dataSet, false);
            }
            // update data in tab pages
            foreach (var tab in dataPanel.DataTabPages.OfType<DataTabPage>())
            {
                tab.UpdateData();
            }
        }

        internal DataTabPage FindTabPage(DataSet data)
        {
            return dataPanel.DataTabPages.OfType<DataTabPage>().FirstOrDefault(tab => tab.Bindings.Source == data);
        }

        public override void Clear()
        {
            // Empties the panel and the bound group list before the base class clears its own
            // state.
            dataPanel.ClearTabPages();
            DataGroups.Clear();
            SelectedDataGroup = null;
            base.Clear();
        }
    }
}
