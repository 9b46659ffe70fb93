// Members of LocalDataRepository that nothing built calls, moved here unchanged; out of the build
// (see README, "Out of the build"). From LocalDataRepository.NoteFiles.cs: another version of the note-file
// and document-layer members, whose jobs the built pieces .UserTemporaryFiles, .NotesAndDocumentLayers and .ThumbnailSnapshots hold under other names. From
// LocalDataRepository.cs and .ThumbnailSnapshots.cs: DeleteAssetFilesAsync and the archive overload of
// MeasureFolderSizeAsync, written against RemoteSignedInUser and Configurations.ArchiveSettings,
// which exist nowhere.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using DravoNia.Foundation;
using QuataTix.Models.Documents;
using QuataTix.Models.Remote;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Strings;
using Prism.Windows.AppModel;

namespace QuataTix.Repositories
{
    public sealed partial class LocalDataRepository
    {
        /// <summary>
        /// Copies the file and the attachments beside it into the note's folder, then deletes the
        /// source. The target is the per-user folder under the server-local root, named by the
        /// signed-in user's SignInId. Inside it sits a note folder named by
        /// GetNoteFolderName(noteLocalId, null), which is created if missing. The file lands there
        /// under the fixed PDF resource name, and the pageAttachments and annotations folders next
        /// to the source are copied after it.
        /// </summary>
        public async Task MoveToNoteFolderAsync(Guid noteLocalId, IStorageFile file, CancellationToken cancellationToken)
        {
            // The null check comes before any folder is opened or created, so a null file leaves
            // the disk untouched.
            if (file == null)
                throw new ArgumentNullException("file");

            // 端末のローカル データ ディレクトリ
            var folderPath = await GetServerLocalFolderPathRootAsync();

            // ユーザ毎のノート格納用フォルダ
            var uniqueId = _signedInUser.SignInId;
            // The root path is combined with the signed-in user's id, so each user's notes live in
            // a separate folder.
            folderPath = GetServerLocalFolderPath(folderPath, uniqueId);

            var folder = RuntimeHelper.ToCrossPlatform(
                await StorageFolder.GetFolderFromPathAsync(folderPath).AsTask(cancellationToken));
            // OpenIfExists makes repeated calls for the same note reuse one folder instead of
            // failing.
            folder = await folder.CreateFolderAsync(GetNoteFolderName(noteLocalId, null), CreationCollisionOption.OpenIfExists)
                 .AsTask(cancellationToken);

            // An IStorageFile that is not already a StorageFile is opened again from its path,
            // because the steps below need StorageFile members.
            var storageFile = file as StorageFile;
            if (storageFile == null)
                storageFile =
                    RuntimeHelper.ToCrossPlatform(
                        await StorageFile.GetFileFromPathAsync((string)file.Path)
                            .AsTask(cancellationToken));

            // This copy is given a name but no collision option, so it fails when the note folder
            // already holds a file of that name. That failure comes before any attachment is
            // copied and before the source is deleted.
            await storageFile.CopyAsync(folder, ConstantStrings.ResourceNames.PdfFileNameForDravoNiaPdf).AsTask(cancellationToken);

            // Attachments are looked for in the source file's own directory, not in the note
            // folder. Opening pageAttachments there with OpenIfExists creates an empty folder
            // beside the source when none exists, and the loop then simply finds nothing.
            var localFolder = await StorageFolder.GetFolderFromPathAsync(Path.GetDirectoryName(storageFile.Path)).AsTask(cancellationToken);

            // ページ添付情報
            var pageAttachments = await localFolder.CreateFolderAsync("pageAttachments", CreationCollisionOption.OpenIfExists).AsTask(cancellationToken);
            // Files are copied straight into the note's pageAttachments folder under their own
            // names. Each subfolder is copied one level deep, taking only its files, so folders
            // nested inside it are not copied. The destination folder is opened again for each
            // item through OpenIfExists.
            foreach (var item in (await pageAttachments.GetItemsAsync().AsTask(cancellationToken)))
            {
                var f = item as StorageFile;
                if (f != null)
                    await f.CopyAsync(await folder.CreateFolderAsync("pageAttachments", CreationCollisionOption.OpenIfExists).AsTask(cancellationToken),
                        f.Name).AsTask(cancellationToken);
                else
                {
                    var subFolder = item as StorageFolder;
                    // Items that are neither a file nor a folder are skipped.
                    if (subFolder == null) continue;

                    var dest = await (await folder.CreateFolderAsync("pageAttachments", CreationCollisionOption.OpenIfExists).AsTask(cancellationToken))
                        .CreateFolderAsync(subFolder.DisplayName,
                            CreationCollisionOption.OpenIfExists).AsTask(cancellationToken);

                    // Each file keeps its name, and a same-named file already in the destination
                    // subfolder makes its copy throw.
                    foreach (var fileResult in await subFolder.GetFilesAsync().AsTask(cancellationToken)) await fileResult.CopyAsync(dest).AsTask(cancellationToken);
                }
            }

            // 注釈
            var annotations = await localFolder.CreateFolderAsync("annotations", CreationCollisionOption.OpenIfExists).AsTask(cancellationToken);
            // Only subfolders of annotations are copied, each into a same-named subfolder of the
            // note's annotations folder; files lying directly in annotations are left behind.
            foreach (var subFolder in await annotations.GetFoldersAsync().AsTask(cancellationToken))
            {
                var dest = await (await folder.CreateFolderAsync("annotations", CreationCollisionOption.OpenIfExists).AsTask(cancellationToken))
                    .CreateFolderAsync(subFolder.DisplayName,
                        CreationCollisionOption.OpenIfExists).AsTask(cancellationToken);

                foreach (var f in await subFolder.GetFilesAsync().AsTask(cancellationToken)) await f.CopyAsync(dest).AsTask(cancellationToken);
            }

            // The source is deleted only after every copy above has finished, so an exception in
            // any copy leaves it in place; PermanentDelete removes it without going through the
            // recycle bin.
            await file.DeleteAsync(StorageDeleteOption.PermanentDelete).AsTask(cancellationToken);
        }

