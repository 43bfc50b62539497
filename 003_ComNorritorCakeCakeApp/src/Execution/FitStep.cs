/*
 * Runs one step of a staged kinetic fit. The constructor builds its own compartment tree and
 * prunes or fixes it according to per-compartment FitState instructions. Fit applies initial
 * values and normalises flow fractions on that tree, then sends an R function built by ModelToR to
 * the controller. It also registers itself as the controller's output parser, so every line of R
 * output comes back through ParseText and fills Results through the parse tables and line
 * matchers. Fit must run before ParseText, because ParseText writes into the TextResults and
 * Results objects that Fit creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Com.Norritor.Cake.CakeApp.Model;
using Com.Norritor.Cake.CakeApp.Execution;
using Com.Norritor.Cake.CakeApp.Utilities;
using System.Text.RegularExpressions;

namespace Com.Norritor.Cake.CakeApp.Execution
{
    public class FitStep : IROutputParser 
    {
        /// <summary>
        /// Returned by Name() when Final is set, unless this is an EPA step, whose name takes
        /// precedence.
        /// </summary>
        public const string FinalStepName = "Final";
        /// <summary>
        /// Substituted in ParseParams for any t-test field that begins with '&lt;', so that field
        /// parses to this small number instead of NaN.
        /// </summary>
        public const double TTestEpsilon = 2e-16;

        /// <summary>
        /// MakeWrapper places these markers around the R function. ParseText resets Completed when
        /// it sees the start marker and finalises Results when it sees the complete marker.
        /// </summary>
        private const string FitStartMessage = "<FIT IS STARTING>";
        private const string FitCompleteMessage = "<FIT IS COMPLETE>";

        /// <summary>
        /// Header strings passed to the parse tables in Fit. The remaining constants are matched
        /// against single lines in ParseText and ParseStatus.
        /// </summary>
        private const string OutputParametersFitStart = "Optimised parameters:";
        private const string OutputFitDataStart = "Data:";
        private const string OutputChi2Start = "Chi2 error levels in percent:";
        private const string OutputDisappearanceTimesStart = "Estimated disappearance times:";
        private const string OutputHalfLivesStart = "Half Lives for Extra k values:";
        private const string OutputWSAdditionalDTStart = "Additional DT values for WS:";
        private const string OutputIoreRepresentativeHalfLifeStart = "Representative Half Life for IORE:";
        private const string OutputFomcBackCalculatedHalfLifeStart = "Back-calculated Half Life for FOMC:";
        private const string OutputParameterCorrelationStart = "Parameter correlation:";
        private const string OutputAdditionalStatsStart = "Additional Stats:";
        private const string OutputPenaltiesStart = "Penalties:";
        private const string OutputRandomSeedStart = "Random Seed:";
        private const string OutputSumSquaredResiduals = "Sum of squared residuals:";
        private const string OutputResidualStandardError = "Residual standard error:";
        /// <summary>
        /// These three prefixes mark progress lines. Their trailing spaces are part of the match,
        /// and ParseStatus reads the number at the end of the line.
        /// </summary>
        private const string OutputIrlsIterationCount = "IRLS iteration at ";
        private const string OutputModelCostCall = "Model cost at call  ";
        private const string OutputMcmcCallNumber = "MCMC Call no. ";
        /// <summary>
        /// ParseText stores whatever follows this prefix in Results.ErrorMessage.
        /// </summary>
        private const string OutputErrorInFitCode = "Error in fit code: ";

        /// <summary>
        /// Rebuilt at each Fit call. ParseText hands every output line to each table in turn.
        /// </summary>
        private readonly List<ParseTable> parseTables = new List<ParseTable>();
        /// <summary>
        /// The step's own tree, built in the constructor and shaped by ApplyState. Fit, Name and
        /// RootModelType all read from it.
        /// </summary>
        private readonly Compartment root;

        /// <summary>
        /// These five fields stay unset until Fit assigns them, and the parse methods rely on them.
        /// </summary>
        private IRController controller;
        private DataSet data;
        private FitOptions options;
        private SystemParameters systemParameters;
        private Dictionary<string, string> lookupNames;

        /// <summary>
        /// Raised through NotifyFitComplete, so it fires once until Completed is reset.
        /// </summary>
        public event EventHandler? FitComplete;

        /// <summary>
        /// Raised with null sender and null args whenever the controller process exits, whether or
        /// not the fit had finished.
        /// </summary>
        public event EventHandler? ErrorOccurred;

        public event FitProgressEvent? Progress;

        /// <summary>
        /// Works on a Compartment built from root, not on root itself. ApplyState then fixes,
        /// truncates or prunes it according to the instructions.
        /// </summary>
        public FitStep(Compartment root, IDictionary<string, FitState> instructions, bool isEpaFitStep = false)
        {
            Instructions = instructions;
            Results = null;
            this.IsEpaFitStep = isEpaFitStep;
            this.root = new Compartment(root);
            ApplyState(this.root);
        }

        public IDictionary<string, FitState> Instructions { get; }

        /// <summary>
        /// Starts false. Set by NotifyFitComplete, and cleared again by the fit start marker or by
        /// a skipped step.
        /// </summary>
        private bool Completed { get; set; }

        public ModelType RootModelType
        {
            get
            {
                if(root == null)
                {
                    throw new InvalidOperationException("Root compartment not set.");
                }
                else
                {
                    return root.Model.Type;
                }
            }
        }

		/// <summary>
		/// When true, Name() returns the root model type instead of the Final name or the list of
		/// active compartments.
		/// </summary>
		private bool IsEpaFitStep { get; }

		public bool Final { get; set; }

        public FitResults? Results { get; private set; }

        public List<string>? TextResults { get; private set; }

        /// <summary>
        /// Applies this step's instructions to a new Compartment built from the argument, and
        /// leaves the step's own tree alone.
        /// </summary>
        public Compartment Apply(Compartment rootCompartment)
        {
            Compartment result = new Compartment(rootCompartment);
            ApplyState(result);
            return result;
        }

        /// <summary>
        /// Example: instructions {Parent: ACTIVE, M1: FIT_TO_SINK, M2: FIXED}, enumerated in that
        /// order, give "Parent+M1". If no instruction is ACTIVE or FIT_TO_SINK, the name is empty.
        /// </summary>
        public string Name()
        {
            if (IsEpaFitStep)
            {
                return this.root.Model.Type.ToString();
            }
            else if (this.Final)
            {
                return FinalStepName;
            }

            string name = string.Empty;
            foreach (string key in this.Instructions.Keys)
            {
                if (this.Instructions[key] == FitState.ACTIVE || this.Instructions[key] == FitState.FIT_TO_SINK)
                {
                    name = name + key + "+";
                }
            }

            // Each key is appended with a trailing '+', so only the last one needs trimming.
            return name.TrimEnd('+');
        }

        /// <summary>
        /// Recursive. A compartment with no instruction returns at once, and its whole subtree is
        /// left as it is. FIXED freezes the model parameters, and freezes the flow fractions too
        /// when every instructed metabolite is also FIXED. FIT_TO_SINK drops all metabolites. After
        /// that, instructed metabolites are processed in turn, uninstructed ones are pruned, and
        /// the tree is given a sink or an implicit last flow fraction.
        /// </summary>
        private void ApplyState(Compartment compartment)
        {

            if (this.Instructions.TryGetValue(compartment.Name, out FitState instruction))
            {
                switch (instruction)
                {
                    case FitState.FIXED:
                        foreach (string key in compartment.Model.Parameters.Keys)
                        {
                            compartment.Model.Parameters[key].IsFixed = true;
                        }

                        if (compartment.HasMetabolites)
                        {
                            // A metabolite without an instruction does not block this. It is
                            // pruned further down anyway.
                            bool allChildrenFixed = true;
                            foreach (Compartment metabolite in compartment.Metabolites)
                            {
                                if (this.Instructions.TryGetValue(metabolite.Name, out FitState metaboliteInstruction))
                                {
                                    if (metaboliteInstruction != FitState.FIXED)
                                    {
                                        allChildrenFixed = false;
                                    }
                                }
                            }
                            if (allChildrenFixed)
                            {
                                foreach (ModelParam flowFraction in compartment.FlowFractions.Values)
                                {
                                    flowFraction.IsFixed = true;
                                }
                            }
                        }

                        break;
                    case FitState.FIT_TO_SINK:
                        // The compartment then keeps its own decay but routes to a pseudo sink
                        // instead of to its metabolites, unless it already has a real sink.
                        compartment.Metabolites.Clear();
                        if (!compartment.HasSink)
                        {
                            compartment.HasPseudoSink = true;
                        }

                        break;
                    default:
                    case FitState.ACTIVE:
                        break;
                }
            }
            else
            {
                return;
            }

            if (compartment.HasMetabolites)
            {
                // Removal is deferred to a second loop because the Metabolites list cannot change
                // while the foreach is enumerating it.
                List<Compartment> compartmentsToRemove = new List<Compartment>();
                foreach (Compartment metabolite in compartment.Metabolites
                    )
                {
                    if (this.Instructions.ContainsKey(metabolite.Name))
                    {
                        ApplyState(metabolite);
                    }
                    else
                    {
                        compartmentsToRemove.Add(metabolite);
                    }
                }

                if (compartmentsToRemove.Count > 0)
                {
                    foreach (Compartment metabolite in compartmentsToRemove)
                    {
                        compartment.Metabolites.Remove(metabolite);
                    }

                    // Once metabolites are pruned, the mass that would have flowed to them needs a
                    // destination, so a pseudo sink is added unless a real sink exists.
                    if (!compartment.HasSink)
                    {
                        compartment.HasPseudoSink = true;
                    }
                }
                // With no sink of either kind, the flow fractions must sum to 1, so the last one
                // is derived. Example: fractions 0.3 and 0.5 to the first two of three metabolites
                // give the last an initial 0.2, with no limits. This branch runs only when nothing
                // was pruned above, because pruning sets a pseudo sink whenever there is no real
                // one.
                if (!compartment.HasSink && !compartment.HasPseudoSink)
                {
                    Compartment last = compartment.Metabolites[compartment.Metabolites.Count - 1];
                    IEnumerable<ModelParam> flowFractions = compartment.Metabolites
                        .Take(compartment.Metabolites.Count - 1)
                        .Select(x => compartment.FlowFractions[x]);
                    compartment.FlowFractions[last].IsImplicit = true;
                    // The lazy flowFractions query is evaluated here by Sum. It reads only the
                    // other metabolites, so the last one's old value does not affect the result.
                    compartment.FlowFractions[last].InitialValue = 1.0 - flowFractions.Sum(x => x.InitialValue);
                    compartment.FlowFractions[last].LowerLimit = null;
                    compartment.FlowFractions[last].UpperLimit = null;
                }
            }
        }

        /// <summary>
        /// A missing limit leaves that side unbounded. Example: with limits 0 and 1, a requested
        /// 1.4 is stored as 1 and -0.2 is stored as 0.
        /// </summary>
        private static void ConstrainAndSetInitialValue(ModelParam parameter, double initialValue)
        {
            if (parameter.LowerLimit.HasValue)
            {
                if (initialValue < parameter.LowerLimit.Value)
                {
                    initialValue = parameter.LowerLimit.Value;
                }
            }

            if (parameter.UpperLimit.HasValue)
            {
                if (initialValue > parameter.UpperLimit.Value)
                {
                    initialValue = parameter.UpperLimit.Value;
                }
            }

            parameter.InitialValue = initialValue;
        }

        /// <summary>
        /// Key scheme for initial values: "&lt;name&gt;_0" sets M0. SFO and DFOP roots hand off to
        /// ApplyInitialsSfoOrDfop, which uses name-suffixed keys. Every other model type uses the
        /// bare parameter names, and recurses through the metabolites with their flow fractions and
        /// M0 values.
        /// </summary>
        public static void ApplyInitials(Compartment root, Dictionary<string, double> initials)
        {
            _ = root ?? throw new ArgumentNullException("root");
            _ = initials ?? throw new ArgumentNullException("initials");

            // Clamped to M0's limits, like every value written in this method.
            if (initials.ContainsKey(root.Name + "_0"))
            {
                ConstrainAndSetInitialValue(root.Model.M0, initials[root.Name + "_0"]);
            }

            if (root.Model.Type == ModelType.SFO || root.Model.Type == ModelType.DFOP)
            {
                ApplyInitialsSfoOrDfop(root, initials);
            }
            else
            {
                foreach (string v in root.Model.Parameters.Keys)
                {
                    // IORE stores its rate under the parameter name K, but its initial value is
                    // looked up under ParentK.
                    string k = (root.Model.Type == ModelType.IORE && v == FitResultsParameterNames.K)
                        ? FitResultsParameterNames.ParentK : v;
                    if (initials.TryGetValue(k, out double value))
                    {
                        ConstrainAndSetInitialValue(root.Model.Parameters[v], value);
                    }
                }

                if (root.HasMetabolites)
                {
                    foreach (Compartment metabolite in root.Metabolites
                        )
                    {
                        SetInitialFlowFraction(root, metabolite, initials);
                        if (initials.ContainsKey(metabolite.Name + "_0"))
                        {
                            ConstrainAndSetInitialValue(metabolite.Model.M0, initials[metabolite.Name + "_0"]);
                        }

                        // The metabolite gets the same dispatch, so an SFO or DFOP metabolite
                        // below an IORE root still uses suffixed keys.
                        ApplyInitials(metabolite, initials);
                    }
                }
            }
        }

        /// <summary>
        /// SFO reads "k_&lt;name&gt;". DFOP reads "k1_&lt;name&gt;", "k2_&lt;name&gt;" and
        /// "g_&lt;name&gt;". Example: an SFO compartment M1 looks up "k_M1". Other model types set
        /// no parameters here, but their metabolites are still walked and handled with this same
        /// key scheme.
        /// </summary>
        private static void ApplyInitialsSfoOrDfop(Compartment compartment, Dictionary<string, double> initialValues)
        {
            switch (compartment.Model.Type)
            {
                case ModelType.SFO:
                    string sfoKey = "k_" + compartment.Name;
                    if (initialValues.TryGetValue(sfoKey, out double kSfo))
                    {
                        ConstrainAndSetInitialValue(
                            compartment.Model.Parameters[ModelParameterNames.k],
                            kSfo);
                    }

                    break;
                case ModelType.DFOP:
                    string k1DfopKey = "k1_" + compartment.Name;
                    string k2DfopKey = "k2_" + compartment.Name;
                    string gDfopKey = "g_" + compartment.Name;
                    if (initialValues.TryGetValue(k1DfopKey, out double k1Dfop))
                    {
                        ConstrainAndSetInitialValue(
                            compartment.Model.Parameters[ModelParameterNames.k1],
                            k1Dfop);
                    }

                    if (initialValues.TryGetValue(k2DfopKey, out double k2Dfop))
                    {
                        ConstrainAndSetInitialValue(
                            compartment.Model.Parameters[ModelParameterNames.k2],
                            k2Dfop);
                    }

                    if (initialValues.TryGetValue(gDfopKey, out double gDfop))
                    {
                        ConstrainAndSetInitialValue(
                            compartment.Model.Parameters[ModelParameterNames.g],
                            gDfop);
                    }

                    break;
            }

            if (compartment.HasMetabolites)
            {
                foreach (Compartment metabolite in compartment.Metabolites
                    )
                {
                    SetInitialFlowFraction(compartment, metabolite, initialValues);
                    if (initialValues.ContainsKey(metabolite.Name + "_0"))
                    {
                        ConstrainAndSetInitialValue(metabolite.Model.M0, initialValues[metabolite.Name + "_0"]);
                    }

                    ApplyInitialsSfoOrDfop(metabolite, initialValues);
                }
            }
        }

        /// <summary>
        /// An explicit key such as "f_Parent_to_M1" always wins. Without one, and only when the
        /// parent has a pseudo sink, the fraction to the last metabolite is derived as 1 minus the
        /// supplied fractions of this parent and the fixed fractions of the others, floored at 0.
        /// Example: f_Parent_to_M1 = 0.3 is supplied, M2 is fixed at 0.2, and M3 is last: M3 gets
        /// 0.5 with limits 0 and 1.
        /// </summary>
        private static void SetInitialFlowFraction(Compartment root, Compartment metabolite, Dictionary<string, double> initials)
        {
            string flowFractionKey = "f_" + root.Name + "_to_" + metabolite.Name;
            if (initials.TryGetValue(flowFractionKey, out double flowFraction))
            {
                ConstrainAndSetInitialValue(root.FlowFractions[metabolite], flowFraction);
                return;
            }

            if (root.HasPseudoSink)
            {
                // "Last" here means last under ParentThenAlphabeticallyComparer ordering of names,
                // which need not match the order of the Metabolites list.
                var lastFlowFractionCompartment = root.FlowFractions.Keys
                    .OrderBy(x => x.Name, new ParentThenAlphabeticallyComparer())
                    .LastOrDefault();

                // The regex captures the parent part of a flow fraction key. Example:
                // "f_Parent_to_M1" yields "Parent". A key whose child part contains an underscore
                // does not match, so it is not summed. The last metabolite's own key cannot be
                // among these values when it is derived, because an explicit key returns early
                // above.
                var inInitialsThatAreNotLast = initials
                    .Where(x => root.Name.Equals(Regex.Match(x.Key, "^f_(.*?)_to_[^_]+$").Groups[1].Value, StringComparison.InvariantCulture))
                    .Select(x => x.Value);

                // Fixed fractions whose key is also in initials are skipped here, because the
                // initials query above already counts them.
                var isFixedAndNotLast = root.FlowFractions
                    .Where(x => x.Key != lastFlowFractionCompartment && x.Value.IsFixed
                        && !initials.ContainsKey("f_" + root.Name + "_to_" + x.Key.Name))
                    .Select(x => x.Value.InitialValue);

                var sums = inInitialsThatAreNotLast.Concat(isFixedAndNotLast);

                if (sums.Any() && metabolite == lastFlowFractionCompartment)
                {
                    var lastFlowFraction = root.FlowFractions[metabolite];

                    var nonLastFlowFractions = root.FlowFractions
                        .Where(x => x.Key != metabolite)
                        .Select(x => x.Value);

                    // The derived fraction becomes fixed only if all the other fractions of this
                    // parent are fixed. Otherwise it stays free for R to fit.
                    lastFlowFraction.IsFixed = nonLastFlowFractions.All(x => x.IsFixed);
                    lastFlowFraction.LowerLimit = 0;
                    lastFlowFraction.UpperLimit = 1;

                    ConstrainAndSetInitialValue(lastFlowFraction, Math.Max(1 - sums.Sum(), 0));
                }
            }
        }

        /// <summary>
        /// For each instructed compartment whose instructed flow fractions start above a total of
        /// 1, rescales the non-fixed ones so the total becomes 1. Implicit fractions count only
        /// when an initial value was supplied for them. Returns true if any value was changed.
        /// </summary>
        public static bool NormalizeFlowFractions(Compartment root, IDictionary<string, FitState> instructions, IDictionary<string, double> stepInitials)
        {
            bool normalisedFlowFractionValues = false;

            Func<KeyValuePair<Compartment, ModelParam>, bool> fixedFlowFractionsPredicate;
            // When exactly one instruction is not FIXED, every fraction that does not lead to that
            // compartment is treated as fixed, so only the fraction into the compartment being
            // fitted is rescaled.
            if (instructions.Count(x => x.Value == FitState.FIXED) == instructions.Count - 1)
            {
                string unfixedCompartment = instructions.Single(x => x.Value != FitState.FIXED).Key;
                fixedFlowFractionsPredicate = (x => x.Value.IsFixed || x.Key.Name != unfixedCompartment);
            }
            else
            {
                fixedFlowFractionsPredicate = (x => x.Value.IsFixed);
            }

            foreach (Compartment compartment in root.FlattenedTree
                .Where(x => instructions.ContainsKey(x.Name)))
            {
                var flowFractions = compartment.FlowFractions
                    .Where(x => instructions.ContainsKey(x.Key.Name))
                    .Where(x => !x.Value.IsImplicit || stepInitials.ContainsKey("f_" + compartment.Name + "_to_" + x.Key.Name));

                double fixedFlowFractionsSum = flowFractions
                    .Where(fixedFlowFractionsPredicate)
                    .Sum(x => x.Value.InitialValue);

                var nonFixedFlowFractions = flowFractions
                    .Where(x => !fixedFlowFractionsPredicate(x));

                double nonFixedFlowFractionsSum = nonFixedFlowFractions
                    .Sum(x => x.Value.InitialValue);

                if (fixedFlowFractionsSum + nonFixedFlowFractionsSum <= 1)
                {
                    continue;
                }

                // Fractions with higher lower limits are handled first, and a missing limit sorts
                // last. Each fraction takes its share of what is left, then is raised to its lower
                // limit. Example: fixed 0.4, free a = 0.5 and b = 0.3. a becomes 0.5 × 0.6 / 0.8 =
                // 0.375, so the fixed sum is 0.775. b becomes 0.3 × 0.225 / 0.3 = 0.225. The total
                // is 1.
                foreach (var flowFraction in nonFixedFlowFractions
                    .Where(x => !fixedFlowFractionsPredicate(x))
                    .OrderByDescending(x => x.Value.LowerLimit))
                {
                    var lowerLimit = flowFraction.Value.LowerLimit ?? default;
                    // If the free fractions are all zero, each becomes its lower limit, or 0 if it
                    // has none.
                    var normalisedValue = (nonFixedFlowFractionsSum == 0)
                        ? 0
                        : flowFraction.Value.InitialValue * (1.0 - fixedFlowFractionsSum) / nonFixedFlowFractionsSum;

                    nonFixedFlowFractionsSum -= flowFraction.Value.InitialValue;
                    flowFraction.Value.InitialValue = Math.Max(normalisedValue, lowerLimit);
                    fixedFlowFractionsSum += flowFraction.Value.InitialValue;

                    normalisedFlowFractionValues = true;
                }
            }

            return normalisedFlowFractionValues;
        }

        /// <summary>
        /// True only for an IORE root whose parameters the converter can turn into FOMC parameters.
        /// </summary>
        private bool CanCreateFomcParametersFromIore()
        {
            return RootModelType == ModelType.IORE
                && FomcIoreParametersConverter.CreateFomcModelParamsFromIore(root.Model.Parameters) != null;
        }

        /// <summary>
        /// The steps run in a fixed order. First the data coverage check, which may skip the step.
        /// Then initials are applied, flow fractions normalised and the initial state saved. Then
        /// the parse tables are rebuilt, the R code generated and sent. The result arrives through
        /// ParseText, or through ProcessClosed, which raises FitComplete.
        /// </summary>
        public void Fit(
            Dictionary<string, double> initials,
            DataSet newData,
            IRController newController,
            FitOptions newOptions,
            Dictionary<string, string> compartmentNameMapping,
            FitStepOptions fitStepOptions,
            SystemParameters newSystemParameters)
        {
            // If no seed is set and a previous run on this step reported one, the rerun reuses
            // that MCMC seed.
            newOptions.McmcRandomSeed = newOptions.McmcRandomSeed ?? Results?.MCMCSeed;
            TextResults = new List<string>();
            systemParameters = newSystemParameters;
            Results = new FitResults(RootModelType, Name(), newData, IsEpaFitStep, root.GetDfopMetaboliteNames(), new SystemParameters(systemParameters));
            data = newData;
            controller = newController;
            controller.OutputParser = this;
            controller.ProcessExited += Controller_ProcessExited;
            options = newOptions;

            // A compartment with no data and no metabolites ends the step as skipped. FitComplete
            // is raised and nothing is sent to R. A compartment with no data that does have
            // metabolites is allowed to continue.
            foreach (Compartment compartment in root.FlattenedTree)
            {
                if (!data.HasDataFor(compartment.Name))
                {
                    if (!compartment.HasMetabolites)
                    {
                        Results.StepSkipped = true;
                        Completed = false;
                        NotifyFitComplete();
                        return;
                    }
                }
            }

            ApplyInitials(root, initials);

            bool normalisedFlowFractionValues = NormalizeFlowFractions(root, Instructions, initials);
            // The flag also stays true when an earlier step already normalised the fractions.
            Results.FlowFractionsNormalized = fitStepOptions.DidNormaliseFlowFractionsAlready || normalisedFlowFractionValues;

            // Captures the parameter state after initials and normalisation, before the R code is
            // generated.
            root.SaveParameterStateTo(Results.Initials);
            lookupNames = compartmentNameMapping;
            // Clearing the tables stops a repeated Fit from handing each line to two copies of
            // every table.
            parseTables.Clear();
            parseTables.Add(new ParseTable(ParseDecayTimes, OutputDisappearanceTimesStart, null, 3));
            parseTables.Add(new ParseTable(ParseHalfLife, OutputHalfLivesStart, null, 2));
            parseTables.Add(new ParseTable(ParseExtraWSDT, OutputWSAdditionalDTStart, null, 2));
            // The model curve table is the only one with an explicit end marker. The others are
            // given null for it.
            parseTables.Add(new ParseTable(ParseModelFit, "<PLOT MODEL START>", "<PLOT MODEL END>", 2));
            parseTables.Add(new ParseTable(ParseChi2, OutputChi2Start, null, 3));
            parseTables.Add(new ParseTable(ParseCorrelation, OutputParameterCorrelationStart, null, 3));
            parseTables.Add(new ParseTable(ParseFitToData, OutputFitDataStart, null, 6));
            parseTables.Add(new ParseTable(ParseParams, OutputParametersFitStart, null, 2));
            parseTables.Add(new ParseTable(ParseAdditionalStats, OutputAdditionalStatsStart, null, 3));
            parseTables.Add(new ParseTable(ParsePenalties, OutputPenaltiesStart, null, 2));

            // FOMC for IORE is kept only when it was requested and the IORE parameters can be
            // converted. The last option is always false for this run.
            fitStepOptions = new FitStepOptions(
                fitStepOptions.UseExtraSolver,
                fitStepOptions.UseFomcModelForIoreFit && CanCreateFomcParametersFromIore(),
                fitStepOptions.DidUseFomcFittedMeansForIoreInitials,
                fitStepOptions.DidUseExtraSolverWhenFittingPrecursorModel,
                false);

            Results.UsedExtraSolver = fitStepOptions.UseExtraSolver;
            Results.UsedFomcModelForIoreFit = fitStepOptions.UseFomcModelForIoreFit;
            Results.UsedFomcFittedMeansForIoreInitials = fitStepOptions.DidUseFomcFittedMeansForIoreInitials;
            Results.UsedExtraSolverWhenFittingPrecursorModel = fitStepOptions.DidUseExtraSolverWhenFittingPrecursorModel;

            var modelToR = new ModelToR(root, data, options, fitStepOptions, systemParameters);

            // A fully fixed tree uses DoFixed, anything else uses DoAll. The code is wrapped in an
            // R function named f that prints the start and complete markers, and the appended
            // "f()" calls it.
            string func = ModelToR.MakeWrapper(
                IsFitFixed(root)
                    ? modelToR.DoFixed
                    : modelToR.DoAll,
                "f",
                FitStartMessage,
                FitCompleteMessage)
                + "\nf()";

            newController.SendToR(func);
        }

        /// <summary>
        /// Example: with the map {"Parent": "P1"}, "Parent_W" becomes "P1_W", and "M9" is returned
        /// unchanged.
        /// </summary>
        private string LookupMappedName(string compartmentName)
        {
            // Water-sediment phases (Parent_W, Parent_S) are not in the map: they take their
            // compartment's name plus the phase suffix; any other unknown name is kept as it is.
            string baseName = compartmentName.EndsWith("_W", StringComparison.Ordinal) || compartmentName.EndsWith("_S", StringComparison.Ordinal) ? compartmentName.Substring(0, compartmentName.Length - 2) : compartmentName;
            return lookupNames.TryGetValue(compartmentName, out string? name) ? name
                : lookupNames.TryGetValue(baseName, out name) ? name + compartmentName.Substring(baseName.Length) : compartmentName;
        }

        /// <summary>
        /// Fields are the compartment name, DT50 and DT90. "&gt;10,000" or "Inf" becomes
        /// double.MaxValue, and when DT50 is unbounded DT90 is set unbounded without being read. A
        /// record is created only if at least one value is a number or unbounded.
        /// </summary>
        private void ParseDecayTimes(string[] fields, List<string> headers)
        {
            double dt50;
            double dt90;

            if (fields[1].Contains(">10,000") || fields[1].Equals("Inf", StringComparison.InvariantCulture))
            {
                dt50 = double.MaxValue;
                dt90 = double.MaxValue;
            }
            else
            {
                dt50 = double.TryParse(fields[1], NumberStyles.Any, CultureInfo.InvariantCulture, out double result) ? result : double.NaN;

                if (fields[2].Contains(">10,000") || fields[2].Equals("Inf", StringComparison.InvariantCulture))
                {
                    dt90 = double.MaxValue;
                }
                else
                {
                    dt90 = double.TryParse(fields[2], NumberStyles.Any, CultureInfo.InvariantCulture, out result) ? result : double.NaN;
                }
            }

            if (!double.IsNaN(dt50) || !double.IsNaN(dt90))
            {
                if (!this.Results.DataResults.TryGetValue(fields[0], out CompartmentResults compartment))
                {
                    compartment = new CompartmentResults(fields[0], LookupMappedName(fields[0]));
                    this.Results.DataResults.Add(fields[0], compartment);
                }

                compartment.Dt50 = dt50;
                compartment.Dt90 = dt90;
            }
        }

        /// <summary>
        /// Fields are the name and the two half-lives. Only an exact "Inf" counts as unbounded. Any
        /// other unparseable text becomes NaN. A record is always created.
        /// </summary>
        private void ParseHalfLife(string[] fields, List<string> headers)
        {
            if (!this.Results.DataResults.TryGetValue(fields[0], out CompartmentResults compartment))
            {
                compartment = new CompartmentResults(fields[0], LookupMappedName(fields[0]));
                this.Results.DataResults.Add(fields[0], compartment);
            }

            if (fields[1] == "Inf")
            {
                compartment.Dt50K1 = double.MaxValue;
            }
            else
            {
                compartment.Dt50K1 = double.TryParse(fields[1], NumberStyles.Any, CultureInfo.InvariantCulture, out double result) ? result : double.NaN;
            }

            if (fields[2] == "Inf")
            {
                compartment.Dt50K2 = double.MaxValue;
            }
            else
            {
                compartment.Dt50K2 = double.TryParse(fields[2], NumberStyles.Any, CultureInfo.InvariantCulture, out double result2) ? result2 : double.NaN;
            }
        }

        /// <summary>
        /// A "Total" row creates a new "Parent_Total" record holding DT50 and DT90. Every other row
        /// stores Dist50 and Dist90 in that compartment's record, creating the record if needed.
        /// </summary>
        private void ParseExtraWSDT(string[] fields, List<string> headers)
        {
            if (!this.Results.DataResults.TryGetValue(fields[0], out CompartmentResults compartment) && fields[0] != "Total")
            {
                compartment = new CompartmentResults(fields[0], LookupMappedName(fields[0]));
                this.Results.DataResults.Add(fields[0], compartment);
            }

            if (fields[0] == "Total")
            {
                compartment = new CompartmentResults("Parent_Total", "Parent_Total");
                this.Results.DataResults.Add("Parent_Total", compartment);
                if (fields[1] == "Inf")
                {
                    compartment.Dt50 = double.MaxValue;
                }
                else
                {
                    compartment.Dt50 = double.TryParse(fields[1], NumberStyles.Any, CultureInfo.InvariantCulture, out double result) ? result : double.NaN;
                }

                if (fields[2] == "Inf")
                {
                    compartment.Dt90 = double.MaxValue;
                }
                else
                {
                    compartment.Dt90 = double.TryParse(fields[2], NumberStyles.Any, CultureInfo.InvariantCulture, out double result2) ? result2 : double.NaN;
                }
            }
            else
            {
                if (fields[1] == "Inf")
                {
                    compartment.Dist50 = double.MaxValue;
                }
                else
                {
                    compartment.Dist50 = double.TryParse(fields[1], NumberStyles.Any, CultureInfo.InvariantCulture, out double result) ? result : double.NaN;
                }

                if (fields[2] == "Inf")
                {
                    compartment.Dist90 = double.MaxValue;
                }
                else
                {
                    compartment.Dist90 = double.TryParse(fields[2], NumberStyles.Any, CultureInfo.InvariantCulture, out double result2) ? result2 : double.NaN;
                }
            }
        }

        private void ParseAdditionalStats(string[] fields, List<string> headers)
        {
            // R's "-Inf" is swapped for the invariant text of negative infinity, so TryParse
            // returns -Infinity instead of NaN.
            fields = fields
                .Select(x => x == "-Inf" ? double.NegativeInfinity.ToString(CultureInfo.InvariantCulture) : x)
                .ToArray();
            // The "all" row holds the overall R² and model efficiency. Every other row is per
            // compartment.
            if (fields[0] == "all")
            {
                this.Results.ObservedPredictedR2 = double.TryParse(fields[1], NumberStyles.Any, CultureInfo.InvariantCulture, out double result) ? result : double.NaN;
                this.Results.ModelEfficiency = double.TryParse(fields[2], NumberStyles.Any, CultureInfo.InvariantCulture, out double result2) ? result2 : double.NaN;
            }
            else
            {
                if (!this.Results.DataResults.TryGetValue(fields[0], out CompartmentResults compartment))
                {
                    compartment = new CompartmentResults(fields[0], LookupMappedName(fields[0]));
                    this.Results.DataResults.Add(fields[0], compartment);
                }

                compartment.ObservedPredictedR2 = double.TryParse(fields[1], NumberStyles.Any, CultureInfo.InvariantCulture, out double result3) ? result3 : double.NaN;
                compartment.ModelEfficiency = double.TryParse(fields[2], NumberStyles.Any, CultureInfo.InvariantCulture, out double result4) ? result4 : double.NaN;
            }
        }

        private void Controller_ProcessExited(object sender, EventArgs e)
        {
            ErrorOccurred?.Invoke(null, null);
        }

        /// <summary>
        /// True only if M0, every model parameter and every flow fraction to a metabolite are
        /// fixed, recursively down the tree. The one exception: when there is no sink, the last
        /// metabolite's fraction may stay unfixed, because the others determine it. Example: Parent
        /// with no sink, fixed fraction to M1 and free fraction to last M2 still counts as fixed.
        /// </summary>
        public static bool IsFitFixed(Compartment root)
        {
            if (!root.Model.M0.IsFixed)
            {
                return false;
            }

            foreach (ModelParam param in root.Model.Parameters.Values)
            {
                if (!param.IsFixed)
                {
                    return false;
                }
            }

            if (root.HasMetabolites)
            {
                foreach (var flowFraction in root.FlowFractions)
                {
                    if (!flowFraction.Value.IsFixed && root.Metabolites.Contains(flowFraction.Key))
                    {
                        if (root.Metabolites.Last() != flowFraction.Key || root.HasSink)
                        {
                            return false;
                        }
                    }
                }

                foreach (Compartment metabolite in root.Metabolites)
                {
                    if (!IsFitFixed(metabolite))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Every line is echoed to the console, stored, checked for progress and offered to every
        /// parse table. Then the single-line results below are matched. TextResults and Results
        /// must already exist, so Fit has to run first.
        /// </summary>
        public void ParseText(string text)
        {
            Console.Out.WriteLine(text);
            this.TextResults.Add(text);
            this.ParseStatus(text);
            foreach (ParseTable t in parseTables)
            {
                t.Parse(text);
            }

            if (text.Contains(OutputSumSquaredResiduals))
            {
                // Example: "Sum of squared residuals: 0.12" splits on ':' into two parts. A line
                // with any other number of colons is ignored.
                var fields = text.Split(':');
                if (fields.Length == 2)
                {
                    Results.SumOfSquaredResiduals = double.TryParse(fields[1], NumberStyles.Any, CultureInfo.InvariantCulture, out double result) ? result : double.NaN;
                }
            }

            if (text.Contains(OutputResidualStandardError))
            {
                // Example: "Residual standard error: 0.5 on 10 degrees of freedom" gives nine
                // words. Word 3 is the error and word 5 the degrees of freedom.
                var fields = text.Split(' ');
                if (fields.Length == 9)
                {
                    if (int.TryParse(fields[5], NumberStyles.Any, CultureInfo.InvariantCulture, out int result))
                    {
                        Results.DegreesOfFreedom = result;
                    }

                    Results.ResidualStandardError = double.TryParse(fields[3], NumberStyles.Any, CultureInfo.InvariantCulture, out double result2) ? result2 : double.NaN;
                }
            }

            if (text.Contains(OutputIoreRepresentativeHalfLifeStart))
            {
                var fields = text.Split(':');
                if (fields.Length == 2)
                {
                    Results.IoreRepresentativeHalfLife = double.TryParse(fields[1], NumberStyles.Any, CultureInfo.InvariantCulture, out double result) ? result : double.NaN;
                }
            }

            if (text.Contains(OutputFomcBackCalculatedHalfLifeStart))
            {
                var fields = text.Split(':');
                if (fields.Length == 2)
                {
                    Results.FomcRepresentativeHalfLife = double.TryParse(fields[1], NumberStyles.Any, CultureInfo.InvariantCulture, out double result) ? result : double.NaN;
                }
            }

            if (text.Contains(OutputRandomSeedStart))
            {
                // Example: "Random Seed: 123" gives the seed in word 2. The seed is reused by the
                // next Fit call on this step.
                string[] words = text.Split(' ');
                if ((words.Length > 2) && int.TryParse(words[2], NumberStyles.Any, CultureInfo.InvariantCulture, out int seedValue))
                {
                    Results.MCMCSeed = seedValue;
                }
            }

            if (text.StartsWith(OutputErrorInFitCode, StringComparison.InvariantCulture))
            {
                Results.ErrorMessage = text.Substring(OutputErrorInFitCode.Length);
            }

            if (text.Contains(FitStartMessage))
            {
                Completed = false;
            }

            // Each compartment is marked complete, then the results are reordered and
            // post-processed before listeners are told.
            if (text.Contains(FitCompleteMessage))
            {
                foreach (string key in Results.DataResults.Keys)
                {
                    Results.DataResults[key].Completed = true;
                }

                Results.EnsureK1IsDfopFastRate();
                Results.SortDataBasedOnModel();
                Results.PopulateWaterSedimentTotals();
                NotifyFitComplete();
            }
        }

        /// <summary>
        /// Called when the R process closes. It raises FitComplete only if the complete marker has
        /// not already done so.
        /// </summary>
        public void ProcessClosed()
        {
            this.NotifyFitComplete();
        }

        /// <summary>
        /// Raises FitComplete at most once until Completed is cleared again.
        /// </summary>
        private void NotifyFitComplete()
        {
            if (!this.Completed)
            {
                this.FitComplete?.Invoke(this, null);
                this.Completed = true;
            }
        }

        /// <summary>
        /// Column 1 is time, and each later column is matched by position to the header list. A
        /// column whose header names a known compartment is appended to its modelled values. Any
        /// other column goes to ExtraDataResults as (time, value) points. Times are kept only if
        /// some header is a known compartment. Unparseable cells are skipped.
        /// </summary>
        private void ParseModelFit(string[] fields, List<string> headers)
        {
            // If a row's time is not a number, its extra points are recorded at -1.
            double lastDoubleValue = -1;
            bool dataPresent = headers.Any(s => Results.DataResults.ContainsKey(s));
            for (int i = 1; i < fields.Length; i++)
            {
                if (double.TryParse(fields[i], NumberStyles.Any, CultureInfo.InvariantCulture, out double value))
                {
                    if (i == 1)
                    {
                        if (dataPresent)
                        {
                            Results.ModelTimes.Add(value);
                        }

                        lastDoubleValue = value;
                        continue;
                    }

                    if (Results.DataResults.TryGetValue(headers[i], out CompartmentResults compartment))
                    {
                        compartment.Modelled.Add(value);
                    }
                    else
                    {
                        if (!Results.ExtraDataResults.TryGetValue(headers[i], out List<PointD> data))
                        {
                            data = new List<PointD>();
                            Results.ExtraDataResults.Add(headers[i], data);
                        }

                        data.Add(new PointD(lastDoubleValue, value));
                    }
                }
            }
        }

        /// <summary>
        /// The first field names the row. Each later value is keyed by its column header, and the
        /// row replaces any earlier one with the same name.
        /// </summary>
        private void ParseCorrelation(string[] fields, List<string> headers)
        {
            Results.ParamCorrelations[fields[0]] = new Dictionary<string, double>();
            for (int i = 1; i < fields.Length; i++)
            {
                Results.ParamCorrelations[fields[0]][headers[i]] = double.TryParse(fields[i], NumberStyles.Any, CultureInfo.InvariantCulture, out double result) ? result : double.NaN;
            }
        }

        /// <summary>
        /// Fields are time, compartment, observed, then fitted and residual in fields 4 and 5.
        /// Field 3 is not read. A row is appended only if all four numbers parse, so the four lists
        /// stay the same length.
        /// </summary>
        private void ParseFitToData(string[] fields, List<string> headers)
        {
            if (!Results.DataResults.TryGetValue(fields[1], out CompartmentResults compartment))
            {
                compartment = new CompartmentResults(fields[1], LookupMappedName(fields[1]));
                Results.DataResults.Add(fields[1], compartment);
            }

            if (double.TryParse(fields[0], NumberStyles.Any, CultureInfo.InvariantCulture, out double result) && double.TryParse(fields[2], NumberStyles.Any, CultureInfo.InvariantCulture, out double result2) && double.TryParse(fields[4], NumberStyles.Any, CultureInfo.InvariantCulture, out double result3) && double.TryParse(fields[5], NumberStyles.Any, CultureInfo.InvariantCulture, out double result4))
            {
                compartment.Times.Add(result);
                compartment.Observed.Add(result2);
                compartment.Fitted.Add(result3);
                compartment.Residuals.Add(result4);
            }
        }

        /// <summary>
        /// Reports the last whitespace-separated token as progress, tagged MCMC, OLS or IRLS by the
        /// line's prefix. A line whose last token is not a number raises nothing.
        /// </summary>
        private void ParseStatus(string text)
        {
            if (text.StartsWith(OutputIrlsIterationCount, StringComparison.InvariantCulture) ||
                text.StartsWith(OutputModelCostCall, StringComparison.InvariantCulture) ||
                text.StartsWith(OutputMcmcCallNumber, StringComparison.InvariantCulture))
            {
                string identifier;
                if (text.StartsWith(OutputMcmcCallNumber, StringComparison.InvariantCulture))
                {
                    identifier = "MCMC";
                }
                else if (text.StartsWith(OutputModelCostCall, StringComparison.InvariantCulture))
                {
                    identifier = "OLS";
                }
                else
                {
                    identifier = "IRLS";
                }

                var splits = text.Split(new[] { ' ', '\t' },
                    StringSplitOptions.RemoveEmptyEntries);
                if (double.TryParse(splits[splits.Length - 1], NumberStyles.Any, CultureInfo.InvariantCulture, out double result))
                {
                    Progress?.Invoke(this, result, identifier);
                }
            }
        }

        /// <summary>
        /// Long rows (more than four fields) give the mean, the standard error from field 2 and the
        /// t-test from field 4. Rows with more than eight fields also give 90% and 95% bounds from
        /// fields 5 to 8. Shorter rows give only the mean, with NaN error and t-test. The
        /// water-sediment parent names are renamed the same way in both cases.
        /// </summary>
        private void ParseParams(string[] fields, List<string> headers)
        {
            if (fields.Length > 4)
            {
                if (fields[4][0] == '<')
                {
                    fields[4] = TTestEpsilon.ToString(CultureInfo.InvariantCulture);
                }

                if (double.TryParse(fields[1], NumberStyles.Any, CultureInfo.InvariantCulture, out double result))
                {
                    string name;
                    switch (fields[0])
                    {
                        case "Parent_W_0":
                            name = "Parent_0";
                            break;
                        case "Parent_S_0":
                            name = "M0sed_Parent";
                            break;
                        default:
                            name = fields[0];
                            break;
                    }

                    Results.FittedMeans.Add(name, result);
                    Results.FittedTTests.Add(name, double.TryParse(fields[4], NumberStyles.Any, CultureInfo.InvariantCulture, out double result2) ? result2 : double.NaN);
                    Results.FittedErrors.Add(name, double.TryParse(fields[2], NumberStyles.Any, CultureInfo.InvariantCulture, out result2) ? result2 : double.NaN);
                    if (fields.Length > 8)
                    {
                        Results.FittedLower90CI.Add(name, double.TryParse(fields[5], NumberStyles.Any, CultureInfo.InvariantCulture, out result2) ? result2 : double.NaN);
                        Results.FittedUpper90CI.Add(name, double.TryParse(fields[6], NumberStyles.Any, CultureInfo.InvariantCulture, out result2) ? result2 : double.NaN);
                        Results.FittedLower95CI.Add(name, double.TryParse(fields[7], NumberStyles.Any, CultureInfo.InvariantCulture, out result2) ? result2 : double.NaN);
                        Results.FittedUpper95CI.Add(name, double.TryParse(fields[8], NumberStyles.Any, CultureInfo.InvariantCulture, out result2) ? result2 : double.NaN);
                    }
                }
            }
            else if (double.TryParse(fields[1], NumberStyles.Any, CultureInfo.InvariantCulture, out double result3))
            {
                string name;
                switch (fields[0])
                {
                    case "Parent_W_0":
                        name = "Parent_0";
                        break;
                    case "Parent_S_0":
                        name = "M0sed_Parent";
                        break;
                    default:
                        name = fields[0];
                        break;
                }

                Results.FittedMeans.Add(name, result3);
                Results.FittedErrors.Add(name, double.NaN);
                Results.FittedTTests.Add(name, double.NaN);
            }
        }

        private void ParseChi2(string[] fields, List<string> headers)
        {
            // Example: "All data 12.3 2 8" arrives as ["All","data","12.3","2","8"] and is merged
            // to ["All_data","12.3","2","8"], so the values sit at the same positions as in
            // compartment rows.
            if (fields[0] == "All" && fields[1] == "data")
            {
                List<string> tokens = new List<string>(fields);
                tokens.RemoveAt(0);
                tokens[0] = "All_data";
                fields = tokens.ToArray();
            }

            Chi2 chi2;
            if (fields[0] == "All_data")
            {
                chi2 = Results.Chi2;
            }
            else
            {
                if (!Results.DataResults.TryGetValue(fields[0], out CompartmentResults compartment))
                {
                    compartment = new CompartmentResults(fields[0], LookupMappedName(fields[0]));
                    Results.DataResults[fields[0]] = compartment;
                }

                chi2 = compartment.Chi2;
            }

            // Fields 1 to 3 are the error level, the parameter count and the degrees of freedom.
            // Each becomes NaN if it does not parse.
            chi2.Error = double.TryParse(fields[1], NumberStyles.Any, CultureInfo.InvariantCulture, out double result) ? result : double.NaN;
            chi2.Parameters = double.TryParse(fields[2], NumberStyles.Any, CultureInfo.InvariantCulture, out result) ? result : double.NaN;
            chi2.DegreesOfFreedom = double.TryParse(fields[3], NumberStyles.Any, CultureInfo.InvariantCulture, out result) ? result : double.NaN;
        }

        /// <summary>
        /// A penalty overwrites any earlier one with the same name. A row whose value does not
        /// parse is ignored.
        /// </summary>
        private void ParsePenalties(string[] fields, List<string> headers)
        {
            if (double.TryParse(fields[1], NumberStyles.Any, CultureInfo.InvariantCulture, out double result))
            {
                Results.Penalties[fields[0]] = result;
            }
        }

        /// <summary>
        /// The progress value is the number ParseStatus reads at the end of a status line. The
        /// identifier is "MCMC", "OLS" or "IRLS".
        /// </summary>
        public delegate void FitProgressEvent(FitStep source, double progress, string identifier);
    }
}
