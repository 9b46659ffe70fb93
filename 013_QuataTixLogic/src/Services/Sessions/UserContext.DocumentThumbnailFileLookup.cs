/*
 * Returns a local file holding the thumbnail for one frame of a document at a given size. A cached
 * copy is reused when its stored generation matches the remote generation; otherwise a fresh copy
 * is downloaded into a temporary file. Calls for the same document, size and frame share a token
 * whose semaphore runs them one at a time. The database connection is locked only while the cached
 * record is checked and is released before any download starts.
 */
using DravoNia.Foundation;
using DravoNiaDX.Imaging;
using QuataTix.Logic.Controls;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.ViewModels.Auth;
using DravoNiaPdf.Data;
using System;
using System.IO.Compression;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using SQLite;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable
    {
        public async Task<Windows.Storage.StorageFile> TryGetDocumentThumbnailFilAsync(
            Document document,
            int size,
            int frameIndex,
            IProgress<AmountOfDataTransferred> downloadProgress,
            CancellationToken cancellationToken)
        {
            // Waiting on the per-key semaphore stops two calls for the same thumbnail from
            // checking the cache and downloading at the same time.
            using (var token = this._documentThumbnailDownloadSyncContext.GetToken(new ThumbnailKey(document.LocalId, size, frameIndex), downloadProgress))
            using (await ConcurrentRestrictor.WaitAsync(token.Semaphore, cancellationToken))
            {
                var generation = await this.TryGetDocumentThumbnailGenerationAsync(document.RemoteId, size, frameIndex, cancellationToken);
                using (var connection = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
                {
                    var entity = await connection.Connection.FindAsync<LocalDocumentThumbnail>(entry => entry.LocalDocumentId == document.LocalId && entry.FrameIndex == frameIndex && (int)entry.ThumbnailSize == (int)size);
                    // If the cached generation is 3, a remote value of 3 or null reuses the cache,
                    // while a remote value of 4 skips to the download.
                    if (entity != null && (!generation.HasValue || generation.Value == entity.Generation))
                    {
                        var file = await this._localDataRepository.TryGetDocumentThumbnailFileAsync(document, entity.Extension, size, frameIndex, cancellationToken);
                        if (file != null)
                        {
                            using (var transaction = await connection.BeginTransactionAsync())
                            {
                                // This makes sure the document has a local record before the
                                // cached file is returned.
                                await this.EnsureLocalDocumentAsync(connection.Connection, document);
                                await transaction.CommitAsync();
                            }
                            return file;
                        }
                        using (var transaction = await connection.BeginTransactionAsync())
                        {
                            // When the record exists but its file does not, the stale record is
                            // deleted so that the download path can record the new copy.
                            await connection.Connection.DeleteAsync<LocalDocumentThumbnail>(entity.LocalId);
                            await transaction.CommitAsync();
                        }
                    }
                }
                var thumbnailExtension = string.Empty;
                // The temporary file is passed to the download together with the token, so the
                // registered progress reporter stays tied to this key.
                return await Awaitables.Using(async () =>
                {
                    return await this._localDataRepository.CreateUserTemporaryFileAsync(thumbnailExtension, cancellationToken);
                })
                .ProcessAsync(tempFile => this.DownloadDocumentThumbnailAsync(document, size, frameIndex, token, thumbnailExtension, tempFile, cancellationToken));
            }
        }
    }
}
