using QuataTix.Models.Cards;
using QuataTix.Models.Documents;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using QuataTix.Services.Sessions;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using DravoNia;
using DravoNia.Foundation;
using DravoNia.Logging;

namespace QuataTix.Services.Sessions
{
    /// <summary>
    /// ユーザーごとに保持される文脈を扱うためのクラスです。
    /// </summary>
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        async Task<CardClip> IResourceResolver.TryResolveDocumentAsync(string documentRemoteId, DocumentDownloadProgress downloadProgress, CancellationToken cancellationToken)
        {
            // One sync token per remote id, so concurrent requests for the same document wait here
            // instead of downloading it twice; a later caller finds the stored copy.
            using (var syncToken = _documentDownloadSyncContext.GetToken(documentRemoteId, downloadProgress, null))
            using (await ConcurrentRestrictor.WaitAsync(syncToken.Semaphore, cancellationToken))
            {
                Document document = await TryResolveDocumentAsync(documentRemoteId, cancellationToken);
                if (document != null)
                {
                    StorageFile file = await _localDataRepository.TryGetDocumentFileAsync(document, cancellationToken);
                    if (file != null)
                    {
                        var card = await DeserializeDocumentBodyAsync(file, cancellationToken);
                        using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                        using (var transaction = await connection.BeginTransactionAsync())
                        {
                            // The document record is ensured even for a file already on the
                            // device, so the local database matches what is stored.
                            await EnsureLocalDocumentAsync(connection.Connection, document);
                            await transaction.CommitAsync();
                        }
                        return card;
                    }
                    return await Awaitables.Using(async () => await _localDataRepository.CreateUserTemporaryFileAsync(document.Extension, cancellationToken))
                        .ProcessAsync(async downloadTempFile =>
                        {
                            using (var response = await _remoteClientService.DownloadDocumentAsync(_signedInUser, document.RemoteId, downloadTempFile.Ref, cancellationToken, syncToken.Progress))
                            {
                                string extension;
                                // The extension from Content-Disposition replaces the stored one
                                // before the record is written, so the moved file and the record
                                // agree.
                                if (response.Headers.TryGetExtensionFromContentDisposition(out extension))
                                {
                                    document.Extension = extension;
                                }
                                CardClip card = await DeserializeDocumentBodyAsync(downloadTempFile.Ref, cancellationToken);
                                // The frame count comes from the cards actually read, so it is set
                                // before the record is written.
                                document.FrameCount = card.Count;

                                using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                                using (var transaction = await connection.BeginTransactionAsync())
                                {
                                    await EnsureLocalDocumentAsync(connection.Connection, document);
                                    // The move runs inside the open transaction, so a failed move
                                    // leaves no committed database record pointing at a missing
                                    // file.
                                    await _localDataRepository.MoveToDocumentFolderAsync(document, downloadTempFile.Ref, cancellationToken);
                                    await transaction.CommitAsync();
                                    // Detach only after the commit succeeds, so the moved file is
                                    // no longer owned by the temporary handle; if the move or
                                    // commit throws, disposal still cleans up the temporary file.
                                    downloadTempFile.Detach();
                                    return card;
                                }
                            }
                        });
                }
                // Without a resolved document, the id is fetched as a fragment into a temporary
                // file with this fixed extension.
                string documentlExtension = ".lnfragment";
                return await Awaitables.Using(async () => await _localDataRepository.CreateUserTemporaryFileAsync(documentlExtension, cancellationToken))
                    .ProcessAsync(fragmentTempFile => DownloadDocumentFragmentAsync(documentRemoteId, fragmentTempFile, syncToken, cancellationToken));
            }
        }
    }
}
