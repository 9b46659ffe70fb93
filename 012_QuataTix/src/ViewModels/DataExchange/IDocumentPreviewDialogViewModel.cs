/*
 * Contract for a document preview dialog that pages through the frames of a document and shows
 * download and transition progress. It hosts annotation drawing, screen sharing, presenter
 * designation, a trajectory pointer, PDF export, printing and extraction to a file. It can also
 * move between documents and send a document back. Many actions are paired with a Can flag.
 */
using DravoNia.Compat;
using DravoNia.UI;
using DravoNia.UI.DX;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.Edit;
using QuataTix.ViewModels.ScreenSharing;
using QuataTix.ViewModels.Trajectory;
using System.Windows.Input;
using DravoNia.UI.Lite;
using Windows.Storage;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media.Imaging;
using DravoNia.Foundation;

namespace QuataTix.ViewModels.DataExchange
{
    /// <summary>
    /// Besides IDialogSource, it takes the DravoNia zoom dialog, content view data and known screen
    /// rect roles.
    /// </summary>
    public interface IDocumentPreviewDialogViewModel :
        IDialogSource, DravoNia.UI.Lite.IZoomInOutDialogSource, IContentViewData, IKnownScreenRect
    {
        ICollectionView PreviewView { get; }

        ICommand HidePreviewCommand { get; }
        ICommand UseDocumentCommand { get; }

        string DisplayCurrentFramePosition { get; }

        string Title { get; }
        bool IsAsset { get; }
        BooleanViewModel IsVisibleControl { get; }
        bool IsAnimationSuspended { get; }
        CardViewModel SelectedCard { get; }
        ICommand ToggleVisibleControlCommand { get; }

        bool IsDownloading { get; }
        double DownloadPercentage { get; }
        bool InTransition { get; }

        BooleanViewModel IsScreenSharing { get; }
        ICommand ToggleScreenSharingCommand { get; }
        /// <summary>
        /// The Begin and End commands bracket annotation editing. The pen, eraser and laser pointer
        /// commands choose the drawing tool, and DrawingSettings holds the tool settings.
        /// </summary>
        ICommand BeginEditAnnotaionsCommand { get; }
        ICommand EndEditAnnotationsCommand { get; }
        ICommand DrawingSelectPenCommand { get; }
        ICommand DrawingSelectEraserCommand { get; }
        ICommand DrawingSelectLaserPointerCommand{ get; }
        bool ShouldDrawPaletteShowing { get; }
        DrawingSettingsViewModel DrawingSettings { get; }

        ICommand DesignatePresenterCommand { get; }
        IServerCapabilitiesViewModel ServerCapabilities { get; }

        ITrajectoryPointerSwitch TrajectoryPointerSwitch { get; }

        ProcessState ProcessState { get; }

        ICommand BrowseCommand { get; }
        IWebCardBrowserDialogViewModel WebCardBrowserDialogViewModel { get; }
        ScreenSharingSyncState ScreenSharingSyncState { get; }
        ICommand SaveAsPdfCommand { get; }
        IWaitingDialogViewModel ExportProgressDialog { get; }
        ICommand PrintCommand { get; }
        ICommand ExtractToFileCommand { get; }
        BitmapImage PreparingImage { get; }

        ICommand HideForPinchOutCommand { get; }
        /// <summary>
        /// NextDocumentCommand and PrevDocumentCommand pair with CanMoveNextDocument and
        /// CanMovePrevDocument. They are separate from MoveNextCommand and MovePrevCommand, which
        /// pair with CanMoveNext and CanMovePrev.
        /// </summary>
        ICommand SendBackCommand { get; }
        ICommand NextDocumentCommand { get; }
        ICommand PrevDocumentCommand { get; }
        /// <summary>
        /// ContentLocation, SlideOutImage and OnSlideInCompletedCommand serve a slide-in panel, and
        /// the command runs when the slide-in completes.
        /// </summary>
        SlideInPanelContentLocation ContentLocation { get; }
        BitmapImage SlideOutImage { get; }
        ICommand OnSlideInCompletedCommand { get; }
        bool IsTeacher { get; }

        /// <summary>
        /// Capability flags for sending back, screen sharing and its delegation, and annotation
        /// editing.
        /// </summary>
        bool CanSendBack { get; }
        bool CanScreenSharing { get; }
        bool CanScreenSharingDelegation { get; }
        bool CanEditAnnotation { get; }
        string DesignateMessage { get; }

        bool CanMoveNext { get; }
        ICommand MoveNextCommand { get; }
        bool CanMovePrev { get; }
        ICommand MovePrevCommand { get; }
        bool CanMovePrevDocument { get; }
        bool CanMoveNextDocument { get; }
        string ActionMessage { get; }
        bool IsVisibleActionMessage { get; }
        IScreenSharingStatusViewViewModel ScreenSharingStatusViewViewModel { get; }
        IBooleanViewModel ShowSentBackNotification { get; }
    }
}