        /// <summary>
        /// 指定されたファイルをノートのローカル格納場所に、コピーして移動する。
        /// </summary>
        /// <param name="noteLocalId"></param>
        /// <param name="file">ローカルのファイル. e.g., C:\source.txt （ローカルのパスを想定。）</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public async Task CopyToNoteFolderAsync(Guid noteLocalId, IStorageFile file, CancellationToken cancellationToken)
        {
            // Same steps as MoveToNoteFolderAsync, including creating empty pageAttachments and
            // annotations folders beside the source when they are missing, but the source file is
            // kept.
            if (file == null)
                throw new ArgumentNullException("file");

            // 端末のローカル データ ディレクトリ
            var folderPath = await GetServerLocalFolderPathRootAsync();

            // ユーザ毎のノート格納用フォルダ
            var uniqueId = _signedInUser.SignInId;
            folderPath = GetServerLocalFolderPath(folderPath, uniqueId);

            var folder = RuntimeHelper.ToCrossPlatform(
                await StorageFolder.GetFolderFromPathAsync(folderPath).AsTask(cancellationToken));
            folder = await folder.CreateFolderAsync(GetNoteFolderName(noteLocalId, null), CreationCollisionOption.OpenIfExists).AsTask(cancellationToken);

            var storageFile = file as StorageFile;
            if (storageFile == null)
                storageFile =
                    RuntimeHelper.ToCrossPlatform(
                        await StorageFile.GetFileFromPathAsync((string)file.Path).AsTask(cancellationToken));

            await storageFile.CopyAsync(folder, ConstantStrings.ResourceNames.PdfFileNameForDravoNiaPdf).AsTask(cancellationToken);

            var localFolder = await StorageFolder.GetFolderFromPathAsync(Path.GetDirectoryName(storageFile.Path)).AsTask(cancellationToken);

            var pageAttachments = await localFolder.CreateFolderAsync("pageAttachments", CreationCollisionOption.OpenIfExists).AsTask(cancellationToken);
            foreach (var item in (await pageAttachments.GetItemsAsync().AsTask(cancellationToken)))
            {
                var f = item as StorageFile;
                if (f != null)
                    await f.CopyAsync(await folder.CreateFolderAsync("pageAttachments", CreationCollisionOption.OpenIfExists).AsTask(cancellationToken),
                        f.Name).AsTask(cancellationToken);
                else
                {
                    var subFolder = item as StorageFolder;
                    if (subFolder == null) continue;

                    var dest = await (await folder.CreateFolderAsync("pageAttachments", CreationCollisionOption.OpenIfExists).AsTask(cancellationToken))
                        .CreateFolderAsync(subFolder.DisplayName,
                            CreationCollisionOption.OpenIfExists).AsTask(cancellationToken);

                    foreach (var fileResult in await subFolder.GetFilesAsync().AsTask(cancellationToken)) await fileResult.CopyAsync(dest).AsTask(cancellationToken);
                }
            }

            // 注釈
            var annotations = await localFolder.CreateFolderAsync("annotations", CreationCollisionOption.OpenIfExists).AsTask(cancellationToken);
            foreach (var subFolder in await annotations.GetFoldersAsync().AsTask(cancellationToken))
            {
                var dest = await (await folder.CreateFolderAsync("annotations", CreationCollisionOption.OpenIfExists).AsTask(cancellationToken))
                    .CreateFolderAsync(subFolder.DisplayName,
                        CreationCollisionOption.OpenIfExists).AsTask(cancellationToken);

                foreach (var f in await subFolder.GetFilesAsync().AsTask(cancellationToken)) await f.CopyAsync(dest).AsTask(cancellationToken);
            }
        }

