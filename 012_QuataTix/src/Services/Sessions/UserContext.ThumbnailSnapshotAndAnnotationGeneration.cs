/*
 * Fetches snapshot thumbnails and annotation thumbnail generation numbers from the remote service
 * for the signed-in user. A thumbnail download runs inside RunDownloadAsync and waits for a
 * per-frame semaphore before it starts. It then streams into a user temporary file and records the
 * document and thumbnail in the local database under one locked connection and transaction. The
 * generation lookup turns failures into null, but it lets cancellation propagate.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using QuataTix.Models;
using QuataTix.Models.Documents;
using QuataTix.Models.Local.Entities;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using Unity;
using Windows.Foundation;
using Windows.Storage;
using Windows.UI.Xaml.Media;
using Windows.Graphics.Display;
using Windows.Graphics.Imaging;
using Windows.UI.Popups;
using Windows.Storage.Search;
using Windows.UI.Xaml.Media.Imaging;
using QuataTix.Exceptions;
using Windows.Data.Json;
using DravoNia.UI;
using DravoNia.Foundation;
using DravoNia.Logging;
using Windows.Networking.Connectivity;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        /// <summary>
        /// Downloads one frame of a snapshot thumbnail and registers it locally, returning the
        /// temporary file that holds it.
        /// </summary>
        public async Task<StorageFile> GetThumbnailStorageFileAsync(QuataTix.Models.Documents.Document document, long snapshotId, ThumbnailSize size, uint frameIndex, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            return
                (await RunDownloadAsync<StorageFile>(async () =>
                {
                    // Calls for the same snapshot frame share one token, so this waits for the
                    // slot and reports progress through the token.
                    using (var syncToken = _documentSnapshotThumbnailDownloadSyncContext.GetToken(new ThumbnailSnapshotKey(document.LocalId, snapshotId, size, frameIndex), downloadProgress))
                    using (await ConcurrentRestrictor.WaitAsync(syncToken.Semaphore, cancellationToken))
                    {
                        // This is still null when the temporary file is created, because it is set
                        // only after the response headers arrive, inside the callback that already
                        // needs the file.
                        string thumbnailExtension = null;
                        return await Awaitables.Using(() => CreateUserTemporaryFileAsync(thumbnailExtension, cancellationToken)).ProcessAsync(async tempFile =>
                        {
                            // tempFile.Ref is passed as the download target, and the response
                            // stays open while the connection lock and transaction are held.
                            using (var response = await _remoteClientService.DownloadDocumentThumbnailSnapshotAsync(_signedInUser, document.RemoteId, snapshotId, size, frameIndex, tempFile.Ref, cancellationToken, syncToken.Progress))
                            using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                            using (var transaction = await connection.BeginTransactionAsync())
                            {
                                string documentExtension;
                                // If Content-Disposition yields no extension, thumbnailExtension
                                // stays null and null is passed to the record and file steps
                                // below.
                                if(HttpAccessExtension.TryGetExtensionFromContentDisposition(response.Headers, out documentExtension))
                                {
                                    thumbnailExtension = documentExtension;
                                }
                                // The document row is ensured before the thumbnail row that
                                // belongs to it, and both happen in the same transaction as the
                                // file overwrite.
                                await EnsureLocalDocumentAsync(connection.Connection, document);
                                await EnsureLocalDocumentSnapshotThumbnailAsync(connection.Connection, document, size, frameIndex, thumbnailExtension, snapshotId);
                                await _localDataRepository.OverwriteThumbnailFileFileToSnapshotTemporaryFileAsync(document, snapshotId, tempFile.Ref, thumbnailExtension, size, frameIndex, cancellationToken);
                                // If any step above throws, the transaction is disposed without
                                // this commit, so none of the database changes are committed.
                                await transaction.CommitAsync();
                                // Detach takes the file out of the Using wrapper so it can be
                                // returned to the caller rather than left to the wrapper.
                                return tempFile.Detach();
                            }
                        });
                    }
                }, cancellationToken));
        }

        /// <summary>
        /// Callers cannot tell a failed request from a null result returned by the remote service.
        /// </summary>
        public async Task<long?> TryGetDocumentAnnotationThumbnailGenerationAsync(long documentId, ThumbnailSize thumbnailSize, uint index, CancellationToken cancellationToken)
        {
            try
            {
                var result = await _remoteClientService.GetDocumentAnnotationThumbnailGenerationAsync(_signedInUser, documentId, thumbnailSize, index, cancellationToken);
                return result;
            }
            catch(OperationCanceledException)
            {
                // Cancellation is rethrown so callers still see it instead of null, and this
                // clause must stay ahead of the general catch.
                throw;
            }
            catch (Exception warn)
            {
                // Every other exception is logged as a warning, and the lookup then returns null.
                Log.Warn(warn);
                return null;
            }
        }
    }
}
