/*
 * Resolves and opens per-server folders and files under the app's local and temporary storage
 * roots. Instance overloads first await GetServerLocalFolderPathAsync for the relative path, while
 * the static overloads build it from an explicit root through GetServerLocalFolderPath. Get
 * methods create any missing folder through OpenIfExists. TryGet methods return null when the item
 * does not exist, because TryGetItemAsync yields null and casting null keeps it null. The
 * cancellation token reaches only the storage calls, not the path lookup.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;

namespace QuataTix.Repositories
{
    public sealed partial class LocalDataRepository
    {
        /// <summary>
        /// Opens or creates the folder resolved for a null name, then looks up name inside it. The
        /// result is null if no such item exists.
        /// </summary>
        private async Task<StorageFile> GetServerLocalStorageFileAsync(string name, CancellationToken cancellationToken = default(CancellationToken))
        {
            var folder = await this.GetServerLocalFolderAsync(null, cancellationToken);
            IStorageItem item = await ((IStorageFolder2)folder).TryGetItemAsync(name).AsTask(cancellationToken);
            return (StorageFile)item;
        }

        /// <summary>
        /// Unlike TryGetServerLocalFolderAsync, this creates the folder chain under LocalFolder
        /// when it is absent, so it never returns null for a missing folder.
        /// </summary>
        private async Task<IStorageFolder> GetServerLocalFolderAsync(string name, CancellationToken cancellationToken = default(CancellationToken))
        {
            var path = await this.GetServerLocalFolderPathAsync(name);
            return await ApplicationData.Current.LocalFolder.CreateFolderAsync(path, CreationCollisionOption.OpenIfExists).AsTask(cancellationToken);
        }

        /// <summary>
        /// Same as the instance overload, except that the root is supplied by the caller instead of
        /// being awaited from the instance.
        /// </summary>
        private static async Task<IStorageFolder> GetServerLocalFolderAsync(string serverLocalDataPathRoot, string name, CancellationToken cancellationToken = default(CancellationToken))
        {
            var localFolder = ApplicationData.Current.LocalFolder;
            var path = GetServerLocalFolderPath(serverLocalDataPathRoot, name);
            return await localFolder.CreateFolderAsync(path, CreationCollisionOption.OpenIfExists).AsTask(cancellationToken);
        }

        /// <summary>
        /// Only probes LocalFolder with the resolved path and never creates anything, so a missing
        /// folder yields null.
        /// </summary>
        private async Task<IStorageFolder> TryGetServerLocalFolderAsync(string name, CancellationToken cancellationToken = default(CancellationToken))
        {
            var path = await this.GetServerLocalFolderPathAsync(name);
            IStorageItem item = await ApplicationData.Current.LocalFolder.TryGetItemAsync(path).AsTask(cancellationToken);
            return (IStorageFolder)item;
        }

        /// <summary>
        /// Note that the base folder is created if it is missing, even though only the final lookup
        /// of name is a "try".
        /// </summary>
        private static async Task<StorageFolder> TryGetServerLocalFolderAsync(string serverLocalDataPathRoot, string name, CancellationToken cancellationToken = default(CancellationToken))
        {
            var folder = await GetServerLocalFolderAsync(serverLocalDataPathRoot, null, cancellationToken);
            IStorageItem item = await ((IStorageFolder2)folder).TryGetItemAsync(name).AsTask(cancellationToken);
            return (StorageFolder)item;
        }

        /// <summary>
        /// Mirrors the local overload but targets TemporaryFolder, using the same resolved relative
        /// path.
        /// </summary>
        private async Task<IStorageFolder> GetServerTemporaryFolderAsync(string name, CancellationToken cancellationToken = default(CancellationToken))
        {
            var path = await this.GetServerLocalFolderPathAsync(name);
            return await ApplicationData.Current.TemporaryFolder.CreateFolderAsync(path, CreationCollisionOption.OpenIfExists).AsTask(cancellationToken);
        }

        private static async Task<IStorageFolder> GetServerTemporaryFolderAsync(string serverLocalDataPathRoot, string name, CancellationToken cancellationToken = default(CancellationToken))
        {
            var temporayFolder = ApplicationData.Current.TemporaryFolder;
            var path = GetServerLocalFolderPath(serverLocalDataPathRoot, name);
            return await temporayFolder.CreateFolderAsync(path, CreationCollisionOption.OpenIfExists).AsTask(cancellationToken);
        }

        /// <summary>
        /// Creates a uniquely named empty file in the server's "Temp" subfolder and wraps it in
        /// TemporaryFile. FailIfExists keeps an existing file from being reused.
        /// </summary>
        private async Task<TemporaryFile> CreateServerTemporaryFileAsync(string extension, CancellationToken cancellationToken = default(CancellationToken))
        {
            IStorageFolder folder = await this.GetServerTemporaryFolderAsync("Temp", cancellationToken);
            while (true)
            {
                try
                {
                    // GetRandomFileName already returns an 8.3 name with its own dot, so extension
                    // ".jpg" gives something like "k3j2h1qz.p0a.jpg".
                    var name = Path.GetRandomFileName() + extension;
                    var file = (await folder.CreateFileAsync(name, CreationCollisionOption.FailIfExists).AsTask(cancellationToken));
                    return new TemporaryFile(file);
                }
                catch (FileNotFoundException)
                {
                    // Only FileNotFoundException triggers a retry with a fresh name, and there is
                    // no retry limit. Cancellation and every other exception propagate to the
                    // caller.
                    Log.Warn("Failed to create temporary file. Retry...");
                    continue;
                }
            }
        }

        /// <summary>
        /// Looks up name in the temporary folder resolved for a null name, creating that folder if
        /// needed. The result is null if name is absent.
        /// </summary>
        private async Task<StorageFile> GetServerTemporaryStorageFileAsync(string name, CancellationToken cancellationToken = default(CancellationToken))
        {
            var folder = await this.GetServerTemporaryFolderAsync(null, cancellationToken);
            IStorageItem item = await ((IStorageFolder2)folder).TryGetItemAsync(name).AsTask(cancellationToken);
            return (StorageFile)item;
        }

        /// <summary>
        /// Temporary-storage counterpart of the static TryGetServerLocalFolderAsync, with the same
        /// creation of the base folder.
        /// </summary>
        private static async Task<StorageFolder> TryGetServerTemporaryFolderAsync(string serverLocalDataPathRoot, string name, CancellationToken cancellationToken = default(CancellationToken))
        {
            var folder = await GetServerTemporaryFolderAsync(serverLocalDataPathRoot, null, cancellationToken);
            IStorageItem item = await ((IStorageFolder2)folder).TryGetItemAsync(name).AsTask(cancellationToken);
            return (StorageFolder)item;
        }
    }
}
