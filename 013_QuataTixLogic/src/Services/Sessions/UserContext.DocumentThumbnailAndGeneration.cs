/*
 * Downloads a document thumbnail from the remote service into a temporary file, records it in the
 * local database, moves it into the thumbnail folder and returns the file to the caller. The
 * download runs inside RunDownloadAsync, under a sync token from
 * EnterDocumentThumbnailDownloadAsync whose Progress is handed to the remote client. The database
 * writes and the file move share one transaction, which is committed before the temporary file is
 * detached. A separate helper asks the remote service for a thumbnail's generation and turns
 * failures other than cancellation into null.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Files;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Section2.Plan;
using QuataTix.Logic.Models.Section2.Storyboard;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Local.Query;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Services.Remote.Json;
using QuataTix.Logic.Services.Remote.Json.JsonUploadRequest;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        public async Task<StorageFile> GetDocumentThumbnailAsync(Document document, ThumbnailSize size, uint frameIndex, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            return await RunDownloadAsync(async () =>
            {
                using (var syncToken = await this.EnterDocumentThumbnailDownloadAsync(document, size, frameIndex, downloadProgress, cancellationToken))
                {
                    // Stays null when the Content-Disposition header yields no extension, and null
                    // is then passed on to both the thumbnail record and the folder move.
                    string thumbnailExtension = null;
                    using (var tempFile = this.CreateTemporaryFile())
                    using (var response = await this._remoteClientService.DownloadDocumentThumbnailAsync(this._signedInUser, document.RemoteId, size, frameIndex, tempFile.Ref, cancellationToken, syncToken.Progress))
                    {
                        string extension;
                        if (response.Headers.TryGetExtensionFromContentDisposition(out extension))
                        {
                            thumbnailExtension = extension;
                        }
                        long documentGeneration;
                        if (!TryGetDocumentGenerationFromContentDisposition(response.Headers, out documentGeneration))
                        {
                            // A missing or unparsable generation is recorded as 0.
                            documentGeneration = 0L;
                        }
                        using (var connection = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
                        using (var transaction = await connection.BeginTransactionAsync())
                        {
                            // The document row is ensured before its thumbnail record, and both
                            // happen inside the same transaction.
                            await this.EnsureLocalDocumentAsync(connection.Connection, document);
                            await this.EnsureLocalDocumentThumbnailAsync(connection.Connection,
                                document, size, frameIndex, thumbnailExtension, documentGeneration);
                            await this._localDataRepository.MoveToDocumentThumbnailFolderAsync(document, tempFile.Ref,
                                thumbnailExtension, size, frameIndex, cancellationToken);
                            // Commit comes after the file move, so if any earlier step throws, the
                            // transaction is disposed uncommitted and the still-attached temporary
                            // file is disposed with it.
                            await transaction.CommitAsync();
                            // Detach runs only after a successful commit, so the caller gets the
                            // file only once its record is stored.
                            return tempFile.Detach();
                        }
                    }
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Gives the remote generation for one size and frame, or null when the lookup fails for
        /// any reason other than cancellation.
        /// </summary>
        private async Task<long?> TryGetDocumentThumbnailGenerationAsync(long documentId, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
        {
            try
            {
                return await this._remoteClientService.GetDocumentThumbnailGenerationAsync(this._signedInUser, documentId, size, frameIndex, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown so the caller can stop, while every other exception is
                // logged as a warning and mapped to null.
                throw;
            }
            catch (Exception ex)
            {
                Log.Warn(ex);

                return null;
            }
        }
    }
}
