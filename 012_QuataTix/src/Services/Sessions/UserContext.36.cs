using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Series;
using QuataTix.Models;
using QuataTix.Models.Cards;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using Unity;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.FileProperties;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : DravoNia.Foundation.IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
     {
          /// <summary>
          /// Returns the document body from the local cache, else from DirectUrl, else from the
          /// server, and records the document in the local database on every path.
          /// </summary>
          async Task<CardClip> GetDocumentBodyAsync(DocumentContext context, CancellationToken cancellationToken)
          {
               if (context == null) throw new ArgumentNullException(nameof(context));

               // One token per RemoteId serializes concurrent opens of the same document, so a
               // second caller waits and then finds the file the first caller cached instead of
               // downloading it again.
               using (var syncToken = this._documentDownloadSyncContext.GetToken(context.Document.Document.RemoteId, context.downloadProgress))
               using (await syncToken.Semaphore.WaitAsync(context.cancellationToken))
               {
                    var storageFile = await _localDataRepository.TryGetDocumentFileAsync(context.Document.Document, context.cancellationToken);

                    if (storageFile != null)
                    {
                         // キャッシュから読み込みます。

                         var cardClip = await DeserializeDocumentBodyAsync(storageFile, context.cancellationToken);

                         using (var connection = await _localDatabaseService.LockConnectionAsync(context.cancellationToken))
                         using (var transaction = await connection.BeginTransactionAsync())
                         {
                              // The cached file is recorded in the local database as well, so a
                              // file already in the folder always ends up with a matching entry.
                              await EnsureLocalDocumentAsync(connection.Connection, context.Document.Document);
                              await transaction.CommitAsync();
                         }

                         return cardClip;
                    }
                    else if (context.Document.DirectUrl != null)
                    {
                         // DirectURL からのダウンロードを試行します。

                         try
                         {
                              return await DravoNia.Foundation.Awaitables.Using(
                                   () => TemporaryFile.GetFileAsync("downloadbody.bin"))
                                   .ProcessAsync(async tempFile =>
                              {
                                   using (var response = await _remoteClientService.DirectDownloadAsync(context.Document.DirectUrl, tempFile.Ref, context.cancellationToken, syncToken.Progress))
                                   {
                                        string extension;
                                        if (response.Headers.TryGetExtensionFromContentDisposition(out extension))
                                        {
                                             // The extension is taken from Content-Disposition
                                             // before the move so that the record and stored file
                                             // use it; when the header has none, the existing
                                             // extension is kept.
                                             context.Document.Document.Extension = extension;
                                        }

                                        // The body is deserialized before anything is stored, so
                                        // content that fails to deserialize is never moved into
                                        // the document folder.
                                        var cardClip = await DeserializeDocumentBodyAsync(tempFile.Ref, context.cancellationToken);

                                        using (var connection = await _localDatabaseService.LockConnectionAsync(context.cancellationToken))
                                        using (var transaction = await connection.BeginTransactionAsync())
                                        {
                                             await EnsureLocalDocumentAsync(connection.Connection, context.Document.Document);

                                             // The move runs inside the transaction, so a failed
                                             // move throws before the commit and the document is
                                             // not recorded.
                                             await _localDataRepository.MoveToDocumentFolderAsync(context.Document.Document, tempFile.Ref, context.cancellationToken);

                                             await transaction.CommitAsync();

                                             // Detach runs only after the commit, so the temporary
                                             // file is still cleaned up if the database work or
                                             // the move fails.
                                             tempFile.Detach();
                                             return cardClip;
                                        }
                                   }
                              });
                         }
                         catch (OperationCanceledException)
                         {
                              // Cancellation is rethrown so that it is not treated as a DirectUrl
                              // failure and does not start the server download.
                              throw;
                         }
                         catch (Exception ex)
                         {
                              // ファイル入出力エクセプション、通信エクセプションなどを無視して通常のダウンロードに移行します。

                              Log.Warn(ex);
                         }
                    }

                    // サーバーからダウンロードします。

                    return await DravoNia.Foundation.Awaitables.Using(
                         () => TemporaryFile.GetFileAsync("downloadbody.bin"))
                         .ProcessAsync(async tempFile =>
                    {
                         // The server download is reached when nothing is cached, when DirectUrl
                         // is null, or when the DirectUrl attempt failed with anything other than
                         // cancellation.
                         using (var response = await _remoteClientService.DownloadAsync(context.cancellationToken, syncToken.Progress))
                         {
                              string extension;
                              if (response.Headers.TryGetExtensionFromContentDisposition(out extension))
                              {
                                   context.Document.Document.Extension = extension;
                              }

                              var cardClip = await DeserializeDocumentBodyAsync(tempFile.Ref, context.cancellationToken);

                              using (var connection = await _localDatabaseService.LockConnectionAsync(context.cancellationToken))
                              using (var transaction = await connection.BeginTransactionAsync())
                              {
                                   await EnsureLocalDocumentAsync(connection.Connection, context.Document.Document);

                                   await _localDataRepository.MoveToDocumentFolderAsync(context.Document.Document, tempFile.Ref, context.cancellationToken);

                                   await transaction.CommitAsync();

                                   tempFile.Detach();
                              }

                              return cardClip;
                         }
                    });
               }
          }
     }
}
