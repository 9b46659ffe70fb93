/*
 * Makes sure an asset's file is on local storage and that the local database has a matching row
 * for it. UseAssetFileAsync takes a semaphore tied to the asset's LocalId, then looks up the
 * database row. If the row exists and the repository still has the file, it refreshes the row and
 * returns that file. Otherwise it downloads the asset into a user temporary file and moves it into
 * the asset store under an extension taken from the response MIME type. It then records the row
 * through EnsureLocalAssetAsync, which both callers run inside a transaction they commit.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Faye;
using DravoNia.Foundation;
using DravoNia.Foundation.Json;
using DravoNia.Foundation.Serialization;
using QuataTix.Logic.Messages;
using QuataTix.Logic.Messages.Base;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Common;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Pdf.Image;
using QuataTix.Logic.Models.Users;
using QuataTix.Logic.Requests;
using QuataTix.Logic.Requests.Assets;
using QuataTix.Logic.Requests.Documents;
using QuataTix.Logic.Requests.Sessions;
using QuataTix.Logic.Resources;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Retry;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.Settings;
using QuataTix.Logic.Views.History;
using QuataTix.Services.Documents;
using SQLite;
using Windows.Storage;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext : DravoNia.Foundation.IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        /// <summary>
        /// Inserts a row when none exists for LocalId, stamped with the signed-in server's URI. An
        /// existing row only has its access time updated, plus its extension when
        /// forceExtensionOverride is true. Description and RemoteId of an existing row are never
        /// rewritten here.
        /// </summary>
        public async Task EnsureLocalAssetAsync(SQLiteConnection connection, Asset asset, bool forceExtensionOverride = false)
        {
            // LocalId is the primary key used for both the lookup and the insert, so an empty id
            // is rejected.
            if (asset.LocalId == Guid.Empty)
            {
                throw new ArgumentException();
            }


            var current = await connection.FindAsync<LocalAsset>(asset.LocalId);

            if (current == null)
            {
                // A single captured instant makes LastAccessedAt and CreatedAt identical on a new
                // row.
                var now = DateTime.UtcNow;
                var newAsset = new LocalAsset()
                {
                    LocalId = asset.LocalId,
                    Extension = asset.Extension,
                    Description = asset.Description,
                    RemoteId = asset.RemoteId,
                    ServerUri = _signedInUser.ServerInformation.UriString,
                    LastAccessedAt = now,
                    CreatedAt = now,
                };

                await connection.InsertAsync(newAsset);
            }
            else
            {
                if (forceExtensionOverride)
                {
                    await connection.UpdateAssetExtensionAndRecordAssetAccessTimeAsync(asset.LocalId, asset.Extension);
                }
                else
                {
                    await connection.RecordAssetAccessTimeAsync(asset.LocalId);
                }
            }
        }

        /// <summary>
        /// アセットを取得します。<para />
        /// ローカルに存在しない場合はサーバーから取得されます。
        /// </summary>
        /// <param name="asset">取得するアセットを表すインスタンス。</param>
        /// <exception cref="ArgumentException">
        /// Thrown when the <paramref name="asset"/> has an empty <see cref="Asset.LocalId"/>.
        /// </exception>
        /// <returns>非同期処理を表すインスタンス。</returns>
        public async Task<StorageFile> UseAssetFileAsync(Asset asset, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            if (asset.LocalId == Guid.Empty)
            {
                throw new ArgumentException();
            }

            // The semaphore is awaited before the database lookup, so the check and the download
            // happen together under it.
            using (var syncToken = _assetDownloadSyncContext.GetToken(asset.LocalId, downloadProgress))
            using (await ConcurrentRestrictor.WaitAsync(syncToken.Semaphore, cancellationToken))
            {
                // This connection lock is released before any download starts, so the database is
                // not held during the network transfer.
                using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                {
                    var local = await connection.Connection.FindAsync<LocalAsset>(asset.LocalId);
                    if (local != null)
                    {
                        // The stored extension replaces the caller's value so the repository looks
                        // for the file name that was actually saved.
                        asset.Extension = local.Extension;

                        var existingFile = await _localDataRepository.TryGetAssetFileAsync(asset, cancellationToken);
                        // A row whose file has gone missing falls through to the download, and
                        // that row is updated afterwards.
                        if (existingFile != null)
                        {
                            using (var transaction = await connection.BeginTransactionAsync())
                            {
                                await EnsureLocalAssetAsync(connection.Connection, asset);
                                await transaction.CommitAsync();
                            }

                            return existingFile;
                        }
                    }
                }

                // Without a remote id there is nothing to fetch, so a missing local file ends in
                // FileNotFoundException.
                if (asset.RemoteId == Guid.Empty)
                {
                    throw new System.IO.FileNotFoundException();
                }

                // The temporary file comes from Awaitables.Using, which ties its lifetime to this
                // processing step.
                return await Awaitables
                    .Using(() => _localDataRepository.CreateUserTemporaryFileAsync(asset.Extension, cancellationToken))
                    .ProcessAsync(async tempFile =>
                    {
                        // Progress goes through the sync token's Progress, not straight to the
                        // downloadProgress argument.
                        var response = await _dataService.WithRetry().DownloadImageAsync(asset.RemoteId, tempFile.File, syncToken.Progress, cancellationToken);

                        // The server's MIME type, not the caller's extension, decides the
                        // extension the file is stored under.
                        asset.Extension = MimeConvert.ToExtension(response.MimeType);
                        var destinationStorageFile = await _localDataRepository.UpdateLocalAssetFileAsync(asset, tempFile.File, cancellationToken);

                        // The lock is taken again only after the file is in its final place, so a
                        // committed row always points to an existing file.
                        using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                        using (var transaction = await connection.BeginTransactionAsync())
                        {
                            // With forceExtensionOverride true, an existing row takes the
                            // extension derived from the server's MIME type.
                            await EnsureLocalAssetAsync(connection.Connection, asset, true);
                            await transaction.CommitAsync();

                            return destinationStorageFile;
                        }
                    });
            }
        }

    }
}
