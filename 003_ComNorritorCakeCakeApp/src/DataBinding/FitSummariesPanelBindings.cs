/*
 * Builds the data that the fit summaries panel binds to. One part is a DataTable with one row per
 * completed fit, or, for NAFTA fits, one row per SFO, DFOP or IORE step that exists; the other is
 * a set of per-compartment summary dictionaries for a single fit given by its display string. The
 * table's columns are laid out first from every compartment name across the completed fits, then
 * PopulateFitSummaryRow fills cells using the same 'substance:header' names, so both passes have
 * to expand compartments and apply CollapsedCompartments in the same way. The per-fit lookups
 * parse the name with UniqueFitIdentifier, find the sequence with GetFitSequenceByName and find
 * the chosen step with GetFitStepAndCompartments.
 */
using System.Data;
using Com.Norritor.Cake.CakeApp.Execution;
using Com.Norritor.Cake.CakeApp.Model;
using Com.Norritor.Cake.CakeApp.Utilities;
using System.Diagnostics.CodeAnalysis;

namespace Com.Norritor.Cake.CakeApp.DataBinding;

[SuppressMessage("Style", "IDE0005:Using directive is unnecessary.", Justification = "These classes aren't referenced anywhere but in the WPF UI")]
public class FitSummariesPanelBindings : BaseBindings
{
    public const string FitSequenceColHeader = "Fit Sequence";
    public const string ParentModelColHeader = "Parent Model";
    public const string ExtraSolverColHeader = "Extra Solver";
    public const string ChiSquaredColHeader = "Chi-Squared (%)";
    public const string ConfidenceMeasureColHeader = "Rate Parameters";
    public const string StatisticalAssessmentColHeader = "Statistical Assessment";


    /// <summary>
    /// Static, so the id list of the last rebuilt table is shared by every instance of this class;
    /// a rebuild by one instance updates it for all of them.
    /// </summary>
    private static IEnumerable<Guid> currentFitsInTable = new List<Guid>();
    private readonly FitRunnerBindings runnerBindings;
    private readonly DataModel source;

    public string TimeUnits => source.StudyOptions.TimeUnits;

    /// <summary>
    /// These headers include the current time units, so column names change with
    /// StudyOptions.TimeUnits; a table built before a change keeps the old names.
    /// </summary>
    public string Dt50ColHeader => $"DT50 ({TimeUnits})";
    public string Dt90ColHeader => $"DT90 ({TimeUnits})";

    public string RepresentativeDt50ColHeader => $"Representative DT50 ({TimeUnits})";

    public string SecurityClassifier => source.StudyOptions.SecurityClassifier;

    public int DecayTimeThreshold => source.StudyOptions.DecayTimeThresholdAsInt;

    public FitSummariesPanelBindings(DataModel source, FitRunnerBindings runnerBindings)
    {
        this.source = source;
        this.runnerBindings = runnerBindings;
        runnerBindings.PropertyChanged += RunnerBinding_PropertyChanged;
        // Collapsed compartments are set before any table is built, because both the column layout
        // and the row filling read them.
        RefreshCollapsedCompartments();
    }

    /// <summary>
    /// Stays null until UpdateFitSummariesTable runs, because the constructor does not build a
    /// table.
    /// </summary>
    public DataTable FitSummariesDataTable { get; private set; }

    /// <summary>
    /// A new list is made on each get from the current header properties, so the DT50 and DT90
    /// entries carry the current time units.
    /// </summary>
    private List<string> FitSummariesTableHeaders => new List<string>
    {
        ChiSquaredColHeader,
        ConfidenceMeasureColHeader,
        Dt50ColHeader, 
        Dt90ColHeader,
        RepresentativeDt50ColHeader,
        StatisticalAssessmentColHeader
    };

    public IList<string> CollapsedCompartments { get; private set; }

