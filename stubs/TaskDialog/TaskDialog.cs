// Stand-in for the TaskDialog family of .NET 5+ WinForms (TaskDialog, TaskDialogPage, TaskDialogButton,
// TaskDialogButtonCollection, TaskDialogIcon, TaskDialogStartupLocation), which net48 and Mono lack. Written from
// 003's call sites: a page is shown with MessageBox and the button pressed is returned.

using System.Collections.ObjectModel;

namespace System.Windows.Forms;

/// <summary>Where a task dialog opens. CenterParent is what 003's ReportsControl asks for; it is treated like
/// CenterOwner.</summary>
public enum TaskDialogStartupLocation
{
    CenterScreen,
    CenterOwner,
    CenterParent,
}

/// <summary>The icon shown beside the text of a page.</summary>
public sealed class TaskDialogIcon
{
    private TaskDialogIcon(MessageBoxIcon messageBoxIcon)
    {
        MessageBoxIcon = messageBoxIcon;
    }

    public static TaskDialogIcon Information { get; } = new TaskDialogIcon(MessageBoxIcon.Information);

    public static TaskDialogIcon Warning { get; } = new TaskDialogIcon(MessageBoxIcon.Warning);

    public static TaskDialogIcon Error { get; } = new TaskDialogIcon(MessageBoxIcon.Error);

    internal MessageBoxIcon MessageBoxIcon { get; }
}

/// <summary>A button of a page. The standard buttons are single instances, so the result of
/// <see cref="TaskDialog.ShowDialog(TaskDialogPage, TaskDialogStartupLocation)"/> can be compared with them.</summary>
public sealed class TaskDialogButton
{
    private TaskDialogButton(string text, DialogResult result)
    {
        Text = text;
        Result = result;
    }

    public static TaskDialogButton OK { get; } = new TaskDialogButton("OK", DialogResult.OK);

    public static TaskDialogButton Cancel { get; } = new TaskDialogButton("Cancel", DialogResult.Cancel);

    public static TaskDialogButton Yes { get; } = new TaskDialogButton("Yes", DialogResult.Yes);

    public static TaskDialogButton No { get; } = new TaskDialogButton("No", DialogResult.No);

    public string Text { get; }

    internal DialogResult Result { get; }

    public override string ToString() => Text;
}

/// <summary>The buttons of a page, in the order they are shown.</summary>
public sealed class TaskDialogButtonCollection : Collection<TaskDialogButton>
{
    protected override void InsertItem(int index, TaskDialogButton item)
    {
        if (item == null)
        {
            throw new ArgumentNullException(nameof(item));
        }
        if (Contains(item))
        {
            throw new ArgumentException("The button is already on this page.", nameof(item));
        }
        base.InsertItem(index, item);
    }
}

/// <summary>The contents of a task dialog: caption, heading, text, icon and buttons.</summary>
public class TaskDialogPage
{
    public string? Caption { get; set; }

    public string? Heading { get; set; }

    public string? Text { get; set; }

    public TaskDialogIcon? Icon { get; set; }

    public TaskDialogButtonCollection Buttons { get; } = new TaskDialogButtonCollection();

    /// <summary>The button focused when the dialog opens; null means the first.</summary>
    public TaskDialogButton? DefaultButton { get; set; }

    /// <summary>A message box always fits its text, so this changes nothing here.</summary>
    public bool SizeToContent { get; set; }
}

/// <summary>Shows a page modally and returns the button pressed.</summary>
public static class TaskDialog
{
    public static TaskDialogButton ShowDialog(TaskDialogPage page, TaskDialogStartupLocation startupLocation = TaskDialogStartupLocation.CenterOwner) =>
        ShowDialog(null, page, startupLocation);

    /// <summary>Shows the page owned by <paramref name="owner"/>, or by the active form when it is null.</summary>
    public static TaskDialogButton ShowDialog(IWin32Window? owner, TaskDialogPage page, TaskDialogStartupLocation startupLocation = TaskDialogStartupLocation.CenterOwner)
    {
        if (page == null)
        {
            throw new ArgumentNullException(nameof(page));
        }

        // A page without buttons gets an OK button, so it can be closed.
        TaskDialogButton[] buttons = page.Buttons.Count == 0 ? new[] { TaskDialogButton.OK } : new TaskDialogButton[page.Buttons.Count];
        if (page.Buttons.Count > 0)
        {
            page.Buttons.CopyTo(buttons, 0);
        }
        MessageBoxButtons messageBoxButtons = ButtonsFor(buttons);

        // MessageBox orders the buttons itself: the default is looked up by its place there.
        DialogResult[] order = OrderOf(messageBoxButtons);
        int defaultIndex = page.DefaultButton == null ? 0 : Math.Max(0, Array.IndexOf(order, page.DefaultButton.Result));
        MessageBoxDefaultButton defaultButton = defaultIndex switch
        {
            1 => MessageBoxDefaultButton.Button2,
            2 => MessageBoxDefaultButton.Button3,
            _ => MessageBoxDefaultButton.Button1,
        };

        string text = string.IsNullOrEmpty(page.Heading) ? page.Text ?? string.Empty
            : string.IsNullOrEmpty(page.Text) ? page.Heading! : page.Heading + Environment.NewLine + Environment.NewLine + page.Text;
        MessageBoxIcon icon = page.Icon?.MessageBoxIcon ?? MessageBoxIcon.None;

        // CenterScreen shows the box without an owner; otherwise it is owned (and centred) by the owner given or the
        // active form.
        IWin32Window? boxOwner = startupLocation == TaskDialogStartupLocation.CenterScreen ? null : owner ?? Form.ActiveForm;
        DialogResult result = boxOwner == null
            ? MessageBox.Show(text, page.Caption ?? string.Empty, messageBoxButtons, icon, defaultButton)
            : MessageBox.Show(boxOwner, text, page.Caption ?? string.Empty, messageBoxButtons, icon, defaultButton);

        foreach (TaskDialogButton button in buttons)
        {
            if (button.Result == result)
            {
                return button;
            }
        }
        // Closing the box with Escape or the close box counts as Cancel where there is one, else as the last button.
        return Array.IndexOf(buttons, TaskDialogButton.Cancel) >= 0 ? TaskDialogButton.Cancel : buttons[buttons.Length - 1];
    }

    private static MessageBoxButtons ButtonsFor(TaskDialogButton[] buttons)
    {
        bool Has(TaskDialogButton b) => Array.IndexOf(buttons, b) >= 0;
        bool ok = Has(TaskDialogButton.OK);
        bool cancel = Has(TaskDialogButton.Cancel);
        bool yes = Has(TaskDialogButton.Yes);
        bool no = Has(TaskDialogButton.No);
        if (yes || no)
        {
            if (ok)
            {
                throw new NotSupportedException("A message box cannot show OK together with Yes or No.");
            }
            return cancel ? MessageBoxButtons.YesNoCancel : MessageBoxButtons.YesNo;
        }
        return cancel ? MessageBoxButtons.OKCancel : MessageBoxButtons.OK;
    }

    private static DialogResult[] OrderOf(MessageBoxButtons buttons) => buttons switch
    {
        MessageBoxButtons.OKCancel => new[] { DialogResult.OK, DialogResult.Cancel },
        MessageBoxButtons.YesNo => new[] { DialogResult.Yes, DialogResult.No },
        MessageBoxButtons.YesNoCancel => new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel },
        _ => new[] { DialogResult.OK },
    };
}
