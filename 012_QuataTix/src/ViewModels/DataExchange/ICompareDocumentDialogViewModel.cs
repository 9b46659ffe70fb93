/*
 * Contract for a dialog that shows several submitted documents side by side. It offers a layout
 * toggle, document removal, a preview dialog, screen sharing, a trajectory pointer, printing and a
 * notification when a document is sent back.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.UI;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.Trajectory;
using Windows.Foundation;
using Windows.UI.Xaml.Media.Imaging;
namespace QuataTix.ViewModels.DataExchange
{
    public interface ICompareDocumentDialogViewModel : IDialogSource
    {
        ICommand HideCommand { get; }
        IEnumerable<ISubmitDocumentViewModel> Documents { get; }
        bool IsLayoutMode { get; }
        ICommand ToggleLayoutModeCommand { get; }
        /// <summary>
        /// Unlike the other commands, RemoveCommand has a setter, so its owner can replace the
        /// removal action after construction.
        /// </summary>
        ICommand RemoveCommand { get; set; }
        IDocumentPreviewDialogViewModel PreviewDialogViewModel { get; }

        BooleanViewModel IsScreenSharing { get; }
        ICommand ToggleScreenSharingCommand { get; }
        IServerCapabilitiesViewModel ServerCapabilities { get; }

        ICommand BeginTrajectoryPointerCommand { get; }
        ICommand EndTrajectoryPointerCommand { get; }
        ITrajectoryPointerSwitch TrajectoryPointerSwitch { get; }

        /// <summary>
        /// A settable delegate that takes a size, a boolean and a cancellation token and produces a
        /// BitmapImage asynchronously. Because it is a property rather than a method, another
        /// component can supply the capture logic.
        /// </summary>
        Func<Size, bool, CancellationToken, Task<BitmapImage>> CaptureViewAsync { get; set; }
        ICommand PrintCommand { get; }

        bool IsDocumentPreviewing { get; }
        IBooleanViewModel ShowSentBackNotification { get; }
        bool IsNameSuppressed { get; }
        bool IsTeacher { get; }
        ScreenSharing.IScreenSharingStatusViewViewModel ScreenSharingStatusViewViewModel { get; }
    }
}