    /// <summary>
    /// Export is disabled while the runner is fitting; RunnerBinding_PropertyChanged raises the
    /// notification when Running changes.
    /// </summary>
    public bool Exportable => !runnerBindings.Running;

    public void UpdateFitSummariesTable()
    {
        FitSummariesDataTable = GetFitSequenceStatisticsDataTable();
        NotifyPropertyChanged("FitSummariesDataTable");
    }

    /// <summary>
    /// Rebuilds the table only when the fit steps of the completed fits differ from those the
    /// table was last built from, compared by their ids in order.
    /// </summary>
    public void UpdateFitSummariesTableIfFitsHaveChanged()
    {
        var fitsInModel = source.CompletedFits.SelectMany(x => x.Steps).Select(x => x.Id).ToList();
        // SequenceEqual compares in order, so the same ids in a different order also trigger a
        // rebuild. On the first call, the initial empty static list differs from any non-empty
        // list of ids.
        if (!fitsInModel.SequenceEqual(currentFitsInTable))
        {
            currentFitsInTable = fitsInModel;
            UpdateFitSummariesTable();
        }
    }

    /// <summary>
    /// Resets the list to the sixteen names A1 to D4 plus Parent_S and Parent_W. Any name not
    /// listed, such as Parent or Parent_Total, gets the full set of columns.
    /// </summary>
    public void RefreshCollapsedCompartments()
    {
        CollapsedCompartments = new List<string> { "A1", "A2", "A3", "A4", "B1", "B2", "B3", "B4", "C1", "C2", "C3", "C4", "D1", "D2", "D3", "D4", "Parent_S", "Parent_W" };
    }

    public Dictionary<string, FitSequenceCompartmentSummaryWithGraphsData> GetSummaryWithGraphsInfo(string fitName)
    {
        UniqueFitIdentifier parsedFitName = new UniqueFitIdentifier(fitName);
        var fitStepAndCompartments = GetFitStepAndCompartments(parsedFitName);

        var fitStep = fitStepAndCompartments.Item1;
        var compartments = fitStepAndCompartments.Item2;

        var decayThresholdAsPercentage = DecayTimeThreshold;
        var fitSequence = GetFitSequenceByName(parsedFitName);
        var startingInput = fitSequence.InitialModelState;

        // Produces one entry per substance name from GetFitStepAndCompartments, each built with
        // the model type from GetModelTypeForCompartment, which throws for any name it does not
        // list.
        return compartments.ToDictionary(x => x,
                                         x => new FitSequenceCompartmentSummaryWithGraphsData(fitStep, startingInput, GetModelTypeForCompartment(x, parsedFitName), x, source, parsedFitName.DataSet, decayThresholdAsPercentage));
    }

    public override void UpdateAll()
    {
        base.UpdateAll();
        NotifyPropertyChanged(nameof(TimeUnits));
    }

    public Dictionary<string, FitSequenceCompartmentDetailedStatisticalSummaryData> GetDetailedStatisticalSummaryInfo(string fitName)
    {
        UniqueFitIdentifier parsedFitName = new UniqueFitIdentifier(fitName);
        var fitStepAndCompartments = GetFitStepAndCompartments(parsedFitName);

        Func<string, ModelType> getModelType = x => GetModelTypeForCompartment(x, parsedFitName);

        var fitStep = fitStepAndCompartments.Item1;
        var compartments = fitStepAndCompartments.Item2;

        var decayThresholdAsPercentage = DecayTimeThreshold;
        var fitSequence = GetFitSequenceByName(parsedFitName);
        var startingInput = fitSequence.InitialModelState;

        return compartments.ToDictionary(x => x,
                                         x => new FitSequenceCompartmentDetailedStatisticalSummaryData(fitStep, startingInput, getModelType(x), x, parsedFitName.DataSet, decayThresholdAsPercentage));
    }

