using Com.Norritor.Cake.Wpf.Windows;

namespace Com.Norritor.Cake.Wpf.ViewModels.Data
{
    /// <summary>
    /// Indicates what the caller of a <see cref="StartupDialog"/> should do.
    /// </summary>
    /// <param name="ActionKind">The action the caller should take.</param>
    /// <param name="StudyPath">
    /// If the user chose a recent study, contains the full path to the existing Cake file.
    /// </param>
    /// <param name="SecurityClassifier">
    /// If the value of <see cref="StartupDialogActionKind"/> is not
    /// <see cref="StartupDialogActionKind.None"/> or <see cref="StartupDialogActionKind.OpenExistingStudy"/>,
    /// contains the security classifier chosen for the new Cake file.
    /// </param>
    public sealed record StartupDialogAction(StartupDialogActionKind ActionKind, string? StudyPath = null, string? SecurityClassifier = null);

    /// <summary>
    /// Specifies the action that the caller of a <see cref="StartupDialog"/> should perform.
    /// </summary>
    public enum StartupDialogActionKind
    {
        /// <summary>
        /// Nothing. The user has canceled the dialog.
        /// </summary>
        None,

        /// <summary>
        /// The user has requested that the caller create a study with Cake's default security classifier.
        /// </summary>
        NewDefaultStudy,

        /// <summary>
        /// The user has requested that the caller create a study with the Personally Identifiable Information
        /// security classifier.
        /// </summary>
        NewPiiStudy,

        /// <summary>
        /// The user has requested that the caller open an existing study; if a recent study was chosen,
        /// its path is contained in <see cref="StartupDialogAction.StudyPath"/>.
        /// </summary>
        OpenExistingStudy,
    }
}
