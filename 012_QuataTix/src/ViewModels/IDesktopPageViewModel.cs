/*
 * Binding surface for the main desktop page. It bundles the note session, card commands such as
 * remove, pick file, edit, camera, web, title and draw, upload commands for distribute, share,
 * submit and material, and view models for each dialog and panel the page hosts. Several
 * ProcessState members separately drive the progress bar, progress ring, dialog and
 * conflict-handling indicators. CaptureDesktopAsync is a settable delegate, so the capture routine
 * is assigned from outside.
 */
using System;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Remote;
using DravoNia.UI.Desktop;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.CourseManagement;
using QuataTix.ViewModels.Controls;
using QuataTix.ViewModels.DataExchange;
using QuataTix.ViewModels.Desktop;
using QuataTix.ViewModels.Edit;
using QuataTix.ViewModels.UserProfile;
using QuataTix.ViewModels.BackgroundTaskMonitor;
using QuataTix.ViewModels.SelectNote;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.ScreenSharing;
using QuataTix.ViewModels.Trajectory;
using QuataTix.ViewModels.Print;

namespace QuataTix.ViewModels
{
    public interface IDesktopPageViewModel
    {
        NoteSessionViewModel NoteSessionViewModel { get; }

        ICommand MenuCommand { get; }
        /// <summary>
        /// Remove and edit are async commands with typed arguments, unlike the plain ICommand
        /// entries beside them.
        /// </summary>
        IAsyncCommand<RemoveCardArgs> RemoveCommand { get; }
        ICommand PickFileCommand { get; }
        IAsyncCommand<EditCardFrameCommandArgs> EditCommand { get; }
        ICommand CameraCommand { get; }
        ICommand WebCommand { get; }
        ICommand TitleCommand { get; }
        ICommand DrawCommand { get; }

        /// <summary>
        /// Role of the current user, typed from the remote model namespace.
        /// </summary>
        Role CurrentRole { get; }

        ProcessState ProcessState { get; }
        bool IsDeparted { get; }

        IUserProfileControlViewModel UserProfileControlViewModel { get; }

        /// <summary>
        /// Distribute, share, material upload and the select-submission dialog command all take
        /// CardsUploadingArgs as async commands.
        /// </summary>
        IAsyncCommand<CardsUploadingArgs> DistributeCommand { get; }

        ISendToDialogViewModel SendToDialogViewModel { get; }

        IAsyncCommand<CardsUploadingArgs> ShareCommand { get; }

        /// <summary>
        /// The share and submission timelines share the ITimelineDialogViewModel type, while
        /// Timeline2 uses a separate dialog type.
        /// </summary>
        ITimelineDialogViewModel ShareTimelineDialogViewModel { get; }
        ITimeline2DialogViewModel Timeline2DialogViewModel { get; }
        ICommand ShowShareTimelineDialogCommand { get; }

        ITimelineDialogViewModel SubmissionTimelineDialogViewModel { get; }
        ICommand ShowSubmissionTimelineDialogCommand { get; }

        /// <summary>
        /// Submit takes the same CardsUploadingArgs but is declared as ISyncCommand rather than
        /// IAsyncCommand.
        /// </summary>
        ISyncCommand<CardsUploadingArgs> SubmitCommand { get; }
        ICommand ShowSubmissionDialogCommand { get; }
        ISubmissionDialogViewModel SubmissionDialogViewModel { get; }
        
        IAsyncCommand<CardsUploadingArgs> ShowSelectSubmissionDialogCommand { get; }

        ICourseManagementToolPanelViewModel CourseManagementToolPanelViewModel { get; }

        IMaterialBoxDialogViewModel MaterialBoxDialogViewModel { get; }
        ICommand ShowDocumentBoxDialogCommand { get; }
        IAsyncCommand<CardsUploadingArgs> UploadMaterialCommand { get; }

        IQueryTextDialogViewModel QueryMaterialNameDialogViewModel { get; }

        ICommand MapCommand { get; }

        IEditDialogViewModel EditDialogViewModel { get; }

        IBackgroundTaskMonitorViewModel BackgroundTaskMonitorViewModel { get; }
        ISelectNoteDialogViewModel SelectNoteDialogViewModel { get; }

        string AppVersionString { get; }

        /// <summary>
        /// Control visibility is a BooleanViewModel object rather than a plain bool.
        /// </summary>
        BooleanViewModel IsVisibleControl { get; }
        ProcessState ShowProgressBarState { get; }

        IWaitingDialogViewModel WaitingDialogViewModel { get; }

        ProcessState DialogState { get; }

        ICommand RequestUnlockScreenCommand { get; }

        bool IsWaitingWithDialog { get; }

        /// <summary>
        /// Conflict handling pairs its own process state with the current conflict notification.
        /// </summary>
        ProcessState HandleConflictState { get; }
        ConflictNotification Notification { get; }

        IScreenReceiverViewViewModel ScreenReceiverViewViewModel { get; }
        IScreenSharingStatusViewViewModel ScreenSharingStatusViewViewModel { get; }

        ITrajectoryPointerViewViewModel TrajectoryPointerViewViewModel { get; }

        /// <summary>
        /// Screen-sharing sync state sits beside the receiver, status and trajectory pointer view
        /// models.
        /// </summary>
        ScreenSharingSyncState ScreenSharingSyncState { get; }

        IPrintProgressViewViewModel PrintProgressViewViewModel { get; }

        /// <summary>
        /// Delegate taking a size, a bool flag and a cancellation token, and returning a task of
        /// BitmapImage.
        /// </summary>
        Func<Windows.Foundation.Size, bool, System.Threading.CancellationToken, System.Threading.Tasks.Task<Windows.UI.Xaml.Media.Imaging.BitmapImage>> CaptureDesktopAsync { get; set; }
        
        IDialogViewModel HowToAddUserGroupMemberDialogViewModel { get; }

        ProcessState ShowProgressRingState { get; }

        ISelectMaterialBoxFolderDialogViewModel SelectMaterialBoxFolderDialogViewModel { get; }
        
        /// <summary>
        /// Server capabilities are exposed as a view model alongside the dialogs that use server
        /// features.
        /// </summary>
        IServerCapabilitiesViewModel ServerCapabilities { get; }

        ISelectSubmissionDialogViewModel SelectSubmissionDialogViewModel { get; }

        ISelectSendModeDialogViewModel SelectSendModeDialogViewModel { get; }

        ICommand ShowDirectSubmissionPreviewDialogCommand { get; }

        IDravoNiaCameraDialogViewModel CameraDialogViewModel { get; }
    }
}
