/*
 * Stores the files of assets and documents on disk, each item in its own folder under either a
 * server-local root or a temporary root, with its content kept as one fixed-name file. A folder
 * name comes from the path resolvers, the folder itself from GetServerLocalFolderAsync or
 * GetServerTemporaryFolderAsync, and the file is then copied, moved or looked up inside it.
 * Thumbnails sit in a Thumbnails subfolder of the item's folder, one folder per size, lowercased
 * extension and frame. Moves and copies replace any file already there, deletes remove an item's
 * whole folder tree, and lookups return null when the file is absent.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Assets;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media.Imaging;
using QuataTix.Models.Documents;
using QuataTix.Models.Remote;

namespace QuataTix.Repositories
{
	public sealed partial class LocalDataRepository
	{
		/// <summary>
		/// Every item's content and every thumbnail is stored under this one name inside its own
		/// folder, so only the folder path tells two items apart.
		/// </summary>
		const string NoteFileName = "body";

		readonly ILocalDataPathRootProvider _pathRootProvider;
		readonly ISignedInUser _signedInUser;

		public LocalDataRepository(ILocalDataPathRootProvider pathRootProvider, ISignedInUser signedInUser)
		{
            _pathRootProvider = pathRootProvider;
			_signedInUser = signedInUser;
		}

		static async Task<StorageFile> TryGetLocalFileAsync(string localUri, CancellationToken cancellationToken)
		{
			// Cancellation is only checked here; one that arrives during the lookup is caught
			// below like any other failure and yields null.
			cancellationToken.ThrowIfCancellationRequested();

			StorageFile file;
			try
			{
				file = await StorageFile.GetFileFromApplicationUriAsync(new Uri(localUri)).AsTask(cancellationToken);
			}
			catch (Exception ex)
			{
				// Any failure, such as a malformed URI, a missing file or a cancelled lookup, is
				// logged and turned into a null result instead of an exception.
				Debug.WriteLine(ex.Message);

				file = null;
			}

			return file;
		}


		static string GetServerLocalFolderPath(string serverLocalDataPathRoot, string name)
		{
			// A null or empty name maps to the root folder itself, so callers can address the root
			// with the same method.
			if (string.IsNullOrEmpty(name))
			{
				return serverLocalDataPathRoot;
			}

			// For example, root "C:\data" and name "a\b" give "C:\data\a\b"; a rooted name makes
			// Path.Combine return that name unchanged.
			var serverLocalFolderPath = Path.Combine(serverLocalDataPathRoot, name);

			return serverLocalFolderPath;
		}

		async Task<string> GetServerLocalFolderPathAsync(string name)
		{
			string serverLocalDataPathRoot = await GetServerLocalFolderPathRootAsync();

			var serverLocalFolderPath = GetServerLocalFolderPath(serverLocalDataPathRoot, name);

			return serverLocalFolderPath;
		}

		public async Task<StorageFile> TryGetServerLocalFileAsync(string name, CancellationToken cancellationToken)
		{
			var serverLocalFolder = await GetServerLocalFolderAsync(name, cancellationToken);
			// TryGetItemAsync yields null when no "body" item exists, and the as-cast also yields
			// null if "body" is a folder, so either case returns null.
			var isSuccess = await ((IStorageFolder2)serverLocalFolder).TryGetItemAsync(NoteFileName).AsTask(cancellationToken);
			var file = isSuccess as StorageFile;
			return file;
		}

		public async Task<StorageFile> TryGetServerTemporaryFileAsync(string name, CancellationToken cancellationToken)
		{
			var serverLocalFolder = await GetServerTemporaryFolderAsync(name, cancellationToken);
			var isSuccess = await ((IStorageFolder2)serverLocalFolder).TryGetItemAsync(NoteFileName).AsTask(cancellationToken);
			var file = isSuccess as StorageFile;
			return file;
		}

		public async Task<StorageFile> TryGetAssetFileAsync(Asset asset, CancellationToken cancellationToken)
		{
			var name = MakeAssetFileName(asset);

			var file = await TryGetServerLocalFileAsync(name, cancellationToken);
			return file;
		}

		/// <summary>
		/// ファイルを、移動先フォルダ以下に同じ名前で移動します。
		/// ファイル名は変更できません。
		/// </summary>
		/// <param name="fromFolder">ファイル移動元のフォルダを指定します。</param>
		/// <param name="toFolder">ファイル移動先のフォルダを指定します。</param>
		async Task MoveFolderAsync(IStorageFolder fromFolder, IStorageFolder toFolder)
		{
			// A missing source is a no-op, so moving an item that has no files yet does not fail.
			if (!Directory.Exists(fromFolder.Path))
			{
				return;
			}

			if (!Directory.Exists(toFolder.Path))
			{
				Directory.CreateDirectory(toFolder.Path);
			}

			var subFolders = await fromFolder.GetFoldersAsync();
			// Subfolders are handled depth first: each is recreated or reopened in the target,
			// emptied by the recursive call, and only then deleted, because the non-recursive
			// Directory.Delete throws on a folder that still has content.
			foreach (var fromSubFolder in subFolders)
			{
				var toSubFolder = await toFolder.CreateFolderAsync(fromSubFolder.Name, CreationCollisionOption.OpenIfExists);

				await MoveFolderAsync(fromSubFolder, toSubFolder);

				Directory.Delete(fromSubFolder.Path);
			}

			var files = await fromFolder.GetFilesAsync();
			foreach (var file in files)
			{
				// The source folder itself is left in place, empty; the caller deletes it.
				await file.MoveAsync(toFolder, file.Name, NameCollisionOption.ReplaceExisting);
			}
		}

		public async Task MoveAssetFolderToTemporaryAsync(Guid assetId, CancellationToken cancellationToken)
		{
			// The folder name is the Guid's default string form, used as is rather than through
			// the asset path resolver.
			var uid = assetId.ToString();
			var assetFolder = await GetServerLocalFolderAsync(uid, cancellationToken);
			
			var tempFolder = await GetServerTemporaryFolderAsync(uid, cancellationToken);

			await MoveFolderAsync(assetFolder, tempFolder);

			// フォルダを削除
			Directory.Delete(assetFolder.Path);
		}

		public async Task<StorageFile> CopyToAssetFolderAsync(Asset asset, IStorageFile file, CancellationToken cancellationToken)
		{
			var name = MakeAssetFileName(asset);

			// The asset folder is created on first use, as the thumbnail moves do.
			var folder = await GetServerLocalFolderAsync(name, cancellationToken);
			// The source file stays where it is; the copy becomes the asset's "body" and
			// overwrites any earlier one.
			var newFile = await file.CopyAsync(folder, NoteFileName, NameCollisionOption.ReplaceExisting).AsTask(cancellationToken);
			return newFile;
		}

		public async Task MoveToAssetFolderAsync(Asset asset, IStorageFile file, CancellationToken cancellationToken)
		{
			var name = MakeAssetFileName(asset);

			var folder = await GetServerLocalFolderAsync(name, cancellationToken);
			// Unlike CopyToAssetFolderAsync, the source file leaves its old location.
			await file.MoveAsync(folder, NoteFileName, NameCollisionOption.ReplaceExisting).AsTask(cancellationToken);
		}

		public async Task MoveToTemporaryAssetFolderAsync(Asset asset, IStorageFile file, CancellationToken cancellationToken)
		{
			var name = MakeAssetFileName(asset);

			var folder = await GetServerTemporaryFolderAsync(name, cancellationToken);
			await file.MoveAsync(folder, NoteFileName, NameCollisionOption.ReplaceExisting).AsTask(cancellationToken);
		}

		public async Task<StorageFile> TryGetAssetThumbnailFileAsync(Asset asset, string thumbnailExtension, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
		{
			var name = MakeAssetFileName(asset);
			// thumbnailExtension must be the string that the thumbnail move returned, since that
			// lowercased extension is part of the folder name.
			var thumbnailFolderName = MakeThumbnailFolderName(name, thumbnailExtension, size, frameIndex);

			var file = await TryGetServerLocalFileAsync(thumbnailFolderName, cancellationToken);
			return file;
		}

		public async Task<string> MoveToAssetThumbnailFolderAsync(Asset asset, IStorageFile file, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
		{
			var name = MakeAssetFileName(asset);

			// StorageFile.FileType includes the dot, so a file "a.PNG" gives ".png" here.
			var type = GetUpLoadType(file.FileType);

			var thumbnailFolderName = MakeThumbnailFolderName(name, type, size, frameIndex);

			var folder = await GetServerLocalFolderAsync(thumbnailFolderName, cancellationToken);
			await file.MoveAsync(folder, NoteFileName, NameCollisionOption.ReplaceExisting).AsTask(cancellationToken);
			// The extension is returned so that the caller can find this thumbnail again through
			// TryGetAssetThumbnailFileAsync.
			return type;
		}

		public async Task<string> MoveToTemporaryAssetThumbnailFolderAsync(Asset asset, IStorageFile file, string thumbnailExtension, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
		{
			var name = MakeAssetFileName(asset);

			var type = GetUpLoadType(file.FileType);

			var thumbnailFolderName = MakeThumbnailFolderName(name, type, size, frameIndex);

			var folder = await GetServerTemporaryFolderAsync(thumbnailFolderName, cancellationToken);
			await file.MoveAsync(folder, NoteFileName, NameCollisionOption.ReplaceExisting).AsTask(cancellationToken);
			return type;
		}

		public static async Task<bool> TryDeleteTemporaryAssetFilesAsync(string serverLocalDataPathRoot, Guid assetLocalId, CancellationToken cancellationToken)
		{
			// Being static, this takes the root as a parameter, so it can be called without a
			// repository instance.
			var localAssetFilesFolder = await GetServerTemporaryFolderAsync(serverLocalDataPathRoot, MakeAssetFileName(assetLocalId), cancellationToken);
			var isSuccess = localAssetFilesFolder != null;
			if (isSuccess)
			{
				// The delete is recursive, so the item's body and all of its thumbnail folders go
				// with it.
				Directory.Delete(localAssetFilesFolder.Path, true);
			}

			return isSuccess;
		}

		public async Task<bool> TryDeleteLocalAssetFilesAsync(Guid assetLocalId, CancellationToken cancellationToken)
		{
			// This instance overload resolves the root itself, while the static one below takes it
			// from the caller.
			var localAssetFilesFolder = await GetServerLocalFolderAsync(MakeAssetFileName(assetLocalId), cancellationToken);
			var isSuccess = localAssetFilesFolder != null;
			if (isSuccess)
			{
				Directory.Delete(localAssetFilesFolder.Path, true);
			}

			return isSuccess;
		}

		public static async Task<bool> TryDeleteLocalAssetFilesAsync(string serverLocalDataPathRoot, Guid assetLocalId, CancellationToken cancellationToken)
		{
			var localAssetFilesFolder = await TryGetServerLocalFolderAsync(serverLocalDataPathRoot, MakeAssetFileName(assetLocalId), cancellationToken);
			var isSuccess = localAssetFilesFolder != null;
			if (isSuccess)
			{
				Directory.Delete(localAssetFilesFolder.Path, true);
			}

			return isSuccess;
		}

		public async Task<StorageFile> TryGetDocumentFileAsync(Document document, CancellationToken cancellationToken)
		{
			var name = MakeDocumentFileName(document);

			var file = await TryGetServerLocalFileAsync(name, cancellationToken);
			return file;
		}

		public async Task MoveToDocumentFolderAsync(Document document, IStorageFile file, CancellationToken cancellationToken)
		{
			var name = MakeDocumentFileName(document);

			var folder = await GetServerLocalFolderAsync(name, cancellationToken);
			await file.MoveAsync(folder, NoteFileName, NameCollisionOption.ReplaceExisting).AsTask(cancellationToken);
		}

		public async Task<StorageFile> TryGetDocumentThumbnailFileAsync(Document document, string thumbnailExtension, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
		{
			var name = MakeDocumentFileName(document);
			var thumbnailFolderName = MakeThumbnailFolderName(name, thumbnailExtension, size, frameIndex);

			// Returns null when no thumbnail of that size, extension and frame has been moved in.
			var file = await TryGetServerLocalFileAsync(thumbnailFolderName, cancellationToken);
			return file;
		}

		public async Task<string> MoveToDocumentThumbnailFolderAsync(Document document, IStorageFile file, string thumbnailExtension, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
		{
			var name = MakeDocumentFileName(document);

			var type = GetUpLoadType(file.FileType);

			// The folder name uses the lowercased extension of the file being moved.
			var thumbnailFolderName = MakeThumbnailFolderName(name, type, size, frameIndex);

			var folder = await GetServerLocalFolderAsync(thumbnailFolderName, cancellationToken);
			await file.MoveAsync(folder, NoteFileName, NameCollisionOption.ReplaceExisting).AsTask(cancellationToken);
			return type;
		}

		/// <summary>
		/// The document's folder in the local folder, where MoveToDocumentFolderAsync stores it, with
		/// its thumbnails; false when there is none.
		/// </summary>
		public static async Task<bool> TryDeleteLocalDocumentFilesAsync(string serverLocalDataPathRoot, long remoteDocumentId, CancellationToken cancellationToken)
		{
			// This uses the Try lookup of the folder, so a missing folder gives false instead of
			// an exception.
			var folder = await TryGetServerLocalFolderAsync(serverLocalDataPathRoot, MakeDocumentFileName(remoteDocumentId), cancellationToken);
			if (folder == null)
				return false;
			Directory.Delete(folder.Path, true);
			return true;
		}

		public static async Task<bool> TryDeleteTemporaryDocumentFilesAsync(string serverLocalDataPathRoot, long remoteDocumentId, CancellationToken cancellationToken)
		{
			// The result is false only when the folder lookup yields null; the folder is otherwise
			// deleted with all its content.
			var localDocumentFilesFolder = await GetServerTemporaryFolderAsync(serverLocalDataPathRoot, MakeDocumentFileName(remoteDocumentId), cancellationToken);
			var isSuccess = localDocumentFilesFolder != null;
			if (isSuccess)
			{
				Directory.Delete(localDocumentFilesFolder.Path, true);
			}

			return isSuccess;
		}

		public async Task<IStorageFolder> TryGetUserLocalFolderAsync(string name, CancellationToken cancellationToken)
		{
			var pathRoot = await GetUserLocalFolderPathRootAsync();
			// A null name becomes "", so the user root folder itself is looked up.
			var combinedPath = Path.Combine(pathRoot, name ?? "");

			StorageFolder folder;
			try
			{
				// The combined path is resolved relative to the app's local folder through
				// GetFolderAsync.
				folder = await ApplicationData.Current.LocalFolder.GetFolderAsync(combinedPath).AsTask(cancellationToken);
			}
			catch (Exception ex)
			{
				// A missing folder or any other failure, including cancellation, is logged and
				// returned as null.
				Debug.WriteLine(ex.Message);

				folder = null;
			}

			return folder;
		}

		public async Task<StorageFile> TryGetUserLocalFileAsync(string name, CancellationToken cancellationToken)
		{
			var userLocalFolder = await TryGetUserLocalFolderAsync(name, cancellationToken);
			// Without this check the cast below would run on a null folder.
			if (userLocalFolder == null)
			{
				return null;
			}

			var isSuccess = await ((IStorageFolder2)userLocalFolder).TryGetItemAsync(NoteFileName).AsTask(cancellationToken);
			var file = isSuccess as StorageFile;
			return file;
		}

		static string MakeAssetFileName(Asset asset)
		{
			// The resolver's folder path is used as the item's relative folder name under a root.
			return PathResolvers.AssetPathResolver.GetLocalFolderPath(asset);
		}

		static string MakeAssetFileName(Guid assetLocalId)
		{
			return PathResolvers.AssetPathResolver.GetLocalFolderPath(assetLocalId);
		}

		static string MakeDocumentFileName(Document document)
		{
			return PathResolvers.DocumentPathResolver.GetLocalFolderPath(document);
		}

		static string MakeDocumentFileName(long remoteDocumentId)
		{
			return PathResolvers.DocumentPathResolver.GetLocalFolderPath(remoteDocumentId);
		}

		/// <summary>
		/// The thumbnail folder lies under the asset or document folder, one per size, type and
		/// frame, in the layout of the path resolvers.
		/// </summary>
		static string MakeThumbnailFolderName(string name, string thumbnailExtension, ThumbnailSize size, uint frameIndex)
		{
			// For example, name "x" gives "x\Thumbnails\" followed by the resolver's file name for
			// that size, extension and frame.
			return Path.Combine(name, "Thumbnails", PathResolvers.ThumbnailPathResolver.GetLocalFileName(size, thumbnailExtension, frameIndex));
		}

		static string GetUpLoadType(string fileType)
		{
			// Invariant lowercasing makes ".JPG" and ".jpg" share one thumbnail folder on every
			// culture.
			return fileType.ToLowerInvariant();
		}
	}
}
