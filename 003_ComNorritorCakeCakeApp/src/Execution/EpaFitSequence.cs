/*
 * Fits one parent-only dataset with three separate models in a fixed order, SFO, DFOP and then
 * IORE, each as its own step over a new Compartment built from the one passed in. Construction and
 * each compartment setter reject metabolites, clear the model, reapply fixed starting parameters
 * to all three compartments and rebuild the steps. Between steps the fitted means from earlier
 * steps are dropped. Only the IORE step gets a start value, its exponent N, which is estimated
 * from the modelled curve of the DFOP fit or, failing that, of the SFO fit.
 */
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.Execution
{
    public class EpaFitSequence : AbstractFitSequence
    {
        /// <summary>
        /// Used only to estimate the IORE exponent from an earlier modelled curve.
        /// </summary>
        private readonly IParameterEstimator parameterEstimator;
        private Compartment sfoCompartment;
        private Compartment dfopCompartment;
        private Compartment ioreCompartment;

        public EpaFitSequence(Compartment sfoCompartment, Compartment dfopCompartment, Compartment ioreCompartment, IParameterEstimator parameterEstimator)
        {
            // A null estimator fails before any compartment is checked.
            _ = parameterEstimator ?? throw new ArgumentNullException(nameof(parameterEstimator));

            if(sfoCompartment.HasMetabolites || dfopCompartment.HasMetabolites || ioreCompartment.HasMetabolites)
            {
                throw new ArgumentException("EPA combined fitting sequence does not allow metabolites.");
            }

            this.parameterEstimator = parameterEstimator;

            // The sequence works on new Compartment instances, whose models are cleared and then
            // given the EPA parameter settings.
            this.sfoCompartment = new(sfoCompartment);
            this.dfopCompartment = new(dfopCompartment);
            this.ioreCompartment = new(ioreCompartment);
            this.sfoCompartment.Model.Clear();
            this.dfopCompartment.Model.Clear();
            this.ioreCompartment.Model.Clear();
            SetEpaInitialValues();
            // This must run last because PrepareFitSteps reads the three compartment fields.
            ConstructFitSequence();
        }

        public Compartment SfoCompartment
        {
            get => sfoCompartment;
            set
            {
                // Rebuilding would clear FitSteps and reset the step index of a running sequence,
                // so changes are refused while Running.
                if (Running)
                {
                    throw new InvalidOperationException("Cannot change compartments while a fit is running.");
                }

                if (value.HasMetabolites)
                {
                    throw new ArgumentException("EPA combined fitting sequence does not allow metabolites.");
                }

                sfoCompartment = new(value);
                sfoCompartment.Model.Clear();
                SetEpaInitialValues();
                // SetEpaInitialValues resets the parameters of all three compartments, not just
                // this one, and every step is rebuilt.
                ConstructFitSequence();
            }
        }

        public Compartment DfopCompartment
        {
            get => dfopCompartment;
            set
            {
                if (Running)
                {
                    throw new InvalidOperationException("Cannot change compartments while a fit is running.");
                }

                if (value.HasMetabolites)
                {
                    throw new ArgumentException("EPA combined fitting sequence does not allow metabolites.");
                }

                dfopCompartment = new(value);
                dfopCompartment.Model.Clear();
                SetEpaInitialValues();
                // Same reset and rebuild as the SFO setter.
                ConstructFitSequence();
            }
        }

        public Compartment IoreCompartment
        {
            get => ioreCompartment;
            set
            {
                if (Running)
                {
                    throw new InvalidOperationException("Cannot change compartments while a fit is running.");
                }

                if (value.HasMetabolites)
                {
                    throw new ArgumentException("EPA combined fitting sequence does not allow metabolites.");
                }

                ioreCompartment = new(value);
                ioreCompartment.Model.Clear();
                SetEpaInitialValues();
                // Same reset and rebuild as the SFO setter.
                ConstructFitSequence();
            }
        }

        /// <summary>
        /// IORE is added last so that ApplyInitialValuesToIore can read the SFO and DFOP results,
        /// and ConstructFitSequence marks it Final.
        /// </summary>
        protected override void PrepareFitSteps()
        {
            // Each step fits only its own compartment.
            Dictionary<string, FitState> instructions = new()
                    {
                        { sfoCompartment.Name, FitState.FIT }
                    };

            FitSteps.Add(new FitStep(sfoCompartment, instructions, true));

            instructions = new()
                    {
                        { dfopCompartment.Name, FitState.FIT }
                    };

            FitSteps.Add(new FitStep(dfopCompartment, instructions, true));

            instructions = new()
                    {
                        { ioreCompartment.Name, FitState.FIT }
                    };

            FitSteps.Add(new FitStep(ioreCompartment, instructions, true));

        }

        protected override void ApplyInitialValues(int currentStepNumber)
        {
            // Clearing discards the means the base class would carry forward, so the SFO and DFOP
            // steps get an empty InitialValues and only the IORE case adds anything.
            InitialValues.Clear();

            switch (FitSteps[currentStepNumber].RootModelType)
            {
                case ModelType.SFO:
                    break;
                case ModelType.DFOP:
                    break;
                case ModelType.IORE:

                    ApplyInitialValuesToIore();

                    break;
                default:
                    // Any other root model type is an error in this sequence.
                    throw new InvalidOperationException("Unrecognised fit step type for EPA/NAFTA run.");
            }
        }

        /// <summary>
        /// M0 starts at 100 with a lower bound of 0, the rates start at 0.1 (k, k1) or 0.01 (k2),
        /// and g starts at 0.5 within 0 to 1; nothing is fixed, and every upper bound except g's is
        /// removed.
        /// </summary>
        private void SetEpaInitialValues()
        {
            sfoCompartment.Model.Parameters[ModelParameterNames.M0].InitialValue = 100.0;
            sfoCompartment.Model.Parameters[ModelParameterNames.M0].LowerLimit = 0.0;
            sfoCompartment.Model.Parameters[ModelParameterNames.M0].UpperLimit = null;
            sfoCompartment.Model.Parameters[ModelParameterNames.M0].IsFixed = false;
            sfoCompartment.Model.Parameters[ModelParameterNames.k].InitialValue = 0.1;
            sfoCompartment.Model.Parameters[ModelParameterNames.k].LowerLimit = 0.0;
            sfoCompartment.Model.Parameters[ModelParameterNames.k].UpperLimit = null;
            sfoCompartment.Model.Parameters[ModelParameterNames.k].IsFixed = false;

            dfopCompartment.Model.Parameters[ModelParameterNames.M0].InitialValue = 100.0;
            dfopCompartment.Model.Parameters[ModelParameterNames.M0].LowerLimit = 0.0;
            dfopCompartment.Model.Parameters[ModelParameterNames.M0].UpperLimit = null;
            dfopCompartment.Model.Parameters[ModelParameterNames.M0].IsFixed = false;
            dfopCompartment.Model.Parameters[ModelParameterNames.k1].InitialValue = 0.1;
            dfopCompartment.Model.Parameters[ModelParameterNames.k1].LowerLimit = 0.0;
            dfopCompartment.Model.Parameters[ModelParameterNames.k1].UpperLimit = null;
            dfopCompartment.Model.Parameters[ModelParameterNames.k1].IsFixed = false;
            dfopCompartment.Model.Parameters[ModelParameterNames.k2].InitialValue = 0.01;
            dfopCompartment.Model.Parameters[ModelParameterNames.k2].LowerLimit = 0.0;
            dfopCompartment.Model.Parameters[ModelParameterNames.k2].UpperLimit = null;
            dfopCompartment.Model.Parameters[ModelParameterNames.k2].IsFixed = false;
            dfopCompartment.Model.Parameters[ModelParameterNames.g].InitialValue = 0.5;
            dfopCompartment.Model.Parameters[ModelParameterNames.g].LowerLimit = 0.0;
            dfopCompartment.Model.Parameters[ModelParameterNames.g].UpperLimit = 1.0;
            dfopCompartment.Model.Parameters[ModelParameterNames.g].IsFixed = false;

            ioreCompartment.Model.Parameters[ModelParameterNames.M0].InitialValue = 100.0;
            ioreCompartment.Model.Parameters[ModelParameterNames.M0].LowerLimit = 0.0;
            ioreCompartment.Model.Parameters[ModelParameterNames.M0].UpperLimit = null;
            ioreCompartment.Model.Parameters[ModelParameterNames.M0].IsFixed = false;
            ioreCompartment.Model.Parameters[ModelParameterNames.k].InitialValue = 0.1;
            ioreCompartment.Model.Parameters[ModelParameterNames.k].LowerLimit = 0.0;
            ioreCompartment.Model.Parameters[ModelParameterNames.k].UpperLimit = null;
            ioreCompartment.Model.Parameters[ModelParameterNames.k].IsFixed = false;
            // N gets a lower bound here but no initial value or upper limit; its start is supplied
            // through InitialValues by ApplyInitialValuesToIore.
            ioreCompartment.Model.Parameters[ModelParameterNames.N].LowerLimit = 0.0;
            ioreCompartment.Model.Parameters[ModelParameterNames.N].IsFixed = false;
        }

        private void ApplyInitialValuesToIore()
        {
            // First throws if no step has that root model type.
            FitResults sfoFitResults = FitSteps.First(x => x.RootModelType == ModelType.SFO).Results;
            FitResults dfopFitResults = FitSteps.First(x => x.RootModelType == ModelType.DFOP).Results;

            // DFOP is preferred and SFO is the fallback; if neither fit is valid and has model
            // times, N gets no initial value.
            if(dfopFitResults.IsFitValid && dfopFitResults.ModelTimes != null && dfopFitResults.ModelTimes.Any())
            {
                // Pairs each model time with the modelled value at the same index of the single
                // data result, e.g. times [0, 1, 2] with modelled [100, 80, 64] give (0,100),
                // (1,80), (2,64). IndexOf returns the first match, so a repeated time reuses the
                // first value, and Single throws unless there is exactly one data result.
                IEnumerable<PointD> nsfitCurve = dfopFitResults.ModelTimes.Select(x => new PointD(x, dfopFitResults.DataResults.Single().Value.Modelled[dfopFitResults.ModelTimes.IndexOf(x)]));
                InitialValues[FitResultsParameterNames.N] = parameterEstimator.FindEstimatedIoreExponent(nsfitCurve);
            }
            else if (sfoFitResults.IsFitValid && sfoFitResults.ModelTimes != null && sfoFitResults.ModelTimes.Any())
            {
                // Builds the same kind of curve from the SFO fit.
                IEnumerable<PointD> nsfitCurve = sfoFitResults.ModelTimes.Select(x => new PointD(x, sfoFitResults.DataResults.Single().Value.Modelled[sfoFitResults.ModelTimes.IndexOf(x)]));
                InitialValues[FitResultsParameterNames.N] = parameterEstimator.FindEstimatedIoreExponent(nsfitCurve);
            }
        }
    }
}
