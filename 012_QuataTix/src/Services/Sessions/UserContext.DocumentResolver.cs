using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Documents;
using QuataTix.Services.Remote;
using Windows.Storage;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext
    {
        public async Task<StorageFile> GetDocumentAnnotationThumbnailAsync(Document document, ThumbnailSize size, uint frameIndex, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            return await RunDownloadAsync<StorageFile>(async () =>
            {
                // The synchronization token stays held for the whole download and database update,
                // and server progress is reported through it.
                using var syncToken = await _synchronizationService.TrySynchronizeIndefinitelyAsync<AmountOfDataTransferred>(downloadProgress, cancellationToken).ConfigureAwait(false);
                // A null token means synchronization could not be obtained, which is surfaced to
                // the caller as cancellation.
                if (syncToken == null) throw new OperationCanceledException();

                string? thumbnailExtension = null;

                async Task<StorageFile> DownloadIntoAsync(TemporaryFile tempFile)
                {
                    // Download latest data from the server into the temporary file.
                    using var response = await _remoteClientService.TryDownloadDocumentAnnotationThumbnailAsync(_signedInUser!, document.RemoteId!, size, frameIndex, tempFile.Ref, cancellationToken, syncToken.Progress);

                    if (response == null)
                    {
                        using var connection2 = await _localDatabaseService.LockConnectionAsync(cancellationToken);
                        using var transaction2 = await connection2.BeginTransactionAsync();
                        await EnsureLocalDocumentAsync(connection2.Connection, document);
                        // When the server sends no data, the entry is still recorded with an empty
                        // extension, generation 0 and the flag set, so the absence is stored
                        // locally.
                        await EnsureLocalDocumentAnnotationThumbnailAsync(connection2.Connection, document, size, frameIndex, string.Empty, 0, true);
                        await transaction2.CommitAsync();

                        return null;
                    }

                    if (response.Headers.TryGetExtensionFromContentDisposition(out var extension)) thumbnailExtension = extension;
                    // A missing generation header is stored as 0.
                    if (!TryGetDocumentGenerationFromContentDisposition(response.Headers, out var lastModified)) lastModified = 0;

                    using var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken);
                    // The record and the file move share one transaction, which is committed only
                    // after the move, so a failed move leaves the record uncommitted.
                    using var transaction = await connection.BeginTransactionAsync();

                    // Move the downloaded thumbnail to the annotation thumbnail folder.

                    await EnsureLocalDocumentAsync(connection.Connection, document);
                    await EnsureLocalDocumentAnnotationThumbnailAsync(connection.Connection, document, size, frameIndex, thumbnailExtension!, lastModified, false);
                    var temporaryFilePath = await _localDataRepository.OverwriteAnnotationThumbnailFileToTemporaryFileAsync(document, tempFile.Ref, thumbnailExtension!, size, frameIndex, cancellationToken);

                    await transaction.CommitAsync();

                    // Detaching hands the file to the caller so that disposing the temporary file
                    // does not remove it.
                    return tempFile.Detach();
                }

                var temporaryFile = _temporaryFileService.CreateFile();
                // The temporary file is disposed on every path, including the no-data return and
                // exceptions.
                await using var _ = temporaryFile.ConfigureAwait(false);
                return await DownloadIntoAsync(temporaryFile);
            }, cancellationToken);
        }
    }
}
