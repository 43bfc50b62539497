/*
 * Round-trips a study through Saver and Loader using a temporary .csf file that is deleted on
 * dispose. BuildStudy fills every area the checks look at: options, two data sets with a NaN cell,
 * two data groups with their own topologies, a metabolite with a renamed export and no sink, a
 * fixed k parameter, system parameters and a component name. The loader must also refuse files
 * that claim a newer version and files without a FileInfo section.
 */
using Com.Norritor.Cake.CakeApp.IO;
using Com.Norritor.Cake.CakeApp.Model;

namespace Com.Norritor.Cake.CakeApp.Tests.IO;

public class SaveLoadTests : IDisposable
{
  private readonly string path = Path.Combine(Path.GetTempPath(), $"cake-{Guid.NewGuid():N}.csf");

  public void Dispose() => File.Delete(path);

  /// <summary>
  /// Each row is time, Parent, A1. Every observation gets both compartments, so NaN stands for a
  /// missing A1 value.
  /// </summary>
  private static DataSet AddDataSet(DataModel model, string name, params double[][] rows)
  {
    var dataSet = new DataSet(model) { Name = name };
    foreach (var row in rows)
    {
      var observation = new Observation(row[0], ["Parent", "A1"]);
      observation.Concentrations["Parent"] = row[1];
      observation.Concentrations["A1"] = row[2];
      dataSet.Data.Add(observation);
    }

    model.Data.Add(dataSet);
    return dataSet;
  }

  private static DataModel BuildStudy()
  {
    var model = new DataModel();
    model.StudyOptions.Name = "Soil study";
    model.StudyOptions.Comments = "line 1\nline 2";
    model.FitOptions.OptimiserType = OptimiserType.OLS;
    model.FitOptions.UseExtraSolver = ExtraSolverOptions.UseAlways;
    var soilA = AddDataSet(model, "Soil A", [0, 100, double.NaN], [7, 61.5, 20]);
    var soilB = AddDataSet(model, "Soil B", [0, 98, 0]);
    var group1 = new DataGroup("Group 1", DataGroupColorSchemes.ColorSchemes[0]);
    var group2 = new DataGroup("Group 2", DataGroupColorSchemes.ColorSchemes[1]);
    model.DataGroups.AddRange([group1, group2]);
    model.DataGroupAssignments[soilA] = group1;
    model.DataGroupAssignments[soilB] = group2;
    model.DataGroupToTopologyDictionary[group1] = model.DefaultTopology;
    // This is a fresh topology, so the second group keeps only the Parent compartment, while the
    // metabolite added below goes into the default one.
    model.DataGroupToTopologyDictionary[group2] = new Topology();

    var parent = model.DefaultTopology.ParentCompartments[0];
    var a1 = new Compartment("A1", new CompModel(ModelType.SFO, false)) { ExportedName = "Metab X" };
    parent.AddMetabolite(a1);
    a1.HasSink = false;
    var k = parent.Model.Parameters[ModelParameterNames.k];
    k.InitialValue = 0.05;
    k.UpperLimit = 1;
    k.IsFixed = true;
    // WaterPoreVolume is left unset, which the load test expects to come back as not provided.
    model.SystemParameters = new SystemParameters { SedimentMass = 50, ColumnSedRatio = 3, WaterColumnVolume = 300, OrganicCarbon = 2, Koc = 100 };
    model.SetUserDefinedComponentName("A1", "Metab X");
    return model;
  }

  [Fact]
  public void SavedStudyLoadsBackIntoAnEqualModel()
  {
    Saver.Save(BuildStudy(), path);

    // As MainForm.Open: load into a new model, copy into the shared one, first group's topology as default.
    var shared = new DataModel();
    var loaded = new DataModel();
    Loader.Load(loaded, path);
    loaded.CopyTo(shared);
    // The first group owns the default topology in BuildStudy, so after this line the topology of
    // Soil A must be the very same object.
    shared.DefaultTopology = shared.GetTopology(shared.DataGroups[0]);

    Assert.Equal("Soil study", shared.StudyOptions.Name);
    Assert.Equal("line 1\nline 2", shared.StudyOptions.Comments);
    Assert.Equal(OptimiserType.OLS, shared.FitOptions.OptimiserType);
    Assert.Equal(ExtraSolverOptions.UseAlways, shared.FitOptions.UseExtraSolver);
    Assert.Equal(["Soil A", "Soil B"], shared.Data.Select(d => d.Name));
    var second = shared.Data[0].Data[1];
    Assert.Equal(7, second.Time);
    Assert.Equal(61.5, second.Concentrations["Parent"]);
    // The NaN A1 cell of Soil A is stored and read back as NaN, rather than being dropped or
    // turned into zero.
    Assert.True(double.IsNaN(shared.Data[0].Data[0].Concentrations["A1"]));
    Assert.Equal(["Group 1", "Group 2"], shared.DataGroups.Select(g => g.DisplayName));
    Assert.Equal("Group 2", shared.DataGroupAssignments[shared.Data[1]].DisplayName);

    var topology = shared.GetTopology(shared.Data[0]);
    Assert.Same(shared.DefaultTopology, topology);
    Assert.Equal(new Topology().ParentCompartments.Select(p => p.Model.Type), topology.ParentCompartments.Select(p => p.Model.Type));
    Assert.Equal(["Parent", "A1"], topology.CompartmentNames);
    Assert.Equal(["Parent", "Metab X"], topology.CompartmentDisplayNames);
    Assert.False(topology.ParentCompartments[0].Metabolites[0].HasSink);
    // Compares the whole k parameter, fixed flag included, with one built from scratch.
    Assert.Equal(new ModelParam(0.05, null, 1) { IsFixed = true }, topology.ParentCompartments[0].Model.Parameters[ModelParameterNames.k]);
    Assert.Equal(["Parent"], shared.GetTopology(shared.Data[1]).CompartmentNames);

    Assert.Equal(50, shared.SystemParameters.SedimentMass);
    Assert.Equal(100, shared.SystemParameters.Koc);
    Assert.False(shared.SystemParameters.IsWaterPoreVolumeProvided);
    Assert.Equal("Metab X", shared.ComponentNameMap["A1"]);
  }

  [Fact]
  public void StudyFromANewerVersionIsRefused()
  {
    Saver.Save(BuildStudy(), path);
    // Rewrites the saved version header to a higher version, so only that field differs from a
    // valid file.
    File.WriteAllText(path, File.ReadAllText(path).Replace("CAKE-Version: " + VersionInfo.CakeVersion, "CAKE-Version: 99.0"));

    Assert.Throws<InvalidOperationException>(() => Loader.Load(new DataModel(), path));
  }

  [Fact]
  public void FileWithoutHeaderSectionIsRefused()
  {
    // The file starts straight with a Data section, so there is no FileInfo section for the loader
    // to find.
    File.WriteAllText(path, "[Data]\nNewDataSet: x\nTime\tParent\n0\t100\n");

    var error = Assert.Throws<InvalidDataException>(() => Loader.Load(new DataModel(), path));
    Assert.Equal("No FileInfo section found", error.Message);
  }
}
