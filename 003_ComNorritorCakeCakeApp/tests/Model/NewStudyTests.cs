/*
 * Checks File › New through the real main form, along with the defaults a fresh model carries. A
 * new model has one parent for each parent model type, metabolites shared by all parents, and
 * system parameters derived from their inputs, shown with worked numbers.
 */
using Com.Norritor.Cake.CakeApp.Model;
using Com.Norritor.Cake.CakeApp.Tests.UI.Forms;

namespace Com.Norritor.Cake.CakeApp.Tests.Model;

[Collection("MainForm")]
public class NewStudyTests
{
  [Theory]
  [InlineData("defaultStudyToolStripMenuItem", StudyMode.Default)]
  [InlineData("pIIWaterSedimentStudyToolStripMenuItem", StudyMode.WaterSediment)]
  public void NewStudyHasOneParentPerParentModelAndDefaultParameters(string menuItem, StudyMode mode)
  {
    using var harness = new MainFormHarness();
    var used = harness.Get<DataModel>("model");
    used.Data.Add(new DataSet(used));
    used.StudyOptions.Name = "old";
    used.SystemParameters.Koc = 5;
    var options = used.StudyOptions;

    // File › New clears the window's shared model in place, then sets the mode.
    MainFormHarness.Answering(() => harness.Click(menuItem));
    var model = harness.Get<DataModel>("model");

    // New must clear the existing model and its StudyOptions in place rather than replace them,
    // which is why both identity checks hold.
    Assert.Same(used, model);
    Assert.Same(options, model.StudyOptions);
    Assert.Equal(mode, model.StudyOptions.StudyMode);
    Assert.Empty(model.Data);
    Assert.Equal(string.Empty, model.StudyOptions.Name);
    // Cleared system parameters become NaN, not zero.
    Assert.True(double.IsNaN(model.SystemParameters.Koc));
    var parents = model.DefaultTopology.ParentCompartments;
    Assert.Equal(
      [ModelType.SFO, ModelType.FOMC, ModelType.HS, ModelType.DFOP, ModelType.IORE, ModelType.WS_SFO_Reg, ModelType.WS_SFO_Mod],
      parents.Select(p => p.Model.Type));
    Assert.All(parents, p => Assert.Equal(Compartment.ParentName, p.Name));
    Assert.Equal(["Parent"], model.DefaultTopology.CompartmentNames);
    var sfo = parents[0].Model.Parameters;
    Assert.Equal(0.1, sfo[ModelParameterNames.k].InitialValue);
    Assert.Equal(100, sfo[ModelParameterNames.M0].InitialValue);
    Assert.False(sfo[ModelParameterNames.M0].IsFixed);
    // The regular water-sediment model starts with its sediment M0 fixed, unlike the M0 of SFO.
    Assert.True(parents.Single(p => p.Model.Type == ModelType.WS_SFO_Reg).Model.Parameters[ModelParameterNames.M0sed].IsFixed);
    Assert.Equal("A1", model.GetUserDefinedComponentName("A1"));
    Assert.Same(model.DefaultTopology, model.GetTopology((DataGroup?)null));
  }

  [Fact]
  public void ParentsShareTheirMetabolites()
  {
    var topology = new DataModel().DefaultTopology;
    topology.ParentCompartments[0].AddMetabolite(new Compartment("A1", new CompModel(ModelType.DFOP, false)));

    // A metabolite added to the first parent appears under every parent. Because it is DFOP, it
    // also sets AnyPrimaryMetabolitesDfop.
    Assert.All(topology.ParentCompartments, p => Assert.Equal("A1", p.Metabolites.Single().Name));
    Assert.True(topology.AnyPrimaryMetabolitesDfop);
    Assert.Equal(["Parent", "A1"], topology.CompartmentNames);
  }

  [Fact]
  public void DerivedSystemParametersFollowFromTheInputs()
  {
    var sp = new SystemParameters { SedimentMass = 53, ColumnSedRatio = 3, WaterColumnVolume = 300, OrganicCarbon = 2, Koc = 100 };

    Assert.True(sp.ParametersFullySpecified);
    Assert.False(sp.IsWaterPoreVolumeProvided);
    // With these inputs the expected values agree with Vsed = 300 / 3, Rho = 53 / 100, Theta = 1 -
    // 0.53 / 2.65 = 0.8, Kd = 100 x 2 / 100, and 106 = 53 x 2 in Beta.
    Assert.Equal(100, sp.Vsed, 10);
    Assert.Equal(0.53, sp.Rho, 10);
    Assert.Equal(1 - 0.53 / 2.65, sp.Theta, 10);
    Assert.Equal(2, sp.Kd, 10);
    Assert.Equal(300 / (sp.Theta * 100 + 106), sp.Beta, 10);

    sp.WaterPoreVolume = 40;
    // Once the pore volume is given, Theta becomes 40 / 100 = 0.4, and that volume is used as it
    // stands.
    Assert.Equal(0.4, sp.Theta, 10);
    Assert.Equal(40, sp.EffectiveWaterPoreVolume);
  }
}
