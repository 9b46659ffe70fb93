/*
 * Loads a document's card body from the first source that works: a file already stored locally,
 * then the document's direct URL if it has one, then a download by remote id. All steps run while
 * holding a token keyed by the document's remote id and waiting on its semaphore, which also
 * supplies the shared progress reporter. Every successful path deserializes the file into a
 * CardClip and, inside a database transaction, ensures the document is recorded locally. The
 * download paths also move the temporary file into the document folder before committing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Remote;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext : IUserContext
    {
        private sealed partial class DocumentBodyRequest
        {
            #region Methods

            /// <summary>
            /// Returns the deserialized body. Cancellation propagates from any step, and a failed
            /// direct download falls back to the remote-id download.
            /// </summary>
            internal async Task<CardClip> ConnectGetCardBodyAsync()
            {
                // The local check below runs only after the semaphore is acquired, so a request
                // that waited behind another download of the same document can find the stored
                // file instead of downloading again.
                using (var syncToken = this.owner._documentDownloadSyncContext.GetToken(this.document.Document.RemoteId, this.downloadProgress))
                using (await ConcurrentRestrictor.WaitAsync(syncToken.Semaphore, this.cancellationToken))
                {
                    // A null result means no usable local file, so control falls through to the
                    // download paths.
                    var result = await this.owner._localDataRepository.TryGetDocumentFileAsync(this.document.Document, this.cancellationToken);
                    if (result != null)
                    {
                        var localCardClip = await this.owner.DeserializeDocumentBodyAsync(result, this.cancellationToken);
                        using (var connection = await owner._localDatabaseService.LockConnectionAsync(this.cancellationToken))
                        using (var tran = await connection.BeginTransactionAsync())
                        {
                            // Even a cached file gets its database record ensured, in its own
                            // committed transaction.
                            await owner.EnsureLocalDocumentAsync(connection.Connection, this.document.Document);
                            await tran.CommitAsync();
                        }

                        return localCardClip;
                    }

                    // Any failure of the direct download except cancellation is logged, and the
                    // remote-id download below is then tried.
                    if (this.document.DirectUrl != null)
                    {
                        try
                        {
                            return await Awaitables.Using(() => this.owner._localDataRepository.CreateTemporaryFileAsync()).ProcessAsync(async tempFile =>
                            {
                                using (var response = await this.owner._remoteClientService.DirectDownloadAsync(this.document.DirectUrl, tempFile.Ref, this.cancellationToken, syncToken.Progress))
                                {
                                    string extension;
                                    // An extension from the Content-Disposition header replaces
                                    // the document's extension before the record is written and
                                    // the file is moved.
                                    if (response.Headers.TryGetExtensionFromContentDisposition(out extension))
                                    {
                                        this.document.Document.Extension = extension;
                                    }
                                    // Deserializing before opening the transaction means a
                                    // malformed file fails before any database or folder change.
                                    var cardClip = await this.owner.DeserializeDocumentBodyAsync(tempFile.Ref, this.cancellationToken);
                                    using (var connection = await owner._localDatabaseService.LockConnectionAsync(this.cancellationToken))
                                    using (var tran = await connection.BeginTransactionAsync())
                                    {
                                        await owner.EnsureLocalDocumentAsync(connection.Connection, this.document.Document);
                                        await owner._localDataRepository.MoveToDocumentFolderAsync(this.document.Document, tempFile.Ref, this.cancellationToken);
                                        await tran.CommitAsync();
                                        // Detach runs only after the commit succeeds. If any
                                        // earlier step throws, the temporary file is still left to
                                        // the wrapper's cleanup.
                                        tempFile.Detach();
                                        return cardClip;
                                    }
                                }
                            });
                        }
                        catch (OperationCanceledException)
                        {
                            // Rethrown so the general catch below does not swallow cancellation
                            // and start the fallback download.
                            throw;
                        }
                        catch (Exception ex)
                        {
                            Log.Warn(ex);
                        }
                    }

                    // This is the last resort, so its exceptions propagate to the caller.
                    return await Awaitables.Using(() => this.owner._localDataRepository.CreateTemporaryFileAsync()).ProcessAsync(async tempFile =>
                    {
                        using (var response = await this.owner._remoteClientService.DocumentDownloadAsync(this.document.Document.RemoteId, tempFile.Ref, this.cancellationToken, syncToken.Progress))
                        {
                            string extension;
                            if (response.Headers.TryGetExtensionFromContentDisposition(out extension))
                            {
                                this.document.Document.Extension = extension;
                            }
                            var cardClip = await this.owner.DeserializeDocumentBodyAsync(tempFile.Ref, this.cancellationToken);
                            using (var connection = await owner._localDatabaseService.LockConnectionAsync(this.cancellationToken))
                            using (var tran = await connection.BeginTransactionAsync())
                            {
                                await owner.EnsureLocalDocumentAsync(connection.Connection, this.document.Document);
                                await owner._localDataRepository.MoveToDocumentFolderAsync(this.document.Document, tempFile.Ref, this.cancellationToken);
                                await tran.CommitAsync();
                                // Same ordering as the direct path: the file is moved and the
                                // transaction committed before the temporary file is detached.
                                tempFile.Detach();
                                return cardClip;
                            }
                        }
                    });
                }
            }

            #endregion
        }
    }
}
