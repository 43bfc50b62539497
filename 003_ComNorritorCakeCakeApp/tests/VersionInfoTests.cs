// libgdiplus is not thread-safe: charts and reports drawn by test classes running side by side
// crashed the test host, so the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Com.Norritor.Cake.CakeApp.Tests;

public class VersionInfoTests
{
  [Fact]
  public void VerifyAcceptsOwnAndOlderVersionsAndRefusesNewerOnes()
  {
    Assert.StartsWith("3.4", VersionInfo.CakeVersion);
    Assert.True(VersionInfo.Verify("3.4", false, false));
    Assert.True(VersionInfo.Verify("3.3 (prototype, not for regulatory use)", true, true));
    Assert.False(VersionInfo.Verify("3.4.0", false, false));
    Assert.Throws<InvalidOperationException>(() => VersionInfo.Verify("3.5", true, true));
  }
}
