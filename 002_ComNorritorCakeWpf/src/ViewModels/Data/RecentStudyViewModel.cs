using System;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Com.Norritor.Cake.Wpf.ViewModels.Data
{
    /// <summary>
    /// Model for listing recently-edited studies in the Startup dialog.
    /// </summary>
    public partial class RecentStudyViewModel : ObservableObject
    {
        /// <summary>
        /// Gets the study's title.
        /// </summary>
        public required string Title { get; set; }

        /// <summary>
        /// Gets the absolute path to the Cake database file.
        /// </summary>
        public required string Path { get; set; }

        /// <summary>
        /// Gets the date/time the Cake database file was last modified.
        /// </summary>
        public DateTime LastModified { get; set; }
    }
}
