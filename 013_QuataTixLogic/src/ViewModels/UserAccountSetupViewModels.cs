/*
 * Contracts for the pages and dialogs around signing in and setting up the app. They cover manual
 * and automatic sign-in, flyouts for app details and version information, and a page that walks
 * through grade, group and student selection to act as a student. They also cover quick login
 * dialogs for students and teachers, server and notification settings dialogs, and a reset
 * progress page. Settings dialogs take input through settable string or Boolean properties and act
 * through apply, reset and cancel commands. Progress is exposed as ProcessState or IProcessState
 * depending on the contract.
 */
using System;
using System.Collections.Generic;
using Windows.UI.Xaml.Navigation;

using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.Logging;
using QuataTix.Logic.Foundation;
using QuataTix.Logic.Services;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Cards.Metadata;
using QuataTix.Logic.Messages;
using System.Windows.Input;
using Windows.Devices.WiFi;
using Windows.System;
using Windows.UI.Xaml.Controls;
using Windows.Security.Cryptography;
using Windows.Security.Cryptography.Core;
using System.Runtime.InteropServices.WindowsRuntime;
using QuataTix.Logic.ViewModels.Common;
using QuataTix.Logic.ViewModels.Controls;
using Microsoft.Practices.Prism.PubSubEvents;
using QuataTix.Logic.Validation;

namespace QuataTix.Logic.ViewModels
{
    public interface ISignInPageViewModel
    {
        /// <summary>
        /// Sign-in input is held in a Credential object, and the sign-in command is typed to take a
        /// Credential parameter.
        /// </summary>
        Credential Credential { get; }
        IAsyncCommand<Credential> SignInCommand { get; }
        ProcessState ProcessState { get; }

        ICommand LaunchSignUpPageCommand { get; }

        Trial.ITrialSchoolEntryViewViewModel TrialSchoolEntryViewViewModel { get; }
        ProcessState ShowProgressState { get; }
        ProcessState DialogState { get; }

        String AppVersionString { get; }
    }

    public interface IAutoSignInPageViewModel
    {
        /// <summary>
        /// Automatic sign-in reports failure through Failed and FailedReason, with RetryCommand
        /// offered alongside them.
        /// </summary>
        IProcessState ProcessState { get; }
        IProcessState ShowProgressState { get; }
        Boolean Failed { get; }
        String FailedReason { get; }
        ICommand RetryCommand { get; }
    }


    #region App details settings flyout

    public interface IAppDetailsSettingsFlyoutViewModel
    {
        ICommand ServerSettingCommand { get; }
        String ServerUri { get; }
        Boolean SignOutRequired { get; }
        ICommand NotificationSettingCommand { get; }
        String NotificationAcceralationStatus { get; }
        ICommand ResetCommand { get; }

        /// <summary>
        /// The signed-in flag and CanGenericSignOut are separate members, and the contract keeps
        /// them independent, so being signed in does not by itself mean sign-out is available.
        /// </summary>
        Boolean IsGenericSignedIn { get; }
        ICommand GenericSignOutCommand { get; }
        Boolean CanGenericSignOut { get; }
    }
    #endregion


    #region Version information settings flyout

    public interface IVersionInformationSettingsFlyoutViewModel
    {
        /// <summary>
        /// Name, publisher and version are read-only strings, and the only action is a command to
        /// open the privacy policy.
        /// </summary>
        String ApplicationName { get; }
        String PublisherName { get; }
        String VersionString { get; }

        ICommand LaunchPrivacyPolicyCommand { get; }
    }
    #endregion


    #region Impersonate page ViewModel

    public interface IImpersonatePageViewModel
    {
        /// <summary>
        /// PageIndex is the only settable member of this page contract; AvailablePageCount and the
        /// per-page flags below are read-only companions used for visual states.
        /// </summary>
        Int32 PageIndex { get; set; }
        IProcessState ShowProgressState { get; }
        IProcessState ProcessState { get; }
        String AppVersionString { get; }

        // Header
        String SchoolName { get; }

        // Content
        String SelectedStudentGrade { get; }
        RemoteUserGroup SelectedStudentGroup { get; }
        UserTag SelectedStudent { get; }

        /// <summary>
        /// The selected grade is a String while StudentGrades holds RemoteGrade items, and
        /// SelectStudentGradeCommand also takes a String; group and student selections use the same
        /// types as their lists.
        /// </summary>
        IEnumerable<RemoteGrade> StudentGrades { get; }
        IEnumerable<RemoteUserGroup> StudentGroups { get; }
        IEnumerable<UserTag> Students { get; }


        #region Properties to adjust visual states

        Boolean IsOffline { get; }

        Boolean IsStudentGradePage { get; }
        Boolean IsStudentGroupPage { get; }
        Boolean IsStudentPage { get; }

        /// <summary>
        /// index of the latest page and BackStack.Count.
        /// </summary>
        Int32 AvailablePageCount { get; }

        #endregion

        // Bottom navigation buttons

        IAsyncCommand GoBackCommand { get; }
        IAsyncCommand GoForwordCommand { get; }

