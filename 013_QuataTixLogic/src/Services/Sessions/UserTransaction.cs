/*
 * Groups the database rows and file placements for adding assets and thumbnails to one local note
 * into a single SQLite transaction on a locked connection. BeginAsync locks the connection, opens
 * the transaction and hands both to a new instance. Each registration inserts rows through that
 * connection and copies or moves the file into the asset folders, and each new asset also gets a
 * temporary reference row tied to the note. Copied files are tracked so that DisposeAsync disposes
 * them unless CommitAsync detached them first. DisposeAsync then releases the transaction, the
 * tracked files and the connection lock.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Repositories;
using QuataTix.Logic.Repositories.PathResolvers;
using QuataTix.Logic.Services.Local;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.FileProperties;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed class UserTransaction : IUserTransaction
    {
        readonly LocalDataRepository _localDataRepository;

        readonly SQLiteConnectionHandle _connectionHandle;
        readonly ISignedInUser _signedInUser;
        readonly Guid _localNoteId;
        readonly SQLiteTransaction _transaction;

        /// <summary>
        /// Holds only the copies made by RegisterLocalAssetFileAsync. They are disposed together in
        /// DisposeAsync unless CommitAsync has detached them.
        /// </summary>
        readonly AsyncDisposables<TemporaryFile> _temporaryFiles;

        public static async Task<UserTransaction> BeginAsync(ILocalDatabaseService localDatabaseService, LocalDataRepository localDataRepository, ISignedInUser signedInUser, Guid localNoteId, CancellationToken cancellationToken)
        {
            // The Attach wrappers let the using blocks dispose the lock and the transaction if
            // BeginTransactionAsync or the constructor throws. Detach passes both to the new
            // instance, so they stay open on success.
            using (var connectionHandle = Detachable.Attach(await localDatabaseService.LockConnectionAsync(cancellationToken)))
            using (var transaction = Detachable.Attach(await connectionHandle.Ref.BeginTransactionAsync()))
            {
                return new UserTransaction(localDataRepository, connectionHandle.Detach(), transaction.Detach(), signedInUser, localNoteId);
            }
        }

        UserTransaction(LocalDataRepository localDataRepository, SQLiteConnectionHandle connectionHandle, SQLiteTransaction transaction, ISignedInUser signedInUser, Guid localNoteId)
        {
            _localDataRepository = localDataRepository;
            _connectionHandle = connectionHandle;
            _transaction = transaction;
            _signedInUser = signedInUser;
            _localNoteId = localNoteId;

            _temporaryFiles = new AsyncDisposables<TemporaryFile>();
        }

        public ISignedInUser SignedInUser { get { return _signedInUser; } }

        public Task<TemporaryFile> CreateUserTemporaryFileAsync(string extension, CancellationToken cancellationToken)
        {
            return _localDataRepository.CreateUserTemporaryFileAsync(extension, cancellationToken);
        }

        public async Task<Asset> FindAssetFromLocalFileAsync(StorageFile file, CancellationToken cancellationToken)
        {
            var localUri = file.Path;
            // The lookup is by the file's full path for the signed-in user. It returns null when
            // no asset row records that path.
            var newAsset = await _connectionHandle.Connection.FindAssetFromLocalUriAsync(_signedInUser, localUri);
            if (newAsset == null)
                return null;

            // For example, a file registered with a modified time of 10:00 and edited at 10:05 now
            // reports 10:05. That no longer equals LocalModifiedAt, so the else branch runs.
            var modifiedAt = (await file.GetBasicPropertiesAsync().AsTask(cancellationToken)).DateModified.UtcDateTime;
            if (modifiedAt == newAsset.LocalModifiedAt)
            {
                // 変更されていない（ローカルファイルの更新日時が記録と一致する）場合は再利用できる
                return newAsset.ToAsset();
            }
            else
            {
                // ローカルファイルが更新されている場合はLocalModifiedAt等が古いので使い回しできない。
                // LocalUriのみをクリアして再利用しないようにする。
                newAsset.LocalUri = null;
                // The cleared LocalUri is written inside the same transaction, so later lookups
                // for this path miss the stale row. Returning null tells the caller to register
                // the file again.
                await _connectionHandle.Connection.UpdateAsync(newAsset);
                return null;
            }
        }

        public async Task<Asset> RegisterLocalAssetFileAsync(StorageFile file, string description, CancellationToken cancellationToken)
        {
            var basicProperties = await file.GetBasicPropertiesAsync().AsTask(cancellationToken);
            var now = DateTime.UtcNow;
            // The original file stays where it is, and its path and modified time are recorded.
            // FindAssetFromLocalFileAsync compares against them later.
            var newAsset = new LocalAsset()
            {
                LocalId = Guid.NewGuid(),
                Extension = System.IO.Path.GetExtension(file.Path),
                LocalUri = file.Path,
                LocalModifiedAt = basicProperties.DateModified.UtcDateTime,
                LocalOwner = _signedInUser.PersonalUser.Id,
                CreatedAt = now,
                LastAccessedAt = now,
                Description = description ?? System.IO.Path.GetFileNameWithoutExtension(file.Path),
                ServerUri = _signedInUser.ServerInformation.UriString,
            };

            // The row is inserted before the copy is made. The copy's location is derived from the
            // asset built from this row.
            await _connectionHandle.Connection.InsertAsync(newAsset);
            var movedFile = await _localDataRepository.CopyToAssetFolderAsync(newAsset.ToAsset(), file, cancellationToken);
            // Tracking the copy means DisposeAsync disposes it if CommitAsync never runs.
            _temporaryFiles.Add(new TemporaryFile(movedFile));

            await InsertTemporaryAssetReference(newAsset);
            return newAsset.ToAsset();
        }

        public async Task<Asset> RegisterAndMoveToLocalAssetFolderAsync(StorageFile file, string description, CancellationToken cancellationToken)
        {
            var now = DateTime.UtcNow;
            // No LocalUri or LocalModifiedAt is set, so FindAssetFromLocalFileAsync can never
            // match this asset by path. The file is moved rather than copied and is not tracked as
            // a temporary file.
            var newAsset = new LocalAsset()
            {
                LocalId = Guid.NewGuid(),
                Extension = AssetPathResolver.AssetExtensionFromFile(file),
                CreatedAt = now,
                LastAccessedAt = now,
                Description = description ?? System.IO.Path.GetFileNameWithoutExtension(file.Path),
                ServerUri = _signedInUser.ServerInformation.UriString,
            };

            await _connectionHandle.Connection.InsertAsync(newAsset);
            await _localDataRepository.MoveToAssetFolderAsync(newAsset.ToAsset(), file, cancellationToken);

            await InsertTemporaryAssetReference(newAsset);
            return newAsset.ToAsset();
        }

        /// <summary>
        /// Links the new asset to the note given to BeginAsync, with IsUploading set to false. Both
        /// registration methods call this after placing the file.
        /// </summary>
        async Task InsertTemporaryAssetReference(LocalAsset newAsset)
        {
            var temporaryReference = new LocalTemporaryAssetReference()
            {
                LocalId = Guid.NewGuid(),
                LocalAssetId = newAsset.LocalId,
                LocalNoteId = _localNoteId,
                IsUploading = false,
            };
            await _connectionHandle.Connection.InsertAsync(temporaryReference);
        }

        public async Task<string> TryGetAssetThumbnailExtension(Asset asset, ThumbnailSize size, uint frameIndex)
        {
            // Returns the stored extension for this asset, frame and size, or null when no
            // thumbnail row exists yet.
            var localAsset = await _connectionHandle.Connection.FindAssetThumbnailAsync(asset.LocalId, (int)frameIndex, size);
            if (localAsset == null)
                return null;

            return localAsset.Extension;
        }

        public async Task<string> MoveToUserAssetThumbnailFolderAsync(Asset asset, StorageFile file, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
        {
            // The extension comes from file.FileType, and the same value is returned.
            // TryGetAssetThumbnailExtension later reports it from this row.
            var localAssetThumbnail = new LocalAssetThumbnail()
            {
                LocalId = Guid.NewGuid(),
                LocalAssetId = asset.LocalId,
                Extension = file.FileType,
                FrameIndex = (int)frameIndex,
                ThumbnailSize = size,
            };
            await _connectionHandle.Connection.InsertAsync(localAssetThumbnail);
            await _localDataRepository.MoveToAssetThumbnailFolderAsync(asset, file, size, frameIndex, cancellationToken);
            return file.FileType;
        }

        public async Task CommitAsync()
        {
            foreach (var temporaryFile in _temporaryFiles)
            {
                // ファイル移動のトランザクションがコミット完了したら一時ファイルを触らないようにし、個別に後始末がされないように取り消す
                temporaryFile.Detach();
            }
            await _transaction.CommitAsync();
        }

        public async Task DisposeAsync()
        {
            // The transaction is disposed first, then the tracked files. The connection lock taken
            // in BeginAsync is released last.
            _transaction.Dispose();
            await _temporaryFiles.DisposeAsync();
            _connectionHandle.Dispose();
        }
    }
}
