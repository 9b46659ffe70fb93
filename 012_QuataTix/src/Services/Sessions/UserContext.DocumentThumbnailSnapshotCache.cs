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
