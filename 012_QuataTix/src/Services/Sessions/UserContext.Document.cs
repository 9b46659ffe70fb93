using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Documents;
using QuataTix.Models.Submissions;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using Windows.Storage;

#pragma warning disable 1591

namespace QuataTix.Services.Sessions
{
	public sealed partial class UserContext : DravoNia.Foundation.IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
	{
		#region IAssetResolver

		/// <summary>
		/// Downloads one annotation thumbnail frame into tempFile, from the direct link when one is
		/// given, else from the server, and caches it; a server that has none gets a "none" row and
		/// null is returned.
		/// </summary>
		private async Task<StorageFile> DownloadDocumentAnnotationThumbnailAsync(SubmittedDocumentInfo document,
			ThumbnailSize size, uint frameIndex, string directUrl, TemporaryFile tempFile, string thumbnailExtension,
			IProgressSemaphoreToken<AmountOfDataTransferred> syncToken, CancellationToken cancellationToken)
		{
			using (var response = directUrl != null
				? await this._remoteClientService.DirectDownloadAsync(directUrl, tempFile.Ref, cancellationToken, syncToken.Progress)
				: await this._remoteClientService.TryDownloadDocumentAnnotationThumbnailAsync(this._signedInUser, document.Document.RemoteId, size, frameIndex, tempFile.Ref, cancellationToken, syncToken.Progress))
			using (var handle = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
			using (var transaction = await handle.BeginTransactionAsync())
			{
				// The document row is ensured first in the same transaction so the thumbnail row
				// always has a parent.
				await this.EnsureLocalDocumentAsync(handle.Connection, document.Document);
				if (response == null)
				{
					await this.EnsureLocalDocumentAnnotationThumbnailAsync(handle.Connection, document.Document, size, frameIndex, String.Empty, 0, true);
					await transaction.CommitAsync();
					return null;
				}

				string extension;
				if (HttpAccessExtension.TryGetExtensionFromContentDisposition(response.Headers, out extension))
				{
					thumbnailExtension = extension;
				}
				// Without a generation in Content-Disposition, a direct link's file carries the
				// link's generation, and a server file zero.
				long documentGeneration;
				if (!TryGetDocumentGenerationFromContentDisposition(response.Headers, out documentGeneration))
				{
					documentGeneration = directUrl != null ? document.DirectAnnoThumbnailUrls.Generation : 0;
				}

				await this.EnsureLocalDocumentAnnotationThumbnailAsync(handle.Connection, document.Document, size, frameIndex, thumbnailExtension, documentGeneration, false);
				await this._localDataRepository.OverwriteAnnotationThumbnailFileToTemporaryFileAsync(document.Document, tempFile.Ref, thumbnailExtension, size, frameIndex, cancellationToken);
				await transaction.CommitAsync();
				// Detached after the commit, so disposal leaves the cached file in place.
				return tempFile.Detach();
			}
		}

		#endregion
	}
}
