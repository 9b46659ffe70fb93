/*
 * Downloads the annotation thumbnail for one frame of a document at a given size into a temporary
 * file, and records the outcome in the local database. All of the work runs inside
 * RunDownloadAsync while holding the _gate semaphore. If the server gives no response, a thumbnail
 * entry is still written, with an empty extension, generation zero and the last flag true. If a
 * response arrives, the extension and document generation are read from its headers, the file is
 * moved into the thumbnail folder, and the database changes are committed in one transaction.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.UI;
using QuataTix.Logic.Services.Assets;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Services.RemoteStorage;
using Windows.Graphics.Imaging;
using Windows.Storage;

namespace QuataTix.Logic.Services.Sessions
{
    /// <summary>
    /// サインイン後のコンテキスト機能を提供する実装ヘルパー クラスです。
    /// </summary>
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        /// <summary>
        /// Returns null when the gate cannot be taken or the server returns no response; otherwise
        /// it returns the downloaded temporary file.
        /// </summary>
        public async Task<StorageFile> TryDownloadDocumentAnnotationThumbnailAsync(Document document, ThumbnailSize size, uint frameIndex, IProgress<AmountOfDataTransferred> downloadProgress = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return await RunDownloadAsync(async () =>
            {
                Argument.MustNotBeNull(document, nameof(document));

                // TryLockSemaphoreAsync yields null when the lock is unavailable, and the method
                // then returns before touching the network or the database.
                using (var syncToken = await _gate.TryLockSemaphoreAsync().ContinueOnAnyThread())
                {
                    if (syncToken == null)
                    {
                        return null;
                    }

                    string thumbnailExtension = null;

                    // The temporary file is created before the request because the remote client
                    // writes the body into tempFile.Ref.
                    var tempFile = this.CreateTemporaryFile();

                    using (var response = await _remoteClientService.TryDownloadDocumentAnnotationThumbnailAsync(_signedInUser, document.RemoteId, size, frameIndex, tempFile.Ref, cancellationToken, syncToken.Progress))
                    {
                        if (response == null)
                        {
                            // A missing response is still recorded locally in its own transaction
                            // before null is returned.
                            using (var localSession = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                            using (var transaction = await localSession.BeginTransactionAsync())
                            {
                                // The document entry is ensured before its thumbnail entry, inside
                                // the same transaction.
                                await this.EnsureLocalDocumentAsync(localSession.Connection, document);

                                await this.EnsureLocalDocumentAnnotationThumbnailAsync(localSession.Connection, document, size, frameIndex, string.Empty, 0L, true);

                                await transaction.CommitAsync();
                            }

                            return null;
                        }
                        else
                        {
                            string extension;

                            // When the header carries no extension, thumbnailExtension stays null.
                            if (response.Headers.TryGetExtensionFromContentDisposition(out extension))
                            {
                                thumbnailExtension = extension;
                            }

                            long documentGeneration;

                            // A missing or unparsable generation falls back to 0.
                            if (!TryGetDocumentGenerationFromContentDisposition(response.Headers, out documentGeneration))
                            {
                                documentGeneration = 0L;
                            }

                            using (var localSession = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                            using (var transaction = await localSession.BeginTransactionAsync())
                            {
                                await this.EnsureLocalDocumentAsync(localSession.Connection, document);

                                await this.EnsureLocalDocumentAnnotationThumbnailAsync(localSession.Connection, document, size, frameIndex, thumbnailExtension, documentGeneration, false);

                                // The file move happens before the commit, so if the move throws,
                                // CommitAsync is never reached.
                                await _localDataRepository.MoveToDocumentAnnotationThumbnailFolderAsync(document, tempFile.Ref, thumbnailExtension, size, frameIndex, cancellationToken);
                                await transaction.CommitAsync();

                                return tempFile.Detach();
                            }
                        }
                    }
                }
            }, cancellationToken);
        }
    }
}
