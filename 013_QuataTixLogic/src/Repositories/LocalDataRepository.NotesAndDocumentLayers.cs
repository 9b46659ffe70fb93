/*
 * Places note files in per-note folders and stages document page-layer, layer-snapshot and
 * annotation-thumbnail files in a server temporary area. DocumentPathResolver turns document ids,
 * snapshot ids, page numbers and layer types into relative paths. Lookups go through
 * TryGetServerTemporaryFileAsync. Writes first resolve a folder with
 * GetServerTemporaryFolderAsync, then place the file under the page's file name.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.UI;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Repositories.PathResolvers;
using Windows.Storage;

namespace QuataTix.Logic.Repositories
{
    public sealed partial class LocalDataRepository
    {
        public async Task BackUpNoteFileToNoteFolderAsync(Guid noteLocalId, IStorageFile file, CancellationToken cancellationToken)
        {
            // The folder is resolved before the copy starts. The copy is always stored as
            // NoteFileName, so the incoming file's own name is dropped and any existing note file
            // is replaced.
            var folder = await GetNoteFolderAsync(noteLocalId, null, cancellationToken);
            // AsTask(cancellationToken) ties the token to the WinRT copy operation so it can be
            // cancelled.
            await file.CopyAsync(folder, NoteFileName, NameCollisionOption.ReplaceExisting).AsTask(cancellationToken);
        }

        public async Task CopyToNoteFolderAsync(Guid sourceNoteLocalId, Guid destinationNoteLocalId, CancellationToken cancellationToken)
        {
            // Resolves the source note's file and passes it to the overload that takes a file,
            // which does the copy.
            var sourceFile = await GetNoteFileAsync(sourceNoteLocalId, cancellationToken);
            await CopyToNoteFolderAsync(destinationNoteLocalId, sourceFile, cancellationToken);
        }

        public async Task MoveToNoteFolderAsync(Guid sourceNoteLocalId, Guid destinationNoteLocalId, CancellationToken cancellationToken)
        {
            // Same pattern as the copy above, except the file-taking move overload receives the
            // source note file.
            var sourceFile = await GetNoteFileAsync(sourceNoteLocalId, cancellationToken);
            await MoveToNoteFolderAsync(destinationNoteLocalId, sourceFile, cancellationToken);
        }

        public async Task<StorageFile> TryGetDocumentPageLayerServerTemporaryFileAsync(long documentId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken)
        {
            // The full file path is built from the document id, page and layer type, and the
            // lookup result is returned unchanged.
            var path = DocumentPathResolver.GetLocalAttachmentLayerFilePath(documentId, page, layerType);
            return await TryGetServerTemporaryFileAsync(path, cancellationToken);
        }

        public async Task BackUpDocumentPageLayerToTemporaryFolderAsync(long documentId, DocumentAttachmentLayerType layerType, int page, StorageFile file, CancellationToken cancellationToken)
        {
            var partialPath = DocumentPathResolver.GetLocalAttachmentLayerFolderPath(documentId, layerType);
            var folder = await GetServerTemporaryFolderAsync(partialPath, cancellationToken);
            var fileName = DocumentPathResolver.GetLocalAttachmentLayerFileName(page);
            // MoveAsync relocates the caller's file rather than copying it. Any existing file for
            // this page in the folder is replaced.
            await file.MoveAsync(folder, fileName, NameCollisionOption.ReplaceExisting).AsTask(cancellationToken);
        }

        public async Task OpenDocumentPageLayerTemporaryFileAsync(long documentId, DocumentAttachmentLayerType layerType, int page, CancellationToken cancellationToken)
        {
            var partialPath =DocumentPathResolver.GetLocalAttachmentLayerFolderPath(documentId, layerType);
            var fileName = DocumentPathResolver.GetLocalAttachmentLayerFileName(page);
            var folder = await GetServerTemporaryFolderAsync(partialPath, cancellationToken);
            // Creates an empty file for the page, replacing any file already there, so earlier
            // content for that page is discarded.
            await folder.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);
        }

        public async Task<StorageFile> TryGetDocumentPageLayerSnapshotServerTemporaryFileAsync(long documentId, long snapshotId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken)
        {
            // Snapshot paths also take snapshotId, so each snapshot's layers are looked up apart
            // from the document's current layers.
            var path = DocumentPathResolver.GetLocalAttachmentLayerSnapshotFilePath(documentId, snapshotId, page, layerType);
            return await TryGetServerTemporaryFileAsync(path, cancellationToken);
        }

        public async Task BackUpDocumentPageLayerSnapshotToTemporaryFolderAsync(long documentId, long snapshotId, DocumentAttachmentLayerType layerType, int page, StorageFile file, CancellationToken cancellationToken)
        {
            var fileName = DocumentPathResolver.GetLocalAttachmentLayerFileName(page);
            var path = DocumentPathResolver.GetLocalAttachmentLayerSnapshotFolderPath(documentId, snapshotId, layerType);
            var folder = await GetServerTemporaryFolderAsync(path, cancellationToken);
            // Moves the file under the snapshot folder with the same page file name used for
            // current layers, replacing any existing one.
            await file.MoveAsync(folder, fileName, NameCollisionOption.ReplaceExisting).AsTask(cancellationToken);
        }

        public async Task OpenDocumentPageLayerSnapshotTemporaryFileAsync(long documentId, long snapshotId, DocumentAttachmentLayerType layerType, int page, CancellationToken cancellationToken)
        {
            var fileName = DocumentPathResolver.GetLocalAttachmentLayerFileName(page);
            var path = DocumentPathResolver.GetLocalAttachmentLayerSnapshotFolderPath(documentId, snapshotId, layerType);
            var folder = await GetServerTemporaryFolderAsync(path, cancellationToken);
            // As with current layers, any existing snapshot page file is replaced with an empty
            // one.
            await folder.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);
        }

        public async Task<StorageFile> TryGetDocumentAnnotationViewThumbnailServerTemporaryFileAsync(Document document, string extension, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
        {
            // A RemoteId of 0 returns null before any path is built or storage is read.
            if (document.RemoteId == default(long)) return null;
            // Extension, size and frameIndex all feed the path, so each frame and size combination
            // maps to its own file.
            var path = DocumentPathResolver.GetLocalAnnotationThumbnailFilePath(document, extension, size, frameIndex);
            return await TryGetServerTemporaryFileAsync(path, cancellationToken);
        }
    }
}
