/*
 * Maps assets, documents and user data onto a folder layout under root paths supplied by the
 * injected path-root provider, and reads, copies, moves and deletes the files with
 * Windows.Storage. The server layout keeps each item's main file as "body" in assets\<id> or
 * documents\<remote id>, with thumbnails in a subfolder beside it, and a temporary subtree holds
 * staged asset files keyed by local id. Lookups try the item's own local uri first and fall back
 * to the server layout. User paths are built the same way from a root asked for by the signed-in
 * user's id. The only state is the two injected dependencies, which every path-building method
 * reads.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Utility;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;

namespace QuataTix.Logic.Repositories
{
	public sealed partial class LocalDataRepository
	{
		/// <summary>
		/// Keeps the provider of root paths and the signed-in user; both are read on each call,
		/// never resolved here, so a root can differ between calls.
		/// </summary>
		public LocalDataRepository(ILocalDataPathRootProvider pathRootProvider, ISignedInUser signedInUser)
		{
			_pathRootProvider = pathRootProvider;
			_signedInUser = signedInUser;
		}

		/// <summary>
		/// Every asset and document main file is stored under this name, and it is also the base
		/// name passed to GetThumbnailFileName for thumbnails.
		/// </summary>
		const string NoteFileName = "body";

		/// <summary>
		/// Returns null for a null or empty uri or when the path does not resolve; otherwise it
		/// resolves the path once, then looks the file up again through TryGetFileAsync on the
		/// resolved Path and returns that result.
		/// </summary>
		private static async Task<StorageFile> TryGetLocalFileAsync(string localUri, CancellationToken cancellationToken)
		{
			if (string.IsNullOrEmpty(localUri))
				return null;

			var file = await StorageFileUtility.GetFileFromPathAsync(localUri, cancellationToken);
			if (file == null)
				return null;

			return await StorageFileUtility.TryGetFileAsync(file.Path, cancellationToken);
		}

		/// <summary>
		/// Source of the server and user root paths.
		/// </summary>
		private readonly ILocalDataPathRootProvider _pathRootProvider;
		/// <summary>
		/// Throws InvalidOperationException when the provider yields null or empty, so callers
		/// never build paths on an empty root.
		/// </summary>
		private async Task<string> GetServerLocalFolderPathRootAsync()
		{
			var pathRoot = await _pathRootProvider.GetServerRootAsync();
			if (string.IsNullOrEmpty(pathRoot))
				throw new InvalidOperationException("ローカルファイルパス取得エラー");

			return pathRoot;
		}
		/// <summary>
		/// A null or empty name returns the root itself; otherwise the name is appended, so root R
		/// and name "assets\42" give "R\assets\42".
		/// </summary>
		private static string GetServerLocalFolderPath(string serverLocalDataPathRoot, string name)
		{
			return
				string.IsNullOrEmpty(name) ?
				serverLocalDataPathRoot :
				Path.Combine(serverLocalDataPathRoot, name);
		}
		/// <summary>
		/// Combines the provider's root with name; propagates the root exception rather than
		/// returning null.
		/// </summary>
		private async Task<string> GetServerLocalFolderPathAsync(string name)
		{
			var pathRoot = await this.GetServerLocalFolderPathRootAsync();

			return LocalDataRepository.GetServerLocalFolderPath(pathRoot, name);
		}

		/// <summary>
		/// name is a path relative to the server root, for example "assets\42\body"; the root is
		/// fetched with a null name so nothing extra is appended before the combine.
		/// </summary>
		public async Task<StorageFile> TryGetServerLocalFileAsync(string name, CancellationToken cancellationToken)
		{
			var folderPath = await this.GetServerLocalFolderPathAsync(null);

			var file = await StorageFileUtility.TryGetFileAsync(Path.Combine(folderPath, name), cancellationToken);

			return file;
		}
		/// <summary>
		/// Uses GetFolderFromPathAsync, while the Try variant below uses TryGetFolderAsync; pick by
		/// how a missing folder should be handled.
		/// </summary>
		public async Task<IStorageFolder> GetServerLocalFolderAsync(string name, CancellationToken cancellationToken)
		{
			var folderPath = await this.GetServerLocalFolderPathAsync(name);
			if (folderPath == null)
				return null;

			var folder = await StorageFolderUtility.GetFolderFromPathAsync(folderPath, cancellationToken);

			return folder;
		}
		/// <summary>
		/// Same as the instance overload but takes the root explicitly, so it works without a
		/// repository instance or its provider.
		/// </summary>
		public static async Task<IStorageFolder> GetServerLocalFolderAsync(string serverLocalDataPathRoot, string name, CancellationToken cancellationToken)
		{
			var folderPath = LocalDataRepository.GetServerLocalFolderPath(serverLocalDataPathRoot, name);
			if (folderPath == null)
				return null;

			var folder = await StorageFolderUtility.GetFolderFromPathAsync(folderPath, cancellationToken);

			return folder;
		}

		/// <summary>
		/// Resolves through TryGetFolderAsync for a relative name under the server root.
		/// </summary>
		public async Task<IStorageFolder> TryGetServerLocalFolderAsync(string name, CancellationToken cancellationToken)
		{
			var folderPath = await this.GetServerLocalFolderPathAsync(name);
			if (folderPath == null)
				return null;

			var folder = await StorageFolderUtility.TryGetFolderAsync(folderPath, cancellationToken);

			return folder;
		}
		/// <summary>
		/// Static form taking the root explicitly.
		/// </summary>
		public static async Task<StorageFolder> TryGetServerLocalFolderAsync(string serverLocalDataPathRoot, string name, CancellationToken cancellationToken)
		{
			var folderPath = LocalDataRepository.GetServerLocalFolderPath(serverLocalDataPathRoot, name);
			if (folderPath == null)
				return null;

			var folder = await StorageFolderUtility.TryGetFolderAsync(folderPath, cancellationToken);

			return folder;
		}
		/// <summary>
		/// Resolves root\temporary\name; name is combined with "temporary" before the root is
		/// prepended, so "assets\&lt;id&gt;" gives "R\temporary\assets\&lt;id&gt;".
		/// </summary>
		public async Task<IStorageFolder> GetServerTemporaryFolderAsync(string name, CancellationToken cancellationToken)
		{
			var folderPath = await this.GetServerLocalFolderPathAsync(Path.Combine("temporary", name));
			if (folderPath == null)
				return null;

			var folder = await StorageFolderUtility.GetFolderFromPathAsync(folderPath, cancellationToken);

			return folder;
		}
		/// <summary>
		/// Static counterpart of the temporary folder lookup taking the root explicitly.
		/// </summary>
		public static async Task<IStorageFolder> GetServerTemporaryFolderAsync(string serverLocalDataPathRoot, string name, CancellationToken cancellationToken)
		{
			var folderPath = LocalDataRepository.GetServerLocalFolderPath(serverLocalDataPathRoot, System.IO.Path.Combine("temporary", name));
			if (folderPath == null)
				return null;

			var folder = await StorageFolderUtility.GetFolderFromPathAsync(folderPath, cancellationToken);

			return folder;
		}
		/// <summary>
		/// Creates a temporary file directly in root\temporary, passing null as the second argument
		/// and the given extension to TemporaryFile.CreateAsync.
		/// </summary>
		public async Task<TemporaryFile> CreateServerTemporaryFileAsync(string extension, CancellationToken cancellationToken)
		{
			var serverLocalDataPathRoot = await this.GetServerLocalFolderPathRootAsync();

			var tempFile = await TemporaryFile.CreateAsync(Path.Combine(serverLocalDataPathRoot, "temporary"), null, extension, cancellationToken);

			return tempFile;
		}

		/// <summary>
		/// Looks up name relative to root\temporary, for example "assets\&lt;local id&gt;\body".
		/// </summary>
		public async Task<StorageFile> TryGetServerTemporaryFileAsync(string name, CancellationToken cancellationToken)
		{
			var folderPath = await this.GetServerLocalFolderPathAsync("temporary");
			if (folderPath == null)
				return null;

			var file = await StorageFileUtility.TryGetFileAsync(Path.Combine(folderPath, name), cancellationToken);

			return file;
		}
		/// <summary>
		/// Unlike the other temporary helpers, a null or empty name resolves to the temporary
		/// folder itself instead of being combined.
		/// </summary>
		public static async Task<StorageFolder> TryGetServerTemporaryFolderAsync(string serverLocalDataPathRoot, string name, CancellationToken cancellationToken)
		{
			var folderPath = LocalDataRepository.GetServerLocalFolderPath(serverLocalDataPathRoot, string.IsNullOrEmpty(name) ? "temporary" : Path.Combine("temporary", name));
			if (folderPath == null)
				return null;

			var folder = await StorageFolderUtility.TryGetFolderAsync(folderPath, cancellationToken);

			return folder;
		}

		/// <summary>
		/// Lookup order: the asset's local uri, then assets\&lt;remote id&gt;\body under the server
		/// root; with no local file and no remote id the result is null.
		/// </summary>
		public async Task<StorageFile> TryGetAssetFileAsync(Asset asset, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();

			var localFile = await LocalDataRepository.TryGetLocalFileAsync(asset.Local.Uri, cancellationToken);
			if (localFile != null)
				return localFile;

			if (!asset.Remote.Id.HasValue)
				return null;

			var file = await this.TryGetServerLocalFileAsync(Path.Combine("assets", asset.Remote.Id.ToString(), NoteFileName), cancellationToken);
			if (file == null)
				return null;

			return file;
		}

		/// <summary>
		/// Moves the whole tree: each pass lists the source again and moves only its first file, or
		/// recurses into its first subfolder, until both lists are empty, then permanently deletes
		/// the emptied source. Files replace same-named ones at the destination and subfolders are
		/// opened if they already exist, so moving onto a partly filled folder merges into it. An
		/// exception from any move stops the loop before the source is deleted.
		/// </summary>
		private async Task MoveFolderAsync(IStorageFolder fromFolder, IStorageFolder toFolder)
		{
			if (fromFolder == null)
				throw new ArgumentNullException("fromFolder");

			if (toFolder == null)
				throw new ArgumentNullException("toFolder");
			// Recursion removes each subfolder it visits, and each file move removes the file, so
			// the source shrinks on every pass and the loop ends.
			while (true)
			{
				var file = (await fromFolder.GetFilesAsync()).FirstOrDefault();
				if (file != null)
				{
					await file.MoveAsync(toFolder, file.Name, NameCollisionOption.ReplaceExisting);
					continue;
				}

				var subFolder = (await fromFolder.GetFoldersAsync()).FirstOrDefault();
				if (subFolder != null)
				{
					await this.MoveFolderAsync(subFolder, await toFolder.CreateFolderAsync(subFolder.Name, CreationCollisionOption.OpenIfExists));
					continue;
				}

				break;
			}

			await fromFolder.DeleteAsync(StorageDeleteOption.PermanentDelete);
		}
		/// <summary>
		/// Moves assets\&lt;assetId&gt; to temporary\assets\&lt;assetId&gt;, returning silently
		/// when the source folder does not exist; assetId is matched by its string form.
		/// </summary>
		public async Task MoveAssetFolderToTemporaryAsync(Guid assetId, CancellationToken cancellationToken)
		{
			var parentFolder = await this.GetServerLocalFolderAsync("assets", cancellationToken);
			if (parentFolder == null)
				return;

			var folder = await parentFolder.TryGetFolderAsync(assetId.ToString(), cancellationToken);
			if (folder == null)
				return;
			//	temporaryにファイルを移動
			var temporaryParentFolder = await this.GetServerTemporaryFolderAsync("assets", cancellationToken);
			if (temporaryParentFolder == null)
				return;

			await this.MoveFolderAsync(folder, await temporaryParentFolder.CreateFolderAsync(assetId.ToString(), CreationCollisionOption.OpenIfExists));
		}
		/// <summary>
		/// Returns null and copies nothing while the asset has no local id. The copy is stored
		/// under the remote id, or under the local id while the asset has no remote id yet.
		/// </summary>
		public async Task<StorageFile> CopyToAssetFolderAsync(Asset asset, IStorageFile file, CancellationToken cancellationToken)
		{
			// Cancellation is checked before argument validation, so a cancelled call throws
			// OperationCanceledException even with null arguments.
			cancellationToken.ThrowIfCancellationRequested();

			if (asset == null)
				throw new ArgumentNullException("asset");
			if (file == null)
				throw new ArgumentNullException("file");

			if (asset.Local.Id == Guid.Empty)
			{
				App.DebugLogger.WriteLine($"TryMovingToAssetFolderAsync : return, asset.Local.Id ({asset.Local.Id})");
				return null;
			}

			// Folder key: the remote id when present, else the local id, so an asset with local id
			// L and no remote id lands in assets\L\body.
			var savedFolder = await this.GetServerLocalFolderAsync(Path.Combine("assets", asset.Remote.Id.HasValue ? asset.Remote.Id.ToString() : asset.Local.Id.ToString()), cancellationToken);
			if (savedFolder == null)
				return null;

			var savedFile = await file.CopyAsync(savedFolder, NoteFileName, NameCollisionOption.ReplaceExisting);
			// If cancellation arrives during the copy, the copied file is deleted (any delete
			// error is swallowed) and the cancellation is thrown, so the caller gets no file for a
			// cancelled copy.
			if (cancellationToken.IsCancellationRequested)
			{
				try
				{
					await savedFile.DeleteAsync(StorageDeleteOption.PermanentDelete);
				}
				catch
				{ }
				cancellationToken.ThrowIfCancellationRequested();
			}

			return savedFile;
		}
		/// <summary>
		/// Moves file as the asset's body, keyed like CopyToAssetFolderAsync by the remote id when
		/// present, else the local id; an existing body is replaced.
		/// </summary>
		public async Task MoveToAssetFolderAsync(Asset asset, IStorageFile file, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();

			if (asset == null)
				throw new ArgumentNullException("asset");
			if (file == null)
				throw new ArgumentNullException("file");
			if (asset.Local.Id == Guid.Empty)
			{
				App.DebugLogger.WriteLine($"TryMovingToAssetFolderAsync : return, asset.Local.Id ({asset.Local.Id})");
				return;
			}

			var savedFolder = await this.GetServerLocalFolderAsync(Path.Combine("assets", asset.Remote.Id.HasValue ? asset.Remote.Id.ToString() : asset.Local.Id.ToString()), cancellationToken);
			if (savedFolder == null)
				return;

			await file.MoveAsync(savedFolder, NoteFileName, NameCollisionOption.ReplaceExisting);

			// After the move, looks up the large frame-0 thumbnail with a null extension; the
			// returned file is not used here.
			await this.TryGetAssetThumbnailFileAsync(asset, null, ThumbnailSize.Large, 0, cancellationToken);
		}
		/// <summary>
		/// Stages the file as temporary\assets\&lt;local id&gt;\body, always keyed by the local id
		/// even when a remote id exists.
		/// </summary>
		public async Task MoveToTemporaryAssetFolderAsync(Asset asset, IStorageFile file, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();

			if (asset == null)
				throw new ArgumentNullException("asset");
			if (file == null)
				throw new ArgumentNullException("file");
			if (asset.Local.Id == Guid.Empty)
			{
				App.DebugLogger.WriteLine($"TryMovingToAssetFolderAsync : return, asset.Local.Id ({asset.Local.Id})");
				return;
			}

			var savedFolder = await this.GetServerTemporaryFolderAsync(Path.Combine("assets", asset.Local.Id.ToString()), cancellationToken);
			if (savedFolder == null)
				return;

			await file.MoveAsync(savedFolder, NoteFileName, NameCollisionOption.ReplaceExisting);

			await this.TryGetAssetThumbnailFileAsync(asset, null, ThumbnailSize.Large, 0, cancellationToken);
		}

		/// <summary>
		/// Tries the thumbnail uri derived from the asset's local uri, size and frame first, then
		/// assets\&lt;remote id&gt;\&lt;thumbnail folder for the extension&gt;\&lt;name built from
		/// "body", size and frame&gt;. With no local match and no remote id the result is null.
		/// </summary>
		public async Task<StorageFile> TryGetAssetThumbnailFileAsync(Asset asset, string thumbnailExtension, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();

			if (asset == null)
				throw new ArgumentNullException("asset");

			var thumbnailFile = await LocalDataRepository.TryGetLocalFileAsync(LocalDataRepository.GetThumbnailLocalUri(asset.Local.Uri, thumbnailExtension, size, frameIndex), cancellationToken);
			if (thumbnailFile != null)
				return thumbnailFile;

			if (!asset.Remote.Id.HasValue)
				return null;

			var folder = await this.GetServerLocalFolderAsync(Path.Combine("assets", asset.Remote.Id.ToString(), LocalDataRepository.GetThumbnailFolderName(thumbnailExtension)), cancellationToken);
			if (folder == null)
				return null;

			return await folder.TryGetFileAsync(LocalDataRepository.GetThumbnailFileName(LocalDataRepository.NoteFileName, size, frameIndex), cancellationToken);
		}
		/// <summary>
		/// The thumbnail folder is chosen from file.FileType, and the file is renamed from "body",
		/// size and frame; returns file.Path read after the move. No cancellation check is made
		/// before the move.
		/// </summary>
		public async Task<string> MoveToAssetThumbnailFolderAsync(Asset asset, IStorageFile file, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
		{
			if (asset == null)
				throw new ArgumentNullException("asset");
			if (file == null)
				throw new ArgumentNullException("file");

			if (asset.Local.Id == Guid.Empty)
				return null;

			var savedFolder = await this.GetServerLocalFolderAsync(Path.Combine("assets", asset.Remote.Id.HasValue ? asset.Remote.Id.ToString() : asset.Local.Id.ToString(), LocalDataRepository.GetThumbnailFolderName(file.FileType)), cancellationToken);
			if (savedFolder == null)
				return null;

			await file.MoveAsync(savedFolder, LocalDataRepository.GetThumbnailFileName(LocalDataRepository.NoteFileName, size, frameIndex), NameCollisionOption.ReplaceExisting);

			return file.Path;
		}
		/// <summary>
		/// Temporary counterpart keyed by local id; the folder is chosen from the given extension
		/// instead of the file's type.
		/// </summary>
		public async Task<string> MoveToTemporaryAssetThumbnailFolderAsync(Asset asset, IStorageFile file, string thumbnailExtension, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
		{
			if (asset == null)
				throw new ArgumentNullException("asset");
			if (file == null)
				throw new ArgumentNullException("file");

			if (asset.Local.Id == Guid.Empty)
				return null;

			var savedFolder = await this.GetServerTemporaryFolderAsync(Path.Combine("assets", asset.Local.Id.ToString(), LocalDataRepository.GetThumbnailFolderName(thumbnailExtension)), cancellationToken);
			if (savedFolder == null)
				return null;

			await file.MoveAsync(savedFolder, LocalDataRepository.GetThumbnailFileName(LocalDataRepository.NoteFileName, size, frameIndex), NameCollisionOption.ReplaceExisting);

			return file.Path;
		}

		/// <summary>
		/// Deletes temporary\assets\&lt;local id&gt; permanently; true only when that folder
		/// existed and was deleted.
		/// </summary>
		public static async Task<bool> TryDeleteTemporaryAssetFilesAsync(string serverLocalDataPathRoot, Guid assetLocalId, CancellationToken cancellationToken)
		{
			var folderPath = LocalDataRepository.GetServerLocalFolderPath(serverLocalDataPathRoot, "temporary");
			if (string.IsNullOrEmpty(folderPath))
				return false;

			var path = await StorageFolderUtility.TryGetFolderAsync(Path.Combine(folderPath, "assets", assetLocalId.ToString()), cancellationToken);
			if (path != null)
			{
				await path.DeleteAsync(StorageDeleteOption.PermanentDelete);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Matches the subfolder of assets by the local id's string form, so a folder stored under
		/// a remote id is not matched by this call.
		/// </summary>
		public async Task<bool> TryDeleteLocalAssetFilesAsync(Guid assetLocalId, CancellationToken cancellationToken)
		{
			var mainFolder = await this.GetServerLocalFolderAsync("assets", cancellationToken);
			if (mainFolder == null)
				return false;

			var subFolder = (await mainFolder.GetFoldersAsync()).FirstOrDefault(x => x.Name == assetLocalId.ToString());
			if (subFolder == null)
				return false;

			await subFolder.DeleteAsync(StorageDeleteOption.PermanentDelete);
			return true;
		}
		/// <summary>
		/// Deletes the permanent folder first, then the temporary one, ignoring both results; an
		/// exception from the first step skips the second.
		/// </summary>
		public async Task DeleteAssetFilesAsync(Guid assetLocalId, CancellationToken cancellationToken)
		{
			await this.TryDeleteLocalAssetFilesAsync(assetLocalId, cancellationToken);
			await LocalDataRepository.TryDeleteTemporaryAssetFilesAsync(await this.GetServerLocalFolderPathRootAsync(), assetLocalId, cancellationToken);
		}

		/// <summary>
		/// Static form that resolves assets\&lt;local id&gt; under an explicit root; true only when
		/// the folder existed and was deleted.
		/// </summary>
		public static async Task<bool> TryDeleteLocalAssetFilesAsync(string serverLocalDataPathRoot, Guid assetLocalId, CancellationToken cancellationToken)
		{
			var folderPath = LocalDataRepository.GetServerLocalFolderPath(serverLocalDataPathRoot, "assets");
			if (string.IsNullOrEmpty(folderPath))
				return false;

			var path = await StorageFolderUtility.TryGetFolderAsync(Path.Combine(folderPath, assetLocalId.ToString()), cancellationToken);
			if (path != null)
			{
				await path.DeleteAsync(StorageDeleteOption.PermanentDelete);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Removed documents give null. Without a local uri the file is looked up at
		/// documents\&lt;remote id&gt;\body, or null when there is no remote id. With a local uri,
		/// the local file is tried, then TryMovingToDocumentFolderAsync; if both yield nothing the
		/// result is null.
		/// </summary>
		public async Task<StorageFile> TryGetDocumentFileAsync(Document document, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();

			if (document == null)
				throw new ArgumentNullException("document");

			if (document.IsRemoved)
				return null;

			if (string.IsNullOrEmpty(document.Local.Uri))
			{
				if (!document.Remote.Id.HasValue)
					return null;

				return await this.TryGetServerLocalFileAsync(Path.Combine("documents", document.Remote.Id.ToString(), LocalDataRepository.NoteFileName), cancellationToken);
			}

			var localFile = await LocalDataRepository.TryGetLocalFileAsync(document.Local.Uri, cancellationToken);
			if (localFile != null)
				return localFile;

			var serverFile = await this.TryMovingToDocumentFolderAsync(document, cancellationToken);
			if (serverFile != null)
				return serverFile;

			return localFile;
		}
		/// <summary>
		/// Moves file to documents\&lt;remote id&gt;\body, replacing any existing body; the guard
		/// checks the local id, while the folder is keyed by the remote id.
		/// </summary>
		public async Task MoveToDocumentFolderAsync(Document document, IStorageFile file, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();

			if (document == null)
				throw new ArgumentNullException("document");
			if (file == null)
				throw new ArgumentNullException("file");

			if (document.Local.Id == Guid.Empty)
				return;

			var savedFolder = await this.GetServerLocalFolderAsync(Path.Combine("documents", document.Remote.Id.ToString()), cancellationToken);
			if (savedFolder == null)
				return;

			await file.MoveAsync(savedFolder, NoteFileName, NameCollisionOption.ReplaceExisting);

			// Looks up the first-page thumbnail for frame 0 with a null extension after the move;
			// the result is not used.
			await this.TryGetDocumentThumbnailFileAsync(document, null, ThumbnailSize.FirstPage, 0, cancellationToken);
		}

		/// <summary>
		/// Removed documents give null; otherwise the thumbnail uri derived from the local uri is
		/// tried before documents\&lt;remote id&gt;\&lt;thumbnail folder&gt;\&lt;name from "body",
		/// size and frame&gt;.
		/// </summary>
		public async Task<StorageFile> TryGetDocumentThumbnailFileAsync(Document document, string thumbnailExtension, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();

			if (document == null)
				throw new ArgumentNullException("document");

			if (document.IsRemoved)
				return null;

			var thumbnailFile = await LocalDataRepository.TryGetLocalFileAsync(LocalDataRepository.GetThumbnailLocalUri(document.Local.Uri, thumbnailExtension, size, frameIndex), cancellationToken);
			if (thumbnailFile != null)
				return thumbnailFile;

			return await this.TryGetServerLocalFileAsync((string.IsNullOrEmpty(document.Local.Uri) ?
				Path.Combine("documents", document.Remote.Id.ToString(), LocalDataRepository.GetThumbnailFolderName(thumbnailExtension), LocalDataRepository.GetThumbnailFileName(LocalDataRepository.NoteFileName, size, frameIndex))
				: Path.Combine("documents", document.Remote.Id.ToString(), LocalDataRepository.GetThumbnailFolderName(thumbnailExtension), LocalDataRepository.GetThumbnailFileName(LocalDataRepository.NoteFileName, size, frameIndex))), cancellationToken);
		}
		/// <summary>
		/// Moves file into documents\&lt;remote id&gt;\&lt;folder for thumbnailExtension&gt; under
		/// the name built from "body", size and frame, and returns file.Path read after the move; a
		/// document without a local id gives null.
		/// </summary>
		public async Task<string> MoveToDocumentThumbnailFolderAsync(Document document, IStorageFile file, string thumbnailExtension, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();

			if (document == null)
				throw new ArgumentNullException("document");
			if (file == null)
				throw new ArgumentNullException("file");
			if (document.Local.Id == Guid.Empty)
				return null;

			var savedFolder = await this.GetServerLocalFolderAsync(Path.Combine("documents", document.Remote.Id.ToString(), LocalDataRepository.GetThumbnailFolderName(thumbnailExtension)), cancellationToken);
			if (savedFolder == null)
				return null;

			await file.MoveAsync(savedFolder, LocalDataRepository.GetThumbnailFileName(LocalDataRepository.NoteFileName, size, frameIndex), NameCollisionOption.ReplaceExisting);

			return file.Path;
		}

		/// <summary>
		/// Temporary document files are keyed by remote document id, unlike temporary asset files,
		/// which use the local id.
		/// </summary>
		public static async Task<bool> TryDeleteTemporaryDocumentFilesAsync(string serverLocalDataPathRoot, long remoteDocumentId, CancellationToken cancellationToken)
		{
			var folderPath = LocalDataRepository.GetServerLocalFolderPath(serverLocalDataPathRoot, "temporary");
			if (folderPath == null)
				return false;

			var path = await StorageFolderUtility.TryGetFolderAsync(Path.Combine(folderPath, "documents", remoteDocumentId.ToString()), cancellationToken);
			if (path != null)
			{
				await path.DeleteAsync(StorageDeleteOption.PermanentDelete);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Supplies the user id that selects the per-user root.
		/// </summary>
		private readonly ISignedInUser _signedInUser;
		/// <summary>
		/// Without a signed-in user this returns an empty string instead of throwing; with user id
		/// 7 it asks the provider for the root of "7" and returns that root combined with "7".
		/// </summary>
		private async Task<string> GetUserLocalFolderPathRootAsync()
		{
			var userId = await this._signedInUser.GetIdAsync();
			if (!userId.HasValue)
				return string.Empty;

			return await this.GetUserLocalFolderPathAsync(userId.Value.ToString());
		}
		/// <summary>
		/// name is both passed to the provider and appended to its result; a null or empty name
		/// returns the provider's root unchanged. An empty root throws InvalidOperationException.
		/// </summary>
		private async Task<string> GetUserLocalFolderPathAsync(string name)
		{
			var pathRoot = await _pathRootProvider.GetUserRootAsync(name);
			if (string.IsNullOrEmpty(pathRoot))
				throw new InvalidOperationException("ローカルファイルパス取得エラー");

			if (string.IsNullOrEmpty(name))
				return pathRoot;

			return Path.Combine(pathRoot, name);
		}

		/// <summary>
		/// Unlike the user temporary folder, these lookups use name directly and do not involve the
		/// signed-in user.
		/// </summary>
		public async Task<IStorageFolder> GetUserLocalFolderAsync(string name, CancellationToken cancellationToken)
		{
			var folderPath = await this.GetUserLocalFolderPathAsync(name);
			if (folderPath == null)
				return null;

			var folder = await StorageFolderUtility.GetFolderFromPathAsync(folderPath, cancellationToken);

			return folder;
		}
		public async Task<IStorageFolder> TryGetUserLocalFolderAsync(string name, CancellationToken cancellationToken)
		{
			var folderPath = await this.GetUserLocalFolderPathAsync(name);
			if (folderPath == null)
				return null;

			var folder = await StorageFolderUtility.TryGetFolderAsync(folderPath, cancellationToken);

			return folder;
		}
		/// <summary>
		/// name is relative to the provider's user root, fetched with a null name.
		/// </summary>
		public async Task<StorageFile> TryGetUserLocalFileAsync(string name, CancellationToken cancellationToken)
		{
			var folderPath = await this.GetUserLocalFolderPathAsync(null);

			var file = await StorageFileUtility.TryGetFileAsync(Path.Combine(folderPath, name), cancellationToken);

			return file;
		}

		/// <summary>
		/// Returns null when no user is signed in; otherwise resolves &lt;user root&gt;\&lt;user
		/// id&gt;\temporary\name.
		/// </summary>
		public async Task<IStorageFolder> GetUserTemporaryFolderAsync(string name, CancellationToken cancellationToken)
		{
			var folderPath = await this.GetUserLocalFolderPathRootAsync();
			if (string.IsNullOrEmpty(folderPath))
				return null;

			var folder = await StorageFolderUtility.GetFolderFromPathAsync(Path.Combine(folderPath, "temporary", name), cancellationToken);

			return folder;
		}
	}
}
