/*
 * Supplies ink layer snapshots for document attachments and runs a background loop that refreshes
 * page thumbnails. EnsureSnapshotAsync first makes sure the document is available, then, under a
 * per-snapshot semaphore, does one of three things: reads a cached snapshot file, writes an empty
 * placeholder when the server has none, or downloads into a temporary file that is moved into the
 * snapshot folder. The thumbnail loop takes keyed tickets from a queue, picks the update by layer
 * type, and requeues failed tickets, counting retries in the ticket's Tag.
 */
using System;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Remote;
using DravoNiaDX;
using System.Threading;
using Faye;
using DravoNia;
using QuataTix.Logic.Models.Users;
using Windows.Storage;
using System.Runtime.CompilerServices;
using QuataTix.Logic.LocalData;
using DravoNia.Logging;
using QuataTix.Logic.LocalData.Databases;
using QuataTix.Foundation;

namespace QuataTix.Logic.Services.Sessions
{
	public sealed partial class UserContext :
		IAsyncDisposable,
		IUserContext,
		IUserTemporaryFileFactory,
		ISignedInToken,
		IResourceResolver,
		IAssetResolver,
		IDocumentResolver,
		IDocumentPublisher
	{
		#region Backstage

		public async Task<IInkObjectDataSet> EnsureSnapshotAsync(long documentId, long snapshotId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
		{
			var serverCapabilities = _signedInUser.GetCapabilities();
			// Returns null with no network or disk work when the server's capabilities lack
			// attachment support.
			if (!serverCapabilities.IsDocumentAttachmentSupported) return null;

			var compositeProgress = new TransferProgress(progress);

			await EnsureDocumentAsync(documentId, cancellationToken, compositeProgress);

			return await RunDownloadAsync<IInkObjectDataSet>(async () =>
			{
				// Checks the capabilities again inside the download job, so a job that runs later
				// still follows the current capabilities.
				if (!_signedInUser.GetCapabilities().IsDocumentAttachmentSupported) return null;

				// The token is keyed by document, snapshot, page and layer, so concurrent requests
				// for the same key wait on the same semaphore.
				using (var syncToken = _snapshotDocumentAttachmentDownloadSyncContext.GetToken(new DocumentAttachmentLayerSnapshotKey(documentId, snapshotId, page, layerType), compositeProgress))
				using (await ConcurrentRestrictor.WaitAsync(syncToken.Semaphore, cancellationToken))
				{
					var file = await _localDataRepository.TryGetDocumentAttachmentLayerSnapshotFileAsync(documentId, snapshotId, page, layerType, cancellationToken);
					// A cached file is deserialized directly, and this includes an empty
					// placeholder written by the branches below.
					if (file != null) return await TryDeserializeInkObjectDataSetAsync(file, cancellationToken);

					var exist = await _remoteClientService.ExistDocumentAttachmentLayerSnapshotAsync(_signedInUser, documentId, snapshotId, page, layerType, cancellationToken);
					if (!exist)
					{
						// Writes an empty placeholder so later calls find a local file and skip
						// the remote existence check.
						await _localDataRepository.CreateEmptyDocumentAttachmentLayerSnapshotFileAsync(documentId, snapshotId, page, layerType, cancellationToken);
						return null;
					}

					// Downloads into a temporary .lnlayer file first, so the snapshot folder
					// receives only a file that has finished downloading.
					return await Awaitables.Using(async () => await _localDataRepository.CreateUserTemporaryFileAsync(".lnlayer", cancellationToken)).ProcessAsync(async tempFile =>
					{
						var result = await _remoteClientService.TryGetDocumentAttachmentLayerSnapshotAsync(_signedInUser, documentId, snapshotId, page, layerType, tempFile.Ref, cancellationToken, syncToken.Progress);
						if (!result)
						{
							await _localDataRepository.CreateEmptyDocumentAttachmentLayerSnapshotFileAsync(documentId, snapshotId, page, layerType, cancellationToken);
							return null;
						}

						var objectDataSet = await TryDeserializeInkObjectDataSetAsync(tempFile.Ref, cancellationToken);

						await _localDataRepository.MoveToDocumentAttachmentLayerSnapshotFolderAsync(documentId, snapshotId, page, layerType, tempFile.Ref, cancellationToken);
						// Detaches after the move so the temporary-file wrapper no longer treats
						// the moved file as its own.
						tempFile.Detach();

						return objectDataSet;
					});
				}
			}, cancellationToken);
		}
		
		#endregion

		#region Thumbnail

		private async Task RunDocumentThumbnailUpdaterAsync(CancellationToken cancellationToken)
		{
			while (!cancellationToken.IsCancellationRequested)
			{
				var ticket = await _documentThumbnailUpdateKeyedQueue.TryDequeueAsync(cancellationToken);
				// A null ticket just loops back, so cancellation is checked again.
				if (ticket == null) continue;

				try
				{
					switch (ticket.Key.LayerType)
					{
						case DocumentAttachmentLayerType.ExtensionLayer:
						{
							// Other layer types match no case and are dropped without requeueing.
							await UpdateDocumentThumbnailAsync(ticket.Key.Document, ticket.Key.Page, cancellationToken, new Progress<AmountOfDataTransferred>());
							break;
						}
						case DocumentAttachmentLayerType.AnnotationLayer:
						{
							await UpdateDocumentAnnotationThumbnailAsync(ticket.Key.Document, ticket.Key.Page, cancellationToken, new Progress<AmountOfDataTransferred>());
							break;
						}
					}

					// A successful ticket is not requeued; only failures fall through to the retry
					// code below.
					continue;
				}
				catch (OperationCanceledException)
				{
					// 何かの都合で中断されたとき
					throw;
				}
				catch (Exception exception)
				{
					// なにがしかのエラー

					if (ticket.Tag > 1)
					{
						// 規定の回数をリトライしても失敗したら例外処理サービスに任せる
						_exceptionHandlingService.HandleException(exception);
						// A ticket whose Tag exceeds 1 is handed off and dropped. For example, a
						// ticket that fails at Tag 1 is logged, becomes 2 and is requeued; if it
						// fails again, it ends here.
						continue;
					}
					else
					{
						Log.Error(exception);
					}
				}

				ticket.Tag++;
				await _documentThumbnailUpdateKeyedQueue.EnqueueAsync(ticket, cancellationToken);
			}
		}
		
		#endregion
	}
}
