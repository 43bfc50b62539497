using CommunityToolkit.Mvvm.Messaging.Messages;

namespace Com.Norritor.Cake.Wpf.Messages
{
    /// <summary>
    /// Message to open the About box.
    /// </summary>
    /// <param name="value">Unused.</param>
    public sealed class OpenAboutMessage(object? value) : ValueChangedMessage<object?>(value)
    {
    }
}
