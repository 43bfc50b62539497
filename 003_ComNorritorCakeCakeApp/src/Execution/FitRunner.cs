/*
 * Runs a queue of fit sequences one after another over a data model. Initialise fills the queue
 * with every model index for each data set, optionally followed by a combined EPA run per data
 * set. Exclude can then drop entries whose display name matches a completed sequence. StartNewFit
 * takes the identifier at NextFitSequenceIndex, builds either an EPA sequence from the SFO, DFOP
 * and IORE parents or a single-parent sequence, subscribes to its events and starts it. When that
 * sequence reports completion, the next one is started with the same controller until the queue is
 * used up. Step and progress events are re-raised to listeners, and finished steps are recorded in
 * CompletedFits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com.Norritor.Cake.CakeApp.Model;
using Com.Norritor.Cake.CakeApp.Utilities;

namespace Com.Norritor.Cake.CakeApp.Execution
{
    public class FitRunner
    {
        /// <summary>
        /// Holds the latest progress value per identifier from the running sequence. It is emptied
        /// after each completed step, so GetLastProgressValue only reports on the step in progress.
        /// </summary>
        private readonly Dictionary<string, double> progressDictionary = new Dictionary<string, double>();
        private readonly IParameterEstimator parameterEstimator;

        public FitRunner()
        {
            // Required for constructing through reflection
        }

        public FitRunner(DataModel model, IParameterEstimator parameterEstimator)
        {
            FitSequencesToRunIds = new List<FitSequenceIdentifier>();
            CompletedFits = new List<FitStepIdentifier>();
            this.Model = model;
            this.parameterEstimator = parameterEstimator;
        }

        public event EventHandler FitStarted;
        public event EventHandler FitComplete;
        public event EventHandler FitProgress;
        public event FitRunnerStepEventHandler FitStepStarted;
        public event FitRunnerStepEventHandler FitStepComplete;

        public DataModel Model { get; }

        /// <summary>
        /// Counts the whole queue, including sequences already run, because StartNewFit advances
        /// NextFitSequenceIndex rather than removing entries.
        /// </summary>
        public int NumberOfSequencesBeingRun => FitSequencesToRunIds.Count;

        public int NumberOfSequencesCompleted { get; private set; }

        public List<FitSequenceIdentifier> FitSequencesToRunIds { get; }

        public FitSequenceIdentifier CurrentSequenceId { get; private set; }

        /// <summary>
        /// Position in FitSequencesToRunIds of the sequence StartNewFit takes next; Initialise
        /// resets it to zero.
        /// </summary>
        public int NextFitSequenceIndex { get; private set; }

        public AbstractFitSequence CurrentSequence { get; private set; }

        public List<FitStepIdentifier> CompletedFits { get; }

        public FitOptions Options { get; private set; }

        public float OverallProgress
        {
            get
            {
                if (!Running)
                {
                    return 0;
                }

                // Finished sequences count as whole units, plus the current sequence's Progress,
                // divided by the queue length. For example, with 4 queued, 1 completed and the
                // current one at 0.5, the result is (0.5 + 1) / 4 = 0.375.
                return (CurrentSequenceProgress + Convert.ToSingle(NumberOfSequencesCompleted)) /
                    NumberOfSequencesBeingRun;
            }
        }

        /// <summary>
        /// Zero until a sequence has been created.
        /// </summary>
        public float CurrentSequenceProgress => CurrentSequence?.Progress ?? 0;

        public virtual bool Running { get; private set; }

        public void StartNewFit(IRController controller)
        {
            // An empty queue leaves everything untouched. Otherwise NextFitSequenceIndex is
            // expected to point inside the queue, which CurrentSequence_FitComplete checks before
            // calling again.
            if (!FitSequencesToRunIds.Any())
            {
                return;
            }

            // Options for this sequence are built from the model's options, with UseExtraSolver
            // taken from the value Initialise stored.
            Options = new FitOptions(Model.FitOptions) { UseExtraSolver = extraSolverOptions };
            CurrentSequenceId = FitSequencesToRunIds[NextFitSequenceIndex];
            NextFitSequenceIndex++;
            // The previous sequence, if any, is stopped before a new one replaces it.
            CurrentSequence?.Stop();

            // The EPA run needs one parent compartment each of type SFO, DFOP and IORE in the data
            // set's topology; First throws InvalidOperationException if any is absent.
            if (CurrentSequenceId.IsEpaFitSequence)
            {
                var sfoParent = Model.GetTopology(Model.Data[CurrentSequenceId.DataIndex]).ParentCompartments
                    .First(x => x.Model.Type == ModelType.SFO);
                var dfopParent = Model.GetTopology(Model.Data[CurrentSequenceId.DataIndex]).ParentCompartments
                    .First(x => x.Model.Type == ModelType.DFOP);
                var iorelikeParent = Model.GetTopology(Model.Data[CurrentSequenceId.DataIndex]).ParentCompartments
                    .First(x => x.Model.Type == ModelType.IORE);
                CurrentSequence = new EpaFitSequence(sfoParent, dfopParent, iorelikeParent, parameterEstimator);
            }
            else
            {
                var parentCompartment = Model.GetTopology(Model.Data[CurrentSequenceId.DataIndex])
                    .ParentCompartments[CurrentSequenceId.ModelIndex];
                // Automatic starting values are written into the parent's model parameters before
                // the sequence is built from it.
                TryApplyAutomaticParameters(parentCompartment);
                CurrentSequence = new FitSequence(parentCompartment);
            }

            CurrentSequence.FitStepStarted += CurrentSequence_FitStepStarted;
            CurrentSequence.FitStepComplete += CurrentSequence_FitStepComplete;
            CurrentSequence.FitComplete += CurrentSequence_FitComplete;
            CurrentSequence.FitStepProgress += CurrentSequence_FitStepProgress;
            // Running is set before StartFitting so that a completion raised from inside
            // StartFitting can still set Running to false through CurrentSequence_FitComplete
            // without being overwritten afterwards.
            Running = true;
            CurrentSequence.StartFitting(controller, Model.Data[CurrentSequenceId.DataIndex], Options,
                Model.ComponentNameMap, Model.SystemParameters);
            FitStarted?.Invoke(this, new EventArgs());
        }

        private void TryApplyAutomaticParameters(Compartment compartmentToRun)
        {
            // Pairs each time with the "Parent" concentration and drops points where either is
            // NaN. The query is lazy and is evaluated by the estimator.
            var parentData = Model.Data[CurrentSequenceId.DataIndex].Data
                .Select(x => new PointD(x.Time, x.Concentrations["Parent"]))
                .Where(x => !double.IsNaN(x.X) && !double.IsNaN(x.Y));

            // Only HS and IORE models are changed, and only for the compartment named "Parent"
            // when the matching option is on.
            switch (compartmentToRun.Model.Type)
            {
                case ModelType.HS:
                {
                    if (!Options.UseAutomaticHockeyStickBreakPoint || compartmentToRun.Name != "Parent")
                    {
                        break;
                    }

                    var breakpoint = parameterEstimator.FindEstimatedHockeyStickBreakPoint(parentData);
                    var lowerLimit = compartmentToRun.Model.Parameters[ModelParameterNames.tb].LowerLimit;
                    var upperLimit = compartmentToRun.Model.Parameters[ModelParameterNames.tb].UpperLimit;

                    // A NaN estimate leaves tb's existing initial value untouched. Otherwise an
                    // estimate at or beyond a limit, compared after rounding both to six
                    // significant figures, is moved back inside that limit by the six-figure
                    // epsilon of the limit.
                    if (!double.IsNaN(breakpoint))
                    {
                        if (lowerLimit.HasValue && breakpoint.RoundToSignificantFigures(6) <=
                            lowerLimit.Value.RoundToSignificantFigures(6))
                        {
                            breakpoint = lowerLimit.Value + lowerLimit.Value.GetEpsilonAtSignificantFigures(6);
                        }
                        else if (upperLimit.HasValue && breakpoint.RoundToSignificantFigures(6) >=
                            upperLimit.Value.RoundToSignificantFigures(6))
                        {
                            breakpoint = upperLimit.Value - upperLimit.Value.GetEpsilonAtSignificantFigures(6);
                        }

                        compartmentToRun.Model.Parameters[ModelParameterNames.tb].InitialValue = breakpoint;
                    }

                    return;
                }

                case ModelType.IORE:
                {
                    if (Options.UseAutomaticIoreParameters && compartmentToRun.Name == "Parent")
                    {
                        var exponent = parameterEstimator.FindEstimatedIoreExponent(parentData);
                        var lowerLimit = compartmentToRun.Model.Parameters[ModelParameterNames.N].LowerLimit;
                        var upperLimit = compartmentToRun.Model.Parameters[ModelParameterNames.N].UpperLimit;

                        // The exponent N is clamped exactly like the hockey-stick break point.
                        if (!double.IsNaN(exponent))
                        {
                            if (lowerLimit.HasValue && exponent.RoundToSignificantFigures(6) <=
                                lowerLimit.Value.RoundToSignificantFigures(6))
                            {
                                exponent = lowerLimit.Value + lowerLimit.Value.GetEpsilonAtSignificantFigures(6);
                            }
                            else if (upperLimit.HasValue && exponent.RoundToSignificantFigures(6) >=
                                upperLimit.Value.RoundToSignificantFigures(6))
                            {
                                exponent = upperLimit.Value - upperLimit.Value.GetEpsilonAtSignificantFigures(6);
                            }

                            compartmentToRun.Model.Parameters[ModelParameterNames.N].InitialValue = exponent;
                        }

                        // k starts at 0.1 whenever the IORE option applies, even when no exponent
                        // could be estimated.
                        compartmentToRun.Model.Parameters[ModelParameterNames.k].InitialValue = 0.1;
                    }

                    break;
                }
            }
        }

        private void CurrentSequence_FitStepProgress(AbstractFitSequence sourceSequence, FitStep step,
            double value, string identifier)
        {
            // Keeps only the latest value for the identifier, then notifies listeners, who can
            // read it through GetLastProgressValue.
            progressDictionary[identifier] = value;
            FitProgress?.Invoke(this, new EventArgs());
        }

        private void CurrentSequence_FitComplete(object sender, EventArgs e)
        {
            // Running stays true only if entries remain past NextFitSequenceIndex. For example,
            // with 3 queued, finishing the second leaves index 2 < 3, so the third starts.
            // FitComplete fires before that start, and the next run reuses the finished sequence's
            // controller.
            NumberOfSequencesCompleted++;
            Running = NextFitSequenceIndex < FitSequencesToRunIds.Count;
            FitComplete?.Invoke(this, new EventArgs());

            if (Running)
            {
                StartNewFit(CurrentSequence.Controller);
            }
        }

        public void Initialise(IEnumerable<int> modelIndices, IEnumerable<int> dataSetIndices,
            ExtraSolverOptions extraSolverOptions, bool includeEpaCombinedRun)
        {
            // dataSetIndices is enumerated once. modelIndices is enumerated again for each data
            // set.
            var dataSetIndicesList = dataSetIndices as IList<int> ?? dataSetIndices.ToList();
            FitSequencesToRunIds.Clear();
            CompletedFits.Clear();

            // The queue is ordered data set by data set. For data sets [0, 1], models [0, 2] and
            // EPA on, it reads (0,0), (0,2), EPA 0, (1,0), (1,2), EPA 1.
            foreach (var dataSetIndex in dataSetIndicesList)
            {
                foreach (var modelIndex in modelIndices)
                {
                    FitSequencesToRunIds.Add(new FitSequenceIdentifier
                    {
                        ModelIndex = modelIndex,
                        DataIndex = dataSetIndex
                    });
                }

                if (includeEpaCombinedRun)
                {
                    // EPA identifiers keep ModelIndex at its default of 0, which GetName still
                    // uses.
                    FitSequencesToRunIds.Add(new FitSequenceIdentifier { DataIndex = dataSetIndex, IsEpaFitSequence = true });
                }
            }

            NextFitSequenceIndex = 0;
            NumberOfSequencesCompleted = 0;
            // Stored for StartNewFit, which applies it to every sequence started afterwards.
            this.extraSolverOptions = extraSolverOptions;
        }

        /// <summary>
        /// Meant to run after Initialise and before StartNewFit. A null argument is treated as
        /// empty.
        /// </summary>
        public void Exclude(IEnumerable<CompletedFitSequence> toExclude)
        {
            foreach (var exclusion in toExclude ?? Enumerable.Empty<CompletedFitSequence>())
            {
                // Searches from the end and removes at most one entry per exclusion, so duplicates
                // in the queue need one exclusion each. Names are built with Model.FitOptions, so
                // the optimiser type is part of the match.
                for (var i = FitSequencesToRunIds.Count - 1; i >= 0; i--)
                {
                    if (exclusion.DisplayName == FitSequencesToRunIds[i].GetName(Model, Model.FitOptions))
                    {
                        FitSequencesToRunIds.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        public double GetLastProgressValue(string identifier)
        {
            // Returns NaN when nothing is running or when no value has arrived since the last
            // completed step.
            if (Running && progressDictionary.TryGetValue(identifier, out var value))
            {
                return value;
            }

            return double.NaN;
        }

        public void Stop()
        {
            // The old Running value is needed afterwards. FitComplete is raised here only if a run
            // was in progress and the sequence has already stopped.
            var wasRunning = Running;
            Running = false;

            if (CurrentSequence != null)
            {
                CurrentSequence.Stop();

                if (wasRunning && !CurrentSequence.Running)
                {
                    FitComplete?.Invoke(this, new EventArgs());
                }
            }

            // The queue is emptied, but NextFitSequenceIndex and NumberOfSequencesCompleted keep
            // their values until the next Initialise.
            FitSequencesToRunIds.Clear();
        }

        public void Clear()
        {
            Stop();
            // Also drops the record of completed steps, which Stop keeps.
            CompletedFits.Clear();
        }

        private void CurrentSequence_FitStepStarted(AbstractFitSequence source, FitStep step, int stepIndex,
            int totalSteps)
        {
            // The step is tagged with whichever sequence identifier is current when the event
            // arrives.
            var identifier = new FitStepIdentifier { Step = step, Id = CurrentSequenceId };
            FitStepStarted?.Invoke(this, identifier);
        }

        private void CurrentSequence_FitStepComplete(AbstractFitSequence source, FitStep step, int stepIndex,
            int totalSteps)
        {
            var identifier = new FitStepIdentifier { Step = step, Id = CurrentSequenceId };
            CompletedFits.Add(identifier);
            FitStepComplete?.Invoke(this, identifier);
            // Progress is cleared only after listeners run, so a handler of FitStepComplete still
            // sees the finished step's last values.
            progressDictionary.Clear();
        }

        private ExtraSolverOptions extraSolverOptions;
    }
}
