/*
 * Clears cached server data from both the app's local and temporary folders, reporting progress as
 * bytes processed against a total measured beforehand. DeleteAllDataAsync first sizes each root
 * that exists with MeasureFolderSizeAsync, then passes each root to DeleteFolderContentsAsync.
 * That method walks the tree recursively, deletes files and then the folders that held them, and
 * records undeletable paths in a list shared across the whole run. Nested progress reporters add a
 * running base offset, so each report is cumulative across subfolders and both roots. Cancellation
 * escapes at once, while other failures surface as one exception after everything has been
 * attempted.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Microsoft.Practices.Prism.StoreApps;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using DravoNia.Foundation;
using DravoNia.Logging;

namespace QuataTix.Logic.Repositories
{
    /// <summary>
    /// Represents the local storage repository class.
    /// </summary>
    public sealed partial class LocalDataRepository
    {
        /// <summary>
        /// Deletes all cached data in local storage.
        /// </summary>
        /// <param name="progress">An object used to give notify of deletion progress.</param>
        /// <param name="serversRoot">Name of the folder that holds the cached server data.</param>
        /// <param name="cancellationToken">An object used to give notifications if operation should be canceled.</param>
        /// <param name="resourceLoader">An object for loading resources.</param>
        /// <returns>nothing.</returns>
        public async Task DeleteAllDataAsync(
            IProgress<AmountOfData> progress,
            String serversRoot,
            CancellationToken cancellationToken,
            IResourceLoader resourceLoader
            )
        {
            Log.Info("Start deleting all cache.");
            // One id is attached to every AmountOfData report produced by this call.
            var transactionId = Guid.NewGuid();
            var totalSize = (ulong)0;
            // The as cast yields null if no item has this name or the item is not a folder, so
            // that root is skipped in both measuring and deleting.
            var localServersRoot = await ApplicationData.Current.LocalFolder.TryGetItemAsync(serversRoot) as StorageFolder;
            if (localServersRoot != null)
            {
                totalSize += await MeasureFolderSizeAsync(localServersRoot);
            }
            var temporaryServersRoot = await ApplicationData.Current.TemporaryFolder.TryGetItemAsync(serversRoot) as StorageFolder;
            if (temporaryServersRoot != null)
            {
                totalSize += await MeasureFolderSizeAsync(temporaryServersRoot);
            }
            Log.InfoFormat(Log.Current(), "Cache size = {0} bytes.", totalSize);
            var failedItems = new List<string>();
            ulong offset = 0;
            if (localServersRoot != null)
            {
                // The base offset is copied before the await because the lambda captures it.
                // Reports from the temporary root then start after the bytes already processed in
                // the local root. For example, with 500 bytes done locally, an entry of 200 is
                // reported as 700.
                var currentOffset = offset;
                offset += await DeleteFolderContentsAsync(localServersRoot, failedItems, cancellationToken, new Progress<ulong>(entry =>
                {
                    progress.Report(new AmountOfData(transactionId, totalSize, currentOffset + entry));
                }));
            }
            if (temporaryServersRoot != null)
            {
                var currentOffset = offset;
                offset += await DeleteFolderContentsAsync(temporaryServersRoot, failedItems, cancellationToken, new Progress<ulong>(entry =>
                {
                    progress.Report(new AmountOfData(transactionId, totalSize, currentOffset + entry));
                }));
            }
            Log.InfoFormat(Log.Current(), "Deleted size = {0} bytes.", offset);
            // Failed deletions do not stop the walk. Only after both roots are processed is a
            // single localized exception thrown, and the individual paths appear only in the log.
            if (failedItems.Count > 0)
            {
                throw new Exception(resourceLoader.GetString("Code_FailedToDeleteSomeFiles"));
            }
        }

        /// <summary>
        /// Deletes all items in folder.
        /// </summary>
        /// <param name="root">Root of folder.</param>
        /// <param name="failedItems">Failed items.</param>
        /// <param name="progress">An object used to give notify of deletion progress.</param>
        /// <param name="cancellationToken">An object used to give notifications if operation should be canceled.</param>
        /// <returns>Deleted size.</returns>
        private async static Task<ulong> DeleteFolderContentsAsync(IStorageFolder root, List<String> failedItems, CancellationToken cancellationToken, IProgress<ulong> progress)
        {
            var offset = (ulong)0;
            var items = await root.GetItemsAsync();
            foreach (var item in items)
            {
                ulong size;
                if (item.IsOfType(StorageItemTypes.File))
                {
                    // The size is read before the delete, while the file still exists.
                    var fileProperties = await item.GetBasicPropertiesAsync();
                    size = fileProperties.Size;
                    try
                    {
                        await item.DeleteAsync(StorageDeleteOption.PermanentDelete).AsTask(cancellationToken);
                    }
                    catch (OperationCanceledException)
                    {
                        // This rethrow keeps cancellation from being caught by the general handler
                        // below and recorded as a failed item.
                        throw;
                    }
                    catch (Exception e)
                    {
                        Log.WarnFormat(Log.Current(), "{0}, {1}", item.Path, e);
                        failedItems.Add(item.Path);
                    }
                    // The size is added even when deletion failed, so offset counts bytes
                    // processed rather than bytes removed and can still reach totalSize.
                    offset += size;
                    progress.Report(offset);
                }
                else if (item.IsOfType(StorageItemTypes.Folder))
                {
                    // The child reports offsets relative to the subfolder, and adding
                    // currentOffset makes them relative to this folder. For example, with 300
                    // bytes done here, a child report of 50 is passed up as 350.
                    var currentOffset = offset;
                    size = await DeleteFolderContentsAsync((IStorageFolder)item, failedItems, cancellationToken, new Progress<ulong>(entry =>
                    {
                        progress.Report(currentOffset + entry);
                    }));
                    offset += size;
                    try
                    {
                        // The folder is deleted only after its contents were walked, so every file
                        // inside has already been counted and reported. Items that are neither
                        // files nor folders are ignored.
                        await item.DeleteAsync(StorageDeleteOption.PermanentDelete).AsTask(cancellationToken);
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                    catch (Exception e)
                    {
                        Log.WarnFormat(Log.Current(), "{0}, {1}", item.Path, e);
                        failedItems.Add(item.Path);
                    }
                }
            }
            // The result is the total file bytes under root, including files that failed to
            // delete. Folders add no size of their own, and root itself is kept.
            return offset;
        }
    }
}
