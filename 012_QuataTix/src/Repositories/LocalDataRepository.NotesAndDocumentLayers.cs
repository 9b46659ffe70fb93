/*
 * Places note files and per-page document layer files into local folders and looks them up again.
 * Note methods copy a file into a per-note folder under the fixed name NoteFileName. Layer,
 * snapshot and thumbnail methods build folder paths and page-based file names through
 * DocumentPathResolver, then create, move or fetch the file in the folder that
 * GetServerTemporaryFolderAsync returns. Each create, copy or move made directly here replaces any
 * file already holding the target name, so repeating a call for the same page overwrites the file
 * instead of failing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Search;
using DravoNia.Logging;
using DravoNia.Series;
using DravoNia.UI;
using QuataTix.Models;
using QuataTix.Models.Documents;
using QuataTix.Repositories.PathResolvers;

namespace QuataTix.Repositories
{
	public sealed partial class LocalDataRepository
	{
		#region Note behaviors

		/// <summary>
		/// Copies the given file rather than moving it, so the caller's file stays in place and the
		/// note's NoteFileName is overwritten with its contents.
		/// </summary>
		public async Task SetNoteAsync(
			Guid noteLocalId,
			IStorageFile file,
			CancellationToken cancellationToken)
		{
			var folder = await GetNoteFolderAsync(noteLocalId, null, cancellationToken);
			await file.CopyAsync(folder, NoteFileName, NameCollisionOption.ReplaceExisting).AsTask(cancellationToken);
		}

		public async Task CopyNoteAsync(
			Guid sourceNoteLocalId,
			Guid destinationNoteLocalId,
			CancellationToken cancellationToken)
		{
			// The source note is reused through SetNoteAsync, so it is copied and left untouched
			// under its own id.
			var file = await GetNoteFileAsync(sourceNoteLocalId, cancellationToken);
			await SetNoteAsync(destinationNoteLocalId, file, cancellationToken);
		}

		public async Task MoveNoteAsync(
			Guid sourceNoteLocalId,
			Guid destinationNoteLocalId,
			CancellationToken cancellationToken)
		{
			var file = await GetNoteFileAsync(sourceNoteLocalId, cancellationToken);
			// Unlike CopyNoteAsync, the source file goes to SaveNoteFileAsync rather than
			// SetNoteAsync.
			await SaveNoteFileAsync(destinationNoteLocalId, file, cancellationToken);
		}

		#endregion

		#region Document attachment layer behaviors

		public async Task CreateDocumentAttachmentLayerFileAsync(
			long documentId,
			int page,
			DocumentAttachmentLayerType layerType,
			CancellationToken cancellationToken)
		{
			// The folder depends only on document and layer type, and the file name only on page,
			// so each page of a layer has exactly one slot.
			var folderPath = DocumentPathResolver.GetLocalAttachmentLayerFolderPath(documentId, layerType);
			var fileName = DocumentPathResolver.GetLocalAttachmentLayerFileName(page);

			var folder = await GetServerTemporaryFolderAsync(folderPath, cancellationToken);
			//ファイルを”作成”してハンドルを持ち続けると、何かの作業が行われているように見えてしまうので、
			//作成だけしてハンドルは持たないようにする
			await folder.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);
		}

		public async Task MoveDocumentAttachmentLayerFileToTemporaryAsync(
			long documentId,
			int page,
			DocumentAttachmentLayerType layerType,
			StorageFile file,
			CancellationToken cancellationToken)
		{
			var folderPath = DocumentPathResolver.GetLocalAttachmentLayerFolderPath(documentId, layerType);
			var fileName = DocumentPathResolver.GetLocalAttachmentLayerFileName(page);

			var folder = await GetServerTemporaryFolderAsync(folderPath, cancellationToken);
			// Moving to the page-derived name means the caller's StorageFile no longer sits at its
			// old location after this returns.
			await file.MoveAsync(folder, fileName, NameCollisionOption.ReplaceExisting).AsTask(cancellationToken);
		}

		#endregion

		#region Document layer snapshot behaviors

		public async Task<StorageFile> TryGetDocumentLayerSnapshotFileAsync(
			long documentId,
			long snapshotId,
			int page,
			DocumentAttachmentLayerType layerType,
			CancellationToken cancellationToken)
		{
			// The full path includes the snapshot id, so the same page can hold separate files for
			// different snapshots.
			var path = DocumentPathResolver.GetLocalAttachmentLayerSnapshotFilePath(documentId, snapshotId, page, layerType);
			return await GetServerTemporaryStorageFileAsync(path, cancellationToken);
		}

		public async Task MoveDocumentAttachmentLayerSnapshotFileToTemporaryAsync(
			long documentId,
			long snapshotId,
			int page,
			DocumentAttachmentLayerType layerType,
			StorageFile file,
			CancellationToken cancellationToken)
		{
			var fileName = DocumentPathResolver.GetLocalAttachmentLayerFileName(page);
			// Name and folder are resolved separately here, with the snapshot id only in the
			// folder; pages of one snapshot share a folder and differ by file name.
			var folderPath = DocumentPathResolver.GetLocalAttachmentLayerSnapshotFolderPath(documentId, snapshotId, layerType);
			var folder = await GetServerTemporaryFolderAsync(folderPath, cancellationToken);
			await file.MoveAsync(folder, fileName, NameCollisionOption.ReplaceExisting).AsTask(cancellationToken);
		}

		public async Task CreateDocumentAttachmentLayerSnapshotFileAsync(
			long documentId,
			long snapshotId,
			DocumentAttachmentLayerType layerType,
			int page,
			CancellationToken cancellationToken)
		{
			var folderPath = DocumentPathResolver.GetLocalAttachmentLayerSnapshotFolderPath(documentId, snapshotId, layerType);
			var folder = await GetServerTemporaryFolderAsync(folderPath, cancellationToken);
			var fileName = DocumentPathResolver.GetLocalAttachmentLayerFileName(page);
			//ファイルを”作成”してハンドルを持ち続けると、何かの作業が行われているように見えてしまうので、
			//作成だけしてハンドルは持たないようにする
			await folder.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);
		}

		#endregion

		#region Document thumbnail behaviors

		public async Task<StorageFile> TryGetAnnotationThumbnailFileAsync(
			Document document,
			string extension,
			ThumbnailSize size,
			uint frameIndex,
			CancellationToken cancellationToken)
		{
			// A document whose RemoteId is 0 returns null without touching storage, so callers
			// must handle null as well as a missing file.
			if (document.RemoteId == 0)
				return null;

			// Extension, size and frameIndex all feed the path, so each frame and size combination
			// maps to its own thumbnail file.
			var localPath = DocumentPathResolver.GetLocalAnnotationThumbnailFilePath(document, extension, size, frameIndex);
			return await GetServerTemporaryStorageFileAsync(localPath, cancellationToken);
		}

		#endregion
	}

}