    public Dictionary<string, FitSequenceCompartmentSimpleStatisticalSummaryData> GetSimpleStatisticalSummaryInfo(string fitName)
    {
        UniqueFitIdentifier parsedFitName = new UniqueFitIdentifier(fitName);
        var fitStepAndCompartments = GetFitStepAndCompartments(parsedFitName);
        Func<string, ModelType> getModelType = x => GetModelTypeForCompartment(x, parsedFitName);
        var fitStep = fitStepAndCompartments.Item1;
        var compartments = fitStepAndCompartments.Item2;
        var decayThresholdAsPercentage = DecayTimeThreshold;
        var fitSequence = GetFitSequenceByName(parsedFitName);
        var startingInput = fitSequence.InitialModelState;

        return compartments.ToDictionary(x => x,
                                         x => new FitSequenceCompartmentSimpleStatisticalSummaryData(fitStep, startingInput, getModelType(x), x, parsedFitName.DataSet, decayThresholdAsPercentage));
    }

    /// <summary>
    /// Returns the step to summarise together with the substance names. For a water-sediment model,
    /// compartments Parent and A1 give Parent_Total, Parent_W, Parent_S, A1_Total, A1_W and A1_S.
    /// </summary>
    private (FitResults, IEnumerable<string>) GetFitStepAndCompartments(UniqueFitIdentifier parsedFitName)
    {
        Func<FitResults, bool> chosenStepFilter = GetFitStepFilter(parsedFitName.IsNafta, parsedFitName.ParentModelType);
        // This call is outside the try below, so a name that matches no sequence, or several,
        // surfaces as InvalidOperationException from Single rather than as ArgumentException.
        var fitSequence = GetFitSequenceByName(parsedFitName);
        var compartmentNames = fitSequence.InitialModelState.FlattenedTree.Select(x => x.Name);
        List<string> substanceModels = new List<string>();

        FitResults fitStep;

        if (ModelTypeHelper.IsWaterSedimentStudyModel(fitSequence.InitialModelState.Model.Type))
        {
            foreach(var compartment in compartmentNames)
            {
                substanceModels.Add(compartment + "_Total");
                substanceModels.Add(compartment + "_W");
                substanceModels.Add(compartment + "_S");
            }

        }
        else
        {
            substanceModels.AddRange(compartmentNames);
        }

        try
        {
            // Single throws when no step, or more than one step, matches the filter; both cases
            // are reported as an incomplete fit.
            fitStep = fitSequence.Steps.Single(chosenStepFilter);
        }
        catch (InvalidOperationException)
        {
            throw new ArgumentException("The given fit is not a completed fit.");
        }

        return (fitStep, substanceModels);
    }