        /// <summary>
        /// Copies a note's PDF, page attachments and annotation folders from one note folder to
        /// another under the same user folder. The source note folder and its PDF must exist, or
        /// GetFolderAsync or GetFileAsync throws. The destination note folder is reused if present
        /// and created otherwise.
        /// </summary>
        public async Task CopyNoteFileAsync(Guid sourceNoteLocalId, Guid destinationNoteLocalId, CancellationToken cancellationToken)
        {
            // 文書ファイルのコピー
            var dataFolderPath = await GetServerLocalFolderPathRootAsync();
            var uniqueId = _signedInUser.SignInId;
            dataFolderPath = GetServerLocalFolderPath(dataFolderPath, uniqueId);

            // Opened from the combined path, so a missing user folder makes this call throw.
            var dataFolder = await StorageFolder.GetFolderFromPathAsync(dataFolderPath);

            var noteParentFolder = await dataFolder.GetFolderAsync(GetNoteFolderName(sourceNoteLocalId, null))
                .AsTask(cancellationToken);

            // A failed lookup of the destination is turned into null by the handler, and the next
            // lines use that null as the signal to create the folder.
            var newNoteParentFolder = await dataFolder.GetFolderAsync(GetNoteFolderName(destinationNoteLocalId, null))
                    .AsTask(cancellationToken).RunAndCatch(_ => Task.FromResult(default(StorageFolder)));
            if (newNoteParentFolder == null)
                newNoteParentFolder = await dataFolder.CreateFolderAsync(GetNoteFolderName(destinationNoteLocalId, null));

            // ファイルのコピー
            var file = await noteParentFolder.GetFileAsync(ConstantStrings.ResourceNames.PdfFileNameForDravoNiaPdf)
                .AsTask(cancellationToken);

            // Copied under its own name with the default collision option, so a destination that
            // already holds the PDF makes this call throw.
            await file.CopyAsync(newNoteParentFolder);

            // ページの添付ファイルのコピー
            var pageAttachmentsFolder = await noteParentFolder.TryGetItemAsync("pageAttachments")
                .AsTask(cancellationToken) as StorageFolder;

            // TryGetItemAsync gives null when nothing has that name, and the cast gives null when
            // the item is a file, so in both cases the page attachments are skipped.
            if (pageAttachmentsFolder != null)
            {
                // Created without a collision option, so a destination that already has a
                // pageAttachments folder makes this throw; the same holds for annotations below.
                var destPageAttachments = await newNoteParentFolder.CreateFolderAsync("pageAttachments");

                foreach (var item in (await pageAttachmentsFolder.GetItemsAsync().AsTask(cancellationToken)))
                {
                    var f = item as StorageFile;
                    if (f != null)
                        await f.CopyAsync(destPageAttachments, f.Name);
                    else
                    {
                        var subFolder = item as StorageFolder;
                        if (subFolder == null) continue;

                        // Unlike the parent folder, each subfolder is opened if it already exists;
                        // only its top-level files are copied.
                        var d = await destPageAttachments.CreateFolderAsync(subFolder.DisplayName,
                            CreationCollisionOption.OpenIfExists).AsTask(cancellationToken);

                        foreach (var InnerItem in await subFolder.GetFilesAsync().AsTask(cancellationToken)) await InnerItem.CopyAsync(d).AsTask(cancellationToken);
                    }
                }
            }

            // 注釈の添付ファイル
            var annotationsFolder = await noteParentFolder.TryGetItemAsync("annotations")
                .AsTask(cancellationToken) as StorageFolder;

            if (annotationsFolder != null)
            {
                var destAnnotations = await newNoteParentFolder.CreateFolderAsync("annotations");

                foreach (var subFolder in (await annotationsFolder.GetFoldersAsync().AsTask(cancellationToken)))
                {
                    // These subfolders are created without OpenIfExists, so a same-named one in
                    // the destination throws.
                    var d = await destAnnotations.CreateFolderAsync(subFolder.DisplayName);
                    foreach (var InnerItem in await subFolder.GetFilesAsync().AsTask(cancellationToken)) await InnerItem.CopyAsync(d).AsTask(cancellationToken);
                }
            }
        }

        /// <summary>
        /// ローカル格納場所のファイルを移動する
        /// </summary>
        /// <param name="sourceNoteLocalId">移動元</param>
        /// <param name="destinationNoteLocalId">移動先</param>
        /// <param name="cancellationToken"></param>
        public async Task MoveNoteFileAsync(Guid sourceNoteLocalId, Guid destinationNoteLocalId, CancellationToken cancellationToken)
        {
            // The copy runs first and the delete afterwards, so the source note folder is removed
            // only when the whole copy succeeded.
            await CopyNoteFileAsync(sourceNoteLocalId, destinationNoteLocalId, cancellationToken);

            // The user's data folder is resolved again exactly as CopyNoteFileAsync does, to find
            // the source folder to delete.
            var dataFolderPath = await GetServerLocalFolderPathRootAsync();
            var uniqueId = _signedInUser.SignInId;
            dataFolderPath = GetServerLocalFolderPath(dataFolderPath, uniqueId);
            var dataFolder = await StorageFolder.GetFolderFromPathAsync(dataFolderPath);

            // 削除
            var noteFolder = (await dataFolder.GetFolderAsync(GetNoteFolderName(sourceNoteLocalId, null)).AsTask(cancellationToken));
            // DeleteAsync is called without an option here, unlike the PermanentDelete used in
            // MoveToNoteFolderAsync.
            await noteFolder.DeleteAsync();
        }

