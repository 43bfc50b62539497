using System.Reflection;
using System.Windows.Forms;
using Com.Norritor.Cake.CakeApp.UI.Forms;
using Com.Norritor.Cake.CakeApp.Utilities;
using Microsoft.Extensions.DependencyInjection;

namespace Com.Norritor.Cake.CakeApp.Tests.UI.Forms;

/// <summary>
/// Builds and shows the main window as Program.Main does (dependency injection through the
/// Initialiser, R started by the constructor), with the per-user settings in a temporary folder.
/// Modal dialogs the program opens (its task dialogs are message boxes, the file dialogs are Mono's
/// own forms) are answered the way a user would, by a timer on the UI thread.
/// </summary>
internal sealed class MainFormHarness : IDisposable
{
  public static readonly string SettingsHome = Path.Combine(Path.GetTempPath(), $"cake-ui-{Guid.NewGuid():N}");

  static MainFormHarness()
  {
    // Mono reads the local application data folder from XDG_DATA_HOME. Its file dialog opens on
    // the desktop folder and refuses to work while that does not exist.
    Environment.SetEnvironmentVariable("XDG_DATA_HOME", SettingsHome);
    Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));

    // The test host gives its application base without the trailing separator an exe's has, which
    // MainForm.AppPath (the folder holding RScript/ and RLocation.txt) relies on.
    var setup = (AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(AppDomain.CurrentDomain)!;
    setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/";
  }

  public MainFormHarness()
  {
    SetProgram("LogWriter", new LogWriter(Console.Out, 1_000_000));
    ServiceCollection services = new();
    services.Initialise();
    Form = services.BuildServiceProvider().GetRequiredService<MainForm>();
    // Critical errors are owned by the main form once it is shown.
    SetProgram("displayedForm", Form);
    // The test host's own arguments (--port 1234 …) hold words that MainForm_Load takes for a
    // study path from the command line; it reports that the file could not be loaded.
    Answering(Form.Show, Press("OK"));
    Application.DoEvents();
  }

  public MainForm Form { get; }

  public T Get<T>(string field) => (T)typeof(MainForm).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(Form)!;

  public void Click(string menuItem) => Get<ToolStripMenuItem>(menuItem).PerformClick();

  /// <summary>
  /// Runs the action and answers the modal dialogs it opens, in order: each answer is given the
  /// dialog and returns true once it has handled it. A dialog nobody expected is cancelled and
  /// fails the test.
  /// </summary>
  public static void Answering(Action action, params Func<Form, bool>[] answers)
  {
    var pending = new Queue<Func<Form, bool>>(answers);
    var unexpected = new List<string>();
    var before = new HashSet<Form>(Application.OpenForms.Cast<Form>());
    var known = new HashSet<Form>(before);
    var waited = 0;
    using var timer = new Timer { Interval = 200 };
    timer.Tick += (_, _) =>
    {
      var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => !known.Contains(f) && f.Visible && f.Modal);
      if (dialog == null)
      {
        return;
      }

      if (pending.Count == 0)
      {
        // Every dialog opened since the start is cancelled, so none is left waiting.
        unexpected.Add(dialog.Text + ": " + string.Join(" ", Descendants(dialog).Select(c => c.Text)));
        foreach (var open in Application.OpenForms.Cast<Form>().Where(f => !before.Contains(f) && f.Visible && f.Modal).ToList())
        {
          known.Add(open);
          open.DialogResult = DialogResult.Cancel;
        }
      }
      else if (pending.Peek()(dialog))
      {
        known.Add(dialog);
        pending.Dequeue();
        waited = 0;
      }
      else if (++waited > 50)
      {
        // An answer that cannot handle the dialog within ten seconds gives up on it.
        unexpected.Add("unanswered " + dialog.Text + ": " + string.Join(" ", Descendants(dialog).Select(c => c.Text)));
        known.Add(dialog);
        dialog.DialogResult = DialogResult.Cancel;
      }
    };
    timer.Start();
    action();
    timer.Stop();
    Assert.Empty(unexpected);
    Assert.Empty(pending);
  }

  /// <summary>
  /// Presses the button with the given text (a message box's Yes/No/Cancel/OK, a form's own
  /// buttons).
  /// </summary>
  public static Func<Form, bool> Press(string text) => dialog =>
  {
    // The click is posted, so that a dialog it opens in turn is answered by a later tick.
    var button = Descendants(dialog).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", string.Empty) == text);
    button?.BeginInvoke(new Action(button.PerformClick));
    return button != null;
  };

  /// <summary>
  /// Types a file name into Mono's file dialog and presses its Open or Save button.
  /// </summary>
  public static Func<Form, bool> ChooseFile(string path) => dialog =>
  {
    var name = Descendants(dialog).OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
    if (name == null)
    {
      return false;
    }

    name.Text = path;
    return Press("Save")(dialog) || Press("Open")(dialog);
  };

  public static IEnumerable<Control> Descendants(Control control) =>
    control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));

  public void Dispose()
  {
    Form.Dispose();
  }

  private static void SetProgram(string member, object value)
  {
    const BindingFlags flags = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
    var property = typeof(Program).GetProperty(member, flags);
    if (property != null)
    {
      property.SetValue(null, value);
    }
    else
    {
      typeof(Program).GetField(member, flags)!.SetValue(null, value);
    }
  }
}

/// <summary>
/// The main-window tests share the per-user settings and the static configuration, so they run
/// one after another.
/// </summary>
[CollectionDefinition("MainForm", DisableParallelization = true)]
public class MainFormCollection
{
}
