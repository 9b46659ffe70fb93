using DravoNia.Logging;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Remote;
using QuataTix.Repositories;
using QuataTix.Services.Local;
using SQLite;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.Services
{
    /// <summary>
    /// Erases the local cache: at start the unsent assets that no saved note needs, and while it
    /// runs, one by one, the cached assets and documents that have not been opened for a while.
    /// </summary>
    public sealed class LocalCacheEraseService : ILocalCacheEraseService
    {
        /// <summary>
        /// Wait before looking again once nothing was old enough to erase.
        /// </summary>
        private static readonly TimeSpan IdleInterval = TimeSpan.FromMinutes(1);

        private readonly ILocalDatabaseService _localDatabaseService;
        private readonly ILocalDataPathRootProvider _pathRootProvider;
        private readonly object _syncRoot = new object();
        private CancellationTokenSource _cancellationTokenSource;
        private Task _eraseTask = Task.CompletedTask;

        public LocalCacheEraseService(ILocalDatabaseService localDatabaseService, ILocalDataPathRootProvider pathRootProvider)
        {
            _localDatabaseService = localDatabaseService;
            _pathRootProvider = pathRootProvider;
        }

        public void Run()
        {
            lock (_syncRoot)
            {
                if (_cancellationTokenSource != null)
                    return;
                _cancellationTokenSource = new CancellationTokenSource();
                var cancellationToken = _cancellationTokenSource.Token;
                _eraseTask = Task.Run(() => EraseCachesAsync(cancellationToken));
            }
        }

        public async Task StopAsync()
        {
            CancellationTokenSource cancellationTokenSource;
            Task eraseTask;
            lock (_syncRoot)
            {
                cancellationTokenSource = _cancellationTokenSource;
                _cancellationTokenSource = null;
                eraseTask = _eraseTask;
            }
            if (cancellationTokenSource == null)
                return;
            cancellationTokenSource.Cancel();
            await eraseTask;
            cancellationTokenSource.Dispose();
        }

        /// <summary>
        /// Erases the unsent assets that a never-saved reference left; an unsent asset that a saved
        /// note still needs stays for that note's upload. A failure is logged, so the start goes on,
        /// and an asset that could not be erased is tried again at the next start.
        /// </summary>
        public async Task EraseMissingAssetsAsync(CancellationToken cancellationToken)
        {
            try
            {
                using (var handle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                {
                    foreach (var asset in await handle.Connection.FindNotSavedExperiencedAssetsAsync())
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        try
                        {
                            await EraseAssetAsync(handle.Connection, asset, cancellationToken);
                        }
                        catch (Exception ex) when (!(ex is OperationCanceledException))
                        {
                            Log.Warn(ex);
                        }
                    }
                }
            }
            catch (Exception ex) when (!(ex is OperationCanceledException))
            {
                Log.Warn(ex);
            }
        }

        private async Task EraseCachesAsync(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    if (!await TryEraseOldestCacheAsync(cancellationToken))
                        await Task.Delay(IdleInterval, cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                catch (Exception ex)
                {
                    // A file that cannot be deleted now is tried again on a later pass.
                    Log.Warn(ex);
                    try
                    {
                        await Task.Delay(IdleInterval, cancellationToken);
                    }
                    catch (OperationCanceledException)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Erases the oldest cached asset and the oldest cached document; false when there was none.
        /// </summary>
        private async Task<bool> TryEraseOldestCacheAsync(CancellationToken cancellationToken)
        {
            using (var handle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                var asset = await handle.Connection.FetchOldestCachedAssetAsync();
                if (asset != null)
                {
                    await EraseAssetAsync(handle.Connection, asset, cancellationToken);
                }

                var document = await handle.Connection.FetchOldestCachedDocumentAsync();
                if (document != null)
                {
                    // The document and its thumbnails are in the local folder, its attachment
                    // layers in the temporary one.
                    var root = await GetServerLocalDataPathRootAsync(document.ServerUri);
                    await LocalDataRepository.TryDeleteLocalDocumentFilesAsync(root, document.RemoteId, cancellationToken);
                    await LocalDataRepository.TryDeleteTemporaryDocumentFilesAsync(root, document.RemoteId, cancellationToken);
                    await handle.Connection.DeleteDocumentAndThumbnailsAsync(document.LocalId);
                }

                return asset != null || document != null;
            }
        }

        private async Task EraseAssetAsync(SQLiteConnection connection, LocalAsset asset, CancellationToken cancellationToken)
        {
            var root = await GetServerLocalDataPathRootAsync(asset.ServerUri);
            await LocalDataRepository.TryDeleteLocalAssetFilesAsync(root, asset.LocalId, cancellationToken);
            await LocalDataRepository.TryDeleteTemporaryAssetFilesAsync(root, asset.LocalId, cancellationToken);
            await connection.DeleteAssetAsync(asset.LocalId);
        }

        private Task<string> GetServerLocalDataPathRootAsync(string serverUri)
        {
            return _pathRootProvider.GetServerLocalDataPathRootAsync(new ServerInformation(new Uri(serverUri)));
        }
    }
}
