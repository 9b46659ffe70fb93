/*
 * Queues thumbnail refreshes for document attachment layers, builds an annotation upload package
 * from per-page drawn gadgets, and runs a publisher loop for one ticket type. The loop takes
 * tickets from the shared publish queue, runs the supplied upload function for each, and reports
 * each state change through the background task event. Every event is published inside
 * UIThreadDispatcher.RunAsync, and the isUploadCompleted flag is only written there.
 */
using System.Diagnostics.Contracts;
using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Events.BackgroundTasks;
using QuataTix.Models.Publishes;
using Windows.Storage;
using Windows.UI.Popups;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Exceptions;
using QuataTix.Models;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Gadgets;
using QuataTix.Models.Documents;
using QuataTix.Models.Remote;
using QuataTix.Services.Remote;
using QuataTix.UI;
using Windows.Media.Editing;
using Unity;
using Prism.Events;

namespace QuataTix.Services.Sessions
{
	public sealed partial class UserContext
	{
		#region Private Methods

		#region Document

		// エクステンションレイヤーのサムネイル更新をキューに追加する
		public async Task ReserveUpdateDocumentThumbnailAsync(long documentId, int page, CancellationToken cancellationToken)
		{
			var capabilities = _signedInUser.GetCapabilities();
			// Users without attachment support get no thumbnail update queued.
			if (!capabilities.IsDocumentAttachmentSupported)
			{
				return;
			}

			// The key combines document, page and layer type, so the two reserve methods differ
			// only in the layer they queue.
			await _documentThumbnailUpdateKeyedQueue.EnqueueAsync(new DocumentAttachmentLayerKey(documentId, page, DocumentAttachmentLayerType.ExtensionLayer), 0, cancellationToken);
		}

		// アノテーションレイヤーのサムネイル更新をキューに追加する
		public async Task ReserveUpdateDocumentAnnotationThumbnailAsync(long documentId, int page, CancellationToken cancellationToken)
		{
			var capabilities = _signedInUser.GetCapabilities();
			if (!capabilities.IsDocumentAttachmentSupported)
			{
				return;
			}

			await _documentThumbnailUpdateKeyedQueue.EnqueueAsync(new DocumentAttachmentLayerKey(documentId, page, DocumentAttachmentLayerType.AnnotationLayer), 0, cancellationToken);
		}

		// アノテーションレイヤーのアップロードひな型を作成する
		private async Task<AnnotationLayerUploadPackage> UploadAnnotationLayerPackageAsync(CardClip document, CancellationToken cancellationToken)
		{
			Contract.Requires(document != null);

			// メインで使用されているページを図形から取得する
			var drawnGadgetPages = document.ListAnnotationGadgets().First();

			var package = new AnnotationLayerUploadPackage();
			// The loop index is passed as the page number, so skipped entries leave gaps: a list
			// of [gadget, null, gadget] adds pages 0 and 2.
			for (var pageIndex = 0; pageIndex < drawnGadgetPages.Count; pageIndex++)
			{
				// ページ単位の図形を取得する
				var drawnGadget = drawnGadgetPages[pageIndex];

				// 図形が存在しない場合は次へ
				if (drawnGadget?.DrawnFile == null)
				{
					continue;
				}

				// 画像のサイズが大きい場合があるため、とりあえずサムネイルを使って送る
				var drawnFile = await GetAssetThumbnailFileAsync(
					drawnGadget.DrawnFile.Asset,
					ThumbnailSize.Medium,
					drawnGadget.DrawnFile.FrameIndex,
					cancellationToken,
					new Progress<AmountOfDataTransferred>()
				);

				// ページ単位の図形を追加する
				package.Add(pageIndex, drawnGadget.CanvasSize, drawnFile);
			}

			// Returns null rather than an empty package when no page had a drawn file.
			return package.Count > 0 ? package : null;
		}

		#endregion

		#region Publish

