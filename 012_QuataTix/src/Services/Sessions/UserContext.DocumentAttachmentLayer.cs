/*
 * Reads and writes per-page ink layers attached to documents, for a user whose capabilities must
 * allow document attachments. Uploads go straight to the remote client service. Downloads first
 * make sure the document is present. Then they either take an immutable full-set path or compare
 * the cached layer generation with the cached data before downloading into a temporary file. The
 * builder method can put that layer over a base drawing taken from a gadget's asset file.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using DravoNia;
using DravoNia.Foundation;
using DravoNiaDX;
using QuataTix.Models;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Gadgets;
using QuataTix.Models.Documents;
using QuataTix.Models.Local;
using QuataTix.Models.Remote;
using QuataTix.Serializing;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using DravoNia.UI.DX;

namespace QuataTix.Services.Sessions
{
    /// <summary>
    /// 端末にサインインしているユーザーごとに存在するコンテキストクラスです。
    /// アプリケーションで使用する資源やデータへのアクセスは、
    /// このクラスを通じて行うようにしてください。
    /// </summary>
    public sealed partial class UserContext : ISignedInToken
    {
        /// <summary>
        /// ドキュメントの添付ファイルのレイヤーデータをアップロードによりこのユーザーのストレージに完全上書きします。
        /// </summary>
        /// <param name="documentId">対象のドキュメントのID</param>
        /// <param name="page">ページ</param>
        /// <param name="targetLayer">レイヤー</param>
        /// <param name="dataSet">アップロードするデータ</param>
        /// <param name="uploadProgress">アップロードの進捗を報告する IProgress</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        public async Task PushDocumentAttachmentLayerAsync(long documentId, int page, DocumentAttachmentLayerType targetLayer, IInkObjectDataSet dataSet, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> uploadProgress)
        {
            // When attachments are not supported, the method finishes without uploading and
            // without raising any error.
            var capabilities = this._signedInUser.GetCapabilities();
            if (capabilities.IsDocumentAttachmentSupported)
            {
                await this._remoteClientService.PushDocumentAttachmentLayerAsync(this._signedInUser, documentId, page, targetLayer, dataSet, cancellationToken, uploadProgress);
            }
        }

        public async Task<IInkObjectDataSet> TryGetDocumentAttachmentAsBuildedDrawnGadgetMaterial(long documentId, int page, DocumentAttachmentLayerType layerType, DrawnGadget drawnGadget, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress = null)
        {
            // One TransferProgress wraps the caller's progress, so the layer download and the
            // asset download report through the same object.
            var transferProgress = new TransferProgress(downloadProgress);

            // This calls an overload whose signature differs from the one below.
            var result = await this.TryGetDocumentAttachmentLayerAsync(documentId, page, layerType, 0L, cancellationToken, transferProgress);
            if (result == null)
            {
                return null;
            }
            // With IgnoreBase set, the layer stands alone and the gadget's base drawing is never
            // loaded.
            if (result.IgnoreBase)
            {
                return result;
            }

            // A null gadget or a gadget without a drawn file gives the bare layer, not a merged
            // set.
            var assetDrawn = drawnGadget?.DrawnFile;
            if (assetDrawn == null)
            {
                return result;
            }

            var materialFile = await this.GetAssetFileAsync(assetDrawn.Asset, cancellationToken, transferProgress);
            using (var stream = await materialFile.OpenReadAsync().AsTask(cancellationToken))
            {
                var baseResult = await InkObjectDeserializer.DeserializeAsync(stream, cancellationToken);

                var combindedResult = new EditableInkObjectDataSet();
                // The base goes in first with its own size and trimmed contents, and the
                // downloaded layer is then merged over it.
                combindedResult.AttachBase(baseResult.Size, baseResult.TrimContents());
                combindedResult.Marge(result);

                return combindedResult;
            }
        }

        /// <summary>
        /// Returns null when attachments are unsupported, when the cached generation is zero or
        /// below, or when the server has no such layer.
        /// </summary>
        public async Task<IInkObjectDataSet> TryGetDocumentAttachmentLayerAsync(long documentId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress, bool isImmutable)
        {
            var capabilities = this._signedInUser.GetCapabilities();
            if (!capabilities.IsDocumentAttachmentSupported)
            {
                // 添付ファイルがサポートされていない場合は何もしない
                return null;
            }

            var compositeProgress = new TransferProgress(downloadProgress);

            // The document is ensured before either path, with its progress reported through the
            // same composite progress.
            await this.EnsureDocumentAsync(documentId, cancellationToken, compositeProgress);

            if (isImmutable)
            {
                return await this.TryGetImmutableFullsetDocumentAttachmentLayerAsync(documentId, page, layerType, cancellationToken, compositeProgress);
            }
            else
            {
                // ダウンロードの世代をローカルキャッシュの世代に合わせること
                return await RunDownloadAsync(async () =>
                {
                    // The capability is checked again inside the delegate, so the work still
                    // yields null if support is gone by the time it runs.
                    if (!this._signedInUser.GetCapabilities().IsDocumentAttachmentSupported)
                    {
                        return null;
                    }

                    // The token is keyed by document, page and layer type. Waiting on its
                    // semaphore makes concurrent requests for the same layer take turns, and later
                    // ones may then find the cache already current.
                    using (var downloadSync = this._documentAttachmentDownloadSyncContext.GetToken(new DocumentAttachmentLayerKey(documentId, page, layerType), compositeProgress, null))
                    {
                        using (await ConcurrentRestrictor.WaitAsync(downloadSync.Semaphore, cancellationToken))
                        {
                            // キャッシュの世代
                            var cachedGeneration = await this.TryGetDocumentAttachmentLayerGenerationAsync(documentId, page, layerType, cancellationToken);
                            // A non-positive generation blocks downloading entirely. For example,
                            // a cached generation of 0 returns null even if cache data exists.
                            if (cachedGeneration != null && cachedGeneration <= 0)
                            {
                                // ダウンロードしてはいけない
                                return null;
                            }
                            // キャッシュのデータセット
                            var cacheData = await this.TryGetDocumentAttachmentLayerCacheDataAsync(documentId, page, layerType, cancellationToken);
                            // A null generation returns whatever is cached, possibly null. If the
                            // generation is 3 and the cache data is also generation 3, the cache
                            // is returned. If the data is generation 2 or missing,
                            // null?.Generation is not equal to 3, so the download runs.
                            if (cachedGeneration == null || cacheData?.Generation == cachedGeneration)
                            {
                                // キャッシュが最新（または確認されていない）である場合
                                return cacheData;
                            }

                            // サーバーに存在する世代
                            return await Awaitables.Using(async () => await this._localDataRepository.CreateUserTemporaryFileAsync(".lnlayer", cancellationToken)).ProcessAsync(async tempFile =>
                            {
                                // The layer is written into the temporary file, and progress is
                                // reported through the sync token, not directly.
                                var isExists = await this._remoteClientService.TryGetDocumentAttachmentLayerAsync(this._signedInUser, documentId, page, layerType, tempFile.Ref, cancellationToken, downloadSync.Progress);
                                if (!isExists)
                                {
                                    return null;
                                }

                                var dataSet = await this.TryDeserializeInkObjectDataSetAsync(tempFile.Ref, cancellationToken);

                                // Deserializing comes before the move, so a file that fails to
                                // parse is never moved into the local repository.
                                await this._localDataRepository.MoveDocumentAttachmentLayerFileToTemporaryAsync(documentId, page, layerType, tempFile.Ref, cancellationToken);
                                // Detach comes only after a successful move, which leaves the file
                                // under the Using scope's handling if deserializing or moving
                                // throws.
                                tempFile.Detach();

                                return dataSet;
                            });
                        }
                    }
                }, cancellationToken);
            }
        }
    }
}
