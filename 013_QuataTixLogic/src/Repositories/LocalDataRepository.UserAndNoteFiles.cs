/*
 * Locates and creates a user's files and note files in the app's local and temporary storage
 * through the Windows.Storage APIs. User folders come from GetUserLocalFolderAsync and
 * GetUserLocalFolderPathAsync, and each note folder is named by GetNoteFolderName from the note's
 * local ID and an optional name. A note's main file is always stored there as NoteFileName. The
 * Try variants use TryGetItemAsync and return null when the item is missing, while the Get
 * variants use GetFileAsync. Most calls pass the cancellation token on to the WinRT operation
 * through AsTask.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;

namespace QuataTix.Logic.Repositories
{
    public sealed partial class LocalDataRepository
    {
        #region TryGetUserLocalFileAsync

        /// <summary>
        /// 指定した名前のファイルを取得します。
        /// </summary>
        /// <param name="name">ファイル名</param>
        public async Task<StorageFile> TryGetUserLocalFileAsync(string name, CancellationToken cancellationToken)
        {
            // A null name is passed here, the same call GetNoteFolderAsync makes with a note
            // folder name.
            var localFolder = await GetUserLocalFolderAsync(null, cancellationToken);
            // TryGetItemAsync yields null instead of throwing when nothing has that name, and a
            // null result passes through the cast below as null.
            var file = await ((IStorageFolder2)localFolder).TryGetItemAsync(name).AsTask(cancellationToken);
            return (StorageFile)file;
        }

        #endregion

        #region GetUserTemporaryFolderAsync

        /// <summary>
        /// ユーザー用のローカル一時フォルダーを取得します。
        /// </summary>
        /// <param name="name">リソース内のパス</param>
        public async Task<IStorageFolder> GetUserTemporaryFolderAsync(string name, CancellationToken cancellationToken)
        {
            // The relative path built for the user's local folder is reused under the app's
            // TemporaryFolder. This call takes no cancellation token.
            var folderPath = await GetUserLocalFolderPathAsync(name);
            // OpenIfExists makes repeated calls return the same folder instead of failing once it
            // exists.
            var folder = await ApplicationData.Current.TemporaryFolder.CreateFolderAsync(folderPath, CreationCollisionOption.OpenIfExists).AsTask(cancellationToken);
            return folder;
        }

        #endregion

        #region CreateUserTemporaryFileAsync

        /// <summary>
        /// ユーザー用のローカル一時フォルダーにランダムなファイル名で一時ファイルを作成し、パスを返します。
        /// </summary>
        /// <param name="extension">割り付ける拡張子(.singlenote等)</param>
        public async Task<TemporaryFile> CreateUserTemporaryFileAsync(string extension, CancellationToken cancellationToken)
        {
            // Every temporary file goes into the "Temp" subfolder of the user's temporary folder.
            var parentFolder = await GetUserTemporaryFolderAsync("Temp", cancellationToken);
            // The loop repeats until a create succeeds. Exceptions other than
            // FileNotFoundException, including cancellation, leave the method.
            while (true)
            {
                try
                {
                    // GetRandomFileName already returns a name with its own random extension, so
                    // the result has two extensions. For example, ".singlenote" gives a name
                    // shaped like "xxxxxxxx.yyy.singlenote".
                    var fileName = Path.GetRandomFileName() + extension;
                    // FailIfExists keeps an existing file from being reused or overwritten if a
                    // random name repeats.
                    var file = await ((IStorageFolder)parentFolder).CreateFileAsync(fileName, CreationCollisionOption.FailIfExists).AsTask(cancellationToken);
                    return new TemporaryFile(file);
                }
                catch (FileNotFoundException)
                {
                    // After this warning, the next pass of the loop tries a fresh random name.
                    Log.Warn("Failed to create temporary file. Retry...");
                }
            }
        }

        #endregion

        #region TryGetUserTemporaryFileAsync

        /// <summary>
        /// ユーザー用のローカル一時フォルダーから指定した名前のファイルを取得します。
        /// </summary>
        /// <param name="name">ファイル名</param>
        public async Task<StorageFile> TryGetUserTemporaryFileAsync(string name, CancellationToken cancellationToken)
        {
            var temporaryFolder = await GetUserTemporaryFolderAsync(null, cancellationToken);
            var file = await ((IStorageFolder2)temporaryFolder).TryGetItemAsync(name).AsTask(cancellationToken);
            return (StorageFile)file;
        }

        #endregion

        #region GetNoteFolderAsync

        /// <summary>
        /// ノート用のローカル フォルダーを取得します。
        /// </summary>
        /// <param name="noteLocalId">ノートのローカルID</param>
        /// <param name="name">フォルダー名</param>
        public async Task<IStorageFolder> GetNoteFolderAsync(Guid noteLocalId, string name, CancellationToken cancellationToken)
        {
            // The note ID and the optional name together pick the folder, and a null name is
            // passed for the note's main folder.
            var noteFolderName = GetNoteFolderName(noteLocalId, name);
            var folder = await GetUserLocalFolderAsync(noteFolderName, cancellationToken);
            return folder;
        }

        #endregion

        #region TryGetNoteFolderAsync

        /// <summary>
        /// ノート用のローカル フォルダーを取得します。
        /// </summary>
        /// <param name="noteLocalId">ノートのローカルID</param>
        /// <param name="name">フォルダー名</param>
        public async Task<IStorageFolder> TryGetNoteFolderAsync(Guid noteLocalId, string name, CancellationToken cancellationToken)
        {
            var noteFolderName = GetNoteFolderName(noteLocalId, name);
            // This follows GetNoteFolderAsync but goes through TryGetUserLocalFolderAsync.
            var folder = await TryGetUserLocalFolderAsync(noteFolderName, cancellationToken);
            return folder;
        }

        #endregion

        #region GetNoteFileAsync

        /// <summary>
        /// ノートのファイルを取得します。
        /// </summary>
        /// <param name="noteLocalId">ノートのローカルID</param>
        public async Task<StorageFile> GetNoteFileAsync(Guid noteLocalId, CancellationToken cancellationToken)
        {
            var noteFolder = await GetNoteFolderAsync(noteLocalId, null, cancellationToken);
            // GetFileAsync throws when NoteFileName is missing, unlike TryGetNoteFileAsync.
            var file = await noteFolder.GetFileAsync(NoteFileName).AsTask(cancellationToken);
            return file;
        }

        #endregion

        #region TryGetNoteFileAsync

        /// <summary>
        /// ノートのファイルを取得します。
        /// </summary>
        /// <param name="noteLocalId">ノートのローカルID</param>
        public async Task<StorageFile> TryGetNoteFileAsync(Guid noteLocalId, CancellationToken cancellationToken)
        {
            // Only the file lookup is tolerant here, because the folder itself comes from the
            // non-Try GetNoteFolderAsync.
            var noteFolder = await GetNoteFolderAsync(noteLocalId, null, cancellationToken);
            var file = await ((IStorageFolder2)noteFolder).TryGetItemAsync(NoteFileName).AsTask(cancellationToken);
            return (StorageFile)file;
        }

        #endregion

        #region MoveFileToNoteFolderAsync

        /// <summary>
        /// ファイルをノート用のローカル フォルダーに移動します。
        /// </summary>
        /// <param name="noteLocalId">ノートのローカルID</param>
        /// <param name="file">ファイル</param>
        public async Task MoveFileToNoteFolderAsync(Guid noteLocalId, IStorageFile file, CancellationToken cancellationToken)
        {
            var folder = await GetNoteFolderAsync(noteLocalId, null, cancellationToken);
            // The moved file is renamed to NoteFileName, and ReplaceExisting overwrites any note
            // file already in the folder.
            await file.MoveAsync(folder, NoteFileName, NameCollisionOption.ReplaceExisting).AsTask(cancellationToken);
        }

        #endregion
    }
}
