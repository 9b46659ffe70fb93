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
    /// Erases the local cache: at start the assets that never reached the server, and while it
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

        public async Task EraseMissingAssetsAsync(CancellationToken cancellationToken)
        {
            using (var handle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                foreach (var asset in await handle.Connection.ListMissingAssetsAsync())
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    await EraseAssetAsync(handle.Connection, asset, cancellationToken);
                }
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
                    var root = await GetServerLocalDataPathRootAsync(document.ServerUri);
                    await LocalDataRepository.TryDeleteTemporaryDocumentFilesAsync(root, document.RemoteId, cancellationToken);
                    await handle.Connection.DeleteDocumentAsync(document.LocalId);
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
