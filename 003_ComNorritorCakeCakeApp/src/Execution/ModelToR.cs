/*
 * Builds the R script text for fitting a compartment model. It walks the compartment tree from the
 * root to emit the model definition, the observation data frame, the initial parameter and state
 * vectors, the lower and upper bound vectors, the names of fixed parameters and fixed initial
 * states, and one of three fit calls. Each recursive walk shares the addedCompartments name set,
 * so every public property that walks the tree clears it first. A compartment reached twice, or
 * through a loop, is visited only once. DoAll joins the pieces so that each R variable is assigned
 * before the fit call reads it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Com.Norritor.Cake.CakeApp.Model;
using Com.Norritor.Cake.CakeApp.Utilities;

namespace Com.Norritor.Cake.CakeApp.Execution;

internal class ModelToR
{
    /// <summary>
    /// Turns one parameter into the R text of its value; an empty result tells the tree walkers to
    /// leave that entry out.
    /// </summary>
    private delegate string ParseParam(ModelParam modelParam);

    private readonly Compartment rootCompartment;
    private readonly DataSet dataSet;
    private readonly FitOptions fitOptions;

    private readonly SystemParameters systemParameters;

    private readonly FitStepOptions fitStepOptions;

    /// <summary>
    /// ParameterParser uses this both to compare initial values with bounds after rounding and to
    /// size the step that moves a value away from a bound.
    /// </summary>
    internal const int BoundMarginSignificantFigures = 6;

    /// <summary>
    /// These are the R variable names that the generated assignments define. RunModel and DoFixed
    /// write the same names as literals, so renaming a constant here needs a matching change there.
    /// </summary>
    public const string MODEL = @"model";
    public const string OBSERVED = @"observed";
    public const string PARAMS_INI = @"params.ini";
    public const string STATE_INI = @"state.ini";
    public const string LOWER = @"lower";
    public const string UPPER = @"upper";
    public const string FIXED_PARMS = @"fixed_parms";
    public const string FIXED_INITIALS = @"fixed_initials";

    /// <summary>
    /// This matches the variable that RunModel assigns and ResultsCommands reads, but both write
    /// "fit" literally.
    /// </summary>
    public const string RESULTS = @"fit";
    public const string PLOT_MODEL_START = "<PLOT MODEL START>";
    public const string PLOT_MODEL_END = "<PLOT MODEL END>";

    /// <summary>
    /// This is the visited set for the current walk, keyed by compartment name. Only the presence
    /// of a key is tested; the bool values are never read.
    /// </summary>
    private readonly Dictionary<string, bool> addedCompartments;

    /// <summary>
    /// Must be performed before generating any R script code, in case the model being converted has been
    /// converted before into an object of the current instance of this class.
    /// </summary>
    private void ClearAddedCompartments()
    {
        addedCompartments.Clear();
    }

    /// <summary>
    /// This is used to detect loops in the model. Without this check the code which prints the results for example,
    /// which visits each compartment, will fail at runtime.
    /// This test to record a condition <code>!addedCompartments.Contains(compartment)</code>
    /// is done multiple places in this code.
    /// The set is initialised by <see cref="ClearAddedCompartments"/>.
    /// </summary>
    private void RecordAddedCompartment(Compartment compartment)
    {
        // TryAdd makes repeated recording harmless, which BuildStateIni relies on because it may
        // record the same compartment up to three times.
        addedCompartments.TryAdd(compartment.Name, true);
    }

    /// <summary>
    /// Returns true while the name has not been visited in the current walk; each recursive builder
    /// checks this before descending into a metabolite.
    /// </summary>
    private bool CanAddCompartment(Compartment compartment) => !addedCompartments.ContainsKey(compartment.Name);

    /// <summary>
    /// Nothing is generated here; each property builds its text from these inputs when it is read.
    /// </summary>
    public ModelToR(Compartment root, DataSet data,
        FitOptions options, FitStepOptions fitStepOptions,
        SystemParameters systemParameters)
    {
        rootCompartment = root;
        dataSet = data;
        fitOptions = options;
        this.fitStepOptions = fitStepOptions;

        addedCompartments = new Dictionary<string, bool>();

        this.systemParameters = systemParameters;
    }

    /// <summary>
    /// Each compartment becomes a named list entry, joined with ", " in depth-first order. For
    /// example, a root P with one metabolite M gives model&lt;-CakeModel(P=list(type="SFO", to="M",
    /// sink=TRUE), M=list(...)).
    /// </summary>
    public string CreateModelR
    {
        get
        {
            ClearAddedCompartments();
            return "model<-CakeModel(" + CompartmentsToList(rootCompartment) + ")";
        }
    }

    /// <summary>
    /// Strips every trailing comma, because the list builders end each entry with one. For example,
    /// ("lower", "a=1,b=2,") gives lower&lt;-c(a=1,b=2). An empty list gives name&lt;-c().
    /// </summary>
    private static string AssignList(string varName, string list)
    {
        var code = new StringBuilder();
        code.Append(varName);
        code.Append("<-c(");
        code.Append(list.TrimEnd(','));
        code.Append(')');
        return code.ToString();
    }

    public string CreateInitParams
    {
        get
        {
            ClearAddedCompartments();
            // ParameterParser never returns an empty string, so every listed parameter of every
            // reachable compartment appears here, fixed ones included.
            var list = CreateParamList(rootCompartment, ParameterParser);
            return AssignList(PARAMS_INI, list);
        }
    }

    public string CreateLowerLimits
    {
        get
        {
            // Fixed parameters give an empty string, so they are dropped from the bound vector; a
            // missing limit becomes R's -Inf.
            string ParamParser(ModelParam modelParam)
            {
                if (modelParam.IsFixed == true)
                {
                    return string.Empty;
                }
                return modelParam.LowerLimit.HasValue
                    ? modelParam.LowerLimit.Value.ToString(CultureInfo.InvariantCulture)
                    : "-Inf";
            }

            ClearAddedCompartments();
            // The bound vector covers initial states and parameters together, with the states
            // first, and one parser is used for both.
            var list = BuildStateIni(rootCompartment, ParamParser);
            // Renames the root's state entry with a _0 suffix; for example, Parent=0 becomes
            // Parent_0=0.
            list = list.Replace(rootCompartment.Name + '=', rootCompartment.Name + "_0=");
            // The state walk has already marked every reachable compartment as visited. Clearing
            // the set again lets the parameter walk reach them; without it, only the root's
            // parameters would be listed.
            ClearAddedCompartments();
            list += CreateParamList(rootCompartment, ParamParser);
            return AssignList(LOWER, list);
        }
    }

    /// <summary>
    /// Follows the same steps as CreateLowerLimits, with UpperLimit and Inf in place of LowerLimit
    /// and -Inf.
    /// </summary>
    public string CreateUpperLimits
    {
        get
        {
            string ParamParser(ModelParam modelParam)
            {
                if (modelParam.IsFixed == true)
                {
                    return string.Empty;
                }
                return modelParam.UpperLimit.HasValue
                    ? modelParam.UpperLimit.Value.ToString(CultureInfo.InvariantCulture)
                    : "Inf";
            }

            ClearAddedCompartments();
            var list = BuildStateIni(rootCompartment, ParamParser);
            list = list.Replace(rootCompartment.Name + '=', rootCompartment.Name + "_0=");
            ClearAddedCompartments();
            list += CreateParamList(rootCompartment, ParamParser);
            return AssignList(UPPER, list);
        }
    }

    public string CreateStateIni
    {
        get
        {
            ClearAddedCompartments();
            // Uses each compartment's M0, plus M0sed for water–sediment models. No _0 renaming is
            // applied here, unlike in the bound vectors.
            var list = BuildStateIni(rootCompartment, ParameterParser);
            return AssignList(STATE_INI, list);
        }
    }

    /// <summary>
    /// Free parameters whose start value equals or passes a limit, compared at
    /// BoundMarginSignificantFigures, are moved just inside that limit; fixed parameters pass
    /// through unchanged. For example, an initial value of 1.0000001 with an upper limit of 1
    /// rounds to 1 on both sides. The value then becomes 1 minus the epsilon for 1 at six
    /// significant figures.
    /// </summary>
    private static string ParameterParser(ModelParam modelParam)
    {
        double paramValue = modelParam.InitialValue;

        if (!modelParam.IsFixed)
        {
            if (modelParam.LowerLimit.HasValue)
            {
                if (MoreMath.RoundToSignificantFigures(paramValue, BoundMarginSignificantFigures) <=
                    MoreMath.RoundToSignificantFigures(modelParam.LowerLimit.Value, BoundMarginSignificantFigures))
                {
                    paramValue = modelParam.LowerLimit.Value + MoreMath.GetEpsilonAtSignificantFigures(
                        modelParam.LowerLimit.Value, BoundMarginSignificantFigures);
                }
            }

            // This check runs on the value after any lower-bound adjustment.
            if (modelParam.UpperLimit.HasValue)
            {
                if (MoreMath.RoundToSignificantFigures(paramValue, BoundMarginSignificantFigures) >=
                    MoreMath.RoundToSignificantFigures(modelParam.UpperLimit.Value, BoundMarginSignificantFigures))
                {
                    paramValue = modelParam.UpperLimit.Value - MoreMath.GetEpsilonAtSignificantFigures(
                        modelParam.UpperLimit.Value, BoundMarginSignificantFigures);
                }
            }
        }

        // Invariant culture keeps '.' as the decimal separator in the R text, whatever the current
        // locale is.
        return paramValue.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Walks the tree depth-first and emits Name=value for each compartment, or Name_W= and Name_S=
    /// for water–sediment models, each with a trailing comma.
    /// </summary>
    private string BuildStateIni(Compartment compartment, ParseParam parseParameterDelegate)
    {
        // An empty result from the delegate means the parameter is excluded, as the bound parsers
        // do for fixed values. The compartment is then left out of the list.
        string list = parseParameterDelegate(compartment.Model.M0);

        if (!string.IsNullOrEmpty(list))
        {
            // The water state of a water–sediment compartment carries _W, matching the state names
            // that WSCompartmentToList defines.
            if (compartment.Model.Type == ModelType.WS_SFO_Mod ||
                compartment.Model.Type == ModelType.WS_SFO_Reg)
            {
                list = $"{compartment.Name}_W={list}" + ',';
            }
            else
            {
                list = $"{compartment.Name}={list}" + ',';
            }

            // Compartments are also recorded below, before their metabolites are visited, even
            // when nothing is written for them.
            RecordAddedCompartment(compartment);
        }

        // Add initial state condition for sediment phase
        if (compartment.Model.Type == ModelType.WS_SFO_Mod || compartment.Model.Type == ModelType.WS_SFO_Reg)
        {
            // The sediment state takes its start value from the M0sed parameter and is written as
            // Name_S.
            string msed = parseParameterDelegate(compartment.Model.Parameters[ModelParameterNames.M0sed]);

            if (!string.IsNullOrEmpty(msed))
            {
                list += $"{compartment.Name}_S={msed},";
                RecordAddedCompartment(compartment);
            }
        }

        // Recording before the loop means a metabolite that leads back to this compartment does
        // not revisit it.
        RecordAddedCompartment(compartment);
        if (compartment.HasMetabolites)
        {
            foreach (var m in compartment.Metabolites!)
            {
                if (CanAddCompartment(m))
                {
                    list += BuildStateIni(m, parseParameterDelegate);
                }
            }
        }

        return list;
    }

    /// <summary>
    /// Emits each compartment's rate parameters under names built from the compartment name. It
    /// then emits each flow fraction, followed by that metabolite's own subtree, depth-first. The
    /// node is recorded on entry, so callers must clear the set before the first call.
    /// </summary>
    private string CreateParamList(Compartment node, ParseParam parsingDelegate)
    {
        RecordAddedCompartment(node);
        var list = string.Empty;

        var modelType = node.Model.Type;
        var modelParams = node.Model.Parameters;

        // When this option is on, an IORE compartment is written as FOMC: its parameters are
        // converted, and the switch falls to the default case. CompartmentToList applies the same
        // substitution, so the model type and parameter names agree.
        if (modelType == ModelType.IORE && fitStepOptions.UseFomcModelForIoreFit)
        {
            modelType = ModelType.FOMC;
            modelParams = FomcIoreParametersConverter.CreateFomcModelParamsFromIore(modelParams);
        }

        switch (modelType)
        {
            case ModelType.SFO:
                var sfoK = parsingDelegate(modelParams["k"]);
                if (!string.IsNullOrEmpty(sfoK))
                {
                    list += $"k_{node.Name}={sfoK},";
                }

                break;
            case ModelType.IORE:
                var ioreK = parsingDelegate(modelParams["k"]);
                if (!string.IsNullOrEmpty(ioreK))
                {
                    list += $"k_{node.Name}={ioreK},";
                }

                var ioreN = parsingDelegate(modelParams["N"]);
                if (!string.IsNullOrEmpty(ioreN))
                {
                    // The IORE exponent is written as plain N, without the compartment name that
                    // the rate constant carries.
                    list += "N=" + ioreN + ',';
                }

                break;

            case ModelType.DFOP:
                var dfopK1 = parsingDelegate(modelParams["k1"]);
                if (!string.IsNullOrEmpty(dfopK1))
                {
                    list += $"k1_{node.Name}={dfopK1},";
                }

                var dfopK2 = parsingDelegate(modelParams["k2"]);
                if (!string.IsNullOrEmpty(dfopK2))
                {
                    list += $"k2_{node.Name}={dfopK2},";
                }

                var dfopG = parsingDelegate(modelParams["g"]);
                if (!string.IsNullOrEmpty(dfopG))
                {
                    list += $"g_{node.Name}={dfopG},";
                }

                break;

            case ModelType.WS_SFO_Reg:
                var wsKw = parsingDelegate(modelParams["kw"]);
                if (!string.IsNullOrEmpty(wsKw))
                {
                    list += $"k_{node.Name}_W={wsKw},";
                }

                var wsKsReg = parsingDelegate(modelParams["ks"]);
                if (!string.IsNullOrEmpty(wsKsReg))
                {
                    list += $"k_{node.Name}_S={wsKsReg},";
                }

                var wsAlphaw = parsingDelegate(modelParams["alphaw"]);
                if (!string.IsNullOrEmpty(wsAlphaw))
                {
                    list += $"alpha_{node.Name}_W_to_{node.Name}_S={wsAlphaw},";
                }

                var wsAlphas = parsingDelegate(modelParams["alphas"]);
                if (!string.IsNullOrEmpty(wsAlphas))
                {
                    list += $"alpha_{node.Name}_S_to_{node.Name}_W={wsAlphas},";
                }

                break;

            case ModelType.WS_SFO_Mod:
                var wsKwMod = parsingDelegate(modelParams["kw"]);
                if (!string.IsNullOrEmpty(wsKwMod))
                {
                    list += $"k_{node.Name}_W={wsKwMod},";
                }

                var wsKsMod = parsingDelegate(modelParams["ks"]);
                if (!string.IsNullOrEmpty(wsKsMod))
                {
                    list += $"k_{node.Name}_S={wsKsMod},";
                }

                var wsAlpha = parsingDelegate(modelParams["alphas"]);
                if (!string.IsNullOrEmpty(wsAlpha))
                {
                    // Only the sediment-to-water alpha is written, under the fixed name
                    // alpha_Parent_S.
                    list += "alpha_Parent_S=" + wsAlpha + ',';
                }

                break;

            default:
                // Other model types use their parameter keys directly as R names; M0 is skipped
                // because it is part of the state vector.
                foreach (var key in modelParams.Keys)
                {
                    //Initial conditions are set in other controls
                    if (key == "M0")
                    {
                        continue;
                    }

                    var md = parsingDelegate(modelParams[key]);
                    if (!string.IsNullOrEmpty(md))
                    {
                        list += key + '=' + md + ',';
                    }
                }

                break;
        }

        if (node.HasMetabolites)
        {
            // With n metabolites, the last flow fraction is written only when the compartment also
            // has a sink. For example, two metabolites and no sink give only f_P_to_M1.
            int n = node.Metabolites!.Count;
            for (var i = 0; i < n; i++)
            {
                if (i < n - 1 || node.HasSink)
                {
                    // FlowFractions is indexed by the metabolite object, not by its name.
                    var f = parsingDelegate(node.FlowFractions![node.Metabolites[i]]);
                    if (!string.IsNullOrEmpty(f))
                    {
                        list += $"f_{node.Name}_to_{node.Metabolites[i].Name}={f},";
                    }
                }

                // A metabolite reached from a second parent still gets that parent's flow
                // fraction, but its own parameters are listed only once.
                if (CanAddCompartment(node.Metabolites[i]))
                {
                    list += CreateParamList(node.Metabolites[i], parsingDelegate);
                }
            }
        }

        return list;
    }

    /// <summary>
    /// Reuses the parameter walk with a parser that marks each entry T or F, then keeps the names
    /// of the T entries. For example, "k_P=T,f_P_to_M=F," gives fixed_parms&lt;-c("k_P"). Initial
    /// states are not included, because CreateParamList skips M0.
    /// </summary>
    public string FixedParams
    {
        get
        {
            ClearAddedCompartments();
            var modelParamList = CreateParamList(rootCompartment, modelParam => modelParam.IsFixed ? "T" : "F");
            var fixedParams = string.Empty;
            foreach (var param in modelParamList.Split(','))
            {
                var fIndex = param.IndexOf("=T", StringComparison.Ordinal);
                if (fIndex >= 0)
                {
                    fixedParams += '"' + param.Substring(0, fIndex) + "\",";
                }
            }

            return AssignList(FIXED_PARMS, fixedParams);
        }
    }

    public string FixedInitials
    {
        get
        {
            ClearAddedCompartments();
            var fixedInitials = FixedInitial(rootCompartment);
            return AssignList(FIXED_INITIALS, fixedInitials);
        }
    }

    /// <summary>
    /// Collects the quoted names of initial states whose M0, or M0sed for the sediment phase, is
    /// fixed. It walks depth-first and uses the same _W and _S naming as BuildStateIni.
    /// </summary>
    private string FixedInitial(Compartment root)
    {
        var cmd = string.Empty;
        RecordAddedCompartment(root);

        if (root.Model.Type == ModelType.WS_SFO_Reg || root.Model.Type == ModelType.WS_SFO_Mod)
        {
            if (root.Model.M0.IsFixed)
            {
                cmd += '"' + root.Name + "_W\",";
            }

            if (root.Model.Parameters[ModelParameterNames.M0sed].IsFixed)
            {
                cmd += '"' + root.Name + "_S\",";
            }
        }
        else
        {
            if (root.Model.M0.IsFixed)
            {
                cmd += '"' + root.Name + "\",";
            }
        }

        // Checks Metabolites for null directly rather than through HasMetabolites; an empty list
        // simply skips the loop.
        if (root.Metabolites != null)
        {
            foreach (var metabolite in root.Metabolites)
            {
                if (CanAddCompartment(metabolite))
                {
                    cmd += FixedInitial(metabolite);
                }
            }
        }

        return cmd;
    }

    /// <summary>
    /// A water–sediment compartment becomes two entries, Name_W and Name_S; any other type becomes
    /// one Name=list(...) entry. The compartment is recorded after its own entry is built and
    /// before its metabolites are visited.
    /// </summary>
    private string CompartmentsToList(Compartment compartment)
    {
        var list = string.Empty;

        if (compartment.Model.Type == ModelType.WS_SFO_Reg || compartment.Model.Type == ModelType.WS_SFO_Mod)
        {
            // Beta is passed for every water–sediment compartment, but it is written only for
            // WS_SFO_Mod.
            list += WSCompartmentToList(compartment, systemParameters.Beta);
        }
        else
        {
            list = compartment.Name + "=list(" + CompartmentToList(compartment, fitStepOptions.UseFomcModelForIoreFit) +
                   ')';
        }

        RecordAddedCompartment(compartment);

        if (compartment.Metabolites != null && compartment.Metabolites.Count > 0)
        {
            foreach (var m in compartment.Metabolites)
            {
                if (CanAddCompartment(m))
                {
                    list = list + ", " + CompartmentsToList(m);
                }
            }
        }

        return list;
    }

    /// <summary>
    /// Each row of cmdlist holds the phase's state name, the phase, the other phase and the other
    /// phase's state name. Under WS_SFO_Reg, a phase links to the other through with=. Under
    /// WS_SFO_Mod, the other phase's name becomes the key and beta is added. For example, P under
    /// Reg gives P_W=list(type="SFO", phase="water", with="P_S", sink=TRUE), P_S=list(...).
    /// </summary>
    private static string WSCompartmentToList(Compartment compartment, double betaValue)
    {
        var cmdlist = new List<List<string>>();

        var watercmds = new List<string>()
            { compartment.Name + "_W", "water", "sediment", compartment.Name + "_S" };
        cmdlist.Add(watercmds);

        var sedimcmds = new List<string>()
            { compartment.Name + "_S", "sediment", "water", compartment.Name + "_W" };
        cmdlist.Add(sedimcmds);

        var type = "SFO";
        var retval = new List<string>();
        foreach (var cmd in cmdlist)
        {
            var res = string.Empty;
            res = res + cmd[0] + "=list(";
            res = res + "type=\"" + type + "\", ";
            res = res + "phase=\"" + cmd[1] + "\", ";
            if (compartment.Model.Type == ModelType.WS_SFO_Reg)
            {
                res = res + "with=\"" + cmd[3] + "\", ";
            }
            else
            {
                res = res + cmd[2] + "=\"" + cmd[3] + "\", ";
                res += "beta=";
                res = res + betaValue.ToString(CultureInfo.InvariantCulture) + ", ";
            }

            res += "sink=";
            res += compartment.HasSink ? "TRUE)" : "FALSE)";
            retval.Add(res);
        }

        return string.Join(", ", retval);
    }

    /// <summary>
    /// Builds the inside of one list entry: the type, then to= with one quoted name or a c() vector
    /// for several metabolites, then sink. For example, metabolites M1 and M2 give to=c("M1","M2").
    /// </summary>
    private static string CompartmentToList(Compartment compartment,
        bool useFomcModelForIoreFit)
    {
        // The enum name is written as the R type string. IORE becomes FOMC under the same option
        // that CreateParamList checks.
        var list = "type=\"" +
                   (compartment.Model.Type == ModelType.IORE && useFomcModelForIoreFit
                       ? ModelType.FOMC
                       : compartment.Model.Type)
                   + "\", ";

        if (compartment.Metabolites is { Count: > 0 })
        {
            if (compartment.Metabolites.Count == 1)
            {
                list = list + "to=\"" + compartment.Metabolites[0].Name + "\", ";
            }
            else
            {
                var metabolites = string.Join(",", compartment.Metabolites.Select(m => '\"' + m.Name + '\"'));
                list = list + "to=c(" + metabolites + "), ";
            }
        }

        list += "sink=";
        list += compartment.HasSink ? "TRUE" : "FALSE";
        return list;
    }

    /// <summary>
    /// Sets fit to NULL first, so fit stays defined even if the fit call fails. Every branch passes
    /// the variables that the other properties assign, so those assignments must come earlier in
    /// the script.
    /// </summary>
    public string RunModel
    {
        get
        {
            var code = new StringBuilder();
            code.Append("fit <- NULL\n");
            switch (fitOptions.OptimiserType)
            {
                case OptimiserType.OLS:
                    code.Append("fit<-CakeOlsFit(");
                    code.Append("model,");
                    code.Append("observed,");
                    code.Append("parms.ini=params.ini,");
                    code.Append("state.ini=state.ini,");
                    code.Append("lower=lower,");
                    code.Append("upper=upper,");
                    code.Append("fixed_parms=fixed_parms,");
                    code.Append("fixed_initials=fixed_initials,");
                    code.Append("atol=" + fitOptions.ConvergenceTolerance.ToString(CultureInfo.InvariantCulture) + ",");
                    // bool.ToString gives True or False, and upper-casing turns that into R's TRUE
                    // or FALSE.
                    code.Append("useExtraSolver=" + fitStepOptions.UseExtraSolver
                        .ToString(CultureInfo.InvariantCulture).ToUpperInvariant() + ",");
                    code.Append("control=list(maxiter=" + fitOptions.FitStepIterations
                        .ToString(CultureInfo.InvariantCulture) + ")");
                    code.Append(')');
                    break;
                case OptimiserType.MCMC:
                    code.Append("fit<-CakeMcmcFit(");
                    code.Append("model,");
                    code.Append("observed,");
                    code.Append("parms.ini=params.ini,");
                    code.Append("state.ini=state.ini,");
                    code.Append("lower=lower,");
                    code.Append("upper=upper,");
                    code.Append("fixed_parms=fixed_parms,");
                    code.Append("fixed_initials=fixed_initials,");
                    // The seed argument is omitted entirely when no seed is set.
                    if (fitOptions.McmcRandomSeed is not null)
                    {
                        code.Append("seed=" + fitOptions.McmcRandomSeed + ',');
                    }

                    code.Append("niter=" + fitOptions.McmcIterations.ToString(CultureInfo.InvariantCulture) + ",");
                    code.Append("atol=" + fitOptions.ConvergenceTolerance.ToString(CultureInfo.InvariantCulture) + ",");
                    code.Append("useExtraSolver=" + fitStepOptions.UseExtraSolver
                        .ToString(CultureInfo.InvariantCulture).ToUpperInvariant() + ",");
                    code.Append("control=list(maxiter=" + fitOptions.FitStepIterations
                        .ToString(CultureInfo.InvariantCulture) + ")");
                    code.Append(')');
                    break;
                // IRLS is also used for any other optimiser value; it adds inner irls.control
                // settings beside the outer maxiter.
                case OptimiserType.IRLS:
                default:
                    code.Append("fit<-CakeIrlsFit(");
                    code.Append("model,");
                    code.Append("observed,");
                    code.Append("parms.ini=params.ini,");
                    code.Append("state.ini=state.ini,");
                    code.Append("lower=lower,");
                    code.Append("upper=upper,");
                    code.Append("fixed_parms=fixed_parms,");
                    code.Append("fixed_initials=fixed_initials,");
                    code.Append("atol=" + fitOptions.ConvergenceTolerance.ToString(CultureInfo.InvariantCulture) + ",");
                    code.Append("useExtraSolver=" + fitStepOptions.UseExtraSolver
                        .ToString(CultureInfo.InvariantCulture).ToUpperInvariant() + ",");
                    code.Append("control=list(irls.control=list(maxIter=" +
                                fitOptions.IrlsMaxIterations +
                                ",tol=" + fitOptions.IrlsTolerance.ToString(CultureInfo.InvariantCulture) +
                                "),maxiter=" + fitOptions.FitStepIterations.ToString((CultureInfo.InvariantCulture)) +
                                ")");
                    code.Append(')');
                    break;
            }

            return code.ToString();
        }
    }

    /// <summary>
    /// The order of these parts is required, because each assignment must come before the fit call
    /// that reads it. CreateObserved and ResultsCommands already end with newlines, so none is
    /// added after them.
    /// </summary>
    public string DoAll
    {
        get
        {
            var r = new StringBuilder();
            r.Append(CreateModelR + '\n');
            r.Append(CreateObserved);
            r.Append(CreateInitParams + '\n');
            r.Append(CreateStateIni + '\n');
            r.Append(CreateLowerLimits + '\n');
            r.Append(CreateUpperLimits + '\n');
            r.Append(FixedParams + '\n');
            r.Append(FixedInitials + '\n');
            r.Append(RunModel + '\n');
            r.Append(ResultsCommands);
            return r.ToString();
        }
    }

    /// <summary>
    /// Builds the model, observations, initial parameters and states, but no bounds or fit call,
    /// and passes them straight to CakeNullPlot.
    /// </summary>
    public string DoFixed
    {
        get
        {
            var r = new StringBuilder();
            r.Append(CreateModelR + '\n');
            r.Append(CreateObserved);
            r.Append(CreateInitParams + '\n');
            r.Append(CreateStateIni + '\n');
            r.Append("CakeNullPlot(");
            r.Append("model,");
            r.Append("params.ini,");
            r.Append("state.ini,");
            r.Append("observed,");
            r.Append("atol=" + fitOptions.ConvergenceTolerance.ToString(CultureInfo.InvariantCulture));
            r.Append(")\n");
            return r.ToString();
        }
    }

    /// <summary>
    /// Defines an R function named fnName that runs the commands inside try and prints any error
    /// instead of stopping. The optional start and end messages are printed around the commands, so
    /// the end message also appears after an error.
    /// </summary>
    public static string MakeWrapper(string commands, string fnName, string startMessage, string endMessage)
    {
        return fnName + "<-function(){\n" +
               (string.IsNullOrEmpty(startMessage) ? string.Empty : " cat('" + startMessage + "\\n')\n") +
               " tres<-try({\n" +
               commands +
               "})\n" + " if ( inherits(tres, 'try-error') ) { cat('Error in fit code:', encodeString(tres), '\\n'); }\n" +
               (!string.IsNullOrEmpty(endMessage) ? " cat('" + endMessage + "\\n')\n" : string.Empty) +
               "}\n";
    }

    /// <summary>
    /// Reads the fit variable assigned by RunModel; it is static because it uses no instance state.
    /// </summary>
    public static string ResultsCommands
    {
        get
        {
            var command = new StringBuilder();
            command.Append("print(summary(fit,cov=TRUE))\n");
            command.Append("cat('\\n')\n");
            command.Append("CakeDoPlot(fit)\n");
            return command.ToString();
        }
    }

    /// <summary>
    /// Emits parallel names, times and values vectors in long format and builds the observed data
    /// frame from them. For a water–sediment root, each name is looked up with _W and _S suffixes.
    /// For example, a row at time 7 with P=50 and M=NaN adds only (P, 7, 50).
    /// </summary>
    public string CreateObserved
    {
        get
        {
            var complist = new List<string>();
            if (rootCompartment.Model.Type == ModelType.WS_SFO_Reg ||
                rootCompartment.Model.Type == ModelType.WS_SFO_Mod)
            {
                foreach (var c in rootCompartment.Names)
                {
                    complist.Add(c + "_W");
                    complist.Add(c + "_S");
                }
            }
            else
            {
                // complist then refers to the Names list itself; it is only read below.
                complist = rootCompartment.Names;
            }

            var Names = new List<string>();
            var Times = new List<double>();
            var Values = new List<double>();

            // Sort the observations before writing them out.
            // Tests were failing due to convergence problems, probably caused by the order of observations.
            var observations = new List<Observation>();
            observations.AddRange(dataSet.Data);
            // Sorting uses Observation's default comparison, applied to a copy, so dataSet.Data
            // keeps its order.
            observations.Sort();
            foreach (var row in observations)
            {
                if (double.IsNaN(row.Time))
                {
                    // Ignore observations with invalid times
                    continue;
                }

                foreach (var compName in complist)
                {
                    if (row.Concentrations.TryGetValue(compName, out var dblvalue) && !double.IsNaN(dblvalue))
                    {
                        Names.Add(compName);
                        Times.Add(row.Time);
                        Values.Add(dblvalue);
                    }
                }
            }

            // Each list helper leaves a trailing comma, which AssignList strips.
            return string.Empty +
                   AssignList("names", StringsToList(Names)) + '\n' +
                   AssignList("times", DoublesToList(Times)) + '\n' +
                   AssignList("values", DoublesToList(Values)) + '\n' +
                   "observed<-data.frame(name=names,time=times,value=values)\n";
        }
    }

    /// <summary>
    /// Writes each value in invariant culture followed by a comma, so an empty sequence gives an
    /// empty string.
    /// </summary>
    private static string DoublesToList(IEnumerable<double> data)
    {
        var r = new StringBuilder();
        foreach (var i in data)
        {
            r.Append(i.ToString(CultureInfo.InvariantCulture));
            r.Append(',');
        }

        return r.ToString();
    }

    /// <summary>
    /// Wraps each string in double quotes and appends a comma; for example, P and M give "P","M",.
    /// </summary>
    private static string StringsToList(IEnumerable<string> data)
    {
        var r = new StringBuilder();
        foreach (var str in data)
        {
            r.Append('"');
            r.Append(str);
            r.Append("\",");
        }

        return r.ToString();
    }
}