		// バックグラウンドでキューのチケットを処理する
		private async Task RunPublisherAsync<TTicket>(TicketType ticketType, CancellationToken cancellationToken, Func<TTicket, CancellationToken, IProgress<UploadProgressInfo>, Task> uploadFunc) where TTicket : ITicket
		{
			Contract.Requires(_publishQueue != null);
			Contract.Requires(uploadFunc != null);

			Log.InfoFormat(Log.Current(), "[Start]Publisher for {0}", ticketType);

			try
			{
				// The publisher runs until its token is cancelled or a SignedOutException ends it.
				while (cancellationToken.IsCancellationRequested == false)
				{
					var ticket = _publishQueue.Dequeue(ticketType, cancellationToken);

					try
					{
						// キャンセルされていたらその状態を表示して終わる
						if (ticket.IsCancellationRequested)
						{
							// A ticket that is already cancelled is reported as Completed with
							// IsCancelled and is not uploaded.
							await
								UIThreadDispatcher.RunAsync(() =>
								{
									_backgroundTaskEvent.Publish(new PublishTaskEventData(ticketType, _publishQueue.GetCount(ticketType), UploadState.Completed) { IsCancelled = true });
								});
							continue;
						}

						await UIThreadDispatcher.RunAsync(() =>
						{
							_backgroundTaskEvent.Publish(new PublishTaskEventData(ticketType, _publishQueue.GetCount(ticketType), UploadState.Started));
						});
					}
					finally
					{
						// This runs on the continue path too, so a queue count refresh follows
						// every dequeued ticket.
						await UIThreadDispatcher.RunAsync(() =>
						{
							_backgroundTaskEvent.Publish(new PublishTaskEventData(ticket.TicketType, _publishQueue.GetCount(ticket.TicketType), UploadState.QueueChanged));
						});
					}

					bool isUploadCompleted = false;
					try
					{
						// The per-upload source goes to the ticket's wait, and the linked token
						// combines it with the publisher's token, so cancelling either source
						// cancels the upload.
						using (var uploadCancellationTokenSource = new CancellationTokenSource())
						using (var linkedCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(uploadCancellationTokenSource.Token, cancellationToken))
						{
							var queueTask = ticket.WaitForCompletionAndBypassCancellationAsync(uploadCancellationTokenSource);
							// アップロード中断用プロパティ
							var linkedCancellationToken = linkedCancellationTokenSource.Token;

							var uploadTask = Task.Run(async () =>
							{
								try
								{
									// Progress reports are posted to the UI thread and dropped
									// once isUploadCompleted is set, so a late report cannot
									// follow Completed.
									await uploadFunc((TTicket)ticket, linkedCancellationToken, new Progress<UploadProgressInfo>(async progress =>
									{
										await UIThreadDispatcher.RunAsync(() =>
										{
											if (isUploadCompleted)
												return;

											_backgroundTaskEvent.Publish(new PublishTaskEventData(ticketType, _publishQueue.GetCount(ticketType), UploadState.Progress) { ProgressInfo = progress });
										});
									}));

									var succeededMessage = ticket.GetSucceededMessage(_resourceLoader);
									await UIThreadDispatcher.RunAsync(() =>
									{
										isUploadCompleted = true;
										_backgroundTaskEvent.Publish(new PublishTaskEventData(ticketType, _publishQueue.GetCount(ticketType), UploadState.Completed) { SucceededMessage = succeededMessage });
									});
								}
								finally
								{
									// This runs in finally, whether the upload succeeded or threw.
									ticket.NotifyCompleted();
								}
							}, linkedCancellationToken);

							// A fault or cancellation in either task surfaces here and is handled
							// by the catches below.
							await Task.WhenAll(uploadTask, queueTask);
						}
					}
					catch (OperationCanceledException)
					{
						// Cancellation from either token is reported as Completed with
						// IsCancelled, and the loop then checks the publisher's token again.
						await UIThreadDispatcher.RunAsync(() =>
						{
							isUploadCompleted = true;
							_backgroundTaskEvent.Publish(new PublishTaskEventData(ticketType, _publishQueue.GetCount(ticketType), UploadState.Completed) { IsCancelled = true });
						});
					}
					catch (Exception ex)
					{
						// Any other failure is logged and reported with its exception, and the
						// loop moves on to the next ticket.
						Log.Warn(ex);
						await UIThreadDispatcher.RunAsync(() =>
						{
							isUploadCompleted = true;
							_backgroundTaskEvent.Publish(new PublishTaskEventData(ticketType, _publishQueue.GetCount(ticketType), UploadState.Completed) { Exception = ex });
						});
					}
				}
			}
			catch (SignedOutException ex)
			{
				// Signing out stops this publisher instead of failing a single ticket.
				Log.Warn(ex);
			}
			finally
			{
				// The stop entry is logged on every exit path.
				Log.InfoFormat(Log.Current(), "[Stop]Publisher for {0}", ticketType);
			}
		}

		#endregion

		#endregion
	}
}
