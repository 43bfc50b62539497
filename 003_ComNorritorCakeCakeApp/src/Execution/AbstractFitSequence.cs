/*
 * Runs an ordered list of fit steps one after another on a controller, driven by events.
 * StartFitting resets the state and calls StartNextFit directly, and every step's FitComplete is
 * wired back to StartNextFit, so each finished step decides what runs next. Before the sequence
 * advances, a finished step may be rerun in place, either with the extra solver or with IORE
 * initial values converted from FOMC means. Results are carried between steps in InitialValues,
 * which every Fit call receives. Subclasses supply the steps in PrepareFitSteps and must call
 * ConstructFitSequence before StartFitting; with no steps, StartFitting raises FitComplete at
 * once.
 */
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.Execution
{
    public abstract class AbstractFitSequence
    {
        public delegate void FitStepEventHandler(AbstractFitSequence source, FitStep step, int stepIndex, int totalSteps);
        public delegate void FitStepProgressEventHandler(AbstractFitSequence source, FitStep step, double value, string identifier);

        private DataSet data;
        private FitOptions options;
        private SystemParameters systemParameters;
        private Dictionary<string, string> componentNameMap;
        /// <summary>
        /// Index of the running step, -1 before the first one starts; it stays the same while a
        /// step is rerun and moves on only in StartNextFit.
        /// </summary>
        private volatile int currentStepNumber;
        /// <summary>
        /// Set by Stop and checked only when a step completes, so the step in progress is not
        /// interrupted.
        /// </summary>
        private bool stopped;

        protected AbstractFitSequence()
        {
            FitSteps = new List<FitStep>();
            Running = false;
        }

        public event EventHandler FitComplete;
        public event FitStepEventHandler? FitStepStarted;
        public event FitStepEventHandler? FitStepComplete;
        public event EventHandler? FitError;
        public event FitStepProgressEventHandler FitStepProgress;

        public IList<FitStep> FitSteps { get; private set; }
        /// <summary>
        /// Fraction of steps reached, e.g. index 1 of 4 steps gives 0.25; before the first step
        /// starts it is -1 divided by the count.
        /// </summary>
        public float Progress => currentStepNumber * 1.0f / ((float)FitSteps.Count);
        /// <summary>
        /// Null before the first step starts and after the index has moved past the last step.
        /// </summary>
        public FitStep CurrentStep => currentStepNumber < 0 || currentStepNumber >= FitSteps.Count ? null : FitSteps[currentStepNumber];
        public bool Running { get; private set; }
        public IRController Controller { get; private set; }
        /// <summary>
        /// Passed to each step's Fit; filled from earlier results by ApplyInitialValues, or
        /// replaced outright by the FOMC-to-IORE conversion in StartNextFit.
        /// </summary>
        protected Dictionary<string, double> InitialValues { get; private set; }

        public void ResetSequence()
        {
            currentStepNumber = -1;
            FitSteps.Clear();
        }

        public void StartFitting(IRController controller, DataSet fitData, FitOptions fitOptions, Dictionary<string, string> fitComponentNameMap, SystemParameters systemParameters)
        {
            Controller = controller;
            this.data = fitData;
            this.options = fitOptions;
            this.systemParameters = systemParameters;
            InitialValues = new Dictionary<string, double>();
            currentStepNumber = -1;
            componentNameMap = fitComponentNameMap;
            stopped = false;
            Running = true;
            // Starts the chain with no previous step, so the first branch taken below is the plain
            // advance to index 0.
            StartNextFit(null, null);
        }

        public void Stop()
        {
            stopped = true;
        }

        protected void ConstructFitSequence()
        {
            ResetSequence();
            PrepareFitSteps();

            foreach (FitStep fitStep in FitSteps)
            {
                // Each step's completion re-enters StartNextFit, which is how the sequence moves
                // forward.
                fitStep.FitComplete += StartNextFit;
                fitStep.Progress += FitStep_Progress;
                fitStep.ErrorOccurred += FitStep_ErrorOccurred;
            }

            // Throws if PrepareFitSteps added no steps.
            FitSteps[^1].Final = true;
        }

        protected virtual void ApplyInitialValues(int stepNumber)
        {
            // Copies the previous step's fitted means into InitialValues, overwriting keys with
            // the same name and keeping the rest, so values build up across steps; a step with no
            // results adds nothing.
            if (FitSteps[stepNumber - 1].Results != null)
            {
                foreach (string key in FitSteps[stepNumber - 1].Results!.FittedMeans.Keys)
                {
                    InitialValues[key] = FitSteps[stepNumber - 1].Results!.FittedMeans[key];
                }
            }
        }

        protected abstract void PrepareFitSteps();

        private void FitStep_Progress(FitStep source, double progressValue, string identifier)
        {
            FitStepProgress?.Invoke(this, source, progressValue, identifier);
        }

        private void FitStep_ErrorOccurred(object sender, EventArgs e)
        {
            FitError?.Invoke(this, e);
        }

        private void StartNextFit(object o, EventArgs e)
        {
            // A stop request or a stopped R process ends the run here, and it is reported through
            // FitComplete just like a normal finish.
            if (stopped || !Controller.IsRRunning)
            {
                Running = false;
                FitComplete?.Invoke(this, new EventArgs());
                return;
            }

            int lastStepNumber = currentStepNumber;
            if (lastStepNumber >= 0)
            {
                FitStep lastFitStep = FitSteps[lastStepNumber];
                FitResults? lastFitStepResults = lastFitStep.Results;

                bool fittingFailed = !lastFitStepResults.IsFitValid;
                bool extraSolverNeeded = options.UseExtraSolver == ExtraSolverOptions.UseIfRequired && fittingFailed;

                // The same step is retried with the extra solver only when its fit failed, the
                // option asks for the solver on demand, and the step was not already on the extra
                // solver, not skipped, and not an FOMC-initialised IORE fit.
                if (extraSolverNeeded && !lastFitStepResults.UsedExtraSolver.GetValueOrDefault() && !lastFitStepResults.StepSkipped && !lastFitStepResults.UsedFomcModelForIoreFit.GetValueOrDefault())
                {
                    bool extraSolverAlreadyUsed = lastFitStepResults.UsedExtraSolverWhenFittingPrecursorModel.GetValueOrDefault() || lastFitStepResults.UsedFomcModelForIoreFit.GetValueOrDefault();
                    FitStepOptions fitStepOptions = new(useExtraSolver: true, lastFitStepResults.UsedFomcModelForIoreFit.GetValueOrDefault(), lastFitStepResults.UsedFomcFittedMeansForIoreInitials.GetValueOrDefault(), extraSolverAlreadyUsed, lastFitStepResults.FlowFractionsNormalized);
                    StartFitStep(lastStepNumber, fitStepOptions);
                    return;
                }
                else if (lastFitStep.RootModelType == ModelType.IORE && lastFitStepResults.UsedFomcModelForIoreFit.GetValueOrDefault())
                {
                    // Using FOMC model parameters to set initial values for IORE model fit routine. 
                    // Note that we can't actually fit the FOMC model and use it in a formulation, so it's swapped out for the IORE model, which has equivalent performance.
                    // Note that we use the 'Fitted' means to make the conversion. This is because we convert the FOMC experimental fitted means to the IORE experimental fitted means, so that the IORE initialisation procedure works.
                    Dictionary<string, double> iorInitialValues = FomcIoreParametersConverter.ConvertFomcFittedMeansToIoreInitials(lastFitStepResults.FittedMeans);

                    // If the FOMC fit was invalid or the conversion returned null, the earlier
                    // InitialValues stay and the flag tells the rerun not to use FOMC means.
                    bool useFomcFittedMeans = lastFitStepResults.IsFitValid && iorInitialValues != null;
                    if (useFomcFittedMeans)
                    {
                        InitialValues = iorInitialValues;
                    }

                    // The second argument is false, so this rerun fits IORE directly instead of
                    // going through FOMC again.
                    FitStepOptions fitStepOptions = new(options.UseExtraSolver == ExtraSolverOptions.UseAlways, false, useFomcFittedMeans, lastFitStepResults.UsedExtraSolverWhenFittingPrecursorModel.GetValueOrDefault(), lastFitStepResults.FlowFractionsNormalized);
                    StartFitStep(lastStepNumber, fitStepOptions);
                    return;
                }
            }

            // The index advances only here, so both reruns above keep the same step index.
            currentStepNumber++;
            int fitStepNumber = currentStepNumber;
            if (fitStepNumber > 0)
            {
                if (fitStepNumber < FitSteps.Count)
                {
                    // Here lastStepNumber equals fitStepNumber - 1; a skipped step contributes no
                    // initial values.
                    if (!FitSteps[lastStepNumber].Results.StepSkipped)
                    {
                        ApplyInitialValues(fitStepNumber);
                    }
                }

                // Reports the previous step as complete, the last step included, before the next
                // step is started.
                FitStepComplete?.Invoke(this, FitSteps[fitStepNumber - 1], fitStepNumber - 1, FitSteps.Count);
            }

            if (fitStepNumber < FitSteps.Count)
            {
                FitStep fitStep = FitSteps[fitStepNumber];

                bool usingFomcModelForIoreInitialisation = options.UseAutomaticIoreParameters && !(fitStep.Instructions["Parent"] == FitState.FIXED);

                // Under UseAlways, an unfixed IORE step with automatic IORE parameters gets false
                // here because its first pass goes through FOMC; with automatic parameters off,
                // every step uses the extra solver.
                FitStepOptions fitStepOptions = new(useExtraSolver: options.UseExtraSolver == ExtraSolverOptions.UseAlways && (!usingFomcModelForIoreInitialisation || fitStep.RootModelType != ModelType.IORE), usingFomcModelForIoreInitialisation, false, false, false);
                StartFitStep(fitStepNumber, fitStepOptions);
            }
            else
            {
                Running = false;
                FitComplete?.Invoke(this, new EventArgs());
            }
        }

        private void StartFitStep(int fitStepId, FitStepOptions fitStepOptions)
        {
            FitSteps[fitStepId].Fit(InitialValues, data, Controller, options, componentNameMap, fitStepOptions, systemParameters);
            // Raised after Fit has been called, not before.
            FitStepStarted?.Invoke(this, FitSteps[fitStepId], fitStepId, FitSteps.Count);
        }
    }
}
