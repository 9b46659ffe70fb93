/*
 * Downloads a document thumbnail into a temporary file. Then, under a locked database connection
 * and one transaction, it records the document and the thumbnail with the extension and generation
 * read from the response headers, and moves the file into the thumbnail folder before committing.
 * Immutable thumbnails take a separate path.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Submissions;
using QuataTix.Logic.Configurations;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Remote;
using Windows.Storage;

namespace QuataTix.Logic.Services.Sessions
{
	public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
	{
		public async Task<StorageFile> GetDocumentThumbnailFileAsync(Models.Documents.Document document, ThumbnailSize size, uint frameIndex, bool isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			// Immutable thumbnails skip the download, database and move steps below.
			if (isImmutable) return await this.GetImmutableDocumentThumbnailFileAsync(document, size, frameIndex, cancellationToken, downloadProgress);

			return await RunDownloadAsync(async syncToken =>
			{
				using (var tempFile = new TemporaryFile())
				using (var response = await _remoteClientService.DownloadDocumentThumbnailAsync(_signedInUser, document.RemoteId, size, frameIndex, tempFile.Ref, cancellationToken, syncToken.Progress))
				{
					string thumbnailExtension;
					// The extension is taken from this response only; the instance copy is updated
					// when the response carries one.
					if (response.Headers.TryGetExtensionFromContentDisposition(out thumbnailExtension)) this.thumbnailExtension = thumbnailExtension;

					long generation;
					// Without a generation in the headers, the thumbnail is recorded with
					// generation 0.
					if (!TryGetDocumentGenerationFromContentDisposition(response.Headers, out generation)) generation = 0;

					using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
					using (var transaction = await connection.BeginTransactionAsync())
					{
						// Both records are written in the same transaction, so they commit
						// together or not at all.
						await EnsureLocalDocumentAsync(connection.Connection, document);

						await EnsureLocalDocumentThumbnailAsync(
							connection.Connection,
							document,
							size,
							frameIndex,
							thumbnailExtension,
							generation);

						// データベース内でドキュメントのサムネイルの存在を更新したうえでファイルを移動する
						await _localDataRepository.MoveToDocumentThumbnailFolderAsync(document, tempFile.Ref, thumbnailExtension, size, frameIndex, cancellationToken);

						// Commit follows the move, so an exception from the move leaves both
						// records uncommitted.
						await transaction.CommitAsync();

						// Reached only when every earlier step has succeeded; the detached file is
						// the method's result.
						return tempFile.Detach();
					}
				}
			},
			cancellationToken);
		}
	}
}