        /// <summary>
        /// Copies the file into the note's page markup folder, inside the subfolder for the layer
        /// type, under the name from GetDocumentAttachmentLayerFileName. It then records a
        /// timestamp for the new path; the source file is not deleted.
        /// </summary>
        public async Task MoveToDocumentAttachmentLayerFolderAsync(long documentId,
            int page,
            DocumentAttachmentLayerType layerType, StorageFile file, CancellationToken cancellationToken)
        {
            // The note folder is resolved first for the substring test that follows. Any file
            // whose path contains the note folder's path, including one already at the target, is
            // left alone: it is not copied and gets no timestamp.
            var folder = await this.GetNoteFolderAsync(documentId, cancellationToken);

            // もし同じだったら実施しない
            if (file.Path.Contains(folder.Path)) return;

            var fileName = GetDocumentAttachmentLayerFileName(documentId, page, layerType);

            var pageMarkupFolder =
                await folder.CreateFolderAsync(ConstantStrings.ResourceNames.PageMarkupFolderName,
                    CreationCollisionOption.OpenIfExists).AsTask(cancellationToken);

            var annotationLayerFolder =
                await pageMarkupFolder.CreateFolderAsync(GetDocumentAttachmentLayerSubFolderName(layerType),
                    CreationCollisionOption.OpenIfExists).AsTask(cancellationToken);

            // Used when no layer file exists yet. It makes a copy that replaces any existing file
            // and hands three logged fallbacks to RunAndCatch. One fallback copies under a
            // generated unique name, one copies with the default option, and one deletes the item
            // of that name before copying.
            Func<Task<StorageFile>> local =
                async () => await file.CopyAsync(annotationLayerFolder, fileName, NameCollisionOption.ReplaceExisting).AsTask(cancellationToken).RunAndCatch(async ex =>
                {
                    _logger.Error(MethodBase.GetCurrentMethod(), ex);
                    return await file.CopyAsync(annotationLayerFolder, fileName, NameCollisionOption.GenerateUniqueName).AsTask(cancellationToken);
                }, async ex =>
                {
                    _logger.Error(MethodBase.GetCurrentMethod(), ex);
                    return await file.CopyAsync(annotationLayerFolder, fileName).AsTask(cancellationToken);
                }, async ex =>
                {
                    _logger.Error(MethodBase.GetCurrentMethod(), ex);

                    var f = await annotationLayerFolder
                        .TryGetItemAsync(fileName).AsTask(cancellationToken).RunAndCatch(
                            _ => Task.FromResult(default(IStorageItem)));

                    if (f != null) await f.DeleteAsync();

                    return await file.CopyAsync(annotationLayerFolder, fileName).AsTask(cancellationToken);
                });

            // Used when the layer file already exists. The old file is deleted first, with lookup
            // errors logged and treated as absent, and the copy then goes to the exact target
            // name.
            Func<Task<StorageFile>> temp = async () =>
            {
                var f = await annotationLayerFolder
                    .TryGetItemAsync(fileName).AsTask(cancellationToken).RunAndCatch(
                        async ex =>
                        {
                            _logger.Error(MethodBase.GetCurrentMethod(), ex);
                            return (IStorageItem)null;
                        });

                if (f != null) await f.DeleteAsync();

                return await file.CopyAsync(annotationLayerFolder, GetDocumentAttachmentLayerFileName(documentId, page, layerType)).AsTask(cancellationToken);
            };

            IStorageItem item = null;

            // GenerateUniqueName でファイル名を変更する場合は、既に存在するかどうかのチェックを行わなければならない
            var exists = await FileExistsAsync(documentId, layerType, page, cancellationToken);

            //存在しているなら 消して移動。
            if (exists)
            {
                item = await temp();
            }
            else
            {
                //存在してないなら 普通に移動
                item = await local();
            }

            // item はファイルのみのためキャストOK
            var newStorageFile = item as StorageFile;
            // Without a StorageFile from the copy there is no path to key the timestamp on, so
            // nothing is recorded.
            if (newStorageFile == null) return;

            // Stores the current time through ToUnixTimestampMilliseconds under the
            // AttachmentTimestamp type, keyed by the copy's full path; the thumbnail methods below
            // use DateTimes.GetUtcNowTimestampMicroseconds instead.
            await
                AppSettingsRepository.Instance.SetValueAsync(newStorageFile.Path,
                    DateTime.Now.ToUnixTimestampMilliseconds(), LocalDataType.AttachmentTimestamp);
        }

        /// <summary>
        /// Leaves an empty layer file at the target name, replacing any earlier one. The page
        /// markup folder is opened or created, and the layer subfolder is used if found or created
        /// if not. Any existing file with the target name is deleted, and then a new empty file is
        /// created.
        /// </summary>
        public async Task CreateEmptyDocumentAttachmentLayerFileAsync(long documentId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken)
        {
            var noteParentFolder = await GetNoteFolderAsync(documentId, cancellationToken);

            var pageMarkupFolder =
                await noteParentFolder
                    .CreateFolderAsync(ConstantStrings.ResourceNames.PageMarkupFolderName, CreationCollisionOption.OpenIfExists)
                    .AsTask(cancellationToken);

            // When the lookup finds nothing, or finds a file rather than a folder, the null from
            // the cast sends control to the create call.
            var anotationLayerFolder =
                await pageMarkupFolder
                        .TryGetItemAsync(GetDocumentAttachmentLayerSubFolderName(layerType))
                        .AsTask(cancellationToken)
                    as StorageFolder
                ??
                await pageMarkupFolder
                    .CreateFolderAsync(GetDocumentAttachmentLayerSubFolderName(layerType))
                    .AsTask(cancellationToken);

            var newFilename = GetDocumentAttachmentLayerFileName(documentId, page, layerType);

            var f = await anotationLayerFolder.TryGetItemAsync(newFilename).AsTask(cancellationToken)
                .RunAndCatch(_ => Task.FromResult(default(IStorageItem)));

            if (f != null)
                await f.DeleteAsync().AsTask(cancellationToken);

            // CreateFileAsync without an option fails on an existing name, which is why the delete
            // above must come first.
            await anotationLayerFolder.CreateFileAsync(newFilename).AsTask(cancellationToken);
        }

