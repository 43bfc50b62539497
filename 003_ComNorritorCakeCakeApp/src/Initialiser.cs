using Com.Norritor.Cake.CakeApp.UI.Forms;
using Microsoft.Extensions.DependencyInjection;

namespace Com.Norritor.Cake.CakeApp;

/// <summary>
///   A static class that contains logic for initialising a service provider for CAKE.
/// </summary>
internal static class Initialiser
{
  /// <summary>
  ///   Initialises dependency injection.
  /// </summary>
  internal static void Initialise(this IServiceCollection services)
  {
    // The WPF services are registered first, and MainForm is added to the same collection as a
    // singleton.
    Com.Norritor.Cake.Wpf.Initialiser.Initialise(services);

    // main components
    _ = services.AddSingleton<MainForm>();
  }
}
