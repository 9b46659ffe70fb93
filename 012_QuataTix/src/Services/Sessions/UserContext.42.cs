using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Imaging;
using QuataTix.Models.Submissions;
using QuataTix.Services.Remote;
using Windows.Storage;

namespace QuataTix.Services.Sessions
{
  public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
  {
    async Task<StorageFile> DowndloadDocumentThumbnailAsync(SubmittedDocumentInfo document, ThumbnailSize size, uint frameIndex, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
    {
      return await RunDownloadAsync(async () =>
      {
        // The sync token is held across the download, the database write and the move, and it
        // reports progress for all of them.
        using (var syncToken = this._syncSemaphore.AcquireProgressToken(downloadProgress, cancellationToken))
        {
          string directUrl = document.DirectThumbnailUrls?.GetUrl(size, frameIndex);
          if (directUrl != null)
          {
            // The temp file is created before the response tells us the extension, so it starts
            // without one.
            string thumbnailExtension = null;

            using (var tempFile = await this._localDataRepository.CreateUserTemporaryFileAsync(thumbnailExtension, cancellationToken))
            using (var response = await this._remoteClientService.DirectDownloadAsync(directUrl, tempFile.Ref, cancellationToken, syncToken.Progress))
            {
              string extension;
              // The extension stays null when Content-Disposition gives none, and it is stored and
              // moved as such.
              if (HttpAccessExtension.TryGetExtensionFromContentDisposition(response.Headers, out extension))
              {
                thumbnailExtension = extension;
              }

              using (var connection = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
              using (var sqliteTransaction = await connection.BeginTransactionAsync())
              {
                await this.EnsureLocalDocumentAsync(connection.Connection, document.Document);
                // On the direct path the generation comes from the URL set, not from the response
                // headers.
                await this.EnsureLocalDocumentThumbnailAsync(connection.Connection, document.Document, size, frameIndex, thumbnailExtension, document.DirectThumbnailUrls.Generation);
                // The move runs before the commit, so an exception from the move skips the commit
                // and the rows are never committed without the file.
                await this._localDataRepository.MoveToDocumentThumbnailFolderAsync(document.Document, tempFile.Ref, thumbnailExtension, size, frameIndex, cancellationToken);
                await sqliteTransaction.CommitAsync();
                // The file is handed back only after the commit has succeeded.
                return tempFile.Detach();
              }
            }
          }
          else
          {
            string thumbnailExtension = null;
            long generation;

            using (var tempFile = await this._localDataRepository.CreateUserTemporaryFileAsync(thumbnailExtension, cancellationToken))
            using (var response = await this._remoteClientService.DownloadDocumentThumbnailAsync(this._signedInUser, document.Document.RemoteId, size, frameIndex, tempFile.Ref, cancellationToken, syncToken.Progress))
            {
              string extension;
              if (HttpAccessExtension.TryGetExtensionFromContentDisposition(response.Headers, out extension))
              {
                thumbnailExtension = extension;
              }
              if (!UserContext.TryGetDocumentGenerationFromContentDisposition(response.Headers, out generation))
              {
                // When the response carries no generation, the thumbnail is recorded with
                // generation 0.
                generation = 0;
              }

              using (var connection = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
              using (var sqliteTransaction = await connection.BeginTransactionAsync())
              {
                await this.EnsureLocalDocumentAsync(connection.Connection, document.Document);
                await this.EnsureLocalDocumentThumbnailAsync(connection.Connection, document.Document, size, frameIndex, thumbnailExtension, generation);
                // The move runs before the commit, so an exception from the move skips the commit
                // and the rows are never committed without the file.
                await this._localDataRepository.MoveToDocumentThumbnailFolderAsync(document.Document, tempFile.Ref, thumbnailExtension, size, frameIndex, cancellationToken);
                await sqliteTransaction.CommitAsync();
                return tempFile.Detach();
              }
            }
          }
        }
      }, cancellationToken);
    }

    async Task EnsureLocalDocumentPageLayersAsync(IEnumerable<IDXLayerFactory> layerFactories, ICard card, long documentId, int page, DXInkLayerFactory inkLayerFactory, TransferProgress transferProgress, CancellationToken cancellationToken)
    {
      // Stored layers for the current generation are reused, and nothing is rendered again.
      if (await this._assetService.ExistsLocalDocumentPageLayersAsync(documentId, page, ImageFileTypes.FileExtensionForPageLayers, this.DocumentGeneration))
      {
        return;
      }

      // The layers file is built before the connection is locked, so building it never holds the
      // database lock.
      using (var tempFile = await this.CreatePageLayersTemporaryFileAsync(layerFactories, card, documentId, page, inkLayerFactory, transferProgress, cancellationToken))
      {
        using (var connection = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
        using (var sqliteTransaction = await connection.BeginTransactionAsync())
        {
          // The document row is ensured before the page rows that belong to it.
          await this.EnsureLocalDocumentAsync(connection.Connection, documentId);

          await this.EnsureLocalDocumentPageLayersAsync(connection.Connection, documentId, page);

          await this._assetService.EnsureLocalDocumentPageAsync(connection, documentId, page);

          // The file is moved inside the transaction, so a failed move skips the commit.
          await this._assetService.MoveToLocalDocumentPageLayersAsync(tempFile.Ref, documentId, page, ImageFileTypes.FileExtensionForPageLayers, this.DocumentGeneration);

          await sqliteTransaction.CommitAsync();
        }
      }
    }
  }
}
