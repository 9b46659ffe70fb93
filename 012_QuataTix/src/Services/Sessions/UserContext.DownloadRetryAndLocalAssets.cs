/*
 * Retries download operations and records downloaded assets in the local SQLite store. Both
 * RunDownloadAsync overloads loop over a caller-supplied operation. When the download is not yet
 * ready, or the platform reports out of memory, they wait 1.5 seconds and try again, forcing a
 * garbage collection first after a memory failure. RecordLocalAssetAsync inserts a LocalAsset row
 * keyed by the asset's local id, or refreshes the access data of an existing row.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNiaDX;
using QuataTix.Models.Assets;
using QuataTix.Models.Local.Entities;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using SQLite;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Networking.BackgroundTransfer;
using Windows.Storage;
using Windows.Storage.Streams;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : IUserContext, IAsyncDisposable
    {
        /// <summary>
        /// Returns the operation's result on the first success; cancellation and any other
        /// exception propagate unchanged.
        /// </summary>
        private async Task<T> RunDownloadAsync<T>(Func<Task<T>> func, CancellationToken cancellationToken)
        {
            // One counter covers both retry causes, so 20 retries in total are allowed; for
            // example, 10 not-ready waits followed by 11 memory failures rethrows the last memory
            // exception.
            var resolveOutOfMemoryCount = 0;
            while (true)
            {
                try
                {
                    return await func();
                }
                catch (OperationCanceledException)
                {
                    // Caught ahead of the general handler so cancellation leaves at once instead
                    // of reaching the memory check.
                    throw;
                }
                catch (DownloadWaitingForReadiedException)
                {
                    if (++resolveOutOfMemoryCount > 20)
                    {
                        Log.Error("Invalid server state.");
                        // Once retries are exhausted, the not-ready condition surfaces as a
                        // missing server resource.
                        throw new ServerResourceMissingException();
                    }
                }
                catch (Exception ex)
                {
                    if (ex.HResult != HResults.E_NOT_ENOUGH_MEMORY)
                    {
                        throw;
                    }
                    if (++resolveOutOfMemoryCount > 20)
                    {
                        Log.Error("Failed to resolve out of memory.");
                        throw;
                    }
                    Log.Warn(ex);
                    // Forces a full collection to free memory before the next attempt.
                    GC.Collect();
                }
                Log.Debug("Waiting for readied.");
                // The delay observes the token, so cancelling during the wait ends the loop with
                // an OperationCanceledException.
                await Task.Delay(1500, cancellationToken);
            }
        }

        /// <summary>
        /// Applies the same retry rules as the generic overload, for operations without a result.
        /// </summary>
        private async Task RunDownloadAsync(Func<Task> func, CancellationToken cancellationToken)
        {
            var resolveOutOfMemoryCount = 0;
            while (true)
            {
                try
                {
                    await func();
                    return;
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (DownloadWaitingForReadiedException)
                {
                    if (++resolveOutOfMemoryCount > 20)
                    {
                        Log.Error("Invalid server state.");
                        throw new ServerResourceMissingException();
                    }
                }
                catch (Exception ex)
                {
                    if (ex.HResult != HResults.E_NOT_ENOUGH_MEMORY)
                    {
                        throw;
                    }
                    if (++resolveOutOfMemoryCount > 20)
                    {
                        Log.Error("Failed to resolve out of memory.");
                        throw;
                    }
                    Log.Warn(ex);
                    GC.Collect();
                }
                Log.Debug("Waiting for readied.");
                await Task.Delay(1500, cancellationToken);
            }
        }

        /// <summary>
        /// The asset must already carry a local id; a new row takes its server URI from the
        /// signed-in user.
        /// </summary>
        private async Task RecordLocalAssetAsync(Models.Assets.Asset asset, SQLiteConnection connection, bool forceExtensionOverride)
        {
            if (asset.LocalId == Guid.Empty)
            {
                throw new ArgumentException();
            }
            var localAsset = await connection.FindAsync<LocalAsset>(asset.LocalId);
            if (localAsset == null)
            {
                // Both timestamps share one UTC reading, so a new row starts with equal creation
                // and access times.
                var utcNow = DateTime.UtcNow;
                localAsset = new LocalAsset()
                {
                    LocalId = asset.LocalId,
                    Extension = asset.Extension,
                    Description = asset.Description,
                    RemoteId = asset.RemoteId,
                    ServerUri = _signedInUser.ServerInformation.UriString,
                    LastAccessedAt = utcNow,
                    CreatedAt = utcNow
                };
                await connection.InsertAsync(localAsset);
            }
            else
            {
                // With forceExtensionOverride, the stored extension is replaced by the asset's
                // current one along with the access time.
                if (forceExtensionOverride)
                {
                    await connection.UpdateAssetExtensionAndRecordAssetAccessTimeAsync(asset.LocalId, asset.Extension);
                }
                else
                {
                    await connection.RecordAssetAccessTimeAsync(asset.LocalId);
                }
            }
        }
    }
}
