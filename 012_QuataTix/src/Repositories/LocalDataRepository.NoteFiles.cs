/*
 * Finds each note's folder and file under the signed-in user's local data folder, and finds
 * document attachment layer files in server temporary storage. Note paths are built as
 * Notes\{noteLocalId} relative to the user folder. The Get variants create that note folder when
 * it is missing, while the Try variants return null instead. Each note method first resolves the
 * user folder, then opens the note folder, then looks up either an optional named subfolder or the
 * note file. Helpers build the note folder name, resolve the server data root for the signed-in
 * user, and load a file by path while keeping cancellation distinct from a missing file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using DravoNia.Foundation;
using QuataTix.Models.Documents;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Strings;
using QuataTix.Repositories.PathResolvers;
using Prism.Windows.AppModel;

namespace QuataTix.Repositories
{
    public sealed partial class LocalDataRepository
    {
        # region User Local Data

        # endregion

        # region Local Note Data
        public async Task<IStorageFolder> GetNoteFolderAsync(Guid noteLocalId, string name, CancellationToken cancellationToken)
        {
            // 端末のローカル データ ディレクトリ
            // ユーザ毎のノート格納用フォルダ: the signed-in user's folder, created when missing
            var folderPath = (await CreateUserLocalFolderAsync(null, cancellationToken)).Path;

            // GetNoteFolderName is given null, so this is only Notes\{noteLocalId}; the name
            // argument is looked up separately below rather than joined into this path.
            var localFolderUri = GetNoteFolderName(noteLocalId, null);
            var folder =
                await StorageFolder.GetFolderFromPathAsync(folderPath).AsTask(cancellationToken);
            // OpenIfExists reuses an existing note folder, so repeated calls for one note id reach
            // the same folder instead of failing or creating a renamed copy.
            folder = await folder.CreateFolderAsync(localFolderUri, CreationCollisionOption.OpenIfExists).AsTask(cancellationToken);

            // With a name, a matching subfolder is returned; a file of that name, a missing item
            // or a failed lookup all fall back to the note folder, because the as cast gives null
            // for anything that is not a folder.
            if (string.IsNullOrEmpty(name))
                return folder;

            // フォルダ（注釈付きのファイル名）があるならそれを返す、ないなら元ファイルのフォルダを返す
            return await folder.TryGetItemAsync(name).AsTask(cancellationToken)
                .RunAndCatch(_ => Task.FromResult(default(IStorageItem))) as IStorageFolder ?? folder;
        }

        /// <summary>
        /// 指定されたノートのローカル フォルダを取得する。
        /// 注釈付ファイルが存在する場合はその親フォルダを返し、存在しない場合は元ファイルの親フォルダを返す。
        /// </summary>
        /// <param name="noteLocalId"></param>
        /// <param name="name"></param>
        /// <param name="cancellationToken"></param>
        /// <returns>存在する場合はローカル フォルダ、存在しない場合はnull</returns>
        public async Task<IStorageFolder> TryGetNoteFolderAsync(Guid noteLocalId, string name, CancellationToken cancellationToken)
        {
            // 端末のローカル データ ディレクトリ
            // ユーザ毎のノート格納用フォルダ: the signed-in user's folder, created when missing
            var folderPath = (await CreateUserLocalFolderAsync(null, cancellationToken)).Path;

            var localFolderUri = GetNoteFolderName(noteLocalId, null);
            var folder =
                await StorageFolder.GetFolderFromPathAsync(folderPath).AsTask(cancellationToken);
            // Unlike GetNoteFolderAsync this does not create the folder; the fallback passed to
            // RunAndCatch turns a failed lookup into null, which is checked next.
            folder = await folder.GetFolderAsync(localFolderUri).AsTask(cancellationToken)
                .RunAndCatch(_ => Task.FromResult(default(StorageFolder)));
            if (folder == null)
                return null;

            if (string.IsNullOrEmpty(name))
                return folder;

            // フォルダ（注釈付きのファイル名）があるならそれを返す、ないなら元ファイルのフォルダを返す
            return await folder.TryGetItemAsync(name).AsTask(cancellationToken)
                .RunAndCatch(_ => Task.FromResult(default(IStorageItem))) as IStorageFolder ?? folder;
        }

        public async Task<StorageFile> GetNoteFileAsync(Guid noteLocalId, CancellationToken cancellationToken)
        {
            // 端末のローカル データ ディレクトリ
            // ユーザ毎のノート格納用フォルダ: the signed-in user's folder, created when missing
            var folderPath = (await CreateUserLocalFolderAsync(null, cancellationToken)).Path;

            var localFolderUri = GetNoteFolderName(noteLocalId, null);
            var folder =
                await StorageFolder.GetFolderFromPathAsync(folderPath).AsTask(cancellationToken);
            folder = await folder.CreateFolderAsync(localFolderUri, CreationCollisionOption.OpenIfExists).AsTask(cancellationToken);

            // The folder is created if missing, but the note file is not. A missing note file makes
            // GetFileAsync throw.
            return await folder.GetFileAsync(NoteFileName).AsTask(cancellationToken);
        }

        /// <summary>
        /// 指定されたノートのファイルを取得する。
        /// </summary>
        /// <param name="noteLocalId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns>存在する場合はファイル、ノートが存在しない場合はnull</returns>
        public async Task<StorageFile> TryGetNoteFileAsync(Guid noteLocalId, CancellationToken cancellationToken)
        {
            // 端末のローカル データ ディレクトリ
            // ユーザ毎のノート格納用フォルダ: the signed-in user's folder, created when missing
            var folderPath = (await CreateUserLocalFolderAsync(null, cancellationToken)).Path;

            var localFolderUri = GetNoteFolderName(noteLocalId, null);
            var folder =
                await StorageFolder.GetFolderFromPathAsync(folderPath).AsTask(cancellationToken);
            // This is the same lookup without creation as TryGetNoteFolderAsync, so asking for a
            // note that does not exist leaves no empty note folder behind.
            folder = await folder.GetFolderAsync(localFolderUri).AsTask(cancellationToken)
                .RunAndCatch(_ => Task.FromResult(default(StorageFolder)));

            if (folder == null)
                return null;

            // A missing note file gives null here, not an exception.
            return await folder.GetFileAsync(NoteFileName).AsTask(cancellationToken)
                .RunAndCatch(_ => Task.FromResult(default(StorageFile)));
        }

        public async Task<StorageFile> TryGetDocumentAttachmentLayerFileAsync(long documentId,
            int page,
            DocumentAttachmentLayerType layerType, CancellationToken cancellationToken)
        {
            var name = DocumentPathResolver.GetLocalAttachmentLayerFilePath(documentId, page, layerType);

            // The layer file where CreateDocumentAttachmentLayerFileAsync and
            // MoveDocumentAttachmentLayerFileToTemporaryAsync put it; a missing one gives null.
            var f = await GetServerTemporaryStorageFileAsync(name, cancellationToken);
            return f;
        }



        # endregion

        #region helper

        /// <summary>
        /// Builds Notes\{noteLocalId} with the default Guid format and invariant culture, and
        /// appends name with Path.Combine when it is non-empty, so name a.pdf gives
        /// Notes\{noteLocalId}\a.pdf; the note methods above pass null.
        /// </summary>
        private string GetNoteFolderName(Guid noteLocalId, string name)
        {
            // ローカル ストレージに保存するファイルをフォルダに格納する
            var folderName = string.Format(CultureInfo.InvariantCulture, "Notes\\{0}", noteLocalId);
            if (!string.IsNullOrEmpty(name))
                return Path.Combine(folderName, name);
            return folderName;
        }

        /// <summary>
        /// データを格納するルート フォルダのパスを取得する
        /// </summary>
        private async Task<string> GetServerLocalFolderPathRootAsync(string name)
        {
            // Joins the given name onto the signed-in user's server data root through
            // GetServerLocalFolderPath.
            var localFolderPath = await GetServerLocalFolderPathRootAsync();
            return GetServerLocalFolderPath(localFolderPath, name);
        }

        /// <summary>
        /// データを格納するルート フォルダのパスを取得する
        /// </summary>
        private async Task<string> GetServerLocalFolderPathRootAsync()
        {
            // The root depends on the signed-in user's server information, so _signedInUser must
            // be set before this is called.
            return await _pathRootProvider.GetServerLocalDataPathRootAsync(_signedInUser.ServerInformation);
        }

        /// <summary>
        /// Loads a file by absolute path and returns null when the lookup fails for any reason
        /// other than cancellation.
        /// </summary>
        private static async Task<StorageFile> TryGetStorageFileAsync(string localUri, CancellationToken cancellationToken)
        {
            try
            {
                return await StorageFile.GetFileFromPathAsync(localUri)
                    .AsTask(cancellationToken);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown so callers see it as cancellation rather than as a
                // missing file; TaskCanceledException derives from OperationCanceledException, so
                // it is rethrown too.
                throw;
            }
            catch (Exception)
            {
                // 削除済みの場合は無視する
                return null;
            }
        }

        #endregion
    }
}
