/*
 * Turns a remote document id into a deserialized CardClip. It prefers a local copy of the document
 * file and falls back to downloading the body into a temporary file. The work runs inside
 * RunDownloadAsync, under a sync token obtained for the id and the semaphore that token exposes,
 * so every path reads or downloads only after that wait succeeds. When a local file is found, the
 * document's local record is ensured in a database transaction after the body has been read. Ids
 * that do not resolve to a document are still downloaded, as fragments.
 */
using DravoNia.Foundation;
using DravoNia.Foundation.Diagnostics;
using DravoNia.Logging;
using DravoNiaDX;
using QuataTix.Http;
using QuataTix.Logic.Http;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Services.Shell;
using QuataTix.Logic.Services.Sync;
using QuataTix.Properties;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Security.Credentials;
using Windows.Storage;
using Windows.Storage.Search;

namespace QuataTix.Logic.Services.Sessions {
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher {
        public async Task<CardClip> DownloadDocumentAsync(long documentRemoteId, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken) {
            return await RunDownloadAsync(async () => {
                // The token is obtained for the remote id and receives the caller's progress; the
                // downloads below report through its Progress rather than through downloadProgress
                // directly.
                using (var syncToken = _documentDownloadSyncContext.GetToken(documentRemoteId, downloadProgress))
                using (await ConcurrentRestrictor.WaitAsync(((ISemaphoreToken)syncToken).Semaphore, cancellationToken))
                {
                    // A null result does not end the call; it sends control past this block to the
                    // fragment download at the end.
                    var document = await TryResolveDocumentAsync(documentRemoteId, cancellationToken);
                    if (document != null) {
                        var documentFile = await _localDataRepository.TryGetDocumentFileAsync(document, cancellationToken);
                        if (documentFile != null) {
                            // The body is deserialized before the database lock is taken, so a
                            // file that fails to deserialize throws before
                            // EnsureLocalDocumentAsync runs and the database is left unchanged.
                            var cardClip = await DeserializeDocumentBodyAsync(documentFile, cancellationToken);
                            // 続くトランザクションを確実に終了させる
                            using (var conn = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                            using (var transaction = await conn.BeginTransactionAsync()) {
                                await EnsureLocalDocumentAsync(conn.Connection, document);
                                await transaction.CommitAsync();
                                return cardClip;
                            }
                        }
                        // With no local file, the body is downloaded into a user temporary file
                        // that Awaitables.Using disposes once deserialization completes.
                        return await Awaitables.Using(() => _localDataRepository.CreateUserTemporaryFileAsync(document.Extension, cancellationToken))
                            .ProcessAsync(async tempFile => {
                                // This using keeps the value returned by the remote download alive
                                // until the temporary file has been deserialized.
                                using (await _remoteClientService.DownloadDocumentAsync(_signedInUser, document.RemoteId, tempFile.Ref, cancellationToken, syncToken.Progress))
                                    return await DeserializeDocumentBodyAsync(tempFile.Ref, cancellationToken);
                            });
                    }
                    // When the id does not resolve to a known document, its body is downloaded
                    // as a fragment, so the temporary file gets the fragment extension instead of
                    // a document extension.
                    var documentlExtension = ".lnfragment";
                    return await Awaitables.Using(() => _localDataRepository.CreateUserTemporaryFileAsync(documentlExtension, cancellationToken))
                        .ProcessAsync(async tempFile => {
                            // This works like the resolved path, but it sends the raw
                            // documentRemoteId because there is no document to supply RemoteId.
                            using (await _remoteClientService.DownloadDocumentAsync(_signedInUser, documentRemoteId, tempFile.Ref, cancellationToken, syncToken.Progress))
                                return await DeserializeDocumentBodyAsync(tempFile.Ref, cancellationToken);
                        });
                }
            }, cancellationToken);
        }
    }
}
