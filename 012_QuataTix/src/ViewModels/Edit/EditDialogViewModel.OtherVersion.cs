// Another version's members of EditDialogViewModel, moved unchanged from EditDialogViewModel.CommandsAndProperties.cs and .AutosaveAndScreenSharing.cs;
// out of the build (see README): the built class does the same jobs with AddMapCard/AddWebPageCard/AddDrawnCard/AddTitleCard (.AddCards),
// CreatePreviewPageAsync/CreateAutoModePageAsync (.PrintingAndPdf), UpdateVisibleStateAsync (.MVVM), UpdateNoteSessionAsync/SaveSelectedCardAsync
// and the screen-sharing monitor's StartSharingAsync (.AutosaveAndScreenSharing).
// From .EditingControls, .PrintingAndPdf and .ExternalCamera: handlers written against session, card and movie members that exist nowhere, whose jobs the built
// pieces hold: SaveSelectedCardAsync/UpdateNoteSessionAsync (autosave), PinchOutAsync, RootScreenSharingAsync,
// OnScreenSharingOffline, SubmitEditAsync (go back), TouchRenderWebOnCardAsync/ShowMapCardBrowserAsync (browse, map),
// SaveVideoButton_ExecuteAsync (.SaveVideo, movie) and AddMaterialBoxAsync (.PrintingAndPdf, unusable files to a material folder).
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Series;
using DravoNia.UI;
using QuataTix.Events;
using QuataTix.Events.Print;
using QuataTix.Models.Remote;
using QuataTix.Services.Print;
using QuataTix.Services.Sessions;
using DravoNia.UI.Lite;
using QuataTix.ViewModels.BackgroundTaskMonitor;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.Controls;
using QuataTix.ViewModels.DataExchange;
using QuataTix.ViewModels.ScreenSharing;
using Prism.Events;
using Prism.Mvvm;
using Prism.Unity.Windows;
using Prism.Windows.Navigation;
using Prism.Windows.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Graphics.Printing;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using DravoNiaDX;
using Microsoft.Graphics.Canvas;
using DravoNiaPdf;
using QuataTix.UI.Converters;
using QuataTix.Services.Local;
using QuataTix.Services;
using QuataTix.Models;
using DravoNia.UI.DX;
using DravoNia.UI.Desktop;

namespace QuataTix.ViewModels.Edit
{
    public sealed partial class EditDialogViewModel
    {
        /// <summary>
        /// The map dialog gets its arguments from the container. A null result counts as
        /// cancellation and adds nothing; otherwise the card goes into the current series.
        /// </summary>
        private async Task AddMapCardAsync()
        {
            var arguments = _container.Resolve<AddMapDialogArguments>();
            var result = await _addMapDialogViewModel.ShowDialogAndGetMapCardAsync(arguments);
            if (result == null)
                return;

            AddToCurrentSeries(result);
        }

        /// <summary>
        /// Same flow as the map card, but the web dialog needs no arguments.
        /// </summary>
        private async Task AddWebCardAsync()
        {
            var result = await _addWebDialogViewModel.ShowDialogAndGetWebCardAsync();
            if (result == null)
                return;

            AddToCurrentSeries(result);
        }

        /// <summary>
        /// Same flow, with arguments resolved for the drawing dialog.
        /// </summary>
        private async Task AddDrawnCardAsync()
        {
            var arguments = _container.Resolve<AddDrawingDialogArguments>();
            var result = await _addDrawingDialogViewModel.ShowDialogAndGetDrawnCardAsync(arguments);
            if (result == null)
                return;

            AddToCurrentSeries(result);
        }

        private async Task AddTitleCardAsync()
        {
            // A title card needs no dialog; it is created with new title content and added at
            // once.
            var card = new CardViewModel(new TitleCardContentViewModel());
            AddToCurrentSeries(card);

            // Recognition resumes, after a 4 ms delay, only when adding the card made it the
            // selection.
            if (SelectedCard == card)
            {
                await Task.Delay(TimeSpan.FromMilliseconds(4));
                bool isRecognized;

                if (card.Content is TitleCardContentViewModel titleCard)
                {
                    titleCard.ResumeRecognize(out isRecognized);
                }
                else
                {
                    ThrowOnly.InvalidValue();
                }
            }
        }


