/*
 * Returns a document's deserialized body as a CardClip, using the local document file when it
 * exists and downloading it otherwise. The work runs through RunDownloadAsync under a sync token
 * obtained for the document's RemoteId and the caller's progress, whose semaphore is awaited
 * through ConcurrentRestrictor before any file or database access. On both paths the document is
 * written to the local database inside one transaction. A download goes to a temporary ".json"
 * file, which is moved into the document folder only within that transaction.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.Series;
using QuataTix.Models.Assets;
using QuataTix.Models.Cards;
using QuataTix.Models.Documents;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using Windows.Data.Json;
using Windows.Storage;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        public async Task<CardClip> DownloadDocumentByLocalIdAsync(Document document, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            return await RunDownloadAsync(async () =>
            {
                using (var syncToken = _documentDownloadSyncContext.GetToken(document.RemoteId, downloadProgress))
                {
                    using (await ConcurrentRestrictor.WaitAsync(syncToken.Semaphore, cancellationToken))
                    {
                        // まずは、すでに存在しているかを確認する
                        var file = await _localDataRepository.TryGetDocumentFileAsync(document, cancellationToken);
                        // A local file means no network call is made, but EnsureLocalDocumentAsync
                        // still runs so the database entry exists for a file already on disk.
                        if (file != null)
                        {
                            var body = await DeserializeDocumentBodyAsync(file, cancellationToken);

                            // ダウンロードの必要はないので、ローカルにほかのデータを上書きしても影響はない
                            using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                            using (var transaction = await connection.BeginTransactionAsync())
                            {
                                await EnsureLocalDocumentAsync(connection.Connection, document);
                                await transaction.CommitAsync();
                                return body;
                            }
                        }

                        return await Awaitables.Using(() => CreateUserTemporaryFileAsync(".json", cancellationToken))
                            .ProcessAsync(async tempFile =>
                            {
                                // ドキュメントをダウンロードして
                                using (var response = await _remoteClientService.DownloadDocumentAsync(_signedInUser, document.RemoteId, tempFile.Ref, cancellationToken, syncToken.Progress))
                                {
                                    string extension;
                                    // document.Extension changes only when the Content-Disposition
                                    // header yields an extension; otherwise the existing value
                                    // stays. This runs before EnsureLocalDocumentAsync, so the
                                    // stored record gets the new value.
                                    if (HttpAccessExtension.TryGetExtensionFromContentDisposition(response.Headers, out extension))
                                    {
                                        document.Extension = extension;
                                    }

                                    // Parsing happens before the database lock is taken, so a body
                                    // that fails to deserialize throws before any transaction or
                                    // file move.
                                    var body = await DeserializeDocumentBodyAsync(tempFile.Ref, cancellationToken);

                                    using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                                    using (var transaction = await connection.BeginTransactionAsync())
                                    {
                                        // ドキュメントとローカルデータ両方登録
                                        await EnsureLocalDocumentAsync(connection.Connection, document);
                                        // The move runs before the commit, so if it throws,
                                        // CommitAsync is never reached.
                                        await _localDataRepository.MoveToDocumentFolderAsync(document, tempFile.Ref, cancellationToken);
                                        await transaction.CommitAsync();
                                        // Detach is called only after both the move and the commit
                                        // have completed.
                                        tempFile.Detach();
                                        return body;
                                    }
                                }
                            });
                    }
                }
            }, cancellationToken);
        }
    }
}
