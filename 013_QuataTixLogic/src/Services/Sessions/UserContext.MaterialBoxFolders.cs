/*
 * Lists a material box folder by fetching its contents from the remote service and pairing each
 * remote file with a local record, and creates subfolders on the server. Files that carry an asset
 * proxy are matched to, or newly inserted as, LocalAsset rows inside a single transaction on the
 * locked local connection. Other files become documents through PrepareLocalDocumentAsync on that
 * same connection. The two RunDownloadAsync overloads wrap a download delegate in the same bounded
 * retry loop, one returning a value and one not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Materials;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Serialization;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Remote;
using SQLite;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext : IUserContext
    {
        public async Task<MaterialBoxContents> ListContentsAsync(MaterialBoxFolder folder, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Everything below depends on this remote result, so no local work happens until the
            // server has answered.
            var remoteContents = await this._remoteClientService.TryGetMaterialBoxContentsAsync(this._signedInUser, folder.Token, cancellationToken);
            if (remoteContents == null)
            {
                // A null result yields empty file and folder lists instead of an exception, so
                // callers see an unavailable folder the same way as an empty one.
                return new MaterialBoxContents(new List<IMaterialBoxFile>(), new List<MaterialBoxFolder>());
            }

            // The connection lock is held for the whole loop and the folder mapping, so each
            // lookup-then-insert runs without other users of the locked connection in between.
            using (var connection = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                var files = new List<IMaterialBoxFile>();
                using (var transaction = await connection.BeginTransactionAsync())
                {
                    foreach (var remoteFile in remoteContents.Files)
                    {
                        // A non-empty AssetProxy marks the file as an asset; Guid.Empty sends it
                        // down the document branch instead.
                        if (remoteFile.AssetProxy != Guid.Empty)
                        {
                            // The lookup matches on both the remote id and the signed-in server's
                            // URI, so the same remote id on two servers maps to two separate local
                            // rows.
                            var asset = await connection.Connection.FindAsync<LocalAsset>(entity => entity.RemoteId == remoteFile.AssetProxy && entity.ServerUri == this._signedInUser.ServerInformation.UriString);
                            // A missing row is created once and reused by later listings, because
                            // the next lookup with the same id and server finds it.
                            if (asset == null)
                            {
                                var utcNow = DateTime.UtcNow;
                                asset = new LocalAsset
                                {
                                    LocalId = Guid.NewGuid(),
                                    Extension = remoteFile.Extension,
                                    Description = remoteFile.Name,
                                    CreatedAt = utcNow,
                                    LastAccessedAt = utcNow,
                                    RemoteId = remoteFile.AssetProxy,
                                    ServerUri = this._signedInUser.ServerInformation.UriString,
                                };
                                await connection.Connection.InsertAsync(asset);
                            }

                            // The result gets a fresh Asset copied from the entity's fields,
                            // including LocalUri, which a just-inserted row never sets here.
                            files.Add(new MaterialBoxAsset(remoteFile.Name, remoteFile.Timestamp, remoteFile.Id, new Asset
                            {
                                LocalId = asset.LocalId,
                                RemoteId = asset.RemoteId,
                                Extension = asset.Extension,
                                Description = asset.Description,
                                LocalUri = asset.LocalUri,
                            }, remoteFile.Publisher));
                        }
                        else
                        {
                            var document = await this.PrepareLocalDocumentAsync(connection.Connection, remoteFile.Id, remoteFile.Extension);
                            files.Add(new MaterialBoxDocument(remoteFile.Name, remoteFile.Timestamp, document, remoteFile.Publisher));
                        }
                    }

                    // Inserts from the whole loop are committed together only after every file has
                    // been processed.
                    await transaction.CommitAsync();
                }

                // Subfolders are mapped from the remote data after the commit and are not stored
                // locally.
                var folders = remoteContents.Folders.Select(this.CreateMaterialBoxFolder).ToList();
                return new MaterialBoxContents(files, folders);
            }
        }

        public async Task<MaterialBoxFolder> AddSubFolderAsync(MaterialBoxFolder toFolder, string name, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The server is asked first, so if this call throws, no subfolder object is built.
            var serverSideIdentifier = await this._remoteClientService.AddMaterialBoxFolderAsync(this._signedInUser, toFolder.Token, name, cancellationToken);
            return toFolder.CreateSubFolder(name, serverSideIdentifier);
        }

        /// <summary>
        /// Calls func until it succeeds, rethrowing cancellation at once. A
        /// DownloadWaitingForReadiedException or an exception whose HResult equals
        /// HResults.E_NOT_ENOUGH_MEMORY counts as a retry, and any other exception propagates. The
        /// 21st counted failure ends the loop, so there are at most 21 attempts separated by 20
        /// waits of 1500 ms, about 30 seconds.
        /// </summary>
        private async Task<T> RunDownloadAsync<T>(Func<Task<T>> func, CancellationToken cancellationToken)
        {
            var retryCount = 0;
            while (true)
            {
                try
                {
                    return await func();
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (DownloadWaitingForReadiedException)
                {
                    retryCount++;

                    // Once waiting is exhausted, a ServerResourceMissingException is thrown in
                    // place of the readiness exception.
                    if (retryCount > 20)
                    {
                        Log.Error("Invalid server state.");
                        throw new ServerResourceMissingException();
                    }
                }
                catch (Exception ex)
                {
                    if (ex.HResult != HResults.E_NOT_ENOUGH_MEMORY)
                    {
                        throw;
                    }

                    retryCount++;

                    if (retryCount > 20)
                    {
                        Log.Error("Failed to resolve out of memory.");
                        throw;
                    }

                    Log.Warn(ex);
                    // A forced collection runs before the delay so that the next attempt starts
                    // with memory freed.
                    GC.Collect();
                }

                Log.Debug("Waiting for readied.");
                // The delay observes the token, so cancelling during a wait also ends the loop.
                await Task.Delay(1500, cancellationToken);
            }
        }


        /// <summary>
        /// Same retry rules, counts and delays as the generic overload, for delegates that return
        /// no value.
        /// </summary>
        private async Task RunDownloadAsync(Func<Task> func, CancellationToken cancellationToken)
        {
            var retryCount = 0;
            while (true)
            {
                try
                {
                    await func();
                    return;
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (DownloadWaitingForReadiedException)
                {
                    retryCount++;

                    if (retryCount > 20)
                    {
                        Log.Error("Invalid server state.");
                        throw new ServerResourceMissingException();
                    }
                }
                catch (Exception ex)
                {
                    if (ex.HResult != HResults.E_NOT_ENOUGH_MEMORY)
                    {
                        throw;
                    }

                    retryCount++;

                    if (retryCount > 20)
                    {
                        Log.Error("Failed to resolve out of memory.");
                        throw;
                    }

                    Log.Warn(ex);
                    GC.Collect();
                }

                Log.Debug("Waiting for readied.");
                await Task.Delay(1500, cancellationToken);
            }
        }
    }
}
