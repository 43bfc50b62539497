using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Com.Norritor.Cake.CakeApp.Model.Reports;
using Com.Norritor.Cake.CakeApp.UI;
using Com.Norritor.Cake.CakeApp.UI.Forms;
using Com.Norritor.Cake.CakeApp.Utilities;
using Microsoft.Extensions.DependencyInjection;

namespace Com.Norritor.Cake.CakeApp
{
  internal static class Program
  {
    /// <summary>
    /// The icon is loaded from the embedded resource on first use and cached in the field below for
    /// later calls.
    /// </summary>
    internal static Icon Icon => icon ??= new(Assembly.GetExecutingAssembly().GetManifestResourceStream("Com.Norritor.Cake.CakeApp.Images.CAKE.ico")!);

    private static Icon? icon;

    public static LogWriter LogWriter { get; private set; } = null!; // Initialised at start of Main, will never be null after that.

    /// <summary>
    ///   The path to the location of the NAFTA template file (used for evaluations).
    /// </summary>
    internal static readonly string NaftaTemplateFileLocation =
      Path.Combine(Path.GetDirectoryName(AppContext.BaseDirectory)!, "NAFTATemplate.xlsx");

    // Synchronisation object for Critical Errors.
    private static readonly object CriticalErrorLock = new();

    // The MainForm has to be initialised in Main, so that it can be initialised on the main thread.
    private static MainForm? mainForm;

    private static Form? displayedForm;

    /// <summary>
    /// Shows a modal error dialog owned by whichever form is currently displayed, first the splash
    /// screen and then the main form. Calls from other threads are marshalled to that form's
    /// thread.
    /// </summary>
    public static void DisplayCriticalError(string message)
    {
      // Task dialogs have to be opened on the thread that owns the form.

      if (displayedForm!.InvokeRequired)
      {
        displayedForm.Invoke(() => DisplayCriticalError());
        return;
      }

      DisplayCriticalError();

      void DisplayCriticalError()
      {
        // Holding the lock keeps the splash screen from being closed while a dialog it owns is
        // being shown.
        lock (CriticalErrorLock)
        {
          // The owner is captured inside the lock so that a switch of displayedForm cannot change
          // it part way through.
          Form? staleMainForm = displayedForm;

          TaskDialogPage page = new()
          {
            Text = message,
            Caption = "CAKE Critical Error",
            Buttons =
            {
              TaskDialogButton.OK,
            },
            Icon = TaskDialogIcon.Error,
            SizeToContent = true,
          };

          _ = TaskDialog.ShowDialog(staleMainForm!, page, TaskDialogStartupLocation.CenterOwner);
        }
      }
    }

    /// <summary>
    ///   The main entry point for the application.
    /// </summary>
    [STAThread]
    private static void Main()
    {
      // Capture write logs
      LogWriter = new LogWriter(Console.Out, 100_000_000);

      // Visual styles and the text rendering default have to be set before any form is created,
      // which means before the splash screen.
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);

      // The splash screen is the owner for critical errors until the main form is activated or
      // closed.
      displayedForm = SplashScreen.ShowSplashScreen();

      // These three run before dependency injection so that services built below read the settings
      // already filled in from the locale.
      ConfigurePreferredPaperSize();
      ConfigureApplicationMode();
      ConfigureSecurityClassifier();

      // Dependency Injection
      ServiceCollection services = new();
      services.Initialise();

      mainForm = services.BuildServiceProvider().GetRequiredService<MainForm>();

      mainForm.Activated += MainForm_ActivatedOrClosing!;
      mainForm.Closing += MainForm_ActivatedOrClosing!;
      // Mono raises no Activated where there is no window manager (a bare X server), so being
      // shown also ends the splash screen.
      mainForm.Shown += MainForm_ActivatedOrClosing!;

      // Console output is redirected only after start-up, so the log buffer records what happens
      // from the main form's run onwards.
      Console.SetOut(LogWriter);
      Application.Run(mainForm);
    }

    /// <summary>
    /// Runs once, on whichever of Activated, Shown or Closing comes first. It closes the splash
    /// screen and moves critical error ownership to the main form, then detaches itself.
    /// </summary>
    private static void MainForm_ActivatedOrClosing(object sender, EventArgs e)
    {
      // Shares the lock with the critical error dialog so the splash screen is not closed while it
      // owns an open dialog.
      lock (CriticalErrorLock)
      {
        SplashScreen.CloseStartUpSplashScreen();
      }

      displayedForm = mainForm;

      // Remove event handlers.
      mainForm!.Activated -= MainForm_ActivatedOrClosing!;
      mainForm.Closing -= MainForm_ActivatedOrClosing!;
      mainForm.Shown -= MainForm_ActivatedOrClosing!;
    }

    /// <summary>
    /// Fills in the paper size only when it is not specified, so a saved user choice is never
    /// overwritten.
    /// </summary>
    private static void ConfigurePreferredPaperSize()
    {
      ApplicationConfiguration app = CAKEConfigurationManager.ApplicationConfiguration;

      if (app.PreferredPaperSize == PreferredPaperSize.NotSet)
      {
        // Canadian and US locales get US Letter, and every other locale gets A4.
        if (CultureInfo.CurrentCulture.EnglishName.Contains("Canada") ||
            CultureInfo.CurrentCulture.EnglishName.Contains("United States"))
        {
          app.PreferredPaperSize = PreferredPaperSize.USLetter;
        }
        else
        {
          app.PreferredPaperSize = PreferredPaperSize.A4;
        }

        CAKEConfigurationManager.SaveChanges();
      }
    }

    private static void ConfigureApplicationMode()
    {
      ApplicationConfiguration app = CAKEConfigurationManager.ApplicationConfiguration;

      // Fills in the guideline mode only when it is not specified. North American locales get Epa,
      // Chinese locales get Icama, and all others get Focus.
      if (app.ApplicationMode == Model.KineticsGuidelines.NotSet)
      {
        string currentCultureEnglishName = CultureInfo.CurrentCulture.EnglishName;

        if (currentCultureEnglishName.Contains("Canada") ||
            currentCultureEnglishName.Contains("United States") ||
            currentCultureEnglishName.Contains("Mexico"))
        {
          app.ApplicationMode = Model.KineticsGuidelines.Epa;
        }
        else if (currentCultureEnglishName.Contains("China"))
        {
          app.ApplicationMode = Model.KineticsGuidelines.Icama;
        }
        else
        {
          app.ApplicationMode = Model.KineticsGuidelines.Focus;
        }

        CAKEConfigurationManager.SaveChanges();
      }
    }

    private static void ConfigureSecurityClassifier()
    {
      ApplicationConfiguration app = CAKEConfigurationManager.ApplicationConfiguration;

      // Only a null label gets the default, so an empty string the user has saved is kept.
      if (app.SecurityClassifier is null)
      {
        app.SecurityClassifier = "Internal use only";

        CAKEConfigurationManager.SaveChanges();
      }
    }
  }
}
