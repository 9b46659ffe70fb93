/*
 * Provides a document preview dialog that stays in one downloading state. The constructor sets a
 * fresh DialogEvent and ProcessState and a title, and reports the download as in progress at 50.
 * Every command, nested view model, image and capability flag is left at its default, so bound
 * controls show a halfway download with nothing to act on. The zoom and screen-rectangle
 * interfaces are answered with inert members that keep no state.
 */
using System.ComponentModel;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Lite;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.DataExchange;
using QuataTix.ViewModels.Edit;
using QuataTix.ViewModels.ScreenSharing;
using QuataTix.ViewModels.Trajectory;
using Windows.Foundation;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media.Imaging;
using Rect = Windows.Foundation.Rect;

namespace QuataTix.DesignViewModels.Controls
{
    public sealed class DocumentPreviewDialogDesignViewModel :
        IDocumentPreviewDialogViewModel,
        IDialogSource,
        IZoomInOutDialogSource,
        IContentViewData,
        IKnownScreenRect
    {
        public DocumentPreviewDialogDesignViewModel()
        {
            DialogEvent = new DialogEvent();
            DialogState = new ProcessState();
            Title = "Title Here";
            IsDownloading = true;
            // IsDownloading and DownloadPercentage are get-only and set only here, so the preview
            // stays at 50 for the life of the object.
            DownloadPercentage = 50;
        }

        /// <summary>
        /// PreviewView and SelectedCard are never assigned, so a view bound to the preview
        /// collection receives null rather than an empty view.
        /// </summary>
        public ICollectionView PreviewView { get; private set; }

        public ICommand HidePreviewCommand { get; private set; }

        public ICommand UseDocumentCommand { get; private set; }

        public string DisplayCurrentFramePosition { get; private set; }

        public bool IsAsset { get; private set; }

        public BooleanViewModel IsVisibleControl { get; private set; }

        public bool IsAnimationSuspended { get; private set; }

        public CardViewModel SelectedCard { get; private set; }

        public ICommand ToggleVisibleControlCommand { get; private set; }

        public bool IsDownloading { get; }

        public double DownloadPercentage { get; }

        public bool InTransition { get; private set; }

        public BooleanViewModel IsScreenSharing { get; private set; }

        public ICommand ToggleScreenSharingCommand { get; private set; }

        public ICommand BeginEditAnnotaionsCommand { get; private set; }

        public ICommand EndEditAnnotationsCommand { get; private set; }

        public ICommand DrawingSelectPenCommand { get; private set; }

        public ICommand DrawingSelectEraserCommand { get; private set; }

        public bool ShouldDrawPaletteShowing { get; private set; }

        public DrawingSettingsViewModel DrawingSettings { get; private set; }

        public ICommand DesignatePresenterCommand { get; private set; }

        public IServerCapabilitiesViewModel ServerCapabilities { get; private set; }

        public ITrajectoryPointerSwitch TrajectoryPointerSwitch { get; private set; }

        public ProcessState ProcessState { get; private set; }

        public ICommand BrowseCommand { get; private set; }

        public IWebCardBrowserDialogViewModel WebCardBrowserDialogViewModel { get; private set; }

        public ScreenSharingSyncState ScreenSharingSyncState { get; private set; }

        public ICommand SaveAsPdfCommand { get; private set; }

        public IWaitingDialogViewModel ExportProgressDialog { get; private set; }

        public ICommand PrintCommand { get; private set; }

        public ICommand ExtractToFileCommand { get; private set; }

        public BitmapImage PreparingImage { get; private set; }

        public ICommand HideForPinchOutCommand { get; private set; }

        public ICommand SendBackCommand { get; private set; }

        public ICommand NextDocumentCommand { get; private set; }

        public ICommand PrevDocumentCommand { get; private set; }

        /// <summary>
        /// ContentLocation and SlideOutImage have no setter and no assignment, so they keep the
        /// enum's default value and null.
        /// </summary>
        public SlideInPanelContentLocation ContentLocation { get; }

        public BitmapImage SlideOutImage { get; }

        public ICommand OnSlideInCompletedCommand { get; }

        public bool IsTeacher { get; }

        public bool CanSendBack { get; }

        public bool CanScreenSharing { get; }

        public bool CanScreenSharingDelegation { get; }

        public bool CanEditAnnotation { get; }

        public string DesignateMessage { get; }

        public bool CanMoveNext { get; }

        public ICommand MoveNextCommand { get; }

        public bool CanMovePrev { get; }

        public ICommand MovePrevCommand { get; }

        public bool CanMovePrevDocument { get; }

        public bool CanMoveNextDocument { get; }

        public string ActionMessage { get; }

        public bool IsVisibleActionMessage { get; }

        public IScreenSharingStatusViewViewModel ScreenSharingStatusViewViewModel { get; }

        public ICommand DrawingSelectLaserPointerCommand { get; private set; }

        /// <summary>
        /// DialogEvent and DialogState are the only dialog-hosting members with values; IsEnabled
        /// is never set and stays false.
        /// </summary>
        public IDialogEvent DialogEvent { get; }
        public ProcessState DialogState { get; }
        public bool IsEnabled { get; private set; }
        /// <summary>
        /// Accepts visibility changes without storing them, so calls in any order leave this object
        /// unchanged.
        /// </summary>
        public void NotifyVisibleState(VisibleState state, bool isClipped)
        {
        }

        /// <summary>
        /// Rect.Empty is returned whatever the layout is. It carries no real position, so a caller
        /// should test IsEmpty before using its coordinates.
        /// </summary>
        public Rect GetScreenRect()
        {
            return Rect.Empty;
        }

        /// <summary>
        /// ContentSize has only a private setter that nothing calls, so its width and height stay
        /// zero.
        /// </summary>
        public Size ContentSize { get; private set; }
        /// <summary>
        /// Title is get-only and assigned once in the constructor; ShowSentBackNotification has no
        /// assignment and stays null.
        /// </summary>
        public string Title { get; }
        public IBooleanViewModel ShowSentBackNotification { get; }
    }
}
