/*
 * Downloads one annotation thumbnail, chosen by document, size and frame index, and records it in
 * the local database. The public method sends immutable requests to a separate lookup. Mutable
 * requests run through RunDownloadAsync under the shared sync semaphore, with a new temporary
 * file. When the server gives no response, a row with an empty extension, generation 0 and a true
 * flag is committed and null is returned. Otherwise the extension and generation come from the
 * response headers, and the row write and the file move share one transaction.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Series.API;
using DravoNia.UI;
using QuataTix.API;
using QuataTix.Logic.Application;
using QuataTix.Logic.Models.Account;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Submissions;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Remote;

namespace QuataTix.Logic.Services.Sessions {
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher {
        /// <summary>
        /// The caller owns tempFile and syncToken and disposes them. Download progress goes to
        /// syncToken.Progress.
        /// </summary>
        async Task<StorageFile> TryDownloadDocumentAnnotationThumbnailFileAsync(Document document, ThumbnailSize size, uint frameIndex, TemporaryFile tempFile, CancellationToken cancellationToken, IProgressSemaphoreToken<AmountOfDataTransferred> syncToken) {
            string newExtension;
            using (IResponseInformation response = await _remoteClientService.TryDownloadDocumentAnnotationThumbnailAsync(_signedInUser, document.RemoteId, size, frameIndex, tempFile.Ref, cancellationToken, syncToken.Progress)) {
                if (response == null) {
                    // A missing response is still recorded locally, so the document row and a
                    // thumbnail row flagged true are committed before null is returned.
                    using (SQLiteConnectionHandle db = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                    using (SQLiteTransaction t = await db.BeginTransactionAsync()) {
                        await EnsureLocalDocumentAsync(db.Connection, document);
                        await EnsureLocalDocumentAnnotationThumbnailAsync(db.Connection, document, size, frameIndex, string.Empty, 0L, true);
                        await t.CommitAsync();
                    }
                    return null;
                }
                // A reply without an extension is stored with an empty extension.
                if (response.Headers.TryGetExtensionFromContentDisposition(out newExtension)) {
                    // The shared thumbnailExtension field changes only when the header yields an
                    // extension. Otherwise it keeps its earlier value.
                    this.thumbnailExtension = newExtension;
                } else {
                    newExtension = string.Empty;
                }
                long generation;
                // A header without a generation is recorded as generation 0.
                if (!TryGetDocumentGenerationFromContentDisposition(response.Headers, out generation))
                    generation = 0L;

                // The commit comes only after the file move, so if the move throws, neither row
                // written here is committed.
                using (SQLiteConnectionHandle db = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                using (SQLiteTransaction t = await db.BeginTransactionAsync()) {
                    await EnsureLocalDocumentAsync(db.Connection, document);
                    await EnsureLocalDocumentAnnotationThumbnailAsync(db.Connection, document, size, frameIndex, newExtension, generation, false);
                    await _localDataRepository.MoveToDocumentAnnotationThumbnailFolderAsync(document, tempFile.Ref, newExtension, size, frameIndex, cancellationToken);
                    await t.CommitAsync();

                    // The file is detached after the commit and returned to the caller.
                    return tempFile.Detach();
                }
            }
        }

        public async Task<StorageFile> DownloadDocumentAnnotationThumbnailFileAsync(Document document, ThumbnailSize size, uint frameIndex, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken, bool isImmutable) {
            if (isImmutable) {
                // The immutable path neither waits on the sync semaphore nor creates a temporary
                // file here.
                return await TryGetImmutableDocumentAnnotationThumbnailFileAsync(document, size, frameIndex, cancellationToken, downloadProgress);
            } else {
                return await RunDownloadAsync(async delegate {
                    // The semaphore token and temporary file stay held until the download and the
                    // database work finish, and they are disposed in reverse order.
                    using (IProgressSemaphoreToken<AmountOfDataTransferred> syncToken = await _syncSemaphore.WaitAsync(downloadProgress))
                    using (TemporaryFile tempFile = CreateTemporaryFile()) {
                        return await TryDownloadDocumentAnnotationThumbnailFileAsync(document, size, frameIndex, tempFile, cancellationToken, syncToken);
                    }
                }, cancellationToken);
            }
        }
    }
}