        /// <summary>
        /// Each direction has its own async command plus a separate Can flag.
        /// </summary>
        Boolean CanGoBack { get; }
        Boolean CanGoForword { get; }

        // Events

        IAsyncCommand<String> SelectStudentGradeCommand { get; }
        /// <summary>
        /// Each of the three pages has the same trio: an async select command typed to the item it
        /// picks, an async show-page command and a plain reload command.
        /// </summary>
        IAsyncCommand ShowStudentGradePageCommand { get; }
        ICommand ReloadStudentGradePageCommand { get; }

        IAsyncCommand<RemoteUserGroup> SelectStudentGroupCommand { get; }
        IAsyncCommand ShowStudentGroupPageCommand { get; }
        ICommand ReloadStudentGroupPageCommand { get; }

        IAsyncCommand<UserTag> SelectStudentCommand { get; }
        IAsyncCommand ShowStudentPageCommand { get; }
        ICommand ReloadStudentPageCommand { get; }

        /// <summary>
        /// ImpersonateAsStudentCommand is a plain ICommand with no typed parameter, unlike the
        /// select commands above.
        /// </summary>
        ICommand ImpersonateAsStudentCommand { get; }


        // Quick login with a student
        IQuickLoginConfirmDialogViewModel QuickLoginConfirmDialogViewModel { get; }



        // Quick login with a teacher

        Controls.IQueryTextDialogViewModel QueryTeacherPasswordDialogViewModel { get; }
        /// <summary>
        /// TeacherCommand sits between the teacher password prompt, which reuses the generic text
        /// prompt contract, and the teacher quick login dialog; the contract does not fix the order
        /// in which they are used.
        /// </summary>
        ICommand TeacherCommand { get; }
        ITeacherQuickLoginDialogViewModel TeacherQuickLoginDialogViewModel { get; }

        #region Error status
        /// <summary>
        /// Each page has its own message flag and text, so a message on one page is independent of
        /// the others.
        /// </summary>
        Boolean HasStudentGradePageMessage { get; }
        String StudentGradePageMessage { get; }
        Boolean HasStudentGroupPageMessage { get; }
        String StudentGroupPageMessage { get; }
        Boolean HasStudentPageMessage { get; }
        String StudentPageMessage { get; }
        #endregion
    }

    /// <summary>
    /// Shared confirmation contract: both the impersonate page and the teacher quick login dialog
    /// expose one.
    /// </summary>
    public interface IQuickLoginConfirmDialogViewModel
    {
        ICommand SubmitCommand { get; }
        ICommand CancelCommand { get; }

        String Message { get; }
        String Title { get; }
    }

    public interface ITeacherQuickLoginDialogViewModel
    {
        IProcessState ProcessState { get; }
        IProcessState ShowProgressState { get; }

        IEnumerable<UserTag> Teachers { get; }

        ICommand ReloadCommand { get; }
        /// <summary>
        /// Impersonation is an async command that takes a UserTag, the same type as the entries in
        /// Teachers.
        /// </summary>
        IAsyncCommand<UserTag> ImpersonateCommand { get; }
        ICommand CancelCommand { get; }

        IQuickLoginConfirmDialogViewModel QuickLoginConfirmDialogViewModel { get; }

        Boolean HasMessage { get; }
        String Message { get; }
    }
    #endregion


    #region Setting dialog ViewModels

    /// <summary>
    /// Server Settings ViewModel
    /// </summary>
    public interface IServerSettingDialogViewModel
    {
        /// <summary>
        /// The server address is edited directly through its setter, while CanChangeServerUri and
        /// HighlightError are read-only flags for the view.
        /// </summary>
        String ServerUri { get; set; }
        ICommand ResetCommand { get; }
        ICommand CancelCommand { get; }
        ICommand ApplyCommand { get; }

        IProcessState ProcessState { get; }
        Boolean CanChangeServerUri { get; }
        Boolean HighlightError { get; }
    }

    public interface INotificationSettingDialogViewModel
    {
        ICommand ResetCommand { get; }
        ICommand CancelCommand { get; }
        ICommand ApplyCommand { get; }

        IProcessState ProcessState { get; }
        Boolean CanChangeNotificationAcceralatorSettings { get; }

        /// <summary>
        /// Port, byte count and poll intervals are exposed as strings, so parsing and range checks
        /// belong to the implementation, which can signal problems through HighlightError.
        /// </summary>
        Boolean IsEnabled { get; set; }
        String Host { get; set; }
        String Port { get; set; }
        String SendBytes { get; set; }
        String LongPollIntervalMilliseconds { get; set; }
        String ShortPollIntervalMilliseconds { get; set; }
        Boolean HighlightError { get; }
    }
    #endregion


    #region Reset page ViewModel

    public interface IResetPageViewModel
    {
        /// <summary>
        /// Holds both progress values and result text, with IsCompleted as the only completion
        /// signal the contract offers and FinishCommand as its only action.
        /// </summary>
        Double ProgressPercentage { get; }
        String ProgressMessage { get; }

        Boolean IsCompleted { get; }
        String ResultTitle { get; }
        String ResultDetails { get; }

        ICommand FinishCommand { get; }
    }
    #endregion


}
