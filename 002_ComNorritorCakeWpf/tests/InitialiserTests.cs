using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;

namespace Com.Norritor.Cake.Wpf.Tests;

public class InitialiserTests
{
  [Fact]
  public void InitialiseOnMonoRegistersTheMessengerWithoutTouchingWpf()
  {
    Assert.NotNull(Type.GetType("Mono.Runtime"));
    var services = new ServiceCollection();

    Initialiser.Initialise(services);

    var provider = services.BuildServiceProvider();
    Assert.Same(provider.GetRequiredService<IMessenger>(), provider.GetRequiredService<IMessenger>());
  }
}