    private DataTable GetFitSequenceStatisticsDataTable()
    {
        DataTable dataTable = new DataTable();

        dataTable.Columns.Add(new DataColumn(FitSequenceColHeader));
        dataTable.Columns.Add(new DataColumn(ParentModelColHeader));
        dataTable.Columns.Add(new DataColumn(ExtraSolverColHeader));


        // Columns come from the distinct compartment names of every completed fit, ordered by
        // ParentThenAlphabeticallyComparer, so the compartments of every row have columns.
        foreach (var compartment in source.CompletedFits.SelectMany(x => x.InitialModelState.FlattenedTree.Select(y => y.Name)).Distinct().OrderBy(x => x, new ParentThenAlphabeticallyComparer()))
        {
            List<string> compartments = new List<string>();
            if(source.StudyOptions.StudyMode == StudyMode.WaterSediment)
            {
                compartments.Add(compartment + "_Total");
                compartments.Add(compartment + "_W");
                compartments.Add(compartment + "_S");
            }
            else
            {
                compartments.Add(compartment);
            }

            foreach (var substance in compartments)
            {
                if (CollapsedCompartments.Contains(substance))
                {
                    // A collapsed substance gets one placeholder column instead of six, and
                    // PopulateFitSummaryRow leaves it empty because it skips collapsed names.
                    dataTable.Columns.Add(new DataColumn(substance + ":- - - -"));
                }
                else
                {
                    // For example, an expanded A1 gives six columns, from 'A1:Chi-Squared (%)' to
                    // 'A1:Statistical Assessment'.
                    foreach (var header in FitSummariesTableHeaders)
                    {
                        dataTable.Columns.Add(new DataColumn(substance + ":" + header));
                    }

                }
            }

        }
        foreach (var fitSequence in source.CompletedFits)
        {
            var parsedFitName = new UniqueFitIdentifier(fitSequence.DisplayName);
            // A NAFTA sequence yields up to three rows, one for each of SFO, DFOP and IORE that
            // has a step of that name; steps with other names are not shown.
            if (parsedFitName.IsNafta)
            {
                var modelTypes = new ModelType[] { ModelType.SFO, ModelType.DFOP, ModelType.IORE };

                foreach (var modelType in modelTypes)
                {
                    var row = dataTable.NewRow();
                    if (fitSequence.Steps.Any(fr => fr.Name == modelType.ToString()))
                    {
                        PopulateFitSummaryRow(row, fitSequence, true, modelType);                        
                    }
                    // A row left untouched is all DBNull, which happens when PopulateFitSummaryRow
                    // found no matching step; such rows are not added.
                    if (!row.ItemArray.All(x => x is DBNull))
                    {
                        dataTable.Rows.Add(row);
                    }
                }
            }
            else
            {
                var row = dataTable.NewRow();
                PopulateFitSummaryRow(row, fitSequence, false, parsedFitName.ParentModelType);
                if (!row.ItemArray.All(x => x is DBNull))
                {
                    dataTable.Rows.Add(row);
                }
            }

        }

        return dataTable;
    }

    private static ModelType GetModelTypeForCompartment(string compartment, UniqueFitIdentifier uniqueFitIdentifier)
    {
        // Only the first metabolite of each letter takes its model type from the fit identifier,
        // and later ones are always SFO. Water-sediment names are mapped only for the parent; any
        // other name throws.
        return compartment switch
        {
            "Parent" => uniqueFitIdentifier.ParentModelType,
            "A1" => uniqueFitIdentifier.A1ModelType,
            "B1" => uniqueFitIdentifier.B1ModelType,
            "C1" => uniqueFitIdentifier.C1ModelType,
            "D1" => uniqueFitIdentifier.D1ModelType,
            "A2" or "A3" or "A4" => ModelType.SFO,
            "B2" or "B3" or "B4" => ModelType.SFO,
            "C2" or "C3" or "C4" => ModelType.SFO,
            "D2" or "D3" or "D4" => ModelType.SFO,
            "Parent_Total" => uniqueFitIdentifier.ParentModelType,
            "Parent_W" => uniqueFitIdentifier.ParentModelType,
            "Parent_S" => uniqueFitIdentifier.ParentModelType,
            _ => throw new ArgumentException("The given compartment name " + compartment + " is not valid.")
        };
    }

    private static Func<FitResults, bool> GetFitStepFilter(bool isNafta, ModelType modelType)
    {
        if (isNafta)
        {
            // For NAFTA the step is chosen by name, because its name is the model type, e.g. a
            // step named DFOP for ModelType.DFOP. Otherwise the step flagged Final is chosen.
            return fitResult => fitResult.Name == modelType.ToString();
        }
        return fitResults => fitResults.Final;
    }

