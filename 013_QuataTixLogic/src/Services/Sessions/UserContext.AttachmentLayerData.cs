/*
 * Opens the ink data of one attachment layer (document, page, layer type) from the local cache or
 * from the server, and can also report the layer's remote generation. The remote path checks the
 * local cache first. If nothing is cached it asks the server for the layer's generation, and a
 * value of zero or less leaves an empty local file in place of a download. Otherwise it downloads
 * into a temporary file, deserializes it, and moves it into the cache folder. Work on one layer
 * runs under a sync token keyed by that layer, whose semaphore is awaited before any file access.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNiaDX;
using DravoNiaDX.Models.Archives;
using DravoNiaDX.UI;
using QuataTix.Logic.Foundation;
using QuataTix.Logic.Foundation.Globalization;
using QuataTix.Logic.Foundation.Security.Cryptography;
using QuataTix.Logic.Models.Archives;
using QuataTix.Logic.Models.Pens;
using QuataTix.Logic.Models.Signin;
using QuataTix.Logic.Mvvm;
using QuataTix.Logic.Services.Signin;
using QuataTix.Logic.ViewModels.Home;
using Windows.ApplicationModel;
using Windows.Storage;
using DravoNiaDX.Models;
using System.Linq.Expressions;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Mvvm.ObjectModels;
using Microsoft.Practices.Prism.PubSubEvents;
using Windows.Storage.Pickers;
using QuataTix.Logic.Models.Notifications;
using DravoNia.UI;
using Windows.ApplicationModel.Resources;
using Microsoft.Practices.Prism.Logging;
using QuataTix.Logic.Services.Notifications;
using Windows.Storage.AccessCache;
using QuataTix.Logic.Views;
using DravoNia.UI.Desktop;
using DravoNiaPdf.Primitives;
using Animation = DravoNiaDX.UI.Animation;


namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        #region メソッド

        /// <summary>
        /// Returns null when attachments are not supported, when the remote generation is zero or
        /// less, or when the server has no file. The last two cases also write an empty local layer
        /// file, so the next call takes the cached branch instead of asking the server again.
        /// </summary>
        async Task<IInkObjectDataSet> IDocumentResolver.OpenDataAsync(long documentId, int page, DocumentAttachmentLayerType layerType, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            return await RunDownloadAsync<IInkObjectDataSet>(async () =>
            {
                // ユーザーがドキュメント添付機能をサポートしていない場合は NULL を返す
                if (!_signedInUser.GetCapabilities().IsDocumentAttachmentSupported)
                    return null;

                // The token is keyed by documentId, page and layerType and carries the caller's
                // progress. Both the token and the semaphore wait are disposed when this block
                // ends, and the wait honours cancellationToken.
                using (var syncToken = _documentAttachmentDownloadSyncContext.GetToken(new DocumentAttachmentLayerKey(documentId, page, layerType), downloadProgress))
                using (await ConcurrentRestrictor.WaitAsync(syncToken.Semaphore, cancellationToken))
                {
                    // The cache is checked only after the semaphore is held. A caller that waited
                    // behind a download of the same layer therefore reads the file that download
                    // moved into place.
                    var localLayerFile = await _localDataRepository.TryGetDocumentAttachmentLayerFileAsync(documentId, page, layerType, cancellationToken);
                    if (localLayerFile != null)
                        return await TryDeserializeInkObjectDataSetAsync(localLayerFile, cancellationToken);

                    // 空のデータなら作ってしまう
                    if (await _remoteClientService.GetDocumentAttachmentLayerGenerationAsync(_signedInUser, documentId, page, layerType, cancellationToken) <= 0L)
                    {
                        // A generation of zero or less is treated as "no layer on the server", so
                        // no download is attempted.
                        await _localDataRepository.CreateEmptyDocumentAttachmentLayerFileAsync(documentId, page, layerType, cancellationToken);
                        return null;
                    }

                    // 一時ファイルに取得して読み込む
                    async Task<TemporaryFile> CreateTempFileAsync()
                    {
                        return await _localDataRepository.CreateUserTemporaryFileAsync(".lnlayer", cancellationToken);
                    }

                    async Task<IInkObjectDataSet> DownloadToTempFileAsync(TemporaryFile tempFile)
                    {
                        IInkObjectDataSet result;
                        // Progress is reported through syncToken.Progress, not the
                        // downloadProgress argument itself.
                        var hasRemote = await _remoteClientService.TryGetDocumentAttachmentLayerAsync(_signedInUser, documentId, page, layerType, tempFile.Ref, cancellationToken, syncToken.Progress);
                        if (hasRemote)
                        {
                            // Deserialization reads the temporary file before it is moved, so the
                            // result reflects exactly what was downloaded.
                            result = await TryDeserializeInkObjectDataSetAsync(tempFile.Ref, cancellationToken);

                            // サーバから取ってきた新しいファイルを、キャッシュに置き換える
                            await _localDataRepository.MoveToDocumentAttachmentLayerFolderAsync(documentId, page, layerType, tempFile.Ref, cancellationToken);

                            // Detach is reached only after the move completes. If the move throws,
                            // the temporary file stays attached to the wrapper created at the
                            // Using call below.
                            tempFile.Detach();
                        }
                        else
                        {
                            // 空のデータを作る
                            await _localDataRepository.CreateEmptyDocumentAttachmentLayerFileAsync(documentId, page, layerType, cancellationToken);

                            result = null;
                        }

                        return result;
                    }

                    // Creates the ".lnlayer" temporary file and hands it to the download step
                    // inside a using-style scope.
                    return await Awaitables.Using<TemporaryFile>(CreateTempFileAsync).ProcessAsync<IInkObjectDataSet>(DownloadToTempFileAsync);
                }
            }, cancellationToken);
        }

        Task<IInkObjectDataSet> IDocumentResolver.OpenLocalDataAsync(long documentId, int page, DocumentAttachmentLayerType layerType, IProgress<AmountOfDataTransferred> downloadProgress, CancellationToken cancellationToken)
        {
            // Takes the local-only path through the same RunDownloadAsync wrapper, with no server
            // call and no per-layer semaphore.
            return RunDownloadAsync(() => OpenLocalDataAsync(documentId, page, layerType, cancellationToken), cancellationToken);
        }

        /// <summary>
        /// Returns null when no cached layer file exists; otherwise returns whatever the
        /// deserializer yields for that file.
        /// </summary>
        async Task<IInkObjectDataSet> OpenLocalDataAsync(long documentId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken)
        {
            var localLayerFile = await _localDataRepository.TryGetDocumentAttachmentLayerFileAsync(documentId, page, layerType, cancellationToken);
            if (localLayerFile == null)
                return null;

            return await TryDeserializeInkObjectDataSetAsync(localLayerFile, cancellationToken);
        }

        /// <summary>
        /// Yields null for any failure other than cancellation, so callers can tell "generation
        /// unknown" apart from a real value, including zero or negative ones.
        /// </summary>
        async Task<long?> IDocumentResolver.TryGetDocumentAttachmentLayerGenerationAsync(long documentId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken)
        {
            try
            {
                var result = await _remoteClientService.GetDocumentAttachmentLayerGenerationAsync(_signedInUser, documentId, page, layerType, cancellationToken);
                return result;
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown here so that the general handler below does not log it
                // and turn it into null.
                throw;
            }
            catch (Exception e)
            {
                Log.Warn(e);
            }

            return null;
        }
        #endregion
    }
}