        /// <summary>
        /// Walks the note folder, the page markup folder, the snapshot subfolder and the file in
        /// turn. Only a failed lookup of the file itself becomes null. A missing page markup folder
        /// or snapshot subfolder makes GetFolderAsync throw, and an item of that name that is a
        /// folder gives null through the cast.
        /// </summary>
        public async Task<StorageFile> TryGetDocumentAttachmentLayerSnapshotFileAsync(long documentId,
            long snapshotId,
            int page,
            DocumentAttachmentLayerType layerType,
            CancellationToken cancellationToken)
        {
            var name = GetDocumentAttachmentLayerSnapshotFileName(documentId, page, layerType, snapshotId);

            var f =
                await
                    (await
                        (await
                            (await GetNoteFolderAsync(documentId, cancellationToken)).GetFolderAsync(
                                ConstantStrings.ResourceNames.PageMarkupFolderName).AsTask(cancellationToken)).GetFolderAsync(
                                    GetDocumentAttachmentLayerSnapshotSubFolderName(layerType))
                            .AsTask(cancellationToken)).GetItemAsync(name).AsTask(cancellationToken).RunAndCatch(
                                _ => Task.FromResult(default(IStorageItem))) as StorageFile;
            return f;
        }

        /// <summary>
        /// Snapshot counterpart of MoveToDocumentAttachmentLayerFolderAsync: names come from
        /// GetDocumentAttachmentLayerSnapshotFileName and existence from FileExistsAsnapshotAsync.
        /// No timestamp is recorded, and the source file is kept.
        /// </summary>
        public async Task MoveToDocumentAttachmentLayerSnapshotFolderAsync(long documentId,
            long snapshotId,
            int page,
            DocumentAttachmentLayerType layerType,
            StorageFile file, CancellationToken cancellationToken)
        {
            if (file == null)
                throw new ArgumentNullException("file");

            // The note folder is resolved first for the substring test that follows, which leaves
            // any file already inside it where it is.
            var folder = await this.GetNoteFolderAsync(documentId, cancellationToken);

            // もし同じだったら実施しない
            if (file.Path.Contains(folder.Path)) return;

            var fileName = GetDocumentAttachmentLayerSnapshotFileName(documentId, page, layerType, snapshotId);

            var pageMarkupFolder =
                await
                    folder.CreateFolderAsync(ConstantStrings.ResourceNames.PageMarkupFolderName,
                        CreationCollisionOption.OpenIfExists).AsTask(cancellationToken);

            // The snapshot subfolder is found or created in one of three ways. It is taken from
            // the lookup, or created by the error handler after logging, or created with
            // OpenIfExists when the lookup gives null or a non-folder.
            var annotationLayerFolder =
                await pageMarkupFolder.TryGetItemAsync(GetDocumentAttachmentLayerSnapshotSubFolderName(layerType)).AsTask(cancellationToken)
                    .RunAndCatch(async ex =>
                    {
                        _logger.Error(MethodBase.GetCurrentMethod(), ex);
                        return (IStorageItem)await pageMarkupFolder.CreateFolderAsync(GetDocumentAttachmentLayerSnapshotSubFolderName(layerType)).AsTask(cancellationToken);
                    }) as StorageFolder
                ??
                await
                    pageMarkupFolder.CreateFolderAsync(
                        GetDocumentAttachmentLayerSnapshotSubFolderName(layerType),
                        CreationCollisionOption.OpenIfExists).AsTask(cancellationToken);

            Func<Task<StorageFile>> local =
                async () => await file.CopyAsync(annotationLayerFolder, fileName, NameCollisionOption.ReplaceExisting).AsTask(cancellationToken).RunAndCatch(async ex =>
                {
                    _logger.Error(MethodBase.GetCurrentMethod(), ex);
                    return await file.CopyAsync(annotationLayerFolder, fileName, NameCollisionOption.GenerateUniqueName).AsTask(cancellationToken);
                }, async ex =>
                {
                    _logger.Error(MethodBase.GetCurrentMethod(), ex);
                    return await file.CopyAsync(annotationLayerFolder, fileName).AsTask(cancellationToken);
                }, async ex =>
                {
                    _logger.Error(MethodBase.GetCurrentMethod(), ex);

                    var f = await annotationLayerFolder
                            .TryGetItemAsync(fileName).AsTask(cancellationToken).RunAndCatch(
                                _ => Task.FromResult(default(IStorageItem)));

                    if (f != null) await f.DeleteAsync();

                    return await file.CopyAsync(annotationLayerFolder, fileName).AsTask(cancellationToken);
                });

            Func<Task<StorageFile>> temp = async () =>
            {
                var f = await annotationLayerFolder
                        .TryGetItemAsync(fileName).AsTask(cancellationToken)
                        .RunAndCatch(async ex =>
                        {
                            _logger.Error(MethodBase.GetCurrentMethod(), ex);
                            return (IStorageItem)null;
                        });

                if (f != null) await f.DeleteAsync();

                return
                    await
                        file.CopyAsync(annotationLayerFolder,
                            GetDocumentAttachmentLayerSnapshotFileName(documentId, page, layerType, snapshotId))
                            .AsTask(cancellationToken);
            };

            // FileExistsAsnapshotAsync chooses between deleting the existing snapshot file before
            // copying and the replace-and-fallback chain.
            IStorageItem item = null;

            // GenerateUniqueName でファイル名を変更する場合は、既に存在するかどうかのチェックを行わなければならない
            var exists = await FileExistsAsnapshotAsync(documentId, layerType, page, cancellationToken);

            //存在しているなら 消して移動。
            if (exists)
            {
                item = await temp();
            }
            else
            {
                //存在してないなら 普通に移動
                item = await local();
            }
        }

