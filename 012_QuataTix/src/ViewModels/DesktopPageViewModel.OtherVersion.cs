/*
 * Runs the desktop page's command handlers. These cover removing notes, asking the presenter to
 * unlock the screen, opening support and service-status pages, signing out or leaving the note,
 * and the edit, share and distribute flows. They also cover print rendering, tutor material
 * uploads, assorted dialogs, camera capture and notifications about deleted notes or courses. Most
 * handlers follow the same order: persist dirty edits with SaveDirtyAsync, push them with
 * UploadAllChangeAsync, then act, and finally CloseNote before navigating or showing a message.
 * The edit, share and distribute flows share the ObjectStatus slot: they fill it, clear it when
 * the operation completes, and defer a second save and upload until _applicationTransaction raises
 * Ended.
 */
using DravoNia.Series;
using QuataTix.Models.Thumbnails;
using QuataTix.Services;
using QuataTix.UI;
using QuataTix.ViewModels.Edit;
using Microsoft.Graphics.Canvas.Brushes;
using Prism.Events;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Provider;
using Windows.System;
using Windows.UI.Popups;
using Windows.UI.Xaml.Controls;
using QuataTix.ViewModels.DataExchange;

namespace QuataTix.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using DravoNia.Compat;
    using DravoNia.Foundation;
    using DravoNia.Logging;
    using DravoNia.UI;
    using QuataTix.Events;
    using QuataTix.Events.BackgroundTasks;
    using QuataTix.Models.Cards;
    using QuataTix.Models.Cards.Gadgets;
    using QuataTix.Services.Print;
    using QuataTix.ViewModels.Cards;
    using QuataTix.ViewModels.Common;
    using QuataTix.ViewModels.Controls;
    using QuataTix.ViewModels.CourseManagement;
    using QuataTix.ViewModels.Desktop;
    using QuataTix.ViewModels.Print;
    using QuataTix.ViewModels.ScreenSharing;
    using QuataTix.ViewModels.SelectNote;
    using QuataTix.ViewModels.Trajectory;
    using Microsoft.Graphics.Canvas;
    using Prism.Windows.Mvvm;
    using Prism.Windows.Navigation;
    using Windows.Devices.Input;
    using Windows.Foundation;
    using Windows.Graphics.Imaging;
    using Windows.Graphics.Printing;
    using Windows.System.Threading;
    using Windows.UI;
    using Windows.UI.Text;
    using Windows.UI.Xaml;
    using Windows.UI.Xaml.Media.Imaging;
    using DravoNia.UI.Desktop;

    public sealed partial class DesktopPageViewModel :
        ViewModelBase,
        IDesktopPageViewModel,
        ICurrentNoteProxy,
        IPrintCallback
    {
        /// <summary>
        /// Saves, uploads, drops the selected entries from the select-note cache, then closes the
        /// current note; an exception at any step propagates and leaves the note open.
        /// </summary>
        async private Task RemoveAsync(RemoveCardArgs args)
        {
            // (取得しないまま単に削除すると、本文ノートの同期は、するかも知れないし、しないかも知れない)
            await this.SaveDirtyAsync(false);
            // Uploading right after the save means the edits just persisted reach the server
            // before the local cache entries are removed below.
            await this.UploadAllChangeAsync();

            // The cache removal takes model entries, so each selected item's Model is collected;
            // an empty selection passes an empty list.
            var notes = new List<INoteListEntry>();
            foreach (var item in args.SelectedItems)
            {
                notes.Add(item.Model);
            }
            await _selectNoteCacheService.RemoveAsync(notes);

            // Closing comes last, after the cache removal has completed.
            this.CloseNote();
        }

        /// <summary>
        /// Asks the presenter to lift the screen lock and waits on a system popup. Only if every
        /// step finishes without an exception does it cancel the lock and navigate to the unlock
        /// page. Any exception from any step, of any type, lands in the catch, which reports the
        /// failure both locally and to the presenter.
        /// </summary>
        async private Task UnlockScreenAsync()
        {
            // 講師に対して申請する。

            var dialog = _systemPopupDialogFactory();
            try
            {
                // Sends the viewer-to-presenter request before the popup opens, so the presenter
                // sees the request while the user waits.
                await _courseManagementToolPanelViewModel.PerformScreenLock(ScreenLockMessageKind.ViewerToPresenter);

                // The wait uses the shared popup cancellation token; if the wait ends in an
                // exception, the navigation below is skipped and the catch runs instead.
                await dialog.ShowAsync(this._systemPopupCancellationTokenSource.Token);

                _courseManagementToolPanelViewModel.CancelScreenLock();

                this._navigationService.Navigate("Unlock", null);
                // History is cleared after navigating so that going back cannot return to the
                // locked desktop.
                this._navigationService.ClearHistory();
            }
            catch
            {
                // Resets the shared popup cancellation state that the dialog above used, before
                // anything else is reported.
                _systemPopupCancellationTokenContext.Reset();

                var message = Resources.GetString("UnlockFailed");
                _customMessageDialogService.Show(message);
                // The failure report goes to the presenter after the local message is shown; the
                // method then returns normally, so callers never see the exception.
                await _courseManagementToolPanelViewModel.PerformScreenLock(ScreenLockMessageKind.ViewerToPresenterFailureReport);
                return;
            }
        }

        /// <summary>
        /// Builds an inquiry request from the server domain, the signed-in user id and the current
        /// note's file URI, with empty contents, then opens it. Only InquiryException is handled;
        /// any other exception, including one while building the request, propagates to the caller.
        /// </summary>
        async private Task LaunchSupportPageAsync()
        {
            var request = new WriteAnInquiryRequest
            {
                Area = this.LatestServerCapabilities.Domain,
                UserId = this._userSessionService.SignedInUser.Id,
                NoteFileName = this.NoteSessionViewModel.Workspace.NoteHeader.FileUri.ToString(false, false),
                ContentsText = string.Empty,
            };

            try
            {
                // The URI is built inside the try, so an InquiryException raised while creating it
                // is handled the same way as one raised by the launch.
                await LaunchUriAsync(await request.ToUriAsync(), "UnableToWriteAnInquiry");
            }
            catch (InquiryException ex)
            {
                // Logs the server's response content, then shows the exception's own text key
                // followed by a fixed retry hint.
                Log.Error($"Failed to process an inquiry. {ex.ResponseContent}");
                var message = Resources.GetString(ex.ErrorTextKey);
                _customMessageDialogService.Show($"{message} {Resources.GetString("PleaseWaitAWhileAndTryAgain")}");

                // Pending changes are uploaded even after the inquiry fails.
                await this.UploadAllChangeAsync();
            }
        }

        /// <summary>
        /// Opens the service-information notifications page, but only when its host equals the
        /// backend subdomain from the latest server capabilities; every exception is caught and
        /// shown to the user.
        /// </summary>
        async private Task LaunchServiceStatusPageAsync()
        {
            try
            {
                var uri = await _uriFactory.CreateNotificationsUriAsync(this._backendSubdomain, NotificationCategory.ServiceInformation);

                // Uri.Host is compared to the capability value with ordinary string equality, so
                // any difference in host means the page is not opened.
                if (uri.Host != this.LatestServerCapabilities.BackendSubdomain)
                {
                    // Notification URI should be follow Service URI for UI Settings feature.
                    // But if Notification host is different with Service host, advise user to visit notification site.
                    _customMessageDialogService.Show(Resources.GetString("ServiceStatusPageIsDifferent"));
                    return;
                }

                // Only a thrown exception leads to the error message below; the launch result
                // itself is not examined.
                await Windows.System.Launcher.LaunchUriAsync(uri);
            }
            catch (Exception ex)
            {
                _customMessageDialogService.Show(Resources.GetString("UnableToOpenAnServiceStatusPage"));

                _exceptionHandlingService.HandleException(ex);
            }
        }

        /// <summary>
        /// Signs out only if PrepareSignOutAsync agrees, and saves with the flag set to true before
        /// closing the note. The sign-out notice is sent only after the note is closed, and the
        /// sign-in page comes last.
        /// </summary>
        async private Task SignOutAsync()
        {
            Log.Debug("begin");

            // A false result returns with nothing saved or closed.
            if (!await this.PrepareSignOutAsync())
            {
                return;
            }

            await this.SaveDirtyAsync(true);

            this.CloseNote();
            // なお、サインアウトしたのでこの直後にアップロードが構築されるケースに注意。
            // 特に、失敗原因として資源不足が疑われるケースがあるので、可能なかぎり
            // 無条件にサインインするべきである。

            _userSessionService.NotifySignOut();

            NavigateToSignInPage();

            Log.Debug("end");
        }

        /// <summary>
        /// async void, so an exception here is not returned to any caller. After the sign-out
        /// preparation and upload-failure handling, the method takes one of two branches. If an API
        /// or file-state exception was handled, it closes the note, drops it from the cache and
        /// stays on the page with an invalid-note message. Otherwise it closes the note and returns
        /// to the note selection page.
        /// </summary>
        async private void GoToMenu()
        {
            this.ProfileStart($"{nameof(this.GoToMenu)}");

            // A false result returns early; the ProfileEnd call at the end is not reached on this
            // path.
            if (!await this.PrepareSignOutAsync())
            {
                return;
            }
            // IsAPiOrFileStateExceptionHandled is read after this await, so the branch below
            // reflects whatever HandleFailureInUploading left behind.
            await HandleFailureInUploading();

            if (IsAPiOrFileStateExceptionHandled)
            {
                this.CloseNote();

                // GetLocalNoteId yields a nullable id; reading .Value requires it to be set,
                // otherwise InvalidOperationException escapes this async void method.
                var localNoteId = _lastSelectedNote.GetLocalNoteId();

                // The cache entry is removed only when the cache still treats it as a valid local
                // note, so a missing entry is not removed twice.
                if (this._selectNoteCacheService.GetIsValidLocalNote(localNoteId.Value))
                {
                    await this._selectNoteCacheService.RemoveAsync(localNoteId.Value);
                }

                // This branch clears history without navigating anywhere, so the user stays on the
                // current page with the message.
                _navigationService.ClearHistory();
                _customMessageDialogService.Show(Resources.GetString("BeInvalidNoteFile"));
            }
            else
            {
                this.CloseNote();

                var localNoteId = _lastSelectedNote.GetLocalNoteId();

                // Both branches navigate to SelectNote in the same way; the only difference is the
                // extra saving-failed message when the cache no longer holds a valid local note.
                if (this._selectNoteCacheService.GetIsValidLocalNote(localNoteId.Value))
                {
                    _navigationService.Navigate("SelectNote", null);
                    _navigationService.ClearHistory();
                }
                else
                {
                    _navigationService.Navigate("SelectNote", null);
                    _navigationService.ClearHistory();
                    _customMessageDialogService.Show(Resources.GetString("NoteFileSavingFailedAndHaveToGoBack"));
                }
            }

            this.ProfileEnd();
        }

        /// <summary>
        /// When an ObjectStatus is already active, asks for confirmation before starting another
        /// edit. It then saves and uploads, creates an ObjectStatusViewModel for the selected cards
        /// and prepares it. Preparation failure ends the session with a forced sign-out. Success
        /// subscribes to Completed so that the status is torn down and a later save and upload are
        /// queued.
        /// </summary>
        async private Task EditAsync(EditCardFrameCommandArgs args)
        {
            if (this.ObjectStatus != null)
            {
                var confirmContainer = new ConfirmContainerMessage(Resources.GetString("Edit"),
                     Resources.GetString("EditEventMessage"),
                     Resources.GetString("Edit"),
                     Resources.GetString("Cancel"));

                if (!await _customMessageDialogService.ShowAsync(confirmContainer))
                {
                    return;
                }
            }

            // Completed frame operations are cleaned up before the save, so they are not part of
            // what gets uploaded.
            await this.CleanupCompletedFrameOperationsAsync();

            try
            {
                // (画像やオブジェクトの即時アップロードが潜在している可能性に備える)
                await this.SaveDirtyAsync(false);

                // 本処理で内容をダウンロードせず操作を行うため、アップロードする。
                await this.UploadAllChangeAsync();
            }

            catch (Exception ex)
            {
                // Any save or upload exception stops the edit before ObjectStatus is replaced.
                this.HandleFailureInUploading();
                return;
            }

            // The upload callback ignores its workspace argument and always uploads all of the
            // current changes.
            this.ObjectStatus = new ObjectStatusViewModel<ICardViewModel[]>(args.SelectedItems, _workspaceFactory, _applicationTransaction, _messageBroadcasterService,
                workspace => this.UploadAllChangeAsync());

            // Unlike share and distribute, a failed preparation here is fatal for the session: the
            // status is disposed and cleared, the user is told, the note is closed and the user is
            // signed out.
            if (!await this.ObjectStatus.PrepareAsync())
            {
                this.ObjectStatus.Dispose();
                this.ObjectStatus = null;
                this._customMessageDialogService.Show(Resources.GetString("YouCannotEidit"));
                this.CloseNote();
                this.ForceSignOut();
                return;
            }

            // The handler reads this.ObjectStatus when it runs, disposing and clearing whatever
            // status the slot then holds before dispatching the status change.
            this.ObjectStatus.Completed += delegate
            {
                this.ObjectStatus.Dispose();
                this.ObjectStatus = null;

                // ステータスが変化した旨の通知を飛ばす
                DispatchReviserStatus();

                // The local function first unsubscribes itself, so it runs for exactly one Ended
                // event; each Completed event adds a fresh one.
                async void onTransactionEnded(object sender1, EventArgs e1)
                {
                    this._applicationTransaction.Ended -= onTransactionEnded;

                    // (オブジェクト編集結果のアップロードが潜在している可能性はないが、
                    //  サーバーへの負荷が大きくなるとデッドロックしそうなので、
                    //  途中で損なわれにくくするのが目的で処理を分ける)
                    await this.SaveDirtyAsync(false);

                    await this.UploadAllChangeAsync();
                }

                // Rather than saving at once, the save and upload are deferred until the running
                // application transaction ends.
                this._applicationTransaction.Ended += onTransactionEnded;
            };

            // ステータスが変化した旨の通知を行う
            this.DispatchReviserStatus();
        }

        /// <summary>
        /// Works like EditAsync without the confirmation step. The manual-sharing capability is
        /// checked only after the save and upload, so those still run when sharing is disabled. A
        /// failed preparation here cancels the status quietly instead of signing the user out.
        /// </summary>
        async private Task ShareAsync(CardsUploadingArgs args)
        {
            await this.CleanupCompletedFrameOperationsAsync();

            try
            {
                // (画像やオブジェクトの即時アップロードが潜在している可能性に備える)
                await this.SaveDirtyAsync(false);

                // 本処理で内容をダウンロードせず操作を行うため、アップロードする。
                await this.UploadAllChangeAsync();
            }
            catch (Exception ex)
            {
                this.HandleFailureInUploading();
                return;
            }

            // When manual sharing is not allowed, the method stops with a message before any
            // ObjectStatus is created.
            if (this.LatestServerCapabilities.AllowManualSharing == false)
            {
                var message = Resources.GetString("IsNotEnableToManualSharing");
                this._customMessageDialogService.Show(message);
                return;
            }

            // Compared with editing, the share status also receives the multi-card sharing, user
            // session, dialog and comparison-state services.
            this.ObjectStatus = new ShareStatusViewModel(args.SelectedItems, _workspaceFactory, _applicationTransaction, _messageBroadcasterService, _multiCardSharingService, _userSessionService,
                                                         _customMessageDialogService, _comparisonStateService,
                                                         workspace => this.UploadAllChangeAsync());

            // Cancel runs before Dispose, so the half-prepared share is withdrawn before its
            // resources go.
            if (!await this.ObjectStatus.PrepareAsync())
            {
                // 権限がなくて共有できないと言った今さらの結論を得た場合は、解除して無条件に中止できる。
                this.ObjectStatus.Cancel();
                this.ObjectStatus.Dispose();
                this.ObjectStatus = null;
                return;
            }

            // Same teardown and deferred save as in EditAsync: the slot is cleared, the status
            // change is dispatched, and one upload is queued for the end of the transaction.
            this.ObjectStatus.Completed += delegate
            {
                this.ObjectStatus.Dispose();
                this.ObjectStatus = null;

                // ステータスが変化した旨の通知を飛ばす
                DispatchReviserStatus();

                // Removes itself on first use, so the deferred save and upload run only once per
                // completion.
                async void onTransactionEnded(object sender1, EventArgs e1)
                {
                    this._applicationTransaction.Ended -= onTransactionEnded;

                    // (オブジェクト編集結果のアップロードが潜在している可能性はないが、
                    //  サーバーへの負荷が大きくなるとデッドロックしそうなので、
                    //  途中で損なわれにくくするのが目的で処理を分ける)
                    await this.SaveDirtyAsync(false);

                    await this.UploadAllChangeAsync();
                }

                this._applicationTransaction.Ended += onTransactionEnded;
            };

            // ステータスが変化した旨の通知を行う
            this.DispatchReviserStatus();
        }

        /// <summary>
        /// Same flow as ShareAsync, with two gates checked after the upload: the sharing-change
        /// capability and the Standard product license.
        /// </summary>
        async private Task DistributeAsync(CardsUploadingArgs args)
        {
            await this.CleanupCompletedFrameOperationsAsync();

            try
            {
                // (画像やオブジェクトの即時アップロードが潜在している可能性に備える)
                await this.SaveDirtyAsync(false);

                // 本処理で内容をダウンロードせず操作を行うため、アップロードする。
                await this.UploadAllChangeAsync();
            }
            catch (Exception ex)
            {
                this.HandleFailureInUploading();
                return;
            }
            if (this.LatestServerCapabilities.AllowSharingChange == false)
            {
                var message = Resources.GetString("IsNotEnableToSharingChange");
                this._customMessageDialogService.Show(message);
                return;
            }
            // HasFlag passes only when every bit of Standard is set; for example, a license
            // combining Standard with another flag passes, while one lacking the Standard bit
            // stops here.
            if (this.LatestServerCapabilities.ProductLicense.HasFlag(ProductLicense.Standard) == false)
            {
                var message = Resources.GetString("IsNotProductLicenseStandard");
                this._customMessageDialogService.Show(message);
                return;
            }

            // Unlike the share status, the distribute status gets no comparison-state service.
            this.ObjectStatus = new DistributeStatusViewModel(args.SelectedItems, _workspaceFactory, _applicationTransaction, _messageBroadcasterService, _multiCardSharingService, _userSessionService,
                                                         _customMessageDialogService,
                                                         workspace => this.UploadAllChangeAsync());

            // On failed preparation the status is cancelled, disposed and cleared silently,
            // leaving the slot empty.
            if (!await this.ObjectStatus.PrepareAsync())
            {
                // 権限がなくて共有できないと言った今さらの結論を得た場合は、解除して無条件に中止できる。
                this.ObjectStatus.Cancel();
                this.ObjectStatus.Dispose();
                this.ObjectStatus = null;
                return;
            }

            // On completion the slot is cleared, the status change is dispatched, and a one-shot
            // save and upload waits for the transaction to end.
            this.ObjectStatus.Completed += delegate
            {
                this.ObjectStatus.Dispose();
                this.ObjectStatus = null;

                // ステータスが変化した旨の通知を飛ばす
                DispatchReviserStatus();

                async void onTransactionEnded(object sender1, EventArgs e1)
                {
                    this._applicationTransaction.Ended -= onTransactionEnded;

                    // (オブジェクト編集結果のアップロードが潜在している可能性はないが、
                    //  サーバーへの負荷が大きくなるとデッドロックしそうなので、
                    //  途中で損なわれにくくするのが目的で処理を分ける)
                    await this.SaveDirtyAsync(false);

                    await this.UploadAllChangeAsync();
                }

                this._applicationTransaction.Ended += onTransactionEnded;
            };

            // ステータスが変化した旨の通知を行う
            this.DispatchReviserStatus();
        }

        /// <summary>
        /// Renders a single page into a new preview control: it optionally fits the canvas layout
        /// to the note's content size, paints white first in the development-test environment, then
        /// draws the page. The page description is used only when the layout is being adjusted.
        /// </summary>
        public async Task<UIElement> GetPrintPreviewPageAsync(int page, PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken)
        {
            var previewControl = new PrintPreviewControl();

            if (isContentLayoutAdjusting)
            {
                // 余白部分が文書コンテンツの端まで満たないケースを抑制する。
                var contentSize = this.NoteSessionViewModel.GetContentSize();
                // The content size comes from the note session, so the layout follows the note
                // rather than the paper alone.
                previewControl.AdjustCanvasLayout(desc, contentSize, 108);
            }

            // 総合テスト環境では事前に塗り潰しておく。
            if (this.NoteSessionViewModel.NoteViewControl.Is(EnvironmentType.DevelopmentTest))
            {
                // This drawing session is disposed before the render session below is created, so
                // the two sessions never overlap on the same canvas.
                using (var ds = new CanvasDrawingSession(previewControl.Canvas))
                {
                    ds.FillRectangle(new Rect(0, 0, previewControl.Canvas.Width, previewControl.Canvas.Height), Colors.White);
                }
            }

            using (var ds = new CanvasDrawingSession(previewControl.Canvas))
            {
                // The cancellation token reaches the page renderer, so a cancelled print stops
                // while drawing.
                await this.NoteSessionViewModel.RenderOnPrintAsync(page, ds, cancellationToken: cancellationToken);
            }

            return previewControl;
        }

        public async Task<UIElement> GetPrintPageAsync(int page, PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken)
        {
            // Print pages are produced exactly like preview pages.
            return await this.GetPrintPreviewPageAsync(page, desc, isContentLayoutAdjusting, cancellationToken);
        }

		/// <summary>
		/// 印刷プレビュー用のコンテンツを作成します。
		/// </summary>
		public async Task<UIElement> CreatePreviewContentAsync( PrintPageDescription desc, bool isContentLayoutAdjusting, CancellationToken cancellationToken )
		{
			// Fits the large thumbnail area and the imageable rectangle's size together through
			// Math2D.FitWithinArea; the result is the capture size for the desktop image.
			var size = Math2D.FitWithinArea( ThumbnailSpecifications.GetThumbnailArea( ThumbnailSize.Large ), new Size( desc.ImageableRect.Width, desc.ImageableRect.Height ) );
			var image = await CaptureDesktopAsync( size, isContentLayoutAdjusting, cancellationToken );
			return PrintElementFactory.CreatePrintContent( desc, isContentLayoutAdjusting, image );
		}

		/// <summary>
		/// For a tutor, converts the cards to a PDF section under the loading wrapper and uploads
		/// it to the block for the local account. Success ends by throwing NavigationException
		/// toward the tutor page. Others are sent to the note selection page in block-id mode.
		/// </summary>
		private async Task UploadMaterialToDefaultAsync( QuataTix.ViewModels.Desktop.CardsUploadingArgs args )
		{
			if ( NoteSessionViewModel.Header.IsTutor ) {
				await this.WithLoadingAsync(
					async cancellationToken => {
						var conversion = new ConversionNoteToPdfData( NoteSessionViewModel.Note );
						foreach ( var card in args.Cards ) {
							// Returning here leaves only the lambda, so nothing is uploaded and no
							// navigation exception is thrown.
							if ( card.CancelIfRequested( cancellationToken ) )
								return;

							// Each card must be a CardViewModel; any other ICardViewModel makes
							// the cast throw InvalidCastException.
							await conversion.BuildAsync( (Cards.CardViewModel)card, cancellationToken );
						}

						// Catches a cancellation that arrives after the last card's own check and
						// before the PDF is finished.
						cancellationToken.ThrowIfCancellationRequested();
						conversion.Finish();

						var pdf = SeriesPdfNoteSerializer.SectionGenerator.GenerateSection( conversion );

						// The certificate is registered with disposables as it is obtained, so its
						// lifetime is tied to that collection and not to this lambda.
						var certificate = disposables.Add( await Client.CertificateProvider.GetAsync( cancellationToken ) );
						await tutor.UploadMaterialPdfNoteAsync( args.BlockId, courseId, settings.LocalAccountId, certificate, EstimateMaterialName( args ), pdf );

						// The successful path always ends in this throw. There is no catch in this
						// method, so the exception carrying the tutor-page event goes to
						// WithLoadingAsync or to the callers.
						throw new NavigationException( NavigationKind.NavigateEventMessage ) {
							NavigateEvent = new Desktop.TutorPageNavigateEvent {
								ProfileId = settings.LocalAccountId,
								CourseId = courseId
							}
						};
					}
				);
			}
			else
				this.NavigateToSelectNote( SelectNotePageMode.BlockId, args.BlockId, EstimateMaterialName( args ), args.Cards );
		}

		/// <summary>
		/// Like UploadMaterialToDefaultAsync, but the tutor first picks a destination and the
		/// upload goes to that profile. The navigation event still names the local account. Known
		/// tutor errors become user messages, while other exceptions are reported for the desktop
		/// page.
		/// </summary>
		private async Task UploadMaterialWithDestinationSelectionAsync( QuataTix.ViewModels.Desktop.CardsUploadingArgs args )
		{
			if ( NoteSessionViewModel.Header.IsTutor ) {
				try {
					await this.WithLoadingAsync(
						async cancellationToken => {
							var destination = new TutorDestinationSelectDialogViewModel();
							await ShowSelectingBlockDialogAsync( destination, cancellationToken );
							// SelectedItem is dereferenced directly; if it is null, the resulting
							// exception falls to the generic catch and is reported.
							var profileId = destination.SelectedItem.SourceProfileId;
							// A destination without a source profile id ends the operation quietly
							// before any conversion.
							if ( !profileId.HasValue )
								return;

							var conversion = new ConversionNoteToPdfData( NoteSessionViewModel.Note );
							foreach ( var card in args.Cards ) {
								if ( card.CancelIfRequested( cancellationToken ) )
									return;

								await conversion.BuildAsync( (Cards.CardViewModel)card, cancellationToken );
							}

							cancellationToken.ThrowIfCancellationRequested();
							conversion.Finish();

							var pdf = SeriesPdfNoteSerializer.SectionGenerator.GenerateSection( conversion );

							var certificate = disposables.Add( await Client.CertificateProvider.GetAsync( cancellationToken ) );
							await tutor.UploadMaterialPdfNoteAsync( args.BlockId, courseId, profileId.Value, certificate, EstimateMaterialName( args ), pdf );

							throw new NavigationException( NavigationKind.NavigateEventMessage ) {
								NavigateEvent = new Desktop.TutorPageNavigateEvent {
									ProfileId = settings.LocalAccountId,
									CourseId = courseId
								}
							};
						}
					);
				}
				catch ( NavigationException ) {
					// This clause must stay first: it rethrows the success-path navigation
					// exception so the catch-all clause below cannot swallow it.
					throw;
				}
				catch ( TutorException e ) when ( e.ReasonCode == TutorExceptionReasonCode.ArchiveUnavilable ) {
					this.Message( TextCardUserMessage.TutorArchiveConflict );
				}
				catch ( TutorException e ) when ( e.ReasonCode == TutorExceptionReasonCode.IllegalBlockId ) {
					this.Message( TextCardUserMessage.TutorBlockIdIllegal );
				}
				catch ( Exception e ) {
					this.ReportException( e, Desktop.Pages.PageId.Desktop );
				}
			}
			else
				this.NavigateToSelectNote( SelectNotePageMode.SelectingDestination, null, EstimateMaterialName( args ), args.Cards );
		}

		/// <summary>
		/// OfType drops null entries. The files are gathered under a root folder, each file or
		/// package with a non-null Item becomes a new card, and the cards always take the
		/// destination-selection path, whatever the output-mode setting says.
		/// </summary>
		private async Task UploadUnusableMaterialToDestinationAsync( IEnumerable<StorageFile> files )
		{
			var folder = await files.OfType<StorageFile>().CreateRootFolderAsync();
			await this.UploadMaterialWithDestinationSelectionAsync( new QuataTix.ViewModels.Desktop.CardsUploadingArgs( await (
				from item in folder.GetFilesAndPackagesAsync()
				where item.Item != null
				select CardViewModel.NewCard( item.Item ) as ICardViewModel ).ToArrayAsync() ) );
		}

		/// <summary>
		/// Only the Manual output mode asks for a destination; any other mode uploads to the
		/// default.
		/// </summary>
		private async Task UploadMaterialAsync( QuataTix.ViewModels.Desktop.CardsUploadingArgs args )
		{
			if ( settings.DesktopNoteOutputMode == DesktopNoteOutputMode.Manual )
				await UploadMaterialWithDestinationSelectionAsync( args );
			else
				await UploadMaterialToDefaultAsync( args );
		}

		private async Task ShowSubmissionTimelineDialogAsync()
		{
			// Each timeline dialog differs from the other only in the fixed key it passes.
			await ShowSubmissionDialogAsync( "寺子屋" );
		}

		private async Task ShowShareTimelineDialogAsync()
		{
			await ShowSubmissionDialogAsync( "持ち込み" );
		}

		private async Task ShowSubmissionDialogAsync( string key )
		{
			// The save on editing finishes before the dialog is created.
			await NoteSessionViewModel.SaveOnEditingAsync();

			var dialog = new TeraServiceSubmitDialog();

			await dialog.ShowAsync();
		}

		private async Task ShowSelectSubmissionDialogAsync( QuataTix.ViewModels.Desktop.CardsUploadingArgs args )
		{
			// Saves first, then lets the user choose a submission method.
			await NoteSessionViewModel.SaveOnEditingAsync();

			var dialog = new SelectSubmitDialog();
			dialog.Title = "提出方法選択";

			await dialog.ShowAsync();

			// Only the Tutor method goes to the note selection page, with the block id and no
			// material name; every other result opens the submission page.
			if ( dialog.SelectedSubmitMethod == ServiceSubmissionMethod.Tutor ) {
				this.NavigateToSelectNote( SelectNotePageMode.Tutor, args.BlockId, null, args.Cards );
			}
			else {
				// The cast requires args.Cards to be a CardViewModel[] at run time; an array of
				// another element type throws InvalidCastException.
				this.Navigate
					.SubmissionPage()
					.WithNavigationTransition( new Windows.UI.Xaml.Media.Animation.SlideNavigationTransitionInfo { Effect = Windows.UI.Xaml.Media.Animation.SlideNavigationTransitionEffect.FromRight } )
					.With( c => c.Cards = (Cards.CardViewModel[])args.Cards );
			}
		}

		private async Task ShowMaterialBoxDialogAsync()
		{
			await NoteSessionViewModel.SaveOnEditingAsync();

			var dialog = new MaterialBoxDialog();

			// Configuration happens only when the dialog's DataContext is a
			// MaterialBoxDialogViewModel; otherwise the dialog opens as it is.
			if ( dialog.DataContext is MaterialBoxDialogViewModel dialogViewModel ) {
				// Maps where the note is held to a page kind: Internal becomes InternalNote, Share
				// or Remote becomes Timeline, and Tutor becomes Course.
				switch ( NoteSessionViewModel.Header.NoteMemoryIsolator ) {
					case NoteMemoryIsolator.Internal:
						dialogViewModel.Page.MaterialBoxPageKind = MaterialBoxPageKinds.InternalNote;
						break;
					case NoteMemoryIsolator.Share:
					case NoteMemoryIsolator.Remote:
						dialogViewModel.Page.MaterialBoxPageKind = MaterialBoxPageKinds.Timeline;
						break;
					case NoteMemoryIsolator.Tutor:
						dialogViewModel.Page.MaterialBoxPageKind = MaterialBoxPageKinds.Course;
						break;
					// Archive and any unlisted value throw before the dialog is shown.
					case NoteMemoryIsolator.Archive:
					default:
						throw new ArgumentOutOfRangeException();
				}
				dialogViewModel.Page.AllowRegisteringCard = true;
			}

			await dialog.ShowAsync();
		}

		private async Task ShowDirectSubmissionPreviewDialogAsync()
		{
			await NoteSessionViewModel.SaveOnEditingAsync();

			var dialog = new FilePrintDialog();
			// The print dialog is opened for tutor navigation when the header marks the note as a
			// tutor note, and for submission otherwise.
			dialog.NavigationKind = NoteSessionViewModel.Header.IsTutor
				? NavigationKind.Tutor
				: NavigationKind.Submit;

			await dialog.ShowAsync();
		}

		private async Task PickMultipleFilesAsync()
		{
			var picker = new FileOpenPicker {
				ViewMode = PickerViewMode.List,
				SuggestedStartLocation = PickerLocationId.DocumentsLibrary
			};
			// The picker needs at least one filter entry; "*" admits every file type.
			picker.FileTypeFilter.Add( "*" );

			var files = await picker.PickMultipleFilesAsync();
			// A cancelled pick returns an empty list, so nothing is uploaded.
			if ( files.Count > 0 )
				await this.UploadUnusableMaterialToDestinationAsync( files );

		}

		/// <summary>
		/// Returns a mirrored copy of the captured image, or null when the dialog result is not a
		/// StorageFile.
		/// </summary>
		private async Task<StorageFile> DravoNiaCameraCaptureAsync()
		{
			var dialog = new CameraCaptureDialog();

			if ( await dialog.ShowAsync() is StorageFile file )
				return await file.CreateMirroredImageAsync();

			return null;
		}

		private async Task CameraCaptureAsync()
		{
			// Blank edges are trimmed from the existing cards before the camera opens, whether or
			// not a photo is then taken.
			Cards.Sanitizer.TrimBlankSurfaceEdges( NoteSessionViewModel.Cards );

			var file = await DravoNiaCameraCaptureAsync();
			if ( file == null )
				return;

			// The card is added only if creation yields a CardViewModel, sized within the
			// collection's total constraint size, and CancelIfRequested with the default token
			// returns false.
			if ( await CardViewModel.NewCardAsync( file, NoteSessionViewModel.CardCollection.ConstraintSizePack.TotalSize ) is CardViewModel card && !card.CancelIfRequested( default ) )
				NoteSessionViewModel.Cards.AddCard( card );
		}

        /// <summary>
        /// Handles a version-conflict notice in one of two ways. When this page is not the current
        /// one, it saves, uploads and closes the note, shows a read-only message and always forces
        /// sign-out. Otherwise it shows a notification and waits for a broadcast command before
        /// acting.
        /// </summary>
        async private void _backgroundTaskMonitorService_NoteVersionConflictNotified(object sender, NoteVersionConflictTaskEventData args)
        {
            // このメソッドはイベントハンドラであるがゆえに置かれるケースに備えて、
            // 少し遅く呼び出される (しかし、呼び出し時刻は原因となった非互換変更が入るより前であった) 時のための
            // 防御処理として、自由形式のメモを閉じる処理を行う。
            if (_navigationService.Current != this)
            {
                try
                {
                    var noteFileName = this.NoteSessionViewModel.Workspace.NoteHeader.FileUri.ToString(true, false);

                    await this.SaveDirtyAsync(false);
                    await this.UploadAllChangeAsync();

                    // This is reached only when the save and upload succeed; a failure is logged
                    // and the message is skipped, but the finally block still signs the user out.
                    this.CloseNote();

                    _customMessageDialogService.Show(Resources.GetString("NoteFileUpdatedSoFileIsReadOnly"));
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
                finally
                {
                    ForceSignOut();
                }

                return;
            }
            // セッション開始直後の通知の場合は、ハンドラを細工して
            // 最も起きそうなイベント呼び出しシーケンスに滑り込ませる
            var tsc = new TaskCompletionSource<IDialogViewModel>();
            // Completes the task only for the notification's positive or negative command; other
            // broadcasts are ignored.
            void onCommandCompleted(object nsender, ICommandCompletedMessage nargs)
            {
                if (nargs.Command == this.Notification.PositiveCommand ||
                    nargs.Command == this.Notification.NegativeCommand)
                {
                    tsc.SetResult((IDialogViewModel)nsender);
                }
            }
            _messageBroadcasterService.MessageBroadcasted += onCommandCompleted;
            // With IsCloseable true the mode carries three flags: wait, positive and negative.
            // With false the 0 term adds nothing, so only wait and positive remain.
            var mode = NotificationMode.WaitForPositionCommand | NotificationMode.AddPositiveCommand | (args.IsCloseable ? NotificationMode.AddNegativeCommand : 0);
            var dialog = await _customMessageDialogService.ShowAsync(this.Notification, mode);
            // Suspends until a matching broadcast completes the task; without one, the method
            // stays suspended and the handler stays subscribed.
            switch (await tsc.Task)
            {
                // Two stacked case labels share one block: a negative result when the notice
                // cannot be closed, or a null result.
                case var t1 when t1 == this.Notification.NegativeCommand && !args.IsCloseable:
                case var t2 when t2 == null:
                    {
                        var noteFileName = this.NoteSessionViewModel.Workspace.NoteHeader.FileUri.ToString(true, false);

                        // Save and upload failures are only logged here, so closing, the message
                        // and the sign-out always follow.
                        try
                        {
                            await this.SaveDirtyAsync(false);
                            await this.UploadAllChangeAsync();
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex);
                        }

                        this.CloseNote();

                        _customMessageDialogService.Show(Resources.GetString("NoteFileUpdatedSoFileIsReadOnly"));

                        ForceSignOut();
                        break;
                    }
                // A positive result signs out at once, with no save.
                case var r when r == this.Notification.PositiveCommand:
                    ForceSignOut();
                    break;
            }
            // The broadcast handler is removed only after the result has been handled; any result
            // not matched by a case just reaches this line.
            _messageBroadcasterService.MessageBroadcasted -= onCommandCompleted;
        }

        /// <summary>
        /// Mirrors GoToMenu for an explicit local note id, adding a save through the note session
        /// before branching. Neither branch navigates; both clear history and show a message.
        /// </summary>
        async private void GoBackToNoteList(Guid localNoteId)
        {
            this.ProfileStart($"{nameof(this.GoBackToNoteList)} : {localNoteId}");

            if (!await this.PrepareSignOutAsync())
            {
                return;
            }
            // IsAPiOrFileStateExceptionHandled is read after this await and the save below.
            await HandleFailureInUploading();

            // (高頻度で発生し得ない事象と仮定する前提)
            await this.NoteSessionViewModel.SaveDirtyAsync(false, false, TimeSpan.Zero);

            if (IsAPiOrFileStateExceptionHandled)
            {
                this.CloseNote();

                if (this._selectNoteCacheService.GetIsValidLocalNote(localNoteId))
                {
                    await this._selectNoteCacheService.RemoveAsync(localNoteId);
                }

                _navigationService.ClearHistory();
                _customMessageDialogService.Show(Resources.GetString("BeInvalidNoteFile"));
            }
            else
            {
                try
                {
                    // The finally block runs whether or not this upload succeeds, so this branch
                    // always closes the note, clears history and shows the saving-failed message.
                    await this.UploadAllChangeAsync();
                }
                catch (Exception ex)
                {
                    _exceptionHandlingService.HandleException(ex);
                }
                finally
                {
                    this.CloseNote();
                    _navigationService.ClearHistory();
                    _customMessageDialogService.Show(Resources.GetString("NoteFileSavingFailedAndHaveToGoBack"));
                }
            }

            this.ProfileEnd();
        }

        // ICurrentNoteProxy members of the other version; the built ones call AskToDeleteNote, AskToDeleteCourse, AskToCloseNote and AskToDeleteCourses (DesktopPageViewModel.ICurrentNoteProxy.cs).
        public async Task OnNotifyNoteDeletedAsync(Guid noteId)
        {
            // Reacts only when the deleted note is the one open in the session.
            if (NoteSessionViewModel.Header.LocalNoteId != noteId)
            {
                return;
            }

            using (var localDatabase = new LocalDatabase())
            {
                var repository = new LocalDatabaseRepository(localDatabase);

                // Every handed-process record stored under the note id is removed from the local
                // database before the change is saved.
                var handedProcesses = repository
                    .HandedProcessRepository
                    .GetItems(noteId);

                repository.HandedProcessRepository.RemoveRange(handedProcesses);

                await localDatabase.SaveChangesAsync();
            }

            // 更新をプロデュースする。
            NotificationService.Current.ProduceUpdate(NotifyLocation.LocalDatabaseContents, string.Empty);

            GoBackToMenu();
        }

        public async Task OnNotifyCourseDeletedAsync(Guid courseId)
        {
            // Reacts only when the deleted course is the course of the open note.
            if (NoteSessionViewModel.Header.LocalCourseId != courseId)
            {
                return;
            }

            using (var localDatabase = new LocalDatabase())
            {
                var repository = new LocalDatabaseRepository(localDatabase);

                // Removes the handed-process records stored under the course id.
                var handedProcesses = repository.HandedProcessRepository.GetItems(courseId);

                repository.HandedProcessRepository.RemoveRange(handedProcesses);

                await localDatabase.SaveChangesAsync();
            }

            // 更新をプロデュースする。
            NotificationService.Current.ProduceUpdate(NotifyLocation.LocalDatabaseContents, string.Empty);

            GoBackToMenu();
        }

        /// <summary>
        /// Contains no await, so it runs synchronously: it returns to the menu first and only then
        /// announces the change.
        /// </summary>
        public async Task OnNotifyCourseAddedAsync()
        {
            GoBackToMenu();

            // 更新をプロデュースする。
            NotificationService.Current.ProduceUpdate(NotifyLocation.LocalDatabaseContents, string.Empty);
        }

        public async Task PrepareCopyAsync(IEnumerable<Guid> noteIds)
        {
            // Only the teacher role prepares copies; any other role returns without doing
            // anything.
            if (CurrentRole != Role.Teacher)
            {
                return;
            }

            // 該当するノートから、ブロードキャストのファイルを作る。

            var sourceNoteIds = noteIds.ToArray();
            // Including the currently open note throws before any folder or bundle is created.
            if (sourceNoteIds.Contains(NoteSessionViewModel.Header.LocalNoteId))
            {
                throw new Exception(Resources.SendingCopyToYourselfIsNotAllowed);
            }

            // ブロードキャスト用のフォルダを作成する。
            var broadcastFolder = await RoamingFolderProvider.CreateWorkFolderAsync(Guid.NewGuid());

            // 送るノート情報は、card clip に格納されているものとする。
            var bundle = CreateCardClipBundleFromNoteBook();

            // Each source note is written into the same new work folder.
            foreach (var sourceNoteId in sourceNoteIds)
            {
                await bundle.WriteAsync(broadcastFolder, sourceNoteId);
            }

            // 待機突入。
            _isWaitingWithDialog = true;
            try
            {
                _waitingDialogViewModel.ConfirmMessage = Resources.SendingCopy;

                try
                {
                    // ロックされたノート全てに対して、フォルダを登録する。

                    using (var localDatabase = new LocalDatabase())
                    using (var remoteDatabaseOperator = new RemoteDatabaseCommand<ClassroomServiceClient>())
                    {
                        // For each note, its handed process is looked up and the server is asked
                        // to broadcast to a new folder id. That id is generated here and is not
                        // derived from the work folder created above.
                        foreach (var sourceNoteId in sourceNoteIds)
                        {
                            var handedProcessRepository = new HandedProcessRepository(localDatabase);

                            var handedProcess = handedProcessRepository.GetItem(sourceNoteId);

                            var folderId = Guid.NewGuid();

                            await remoteDatabaseOperator.Client.Proxy.BroadcastFolderingAsync(
                                handedProcess.Id, folderId);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any lookup or server failure is passed to the exception handling service,
                    // which stops the remaining notes without rethrowing.
                    _exceptionHandlingService.Handle(ex);
                }
            }
            finally
            {
                // 待機明け。
                _isWaitingWithDialog = false;
            }
        }

    }
}
