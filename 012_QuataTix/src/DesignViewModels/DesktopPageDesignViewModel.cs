/*
 * Builds a design-time model of the desktop page whose child dialogs and panels are already
 * populated. The constructor creates a new ProcessState and design-time models for the user
 * profile, send-to, timeline, submission, material box, folder selection, material-name query and
 * edit dialogs. It also sets the version text and a visible flag. No command is ever assigned, so
 * every command property is null. Nested models without a counterpart here, such as the course
 * management panel and the background task monitor, also stay null.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.DesignViewModels.Controls;
using QuataTix.Models.Remote;
using QuataTix.ViewModels;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.Controls;
using QuataTix.ViewModels.CourseManagement;
using QuataTix.ViewModels.DataExchange;
using QuataTix.ViewModels.Desktop;
using QuataTix.ViewModels.Edit;
using QuataTix.ViewModels.ScreenSharing;
using QuataTix.ViewModels.SelectNote;
using QuataTix.ViewModels.UserProfile;

namespace QuataTix.DesignViewModels
{
    public sealed class DesktopPageDesignViewModel : IDesktopPageViewModel
    {
        /// <summary>
        /// Each child below is an independent new instance, so the order of these assignments does
        /// not matter and no state is shared between them.
        /// </summary>
        public DesktopPageDesignViewModel()
        {
            // Only this state gets an instance; ShowProgressBarState, DialogState,
            // HandleConflictState and ShowProgressRingState have the same type but remain null.
            ProcessState = new ProcessState();
            UserProfileControlViewModel = new UserProfileControlDesignViewModel();
            SendToDialogViewModel = new SendToDialogDesignViewModel();
            // The share and submission timelines get separate instances of the same design type,
            // so state set on one does not show up in the other.
            ShareTimelineDialogViewModel = new TimelineDialogDesignViewModel();
            SubmissionTimelineDialogViewModel = new TimelineDialogDesignViewModel();
            SubmissionDialogViewModel = new SubmissionDialogDesignViewModel();
            MaterialBoxDialogViewModel = new MaterialBoxDialogDesignViewModel();
            // SelectMaterialBoxFolderDialogViewModel is get-only, which still permits this single
            // assignment inside the constructor.
            SelectMaterialBoxFolderDialogViewModel = new SelectMaterialBoxFolderDialogDesignViewModel();
            QueryMaterialNameDialogViewModel = new QueryTextDialogDesignViewModel();
            EditDialogViewModel = new EditDialogDesignViewModel();
            AppVersionString = "1.0.0.0";
            // Starts with Value set to true; this is the only BooleanViewModel the page model
            // exposes.
            IsVisibleControl = new BooleanViewModel { Value = true };
        }

        public QuataTix.ViewModels.Cards.NoteSessionViewModel NoteSessionViewModel { get; private set; }

        public ICommand MenuCommand { get; private set; }

        public IAsyncCommand<ViewModels.Desktop.RemoveCardArgs> RemoveCommand { get; private set; }

        public ICommand PickFileCommand { get; private set; }

        public IAsyncCommand<DravoNia.UI.Desktop.EditCardFrameCommandArgs> EditCommand { get; private set; }

        public ICommand CameraCommand { get; private set; }

        public ICommand WebCommand { get; private set; }

        public ICommand TitleCommand { get; private set; }

        public ICommand DrawCommand { get; private set; }

        /// <summary>
        /// Fixed to Teacher on every read and has no setter, so this model cannot present the
        /// student role.
        /// </summary>
        public Role CurrentRole => Role.Teacher;

        public ProcessState ProcessState { get; private set; }

        /// <summary>
        /// IsDeparted and IsWaitingWithDialog have private setters that nothing here calls, so both
        /// stay false.
        /// </summary>
        public bool IsDeparted { get; private set; }

        public IUserProfileControlViewModel UserProfileControlViewModel { get; private set; }

        public IAsyncCommand<ViewModels.Desktop.CardsUploadingArgs> DistributeCommand { get; private set; }

        public ISendToDialogViewModel SendToDialogViewModel { get; private set; }

        public IAsyncCommand<ViewModels.Desktop.CardsUploadingArgs> ShareCommand { get; private set; }

        /// <summary>
        /// Get-only without an initializer, so it stays null; the same holds for every later
        /// get-only member the constructor does not assign.
        /// </summary>
        public IAsyncCommand<ViewModels.Desktop.CardsUploadingArgs> ShowSelectSendModeDialogCommand { get; }

        public ITimelineDialogViewModel ShareTimelineDialogViewModel { get; private set; }

        public ITimeline2DialogViewModel Timeline2DialogViewModel { get; }

        public ICommand ShowShareTimelineDialogCommand { get; private set; }

        public ITimelineDialogViewModel SubmissionTimelineDialogViewModel { get; private set; }

        public ICommand ShowSubmissionTimelineDialogCommand { get; private set; }

        /// <summary>
        /// Typed as ISyncCommand unlike the neighbouring IAsyncCommand members, but like them it is
        /// never assigned.
        /// </summary>
        public ISyncCommand<CardsUploadingArgs> SubmitCommand { get; private set; }

        public ICommand ShowSubmissionDialogCommand { get; private set; }

        public ISubmissionDialogViewModel SubmissionDialogViewModel { get; private set; }

        public IAsyncCommand<CardsUploadingArgs> ShowSelectSubmissionDialogCommand { get; private set; }

        public ICourseManagementToolPanelViewModel CourseManagementToolPanelViewModel { get; private set; }

        public IMaterialBoxDialogViewModel MaterialBoxDialogViewModel { get; private set; }

        public ICommand ShowDocumentBoxDialogCommand { get; private set; }

        public ICommand MapCommand { get; private set; }

        public IEditDialogViewModel EditDialogViewModel { get; private set; }

        public QuataTix.ViewModels.BackgroundTaskMonitor.IBackgroundTaskMonitorViewModel BackgroundTaskMonitorViewModel { get; private set; }

        public ISelectNoteDialogViewModel SelectNoteDialogViewModel { get; private set; }

        public string AppVersionString { get; private set; }

        public BooleanViewModel IsVisibleControl { get; private set; }

        public ProcessState ShowProgressBarState { get; private set; }

        public IWaitingDialogViewModel WaitingDialogViewModel { get; private set; }

        public ProcessState DialogState { get; private set; }

        public ICommand RequestUnlockScreenCommand { get; private set; }

        public bool IsWaitingWithDialog { get; private set; }

        public ProcessState HandleConflictState { get; private set; }

        public ConflictNotification Notification { get; private set; }

        public IScreenReceiverViewViewModel ScreenReceiverViewViewModel { get; private set; }

        public IScreenSharingStatusViewViewModel ScreenSharingStatusViewViewModel { get; private set; }

        public QuataTix.ViewModels.Trajectory.ITrajectoryPointerViewViewModel TrajectoryPointerViewViewModel { get; private set; }

        public ScreenSharingSyncState ScreenSharingSyncState { get; private set; }

        public QuataTix.ViewModels.Print.IPrintProgressViewViewModel PrintProgressViewViewModel { get; private set; }

        /// <summary>
        /// The only member with a public setter; it stays null until a caller assigns a capture
        /// function.
        /// </summary>
        public Func<Windows.Foundation.Size, bool, System.Threading.CancellationToken, Task<Windows.UI.Xaml.Media.Imaging.BitmapImage>> CaptureDesktopAsync { get; set; }

        public IAsyncCommand<ViewModels.Desktop.CardsUploadingArgs> UploadMaterialCommand { get; private set; }

        public IDialogViewModel HowToAddUserGroupMemberDialogViewModel { get; private set; }

        public ProcessState ShowProgressRingState { get; private set; }

        public ISelectMaterialBoxFolderDialogViewModel SelectMaterialBoxFolderDialogViewModel { get; }

        public IQueryTextDialogViewModel QueryMaterialNameDialogViewModel { get; private set; }

        public ISelectSubmissionDialogViewModel SelectSubmissionDialogViewModel { get; }

        public ISelectSendModeDialogViewModel SelectSendModeDialogViewModel { get; }

        public ICommand ShowDirectSubmissionPreviewDialogCommand { get; }

        public IDravoNiaCameraDialogViewModel CameraDialogViewModel { get; }

        public IServerCapabilitiesViewModel ServerCapabilities { get; }
    }
}