        /// <summary>
        /// Snapshot counterpart of CreateEmptyDocumentAttachmentLayerFileAsync: an empty file named
        /// by snapshot id, page and layer type replaces any earlier one.
        /// </summary>
        public async Task CreateEmptyDocumentAttachmentLayerSnapshotFileAsync(long documentId, long snapshotId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken)
        {
            var noteParentFolder = await GetNoteFolderAsync(documentId, cancellationToken);

            var pageMarkupFolder =
                await
                    noteParentFolder.CreateFolderAsync(ConstantStrings.ResourceNames.PageMarkupFolderName,
                        CreationCollisionOption.OpenIfExists).AsTask(cancellationToken);

            var anotationLayerFolder = await
                pageMarkupFolder.TryGetItemAsync(GetDocumentAttachmentLayerSnapshotSubFolderName(layerType)).AsTask(cancellationToken)
                    .RunAndCatch(async ex =>
                    {
                        _logger.Error(MethodBase.GetCurrentMethod(), ex);
                        return (IStorageItem)await
                            pageMarkupFolder.CreateFolderAsync(GetDocumentAttachmentLayerSnapshotSubFolderName(layerType),
                                CreationCollisionOption.OpenIfExists).AsTask(cancellationToken);
                    }) as StorageFolder
                ??
                await
                    pageMarkupFolder.CreateFolderAsync(GetDocumentAttachmentLayerSnapshotSubFolderName(layerType),
                        CreationCollisionOption.OpenIfExists).AsTask(cancellationToken);

            var newFilename = GetDocumentAttachmentLayerSnapshotFileName(documentId, page, layerType, snapshotId);

            var f = await anotationLayerFolder.TryGetItemAsync(newFilename).AsTask(cancellationToken)
                .RunAndCatch(_ => Task.FromResult(default(IStorageItem)));

            if (f != null)
                await f.DeleteAsync().AsTask(cancellationToken);

            await anotationLayerFolder.CreateFileAsync(newFilename).AsTask(cancellationToken);
        }

        /// <summary>
        /// The options are null when extension, size and frame index are the defaults, so the
        /// default name is used; otherwise they go into the name. The file is looked for directly
        /// in the note folder, and any error from that lookup gives null.
        /// </summary>
        public async Task<StorageFile> TryGetDocumentAnnotationThumbnailFileAsync(Document document, string extension,
            ThumbnailSize size,
            uint frameIndex, CancellationToken cancellationToken)
        {
            var options = DocumentThumbnailNameOptions.IsDefault(extension, size, frameIndex)
                ? (DocumentThumbnailNameOptions?)null
                : new DocumentThumbnailNameOptions(extension, size, frameIndex);

            var filename = GetDocumentAnnotationThumbnailName(document, options);
            var noteFolder = await GetNoteFolderAsync(document.Id, cancellationToken);
            return await noteFolder.GetFileAsync(filename).AsTask(cancellationToken)
                .RunAndCatch(_ => Task.FromResult(default(StorageFile)));
        }

        /// <summary>
        /// Copies the file into the note folder under the computed annotation thumbnail name,
        /// replacing any file of that name, and returns the copy's name. When the copy fails, the
        /// computed name is returned anyway and no timestamp is written.
        /// </summary>
        public async Task<string> MoveToDocumentAnnotationThumbnailFolderAsync(Document document,
            StorageFile file,
            string thumbnailExtension,
            ThumbnailSize size,
            uint frameIndex, CancellationToken cancellationToken)
        {
            var options = DocumentThumbnailNameOptions.IsDefault(thumbnailExtension, size, frameIndex) == false
                ? new DocumentThumbnailNameOptions(thumbnailExtension, size, frameIndex)
                : (DocumentThumbnailNameOptions?)null;
            var newFilename = GetDocumentAnnotationThumbnailName(document, options);

            var folder = await this.GetNoteFolderAsync(document.Id, cancellationToken);

            var newStorageFile = await file.CopyAsync(folder, newFilename, NameCollisionOption.ReplaceExisting).AsTask(cancellationToken)
                .RunAndCatch(_ => Task.FromResult(default(StorageFile)));
            if (newStorageFile == null) return newFilename;

            // The timestamp is stored under AnnotationThumbnailTimestamp, keyed by the copy's full
            // path, and only after a successful copy.
            var thumbnailTimeStamp = DateTimes.GetUtcNowTimestampMicroseconds();

            await AppSettingsRepository.Instance.SetValueAsync(
                newStorageFile.Path,
                thumbnailTimeStamp,
                LocalDataType.AnnotationThumbnailTimestamp);

            return newStorageFile.Name;
        }