        #region GetPrintPageAsync(int, PrintPageDescription, bool, CancellationToken)

        public async Task<UIElement> GetPrintPreviewPageAsync(int page, PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken)
        {
            await Task.Delay(16); // adjusting to frame render.
            // With layout adjusting the page is sized to its content area, otherwise to the
            // printer's imageable area. GetDpiSize turns that area into a size at the
            // description's horizontal and vertical DPI.
            var area = isContentLayoutAdjusting ? PrintPageArea.Content : PrintPageArea.ImageableArea;
            var size = PrintPageSizes.GetDpiSize(desc.PageSize, area, desc.DpiX, desc.DpiY);
            // The page number is used directly as the index into the series view.
            var card = _cardSeries.View[page] as CardViewModel;
            var content = card.Content;

            Func<CancellationToken, Task<IImage>> generator;
            // Any exception while creating the generator makes the page come back as null instead
            // of failing the preview.
            try
            {
                // ImageSource generation not supported.
                generator = content.CreatePrintPreviewGenerator(size);
            }
            catch
            {
                return null;
            }
                        
            // Cancellation is checked before and after rendering and surfaces as
            // OperationCanceledException.
            if (cancellationToken.IsCancellationRequested)
                cancellationToken.ThrowIfCancellationRequested();

            // The generator, which yields an image, is handed to the renderer host, and the host
            // returns the element used for the page.
            var uiElement = await _printingImgeRendererHost.CreateUIElementAsync(generator, cancellationToken);

            if (cancellationToken.IsCancellationRequested)
                cancellationToken.ThrowIfCancellationRequested();

            return uiElement;
        }

        /// <summary>
        /// Same steps as the preview, without the initial delay and using the print generator. The
        /// direct cast throws InvalidCastException for an item that is not a CardViewModel.
        /// </summary>
        public async Task<UIElement> GetPrintPageAsync(int page, PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken)
        {
            var area = isContentLayoutAdjusting
                ? PrintPageArea.Content
                : PrintPageArea.ImageableArea;
            var size = PrintPageSizes.GetDpiSize(desc.PageSize, area, desc.DpiX, desc.DpiY);

            var card = (CardViewModel)_cardSeries.View[page];
            var content = card.Content;
            Func<CancellationToken, Task<IImage>> generator;
            try
            {
                // ImageSource generation not supported.
                generator = content.CreatePrintGenerator(size);
            }
            catch
            {
                return null;
            }

            if (cancellationToken.IsCancellationRequested)
                cancellationToken.ThrowIfCancellationRequested();

            var uiElement = await _printingImgeRendererHost.CreateUIElementAsync(generator, cancellationToken);

            if (cancellationToken.IsCancellationRequested)
                cancellationToken.ThrowIfCancellationRequested();

            return uiElement;
        }

        #endregion


        /// <summary>
        /// Being async void, this method cannot be awaited by callers. The state is stored first
        /// and the selected card is told last, which on the hidden path happens only after the
        /// dialog hide and the 500 ms idle wait.
        /// </summary>
        public async void NotifyVisibleState(VisibleState state, bool isClipped)
        {
            VisibleState = state;

            // On initialization the root is announced before the series source. On hiding the
            // order is reversed, and the root is announced only after the idle delay.
            if (state == VisibleState.Initialized)
            {
                _contentPropertyMonitoringService.NotifyDynamicsChanged(DynamicsNotificationMessages.EditDialogRoot);
                _contentPropertyMonitoringService.NotifyDynamicsChanged(DynamicsNotificationMessages.CardSeriesSource);
            }
            else if (state == VisibleState.Hidden)
            {
                IsScreenSharing.Value = false && IsScreenSharing.Value;
                // When a dialog source exists, hiding waits for the dispatcher to go idle before
                // asking it to hide the dialog.
                if (_dialogSource != null)
                {
                    await _dispatcher.YieldIdle();
                    await _dialogSource.HideDialogAsync();
                }
                _contentPropertyMonitoringService.NotifyDynamicsChanged(DynamicsNotificationMessages.CardSeriesSource);

                await _dispatcher.DelayIdle(500);
                _contentPropertyMonitoringService.NotifyDynamicsChanged(DynamicsNotificationMessages.EditDialogRoot);
            }

            SelectedCard?.NotifyVisibleState(state, isClipped);
        }


