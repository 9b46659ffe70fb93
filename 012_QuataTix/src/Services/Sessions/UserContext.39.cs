using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Models.Documents;
using QuataTix.Models.Local.Entities;
using QuataTix.Services.Local;
using Windows.Storage;

namespace QuataTix.Services.Sessions
{
    /// <summary>
    /// User context object for maintaining user login state.
    /// </summary>
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        #region IUserContext members

        async Task<StorageFile> IResourceResolver.TryGetDocumentThumbnailFileAsync(Document document, int size, int frameIndex, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            // Requests are keyed by local document id, size and frame index, so only concurrent
            // requests for the same thumbnail wait on one another.
            using (var syncToken = this._documentThumbnailDownloadSyncContext.GetToken(new ThumbnailKey(document.LocalId, size, frameIndex), progress: downloadProgress))
            using (await ConcurrentRestrictor.WaitAsync(((ISemaphoreToken)syncToken).Semaphore, cancellationToken))
            {
                // The generation is read before the database connection is locked, so the
                // connection is not held during that lookup.
                var generation = await this.TryGetDocumentThumbnailGenerationAsync(document.RemoteId, size, frameIndex, cancellationToken);

                SQLiteConnectionHandle connection = null;
                LocalDocumentThumbnail link = null;

                try
                {
                    connection = await this._localDatabaseService.LockConnectionAsync(cancellationToken);
                    link = await connection.Connection.FindAsync<LocalDocumentThumbnail>(entry => (entry.LocalDocumentId == document.LocalId && entry.FrameIndex == frameIndex && entry.ThumbnailSize == size));

                    // The cached copy is reused only when a record exists and either no remote
                    // generation was obtained (null) or it matches the stored one. Otherwise the
                    // code falls through to fetch a fresh copy.
                    if (link != null && (generation == null || generation.Value == link.Generation))
                    {
                        var file = await this._localDataRepository.TryGetDocumentThumbnailFileAsync(document, link.Extension, size, frameIndex, cancellationToken);
                        if (file != null)
                        {
                            // On a hit, the local document record is ensured inside a transaction
                            // before the cached file is returned.
                            using (var transaction = await connection.BeginTransactionAsync())
                            {
                                await this.EnsureLocalDocumentAsync(connection.Connection, document);
                                await transaction.CommitAsync();
                            }
                            return file;
                        }
                        // A record whose file no longer exists is deleted so later requests do not
                        // match it again.
                        using (var transaction = await connection.BeginTransactionAsync())
                        {
                            await connection.Connection.DeleteAsync<LocalDocumentThumbnail>(link.LocalId);
                            await transaction.CommitAsync();
                        }
                        link = null;
                    }
                }
                finally
                {
                    // The connection is released on every path, including cancellation and
                    // failure, before any temporary file is created.
                    if (connection != null)
                    {
                        connection.Dispose();
                    }
                }

                var thumbnailExtension = (string.Empty);

                return await DravoNia.Foundation.Awaitables.Using(
                    async () =>
                    {
                        return await this._localDataRepository.CreateUserTemporaryFileAsync(thumbnailExtension, cancellationToken);
                    }
                ).ProcessAsync<StorageFile>(
                    async tempFile =>
                    {
                        return (null);
                    }
                );
            }
        }

        #endregion
    }
}
