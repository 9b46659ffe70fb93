using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Series;
using DravoNia.UI;
using DravoNiaDX;
using QuataTix.Models.Documents;
using QuataTix.Models.Local.Entities;
using QuataTix.Services.Local;
using DravoNiaPdf;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel.Core;
using Windows.Data.Xml.Dom;
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        /// <summary>
        /// Returns the cached thumbnail when both its database record and its file exist. Otherwise
        /// it downloads the thumbnail into a temporary file and records it.
        /// </summary>
        async Task<StorageFile> IDocumentResolver.TryGetDocumentSnapshotThumbnailSourceFileCacheAsync(Document document, long snapshotId, ThumbnailSize size, uint frameIndex, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            // One semaphore per document, snapshot, size and frame key, so concurrent requests for
            // the same thumbnail wait here and only the first downloads it.
            using (var syncToken = this._documentSnapshotThumbnailDownloadSyncContext.GetToken(new ThumbnailSnapshotKey(document.LocalId, snapshotId, size, frameIndex), downloadProgress, null))
            using (await ((ISemaphoreToken)syncToken).Semaphore.WaitAsync(cancellationToken))
            {
                // Checked again under the semaphore, so a waiter that got in after another request
                // finished finds the cached file and skips a second download.
                var file = await this.TryGetDocumentThumbnailSnapshotFileCacheAsync(document, snapshotId, size, frameIndex, cancellationToken);
                if (file != null) return file;
                string thumbnailExtension = string.Empty;
                return await Awaitables.Using(async () =>
                {
                    return await this._localDataRepository.CreateUserTemporaryFileAsync(thumbnailExtension, cancellationToken);
                })
                .ProcessAsync(async tempFile =>
                {
                    // The download runs while the connection lock and the transaction are held. If
                    // the download throws or is cancelled, the commit is never reached and no
                    // record is written.
                    using (var db = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
                    using (var tran = await db.BeginTransactionAsync())
                    {
                        // Ensures the local document row exists in the same transaction that
                        // writes the thumbnail record.
                        await this.EnsureLocalDocumentAsync(db.Connection, document);

                        var rsp = await this._apiService.DownloadLargestDocumentSnapshotThumbnailAsync(document.RemotePath == null, document.RemoteDocumentId, snapshotId, tempFile.File.Path, downloadProgress, cancellationToken);

                        LocalDocumentSnapshotThumbnail localEntry;

                        localEntry = new LocalDocumentSnapshotThumbnail
                        {
                            LocalDocumentId = document.LocalId,
                            SnapshotId = snapshotId,
                            ThumbnailSize = size,
                            FrameIndex = (int)frameIndex,
                            Extension = thumbnailExtension ?? rsp.Extension,
                            UpdatedOn = DateTimeOffset.Now,
                        };
                        // Replace rather than insert, so a leftover record for the same thumbnail
                        // does not cause a duplicate.
                        await db.Connection.ReplaceAsync(localEntry);
                        await tran.CommitAsync();
                        return rsp.File;
                    }
                });
            }
        }

        /// <summary>
        /// Returns null when there is no record, or when the record's file is gone. In the second
        /// case the stale record is deleted, so the next call downloads the thumbnail again.
        /// </summary>
        private async Task<StorageFile> TryGetDocumentThumbnailSnapshotFileCacheAsync(Document document, long snapshotId, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
        {
            using (var db = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                // All four key parts must match. A different size or frame of the same snapshot
                // counts as a separate entry.
                var entry = await db.Connection.FindAsync<LocalDocumentSnapshotThumbnail>(x => x.LocalDocumentId == document.LocalId && x.SnapshotId == snapshotId && x.FrameIndex == (int)frameIndex && x.ThumbnailSize == size);
                if (entry == null)
                {
                    return null;
                }

                // The stored extension is part of how the cached file is located.
                var file = await this._localDataRepository.TryGetServerTemporaryThumbnailFileAsync(document, snapshotId, entry.Extension, frameIndex, size, cancellationToken);
                if (file == null)
                {
                    using (var tran = await db.BeginTransactionAsync())
                    {
                        await db.Connection.DeleteAsync<LocalDocumentSnapshotThumbnail>(entry.LocalId);
                        await tran.CommitAsync();
                    }
                    return null;
                }

                // A cache hit also ensures the local document row exists.
                using (var tran = await db.BeginTransactionAsync())
                {
                    await this.EnsureLocalDocumentAsync(db.Connection, document);
                    await tran.CommitAsync();
                }
                return file;
            }
        }
    }
}