		/// <summary>
		/// _closeTokenSource must be set on entry. Whatever the session update does, the finally
		/// cancels, disposes and clears it.
		/// </summary>
		private async Task<EditDialogResult> InvokeAsync(CancellationToken cancellationToken)
		{
			try
			{
				// 表示中のセッション更新
				if (this._noteSessionViewModel != null)
				{
					// The session update runs only when a session view model is present, and the
					// default result is returned either way.
					await this._noteSessionViewModel.OnDirtyAsync();
				}

				return EditDialogResult.Default;
			}
			finally
			{
				// ダイアログのキャンセルボタン用のキャンセル
				this._closeTokenSource.Cancel();
				this._closeTokenSource.Dispose();
				this._closeTokenSource = null;
			}
		}

		/// <summary>
		/// Like InvokeAsync, this consumes _closeTokenSource in its finally. The dirty flag is
		/// cleared before saving, and only a card whose content is drawing is saved, without
		/// forcing a temporary-file update and with no cancellation.
		/// </summary>
		private async Task<EditDialogResult> SaveAsync(CancellationToken cancellationToken)
		{
			try
			{
				this._drawnDitryHandler.ClearDirty(); // キャンバスに描いた絵の保存が始まるため。
				// 現在選択しているカードの変更を保存する
				if (this.SelectedCard?.IsContentDrawing == true)
				{
					await this.SaveChangedAsync(this.SelectedCard, /*forceUpdateTemporaryFile*/false, CancellationToken.None);
				}

				return EditDialogResult.Default;
			}
			finally
			{
				// ダイアログのキャンセルボタン用のキャンセル
				this._closeTokenSource.Cancel();
				this._closeTokenSource.Dispose();
				this._closeTokenSource = null;
			}
		}


		private async Task SaveForCookingAsync(IWebViewCapture capture, CancellationToken token)
		{
			// Archiving uses the operation monitor's session, so the monitor created at load must
			// still exist.
			await this.ArchiveAsync(this._opMonitor.Session, capture, token);
		}

		private async Task<TemporaryFile> CookingCorePreparationAsync()
		{
			// Connectivity is checked through EnsureOnline before the monitor is asked for the
			// pre-processed content.
			this._networkStatusMonitor.EnsureOnline();
			return await this._opMonitor.CreatePreProcessedContentAsync();
		}

		private async Task PreviewAsync(IMapView view, CancellationToken token)
		{
			// The processing period covers the online check and the save. Leaving the using ends
			// it even when either step throws.
			using(await this._processState.BeginProcessingAsync(token))
			{
				this._networkStatusMonitor.EnsureOnline();
				await this._opMonitor.SavePreProcessedContentAsync(view);
			}
		}


        // From .12.
        private async Task OnDrawnDirtyAsync()
        {
            // Only marks the drawing dirty; the save itself happens elsewhere.
            _drawnDitryHandler.SetDirty();
        }

