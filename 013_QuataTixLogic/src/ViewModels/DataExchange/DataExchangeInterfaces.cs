/*
 * Contracts for exchanging documents between users. An enum marks activity items as sent or
 * received. A compare dialog shows a set of submitted documents and offers layout, removal,
 * preview, printing, screen sharing and trajectory pointer controls. An activity item records who
 * sent it, to whom and when, and whether it is new.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.Foundation;
using Windows.UI.Xaml.Media.Imaging;
using DravoNia.UI;
using DravoNia.UI.Lite;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.ViewModels.Common;
using QuataTix.Logic.ViewModels.CourseManagement;
using QuataTix.Logic.ViewModels.Trajectory;


namespace QuataTix.Logic.ViewModels.DataExchange
{
    public enum ActivityType
    {
        Sent,
        Received,
    }


    public interface ICompareDocumentDialogViewModel : IDialogSource
    {
        ICommand HideCommand { get; }
        IEnumerable<ISubmitDocumentViewModel> Documents { get; }
        bool IsLayoutMode { get; }
        ICommand ToggleLayoutModeCommand { get; }
        /// <summary>
        /// Unlike the other commands in this contract, RemoveCommand has a setter, so the removal
        /// behaviour can be supplied from outside after creation.
        /// </summary>
        ICommand RemoveCommand { set; get; }
        IDocumentPreviewDialogViewModel PreviewDialogViewModel { get; }
        BooleanViewModel IsScreenSharing { get; }
        ICommand ToggleScreenSharingCommand { get; }
        IServerCapabilitiesViewModel ServerCapabilities { get; }
        ICommand BeginTrajectoryPointerCommand { get; }
        ICommand EndTrajectoryPointerCommand { get; }
        ITrajectoryPointerSwitch TrajectoryPointerSwitch { get; }
        /// <summary>
        /// A settable delegate that takes a size, a Boolean flag and a cancellation token and
        /// yields a BitmapImage, so code outside the view model supplies the capture routine.
        /// </summary>
        Func<Windows.Foundation.Size, bool, CancellationToken, Task<BitmapImage>> CaptureViewAsync { get; set; }
        ICommand PrintCommand { get; }
        bool IsDocumentPreviewing { get; }
        IBooleanViewModel ShowSentBackNotification { get; }
        bool IsNameSuppressed { get; }
        bool IsTeacher { get; }
        ScreenSharing.IScreenSharingStatusViewViewModel ScreenSharingStatusViewViewModel { get; }
    }


    public interface IActivityViewModel : IClickableViewModel, ISelectableViewModel
    {
        /// <summary>
        /// WithHeader is the only settable property here, so whoever arranges the list decides
        /// which items show a header.
        /// </summary>
        Boolean WithHeader { get; set; }
        DateTimeOffset Timestamp { get; }

        ActivityType ActivityType { get; }

        /// <summary>
        /// Submitter
        /// </summary>
        RemoteUser From { get; }

        /// <summary>
        /// Distributors
        /// </summary>
        IEnumerable<RemoteUser> To { get; }

        Boolean IsNewItem { get; }

        void Validate();
    }
}
