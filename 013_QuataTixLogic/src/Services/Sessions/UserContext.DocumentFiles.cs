/*
 * Moves a document between the local database, portable ZIP files and the remote server for the
 * signed-in user. Lookups and downloads run on a connection from
 * _localDatabaseService.LockConnectionAsync, which stays held until its using block ends. Export
 * and import share one archive layout: a single entry named "body" holds the serialized CardClip,
 * so a file written by the export path is what the import path reads. Downloading compares the
 * local and remote revisions, fetches only a newer one, and then writes the files and the database
 * row inside one transaction.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Serializing;
using Windows.Storage;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        /// <summary>
        ///     与えられた文書IDを持つ編集中の文書を取得します。
        /// </summary>
        /// <remarks>
        ///     編集中ではない文書を指定した場合は <c>null</c> を返却します。
        /// </remarks>
        /// <param name="documentRemoteId"> 文書のリモートIDです。 </param>
        /// <param name="cancellationToken"> タスクをキャンセルするための <see cref="CancellationToken" /> です。 </param>
        /// <returns> 指定したIDを持つ編集中の <see cref="Document" /> が得られる <see cref="Task" /> です。 </returns>
        public async Task<Document> FindDocumentAsync(long documentRemoteId, CancellationToken cancellationToken)
        {
            // The connection is held only for this lookup and is released once the entity has been
            // read or found missing.
            using (var localDatabase = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                // The search is keyed by both the signed-in user's server information and the
                // remote ID, so the same remote ID under another server is not matched.
                var entity = await localDatabase.Connection.FindDocumentByRemoteIdAsync(_signedInUser.ServerInformation, documentRemoteId);
                if (entity == null)
                {
                    return null;
                }

                // Only the local ID, remote ID, extension and frame count are carried into the
                // returned Document; revision and publish data stay in the entity.
                return new Document(entity.LocalId, entity.RemoteId, entity.Extension, entity.FrameCount);
            }
        }

        /// <summary>
        ///     与えられた <see cref="CardClip" /> のファイルを内容に持つ一時ファイルを取得します。
        /// </summary>
        /// <param name="clip"> 一時ファイルとして保存する <see cref="CardClip" /> です。 </param>
        /// <param name="cancellationToken"> タスクをキャンセルするための <see cref="CancellationToken" /> です。 </param>
        /// <returns> 一時ファイルの取得タスクが得られる <see cref="Task" /> です。 </returns>
        async Task<TemporaryFile> IUserContext.ExportDocumentAsFileAsync(CardClip clip, CancellationToken cancellationToken)
        {
            // The temporary file gets the .lnfragment extension; if serialization throws, Detach
            // is never reached and the exception leaves this method.
            var result = await Awaitables.Using(() => _localDataRepository.CreateUserTemporaryFileAsync(".lnfragment", cancellationToken))
                .ProcessWithDetachableAsync(async tempDocument =>
                {
                    using (var stream = await tempDocument.Ref.Ref.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken))
                    {
                        // ZipArchive in Create mode writes its central directory when disposed, so
                        // the nested using blocks must close the entry, then the archive, then the
                        // file stream before the file is complete.
                        using (var aggregateStream = new ZipArchive(stream.AsStreamForWrite(), ZipArchiveMode.Create))
                        {
                            // The entry name "body" must match the name that the import path looks
                            // up.
                            using (var serializeStream = aggregateStream.CreateEntry("body").Open())
                            {
                                await clip.SerializeDocumentAsync(serializeStream.AsOutputStream(), cancellationToken);
                                // Flushing before the entry stream closes pushes any buffered
                                // serializer output into the entry.
                                await serializeStream.FlushAsync(cancellationToken);
                            }
                        }
                    }

                    // Detach runs only after every stream above is closed, so the returned file
                    // holds a finished archive.
                    return tempDocument.Detach();
                });

            return result;
        }

        /// <summary>
        ///     与えられたドキュメント ファイルから <see cref="CardClip" /> を取得します。
        /// </summary>
        /// <param name="documentFile"> 変換もとのドキュメント ファイルです。 </param>
        /// <param name="cancellationToken"> タスクをキャンセルするための <see cref="CancellationToken" /> です。 </param>
        /// <returns> ドキュメントを取得するタスクが得られる <see cref="Task" /> です。 </returns>
        async Task<CardClip> IUserContext.ImportDocumentFromFileAsync(IStorageFile documentFile, CancellationToken cancellationToken)
        {
            CardClip clip;
            // OpenReadAsync receives no cancellation token, so the token applies only to the
            // deserialization and asset steps that follow.
            using (var stream = await documentFile.OpenReadAsync())
            {
                // Because leaveOpen is true, disposing the archive leaves the wrapped stream open,
                // and the outer using block closes it instead.
                using (var aggregateStream = new ZipArchive(stream.AsStreamForRead(), ZipArchiveMode.Read, leaveOpen: true))
                {
                    var documentEntry = aggregateStream.GetEntry("body");
                    using (var documentStream = documentEntry.Open())
                    {
                        // The entry's uncompressed length is passed to the deserializer as the
                        // size of the input it reads.
                        clip = await CardClipDeserializer.DeserializeDocumentAsync(documentStream.AsInputStream(), (uint)documentEntry.Length, true, cancellationToken);
                        // Assets referenced by the clip are synchronized before the clip is
                        // returned, while the entry stream is still open.
                        await SynchronizeAssetInClipAsync(clip, cancellationToken);
                    }
                }
            }

            return clip;
        }

        /// <summary>
        ///     ダウンロードした最新の文書を取得し、保存します。
        /// </summary>
        /// <param name="documentId"> 取得を行う文書のIDです。 </param>
        /// <param name="downloadProgress"> ダウンロード状態を報告する <see cref="IProgress{T}" /> です。 </param>
        /// <param name="cancellationToken"> タスクをキャンセルするための <see cref="CancellationToken" /> です。 </param>
        /// <returns> 処理のタスクが得られる <see cref="Task" /> です。 </returns>
        async Task IDocumentPublisher.DownloadLatestDocumentAsync(long documentId, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            // The connection stays held through the revision check, the download and the database
            // update, so all of them use the same locked connection.
            using (var localDatabase = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                var localDocument = await localDatabase.Connection.FindDocumentByRemoteIdAsync(_signedInUser.ServerInformation, documentId);
                // With a local revision of 5, a remote revision of 5 skips everything below, while
                // 6 starts a download.
                var remoteVersion = await _documentSynchronizeManager.GetRemoteLatestRevisionAsync(_signedInUser, documentId, true, cancellationToken);

                // 他の端末新しい版が保存されている場合は、更新する
                if (localDocument == null || localDocument.Revision < remoteVersion.Revision)
                {
                    // Each DownloadProgress report is converted to unsigned byte counts; for
                    // example, 512 of 2048 bytes received is reported as
                    // AmountOfDataTransferred(512, 2048).
                    var progressConverter = new Progress<DownloadProgress>(p => downloadProgress.Report(new AmountOfDataTransferred((ulong)p.BytesReceived, (ulong)p.TotalBytesToReceive)));
                    // synced is the downloaded content and is the source for every file written
                    // below.
                    var synced = await _documentSynchronizeManager.DownloadDocumentFromRemoteAsync(_signedInUser, remoteVersion.Id, progressConverter, cancellationToken);

                    try
                    {
                        using (var transaction = localDatabase.BeginTransaction())
                        {
                            // This second lookup uses the remote version's server information and
                            // DocumentId, not the method's arguments, and decides between
                            // inserting a new row and updating an existing one.
                            var updating = await localDatabase.Connection.FindDocumentByRemoteIdAsync(remoteVersion.ServerInformation, remoteVersion.DocumentId);
                            if (updating == null)
                            {
                                // A new row starts from LocalDocument(0) and takes its metadata
                                // from the remote version; its real identity comes back from
                                // InsertAsync.
                                var databaseEntry = new LocalDocument(0)
                                {
                                    RemoteId = remoteVersion.Id,
                                    ServerInformation = remoteVersion.ServerInformation,
                                    Extension = remoteVersion.Extension,
                                    FrameCount = remoteVersion.FrameCount,
                                    Revision = remoteVersion.Revision,
                                    LastPublished = remoteVersion.LastUpdated,
                                    Name = remoteVersion.Name,
                                };

                                // The original file is created first so that its ID can be stored
                                // on the row before insertion.
                                var originalFileId = await _localDataRepository.CreateDocumentAsSynced(synced, cancellationToken);
                                databaseEntry.OriginalFileId = originalFileId;
                                var identity = await localDatabase.Connection.InsertAsync(databaseEntry);
                                // localDocument is still the result of the first lookup: when it
                                // was null, a new user document file is created for the inserted
                                // identity; otherwise the existing document's files are
                                // overwritten.
                                if (localDocument == null)
                                {
                                    await _localDataRepository.CreateUserDocumentFileAsync(identity, synced, cancellationToken);
                                    // The row is re-read so that localDocument reflects what was
                                    // stored.
                                    localDocument = await localDatabase.Connection.FindDocumentByIdAsync(identity);
                                }
                                else
                                {
                                    await _localDataRepository.OverwriteDocumentAfterSyncedAsync(localDocument.DocumentId, synced, cancellationToken);
                                    await _localDataRepository.OverwriteUserDocumentFileAsync(localDocument.DocumentId, synced, cancellationToken);
                                    localDocument = await localDatabase.Connection.FindDocumentByIdAsync(localDocument.DocumentId);
                                }
                            }
                            else
                            {
                                // Both the synced copy and the user's working file are overwritten
                                // from the download.
                                await _localDataRepository.OverwriteDocumentAfterSyncedAsync(remoteVersion.DocumentId, synced, cancellationToken);
                                await _localDataRepository.OverwriteUserDocumentFileAsync(remoteVersion.DocumentId, synced, cancellationToken);

                                // Only the remote ID, revision, publish time and frame count are
                                // copied onto the first lookup's entity, which is then written
                                // back.
                                localDocument.RemoteId = remoteVersion.Id;
                                localDocument.Revision = remoteVersion.Revision;
                                localDocument.LastPublished = remoteVersion.LastUpdated;
                                localDocument.FrameCount = remoteVersion.FrameCount;

                                await localDatabase.Connection.UpdateAsync(localDocument);
                            }

                            // Commit is reached only if every file and database step above
                            // completed without throwing.
                            transaction.Commit();
                        }
                    }
                    finally
                    {
                        // The downloaded file is passed to FileRemoval.Scheduling whether the
                        // transaction committed or an exception was thrown.
                        FileRemoval.Scheduling(synced);
                    }
                }
            }
        }
    }
}
