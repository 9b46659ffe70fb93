/*
 * Groups the local-database changes made while attaching asset files to one note into a single
 * SQLite transaction on a locked connection. BeginAsync acquires the connection and the
 * transaction and hands both to the private constructor. The register, move and thumbnail methods
 * then insert rows through that connection and place files in the repository's asset folders, and
 * each new asset also gets a temporary reference row tied to the note id. Callers finish with
 * CommitAsync when the work should persist, and must call DisposeAsync in every case to end the
 * transaction, dispose tracked copies and release the connection.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Models.Assets;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Remote;
using QuataTix.Repositories;
using QuataTix.Repositories.PathResolvers;
using QuataTix.Services.Local;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.FileProperties;

namespace QuataTix.Services.Sessions
{
    public sealed class UserTransaction : IUserTransaction, IAsyncDisposable
    {
        private readonly LocalDataRepository _localDataRepository;
        private readonly SQLiteConnectionHandle _connectionHandle;
        private readonly ISignedInUser _signedInUser;
        /// <summary>
        /// The note that every temporary asset reference created by this instance points to.
        /// </summary>
        private readonly Guid _localNoteId;

        private readonly SQLiteTransaction _transaction;
        /// <summary>
        /// Holds the copies made into the asset folder by RegisterLocalAssetFileAsync. CommitAsync
        /// detaches them, and DisposeAsync disposes whatever is still attached.
        /// </summary>
        private readonly AsyncDisposables<TemporaryFile> _temporaryFiles;

        public static async Task<UserTransaction> BeginAsync(ILocalDatabaseService localDatabaseService, LocalDataRepository localDataRepository, ISignedInUser signedInUser, Guid localNoteId, CancellationToken cancellationToken)
        {
            // The connection and transaction stay in using wrappers until Detach passes them to
            // the new instance, so a failure while beginning the transaction disposes the locked
            // connection handle.
            using (var connectionHandle = (await localDatabaseService.LockConnectionAsync(cancellationToken)).Attach())
            using (var transaction = (await connectionHandle.Ref.BeginTransactionAsync()).Attach())
            {
                return new UserTransaction(localDataRepository, connectionHandle.Detach(), transaction.Detach(), signedInUser, localNoteId);
            }
        }

        private UserTransaction(LocalDataRepository localDataRepository, SQLiteConnectionHandle connectionHandle, SQLiteTransaction transaction, ISignedInUser signedInUser, Guid localNoteId)
        {
            this._localDataRepository = localDataRepository;
            this._connectionHandle = connectionHandle;
            this._transaction = transaction;
            this._signedInUser = signedInUser;
            this._localNoteId = localNoteId;

            this._temporaryFiles = new AsyncDisposables<TemporaryFile>();
        }

        public ISignedInUser SignedInUser { get { return this._signedInUser; } }

        public Task<TemporaryFile> CreateUserTemporaryFileAsync(string extension, CancellationToken cancellationToken) => this._localDataRepository.CreateUserTemporaryFileAsync(extension, cancellationToken);

        public async Task<Asset> FindAssetFromLocalFileAsync(Windows.Storage.StorageFile file, CancellationToken cancellationToken)
        {
            // Looks the file path up among the signed-in user's assets. An unknown path yields
            // null, and nothing is written.
            var asset = await LocalDatabaseQueryExtension.ProperAssetForLocalUriAsync(this._connectionHandle.Connection, file.Path, this._signedInUser);
            if (asset == null) return null;

            var newFileInfo = await file.GetBasicPropertiesAsync().AsTask(cancellationToken);

            // A changed modification time means the file no longer matches what was registered.
            // For example, if 10:00 UTC was recorded and the file now reports 10:05, the path link
            // is cleared inside this transaction and the caller gets null, as if no asset matched.
            if (newFileInfo.DateModified.UtcDateTime != asset.LocalModifiedAt)
            {
                asset.LocalUri = null;
                await this._connectionHandle.Connection.UpdateAsync(asset);
                return null;
            }

            return LocalEntityConverter.ToAsset(asset);
        }

        public async Task<Asset> RegisterLocalAssetFileAsync(StorageFile file, string description, CancellationToken cancellationToken)
        {
            // Get from file
            var newFileInfo = await file.GetBasicPropertiesAsync().AsTask(cancellationToken);

            // Create local entity
            var now = DateTime.UtcNow;
            // The original path and its modification time are stored so that
            // FindAssetFromLocalFileAsync can later recognise the same unchanged file. A null
            // description falls back to the file name, so photo.jpg gives photo.
            var newAsset = new LocalAsset
            {
                LocalId = Guid.NewGuid(),
                Extension = Path.GetExtension(file.Path),
                LocalUri = file.Path,
                LocalModifiedAt = newFileInfo.DateModified.UtcDateTime,

                LocalOwner = this.SignedInUser.PersonalUser.Id,
                CreatedAt = now,
                LastAccessedAt = now,
                Description = description ?? Path.GetFileNameWithoutExtension(file.Path),
                ServerUri = this._signedInUser.ServerInformation.UriString
            };

            // Register local entity
            await this._connectionHandle.Connection.InsertAsync(newAsset);

            // Copy and register
            var newAssetFile = await this._localDataRepository.CopyToAssetFolderAsync(LocalEntityConverter.ToAsset(newAsset), file, cancellationToken);
            // The copy is tracked so that disposing without a commit also disposes it, along with
            // the uncommitted rows.
            this._temporaryFiles.Add(new TemporaryFile(newAssetFile));

            // Runs only after the copy succeeds, so a failed copy leaves no note reference in the
            // transaction.
            await this.InsertTemporaryAssetReference(newAsset);

            return LocalEntityConverter.ToAsset(newAsset);
        }

        public async Task<Asset> RegisterAndMoveToLocalAssetFolderAsync(StorageFile file, string description, CancellationToken cancellationToken)
        {
            // Create local entity
            var now = DateTime.UtcNow;
            // Unlike the copy path, this records no LocalUri, owner or modification time, so
            // FindAssetFromLocalFileAsync cannot match the source path afterwards. The moved file
            // is not added to the tracked temporary files.
            var newAsset = new LocalAsset
            {
                LocalId = Guid.NewGuid(),
                Extension = AssetPathResolver.AssetExtensionFromFile(file),
                CreatedAt = now,
                LastAccessedAt = now,
                Description = description ?? Path.GetFileNameWithoutExtension(file.Path),
                ServerUri = this._signedInUser.ServerInformation.UriString
            };

            // Register local entity
            await this._connectionHandle.Connection.InsertAsync(newAsset);

            // Move
            await this._localDataRepository.MoveToAssetFolderAsync(LocalEntityConverter.ToAsset(newAsset), file, cancellationToken);

            // Register partially
            await this.InsertTemporaryAssetReference(newAsset);

            return LocalEntityConverter.ToAsset(newAsset);
        }

        private async Task InsertTemporaryAssetReference(LocalAsset newAsset)
        {
            // Links the asset to the note given to BeginAsync, starting with IsUploading set to
            // false.
            var newTemporaryReference = new LocalTemporaryAssetReference
            {
                LocalId = Guid.NewGuid(),
                LocalAssetId = newAsset.LocalId,
                LocalNoteId = this._localNoteId,
                IsUploading = false
            };
            await this._connectionHandle.Connection.InsertAsync(newTemporaryReference);
        }

        public async Task<string> TryGetAssetThumbnailExtension(Asset asset, ThumbnailSize size, uint frameIndex)
        {
            // Returns null when no thumbnail row exists for this asset, frame and size, which lets
            // callers tell a missing thumbnail from a stored one.
            var thumbnail = await this._connectionHandle.Connection.FindAssetThumbnailAsync(asset.LocalId, (int)frameIndex, size);
            return thumbnail?.Extension;
        }

        public async Task<string> MoveToUserAssetThumbnailFolderAsync(Asset asset, StorageFile file, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
        {
            // The row uses the same asset id, frame index and size that
            // TryGetAssetThumbnailExtension queries, and it is inserted before the file is moved.
            var newThumbnail = new LocalAssetThumbnail
            {
                LocalId = Guid.NewGuid(),
                LocalAssetId = asset.LocalId,
                Extension = file.FileType,
                FrameIndex = (int)frameIndex,
                ThumbnailSize = size
            };
            await this._connectionHandle.Connection.InsertAsync(newThumbnail);

            await this._localDataRepository.MoveToAssetThumbnailFolderAsync(asset, file, size, frameIndex, cancellationToken);

            // StorageFile.FileType includes the leading dot, so a PNG yields ".png", matching the
            // Extension just stored.
            return file.FileType;
        }

        public async Task CommitAsync()
        {
            // Tracked copies are detached before the commit so that the later DisposeAsync keeps
            // them instead of disposing them as leftovers.
            foreach (var file in this._temporaryFiles)
            {
                file.Detach();
            }

            await this._transaction.CommitAsync();
        }

        public async Task DisposeAsync()
        {
            // The transaction is ended and the tracked copies disposed before the connection
            // handle, because the transaction runs on that connection.
            this._transaction.Dispose();
            await this._temporaryFiles.DisposeAsync();

            this._connectionHandle.Dispose();
        }
    }
}
