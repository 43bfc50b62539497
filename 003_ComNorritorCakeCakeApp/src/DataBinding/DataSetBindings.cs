/*
 * Binds one DataSet to its tab: Name writes through to the data set, and both renames and changes
 * to the observation list call Dirty(), which DataPanelBindings forwards.
 */
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.DataBinding
{
    public class DataSetBindings : BaseBindings
    {
        private readonly FitRunnerBindings runnerBindings;
        internal DataSetBindings(DataSet source, DataModel model, FitRunnerBindings runnerBindings)
        {
            Source = source;
            Model = model;
            this.runnerBindings = runnerBindings;

            Data = new ObservationBindingCollection(source.Data, model);
            Data.ListChanged += (s, e) => Dirty();
        }

        internal DataSet Source { get; }
        internal DataModel Model { get; }

        // dataset
        public string Name
        {
            get => Source.Name;
            set
            {
                // Renaming to the same name raises nothing and leaves the bindings clean.
                if (Source.Name != value)
                {
                    Source.Name = value;
                    NotifyPropertyChanged(nameof(Name));
                    Dirty();
                }
            }
        }
        public ObservationBindingCollection Data { get; }

        /// <summary>
        /// Read live from the runner; DataPanelBindings raises the change notification whenever
        /// Running changes.
        /// </summary>
        public bool FitRunning => runnerBindings.Running;

    }
}
