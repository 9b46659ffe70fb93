using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Documents;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using Windows.Storage;

#pragma warning disable 1591

namespace QuataTix.Services.Sessions
{
	public sealed partial class UserContext : DravoNia.Foundation.IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
	{
		#region IAssetResolver


		private async Task<StorageFile> DownloadDocumentAnnotationThumbnailAsync(Document document,
			ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken,
			IProgress<AmountOfDataTransferred> downloadProgress = null)
		{
			var syncToken = this.SyncObject.GetSyncToken(new CriticalizeTaskContext("DocumentAnnotationThumbnail download : " + document.NativePath, "DocumentAnnotationThumbnail download", TaskCategory.Unspecified));

			// Stays null when Content-Disposition gives no extension, and is stored and passed on
			// as null.
			string thumbnailExtension = null;

			using (var tempFile = new TemporaryFile(cancellationToken))
			using (var response = await this._remoteClientService.TryDownloadDocumentAnnotationThumbnailAsync(this._signedInUser, document.RemoteId, size, frameIndex,
				tempFile.Ref, cancellationToken, syncToken.Progress))
			{
				// A null response means the server has no thumbnail for this frame, so a "none"
				// row is stored with an empty extension and generation zero.
				if (response == null)
				{
					using (var handle = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
					using (var transaction = await handle.BeginTransactionAsync())
					{
						// The document row is ensured first in the same transaction so the
						// thumbnail row always has a parent.
						await this.EnsureLocalDocumentAsync(handle.Connection, document);

						await this.EnsureLocalDocumentAnnotationThumbnailAsync(handle.Connection, document, size, frameIndex, String.Empty, 0, true);

						await transaction.CommitAsync();
					}

					return null;
				}

				string extension;
				if (response.Headers.TryGetExtensionFromContentDisposition(out extension))
				{
					thumbnailExtension = extension;
				}

				long documentGeneration;
				// A missing generation in Content-Disposition is recorded as zero, not treated as
				// a failure.
				if (!TryGetDocumentGenerationFromContentDisposition(response.Headers, out documentGeneration))
				{
					documentGeneration = 0;
				}

				{
					using (var handle = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
					using (var transaction = await handle.BeginTransactionAsync())
					{
						await this.EnsureLocalDocumentAsync(handle.Connection, document);

						await this.EnsureLocalDocumentAnnotationThumbnailAsync(handle.Connection, document, size,
							frameIndex, thumbnailExtension, documentGeneration, false);

						// The file move sits inside the transaction, so if it throws, the
						// thumbnail row is never committed.
						await this._localDataRepository.OverwriteAnnotationThumbnailFileToTemporaryFileAsync(
							document,
							tempFile.Ref, thumbnailExtension, size,	frameIndex, cancellationToken);

						await transaction.CommitAsync();

						// Detach runs only after the commit, so the TemporaryFile no longer owns
						// the file and does not delete it on dispose.
						return tempFile.Detach();
					}
				}
			}
		}

		#endregion
	}
}