    private void PopulateFitSummaryRow(DataRow row, CompletedFitSequence fitSequence, bool isNafta, ModelType parentModelType)
    {
        Func<FitResults, bool> chosenStepFilter;
        string nameEnding = string.Empty;

        if (isNafta)
        {
            chosenStepFilter = x => x.Name == parentModelType.ToString();
            nameEnding = $" - {parentModelType}";
        }
        else
        {
            chosenStepFilter = x => x.Final;
        }

        // SingleOrDefault returns null when no step matches, but throws when more than one step
        // does.
        var finalFitResult = fitSequence.Steps.SingleOrDefault(chosenStepFilter);

        if (finalFitResult == null)
        {
            //Skip this fit
            return;
        }

        row[FitSequenceColHeader] = fitSequence.DisplayName + nameEnding;
        // For NAFTA rows, parentModelType is the SFO, DFOP or IORE value from the caller's loop,
        // not a type parsed from the name.
        row[ParentModelColHeader] = parentModelType;
        row[ExtraSolverColHeader] = finalFitResult.UsedExtraSolver;

        foreach (var compartment in fitSequence.InitialModelState.FlattenedTree.Select(x => x.Name))
        {
            List<string> substances = new List<string>();
            if (source.StudyOptions.StudyMode == StudyMode.WaterSediment)
            {
                substances.Add(compartment + "_Total");
                substances.Add(compartment + "_W");
                substances.Add(compartment + "_S");
            }
            else
            {
                substances.Add(compartment);
            }

            foreach (var substance in substances)
            {
                if (!CollapsedCompartments.Contains(substance))
                {
                    var parsedFitName = new UniqueFitIdentifier(fitSequence.DisplayName);
                    // For NAFTA fits, the step name is parsed into a ModelType that is used for
                    // every compartment, and Enum.Parse throws if the name is not a member.
                    // Otherwise, each compartment's own model type is taken from the initial tree.
                    var modelType = parsedFitName.IsNafta
                                        ? Enum.Parse<ModelType>(finalFitResult.Name)
                                        : fitSequence.InitialModelState.FlattenedTree.Single(x => x.Name == compartment)
                                                  .Model.Type; //If this is a NAFTA fit, the Name of the fit must be an enum ModelType

                    var summaryData = new FitSequenceCompartmentSummaryData(fitSequence.DisplayName, fitSequence.InitialModelState, finalFitResult, modelType, substance, DecayTimeThreshold);
                    // These names must match the columns made by
                    // GetFitSequenceStatisticsDataTable, because the DataRow indexer throws
                    // ArgumentException for a missing column.
                    row[substance + ":" + ChiSquaredColHeader] = summaryData.ChiSq;
                    row[substance + ":" + ConfidenceMeasureColHeader] = summaryData.RateParametersEstimateAndProbability;
                    row[substance + ":" + Dt50ColHeader] = summaryData.Dt50;
                    row[substance + ":" + Dt90ColHeader] = summaryData.Dt90;
                    row[substance + ":" + RepresentativeDt50ColHeader] = summaryData.RepresentativeDt50;
                    row[substance + ":" + StatisticalAssessmentColHeader] = summaryData.StatisticalAssessment;
                }
            }
        }
    }

    private CompletedFitSequence GetFitSequenceByName(UniqueFitIdentifier parsedFitName)
    {
        // Matching compares parsed fields, not display strings, and the parent model type is
        // ignored for NAFTA names. Single throws if no sequence matches or if several do.
        return source.CompletedFits.Single(x =>
        {
            var xParsed = new UniqueFitIdentifier(x.DisplayName);
            return xParsed.DataSet == parsedFitName.DataSet
                   && xParsed.IsNafta == parsedFitName.IsNafta
                   && xParsed.OptimiserType == parsedFitName.OptimiserType
                   && xParsed.A1ModelType == parsedFitName.A1ModelType
                   && xParsed.B1ModelType == parsedFitName.B1ModelType
                   && xParsed.C1ModelType == parsedFitName.C1ModelType
                   && xParsed.D1ModelType == parsedFitName.D1ModelType
                   && (xParsed.ParentModelType == parsedFitName.ParentModelType || parsedFitName.IsNafta);
        });
    }

    private void RunnerBinding_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // A null property name means all properties changed, so Exportable is refreshed in that
        // case too.
        if (e.PropertyName == "Running" || e.PropertyName == null)
        {
            NotifyPropertyChanged("Exportable");
        }
    }
}
