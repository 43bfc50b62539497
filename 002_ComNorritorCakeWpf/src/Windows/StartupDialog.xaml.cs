using System.Windows;

namespace Com.Norritor.Cake.Wpf.Windows
{
    /// <summary>
    /// A dialog that allows the user to start a new study or open an existing one.
    /// </summary>
    public partial class StartupDialog : Window
    {
        public StartupDialog()
        {
            // Sets no DataContext, so whoever creates this window must assign the view model.
            InitializeComponent();
        }
    }
}