        /// <summary>
        /// Looks in the page thumbnail folder inside the note's page markup folder. A missing page
        /// markup or thumbnail folder, or a lookup error at either step, returns null without
        /// creating anything. Errors from GetNoteFolderAsync itself are not caught here.
        /// </summary>
        public async Task<StorageFile> TryGetDocumentThumbnailSnapshotFileAsync(Document document,
            long snapshotId,
            string thumbnailExtension,
            ThumbnailSize size,
            uint frameIndex, CancellationToken cancellationToken)
        {
            var options = DocumentThumbnailNameOptions.IsDefault(thumbnailExtension, size, frameIndex)
                ? (DocumentThumbnailNameOptions?)null
                : new DocumentThumbnailNameOptions(thumbnailExtension, size, frameIndex);

            var filename = GetDocumentThumbnailSnapshotName(document, snapshotId, options);
            var noteFolder = await
                this.GetNoteFolderAsync(document.Id, cancellationToken);
            var pageMarkupFolder = await noteFolder.GetFolderAsync(ConstantStrings.ResourceNames.PageMarkupFolderName).AsTask(cancellationToken)
                .RunAndCatch(_ => Task.FromResult(default(StorageFolder)));
            if (pageMarkupFolder == null)
                return null;

            var pageThumbnailFolder = await pageMarkupFolder.TryGetItemAsync(ConstantStrings.ResourceNames.PageThumbnailFolderName).AsTask(cancellationToken)
                .RunAndCatch(_ => Task.FromResult(default(IStorageItem))) as StorageFolder;
            if (pageThumbnailFolder == null)
                return null;

            return await pageThumbnailFolder.TryGetItemAsync(filename).AsTask(cancellationToken)
                .RunAndCatch(_ => Task.FromResult(default(IStorageItem))) as StorageFile;
        }

        /// <summary>
        /// Copies into the page thumbnail folder, creating it and the page markup folder if needed,
        /// and replaces any file of the same name. It records a ThumbnailSnapshotTimestamp for the
        /// copy's path and returns the copy's name, or the computed name when the copy fails.
        /// </summary>
        public async Task<string> MoveToDocumentThumbnailSnapshotFolderAsync(Document document,
            long snapshotId, IStorageFile file,
            string thumbnailExtension,
            ThumbnailSize size,
            uint frameIndex, CancellationToken cancellationToken)
        {
            var options = DocumentThumbnailNameOptions.IsDefault(thumbnailExtension, size, frameIndex) == false
                ? new DocumentThumbnailNameOptions(thumbnailExtension, size, frameIndex)
                : (DocumentThumbnailNameOptions?)null;
            var newFilename = GetDocumentThumbnailSnapshotName(document, snapshotId, options);

            // A non-StorageFile argument is reopened from its path before copying.
            var storageFile = file as StorageFile ?? await StorageFile.GetFileFromPathAsync((string)file.Path).AsTask(cancellationToken);

            var noteFolder = await this.GetNoteFolderAsync(document.Id, cancellationToken);

            var pageMarkupFolder =
                await
                    noteFolder.CreateFolderAsync(ConstantStrings.ResourceNames.PageMarkupFolderName,
                        CreationCollisionOption.OpenIfExists).AsTask(cancellationToken);

            var pageThumbnailFolder =
                await
                    pageMarkupFolder.CreateFolderAsync(ConstantStrings.ResourceNames.PageThumbnailFolderName,
                        CreationCollisionOption.OpenIfExists).AsTask(cancellationToken);

            var newStorageFile = await storageFile.CopyAsync(pageThumbnailFolder, newFilename, NameCollisionOption.ReplaceExisting).AsTask(cancellationToken)
                .RunAndCatch(_ => Task.FromResult(default(StorageFile)));
            if (newStorageFile == null) return newFilename;

            var thumbnailTimeStamp = DateTimes.GetUtcNowTimestampMicroseconds();

            await
                AppSettingsRepository.Instance.SetValueAsync(
                    newStorageFile.Path,
                    thumbnailTimeStamp,
                    LocalDataType.ThumbnailSnapshotTimestamp);

            return newStorageFile.Name;
        }

        /// <summary>
        /// Same walk as TryGetDocumentThumbnailSnapshotFileAsync, but through the annotations
        /// folder and with the annotation snapshot name; any missing level returns null.
        /// </summary>
        public async Task<StorageFile> TryGetDocumentAnnotationThumbnailSnapshotFileAsync(Document document,
            long snapshotId,
            string extension,
            ThumbnailSize size,
            uint frameIndex, CancellationToken cancellationToken)
        {
            var options = DocumentThumbnailNameOptions.IsDefault(extension, size, frameIndex)
                ? (DocumentThumbnailNameOptions?)null
                : new DocumentThumbnailNameOptions(extension, size, frameIndex);

            var filename = GetDocumentAnnotationThumbnailSnapshotName(document, snapshotId, options);
            var noteFolder = await
                this.GetNoteFolderAsync(document.Id, cancellationToken);
            var pageMarkupFolder = await noteFolder.GetFolderAsync(ConstantStrings.ResourceNames.PageMarkupFolderName).AsTask(cancellationToken)
                .RunAndCatch(_ => Task.FromResult(default(StorageFolder)));
            if (pageMarkupFolder == null)
                return null;

            var annotationsFolder = await pageMarkupFolder.TryGetItemAsync(ConstantStrings.ResourceNames.AnnotationsFolderName).AsTask(cancellationToken)
                .RunAndCatch(_ => Task.FromResult(default(IStorageItem))) as StorageFolder;
            if (annotationsFolder == null)
                return null;

            return await annotationsFolder.TryGetItemAsync(filename).AsTask(cancellationToken)
                .RunAndCatch(_ => Task.FromResult(default(IStorageItem))) as StorageFile;
        }

