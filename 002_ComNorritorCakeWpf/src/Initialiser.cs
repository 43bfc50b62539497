using System;
using System.Windows;
using System.Windows.Markup;
using CommunityToolkit.Mvvm.Messaging;
using Com.Norritor.Cake.Wpf.ViewModels.Windows;
using Microsoft.Extensions.DependencyInjection;
using System.Globalization;

namespace Com.Norritor.Cake.Wpf
{
    /// <summary>
    /// Registers the services and the XAML culture that the start-up dialog relies on.
    /// </summary>
    public static class Initialiser
    {
        public static void Initialise(IServiceCollection services)
        {
            // Register CommunityToolkit.Mvvm Messenger as singleton
            services.AddSingleton<IMessenger>(_ => new StrongReferenceMessenger());

            // Register view models
            services.AddTransient<StartupDialogViewModel>();

            // WPF does not exist on Mono, where the start-up dialog is skipped: the XAML language is left unset.
            if (Type.GetType("Mono.Runtime") != null) {
                return;
            }
            SetXamlLanguage();
        }

        /// <summary>
        /// Kept apart so that Mono never compiles this WPF-touching code.
        /// </summary>
        private static void SetXamlLanguage()
        {
            // Set the default language for XAML elements
            // Ref: https://learn.microsoft.com/en-us/dotnet/desktop/wpf/advanced/how-to-enable-xml-language-attribute-handling-in-your-application
            XmlLanguage xmlLang = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
            // Sets the default Language of every element to the current culture, as read at this
            // point. Call this only once, because a second override for the same type throws.
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(xmlLang));
        }
    }
}
