/*
 * Downloads one thumbnail of a submitted document into a user temporary file, records the document
 * and the thumbnail in the local database inside one transaction, moves the file into the
 * thumbnail folder and returns the file. DownloadAsync requests by remote document id through
 * RunDownloadAsync and reads the generation from the response headers. DirectDownloadAsync fetches
 * a given URL and takes the generation from the document's direct thumbnail URLs. Both keep the
 * connection lock through the database writes and the move, and commit only after the move
 * returns.
 */
using DravoNia;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Cards.Imaging;
using QuataTix.Logic.Models.Submissions;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Remote;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;

namespace QuataTix.Logic.Services.Sessions
{
	public sealed partial class UserContext : DravoNia.Foundation.IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
	{
		/// <summary>
		/// The caller owns syncToken and only its Progress is used here; the generation is taken
		/// from document.DirectThumbnailUrls.Generation, not from the response.
		/// </summary>
		private async Task<Windows.Storage.StorageFile> DirectDownloadAsync(string directUrl, IProgressSemaphoreToken<AmountOfDataTransferred> syncToken, SubmittedDocumentInfo document, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
		{
			// The temporary file exists before the request so the body is written straight into
			// it; if any later step throws, this using disposes it before Detach is reached.
			using (var tempFile = await _localDataRepository.CreateUserTemporaryFileAsync(null, cancellationToken))
			{
				// Stays null when the headers give no extension, and that null is passed to both
				// the database write and the move.
				string thumbnailExtension = null;

				using (var response = await _remoteClientService.DirectDownloadAsync(directUrl, tempFile.Ref, cancellationToken, syncToken.Progress))
				{
					// リクエストのヘッダーにcontent-dispositionが含まれていたらローカル上のファイルの拡張子をそれにすることができる。
					string decodedFileName;
					if (Remote.HttpAccessExtension.TryGetExtensionFromContentDisposition(response.Headers, out decodedFileName))
					{
						thumbnailExtension = decodedFileName;
					}

					using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken)) // ローカルのDBに接続する。Disposeしたら接続を閉じる。トランザクション Commit 前提
					{
						using (var transaction = await connection.BeginTransactionAsync()) // 転ばぬ先の杖。つまづいたら杖で叩いて元に戻す。 Commit する前提。
						{
							// The document row is ensured before its thumbnail row, both on the
							// locked connection inside the open transaction.
							await EnsureLocalDocumentAsync(connection.Connection, document.Document);
							await EnsureLocalDocumentThumbnailAsync(connection.Connection, document.Document, size, frameIndex, thumbnailExtension, document.DirectThumbnailUrls.Generation);

							// The move runs before the commit, so an exception here skips
							// CommitAsync and the rows written above are not committed.
							var result = await _localDataRepository.MoveToDocumentThumbnailFolderAsync(document.Document, tempFile.Ref, thumbnailExtension, size, frameIndex, cancellationToken);

							await transaction.CommitAsync();

							return tempFile.Detach(); // 実ファイルの移動に成功したら、ローカルDBへのアクセスも成功したということ。
						}
					}
				}
			}
		}

		public async Task<Windows.Storage.StorageFile> DownloadAsync(QuataTix.Logic.Models.Submissions.SubmittedDocumentInfo document, ThumbnailSize size, uint frameIndex, System.IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
		{
			return await RunDownloadAsync(
				async () =>
				{
					// Each call makes a fresh token that starts from an empty
					// AmountOfDataTransferred, and its Progress is reported by the remote request
					// below.
					var syncToken = _transferSemaphore.CreateProgressToken(new AmountOfDataTransferred());
					using (var tempFile = await _localDataRepository.CreateUserTemporaryFileAsync(null, cancellationToken))
					{
						string thumbnailExtension = null;
						// The thumbnail is requested for the signed-in user by the document's
						// remote id, size and frame index.
						using (var response = await _remoteClientService.DownloadDocumentThumbnailAsync(_signedInUser, document.Document.RemoteId, size, frameIndex, tempFile.Ref, cancellationToken, syncToken.Progress))
						{
							// リクエストのヘッダーにcontent-dispositionが含まれていたらローカル上のファイルの拡張子をそれにすることができる。
							string decodedFileName;
							if (Remote.HttpAccessExtension.TryGetExtensionFromContentDisposition(response.Headers, out decodedFileName))
							{
								thumbnailExtension = decodedFileName;
							}

							long dancedGeneration;
							// A response without a readable generation records the thumbnail with
							// generation 0.
							if (!TryGetDocumentGenerationFromContentDisposition(response.Headers, out dancedGeneration))
							{
								// 世代が取れんかった。
								dancedGeneration = 0;
							}

							using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken)) // ローカルのDBに接続する。Disposeしたら接続を閉じる。トランザクション Commit 前提
							{
								using (var transaction = await connection.BeginTransactionAsync()) // 転ばぬ先の杖。つまづいたら杖で叩いて元に戻す。 Commit する前提。
								{
									await EnsureLocalDocumentAsync(connection.Connection, document.Document);
									await EnsureLocalDocumentThumbnailAsync(connection.Connection, document.Document, size, frameIndex, thumbnailExtension, dancedGeneration);

									var result = await _localDataRepository.MoveToDocumentThumbnailFolderAsync(document.Document, tempFile.Ref, thumbnailExtension, size, frameIndex, cancellationToken);

									await transaction.CommitAsync();

									// The detached file leaves the lambda and is returned from
									// DownloadAsync through RunDownloadAsync.
									return tempFile.Detach(); // 実ファイルの移動に成功したら、ローカルDBへのアクセスも成功したということ。
								}
							}
						}
					}
				},
				cancellationToken);
		}
	}
}