        /// <summary>
        /// Annotation counterpart of MoveToDocumentThumbnailSnapshotFolderAsync: the copy goes into
        /// the annotations folder under the page markup folder, and the timestamp is stored as
        /// AnnotationThumbnailSnapshotTimestamp.
        /// </summary>
        public async Task<string> MoveToDocumentAnnotationThumbnailSnapshotFolderAsync(Document document,
            long snapshotId, StorageFile file,
            string thumbnailExtension,
            ThumbnailSize size,
            uint frameIndex, CancellationToken cancellationToken)
        {
            var options = DocumentThumbnailNameOptions.IsDefault(thumbnailExtension, size, frameIndex) == false
                    ? new DocumentThumbnailNameOptions(thumbnailExtension, size, frameIndex)
                    : (DocumentThumbnailNameOptions?)null;

            var newFilename = GetDocumentAnnotationThumbnailSnapshotName(document, snapshotId, options);

            var noteFolder = await this.GetNoteFolderAsync(document.Id, cancellationToken);

            var pageMarkupFolder =
                await
                    noteFolder.CreateFolderAsync(ConstantStrings.ResourceNames.PageMarkupFolderName,
                        CreationCollisionOption.OpenIfExists).AsTask(cancellationToken);

            var annotationsFolder =
                await
                    pageMarkupFolder.CreateFolderAsync(ConstantStrings.ResourceNames.AnnotationsFolderName,
                        CreationCollisionOption.OpenIfExists).AsTask(cancellationToken);

            var newStorageFile = await file.CopyAsync(annotationsFolder, newFilename,
                    NameCollisionOption.ReplaceExisting).AsTask(cancellationToken)
                .RunAndCatch(_ => Task.FromResult(default(StorageFile)));
            if (newStorageFile == null) return newFilename;

            var thumbnailTimeStamp = DateTimes.GetUtcNowTimestampMicroseconds();

            await
                AppSettingsRepository.Instance.SetValueAsync(
                    newStorageFile.Path,
                    thumbnailTimeStamp,
                    LocalDataType.AnnotationThumbnailSnapshotTimestamp);

            return newStorageFile.Name;
        }

		/// <summary>
		/// Looks for the asset's folder at NotSignedInLocalName/Assets/assetLocalId under the
		/// server-local folder. When it is found, its parent, the Assets folder holding it, is
		/// deleted together with everything inside. Then TryDeleteLocalAssetFilesAsync removes the
		/// account's own copy of the asset.
		/// </summary>
		public async Task DeleteAssetFilesAsync(Guid assetLocalId, CancellationToken cancellationToken)
		{
			// サーバーフォルダーのAssetフォルダー以下を確実に削除する
			var localFolder = await GetServerLocalFolderAsync(null, cancellationToken);
			var assetFolder = await ((IStorageFolder2)localFolder).TryGetItemAsync(RemoteSignedInUser.NotSignedInLocalName + @"/" + RemoteSignedInUser.Assets + @"/" + assetLocalId.ToString()).AsTask(cancellationToken) as IStorageFolder;
			if (assetFolder != null)
			{
				var item = await ((IStorageItem2)assetFolder).GetParentAsync().AsTask(cancellationToken);
				await item.DeleteAsync().AsTask(cancellationToken);
			}

			// アカウント以下のアセットフォルダーも削除
			await TryDeleteLocalAssetFilesAsync(assetLocalId, cancellationToken);
		}

        /// <summary>
        /// Sums the sizes of all files below root, recursing into subfolders. Files whose extension
        /// is in ExceptionExtensions, and folders whose full path is in ExceptionPaths, are skipped
        /// along with everything inside them. A file whose properties cannot be read adds nothing,
        /// and its path goes into failedItems, which every level of the recursion shares.
        /// </summary>
        public static async Task<ulong> MeasureFolderSizeAsync(IStorageFolder root, IProgress<ulong> progress, CancellationToken cancellationToken, List<string> failedItems)
        {
            ulong size = 0;
            foreach (var item in await root.GetItemsAsync())
            {
                // Items that are neither a file nor a folder are ignored.
                if (item.IsOfType(StorageItemTypes.File))
                {
                    var file = item as StorageFile;
                    // GetExtension keeps the dot and the case, and the comparison below is exact,
                    // so report.PDF yields .PDF and matches only an entry written as .PDF.
                    var extension = Path.GetExtension(file.Name);

                    // 除外ファイルタイプの場合はスキップ
                    var exceptExtension = Configurations.ArchiveSettings.ExceptionExtensions.Any(c => c == extension);
                    if (exceptExtension)
                        continue;

                    try
                    {
                        var properties = await item.GetBasicPropertiesAsync();
                        size += properties.Size;
                    } catch(Exception e)
                    {
                        failedItems.Add(file.Path);
                    }
                   
                    // Reported after every file, failed ones included, with the running total for
                    // this folder.
                    progress.Report(size);
                }
                else if (item.IsOfType(StorageItemTypes.Folder))
                {
                    // The folder's full path is compared with Equals, an exact and case-sensitive
                    // match against each ExceptionPaths entry.
                    var folder = item as StorageFolder;

                    // 除外フォルダの場合はスキップ
                    var exceptFolder = Configurations.ArchiveSettings.ExceptionPaths.Any(c => folder.Path.Equals(c));
                    if (exceptFolder)
                        continue;

                    // The running total is copied before recursing so that the child's progress
                    // handler adds a fixed base. If 300 bytes were counted here and the child
                    // reports 50, the caller sees 350.
                    var offset = size;
                    size += await MeasureFolderSizeAsync(item as IStorageFolder, new Progress<ulong>(entry => progress.Report(offset + entry)), cancellationToken, failedItems);
                }
            }

            // Includes every subfolder's total, so the top-level call returns the size of the
            // whole tree minus skipped and failed items.
            return size;
        }
    }
}
