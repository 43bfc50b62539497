using CommunityToolkit.Mvvm.Messaging;
using Com.Norritor.Cake.Wpf.Messages;
using Com.Norritor.Cake.Wpf.ViewModels.Windows;
using Microsoft.Extensions.DependencyInjection;

namespace Com.Norritor.Cake.Wpf.Tests;

public class InitialiserTests
{
  /// <summary>
  /// As 003 uses the services: MainForm registers its Help handler on the messenger injected into it,
  /// and ShowStartupDialog gives the dialog's view model the messenger it asks the provider for.
  /// </summary>
  [Fact]
  public void InitialiseRegistersTheMessengerThatCarriesTheDialogsHelpToTheMainWindow()
  {
    var services = new ServiceCollection();

    // On Mono the XAML language is left alone: touching WPF would throw here.
    Initialiser.Initialise(services);

    var provider = services.BuildServiceProvider();
    var received = new List<string>();
    provider.GetRequiredService<IMessenger>().Register<OpenHelpMessage>(this, (_, _) => received.Add("help"));
    new StartupDialogViewModel([], [], "Unclassified", provider.GetRequiredService<IMessenger>()).HelpCommand.Execute(null);
    Assert.Equal(["help"], received);
  }
}
