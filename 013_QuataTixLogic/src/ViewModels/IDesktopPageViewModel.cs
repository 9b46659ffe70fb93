/*
 * Declares everything the main desktop page binds to. This covers card editing commands, the note
 * session, the current role and the user profile control. It also exposes the view models of the
 * dialogs the page opens for sharing, distributing, submitting, material box uploads, editing and
 * note selection. Screen sharing, trajectory pointer, print progress, background upload
 * monitoring, conflict handling and several progress and dialog states are exposed too. Every
 * member except CaptureDesktopAsync is get-only.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Messages;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Remote.Requests;
using QuataTix.Logic.Models.Remote.Responses;
using QuataTix.Logic.Services;
using QuataTix.Logic.Services.MenuBars;
using QuataTix.Logic.Validation;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.ViewModels.Common;
using QuataTix.Logic.ViewModels.Controls;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.System;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using System.Windows.Input;
using QuataTix.Logic.Modules;
using QuataTix.Logic.ViewModels.UserProfile;
using QuataTix.Logic.Utilities;
using QuataTix.Logic.Services.Connectivity;
using System.Threading;
using Windows.UI.Xaml.Media.Imaging;
using QuataTix.Logic.Services.Caching;
using Windows.UI.Xaml;
using QuataTix.Logic.ViewModels.CourseManagement;
using QuataTix.Logic.Foundation;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.Models.Cards.Metadata;
using QuataTix.Logic.Models.Cards.Drawing;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Cards.Contents;
using QuataTix.Logic.Services.OleAutomation;
using Windows.Storage.Provider;
using Windows.Storage.Pickers;
using System.Windows;
using Windows.Storage.Streams;
using QuataTix.Logic.Services.NoteSession;
using QuataTix.Logic.ViewModels.Print;
using QuataTix.Logic.ViewModels.DataExchange;
using QuataTix.Logic.ViewModels.SelectNote;
using QuataTix.Logic.ViewModels.ScreenSharing;
using QuataTix.Logic.ViewModels.Trajectory;
using DravoNia.UI.Lite;
using Windows.UI.Popups;
using QuataTix.Logic.Models.BmlFormat;
using QuataTix.Logic.Services.Playback;
using QuataTix.Logic.ViewModels.Edit;
using Windows.UI.Xaml.Media;
using QuataTix.Logic.ViewModels.BackgroundTaskMonitor;
using QuataTix.Logic.Models.Playback;
using QuataTix.Logic.Services.MaterialDownloading;
using QuataTix.Logic.Services.Conversion;

namespace QuataTix.Logic.ViewModels
{
    public interface IDesktopPageViewModel
    {
        Cards.NoteSessionViewModel NoteSessionViewModel { get; }
        ICommand MenuCommand { get; }
        /// <summary>
        /// Removal and editing are typed async commands carrying removal or edit-frame arguments,
        /// unlike the plain ICommand members for camera, web, title and draw.
        /// </summary>
        DravoNia.UI.IAsyncCommand<Desktop.RemoveCardArgs> RemoveCommand { get; }
        ICommand PickFileCommand { get; }
        DravoNia.UI.IAsyncCommand<DravoNia.UI.Desktop.EditCardFrameCommandArgs> EditCommand { get; }
        ICommand CameraCommand { get; }
        ICommand WebCommand { get; }
        ICommand TitleCommand { get; }
        ICommand DrawCommand { get; }
        QuataTix.Logic.Models.Remote.Role CurrentRole { get; }


        ProcessState ProcessState { get; }

        bool IsDeparted { get; }


        UserProfile.IUserProfileControlViewModel UserProfileControlViewModel { get; }

        // Sharing Features

        DravoNia.UI.IAsyncCommand<Desktop.CardsUploadingArgs> DistributeCommand { get; }
        DataExchange.ISendToDialogViewModel SendToDialogViewModel { get; }
        DravoNia.UI.IAsyncCommand<Desktop.CardsUploadingArgs> ShareCommand { get; }
        DataExchange.ITimelineDialogViewModel ShareTimelineDialogViewModel { get; }
        /// <summary>
        /// A timeline dialog of its own contract type, separate from the share and submission
        /// timelines, which both use ITimelineDialogViewModel.
        /// </summary>
        DataExchange.ITimeline2DialogViewModel Timeline2DialogViewModel { get; }
        ICommand ShowShareTimelineDialogCommand { get; }


        DataExchange.ITimelineDialogViewModel SubmissionTimelineDialogViewModel { get; }
        ICommand ShowSubmissionTimelineDialogCommand { get; }

        /// <summary>
        /// Distribute, share and material upload are async commands, but submit is declared as a
        /// synchronous command, though it takes the same card uploading arguments.
        /// </summary>
        DravoNia.UI.ISyncCommand<Desktop.CardsUploadingArgs> SubmitCommand { get; }

        // : submit modal
        ICommand ShowSubmissionDialogCommand { get; }
        DataExchange.ISubmissionDialogViewModel SubmissionDialogViewModel { get; }

        // : select submission
        DravoNia.UI.IAsyncCommand<Desktop.CardsUploadingArgs> ShowSelectSubmissionDialogCommand { get; }







        // course management features

        ICourseManagementToolPanelViewModel CourseManagementToolPanelViewModel { get; }




        // Postcard
        DataExchange.IMaterialBoxDialogViewModel MaterialBoxDialogViewModel { get; }
        ICommand ShowDocumentBoxDialogCommand { get; }
        DravoNia.UI.IAsyncCommand<Desktop.CardsUploadingArgs> UploadMaterialCommand { get; }
        /// <summary>
        /// The material name prompt reuses the generic text prompt contract, so its title, initial
        /// text, maximum length and progress state come from IQueryTextDialogViewModel.
        /// </summary>
        IQueryTextDialogViewModel QueryMaterialNameDialogViewModel { get; } // question dialog

        ICommand MapCommand { get; }

        Edit.IEditDialogViewModel EditDialogViewModel { get; }


        BackgroundTaskMonitor.IBackgroundTaskMonitorViewModel BackgroundTaskMonitorViewModel { get; }

        SelectNote.ISelectNoteDialogViewModel SelectNoteDialogViewModel { get; }
        String AppVersionString { get; }

        /// <summary>
        /// These progress bar and visibility members, together with ShowProgressRingState further
        /// down, match IViewSwitch in name and type, though this interface does not inherit it.
        /// </summary>
        BooleanViewModel IsVisibleControl { get; }
        ProcessState ShowProgressBarState { get; }

        Common.IWaitingDialogViewModel WaitingDialogViewModel { get; }
        ProcessState DialogState { get; }

        ICommand RequestUnlockScreenCommand { get; }
        Boolean IsWaitingWithDialog { get; }

        /// <summary>
        /// Conflict handling is exposed as a process state plus a ConflictNotification value.
        /// </summary>
        ProcessState HandleConflictState { get; }
        ConflictNotification Notification { get; }

        /// <summary>
        /// Screen sharing appears as separate receiver and status view models plus a
        /// ScreenSharingSyncState value further down.
        /// </summary>
        ScreenSharing.IScreenReceiverViewViewModel ScreenReceiverViewViewModel { get; }

        ScreenSharing.IScreenSharingStatusViewViewModel ScreenSharingStatusViewViewModel { get; }

        Trajectory.ITrajectoryPointerViewViewModel TrajectoryPointerViewViewModel { get; }

        ScreenSharing.ScreenSharingSyncState ScreenSharingSyncState { get; }
        Print.IPrintProgressViewViewModel PrintProgressViewViewModel { get; }
        /// <summary>
        /// Same delegate shape as the compare dialog's CaptureViewAsync: a size, a Boolean flag and
        /// a cancellation token in, a BitmapImage out.
        /// </summary>
        Func<Windows.Foundation.Size, Boolean, CancellationToken, Task<BitmapImage>> CaptureDesktopAsync { get; set; }

        Common.IDialogViewModel HowToAddUserGroupMemberDialogViewModel { get; }

        ProcessState ShowProgressRingState { get; }


        DataExchange.ISelectMaterialBoxFolderDialogViewModel SelectMaterialBoxFolderDialogViewModel { get; }

        /// <summary>
        /// The compare dialog exposes this same IServerCapabilitiesViewModel type, so both read
        /// feature flags through one contract.
        /// </summary>
        IServerCapabilitiesViewModel ServerCapabilities { get; }

        DataExchange.ISelectSubmissionDialogViewModel SelectSubmissionDialogViewModel { get; }

        DataExchange.ISelectSendModeDialogViewModel SelectSendModeDialogViewModel { get; }
    }
}
