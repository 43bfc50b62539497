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
