/*
 * Manages the edit dialog's startup and shutdown, saving drawings, screen captures and screen
 * sharing. OnLoadedAsync reads an OpenEditDialogArgument, selects and rewinds the initial card,
 * copies its title settings into the preset views and wires event handlers and subscriptions. It
 * also creates the CardClipOperationMonitor, so BeginScreenSharingAsync (reached through
 * ToggleScreenSharingAsync) works only after loading has run. The note session stored during
 * loading is what OnCompletedCoreAsync forwards to. CancelAsync cancels pending system popups,
 * pauses playback, stops any recording and aborts the web and map browser dialogs.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.DX;
using Windows.Graphics.Imaging;
using Windows.UI.Xaml.Input;
using DravoNia.UI.Lite;
using QuataTix.Logic.Models.DrawTools.DrawEventListeners;
using QuataTix.Logic.Services.Print;
using QuataTix.Logic.Events.Print;
using QuataTix.Logic.Events.Draw;
using Microsoft.Practices.Prism.Mvvm;
using DravoNia.UI.Lite.Controls;
using QuataTix.Logic.Services.WebCardBrowsing;
using System.Diagnostics;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Microsoft.Practices.Prism.Commands;
using QuataTix.Logic.Models.DrawTools.States;
using DravoNia.UI.DX.DrawTools.Palettes;
using QuataTix.Logic.Models.DrawTools;
using QuataTix.Logic.Models.DrawTools.DrawPenWriters;
using QuataTix.Logic.Models.Dx.DrawTools;
using QuataTix.Logic.ViewModels.Files;
using QuataTix.Logic.ViewModels.Cards;
using QuataTix.Logic.Models.Gadgets;
using DravoNia.UI.DX.Gadgets;
using Microsoft.Practices.Prism.PubSubEvents;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Publishes;
using QuataTix.Logic.ViewModels.Common;
using Windows.UI.Popups;
using Windows.UI.Xaml.Data;
using QuataTix.Logic.ViewModels.Cameras.Events;
using QuataTix.Logic.ViewModels.Common.Events;
using QuataTix.Logic.Models.Species;
using System.Text;
using QuataTix.Logic.Records;
using QuataTix.Logic.Mime.Content;
using QuataTix.Logic.Models.Archive;
using QuataTix.Logic.Models.Permissions;
using QuataTix.Logic.Models.Places;
using QuataTix.Logic.Models.DrawTools.Strategies;
using QuataTix.Logic.Models.DrawTools.Operations;
using QuataTix.Logic.Messaging.Types;
using QuataTix.Logic.Mime.Messages;
using Windows.Foundation.Collections;
using DravoNia.UI.Lite.Gadgets;
using QuataTix.Logic.Samples;
using Windows.UI.Core;
using QuataTix.Logic.ViewModels.Note;
using QuataTix.Logic.ViewModels.ScreenSharing.Reporters;
using DravoNia.UI.DX.SeekSliders;
using QuataTix.Logic.ViewModels.ScreenSharing;
using Windows.UI.Xaml.Controls;
using Windows.System;
using QuataTix.Logic.ViewModels.UserInteractions;
using QuataTix.Logic.Models.Federation;
using QuataTix.Logic.Models.Narrations;
using QuataTix.Logic.Models.Contents;
using DravoNia.Series;
using QuataTix.Logic.ViewModels.Cameras;
using QuataTix.Logic.Models.DrawTools.Strategies.DrawToolNamed;

namespace QuataTix.Logic.ViewModels.Edit
{
    /// <summary>
    /// 編集用ダイアログの VM です。
    /// </summary>
    public sealed partial class EditDialogViewModel : DialogSource<EditDialogResult>, IEditDialogViewModel, IPrintCallback
    {
        /// <summary>
        /// Hands completion over to the note session's OnDirtyAsync; the cancellation token is not
        /// passed on, so that call cannot be cancelled through it.
        /// </summary>
        private async Task OnCompletedCoreAsync(CancellationToken cancellationToken)
        {
            // The note session is assigned in OnLoadedAsync; until then the field is null and this
            // method does nothing.
            if (this._noteSessionViewModel != null)
            {
                await this._noteSessionViewModel.OnDirtyAsync();
            }
        }

        private async Task OnDirtyAsync()
        {
            // The dirty flag is cleared for every card, but only a card whose content is a drawing
            // is saved; any other card keeps the cleared flag without a save.
            this._drawnDitryHandler.ClearDirty();

            var selectedCard = this.SelectedCard;
            if (selectedCard != null && selectedCard.IsContentDrawing)
            {
                // The save runs with CancellationToken.None, so nothing here can cancel it once
                // started.
                await this.SaveChangedAsync(selectedCard, false, CancellationToken.None);
            }
        }

        private async Task<TemporaryFile> LoadImageAsync()
        {
            // The script resource holds an @@mode@@ placeholder; "true" is substituted and
            // evaluated in the capture web view to switch capture mode on before the snapshot.
            var script = this._resourceLoader.GetString("JS_OnCaptureModeChanged").Replace("@@mode@@", "true");
            await this.SelectedCard.Main.CaptureWebView.InvokeScriptAsync("eval", new[] { script });
            // The web view content is saved as a BMP temporary file, which is what this method
            // returns.
            var result = await this.SelectedCard.Main.CaptureWebView.CaptureToImageAndSaveAsTemporaryDataAsync(CaptureImageFormat.Bmp);
            // The same template with "false" switches capture mode off again after the capture.
            script = this._resourceLoader.GetString("JS_OnCaptureModeChanged").Replace("@@mode@@", "false");
            await this.SelectedCard.Main.CaptureWebView.InvokeScriptAsync("eval", new[] { script });
            return result;
        }

        private async Task<TemporaryFile> LoadPdfAsync()
        {
            // The PDF is loaded under a localized temporary file name.
            var filename = this._loader.Resources.GetString("MsgTitleTemporaryFileName");
            var temporaryFile = await this._loader.LoadPdfFileAsync(filename);
            var contentType = PdfDocument.MimeSubType;
            // The loaded file is tagged with the PDF MIME subtype, then copied and renamed through
            // the temporary file provider; the returned file is that copy.
            var recordingFile = new LoadedFile(temporaryFile, contentType);
            return await recordingFile.CopyAndRenameAsync(this._temporaryFileProvider);
        }

        /// <summary>
        /// ピンチアウトの倍率と中心を記録して、ダイアログを閉じます。
        /// </summary>
        async Task OnPinchOutAsync(DXPinchOutCommandArgs arg)
        {
            // Scale and pivot are kept for the closing transition; OnLoadedAsync resets them to 1,
            // 1 and the centre point (0.5, 0.5).
            this._transitionScaleX = arg.ScaleX;
            this._transitionScaleY = arg.ScaleY;
            this._transitionPivot = arg.Pivot;

            await this.GoBackAsync();
        }

        /// <summary>
        /// サーバーへの共有リクエストを開始します。
        /// </summary>
        private async Task BeginScreenSharingAsync()
        {
            // The monitor is created only in OnLoadedAsync, so calling this before loading throws
            // InvalidOperationException.
            if (this._opMonitor == null)
            {
                throw new InvalidOperationException();
            }

            //クライアントのオフライン状態を検出する。
            this._networkStatusMonitor.EnsureOnline();

            // Playback is paused before sharing starts.
            if (this.SelectedCard != null)
            {
                this.SelectedCard.Pause();
                // The playhead is rewound when it lies outside the range from InSeconds up to but
                // not including OutSeconds; for example, with In 10 and Out 20, a position of 5 or
                // 20 moves to 10, while 15 stays.
                if ((this.SelectedCard.CurrentSeconds < this.SelectedCard.InSeconds) ||
                    (this.SelectedCard.OutSeconds <= this.SelectedCard.CurrentSeconds))
                {
                    this.SelectedCard.CurrentSeconds = this.SelectedCard.InSeconds;
                }
            }

            // The waiting dialog's cancellation token goes to StartSharingAsync, so cancelling the
            // dialog cancels the start.
            using (var waitingDialog = new WaitingDialogViewModel(this._safeCommandFactory, true, true))
            {
                waitingDialog.Message = this._resourceLoader.GetString("Code_StartScreenSharing");
                this.ScreenSharingStartingDialog = waitingDialog;
                try
                {
                    // Progress<T> reports on the context captured when it is created here, so the
                    // percentage updates reach the dialog on that context.
                    var progress = new Progress<UploadProgressInfo>(info =>
                    {
                        waitingDialog.ProgressPercentage = info.TotalProgressPercentage;
                    });
                    await this._opMonitor.StartSharingAsync(waitingDialog.CancellationToken, progress);
                }
                finally
                {
                    // Whether sharing starts, fails or is cancelled, the dialog reference is
                    // cleared and the controls are shown before the using block disposes the
                    // dialog.
                    this.ScreenSharingStartingDialog = null;
                    this.IsVisibleControl.Value = true;
                }
            }
        }

        private async Task ToggleScreenSharingAsync()
        {
            // IsScreenSharing is the same property given to the operation monitor in
            // OnLoadedAsync, so it decides whether this call ends or starts sharing.
            if (this.IsScreenSharing.Value)
            {
                this.EndScreenSharing();
            }
            else
            {
                await this.BeginScreenSharingAsync();
            }
        }

        /// <summary>
        /// Because this is async void, exceptions are not returned to the caller. The argument must
        /// be an OpenEditDialogArgument, or the cast throws InvalidCastException.
        /// </summary>
        private async void OnLoadedAsync(CancellationToken cancellationToken, object argument)
        {
            System.Diagnostics.Debug.WriteLine("VIEWMODELLOG EditDialogViewModel.OnLoadedAsync");
            var openEditDialogArgument = (OpenEditDialogArgument)argument;
            
            DXFancyViewer.ShouldCache = true;

            // The processing scope returned here is kept in _showing.
            this._showing = _showProgressState.BeginProcessing();
            this._transitionScaleX = 1;
            this._transitionScaleY = 1;
            this._transitionPivot = new Point(0.5d, 0.5d);
            this.VisibleState = VisibleState.Now;
            this._knownCardScreenRect = openEditDialogArgument.KnownCardScreenRect;
            this.ShouldDrawPaletteShowing = this.DrawingSettings.IsPenSelected;

            this._noteSessionViewModel = openEditDialogArgument.NoteSessionViewModel;

            // The card series is built from the initial card, and its view is moved to that card.
            this._cardSeries.Source = CardGroupViewModel.CreateCardGroupViewModelList(openEditDialogArgument.InitialCard);
            this.CardSeriesView.MoveCurrentTo(openEditDialogArgument.InitialCard);

            var initialCard = openEditDialogArgument.InitialCard;
            // The card starts at InSeconds. KeepCurrentSeconds is held true while SelectedCard is
            // assigned and is reset in finally even if the setter throws.
            initialCard.CurrentSeconds = initialCard.InSeconds;
            initialCard.KeepCurrentSeconds = true;
            try
            {
                this.SelectedCard = initialCard;
            }
            finally
            {
                initialCard.KeepCurrentSeconds = false;
            }

            // The alignment, font size, colour and duration presets are set from the selected
            // card's title gadget and duration so that the pickers match it.
            this.SelectVerticalAlignment(this.SelectedCard.TitleGadget.VerticalAlignment);
            this.SelectHorizontalAlignment(this.SelectedCard.TitleGadget.TextAlignment);
            this.SelectFontSize(this.SelectedCard.TitleGadget.FontSize);
            this.SelectForeground(this.SelectedCard.TitleGadget.Forecolor);
            this.SelectDurationSeconds(this.SelectedCard.DurationSeconds);

            // The background preset is synced only for cards that implement IBackgroundHolder.
            var background = this.SelectedCard as IBackgroundHolder;
            if (background != null)
            {
                this.SelectBackground(this.SelectedCard.Backcolor);
            }

            this.UpdateCollectionProperties();
            this.OnPropertyChanged("CardSeriesView");
            this.OnPropertyChanged("IsVisibleControl");
            this.OnPropertyChanged("InCourse");

            // Removing each handler before adding it keeps a second load of the same card from
            // attaching it twice.
            this.SelectedCard.IsPlayingChanged -= this.HandleAutoHideControlEvent;
            this.SelectedCard.IsPlayingChanged += this.HandleAutoHideControlEvent;
            this.SelectedCard.DrawnChanged -= this.loading_DrawnChanged;
            this.SelectedCard.DrawnChanged += this.loading_DrawnChanged;

            this.SelectedCard.PlayEndedCommand = this.PlayEndedCommand;
            this.SelectedCard.Activate();

            ///実施は少し後にずらす。
            this._delayProcessTimer = new DelayProcessTimer(TimeSpan.FromSeconds(5),
                () =>
                {
                    this.AutoHideControl();
                });

            // The monitor shares IsScreenSharing and the status view's SyncState with this view
            // model. It reads NoteSessionViewModel.Session, so a null note session in the argument
            // throws here.
            this._opMonitor = new CardClipOperationMonitor(
                        this._eventAggregator, 
                        this._noteSessionViewModel.Session,
                        this._cardSeries.View,
                        this.IsScreenSharing,
                        this._screenSharingStatusViewViewModel.SyncState);

            this._noteSessionViewModel.Data.IsVisibleControl.ValueChanged += this.HandleAutoHideControlEvent;

            this._screenSharingStatusViewViewModel.SyncState.ReceiverStateChanged += this._syncState_ReceiverStateChanged;

            this._courseManagementToolPanelViewModel.ScreenLocked -= this._courseManagementToolPanelViewModel_ScreenLocked;
            this._courseManagementToolPanelViewModel.ScreenLocked += this._courseManagementToolPanelViewModel_ScreenLocked;

            // The network, realtime error and print events are delivered on the UI thread; the
            // subscription tokens are kept in fields.
            this._networkStatusChangedEventToken = this._networkStatusChangedEvent.Subscribe(
                    this.OnNetworkStatusChanged,
                    ThreadOption.UIThread);
            this._realtimeCommunicationErrorEventToken = this._realtimeCommunicationErrorEvent.Subscribe(
                    this.OnRealtimeCommunicationError,
                    ThreadOption.UIThread);
            this._printTaskEventToken = this._printTaskEvent.Subscribe(
                    this.OnPrintEvent,
                    ThreadOption.UIThread);

            // The card series and preset views report selection changes through these handlers.
            this.CardSeriesView.CurrentChanging += this.CardSeriesView_CurrentChanging;
            this.CardSeriesView.CurrentChanged += this.CardSeriesView_CurrentChanged;
            this.CardSeriesView.VectorChanged += this.CardSeriesView_VectorChanged;

            this.HorizontalAlignmentView.CurrentChanged += this.HorizontalAlignmentView_CurrentChanged;
            this.VerticalAlignmentView.CurrentChanged += this.VerticalAlignmentView_CurrentChanged;
            this.ForegroundPresetView.CurrentChanged += this.EditingForegroundView_CurrentChanged;
            this.FontSizePresetView.CurrentChanged += this.EditingFontSizeView_CurrentChanged;
            this.BackgroundPresetView.CurrentChanged += this.BackgroundPresetView_CurrentChanged;
            this.DurationSecondsView.CurrentChanged += this.DurationSecondsView_CurrentChanged;

            this._noteSessionViewModel.Session.ScreenLockChanged += this.Session_ScreenLockChanged;

            // Registers this instance as the print callback; the returned value is stored in
            // _printScenePeriod.
            this._printScenePeriod = this._printService.PushCallback(this);

            // Initial visibility of the play button and seek slider is announced here; the
            // handlers below raise updates when the narration file, recorder state or edit mode
            // changes.
            this.OnPropertyChanged(nameof(this.IsVisiblePlayButton));
            this.OnPropertyChanged(nameof(this.IsVisibleSeekSlider));

            this.SelectedCard.NarrationFileChanged += this.PlayButton_OnVisibilitySourceChanged;
            this.AudioRecorder.State.PropertyChanged += this.PlayButton_OnVisibilitySourceChanged;
            this.SelectedCard.EditModeChanged += this.PlayButton_OnVisibilitySourceChanged;

            this.SelectedCard.EditModeChanged += this.Thumbnails_OnVisibilitySourceChanged;

            this.SelectedCard.EditModeChanged += this.SeekSlider_OnVisibilitySourceChanged;
            this.SelectedCard.NarrationFileChanged += this.SeekSlider_OnVisibilitySourceChanged;
            this.AudioRecorder.State.PropertyChanged += this.SeekSlider_OnVisibilitySourceChanged;
        }

        /// <summary>
        /// Also async void. The whole cancellation runs inside the _processState scope, which ends
        /// only after both browser dialogs have been aborted.
        /// </summary>
        private async void CancelAsync()
        {
            System.Diagnostics.Debug.WriteLine("VIEWMODELLOG EditDialogViewModel.CancelAsync");

            using (this._processState.BeginProcessing())
            {
                //VMEE.CQ システムポップアップ待ちを中止させる。
                this._systemPopupCancellationTokenContext.Cancel();

                // The selected card, if any, is paused in both branches; the recorder is stopped
                // only when it has started.
                if (this.AudioRecorder.State.IsStarted)
                {
                    this.SelectedCard?.Pause();
                    await this.AudioRecorder.StopAsync();
                }
                else
                {
                    this.SelectedCard?.Pause();
                }

                // The web card and map card browser dialogs are aborted one after the other, in
                // this order.
                await this._webCardBrowserDialogViewModel.AbortDialogAsync();
                await this._mapCardBrowserDialogViewModel.AbortDialogAsync();
            }
        }
    }
}
