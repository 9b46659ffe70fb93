namespace QuataTix.Services.Sessions
{
    using System;
    using IAsyncDisposable = DravoNia.Foundation.IAsyncDisposable;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Threading.Tasks;
    using DravoNia.Foundation;
    using DravoNia.UI;
    using QuataTix.Models;
    using QuataTix.Models.Assets;
    using QuataTix.Models.Documents;
    using QuataTix.Models.Local.Entities;
    using QuataTix.Services.Local;
    using QuataTix.Services.Remote;
    using SQLite;
    using Windows.Storage;
    using Windows.Storage.Streams;

    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken,
        IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        #region IAssetResolver Implementation

        async Task<StorageFile?> IAssetResolver.TryGetAssetFileAsync(
            Asset asset, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            Task<TemporaryFile> CreateTemporaryFile() => _temporaryFileManager.CreateEmptyFile();

            async Task<StorageFile?> ProcessMainAsync()
            {
                // An empty LocalId cannot identify a database row or a sync token.
                if (asset.LocalId == Guid.Empty)
                {
                    throw new ArgumentException();
                }

                using var syncToken = _assetDownloadSyncContext.GetToken(
                    asset.LocalId, downloadProgress, null);

                // The semaphore is per LocalId, so concurrent requests for one asset wait here and
                // then find the file the first caller stored, instead of downloading it twice.
                using (await syncToken.Semaphore.WaitAsync(cancellationToken))
                {
                    {
                        using var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken);

                        var localAssetOrNull = await connection.Connection.FindAsync<LocalAsset>(asset.LocalId);

                        if (localAssetOrNull != null)
                        {
                            // The stored extension is copied onto the asset before the file
                            // lookup, since the local file name depends on it.
                            asset.Extension = localAssetOrNull.Extension;

                            var fileOrNull = await _localDataRepository.TryGetAssetFileAsync(
                                asset, cancellationToken);

                            if (fileOrNull != null)
                            {
                                using var transaction = await connection.BeginTransactionAsync();

                                await EnsureLocalAssetAsync(connection.Connection, asset, false);

                                await transaction.CommitAsync();

                                return (fileOrNull);
                            }
                        }
                    }

                    // With no local file and no RemoteId there is nothing to download, so a
                    // missing local copy is reported as FileNotFoundException.
                    if (asset.RemoteId == Guid.Empty)
                    {
                        throw new FileNotFoundException();
                    }

                    async Task<StorageFile> ProcessDownloadAsync(TemporaryFile tempFile)
                    {
                        using var nonNullResponse = await _remoteClientService.DownloadAssetAsync(
                            _signedInUser, asset.RemoteId, tempFile.Ref, cancellationToken,
                            syncToken.Progress);

                        // A Content-Disposition extension from the server takes precedence over
                        // the one the asset already carries, and it must be set before the record
                        // and the file are written.
                        if (nonNullResponse.Headers.TryGetExtensionFromContentDisposition(out var headerExtension))
                        {
                            asset.Extension = headerExtension;
                        }

                        using var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken);

                        using var transaction = await connection.BeginTransactionAsync();

                        // The record and the move into the asset folder share one transaction; if
                        // the move throws, the commit is never reached.
                        await EnsureLocalAssetAsync(connection.Connection, asset, true);

                        await _localDataRepository.MoveToTemporaryAssetFolderAsync(
                            asset, tempFile.Ref, cancellationToken);

                        await transaction.CommitAsync();

                        // Detach hands the file to the caller so that disposing the temporary-file
                        // wrapper does not delete it.
                        return tempFile.Detach();
                    }

                    // The temporary file is created only once the local lookup has failed.
                    return await Awaitables.Using(CreateTemporaryFile).ProcessAsync(ProcessDownloadAsync);
                }
            }

            return await RunDownloadAsync(ProcessMainAsync, cancellationToken);
        }

        #endregion

        #region IResourceResolver Implementation

        private static async Task EnsureThumbnailCoreAsync(
            SQLiteConnection connection, Asset asset, uint frameIndex, ThumbnailSize size, string newExtension)
        {
            // At most one thumbnail record is kept per asset, frame index and size; a second call
            // only replaces its extension.
            var localAssetThumbnail = await connection.FindAssetThumbnailAsync(asset.LocalId, (int)frameIndex, size);

            if (localAssetThumbnail == null)
            {
                localAssetThumbnail = new LocalAssetThumbnail
                {
                    LocalId = Guid.NewGuid(),
                    LocalAssetId = asset.LocalId,
                    Extension = newExtension,
                    FrameIndex = (int)frameIndex,
                    ThumbnailSize = size,
                };

                await connection.InsertAsync(localAssetThumbnail);
            }
            else
            {
                localAssetThumbnail.Extension = newExtension;

                await connection.UpdateAsync(localAssetThumbnail);
            }
        }

        #endregion
    }
}
