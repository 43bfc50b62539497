/*
 * Shows a WPF window modally over a WinForms owner, with the view model as its DataContext, and
 * returns the window's dialog result.
 */
using System;
using System.Windows;
using Application = System.Windows.Application;
using System.Windows.Interop;

namespace Com.Norritor.Cake.CakeApp.UI
{
  /// <summary>
  /// Hosts a WPF window showing a WPF view model, owned by the WinForms owner.
  /// </summary>
  public static class WpfDialogHost
  {
    public static bool? ShowDialog<TDialog, TViewModel>(System.Windows.Forms.IWin32Window owner, TViewModel viewModel)
      where TDialog : Window, new()
      where TViewModel : class
    {
      EnsureWpfApplication();

      var dialog = new TDialog
      {
        DataContext = viewModel
      };

      // A null owner leaves the window unowned.
      var interopHelper = new WindowInteropHelper(dialog)
      {
        Owner = owner != null ? owner.Handle : IntPtr.Zero
      };

      return dialog.ShowDialog();
    }

    private static void EnsureWpfApplication()
    {
      if (Application.Current == null)
      {
        // Explicit shutdown keeps this application alive after the dialog closes, so later dialogs
        // can reuse Application.Current.
        var app = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
      }
    }
  }
}
