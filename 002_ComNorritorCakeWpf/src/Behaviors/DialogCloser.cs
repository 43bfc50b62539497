/*
 * Lets a view model close its window by binding to the attached bool? DialogResult property; the
 * change callback copies each new true or false value onto the window's own DialogResult.
 */
using System.Windows;

namespace Com.Norritor.Cake.Wpf.Behaviors
{
    /// <summary>
    /// Helper to close a window by setting the view-model dependent property 'DialogResult' from viewmodel.
    /// </summary>
    public static class DialogCloser
    {
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.RegisterAttached(
                "DialogResult",
                typeof(bool?),
                typeof(DialogCloser),
                new PropertyMetadata(DialogResultChanged));

        public static void SetDialogResult(Window target, bool? value)
        {
            target.SetValue(DialogResultProperty, value);
        }

        public static bool? GetDialogResult(Window target)
        {
            return (bool?)target.GetValue(DialogResultProperty);
        }

        private static void DialogResultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null new value, or a target that is not a Window, is ignored, so clearing the
            // bound value leaves the window's DialogResult untouched.
            if (d is Window window && e.NewValue is bool boolValue)
            {
                window.DialogResult = boolValue;
            }
        }
    }
}
