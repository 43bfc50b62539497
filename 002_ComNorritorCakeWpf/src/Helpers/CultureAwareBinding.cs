using System.Globalization;
using System.Windows.Data;

namespace Com.Norritor.Cake.Wpf.Helpers
{
    /// <summary>
    /// A data-binding that gets its converter culture from the value of
    /// <see cref="CultureInfo.CurrentCulture"/>, rather than
    /// the <c>Language</c> specified in a XAML file or by <c>FrameworkElement.Language</c>.
    /// <para>
    /// Ref: https://learn.microsoft.com/en-us/dotnet/desktop/wpf/advanced/how-to-enable-xml-language-attribute-handling-in-your-application
    /// </para>
    /// </summary>
    public class CultureAwareBinding : Binding
    {
        public CultureAwareBinding()
        {
            // Takes the culture current when the binding is constructed. For XAML that is parse
            // time, so a later culture change does not affect existing bindings.
            this.ConverterCulture = CultureInfo.CurrentCulture;
        }
    }
}
