/*
 * Executes StartupDialogViewModel commands directly and checks the DialogAction and DialogResult
 * each one leaves behind. It also checks that Help and About only send messenger messages.
 */
using CommunityToolkit.Mvvm.Messaging;
using Com.Norritor.Cake.Wpf.Messages;
using Com.Norritor.Cake.Wpf.ViewModels.Data;
using Com.Norritor.Cake.Wpf.ViewModels.Windows;

namespace Com.Norritor.Cake.Wpf.Tests;

/// <summary>
/// The actions MainForm.ShowStartupDialog acts on after the dialog closes, and the messages it answers.
/// </summary>
public class StartupDialogViewModelTests
{
  /// <summary>
  /// One recent study and two classifiers, with "Unclassified" preselected; a
  /// StrongReferenceMessenger keeps the handlers registered by a test alive.
  /// </summary>
  private static StartupDialogViewModel NewViewModel(IMessenger? messenger = null) =>
    new([new RecentStudyViewModel { Title = "study", Path = "/studies/study.csf" }],
      ["Unclassified", "Confidential"], "Unclassified", messenger ?? new StrongReferenceMessenger());

  [Fact]
  public void NewStudyCommandsCloseWithTheStudyKindAndTheChosenClassifier()
  {
    var defaultStudy = NewViewModel();
    defaultStudy.NewDefaultStudyCommand.Execute(null);
    // No classifier was chosen, so the action carries the preselected "Unclassified".
    Assert.Equal(new StartupDialogAction(StartupDialogActionKind.NewDefaultStudy, SecurityClassifier: "Unclassified"), defaultStudy.DialogAction);
    Assert.True(defaultStudy.DialogResult);

    var piiStudy = NewViewModel();
    piiStudy.SelectedSecurityClassifier = "Confidential";
    piiStudy.NewPiiStudyCommand.Execute(null);
    Assert.Equal(new StartupDialogAction(StartupDialogActionKind.NewPiiStudy, SecurityClassifier: "Confidential"), piiStudy.DialogAction);
    Assert.True(piiStudy.DialogResult);
  }

  [Fact]
  public void OpenCommandsCloseWithTheRecentPathOrNoneToBrowse()
  {
    var recent = NewViewModel();
    recent.OpenRecentCommand.Execute(null);
    // With no recent study selected, the command does nothing: the action stays None and the
    // dialog does not close.
    Assert.Equal(StartupDialogActionKind.None, recent.DialogAction.ActionKind);
    Assert.Null(recent.DialogResult);

    recent.SelectedRecentStudy = recent.RecentStudies[0];
    recent.OpenRecentCommand.Execute(null);
    Assert.Equal(new StartupDialogAction(StartupDialogActionKind.OpenExistingStudy, StudyPath: "/studies/study.csf"), recent.DialogAction);
    Assert.True(recent.DialogResult);

    var browse = NewViewModel();
    browse.OpenExistingCommand.Execute(null);
    // OpenExisting closes with StudyPath left at its default, unlike the recent-study case.
    Assert.Equal(new StartupDialogAction(StartupDialogActionKind.OpenExistingStudy), browse.DialogAction);
    Assert.True(browse.DialogResult);
  }

  [Fact]
  public void HelpAndAboutReachTheMessengerAndLeaveTheDialogOpen()
  {
    var messenger = new StrongReferenceMessenger();
    var received = new List<string>();
    messenger.Register<OpenHelpMessage>(this, (_, _) => received.Add("help"));
    messenger.Register<OpenAboutMessage>(this, (_, _) => received.Add("about"));
    var viewModel = NewViewModel(messenger);

    viewModel.HelpCommand.Execute(null);
    viewModel.AboutCommand.Execute(null);

    Assert.Equal(["help", "about"], received);
    // A null DialogResult means the dialog stays open after both commands.
    Assert.Null(viewModel.DialogResult);
    Assert.Equal(StartupDialogActionKind.None, viewModel.DialogAction.ActionKind);
  }
}