        private async Task AutoSaveDrawnAsync()
        {
            // Saves only when the selected card reports that it can be saved.
            if (SelectedCard?.CanSave == true)
            {
                await SelectedCard?.SaveAsync();
            }
        }
        private async Task GoBackForPinchOutAsync(DXPinchOutCommandArgs arg)
        {
            // Failures go to the exception service instead of propagating. NotifyReceived runs in
            // the finally, so the pinch-out sender is told in every case.
            try
            {
                await GoBackAsync();
            }
            catch(Exception e)
            {
                _exceptionHandlingService.HandleException(e);
            }
            finally
            {
                arg.NotifyReceived();
            }
        }
        private async Task ToggleScreenSharingAsync()
        {
            Func<Task> nextAction;

            // Both guards fail a debug assertion and return without toggling when the session view
            // model or its update worker is missing.
            if (_noteSessionViewModel == null)
            {
                Debug.Fail("_noteSessionViewModel is null");
                return;
            }

            var updateWorker = _noteSessionViewModel.UpdateWorker;
            if (updateWorker == null)
            {
                Debug.Fail("UpdateWorker is null");
                return;
            }

            // The semaphore serializes toggles. Inside it, the next action is chosen from the
            // current state: end sharing when it is active, otherwise start it if
            // CanStartScreenSharingAsync allows.
            await _semaphoreContext.EnterAsync();
            try
            {
                if (_isScreenSharing.Value)
                {
                    nextAction = _noteSessionViewModel.RequestEndScreenSharingAsync;
                }
                else
                {
                    if (!await _noteSessionViewModel.CanStartScreenSharingAsync(_resourceLoader)) return;

                    nextAction = BeginScreenSharingAsync;
                }

                // The update worker is paused only around the action. The finally restarts it and
                // releases the semaphore, whether the action succeeds, fails, or the early return
                // is taken.
                updateWorker.PauseWork();

                await nextAction();
            }
            catch (Exception e)
            {
                _exceptionHandlingService.HandleException(e);
            }
            finally
            {
                updateWorker.RestartWork();
                _semaphoreContext.Exit();
            }
        }
        /// <summary>
        /// This async void method has its own catch, so a failure while finishing playback goes to
        /// the exception service instead of escaping.
        /// </summary>
        private async void OnOffline()
        {
            try
            {
                await this.OnFinishPlayingAsync();
            }
            catch (Exception exception)
            {
                _exceptionHandlingService.HandleException(exception);
            }
        }
        private async Task GoBackAsync()
        {
            IDisposable showProgressPeriod = null;

            // A progress period is entered only while screen sharing is on, and it is disposed in
            // the finally however the method ends.
            if (_noteSessionViewModel.ScreenSharingStatusReporter.IsSharing)
            {
                showProgressPeriod = _showProgressState.Enter();
            }

            try
            {
                // A limited user returns here without preparing or submitting.
                bool isLimited = await this._noteSessionViewModel.IsLimitedUser(this._resourceLoader);
                if (isLimited)
                {
                    return;
                }

                // Preparation runs before the submit, and neither step can be cancelled.
                await PrepareSubmitAsync(CancellationToken.None);
                await this.SubmitAsync(EditDialogResult.Default);
            }
            finally
            {
                if (showProgressPeriod != null)
                {
                    showProgressPeriod.Dispose();
                }
            }
        }
        private async Task BrowseAsync()
        {
            object result;
            // Cancelling the browser dialog surfaces as OperationCanceledException and adds
            // nothing. Any other result is cast to Uri, which throws if it is not one.
            try
            {
                result = await _webCardBrowserDialogViewModel.ShowDialogAsync();
            }
            catch (OperationCanceledException)
            {
                return;
            }

            var url = (Uri)result;

            // The web card belongs to the session's current note. After it is appended, the
            // browser's element is unloaded.
            var card = WebCard.Create(url, _noteSessionViewModel.CurrentNote);

            await this.AppendCardAsync(card);

            await UnloadElementFromInternetBrowser();
        }

        private async Task MapAsync()
        {
            object result;
            try
            {
                // Same as browsing but from the map browser dialog, with no browser element
                // unloaded afterward.
                result = await _mapCardBrowserDialogViewModel.ShowDialogAsync();
            }
            catch (OperationCanceledException)
            {
                return;
            }

            var url = (Uri)result;

            var card = WebCard.Create(url, _noteSessionViewModel.CurrentNote);

            await this.AppendCardAsync(card);
        }
        // From .9.
		#region Play Movie

