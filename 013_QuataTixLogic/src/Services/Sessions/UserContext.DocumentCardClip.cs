/*
 * Loads a document's card clip, reading the local document file when one exists and otherwise
 * downloading it into a temporary file first. Both paths run under a sync token keyed by the
 * document's remote id and a wait on that token's semaphore. They then deserialize the body and
 * record the document in the local database inside a transaction before returning the card.
 */
using DravoNia.Foundation;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Services.Remote;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable
    {
        /// <summary>
        /// ローカルファイルにある Document を優先し、
        /// ローカルにファイルがなければネットワーク越しに Document を取得する。
        /// </summary>
        /// <param name="document">1つの Document</param>
        /// <param name="downloadProgress">取得の進行状況</param>
        /// <param name="cancellationToken">取得処理のキャンセル操作</param>
        /// <returns>取得した CardClip、の Task</returns>
        public async Task<CardClip> LoadAsync(Document document, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            Func<Task<CardClip>> load = async () =>
            {
                // The token also carries the progress reporter that the download step uses.
                using (var syncToken = _documentDownloadSyncContext.GetToken(document.RemoteId, downloadProgress))
                using (await ConcurrentRestrictor.WaitAsync(syncToken.Semaphore, cancellationToken))
                {
                    // A null result means there is no local file, so control falls through to the
                    // download path.
                    var file = await _localDataRepository.TryGetDocumentFileAsync(document, cancellationToken);
                    if (file != null)
                    {
                        var card = await DeserializeDocumentBodyAsync(file, cancellationToken);

                        using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                        using (var transact = await connection.BeginTransactionAsync())
                        {
                            // Even when the file is already local, the document record is ensured
                            // and committed before the card is returned.
                            await EnsureLocalDocumentAsync(connection.Connection, document);
                            await transact.CommitAsync();

                            return card;
                        }
                    }

                    // ローカルにファイルがないので、一時ファイルへダウンロードしてから Document フォルダへ移動する
                    return await Awaitables.Using(async () => await _localDataRepository.CreateUserTemporaryFileAsync(document.Extension, cancellationToken)).ProcessAsync(async tempFile =>
                    {
                        using (var response = await _remoteClientService.DownloadDocumentAsync(_signedInUser, document.RemoteId, tempFile.Ref, cancellationToken, syncToken.Progress))
                        {
                            string extension;
                            // An extension from the Content-Disposition header replaces
                            // document.Extension before the record is written and the file is
                            // moved, so both use the server's extension.
                            if (HttpAccessExtension.TryGetExtensionFromContentDisposition(response.Headers, out extension))
                                document.Extension = extension;

                            // The body is parsed before any database work, so a parse failure
                            // writes no record and leaves the file in the temporary location.
                            var card = await DeserializeDocumentBodyAsync(tempFile.Ref, cancellationToken);

                            using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                            using (var transact = await connection.BeginTransactionAsync())
                            {
                                await EnsureLocalDocumentAsync(connection.Connection, document);
                                // The move happens inside the transaction and before the commit,
                                // so a failed move skips the commit.
                                await _localDataRepository.MoveToDocumentFolderAsync(document, tempFile.Ref, cancellationToken);
                                await transact.CommitAsync();

                                // Detach is reached only after the commit succeeds; any earlier
                                // exception leaves the temporary file attached to its Using scope.
                                tempFile.Detach();
                                return card;
                            }
                        }
                    });
                }
            };
            return await load();
        }
    }
}
