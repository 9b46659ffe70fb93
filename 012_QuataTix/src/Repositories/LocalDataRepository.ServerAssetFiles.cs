/*
 * Finds, moves and stores an asset's files in app storage. TryGetServerFileAsync checks three
 * places in order: the asset's local file path, the same path through the temporary-area helper,
 * then the asset's LocalUri. It returns null when none of them yields a file.
 * SaveAssetFolderPathAsync moves an asset's local folder into the temporary area and then deletes
 * the original. SaveAssetFileAsync copies an incoming file into a user temporary file and moves
 * that file into the asset's local folder.
 */
using System;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Search;
using System.Threading;
using QuataTix.Models;
using DravoNia.Foundation;
using QuataTix.Models.Assets;
using QuataTix.Repositories.PathResolvers;
using System.Runtime.CompilerServices;
using Windows.ApplicationModel;

namespace QuataTix.Repositories
{
    public sealed partial class LocalDataRepository
    {
        public async Task<StorageFile> TryGetServerFileAsync(Asset asset, CancellationToken cancellationToken)
        {
            // Path-based lookups run only when the asset has a LocalId, so an asset with only a
            // LocalUri goes straight to the URI lookup.
            if (asset.LocalId != Guid.Empty)
            {
                var localFilePath = AssetPathResolver.GetLocalFilePath(asset);

                var local = await TryGetServerLocalFileAsync(localFilePath, cancellationToken);

                if (local != null)
                {
                    return local;
                }

                // This check is reached only after the local-path lookup returns null.
                var temp = await TryGetServerTemporaryFileAsync(localFilePath, cancellationToken);

                if (temp != null)
                {
                    return temp;
                }
            }

            if (string.IsNullOrEmpty(asset.LocalUri) == false)
            {
                var file = await TryGetLocalFileAsync(asset.LocalUri, cancellationToken);

                if (file != null)
                {
                    return file;
                }
            }

            return null;
        }

        public async Task SaveAssetFolderPathAsync(Guid assetId, CancellationToken cancellationToken)
        {
            // An empty id does nothing and raises no error.
            if (assetId != Guid.Empty)
            {
                var path = AssetPathResolver.GetLocalFolderPath(assetId);

                var source = await TryGetServerLocalFolderAsync(path, cancellationToken);

                if (source != null)
                {
                    var destination = await GetServerTemporaryFolderAsync(path, cancellationToken);

                    await MoveFolderAsync(source, destination);

                    // The delete runs only after the move completes, so the source folder is kept
                    // if the move throws.
                    await source.DeleteAsync(StorageDeleteOption.PermanentDelete);
                }
            }
        }

        public async Task<StorageFile> SaveAssetFileAsync(IStorageFile file, Asset asset, CancellationToken cancellationToken)
        {
            var assetFolderPath = AssetPathResolver.GetLocalFolderPath(asset);
            var assetFileName = AssetPathResolver.GetLocalFileName(asset);

            // The file reaches the asset folder by way of a temporary file, and Detach hands the
            // moved file back to the caller.
            return await Awaitables.Using<TemporaryFile>(async () => await CreateUserTemporaryFileAsync(file.FileType, cancellationToken)).ProcessAsync<StorageFile>(async tempFile =>
            {
                await file.CopyAndReplaceAsync(tempFile.Ref);

                var folder = await GetServerLocalFolderAsync(assetFolderPath, cancellationToken);

                // The token is passed to the move only. The copy on the earlier line is not given
                // it.
                await tempFile.Ref.MoveAsync(folder, assetFileName).AsTask(cancellationToken);

                return tempFile.Detach();
            });
        }
    }
}
