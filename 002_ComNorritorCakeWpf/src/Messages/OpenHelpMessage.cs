using CommunityToolkit.Mvvm.Messaging.Messages;

namespace Com.Norritor.Cake.Wpf.Messages
{
    /// <summary>
    /// Message to open the Help.
    /// </summary>
    /// <param name="value">Unused.</param>
    public class OpenHelpMessage(object? value) : ValueChangedMessage<object?>(value)
    {
    }
}
