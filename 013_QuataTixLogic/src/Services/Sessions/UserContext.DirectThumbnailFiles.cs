/*
 * Downloads a thumbnail from a direct URL into a user temporary file, then records it in the local
 * database and moves the file into the document's annotation thumbnail folder. The temporary file
 * comes from CreateThumbnailTemporaryFileAsync and is passed to
 * SaveDirectThumbnailFromTemporaryFileAsync.
 */
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using DravoNia.Foundation;
using QuataTix.Logic.Model;
using QuataTix.Logic.Services.Remote;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        private async Task<TemporaryFile> CreateThumbnailTemporaryFileAsync(string thumbnailExtension, CancellationToken cancellationToken)
        {
            return await _localDataRepository.CreateUserTemporaryFileAsync(thumbnailExtension, cancellationToken);
        }

        private async Task<StorageFile> SaveDirectThumbnailFromTemporaryFileAsync(TemporaryFile tempFile, string directUrl, DocumentEntry document, long size, int frameIndex, string thumbnailExtension, IProgressSemaphoreToken<AmountOfDataTransferred> syncToken, CancellationToken cancellationToken)
        {
            using (var response = await _remoteClientService.DirectDownloadAsync(directUrl, tempFile.Ref, cancellationToken, syncToken.Progress))
            {
                string extension;
                // An extension from the Content-Disposition header replaces the caller's one, so
                // the database record and the moved file both use the server's extension.
                if (HttpAccessExtension.TryGetExtensionFromContentDisposition(response.Headers, out extension))
                {
                    thumbnailExtension = extension;
                }

                // The connection lock and transaction cover the document entry, the thumbnail
                // entry and the file move, so no other database work runs between them.
                using (var lockedConnection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                using (var transaction = await lockedConnection.BeginTransactionAsync())
                {
                    await EnsureLocalDocumentAsync(lockedConnection.Connection, document.Document);
                    await EnsureLocalDocumentAnnotationThumbnailAsync(lockedConnection.Connection, document.Document, size, frameIndex, thumbnailExtension, document.DirectAnnoThumbnailUrls.Generation, false);
                    await _localDataRepository.MoveToDocumentAnnotationThumbnailFolderAsync(document.Document, tempFile.Ref, thumbnailExtension, size, frameIndex, cancellationToken);

                    // If any earlier step throws, CommitAsync is never reached and tempFile is not
                    // detached.
                    await transaction.CommitAsync();
                    return tempFile.Detach();
                }
            }
        }
    }
}
