using System.Collections.Generic;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Com.Norritor.Cake.Wpf.Messages;
using Com.Norritor.Cake.Wpf.ViewModels.Data;

namespace Com.Norritor.Cake.Wpf.ViewModels.Windows
{
    /// <summary>
    /// The view model for the <see cref="Windows.StartupDialog"/>.
    /// </summary>
    public partial class StartupDialogViewModel : ObservableObject
    {
        #region Fields

        private readonly IMessenger messenger;

        #endregion

        #region Constructors

        /// <summary>
        /// Both sequences are copied once into the collections. The default classifier is not
        /// checked against the list.
        /// </summary>
        public StartupDialogViewModel(IEnumerable<RecentStudyViewModel> recentStudies,
            IEnumerable<string> securityClassifiers, string defaultSecurityClassifier, IMessenger messenger)
        {
            // Create observable collections
            foreach (var recentStudy in recentStudies) {
                // The recent studies are filled in only here, so HasNoRecentStudies stays correct
                // even though it raises no change notification.
                this.RecentStudies.Add(recentStudy);
            }
            foreach (var securityClassifier in securityClassifiers) {
                this.SecurityClassifiers.Add(securityClassifier);
            }
            // Set default/initial value
            this.SelectedSecurityClassifier = defaultSecurityClassifier;

            this.messenger = messenger;
            // The classifier is read when the command runs, so the current selection is sent, not
            // the one at construction.
            this.NewDefaultStudyCommand = new RelayCommand(() => this.CloseWithResult(
                new StartupDialogAction(
                    StartupDialogActionKind.NewDefaultStudy,
                    SecurityClassifier: this.selectedSecurityClassifier)));
            this.NewPiiStudyCommand = new RelayCommand(() => this.CloseWithResult(
                new StartupDialogAction(
                    StartupDialogActionKind.NewPiiStudy,
                    SecurityClassifier: this.selectedSecurityClassifier)));
            // No path is sent here, so the caller has to let the user pick the study file.
            this.OpenExistingCommand = new RelayCommand(() => this.CloseWithResult(
                new StartupDialogAction(StartupDialogActionKind.OpenExistingStudy)));
            // Does nothing when no recent study is selected or its path is blank, and the dialog
            // then stays open.
            this.OpenRecentCommand = new RelayCommand(this.OpenRecentStudy);
            // Help and About only send a message with an unused null value. They leave the dialog
            // open and DialogAction unchanged.
            this.HelpCommand = new RelayCommand(() => this.messenger.Send(new OpenHelpMessage(null)));
            this.AboutCommand = new RelayCommand(() => this.messenger.Send(new OpenAboutMessage(null)));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the dialog action chosen by the user.
        /// </summary>
        public StartupDialogAction DialogAction { get; private set; } = new(StartupDialogActionKind.None);

        // Recent studies

        /// <summary>
        /// Gets the collection of recent studies that the user can double-click to open.
        /// </summary>
        public ObservableCollection<RecentStudyViewModel> RecentStudies { get; } = new();

        /// <summary>
        /// Gets a value indicating whether <see cref="RecentStudies"/> is empty.
        /// </summary>
        public bool HasNoRecentStudies => this.RecentStudies.Count == 0;

        // Study types

        /// <summary>
        /// Gets the collection of security classifier values, for use by the user when creating a new study.
        /// </summary>
        public ObservableCollection<string> SecurityClassifiers { get; } = new();

        #endregion

        #region Observable properties

        /// <summary>
        /// Gets or sets a value indicating whether the dialog was accepted or rejected by the user.
        /// If accepted, <see cref="DialogAction"/> will contain their choice.
        /// </summary>
        [ObservableProperty]
        private bool? dialogResult;

        /// <summary>
        /// Gets or sets the selected item of <see cref="RecentStudies"/>.
        /// <para>
        /// If a user double-clicks an item in the <see cref="Windows.StartupDialog"/>, this will be
        /// updated to match the list item the user double-clicked, then
        /// <see cref="DialogAction"/> will be set to 
        /// <see cref="StartupDialogActionKind.OpenExistingStudy"/>.
        /// </para>
        /// </summary>
        [ObservableProperty]
        private RecentStudyViewModel? selectedRecentStudy;

        /// <summary>
        /// Gets or sets the security classifier chosen from the <c>SecurityClassifiers</c> collection.
        /// Only used when the user chooses to create a new study.
        /// </summary>
        [ObservableProperty]
        private string? selectedSecurityClassifier;

        #endregion

        #region Commands

        /// <summary>
        /// Gets a command that indicates that the user wants to create a new study
        /// (default security classifier).
        /// </summary>
        public IRelayCommand NewDefaultStudyCommand { get; }

        /// <summary>
        /// Gets a command that indicates that the user wants to create a new study (PII).
        /// </summary>
        public IRelayCommand NewPiiStudyCommand { get; }

        /// <summary>
        /// Gets a command that indicates that the user wants to open an existing study.
        /// </summary>
        public IRelayCommand OpenExistingCommand { get; }

        /// <summary>
        /// Gets a command that indicates that the user wants to open a recent study.
        /// </summary>
        public IRelayCommand OpenRecentCommand { get; }

        /// <summary>
        /// Gets a command that indicates that the user has requested help.
        /// </summary>
        public IRelayCommand HelpCommand { get; }

        /// <summary>
        /// Gets a command that indicates that the user has requested information about the .NET wrapper application.
        /// </summary>
        public IRelayCommand AboutCommand { get; }

        #endregion

        #region Private methods

        /// <summary>
        /// Closes the dialog with a <see cref="DialogAction"/> informing the caller that the user wants to open /
        /// create a study with the specified path.
        /// </summary>
        private void OpenRecentStudy()
        {
            // A selected item with no path counts the same as having nothing selected.
            var path = this.SelectedRecentStudy?.Path;
            if (!string.IsNullOrWhiteSpace(path)) {
                this.CloseWithResult(new(StartupDialogActionKind.OpenExistingStudy, StudyPath: path));
            }
        }

        /// <summary>
        /// Closes the dialog, indicating that the user made a selection
        /// </summary>
        private void CloseWithResult(StartupDialogAction action)
        {
            // Set the action before DialogResult, because setting DialogResult closes the window
            // and the caller then reads DialogAction. If the dialog is cancelled, DialogAction
            // stays None.
            this.DialogAction = action;
            // Raises PropertyChanged, which the bound DialogCloser turns into Window.DialogResult.
            this.DialogResult = true;
        }

        #endregion
    }
}
