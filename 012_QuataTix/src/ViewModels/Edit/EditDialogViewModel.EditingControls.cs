/*
 * Supplies the editing surface of a card edit dialog. It provides bindable visibility flags for
 * the controls, thumbnails, play button and seek slider, drawing-tool switching (pen, eraser, and
 * a laser pointer driven through the trajectory pointer view model), and preset collection views
 * for title alignment, font size, colors and duration. Values move both ways: the Select* methods
 * map a card's value to the nearest preset and move that view's current position, and each view's
 * CurrentChanged handler writes the current preset onto SelectedCard. Computed visibility
 * properties have no backing field, so dedicated handlers raise their change notifications.
 * CardSeriesView navigation can be vetoed in CurrentChanging, which also records the position
 * being left.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Foundation.Collections;
using System.ComponentModel;
using System.Windows.Input;
using Windows.UI.Xaml.Data;
using DravoNia.Annotations;
using DravoNia.Foundation;
using DravoNia.Series;
using DravoNia.UI;
using DravoNia.UI.Lite;
using DravoNia.UI.DX;
using QuataTix.Services;
using QuataTix.Services.Print;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.Trajectory;
using Prism.Events;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
namespace QuataTix.ViewModels.Edit
{
    public sealed partial class EditDialogViewModel : DialogSource<EditDialogResult>, IEditDialogViewModel, IZoomInOutDialogSource, IContentViewData, IKnownScreenRect, IPrintCallback
    {
        [NotNull]
        public ICommand StartAudioCaptureCommand { get; }

        [NotNull]
        public ICommand StopAudioCaptureCommand { get; }

        [NotNull]
        public ICommand UndoAudioCaptureCommand { get; }

        [NotNull]
        public IMapCardBrowserDialogViewModel MapCardBrowserDialogViewModel
        {
            get { return _mapCardBrowserDialogViewModel; }
        }

        [NotNull]
        public IWebCardBrowserDialogViewModel WebCardBrowserDialogViewModel
        {
            get { return _webCardBrowserDialogViewModel; }
        }

        public bool IsAnimationSuspended
        {
            get { return _isAnimationSuspended; }
            private set { SetProperty(ref _isAnimationSuspended, value); }
        }

        [NotNull]
        public ICollectionView CardSeriesView
        {
            // Exposes the view of _cardSeries; the frame-position text and navigation handlers
            // below all read position and count from this view.
            get { return _cardSeries.View; }
        }

        [CanBeNull]
        public CardViewModel SelectedCard
        {
            get { return _selectedCard; }
            private set { SetProperty(ref _selectedCard, value); }
        }

        [NotNull]
        public AudioRecorder AudioRecorder { get; }

        [NotNull]
        public DrawingSettingsViewModel DrawingSettings { get; }

        [NotNull]
        public ICommand DrawingSelectPenCommand { get; }

        [NotNull]
        public ICommand DrawingSelectEraserCommand { get; }

        [NotNull]
        public ICommand DrawingSelectLaserPointerCommand { get; }

        [NotNull]
        public ICommand BeginEditDrawnCommand { get; }

        [NotNull]
        public ICommand BeginEditTitleCommand { get; }

        [NotNull]
        public ICommand EndEditCommand { get; }

        [NotNull]
        public ICommand GoBackCommand { get; }

        [NotNull]
        public ProcessState ProcessState
        {
            get { return _processState; }
        }

        [NotNull]
        public string DisplayCurrentFramePosition
        {
            get { return _displayCurrentFramePosition; }
            private set { SetProperty(ref _displayCurrentFramePosition, value); }
        }

        public bool IsVisibleThumbnails
        {
            // With no card selected nothing is being edited or captured, so the thumbnails show.
            get { return SelectedCard == null || (!SelectedCard.IsTitleEditing && !SelectedCard.IsAudioCapturing); }
        }

        /// <summary>
        /// With no note session, each read returns a new BooleanViewModel set to true, so a write
        /// to its Value reaches only that object; with a session, the instance held in the session
        /// data is returned and shared.
        /// </summary>
        public BooleanViewModel IsVisibleControl
        {
            get
            {
                if (_noteSessionViewModel == null)
                {
                    return new BooleanViewModel {Value = true};
                }
                return _noteSessionViewModel.Data.IsVisibleControl;
            }
        }

        /// <summary>
        /// Checks run in order and the first match hides the button. For example, a ready recorder
        /// on a card with neither a narration file nor duration contents hides it, and so does an
        /// active recording. Past those checks, the button needs duration contents or a connected
        /// card.
        /// </summary>
        public bool IsVisiblePlayButton
        {
            get
            {
                if (SelectedCard == null || AudioRecorder == null)
                {
                    return false;
                }
                if (SelectedCard.IsContentDrawing || SelectedCard.IsTitleEditing)
                {
                    return false;
                }
                if (AudioRecorder.State.IsReady && !SelectedCard.HasNarrationFile && !SelectedCard.HasDurationContents)
                {
                    return false;
                }
                if (AudioRecorder.State.IsStarted)
                {
                    return false;
                }
                if (!SelectedCard.HasDurationContents && !SelectedCard.IsConnected)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Shares the first three checks with IsVisiblePlayButton. It differs after them: the
        /// slider shows while a recording is started or stopped, and otherwise only when the card
        /// has duration contents. The connected state plays no part here.
        /// </summary>
        public bool IsVisibleSeekSlider
        {
            get
            {
                if (SelectedCard == null || AudioRecorder == null)
                {
                    return false;
                }
                if (SelectedCard.IsContentDrawing || SelectedCard.IsTitleEditing)
                {
                    return false;
                }
                if (AudioRecorder.State.IsReady && !SelectedCard.HasNarrationFile && !SelectedCard.HasDurationContents)
                {
                    return false;
                }
                if (AudioRecorder.State.IsStarted || AudioRecorder.State.IsStopped)
                {
                    return true;
                }
                if (SelectedCard.HasDurationContents)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The toggle is ignored while the card is being edited, seeked or narration-recorded, or
        /// while the trajectory pointer is on, so a tap in those states leaves the controls as they
        /// are.
        /// </summary>
        private void ToggleVisibleControl()
        {
            if (SelectedCard == null)
            {
                return;
            }
            if (SelectedCard.IsEditing || SelectedCard.IsSeeking || SelectedCard.IsNarrationRecording ||
                _trajectoryPointerViewViewModel.IsTrajectoryPointerEnabled)
            {
                return;
            }
            IsVisibleControl.Value = !IsVisibleControl.Value;
        }

        /// <summary>
        /// IsVisibleSeekSlider, IsVisibleThumbnails and IsVisiblePlayButton are computed on every
        /// read, so these handlers are the only way bindings learn that they must re-read them.
        /// </summary>
        private void SeekSlider_OnVisibilitySourceChanged(object sender, EventArgs eventArgs)
        {
            OnPropertyChanged("IsVisibleSeekSlider");
        }

        private void Thumbnails_OnVisibilitySourceChanged(object sender, EventArgs eventArgs)
        {
            OnPropertyChanged("IsVisibleThumbnails");
        }

        private void PlayButton_OnVisibilitySourceChanged(object sender, EventArgs eventArgs)
        {
            OnPropertyChanged("IsVisiblePlayButton");
        }

        /// <summary>
        /// SelectPen sets this to true; SelectEraser and SelectLaserPointer set it to false.
        /// </summary>
        public bool ShouldDrawPaletteShowing
        {
            get { return _shouldDrawPaletteShowing; }
            private set { SetProperty(ref _shouldDrawPaletteShowing, value); }
        }

        /// <summary>
        /// Pen is the default tool. During screen sharing with a server that does not support
        /// document attachments, the laser pointer is chosen instead.
        /// </summary>
        private void RetrieveDrawingToolSelection()
        {
            if (IsScreenSharing.Value && !ServerCapabilities.IsDocumentAttachmentSupported)
            {
                SelectLaserPointer();
                return;
            }
            SelectPen();
        }

        /// <summary>
        /// Each tool selector sets one DrawingSettings flag and the palette visibility, then begins
        /// or ends the trajectory pointer. Only laser-pointer mode leaves the trajectory pointer
        /// running.
        /// </summary>
        private void SelectEraser()
        {
            DrawingSettings.IsEraserSelected = true;
            ShouldDrawPaletteShowing = false;
            _trajectoryPointerViewViewModel.EndTrajectoryPointer();
        }

        private void SelectPen()
        {
            DrawingSettings.IsPenSelected = true;
            ShouldDrawPaletteShowing = true;
            _trajectoryPointerViewViewModel.EndTrajectoryPointer();
        }

        /// <summary>
        /// SelectLaserPointer is what sets IsPanningSelected, so calling this a second time
        /// switches back to the pen.
        /// </summary>
        private void ToggleLaserPointer()
        {
            if (DrawingSettings.IsPanningSelected)
            {
                SelectPen();
                return;
            }
            SelectLaserPointer();
        }

        private void SelectLaserPointer()
        {
            DrawingSettings.IsPanningSelected = true;
            ShouldDrawPaletteShowing = false;
            _trajectoryPointerViewViewModel.BeginTrajectoryPointer();
        }

        /// <summary>
        /// Makes the controls visible and pauses playback before flagging title editing.
        /// IsFocusRequested is also set on the card.
        /// </summary>
        private void BeginEditTitle()
        {
            if (SelectedCard == null)
            {
                return;
            }
            IsVisibleControl.Value = true;
            SelectedCard.Pause();
            SelectedCard.IsTitleEditing = true;
            SelectedCard.IsFocusRequested = true;
        }

        /// <summary>
        /// Pauses the card and enters drawing mode, then reapplies the tool rule from
        /// RetrieveDrawingToolSelection, so drawing starts with the pen or the laser pointer.
        /// </summary>
        private void BeginEditDrawn()
        {
            if (SelectedCard == null)
            {
                return;
            }
            IsVisibleControl.Value = true;
            SelectedCard.Pause();
            SelectedCard.IsContentDrawing = true;
            RetrieveDrawingToolSelection();
        }

        /// <summary>
        /// A card with a fixed duration keeps its value whatever preset is current. The current
        /// item is unboxed to double, so this view must hold boxed doubles.
        /// </summary>
        private void DurationSecondsView_CurrentChanged(object sender, object e)
        {
            if (SelectedCard == null)
            {
                return;
            }
            if (SelectedCard.IsDurationFixed)
            {
                return;
            }
            if (DurationSecondsView.CurrentItem == null)
            {
                return;
            }
            var duration = (double) DurationSecondsView.CurrentItem;
            SelectedCard.DurationSeconds = duration;
        }

        private void CardSeriesView_VectorChanged(IObservableVector<object> sender, IVectorChangedEventArgs @event)
        {
            UpdateCollectionProperties();
        }

        /// <summary>
        /// The position shown is 1-based: CurrentPosition 0 of 5 cards gives "1 / 5", and a view
        /// with no current item (position -1) gives "0 / 5". CanMovePrev and CanMoveNext are
        /// re-announced because they depend on the same position and count.
        /// </summary>
        private void UpdateCollectionProperties()
        {
            if (CardSeriesView == null)
            {
                return;
            }
            DisplayCurrentFramePosition = string.Format(
                CultureInfo.CurrentUICulture, "{0} / {1}", CardSeriesView.CurrentPosition + 1, CardSeriesView.Count);

            OnPropertyChanged("CanMovePrev");
            OnPropertyChanged("CanMoveNext");
        }

        /// <summary>
        /// Cancels the move while the dialog is disabled, while a previous move is still
        /// processing, or when there is no view. Otherwise it stores the position being left in
        /// _unloadingPosition before the view changes.
        /// </summary>
        private void CardSeriesView_CurrentChanging(object sender, CurrentChangingEventArgs e)
        {
            if (!base.IsEnabled || _moveCurrentState.IsProcessing)
            {
                e.Cancel = true;
                return;
            }
            if (CardSeriesView == null)
            {
                e.Cancel = true;
                return;
            }
            _unloadingPosition = CardSeriesView.CurrentPosition;
        }

        /// <summary>
        /// The auto-hide timer runs only while the selected card is playing and the controls are
        /// visible. Any other state stops it, so the controls stay shown until the next qualifying
        /// event restarts it.
        /// </summary>
        private void HandleAutoHideControlEvent(object sender, EventArgs e)
        {
            if (_delayProcessTimer == null)
            {
                return;
            }
            if (SelectedCard != null && SelectedCard.IsPlaying && IsVisibleControl.Value)
            {
                _delayProcessTimer.Start();
                return;
            }
            _delayProcessTimer.Stop();
        }

        /// <summary>
        /// Pairs each item with its index and takes the first one equal to the alignment. First
        /// throws if the alignment is not in the view. The early return skips the move, and so any
        /// CurrentChanged, when that item is already current.
        /// </summary>
        private void SelectVerticalAlignment(VerticalAlignment alignment)
        {
            var entry = (from entity in VerticalAlignmentView.Cast<object>().Select((item, index) => new {index, item})
                         where alignment == (VerticalAlignment) entity.item
                         select new KeyValuePair<int, VerticalAlignment>(entity.index, alignment)).First();
            if (entry.Key == VerticalAlignmentView.CurrentPosition)
            {
                return;
            }
            VerticalAlignmentView.MoveCurrentToPosition(entry.Key);
        }

        /// <summary>
        /// Same lookup as SelectVerticalAlignment, applied to the horizontal TextAlignment presets.
        /// </summary>
        private void SelectHorizontalAlignment(TextAlignment alignment)
        {
            var entry = (from entity in HorizontalAlignmentView.Cast<object>().Select((item, index) => new {index, item})
                         where alignment == (TextAlignment) entity.item
                         select new KeyValuePair<int, TextAlignment>(entity.index, alignment)).First();
            if (entry.Key == HorizontalAlignmentView.CurrentPosition)
            {
                return;
            }
            HorizontalAlignmentView.MoveCurrentToPosition(entry.Key);
        }

        /// <summary>
        /// Picks the preset closest to the requested size. OrderBy is stable, so a tie goes to the
        /// earlier preset. For example, presets 12, 16 and 20 with a request of 15 give 16
        /// (difference 1 against 3). An empty view makes First throw.
        /// </summary>
        private void SelectFontSize(double newFontSize)
        {
            var entry = (from entity in FontSizePresetView.Cast<object>().Select((item, index) => new {index, item})
                let textValuePair = (TextValuePair<double>) entity.item
                orderby Math.Abs(newFontSize - textValuePair.Value)
                select new KeyValuePair<int, TextValuePair<double>>(entity.index, textValuePair)).First();
            if (entry.Key == FontSizePresetView.CurrentPosition)
            {
                return;
            }
            FontSizePresetView.MoveCurrentToPosition(entry.Key);
        }

        /// <summary>
        /// Computes the shorter way around the 360-degree hue circle, scaled to 0..0.5. For
        /// example, hues 350 and 10 differ by 340, and |340 - 360| = 20 is smaller, giving 20/360 ≈
        /// 0.056.
        /// </summary>
        private static float HueLength(float hue1, float hue2)
        {
            var difference = Math.Abs(hue1 - hue2);
            return Math.Min(difference, Math.Abs(difference - 360)) / 360;
        }

        /// <summary>
        /// Scores each preset as hue distance × 10 plus the absolute saturation and value
        /// differences, then takes the lowest score, with ties going to the earlier preset. The ×10
        /// weight lets hue dominate the choice.
        /// </summary>
        private void SelectForeground(Color forecolor)
        {
            var forehsv = HSV.FromRgb(forecolor);
            var entry = (
                from entity in ForegroundPresetView.Cast<object>().Select((item, index) => new {index, item})
                let backcolor = (Color) entity.item
                let backhsv = HSV.FromRgb(backcolor)
                let hueLength = HueLength(forehsv.H, backhsv.H)*10
                let satdefer = Math.Abs(forehsv.S - backhsv.S)
                let brhtdefer = Math.Abs(forehsv.V - backhsv.V)
                orderby hueLength + satdefer + brhtdefer
                select new KeyValuePair<int, Color>(entity.index, (Color) entity.item)).First();
            if (entry.Key == ForegroundPresetView.CurrentPosition)
            {
                return;
            }
            ForegroundPresetView.MoveCurrentToPosition(entry.Key);
        }

        /// <summary>
        /// Uses the same hue-weighted scoring as SelectForeground, matched against the background
        /// presets.
        /// </summary>
        private void SelectBackground(Color backcolor)
        {
            var backhsv = HSV.FromRgb(backcolor);
            var entry = (
                from entity in BackgroundPresetView.Cast<object>().Select((item, index) => new {index, item})
                let forecolor = (Color) entity.item
                let forehsv = HSV.FromRgb(forecolor)
                let hueLength = HueLength(backhsv.H, forehsv.H)*10
                let satdefer = Math.Abs(backhsv.S - forehsv.S)
                let brhtdefer = Math.Abs(backhsv.V - forehsv.V)
                orderby hueLength + satdefer + brhtdefer
                select new KeyValuePair<int, Color>(entity.index, (Color) entity.item)).First();
            if (entry.Key == BackgroundPresetView.CurrentPosition)
            {
                return;
            }
            BackgroundPresetView.MoveCurrentToPosition(entry.Key);
        }

        /// <summary>
        /// Nearest-value match. For example, presets 5, 10 and 15 with a request of 12 give 10
        /// (difference 2 against 3), and a request of 12.5 ties between 10 and 15 and keeps 10.
        /// </summary>
        private void SelectDurationSeconds(double newValue)
        {
            var entry = (from duration in
                             DurationSecondsView.Cast<object>().Select((item, index) => new {index, item})
                         let seconds = (double) duration.item
                         orderby Math.Abs(newValue - seconds)
                         select new KeyValuePair<int, double>(duration.index, seconds)).First();
            if (entry.Key == DurationSecondsView.CurrentPosition)
            {
                return;
            }
            DurationSecondsView.MoveCurrentToPosition(entry.Key);
        }

        /// <summary>
        /// Writes the current alignment preset to the selected card's title gadget; a missing card
        /// or current item leaves the gadget unchanged.
        /// </summary>
        private void VerticalAlignmentView_CurrentChanged(object sender, object e)
        {
            if (SelectedCard == null)
            {
                return;
            }
            if (VerticalAlignmentView.CurrentItem == null)
            {
                return;
            }
            var view = (VerticalAlignment) VerticalAlignmentView.CurrentItem;
            SelectedCard.TitleGadget.VerticalAlignment = view;
        }

        private void HorizontalAlignmentView_CurrentChanged(object sender, object e)
        {
            if (SelectedCard == null)
            {
                return;
            }
            if (HorizontalAlignmentView.CurrentItem == null)
            {
                return;
            }
            var view = (TextAlignment) HorizontalAlignmentView.CurrentItem;
            SelectedCard.TitleGadget.TextAlignment = view;
        }

        /// <summary>
        /// Applies the current foreground preset to the title gadget's text color; the item is
        /// unboxed as Color, so this view must hold colors.
        /// </summary>
        private void EditingForegroundView_CurrentChanged(object sender, object e)
        {
            if (SelectedCard == null)
            {
                return;
            }
            if (ForegroundPresetView.CurrentItem == null)
            {
                return;
            }
            var view = (Color) ForegroundPresetView.CurrentItem;
            SelectedCard.TitleGadget.Forecolor = view;
        }

        private void EditingFontSizeView_CurrentChanged(object sender, object e)
        {
            if (SelectedCard == null)
            {
                return;
            }
            // The as-cast turns any item that is not a TextValuePair<double> into null, which this
            // handler ignores.
            var view = FontSizePresetView.CurrentItem as TextValuePair<double>;
            if (view == null)
            {
                return;
            }
            SelectedCard.TitleGadget.FontSize = view.Value;
        }

        /// <summary>
        /// Only a card that reports HasBackground and also implements IBackgroundHolder receives
        /// the color. Any other card is passed over without error.
        /// </summary>
        private void BackgroundPresetView_CurrentChanged(object sender, object e)
        {
            if (SelectedCard != null)
            {
                if (SelectedCard.HasBackground)
                {
                    if (BackgroundPresetView.CurrentItem != null)
                    {
                        var view = (Color) BackgroundPresetView.CurrentItem;
                        var backgroundHolder = SelectedCard as IBackgroundHolder;
                        backgroundHolder?.SetBackcolor(view);
                    }
                }
            }
        }

        public ICommand BeginAudioCaptureCommand { get; }
        public ICommand EndAudioCaptureCommand { get; }
        public ICommand SubmitAudioCaptureCommand { get; }

        /// <summary>
        /// Each preset view comes from its view source's View property; the Select* methods and
        /// CurrentChanged handlers above work against these views.
        /// </summary>
        public Windows.UI.Xaml.Data.ICollectionView ForegroundPresetView => _foregroundPresetViewSource.View;
        public Windows.UI.Xaml.Data.ICollectionView BackgroundPresetView => _backgroundPresetViewSource.View;
        public Windows.UI.Xaml.Data.ICollectionView FontSizePresetView => _fontSizePresetViewSource.View;
        public Windows.UI.Xaml.Data.ICollectionView HorizontalAlignmentView => _horizontalAlignmentViewSource.View;
        public Windows.UI.Xaml.Data.ICollectionView VerticalAlignmentView => _verticalAlignmentViewSource.View;
        public Windows.UI.Xaml.Data.ICollectionView DurationSecondsView => _durationSecondsSource.View;
        public ICommand ToggleVisibleControlCommand { get; }
        public ICommand DeleteAudioCaptureCommand { get; }
    }
}
