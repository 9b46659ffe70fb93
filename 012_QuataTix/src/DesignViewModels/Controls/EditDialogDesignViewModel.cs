/*
 * Provides a fixed, inert IEditDialogViewModel. The constructor creates the dialog event, three
 * separate ProcessState objects, the web and map browser placeholders from this folder, two
 * BooleanViewModels and one title card. Every other property keeps its default value. No ICommand
 * property is ever assigned, so each one stays null, and the two methods at the end either do
 * nothing or return a constant. The class implements IEditDialogViewModel directly, so any member
 * added to that interface must also be added here.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Contents;
using QuataTix.Models.Remote;
using QuataTix.Services;
using DravoNia.UI.Lite;
using QuataTix.ViewModels;
using QuataTix.ViewModels.BackgroundTaskMonitor;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.DataExchange;
using QuataTix.ViewModels.Edit;
using QuataTix.ViewModels.ScreenSharing;
using QuataTix.ViewModels.Trajectory;
using Microsoft.Graphics.Canvas.UI.Xaml;
using System;
using System.Windows.Input;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.UI.Xaml.Data;


namespace QuataTix.DesignViewModels.Controls
{
    public sealed class EditDialogDesignViewModel : IEditDialogViewModel
    {
        /// <summary>
        /// Only the objects a bound view reads through without a null check are created here. The
        /// regions below only declare properties.
        /// </summary>
        public EditDialogDesignViewModel()
        {
            this.DialogEvent = new DialogEvent();
            // DialogState, ProcessState and SubDialogState get three different instances, so a
            // change to one state never shows in the other two.
            this.DialogState = new ProcessState();
            this.ProcessState = new ProcessState();
            this.SubDialogState = new ProcessState();
            // Both browser dialog properties use the placeholders from this folder, so the nested
            // dialogs also get sample objects instead of null.
            this.WebCardBrowserDialogViewModel = new WebCardBrowserDialogDesignViewModel();
            this.MapCardBrowserDialogViewModel = new MapCardBrowserDialogDesignViewModel();
            // Value is true, so controls bound to this flag start out visible.
            this.IsVisibleControl = new BooleanViewModel() { Value = true };

            // The selected card wraps a title card with a new random id on each construction. The
            // second constructor argument is null.
            this.SelectedCard = new TitleCardViewModel(new TitleCard(Guid.NewGuid()), null);
            // Unlike IsVisibleControl, Value is not set here, so it stays at the BooleanViewModel
            // default.
            this.IsScreenSharing = new BooleanViewModel();
        }

        #region IEditDialogViewModel Members

        public ProcessState ProcessState { get; private set; }

        /// <summary>
        /// Stays false because it is never assigned.
        /// </summary>
        public bool IsAnimationSuspended { get; private set; }

        public BooleanViewModel IsVisibleControl { get; private set; }

        public ICommand GoBackCommand { get; private set; }

        public ICollectionView DurationSecondsView { get; private set; }

        public ICollectionView BackgroundPresetView { get; private set; }

        public ICollectionView CardSeriesView { get; private set; }

        /// <summary>
        /// Set only in the constructor. It is the one card the placeholder exposes, because
        /// CardSeriesView stays null.
        /// </summary>
        public CardViewModel SelectedCard { get; private set; }

        public DrawingSettingsViewModel DrawingSettings { get; private set; }

        // テキストデータ

        public ICommand BeginEditDrawnCommand { get; private set; }

        public ICommand DrawingSelectPenCommand { get; private set; }

        public ICommand DrawingSelectEraserCommand { get; private set; }

        public ICommand DrawingSelectLaserPointerCommand { get; private set; }

        public ICollectionView HorizontalAlignmentView { get; private set; }

        public ICollectionView VerticalAlignmentView { get; private set; }

        public ICollectionView FontSizePresetView { get; private set; }

        public ICollectionView ForegroundPresetView { get; private set; }

        public ICommand BeginEditTitleCommand { get; private set; }

        public ICommand EndEditCommand { get; private set; }


        // 音声データ

        public ICommand BeginAudioCaptureCommand { get; private set; }

        /// <summary>
        /// The audio members from here to AudioRecorder are get-only and have no initializer, so
        /// each stays null for the life of the object.
        /// </summary>
        public ICommand EndAudioCaptureCommand { get; }

        public ICommand SubmitAudioCaptureCommand { get; }

        public ICommand DeleteAudioCaptureCommand { get; }

        public ICommand StartAudioCaptureCommand { get; }

        public ICommand StopAudioCaptureCommand { get; }

        public ICommand UndoAudioCaptureCommand { get; }

        public AudioRecorder AudioRecorder { get; }


        // ウェブデータ

        public ICommand BrowseCommand { get; private set; }

        public IWebCardBrowserDialogViewModel WebCardBrowserDialogViewModel { get; private set; }


        // 地図データ

        public ICommand MapCommand { get; private set; }

        public IMapCardBrowserDialogViewModel MapCardBrowserDialogViewModel { get; private set; }


        // その他

        public string DisplayCurrentFramePosition { get; private set; }

        public ICommand ToggleVisibleControlCommand { get; private set; }

        public ICommand CopySelectedCardCommand { get; private set; }

        public ICommand CopyEditingCardCommand { get; private set; }

        public ICommand CopyCardSeriesCommand { get; private set; }

        /// <summary>
        /// Stays null because the constructor never assigns it. It is a separate instance from the
        /// SubDialogState assigned there.
        /// </summary>
        public ProcessState SubDialogState { get; private set; }

        public bool ShouldDrawPaletteShowing { get; private set; }


        // Screen Sharing

        public BooleanViewModel IsScreenSharing { get; private set; }

        public ICommand ToggleScreenSharingCommand { get; private set; }


        /// <summary>
        /// Never assigned, so it holds the first-declared or zero value of Role.
        /// </summary>
        public Role CurrentRole { get; private set; }

        /// <summary>
        /// False, so the placeholder does not show a course state.
        /// </summary>
        public bool InCourse { get; private set; }

        

        public IServerCapabilitiesViewModel ServerCapabilities { get; private set; }

        public ITrajectoryPointerSwitch TrajectoryPointerSwitch { get; private set; }

        public IWaitingDialogViewModel ScreenSharingStartingDialog { get; private set; }

        public ScreenSharingSyncState ScreenSharingSyncState { get; private set; }


        #endregion

        #region IDialogSource Members

        public IDialogEvent DialogEvent { get; private set; }

        public ProcessState DialogState { get; private set; }

        /// <summary>
        /// Never assigned, so the dialog reports false.
        /// </summary>
        public bool IsEnabled { get; private set; }

        #endregion

        #region ICardEditorHost Members

        public ICommand CameraCommand { get; private set; }

        public ICommand AddTitleCardCommand { get; private set; }

        public ICommand AddDrawnCardCommand { get; private set; }

        public ICommand AddWebCardCommand { get; private set; }

        public ICommand AddMapCardCommand { get; private set; }

        public ICommand PickFileCommand { get; private set; }

        public ICommand RemoveSelectedCardCommand { get; private set; }

        public ICommand PrintCommand { get; private set; }

        public ICommand SaveAsPdfCommand { get; private set; }

        public IWaitingDialogViewModel ExportProgressDialog { get; private set; }

        public ICommand SaveAsMovieCommand { get; private set; }

        #endregion

        #region IGoBackable Members

        /// <summary>
        /// Stays false, like IsVisible below.
        /// </summary>
        public bool IsShown { get; private set; }

        public ICommand GoBackForPinchOutCommad { get; private set; }

        #endregion

        #region IPlayPageViewModel Members

        public bool IsVisible { get; private set; }
        /// <summary>
        /// These three get-only flags have no initializer, so the play button, the thumbnails and
        /// the seek slider all report false.
        /// </summary>
        public bool IsVisiblePlayButton { get; }
        public bool IsVisibleThumbnails { get; }
        public bool IsVisibleSeekSlider { get; }

        /// <summary>
        /// Both move flags are false and both move commands are null, so neither direction can be
        /// navigated.
        /// </summary>
        public bool CanMoveNext { get; }

        public ICommand MoveNextCommand { get; }

        public bool CanMovePrev { get; }

        public ICommand MovePrevCommand { get; }

        #endregion

        #region IZoomInOutDialogSource Members

        /// <summary>
        /// Stays at default(Size), which has zero width and height.
        /// </summary>
        public Size ContentSize { get; private set; }

        #endregion

        #region IViewModel Members

        public IScreenSharingStatusViewViewModel ScreenSharingStatusViewViewModel { get; }

        public ISelectMaterialBoxFolderDialogViewModel SelectMaterialBoxFolderDialogViewModel { get; }

        public IBackgroundTaskMonitorViewModel BackgroundTaskMonitorViewModel { get; }

        #endregion

        #region IKnownScreenRect Members

        /// <summary>
        /// Ignores both arguments, so visibility changes reported to the placeholder have no
        /// effect.
        /// </summary>
        public void NotifyVisibleState(VisibleState state, bool isClipped)
        {
        }

        public Rect GetScreenRect()
        {
            // Returns Rect.Empty, which Windows.Foundation.Rect reports as IsEmpty, rather than a
            // zero-sized rect at the origin.
            return Rect.Empty;
        }

        #endregion
    }
}
