/*
 * Opens the main window through the harness and checks that R is running, that an R version was
 * read and that the title names an untitled study.
 */
using Com.Norritor.Cake.CakeApp.Execution;
using Com.Norritor.Cake.CakeApp.Tests.UI.Forms;

namespace Com.Norritor.Cake.CakeApp.Tests;

[Collection("MainForm")]
public class StartupTests
{
  [Fact]
  public void TheMainWindowStartsWithRConnectedAndAnUntitledStudy()
  {
    using var harness = new MainFormHarness();

    Assert.True(harness.Get<RController>("rController").IsRRunning);
    Assert.False(string.IsNullOrEmpty(VersionInfo.RVersion));
    Assert.Equal("(untitled) - CAKE", harness.Form.Text);
  }
}
