/*
 * Builds one binding object for each panel or concern against a shared data model. Callers can
 * reach each one by its type, or refresh or clear them all together in the order they were added.
 */
using Com.Norritor.Cake.CakeApp.DataBinding;
using Com.Norritor.Cake.CakeApp.Execution;
using Com.Norritor.Cake.CakeApp.Model;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Com.Norritor.Cake.CakeApp.UI
{
  internal class UiBindings
  {
    public UiBindings(Control threadContextControl, DataModel model, IDataPanel dataPanel)
    {
      bindings.Add(new ParameterPanelBindings(model));
      bindings.Add(new FitRunnerBindings(new FitRunner(model, new ParameterEstimator()), threadContextControl));
      // Reads FitRunnerBindings back from the list, so that entry must be added before this one;
      // otherwise Single throws.
      bindings.Add(new DataPanelBindings(model, dataPanel, FitRunnerBindings));
      bindings.Add(new PropertyPanelBindings(model));
      bindings.Add(new FileBindings());
      bindings.Add(new StudyOptionsBindings(model.StudyOptions));
      // Shares the same FitRunnerBindings instance that the data panel bindings received.
      bindings.Add(new FitSummariesPanelBindings(model, FitRunnerBindings));
    }

    /// <summary>
    /// Each accessor searches the list on every call and throws unless exactly one binding of that
    /// type was added.
    /// </summary>
    public DataPanelBindings DataPanelBindings =>
        bindings.OfType<DataPanelBindings>().Single();

    public ParameterPanelBindings ParameterPanelBindings =>
        bindings.OfType<ParameterPanelBindings>().Single();

    public PropertyPanelBindings PropertyPanelBindings =>
        bindings.OfType<PropertyPanelBindings>().Single();

    public FitRunnerBindings FitRunnerBindings =>
        bindings.OfType<FitRunnerBindings>().Single();

    public FileBindings FileBindings =>
        bindings.OfType<FileBindings>().Single();

    public StudyOptionsBindings StudyOptionsBindings =>
        bindings.OfType<StudyOptionsBindings>().Single();

    public FitSummariesPanelBindings FitSummariesPanelBindings =>
        bindings.OfType<FitSummariesPanelBindings>().Single();

    public void UpdateAll()
    {
      foreach (var b in bindings)
      {
        b.UpdateAll();
      }
    }

    public void Clear()
    {
      foreach (var b in bindings)
      {
        b.Clear();
      }
    }

    private readonly List<BaseBindings> bindings = new List<BaseBindings>();
  }
}
