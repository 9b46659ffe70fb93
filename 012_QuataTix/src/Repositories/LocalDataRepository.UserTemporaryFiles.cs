/*
 * Keeps note and temporary files in the app's storage. A note's data file is moved into that
 * note's folder. Temporary folders are created or reopened under the app's temporary folder at a
 * path resolved from a name, and temporary files get random names in the "Temp" subfolder.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using Windows.Storage;

namespace QuataTix.Repositories
{
    // Datastore repository handling local app data.
    public sealed partial class LocalDataRepository
	{
#pragma warning disable 1998

		#region NoteFile

		// 1ノート1データファイル方式

		public async Task SaveNoteFileAsync(Guid noteLocalId, IStorageFile file, CancellationToken cancellationToken)
		{
			var folder = await GetNoteFolderAsync(noteLocalId, null, cancellationToken);
			// The file is moved rather than copied, and an existing note file of the same name is
			// overwritten.
			await file.MoveAsync(folder, NoteFileName, NameCollisionOption.ReplaceExisting).AsTask(cancellationToken);
		}

		#endregion

		#region LocalFolder

		#endregion

		#region TemporaryFolder

		public async Task<IStorageFolder> GetUserTemporaryFolderAsync(string name, CancellationToken cancellationToken)
		{
			var folderName = await GetUserLocalFolderPathAsync(name);
			var temporaryFolder = await ApplicationData.Current.TemporaryFolder.CreateFolderAsync(folderName, CreationCollisionOption.OpenIfExists).AsTask(cancellationToken);
			return temporaryFolder;
		}

		public async Task<TemporaryFile> CreateUserTemporaryFileAsync(string extension, CancellationToken cancellationToken)
		{
			var folder = await GetUserTemporaryFolderAsync("Temp", cancellationToken);

			// Each FileNotFoundException leads to another attempt with a new random name; any
			// other exception, including cancellation, ends the loop.
			while (true)
			{
				try
				{
					var fileName = Path.GetRandomFileName() + extension;
					var file = await folder.CreateFileAsync(fileName, CreationCollisionOption.FailIfExists).AsTask(cancellationToken);
					return new TemporaryFile(file);
				}
				catch (FileNotFoundException)
				{
					// 再試行
					Log.Warn("Failed to create temporary file. Retry...");
				}
			}
		}

		public async Task<StorageFile> TryGetUserTemporaryFileAsync(string name, CancellationToken cancellationToken)
		{
			var folder = await GetUserTemporaryFolderAsync(null, cancellationToken);
			// TryGetItemAsync yields null when nothing has that name, so this returns null rather
			// than throwing.
			return (StorageFile)await ((IStorageFolder2)folder).TryGetItemAsync(name).AsTask(cancellationToken);
		}

		#endregion

#pragma warning restore 1998
	}
}
