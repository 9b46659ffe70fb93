/*
 * Deletes every file and folder under a named folder in both the app's local and temporary
 * storage, reporting progress in bytes against a total measured beforehand. DeleteAllDataAsync
 * first sizes both roots, then calls the recursive DeleteFolderContentsAsync on each, shifting
 * each call's progress by the bytes already handled. Items that fail to delete are logged and
 * collected instead of stopping the run; after both roots, any failure raises one exception with a
 * localized message. Cancellation through the token ends the run by letting
 * OperationCanceledException through.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Models.Documents;
using QuataTix.Repositories.PathResolvers;
using Prism.Windows.AppModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;

namespace QuataTix.Repositories
{
    public sealed partial class LocalDataRepository
    {
        /// <summary>
        /// Returns the bytes of all files visited under root, counted whether or not their deletion
        /// succeeded, and reports running totals relative to this folder's start.
        /// </summary>
        private static async Task<ulong> DeleteFolderContentsAsync(
            IStorageFolder root, List<string> failedItems,
            CancellationToken cancellationToken, IProgress<ulong> progress)
        {
            ulong offset = 0;

            var items = await root.GetItemsAsync();
            foreach (var item in items)
            {
                if (item.IsOfType(StorageItemTypes.File))
                {
                    // Size is read before deleting, while the file still exists.
                    var fileProperties = await item.GetBasicPropertiesAsync();
                    var fileSize = fileProperties.Size;

                    // The filter lets a cancellation caused by this token propagate; any other
                    // failure is logged and its path recorded so the loop continues.
                    try
                    {
                        await item.DeleteAsync(StorageDeleteOption.PermanentDelete).AsTask(cancellationToken);
                    }
                    catch (Exception ex) when (!(ex is OperationCanceledException && cancellationToken.IsCancellationRequested))
                    {
                        Log.Current().WarnFormat("{0}, {1}", item.Path, ex);
                        failedItems.Add(item.Path);
                    }

                    // Offset advances even for a failed file, so progress stays aligned with the
                    // measured total.
                    offset += fileSize;
                    progress.Report(offset);
                }
                else if (item.IsOfType(StorageItemTypes.Folder))
                {
                    // A fixed copy for the lambda, since offset keeps changing and child reports
                    // must be shifted by its value at this point: at offset 500, a child report of
                    // 200 becomes 700.
                    var folderOffset = offset;
                    var folderSize = await DeleteFolderContentsAsync(
                        (IStorageFolder)item, failedItems, cancellationToken,
                        progress: new Progress<ulong>(entry => progress.Report(folderOffset + entry)));

                    offset += folderSize;

                    // The folder itself is deleted only after its contents have been processed.
                    try
                    {
                        await item.DeleteAsync(StorageDeleteOption.PermanentDelete).AsTask(cancellationToken);
                    }
                    catch (Exception ex) when (!(ex is OperationCanceledException && cancellationToken.IsCancellationRequested))
                    {
                        Log.Current().WarnFormat("{0}, {1}", item.Path, ex);
                        failedItems.Add(item.Path);
                    }
                }
            }

            return offset;
        }

        /// <summary>
        /// The two roots stay in place; only their contents are removed. Each report carries the
        /// same transaction id, the total measured up front and the bytes processed so far.
        /// </summary>
        public static async Task DeleteAllDataAsync(string serversRoot, IResourceLoader resourceLoader, CancellationToken cancellationToken, IProgress<DravoNia.Foundation.AmountOfData> progress)
        {
            Log.Info("Start deleting all cache.");

            var transactionId = Guid.NewGuid();
            // Both roots are summed before any deletion so every report compares progress against
            // one fixed total.
            ulong totalSize = 0;

            var local_LocalServersItem = await ApplicationData.Current.LocalFolder.TryGetItemAsync(serversRoot);
            if (local_LocalServersItem is StorageFolder)
            {
                var localFolder = (StorageFolder)local_LocalServersItem;
                var folderSize = await MeasureFolderSizeAsync(localFolder);
                totalSize += folderSize;
            }

            var temp_TempServersItem = await ApplicationData.Current.TemporaryFolder.TryGetItemAsync(serversRoot);
            if (temp_TempServersItem is StorageFolder)
            {
                var tempFolder = (StorageFolder)temp_TempServersItem;
                var folderSize = await MeasureFolderSizeAsync(tempFolder);
                totalSize += folderSize;
            }

            Log.Current().InfoFormat("Cache size = {0} bytes.", totalSize);

            var failedFiles = new List<string>();
            ulong offset2 = 0;

            if (local_LocalServersItem is StorageFolder)
            {
                var localFolder = (StorageFolder)local_LocalServersItem;
                // The temp folder's reports start after the local folder's bytes: with 1000 local
                // bytes, a temp report of 300 becomes 1300.
                var offset = offset2;
                var folderSize = await DeleteFolderContentsAsync(localFolder, failedFiles, cancellationToken,
                    progress: new Progress<ulong>(entry => progress.Report(new AmountOfData(transactionId, totalSize, offset + entry))));

                offset2 += folderSize;
            }

            if (temp_TempServersItem is StorageFolder)
            {
                var tempFolder = (StorageFolder)temp_TempServersItem;
                var offset = offset2;
                var folderSize = await DeleteFolderContentsAsync(tempFolder, failedFiles, cancellationToken,
                    progress: new Progress<ulong>(entry => progress.Report(new AmountOfData(transactionId, totalSize, offset + entry))));

                offset2 += folderSize;
            }

            Log.Current().InfoFormat("Deleted size = {0} bytes.", offset2);

            // Failed paths are only logged one by one; the caller gets a single exception after
            // both roots are processed.
            if (failedFiles.Count > 0)
            {
                throw new Exception(resourceLoader.GetString("Code_FailedToDeleteSomeFiles"));
            }
        }
    }
}
