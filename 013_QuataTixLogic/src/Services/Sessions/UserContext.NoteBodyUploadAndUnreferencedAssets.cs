/*
 * Packs a note's card (as XML and JSON) and its asset files into a zip archive in a temporary
 * file, uploads the assets and then that archive, and records the result in the local SQLite
 * database. UploadNoteBodyAsync drives the flow. ListUnreferencedAssetsAsync supplies the note's
 * pending temporary asset references, which are both packed into the archive and later cleared.
 * TryDeleteRedundantAssetFilesAsync runs after the main commit to remove whatever that query still
 * returns. Each database step locks the shared connection from _localDatabaseService only for its
 * own work, so no lock is held across the network upload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Application.Authentications;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Services.Local;
using ZPLibPCL;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext : DravoNia.Foundation.IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        public async System.Threading.Tasks.Task UploadNoteBodyAsync(QuataTix.Logic.Models.Local.Entities.LocalNote localNote, QuataTix.Logic.Models.Cards.CardClip cardClip, System.IProgress<DravoNia.Foundation.AmountOfDataTransferred> progress, System.Threading.CancellationToken cancellationToken)
        {
            DravoNia.Logging.Log.DebugFormat(DravoNia.Logging.Log.Current("C:\\Users\\Sample\\Documents\\Developments\\QuataTix\\quatatix-windows\\QuataTix.Logic\\Services\\Sessions\\UserContext.cs", 5434, "UploadNoteBodyAsync"), "Uploading Note Body {0}({1} / {2}) Version {3} → {4}", new object[]
            {
                localNote.Name, 
                localNote.LocalId, 
                localNote.RemoteId, 
                localNote.Version, 
                localNote.Version + (long)1
            });
            // The version is bumped in memory before anything is built, so the upload argument and
            // the final database write both use the new number; e.g. version 4 becomes 5 here. The
            // database keeps the old version until the last transaction commits.
            localNote.Version += (long)1;
            // The temporary file lives for the whole delegate: it holds the zip that is uploaded
            // and, on success, is moved into the note's cached body.
            await DravoNia.Foundation.Awaitables.Using<DravoNia.Foundation.TemporaryFile>(() => DravoNia.Foundation.TemporaryFile.CreateAsync()).ProcessAsync(async delegate(DravoNia.Foundation.TemporaryFile temporary)
            {
                // Asset streams opened below are kept in assetStreams and disposed only in the
                // finally block, after Save and Close, so the archive can still read them when it
                // writes.
                ZPArchive zip = new ZPArchive(temporary.GetStorageFile());
                CxmlObject creatingNoteCxml = cardClip.MakeAsCxmlObject();
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(CxmlObject));
                using (MemoryStream o = new MemoryStream())
                {
                    serializer.Serialize(o, creatingNoteCxml);
                    zip.Add(new ByteStreamZipInfo(o, "card.xml"));
                }
                // Disposing the writer flushes the JSON into the note.json entry before the asset
                // entries are added.
                using (System.IO.TextWriter noteWriter = new StreamWriter(zip.GetOutputStream("note.json")))
                {
                    DravoNia.Foundation.Serialization.JSON.FromObject(cardClip.MakeAsElementObject()).WriteTo(noteWriter);
                }
                System.Collections.Generic.List<System.IO.Stream> assetStreams = new System.Collections.Generic.List<System.IO.Stream>();
                // Each asset already attached to the note is added under its cache file name, with
                // the open stream's length passed as the entry size.
                foreach (QuataTix.Logic.Models.Local.Entities.LocalAssetFile localAssetFile in localNote.Assets)
                {
                    System.IO.Stream iS = localAssetFile.OpenRead();
                    assetStreams.Add(iS);
                    zip.Add(new ZPInfo(iS, iS.Length, localAssetFile.CacheFileName));
                }
                // Temporary asset references the database lists for this note are packed too, so
                // the server receives them with the body. The same list is used inside the
                // transaction below to clear exactly those references.
                System.Collections.Generic.List<QuataTix.Logic.Models.Local.Entities.LocalTemporaryAssetReference> newLocalReferenceAssets = await ListUnreferencedAssetsAsync(localNote, cancellationToken);
                foreach (LocalTemporaryAssetReference newLocalReferenceAsset in newLocalReferenceAssets)
                {
                    // Each reference is resolved to its asset row by LocalAssetId, and the opened
                    // stream joins assetStreams for later disposal.
                    QuataTix.Logic.Models.Local.Entities.LocalAssetFile assetFile = await QuataTix.Logic.Services.Local.LocalReferenceQueries.GetLocalAssetAsync(_localDatabaseService, newLocalReferenceAsset.LocalAssetId);
                    System.IO.Stream iS = assetFile.OpenRead();
                    assetStreams.Add(iS);
                    zip.Add(new ZPInfo(iS, iS.Length, assetFile.CacheFileName));
                }
                try
                {
                    // The order is: save the archive, upload the assets, then upload the body. The
                    // local database is touched only after the server returns the RemoteNote, so a
                    // failed upload leaves the local rows unchanged.
                    zip.Save();
                    await UploadAssetsAsync(localNote, cancellationToken);
                    // The argument carries the incremented Version and the caller's progress
                    // reporter for the body transfer.
                    QuataTix.Logic.Models.Remote.Communications.Upload.UploadLocalNoteBodyArg uploadingArg = new QuataTix.Logic.Models.Remote.Communications.Upload.UploadLocalNoteBodyArg(_remoteEndpoint.NotesDropbox.PostBodyUrl, localNote.RemoteId, localNote.GroupRemoteId, localNote.Version, progress);
                    QuataTix.Logic.Models.Remote.Entities.RemoteNote remoteEntity = await _remoteBodyUploadService.UploadAsync(uploadingArg, new QuataTix.Application.Authentications.AuthenticatedAgent(this), temporary.GetStorageFile(), cancellationToken);
                    // CommitAsync is the last step of this block, so the note is marked
                    // synchronized at the new version only after the remote id, cached body and
                    // reference cleanup in the same transaction have all succeeded.
                    using (QuataTix.Logic.Services.Local.SQLiteConnectionHandle readHandle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                    using (QuataTix.Logic.Services.Local.SQLiteTransaction transaction = await readHandle.BeginTransactionAsync())
                    {
                        await readHandle.Connection.UpdateLocalNoteRemoteIdAsync(localNote.LocalId, remoteEntity.RemoteNoteIdValue);
                        // Only when the card clip reports an update are the server's name and card
                        // source copied back, to both the in-memory note and its row.
                        if (cardClip.HasUpdate)
                        {
                            localNote.Name = remoteEntity.Name;
                            await readHandle.Connection.UpdateLocalNoteCardSourceAndNameAsync(localNote.LocalId, remoteEntity.CardSource, remoteEntity.Name);
                        }
                        QuataTix.Logic.Models.Local.Entities.LocalCachedFile cachedBody = await readHandle.Connection.GetNoteBodyAsync(localNote.LocalId);
                        // The uploaded archive itself becomes the note's cached body, so it is not
                        // rebuilt from the database afterwards.
                        await cachedBody.MoveFromUploadAsync(temporary.GetStorageFile(), cancellationToken);
                        foreach (QuataTix.Logic.Models.Local.Entities.LocalTemporaryAssetReference referenceAsset in newLocalReferenceAssets)
                        {
                            await readHandle.Connection.ClearTemporaryReferenceAsync(referenceAsset.TemporaryId);
                        }
                        await readHandle.Connection.ClearRemainedTemporaryResourceBindingsAsync(localNote.LocalId);
                        await readHandle.Connection.UpdateLocalNoteVersionAndSynchronizedAsync(localNote.LocalId, localNote.Version);
                        await transaction.CommitAsync();
                    }
                    // Cleanup runs after the commit, each step under its own lock and transaction,
                    // so a failure here does not undo the synchronized state already stored.
                    await TryDeleteRedundantAssetFilesAsync(localNote, cancellationToken);
                    using (QuataTix.Logic.Services.Local.SQLiteConnectionHandle readHandle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                    using (QuataTix.Logic.Services.Local.SQLiteTransaction transaction = await readHandle.BeginTransactionAsync())
                    {
                        await readHandle.Connection.ClearWasteTemporaryResourceAndBindingsAsync(localNote.LocalId);
                        await transaction.CommitAsync();
                    }
                }
                finally
                {
                    // This runs on success and on any exception, including cancellation. It closes
                    // the archive before disposing the asset streams it read from.
                    zip.Close();
                    foreach (System.IO.Stream assetStream in assetStreams)
                    {
                        assetStream.Dispose();
                    }
                }
            });
            // Reached only if the whole delegate completed; any exception skips this log.
            DravoNia.Logging.Log.DebugFormat(DravoNia.Logging.Log.Current("C:\\Users\\Sample\\Documents\\Developments\\QuataTix\\quatatix-windows\\QuataTix.Logic\\Services\\Sessions\\UserContext.cs", 5538, "UploadNoteBodyAsync"), "Uploaded Note Body {0}({1} / {2})", new object[]
            {
                localNote.Name, 
                localNote.LocalId, 
                localNote.RemoteId
            });
        }
        /// <summary>
        /// The connection lock is held just for the query and released on return. Because the
        /// result is a List, callers can iterate it and take the lock again per item.
        /// </summary>
        public async System.Threading.Tasks.Task<System.Collections.Generic.List<QuataTix.Logic.Models.Local.Entities.LocalTemporaryAssetReference>> ListUnreferencedAssetsAsync(QuataTix.Logic.Models.Local.Entities.LocalNote localNote, System.Threading.CancellationToken cancellationToken)
        {
            using (var handle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                return await handle.Connection.ListUnreferencedAssetsAsync(localNote.LocalId);
            }
        }
        /// <summary>
        /// For each unreferenced asset, deleting its files is attempted first, and then its row is
        /// removed in a separate transaction. Finally the note's waste temporary references are
        /// deleted. An empty list goes straight to that final step.
        /// </summary>
        public async System.Threading.Tasks.Task TryDeleteRedundantAssetFilesAsync(QuataTix.Logic.Models.Local.Entities.LocalNote localNote, System.Threading.CancellationToken cancellationToken)
        {
            foreach (LocalTemporaryAssetReference referencedAsset in await ListUnreferencedAssetsAsync(localNote, cancellationToken))
            {
                await _localDataRepository.TryDeleteLocalAssetFilesAsync(referencedAsset.LocalAssetId, cancellationToken);
                using (var handle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                using (QuataTix.Logic.Services.Local.SQLiteTransaction transaction = await handle.BeginTransactionAsync())
                {
                    // Each asset row is committed separately, so rows deleted before a
                    // cancellation or failure stay deleted.
                    await handle.Connection.DeleteAssetAsync(referencedAsset.LocalAssetId);
                    await transaction.CommitAsync();
                }
            }
            using (var handle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            using (QuataTix.Logic.Services.Local.SQLiteTransaction transaction = await handle.BeginTransactionAsync())
            {
                await handle.Connection.DeleteWasteTemporaryAssetReferencesAsync(localNote.LocalId);
                await transaction.CommitAsync();
            }
        }
    }
}