		async Task SaveAsMovieAsync() {
		    // Characters not allowed in file names are escaped and the result is clipped to 100
		    // characters; it serves as both the export name and the suggested file name. The
		    // producer is the app name and version joined by a space, formatted with the invariant
		    // culture.
		    var name = StringHelper.Clip(RemoteDataHelper.EscapeInvalidFileNameChars(_noteSessionViewModel.Header.NoteName), 100);
		    var producer = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1}", _appPackageInformationService.GetAppName(), _appPackageInformationService.GetVersionString());
			// The temporary video file stays attached to this using block and is released when the
			// block exits, including when the picker is cancelled or the move fails.
			using (var candidates = new AsyncDetachable<TemporaryFile>()) {
				// A cancellable waiting dialog with a percentage is shown through
				// ExportProgressDialog during encoding. The finally clears it and shows the
				// controls again, whether the export succeeded, failed or was cancelled.
				var waitingDialog = new WaitingDialogViewModel(_safeCommandFactory, canCancel: true, hasProgressPercentage: true);
				waitingDialog.Message = _resourceLoader.GetString("Code_ExportingToVideoFile");
				ExportProgressDialog = waitingDialog;
				try {
					var videoProgressPercentage = 0.0;
					var hasAudio = false;
					var audioProgressPercentage = 0.0;
					candidates.Attach(await _cardSeries.CreateVideoFileAsync(name, producer, _noteSessionViewModel.CreateUserTemporaryFileAsync, waitingDialog.CancellationToken, new Progress<DXMovieProgress>(entry => {
						// Each progress entry sets the video or audio percentage as
						// Proceeded/Total×100; for example, 30 of 60 gives 50. Until an audio
						// entry arrives only video counts; after that the two are averaged, so
						// video 80 and audio 40 show 60, and ClampProgressPercentage bounds the
						// result.
						if (entry.ProgressType == DXMovieProgressType.VideoEncoding) {
							videoProgressPercentage = entry.Proceeded / (double)entry.Total * 100;
						}
						if (entry.ProgressType == DXMovieProgressType.AudioUcmCopying) {
							hasAudio = true;
							audioProgressPercentage = entry.Proceeded / (double)entry.Total * 100;
						}
						waitingDialog.ProgressPercentage = hasAudio
							? ProgressUtils.ClampProgressPercentage((videoProgressPercentage + audioProgressPercentage) * 0.5)
							: ProgressUtils.ClampProgressPercentage(videoProgressPercentage);
					})));
				} finally {
					ExportProgressDialog = null;
					IsVisibleControl.Value = true;
				}

				// The save picker suggests the clipped note name and starts in the Videos library.
				// It remembers its folder under that setting id and offers only movie extensions.
				var savePicker = new FileSavePicker();
				savePicker.SuggestedFileName = name;
				savePicker.SuggestedStartLocation = PickerLocationId.VideosLibrary;
				savePicker.SettingsIdentifier = nameof(PickerLocationId.VideosLibrary);
				savePicker.FileTypeChoices.Add("Movie", FileExtensions.MovieFileExtensions.ToList());
				var file = await savePicker.PickSaveFileAsync();
				// A null file means the picker was cancelled, so nothing is saved and no message
				// is shown.
				if (file == null) {
					return;
				}

				// The move replaces any existing file at the chosen location while progress is
				// shown.
				using (_showProgressState.BeginProcessing()) {
				    await candidates.Ref.Ref.MoveAndReplaceAsync(file);
				}
			}
			// The saved-file message is shown only after the temporary file's holder has been
			// released.
			await _messageDialogService.ShowResourceAsync(new ResourceStringResolver("Code_SavedInTheFollowingFile", _noteSessionViewModel.Header.NoteName), new ResourceIdCommand("Code_Ok", isDefault: true, isCancel: true));
		}

		#endregion

        // From .8.
        async Task AddImageCardFromFilesAsync(IEnumerable<StorageFile> files)
        {
            // Without a series view there is nothing to add to.
            if (CardSeriesView == null) { return; }

            // カードセッションの中にあるフォルダーを一覧化します。
            var dialogResult = await _materialBoxFolderSelectDialogViewModel.ShowDialogAsync(_noteSessionViewModel.Session.Materials);
            // A cancelled folder choice adds nothing. Otherwise the chosen data is cast with as,
            // so data that is not a folder is passed on as a null folder.
            if (dialogResult.IsCancelled) { return; }

            var folder = dialogResult.Data as MaterialBoxFolder;
            await AddImageCardFromFilesAsync(files, folder);
        }
    }
}
