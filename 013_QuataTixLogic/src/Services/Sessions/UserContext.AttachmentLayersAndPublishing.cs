/*
 * Handles two jobs for the signed-in account: reading and writing a document's annotation and
 * other attachment layers, and running the background publishing work. Reads go through
 * ResourcesContext with the session's current client. Some reads pass through a local document
 * package that keeps layer files under a generation number, and empty results are replaced with
 * InkObjectDataSet.EmptyDataSet. The share, submit, distribute and material-upload calls only wrap
 * the cards into a CardClip ticket and enqueue it in _publishQueue. RunPublishersAsync starts one
 * dequeue loop per prepared ticket type plus the thumbnail updater, and each loop passes its
 * tickets to a worker that locks, uploads and records remote relations for every document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Faye;
using DravoNia;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Direct2D;
using DravoNiaDX;
using QuataTix.Logic.Commands;
using QuataTix.Logic.Commands.Application;
using QuataTix.Logic.Commands.Document;
using QuataTix.Logic.Events.BackgroundTasks;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Authentications;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Cards.Gadgets;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Publishes;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Submissions;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Services.Storages;
using Windows.Data.Json;
using Windows.Storage;
using Windows.Storage.Streams;

namespace QuataTix.Logic.Services.Sessions
{
    /// <summary>
    /// リモートにログインしてから、そのアカウントでの作業情報を管理するコンテキストクラスです。
    /// </summary>
    /// <remarks>
    /// このクラスのインスタンスを保持している間はリモートセッションが継続しているものとして扱います。
    /// アカウントを切り替える場合は、このクラスのインスタンスを必ず破棄してください。
    /// このオブジェクトを破棄すると、作成された一時ファイル等が削除されるためファイル操作は非同期に行なう事を推奨します。
    /// </remarks>
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        /// <summary>
        /// 指定したドキュメントのサムネイルスナップショットファイルを取得します。
        /// </summary>
        /// <param name="document">ドキュメント情報を指定します。</param>
        /// <param name="snapshotId">ドキュメントのスナップショットIDを指定します。</param>
        /// <param name="size">サムネイルのサイズを指定します。</param>
        /// <param name="frameIndex">静止画の場合は0、動画の場合はサムネイル抽出を行うフレームのインデックスを指定します。</param>
        /// <param name="cancellationToken">任意の CancellationToken を指定します。</param>
        /// <param name="downloadProgress">任意の IProgress を指定します。</param>
        /// <returns>サムネイルスナップショットファイルを返却します。</returns>
        public async Task<StorageFile> GetDocumentThumbnailSnapshotFileAsync(Document document, long snapshotId, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // Passes the session's current client, so the lookup runs under the signed-in account.
            // The snapshot id selects that snapshot of the document rather than its current state.
            // The file is returned exactly as the resource context gives it, with no null or empty
            // handling here.
            var file = await this.ResourcesContext.GetDocumentThumbnailSnapshotFileAsync(this.Session.CurrentClient, cancellationToken, downloadProgress, document, snapshotId, size, frameIndex);
            return file;
        }

        /// <summary>
        /// ドキュメントのアノテーションサムネイルが更新できる場合は、新しい世代番号を返却します。
        /// </summary>
        /// <param name="documentId">アノテーションサムネイルを更新するドキュメントのサーバ上でのIDを指定します。</param>
        /// <param name="thumbnailSize">ミューダブルドキュメントのサムネイルサイズを指定します。</param>
        /// <param name="index">指定したアノテーションサムネイルと共に同期させる世代を取得する場合は0、動画の場合はアノテーションサムネイルを同期させるフレームのインデックスを指定します。</param>
        /// <param name="cancellationToken">任意の CancellationToken を指定します。</param>
        /// <returns>更新できる場合はアノテーションサムネイルの世代番号、更新できない場合は null を返却します。</returns>
        async Task<long?> TryGetDocumentAnnotationThumbnailGenerationAsync(long documentId, ThumbnailSize thumbnailSize, uint index, CancellationToken cancellationToken)
        {
            // The server reports a new generation only when the annotation thumbnail can be
            // updated. UpdateDocumentAnnotationThumbnailAsync relies on a null result here to skip
            // both the thumbnail update and the cache mirroring.
            var logger = this.Session.Logger;
            var generation = await this.ResourcesContext.TryGetDocumentAnnotationThumbnailGenerationAsync(this.Session.CurrentClient, cancellationToken, documentId, thumbnailSize, index);
            if (generation == null)
            {
                logger.VerboseWrite($"アノテーションサムネイルの更新は不要です。 : documentId={documentId}");
                return null;
            }

            // The generation is returned unchanged, so the caller mirrors into the cache exactly
            // the value the server reported.
            logger.VerboseWrite($"アノテーションサムネイルの更新を完了しました。 : documentId={documentId}, newGeneration={generation.Value}");
            return generation;
        }

        /// <summary>
        /// 指定したドキュメントのアノテーションサムネイルファイルを取得します。
        /// </summary>
        /// <param name="document">対象となるドキュメント情報を指定します。</param>
        /// <param name="size">サムネイルのサイズを指定します。</param>
        /// <param name="frameIndex">静止画の場合は0、動画の場合はサムネイル抽出を行うフレームのインデックスを指定します。</param>
        /// <param name="cancellationToken">任意の CancellationToken を指定します。</param>
        /// <param name="downloadProgress">任意の IProgress を指定します。</param>
        /// <returns>アノテーションサムネイルファイルを返却します。アノテーションが無い場合は null を返却します。</returns>
        async Task<StorageFile> TryGetImmutableDocumentAnnotationThumbnailFileAsync(Document document, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // A document with no drawing state has no annotation thumbnail, so it returns null
            // before any server request and downloadProgress is never reported.
            if (document.DocumentState.DrawingState == DocumentDrawingState.None)
            {
                return null;
            }

            // A document still in the Drawing state is handled like None and also returns null.
            // Only the other drawing states reach the server request below.
            if (document.DocumentState.DrawingState == DocumentDrawingState.Drawing)
            {
                return null;
            }

            // The snapshot id is taken from the document's own state rather than from a parameter,
            // so the thumbnail fetched matches the annotation snapshot recorded on this Document
            // object.
            var snapshotId = document.DocumentState.AnnotationSnapshotId;
            return await this.ResourcesContext.TryGetDocumentAnnotationThumbnailFileAsync(this.Session.CurrentClient, cancellationToken, downloadProgress, document.Id, snapshotId, size, frameIndex);
        }

        /// <summary>
        /// 指定したドキュメントのアノテーションサムネイルファイルを取得します。
        /// </summary>
        /// <remarks>
        /// ローカルのドキュメントリソースにあるanndeファイルからアノテーションを描画するため、サーバとの接続は行いません。
        /// </remarks>
        /// <param name="document">ドキュメント情報を指定します。</param>
        /// <param name="size">サムネイルのサイズを指定します。</param>
        /// <param name="frameIndex">静止画の場合は0、動画の場合はサムネイル抽出を行うフレームのインデックスを指定します。</param>
        /// <param name="isImmutable">不変の場合は true、可変の場合は false を指定します。</param>
        /// <param name="cancellationToken">任意の CancellationToken を指定します。</param>
        /// <param name="downloadProgress">任意の IProgress を指定します。</param>
        /// <returns>アノテーションサムネイルファイルを返却します。アノテーションが無い場合は null を返却します。</returns>
        public async Task<StorageFile> TryGetDocumentAnnotationThumbnailFileAsync(Document document, ThumbnailSize size, uint frameIndex, bool isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // IsStrokeVacant is checked before the immutability flag. A document without strokes
            // therefore returns null for both immutable and mutable documents and touches neither
            // the server nor the local package.
            if (document.DocumentState.IsStrokeVacant)
            {
                return null;
            }

            // The flag picks the source. Immutable documents are fetched from the server by
            // snapshot id. Mutable ones are read from the locally held document package using the
            // state's current AnnotationSnapshotId.
            if (isImmutable)
            {
                // immutableドキュメントにおいて、Document.DocumentStateは不変なので、
                // 基本的にTryGetDocumentThumbnailFileAsyncやTryGetDocumentLinkedImageFileAsyncなどで取得したものを利用して欲しい。
                // が、Editorコンポーネントに移行していない部分があるので、対応出来るまではサーバから再取得する。
                return await TryGetImmutableDocumentAnnotationThumbnailFileAsync(document, size, frameIndex, cancellationToken, downloadProgress);
            }

            // The package is fetched for the document id and then asked for the thumbnail of the
            // current annotation snapshot at the given size and frame. Whatever the package
            // returns, including null, is passed straight back to the caller.
            var package = await this.ResourcesContext.TryGetDocumentPackageAsync(this.Session.CurrentClient, cancellationToken, document.Id);
            return await package.TryGetDocumentAnnotationThumbnailAsync(document.Id, document.DocumentState.AnnotationSnapshotId, size, frameIndex);
        }

        /// <summary>
        /// 指定したドキュメントのアノテーションサムネイルファイルを取得します。
        /// </summary>
        /// <remarks>
        /// ローカルのドキュメントリソースにあるanndeファイルからアノテーションを描画するため、サーバとの接続は行いません。
        /// 基本的にドキュメントリソースが存在している場合は SubmittedDocumentInfo は利用しないで下さい。
        /// ただし、Quick 起動の様にドキュメントリソースが存在していない場合は利用して下さい。
        /// </remarks>
        /// <param name="document">ドキュメント情報を指定します。</param>
        /// <param name="size">サムネイルのサイズを指定します。</param>
        /// <param name="frameIndex">静止画の場合は0、動画の場合はサムネイル抽出を行うフレームのインデックスを指定します。</param>
        /// <param name="cancellationToken">任意の CancellationToken を指定します。</param>
        /// <param name="downloadProgress">任意の IProgress を指定します。</param>
        /// <returns>アノテーションサムネイルファイルを返却します。アノテーションが無い場合は null を返却します。</returns>
        public async Task<StorageFile> TryGetDocumentAnnotationThumbnailFileAsync(SubmittedDocumentInfo document, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // Only ServerDocumentId and SnapshotId from the submission record are used. This
            // overload therefore needs no local document resource and no Document object.
            return await this.ResourcesContext.TryGetDocumentAnnotationThumbnailFileAsync(this.Session.CurrentClient, cancellationToken, downloadProgress, document.ServerDocumentId, document.SnapshotId, size, frameIndex);
        }

        /// <summary>
        /// Brings one document page's annotation thumbnail up to date and then records the new
        /// generation in the cache. RunDocumentThumbnailUpdaterAsync calls it for each pending
        /// entry and marks the entry executed only if this method returns without throwing. The
        /// size comes from the shared setting, so the generation check and the update use the same
        /// size.
        /// </summary>
        async Task UpdateDocumentAnnotationThumbnailAsync(long documentId, int page, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            var logger = this.Session.Logger;
            ThumbnailSize size = DravoNiaSetting.Thumbnail.AnnotationThumbnailSize;
            logger.VerboseWrite($"アノテーションサムネイルの更新を開始します。 : logHint={nameof(UpdateDocumentAnnotationThumbnailAsync)}, documentId={documentId}, page={page}");
            // The generation check passes 0 as the index whatever page is requested. The page
            // number is used only for the update and for the cache mirroring below.
            var newGeneration = await TryGetDocumentAnnotationThumbnailGenerationAsync(documentId, size, 0, cancellationToken);
            if (newGeneration == null)
            {
                // 更新の必要がないので何もしない。
                return;
            }

            // The update runs before the mirroring, so the cache learns the new generation only
            // after the thumbnail update returned. If the update throws, nothing is mirrored, and
            // the updater loop retries the entry on its next pass.
            await this.ResourcesContext.UpdateDocumentAnnotationThumbnailAsync(this.Session.CurrentClient, cancellationToken, progress, documentId, size, page);
            await this.CacheContext.MirrorAttachmentAsync(documentId, page, DocumentAttachmentLayerType.Annotation, newGeneration.Value);
            logger.VerboseWrite($"アノテーションサムネイルの更新を完了しました。 : logHint={nameof(UpdateDocumentAnnotationThumbnailAsync)}, documentId={documentId}, page={page}");
        }

        /// <summary>
        /// 指定したドキュメントのアノテーションスナップショットファイルを取得します。
        /// </summary>
        /// <param name="document">ドキュメント情報を指定します。</param>
        /// <param name="snapshotId">ドキュメントのスナップショットIDを指定します。</param>
        /// <param name="size">サムネイルのサイズを指定します。</param>
        /// <param name="frameIndex">静止画の場合は0、動画の場合はサムネイル抽出を行うフレームのインデックスを指定します。</param>
        /// <param name="cancellationToken">任意の CancellationToken を指定します。</param>
        /// <param name="downloadProgress">任意の IProgress を指定します。</param>
        /// <returns>アノテーションスナップショットファイルを返却します。</returns>
        public async Task<StorageFile> TryGetDocumentAnnotationThumbnailSnapshotFileAsync(Document document, long snapshotId, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // Delegates to the resource context with the current client. A null file, which the
            // Try name allows, is passed straight through to the caller.
            var file = await this.ResourcesContext.TryGetDocumentAnnotationThumbnailSnapshotFileAsync(this.Session.CurrentClient, cancellationToken, downloadProgress, document, snapshotId, size, frameIndex);
            return file;
        }

        /// <summary>
        /// StorageFileからInkObjectDataSetを抽出します。
        /// </summary>
        /// <param name="file">アノテーション描画用のバイナリデータが入ったファイルを指定します。</param>
        /// <param name="cancellationToken">任意の CancellationToken を指定します。</param>
        /// <returns>InkObjectDataSetを返却します。</returns>
        async Task<IInkObjectDataSet> TryDeserializeInkObjectDataSetAsync(IStorageFile file, CancellationToken cancellationToken)
        {
            // The whole file is copied into an in-memory stream before parsing, so the
            // deserializer reads from a seekable buffer. Both streams are disposed as soon as
            // deserialization returns or fails.
            try
            {
                using (var inputStream = await file.OpenAsync(FileAccessMode.Read))
                using (var memoryStream = new InMemoryRandomAccessStream())
                {
                    await RandomAccessStream.CopyAsync(inputStream, memoryStream);
                    // CopyAsync leaves the memory stream positioned after the copied data. Seeking
                    // back to 0 makes the deserializer start at the first byte; without it the
                    // read would begin past the end.
                    memoryStream.Seek(0L);
                    return await DataSetUtilities.DeserializeAsync(memoryStream);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is caught before the general handler and rethrown, so callers and
                // the updater loop can stop instead of receiving a null result.
                throw;
            }
            catch (Exception)
            {
                // Any other failure becomes null: an unreadable file, data that does not
                // deserialize, or a null file argument, since calling OpenAsync on null throws
                // inside the try.
                return null;
            }
        }

        /// <summary>
        /// ドキュメント添付フォルダから添付ビットマップファイルを取得します。
        /// </summary>
        /// <param name="documentId">対象となるドキュメントIDを指定します。</param>
        /// <param name="page">対象となるページを指定します。</param>
        /// <param name="layerType">取得するレイヤーの種類を指定します。</param>
        /// <param name="generation">取得する世代番号を指定します。カード情報にキャッシュされた世代番号を指定し、サーバ側との整合性を維持して下さい。</param>
        /// <param name="cancellationToken">任意の CancellationToken を指定します。</param>
        /// <param name="downloadProgress">任意の IProgress を指定します。</param>
        /// <returns>InkObjectDataSetを返却します。アノテーションが無い場合は空のデータを返却します。</returns>
        public async Task<IInkObjectDataSet> TryGetDocumentAttachmentLayerAsync(long documentId, int page, DocumentAttachmentLayerType layerType, long generation, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // The package is fetched before the cache setting is checked, so the lookup happens
            // even when layer caching is off and the else branch does not use it.
            var package = await this.ResourcesContext.TryGetDocumentPackageAsync(this.Session.CurrentClient, cancellationToken, documentId);

            // With caching on, the package is asked for the file stored under the given
            // generation. On a miss, the raw layer is downloaded and stored under that same
            // generation. For example, two calls with generation 5 download the layer only once,
            // and the second call reads it locally.
            if (DravoNiaSetting.Cache.EnableDocumentAttachmentLayerCache == true)
            {
                // キャッシュまでになければ、取得する。
                var file = await package.TryGetDocumentAttachmentLayerAsync(documentId, page, layerType, generation);
                // The stored file returned by PutDocumentAttachmentLayerAsync replaces the null,
                // so the deserialization below reads the freshly stored copy rather than a
                // separate download.
                if (file == null)
                {
                    var fileContent = await this.ResourcesContext.TryGetDocumentAttachmentLayerBufferAsync(this.Session.CurrentClient, cancellationToken, documentId, page, layerType, downloadProgress);
                    file = await package.PutDocumentAttachmentLayerAsync(documentId, page, layerType, fileContent, generation);
                }

                // Both branches send an empty data set through InkObjectDataSet.EmptyDataSet, so
                // callers get that value rather than whatever the deserializer produced for an
                // empty layer.
                var dataSet = await this.TryDeserializeInkObjectDataSetAsync(file, cancellationToken);
                return dataSet.IsInkObjectDataSetEmpty() ? InkObjectDataSet.EmptyDataSet() : dataSet;
            }
            else
            {
                // With caching off, the layer is read from the server on every call and the
                // generation argument is ignored.
                var file = await this.ResourcesContext.TryGetDocumentAttachmentLayerAsync(this.Session.CurrentClient, cancellationToken, documentId, page, layerType, downloadProgress);
                var dataSet = await this.TryDeserializeInkObjectDataSetAsync(file, cancellationToken);
                return dataSet.IsInkObjectDataSetEmpty() ? InkObjectDataSet.EmptyDataSet() : dataSet;
            }
        }

        /// <summary>
        /// ドキュメント添付フォルダから添付ビットマップファイルを取得します。
        /// </summary>
        async Task<IInkObjectDataSet> TryGetImmutableFullsetDocumentAttachmentLayerAsync(long documentId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // Cached data is used only when the cache lookup returns a data set. That lookup asks
            // the server for the current generation, so even a cache hit costs one generation
            // request. A miss falls through to a direct fetch that this method does not store in
            // the package.
            if (DravoNiaSetting.Cache.EnableDocumentAttachmentLayerCache == true)
            {
                var existCachedDataSet = await TryGetDocumentAttachmentLayerCacheDataAsync(documentId, page, layerType, cancellationToken);
                if (existCachedDataSet != null)
                {
                    // A hit is returned without the empty check. The public caller
                    // TryGetFullsetDocumentAttachmentLayerAsync applies that check once for both
                    // sources.
                    return existCachedDataSet;
                }
            }

            // Unlike TryGetDocumentAttachmentLayerAsync, this result is returned raw, with no
            // emptiness check.
            return await this.ResourcesContext.TryGetDocumentAttachmentLayerAsync(this.Session.CurrentClient, cancellationToken, documentId, page, layerType, downloadProgress);
        }

        /// <summary>
        /// 指定したドキュメント添付データのキャッシュを取得します。
        /// </summary>
        /// <param name="documentId">添付元となるドキュメントID。</param>
        /// <param name="page">添付ページ。</param>
        /// <param name="layerType">添付データのレイヤー。</param>
        /// <param name="cancellationToken">CancellationToken.</param>
        /// <returns>添付データ。</returns>
        async Task<IInkObjectDataSet> TryGetDocumentAttachmentLayerCacheDataAsync(long documentId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken)
        {
            // The package is fetched here. The generation query below fetches it again and passes
            // the server's generation to it before the file lookup.
            var package = await this.ResourcesContext.TryGetDocumentPackageAsync(this.Session.CurrentClient, cancellationToken, documentId);

            // 常に最新を要求したい、現在なら注釈レイヤー。
            var generation = await TryGetDocumentAttachmentLayerGenerationAsync(documentId, page, layerType, cancellationToken);
            // Without a generation from the server there is no number to look up the cached file
            // under, so the case is treated as a cache miss.
            if (generation == null)
            {
                return null;
            }

            // The file is looked up under the generation the server just reported. A file kept
            // under an older generation number is therefore never asked for, and a mismatch counts
            // as a miss.
            var file = await package.TryGetDocumentAttachmentLayerAsync(documentId, page, layerType, generation.Value);
            if (file == null)
            {
                return null;
            }

            // A file that fails to deserialize also yields null here.
            // TryGetImmutableFullsetDocumentAttachmentLayerAsync treats that null as a miss and
            // reads from the server.
            return await this.TryDeserializeInkObjectDataSetAsync(file, cancellationToken);
        }

        /// <summary>
        /// 指定したドキュメント添付データのキャッシュの世代番号を取得します。
        /// </summary>
        /// <param name="documentId">添付元となるドキュメントID。</param>
        /// <param name="page">添付ページ。</param>
        /// <param name="layerType">添付データのレイヤー。</param>
        /// <param name="cancellationToken">CancellationToken.</param>
        /// <returns>世代番号。</returns>
        async Task<long?> TryGetDocumentAttachmentLayerGenerationAsync(long documentId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken)
        {
            // The server's generation is passed to the package's GenerationUpdateAsync before
            // being returned. The package is told every value the server reports, null included,
            // and this happens each time the cache data is looked up.
            var package = await this.ResourcesContext.TryGetDocumentPackageAsync(this.Session.CurrentClient, cancellationToken, documentId);
            var generation = await this.ResourcesContext.TryGetDocumentAttachmentLayerGenerationAsync(this.Session.CurrentClient, cancellationToken, documentId, page, layerType);
            await package.GenerationUpdateAsync(documentId, page, layerType, generation);
            return generation;
        }

        /// <summary>
        /// サーバからドキュメント添付フォルダから添付ファイルを取得します。
        /// 取得する世代は、カードの状態に依存する。
        /// </summary>
        /// <param name="documentId">対象となるドキュメントIDを指定します。</param>
        /// <param name="page">対象となるページを指定します。</param>
        /// <param name="layerType">取得するレイヤーの種類を指定します。</param>
        /// <param name="isImmutable">対象となるドキュメントが不変の場合に true、可変の場合に false を指定します。</param>
        /// <param name="cancellationToken">任意の CancellationToken を指定します。</param>
        /// <param name="downloadProgress">任意の IProgress を指定します。</param>
        /// <returns>InkObjectDataSetを返却します。アノテーションが無い場合は空のデータを返却します。</returns>
        public async Task<IInkObjectDataSet> TryGetFullsetDocumentAttachmentLayerAsync(long documentId, int page, DocumentAttachmentLayerType layerType, bool isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // Immutable documents can be served from the generation-checked cache, while mutable
            // ones are always read from the server. Both results then go through the same empty
            // check.
            var dataSet = isImmutable ? await TryGetImmutableFullsetDocumentAttachmentLayerAsync(documentId, page, layerType, cancellationToken, downloadProgress)
                : await this.ResourcesContext.TryGetDocumentAttachmentLayerAsync(this.Session.CurrentClient, cancellationToken, documentId, page, layerType, downloadProgress);

            // The empty check is applied once here for both sources, so an empty layer comes back
            // as the value from InkObjectDataSet.EmptyDataSet.
            return dataSet.IsInkObjectDataSetEmpty() ? InkObjectDataSet.EmptyDataSet() : dataSet;
        }

        /// <summary>
        /// ドキュメント添付フォルダへ添付ファイル追加してサーバーにアップロードします。
        /// </summary>
        /// <param name="documentId">対象となるドキュメントIDを指定します。</param>
        /// <param name="page">対象となるページを指定します。</param>
        /// <param name="targetLayer">対象となるレイヤーを指定します。</param>
        /// <param name="dataSet">アップロードするデータを指定します。</param>
        /// <param name="cancellationToken">任意の CancellationToken を指定します。</param>
        /// <param name="uploadProgress">任意の IProgress を指定します。</param>
        /// <returns>何も返却しません。</returns>
        public async Task PushDocumentAttachmentLayerAsync(long documentId, int page, DocumentAttachmentLayerType targetLayer, IInkObjectDataSet dataSet, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> uploadProgress)
        {
            // The layer is first written into the local package, which returns the file. That same
            // file is then uploaded. If the upload throws, the local add has already happened.
            var package = await this.ResourcesContext.TryGetDocumentPackageAsync(this.Session.CurrentClient, cancellationToken, documentId);
            var file = await package.AddDocumentAttachmentLayerAsync(documentId, page, targetLayer, dataSet);
            await this.ResourcesContext.PutDocumentAttachmentLayerAsync(this.Session.CurrentClient, cancellationToken, uploadProgress, file, documentId, page, targetLayer);
        }

        /// <summary>
        /// サーバからサムネイル描画に必要なアノテーションの情報を取得します。
        /// </summary>
        /// <param name="drawnGadget">ドキュメント添付ガジェット情報。</param>
        /// <param name="documentId">対象となるドキュメントID。</param>
        /// <param name="page">対象となるページ。</param>
        /// <param name="layerType">対象となるレイヤー。</param>
        /// <param name="cancellationToken">CancellationToken.</param>
        /// <param name="downloadProgress">進捗情報。</param>
        /// <returns>アノテーションの情報を返却します。対象のアノテーション情報がない場合は null を返却します。</returns>
        async Task<IInkObjectDataSet> TryGetLatestDocumentDrawnLayerDataSetForThumbnailAsync(DrawnGadget drawnGadget, long documentId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // Uses the same source choice as TryGetFullsetDocumentAttachmentLayerAsync, keyed by
            // the gadget's IsImmutable flag, but the result is returned raw with no empty check.
            return drawnGadget.IsImmutable ? await TryGetImmutableFullsetDocumentAttachmentLayerAsync(documentId, page, layerType, cancellationToken, downloadProgress)
                : await this.ResourcesContext.TryGetDocumentAttachmentLayerAsync(this.Session.CurrentClient, cancellationToken, documentId, page, layerType, downloadProgress);
        }

        /// <summary>
        /// 指定したドキュメントスナップショットに添付されたアノテーションを取得します。
        /// </summary>
        /// <param name="documentId">対象となるドキュメントIDを指定します。</param>
        /// <param name="snapshotId">対象となるスナップショットIDを指定します。</param>
        /// <param name="page">対象となるページを指定します。</param>
        /// <param name="layerType">取得するレイヤーの種類を指定します。</param>
        /// <param name="cancellationToken">任意の CancellationToken を指定します。</param>
        /// <param name="progress">任意の IProgress を指定します。</param>
        /// <returns>InkObjectDataSetを返却します。アノテーションが無い場合は空のデータを返却します。</returns>
        public async Task<IInkObjectDataSet> TryGetDocumentAttachmentLayerSnapshotAsync(long documentId, long snapshotId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            // The snapshot id picks that snapshot's layer on the server. Read or parse failures
            // become null in TryDeserializeInkObjectDataSetAsync before the empty check below
            // runs.
            var file = await this.ResourcesContext.TryGetDocumentAttachmentLayerSnapshotAsync(this.Session.CurrentClient, cancellationToken, progress, documentId, snapshotId, page, layerType);
            var dataSet = await this.TryDeserializeInkObjectDataSetAsync(file, cancellationToken);
            return dataSet.IsInkObjectDataSetEmpty() ? InkObjectDataSet.EmptyDataSet() : dataSet;
        }

        /// <summary>
        /// 予約されたドキュメントのアノテーションサムネイルの更新を実行し続けます。
        /// </summary>
        /// <remarks>
        /// ネットが無い状態などで失敗した場合は、再度実行されます。
        /// </remarks>
        /// <param name="cancellationToken">任意の CancellationToken を指定します。</param>
        /// <returns>何も返却しません。</returns>
        async Task RunDocumentThumbnailUpdaterAsync(CancellationToken cancellationToken)
        {
            // Runs until cancellation surfaces from an update call or from Task.Delay. A failure
            // of one update is logged and does not end the loop, so pending entries keep being
            // retried on every pass.
            var repository = this.Session.LocalSettingRepository;
            while (true)
            {
                // The entity list is read and ordered again on each pass, so entries added between
                // passes are picked up. Entries are handled in ascending UpdateId order.
                var updates = repository.UpdateDocumentAnnotationsThumbnailEntities.OrderBy(e => e.UpdateId);
                foreach (var update in updates)
                {
                    // An entry that has not been executed gets one update attempt per pass.
                    // Success marks it executed, while a failure leaves it pending for the next
                    // pass.
                    if (!update.Executed)
                    {
                        try
                        {
                            await this.UpdateDocumentAnnotationThumbnailAsync(update.DocumentId, update.Page, cancellationToken, null);
                            // Executed is set only after the update returned, so an entry whose
                            // update threw stays pending.
                            update.Executed = true;
                        }
                        catch (OperationCanceledException)
                        {
                            // Cancellation is rethrown so it leaves the loop. Without this catch,
                            // the general handler below would log it as an error and keep looping.
                            throw;
                        }
                        catch (Exception ex)
                        {
                            // Network and server failures end here. They are logged and the entry
                            // stays pending, so it is retried on the next pass.
                            this.Session.Logger.ErrorWrite(ex);
                        }
                        // continue skips the cache-age check for this entry in the current pass,
                        // so a newly executed entry is considered for cache expiry only from the
                        // next pass on.
                        continue;
                    }

                    // Executed entries whose LastSynced is at least one day old trigger a cache
                    // purge by that day. For example, a LastSynced 25 hours ago qualifies and one
                    // 23 hours ago does not. Entries with no LastSynced are skipped.
                    if ((update.LastSynced.HasValue == true) && (update.LastSynced.Value.AddDays(1) <= DateTime.UtcNow))
                    {
                        await this.CacheContext.RemoveByCachedDayAsync(update.LastSynced.Value); // 自動キャッシュを 1 日保持する。
                        // LastSynced is set again for this document and page after the purge. That
                        // new value decides when the entry next qualifies for expiry.
                        repository.SetUpdateDocumentAnnotationsThumbnailEntityLastSynced(update.DocumentId, update.Page);
                    }
                }

                // The delay takes the token, so cancellation during the wait ends the loop at once
                // rather than after another pass.
                await Task.Delay(512, cancellationToken); // 512 ms だけ待機する。
            }
        }

        /// <summary>
        /// 指定したドキュメントのサムネイルの最新更新情報の取得を依頼します。
        /// </summary>
        /// <param name="documentId">ドキュメントのサーバ上でのIDを指定します。</param>
        /// <param name="page">ドキュメントのページを指定します。</param>
        /// <param name="cancellationToken">任意の CancellationToken を指定します。</param>
        /// <returns>何も返却しません。</returns>
        public async Task ReserveUpdateDocumentThumbnailAsync(long documentId, int page, CancellationToken cancellationToken)
        {
            // The request is recorded and written to local settings before the cache is touched,
            // so it is persisted first.
            var repository = this.Session.LocalSettingRepository;
            repository.SetUpdateDocumentThumbnailEntity(documentId, page);
            await this.Session.LocalSettingRepository.WriteAsync();
            // The cache conditions name only the document id, so cached entries for every page of
            // the document are removed, not only those of the given page.
            await this.CacheContext.RemoveByResourcesIdAsync(new CacheResourcesIdConditions(documentId));
        }

        /// <summary>
        /// 指定したドキュメントのアノテーションの更新を依頼します。
        /// </summary>
        /// <remarks>
        /// ネットが無い状態などで実行した場合は、再起動時に再度実行されます。
        /// </remarks>
        /// <param name="documentId">アノテーションの更新を依頼するドキュメントのサーバ上でのIDを指定します。</param>
        /// <param name="page">アノテーションの更新を依頼するドキュメントのページを指定します。</param>
        /// <param name="cancellationToken">任意の CancellationToken を指定します。</param>
        /// <returns>何も返却しません。</returns>
        public async Task ReserveUpdateDocumentAnnotationThumbnailAsync(long documentId, int page, CancellationToken cancellationToken)
        {
            var repository = this.Session.LocalSettingRepository;
            // Follows the same order as ReserveUpdateDocumentThumbnailAsync: the entity is
            // recorded and written to local settings, then every cache entry for the document id
            // is removed. RunDocumentThumbnailUpdaterAsync reads the annotation thumbnail entities
            // from this repository on each pass.
            repository.SetUpdateDocumentAnnotationsThumbnailEntity(documentId, page);
            await this.Session.LocalSettingRepository.WriteAsync();
            await this.CacheContext.RemoveByResourcesIdAsync(new CacheResourcesIdConditions(documentId));
        }

        /// <summary>
        /// 指定したデータセットを送信する為に、チケットを登録します。
        /// </summary>
        /// <param name="ticket">チケット情報を指定します。</param>
        void PushTicket(ITicket ticket)
        {
            // EnsureOnline runs before the enqueue, so if it throws, the ticket is neither queued
            // nor announced.
            _networkStatusMonitor.EnsureOnline();
            // Tickets are kept per TicketType, and each type is dequeued by the loop that
            // RunPublishersAsync starts for it.
            _publishQueue.Enqueue(ticket.TicketType, ticket);
            // The count is read after the enqueue, so the QueueChanged event reports a length that
            // includes this ticket.
            _backgroundTaskEvent.Publish(new PublishTaskEventData(ticket.TicketType, _publishQueue.GetCount(ticket.TicketType), UploadState.QueueChanged));
        }

        /// <summary>
        /// 指定したカードを共有先に配布する為に、チケットを登録します。
        /// </summary>
        /// <param name="remoteCourseId">カードが共有されるコースのサーバIDを指定します。</param>
        /// <param name="cards">カード集合の情報を指定します。</param>
        public void DistributeCards(long remoteCourseId, IEnumerable<ICard> cards)
        {
            // The cards are turned into a CardClip when this method is called. The upload itself
            // happens later on the distribute loop in UploadDistributeItemAsync.
            var cardClip = CreateDocumentData(cards);
            var ticket = new DistributeTicket(remoteCourseId, cardClip);
            this.PushTicket(ticket);
        }

        /// <summary>
        /// 指定したカードをサーバに保存し、その後共有ユーザに通知を送る為に、チケットを登録します。
        /// </summary>
        /// <param name="remoteCourseId">カードが共有されるコースのサーバIDを指定します。</param>
        /// <param name="cards">カード集合の情報を指定します。</param>
        /// <param name="sendTo">カードを共有する対象となるユーザのコレクションを指定します。</param>
        public void ShareCards(long remoteCourseId, IEnumerable<ICard> cards, IEnumerable<RemoteUser> sendTo)
        {
            var cardClip = CreateDocumentData(cards);
            // The users are sent as a JSON number array string. For example, users with ids 12 and
            // 34 become [12,34], and an empty sendTo gives [].
            var jsonUsers = new JsonArray();

            foreach (var user in sendTo)
            {
                var jsonUser = JsonValue.CreateNumberValue(user.Id);
                jsonUsers.Add(jsonUser);
            }

            // The serialized array fills the recipient slot of the ShareTicket;
            // ShareTicket.RemoteUsers later supplies the recipients to CreateSharesAsync in
            // UploadShareItemAsync.
            var ticket = new ShareTicket(remoteCourseId, cardClip, jsonUsers.Stringify());
            this.PushTicket(ticket);
        }

        /// <summary>
        /// 指定したカードを全ユーザ対象に共有する為に、チケットを登録します。
        /// </summary>
        /// <param name="remoteCourseId">カードが共有されるコースのサーバIDを指定します。</param>
        /// <param name="cards">カード集合の情報を指定します。</param>
        public void ShareCardsWithAll(long remoteCourseId, IEnumerable<ICard> cards)
        {
            var cardClip = CreateDocumentData(cards);
            // The literal all takes the place of the JSON user array that ShareCards builds, in
            // the same ShareTicket constructor.
            var ticket = new ShareTicket(remoteCourseId, cardClip, "all");
            this.PushTicket(ticket);
        }

        /// <summary>
        /// 指定したカードをサーバに提出する為に、チケットを登録します。
        /// </summary>
        /// <param name="remoteCourseId">カードが共有されるコースのサーバIDを指定します。</param>
        /// <param name="cards">カード集合の情報を指定します。</param>
        public void SubmitCards(long remoteCourseId, IEnumerable<ICard> cards)
        {
            var cardClip = CreateDocumentData(cards);
            // This SubmitTicket is built without a submission tag. SubmitCardsToSelected uses the
            // constructor that also takes one.
            var ticket = new SubmitTicket(remoteCourseId, cardClip);
            this.PushTicket(ticket);
        }

        /// <summary>
        /// 指定したカードをサーバ上の提出用スロットに提出する為に、チケットを登録します。
        /// </summary>
        /// <param name="remoteCourseId">カードが共有されるコースのサーバIDを指定します。</param>
        /// <param name="submissionTag">カードが提出するスロットのサブミッションタグを指定します。</param>
        /// <param name="cards">カード集合の情報を指定します。</param>
        public void SubmitCardsToSelected(long remoteCourseId, SubmissionTag submissionTag, IEnumerable<ICard> cards)
        {
            var cardClip = CreateDocumentData(cards);
            // The tag travels inside the ticket. UploadSubmitItemAsync itself only reads the
            // course id and the clip from it.
            var ticket = new SubmitTicket(remoteCourseId, submissionTag, cardClip);
            this.PushTicket(ticket);
        }

        /// <summary>
        /// 指定したカードをサーバ上の教材箱スロットにアップロードする為に、チケットを登録します。
        /// </summary>
        /// <param name="remoteCourseId">カードが共有されるコースのサーバIDを指定します。</param>
        /// <param name="name">カードの名称を指定します。</param>
        /// <param name="cards">カード集合の情報を指定します。</param>
        /// <param name="destination">アップロード先を指定します。</param>
        public void UploadCardsToMaterialBox(long remoteCourseId, string name, IEnumerable<ICard> cards, string destination)
        {
            var cardClip = CreateDocumentData(cards);
            // name and destination are stored on the ticket as given. ImmediateShareCardsAsync
            // builds a PostMaterialTicket with a null destination only to update labels, without
            // queuing it.
            var ticket = new PostMaterialTicket(remoteCourseId, name, cardClip, destination);
            this.PushTicket(ticket);
        }

        /// <summary>
        /// 指定したチケットの集合を実行する公開処理ループを作成、開始します。
        /// </summary>
        /// <typeparam name="TTicket">処理を行うチケットの型を指定します。</typeparam>
        /// <param name="ticketType">調査を行うチケットの種類を指定します。</param>
        /// <param name="uploadFunc">チケットのアップロード処理を指定します。</param>
        /// <param name="cancellationToken">任意の CancellationToken を指定します。</param>
        /// <returns>キャンセルされるまで終わらない Task を返却します。</returns>
        Task RunPublisherAsync<TTicket>(TicketType ticketType, Func<TTicket, CancellationToken, IProgress<UploadProgressInfo>, Task> uploadFunc, CancellationToken cancellationToken)
            where TTicket : class, ITicket
        {
            // The loop runs inside Task.Run and never returns normally. It ends only when an
            // exception escapes the per-ticket handlers, such as the cancellation check at the
            // top, BeginDequeue, or a handler that itself throws.
            return Task.Run(async () =>
            {
                // The event field is read once into a local, which the progress callback and every
                // catch handler share for the lifetime of this loop.
                var backgroundTaskEvent = this._backgroundTaskEvent;
                try
                {
                    while (true)
                    {
                        // Checked before each dequeue, so a cancelled loop stops without taking
                        // another ticket.
                        cancellationToken.ThrowIfCancellationRequested();
                        // The using scope covers one attempt. SetCompleted is called only after a
                        // successful upload and in the RetryTicketException case, so every other
                        // outcome disposes the context without completing it.
                        using (var context = _publishQueue.BeginDequeue(ticketType, cancellationToken))
                        {
                            try
                            {
                                // The as cast yields null if the dequeued ticket is not a TTicket,
                                // and that null is passed to uploadFunc.
                                var ticket = context.Value as TTicket;
                                // Each progress report is relayed as a PublishTaskEventData
                                // carrying the queue count at that moment. The Progress instance
                                // is created inside Task.Run with no synchronization context, so
                                // its callbacks run on the thread pool.
                                await uploadFunc(ticket, cancellationToken, new Progress<UploadProgressInfo>(progressInfo =>
                                {
                                    backgroundTaskEvent.Publish(new PublishTaskEventData(ticketType, _publishQueue.GetCount(ticketType), progressInfo.UploadState, progressInfo.Progress));
                                }));
                                // Cancellation that arrives during the upload is checked again
                                // before SetCompleted. The exception thrown here lands in the
                                // general catch below, which reports Failed, and the check at the
                                // top of the next pass then ends the loop as Canceled.
                                cancellationToken.ThrowIfCancellationRequested();
                                context.SetCompleted();
                            }
                            catch (CommandExecuteException ex)
                            {
                                // This exception is only logged, with no event. In this file it
                                // comes from a failed tile preparation or from a distribute course
                                // that never synchronizes, and the ticket's context is disposed
                                // without completion.
                                this.Session.Logger.WarningWrite(ex);
                            }
                            catch (DownloadCancelException ex)
                            {
                                // A download cancellation counts as a cancelled upload for
                                // listeners, but the loop itself goes on to the next dequeue.
                                this.Session.Logger.WarningWrite(ex);
                                backgroundTaskEvent.Publish(new PublishTaskEventData(ticketType, _publishQueue.GetCount(ticketType), UploadState.Canceled));
                            }
                            catch (SynchronizationLostException ex)
                            {
                                // Lost synchronization is reported as OutOfSync, and the loop goes
                                // on without completing the ticket.
                                this.Session.Logger.WarningWrite(ex);
                                backgroundTaskEvent.Publish(new PublishTaskEventData(ticketType, _publishQueue.GetCount(ticketType), UploadState.OutOfSync));
                            }
                            catch (LockTicketException ex)
                            {
                                this.Session.Logger.WarningWrite(ex);   // ロックの解除を待つには時間がかかるので何もせず次へ
                            }
                            catch (LockTimeoutTicketException ex)
                            {
                                this.Session.Logger.WarningWrite(ex);   // ロック取得タイムアウトが発生した場合、スキップする
                            }
                            catch (RetryTicketException ex)
                            {
                                // The ticket is completed before the follow-up call, then
                                // PushLatestDocumentSnapshotIdTicketIfNecessaryAsync receives the
                                // exception's DocumentId. If that call throws, the exception is
                                // outside the inner handlers and ends this loop.
                                this.Session.Logger.WarningWrite(ex);
                                context.SetCompleted();
                                await this.PushLatestDocumentSnapshotIdTicketIfNecessaryAsync(ex.DocumentId);  // 最新のスナップショットを確認
                            }
                            catch (Exception ex)
                            {
                                // Anything not caught above is logged as an error and reported as
                                // Failed, after which the loop continues with the next dequeue. An
                                // OperationCanceledException raised inside the upload also ends up
                                // here.
                                this.Session.Logger.ErrorWrite(ex);
                                backgroundTaskEvent.Publish(new PublishTaskEventData(ticketType, _publishQueue.GetCount(ticketType), UploadState.Failed));
                            }
                        }
                    }
                }
                catch (OperationCanceledException ex)
                {
                    // Cancellation is reported once as Canceled and rethrown, so the task returned
                    // to RunPublishersAsync does not complete normally.
                    this.Session.Logger.WarningWrite(ex);
                    backgroundTaskEvent.Publish(new PublishTaskEventData(ticketType, _publishQueue.GetCount(ticketType), UploadState.Canceled));
                    throw;
                }
            }, cancellationToken);
        }

        /// <summary>
        /// 準備済みのチケットの種類ごとに公開処理ループを作成し、サムネイル更新処理と共に開始します。
        /// </summary>
        /// <param name="cancellationToken">任意の CancellationToken を指定します。</param>
        /// <returns>全ての処理が終わるまで終わらない Task を返却します。</returns>
        Task RunPublishersAsync(CancellationToken cancellationToken)
        {
            // A loop starts only for ticket types the queue reports as prepared, while the
            // thumbnail updater always runs. Each prepared type gets its own concurrent loop, so
            // tickets of different types are processed in parallel.
            var tasks = new List<Task>();

            if (_publishQueue.IsPrepared(TicketType.Share))
            {
                // The worker for each type is paired with its ticket type here, and
                // RunPublisherAsync casts dequeued tickets to the given generic type before
                // calling it.
                var shareTask = this.RunPublisherAsync<ShareTicket>(TicketType.Share, UploadShareItemAsync, cancellationToken);
                tasks.Add(shareTask);
            }

            if (_publishQueue.IsPrepared(TicketType.Submit))
            {
                var submitTask = this.RunPublisherAsync<SubmitTicket>(TicketType.Submit, UploadSubmitItemAsync, cancellationToken);
                tasks.Add(submitTask);
            }

            if (_publishQueue.IsPrepared(TicketType.Distribute))
            {
                var distributeTask = this.RunPublisherAsync<DistributeTicket>(TicketType.Distribute, UploadDistributeItemAsync, cancellationToken);
                tasks.Add(distributeTask);
            }

            if (_publishQueue.IsPrepared(TicketType.PostMaterial))
            {
                var postMaterialTask = this.RunPublisherAsync<PostMaterialTicket>(TicketType.PostMaterial, UploadMaterialItemAsync, cancellationToken);
                tasks.Add(postMaterialTask);
            }

            // The updater starts after the publisher loops. None of these loops returns normally,
            // so the task from WhenAll completes only when every loop has ended through
            // cancellation or a fault.
            var thumbnailUpdaterTask = RunDocumentThumbnailUpdaterAsync(cancellationToken);
            tasks.Add(thumbnailUpdaterTask);

            return Task.WhenAll(tasks);
        }

        /// <summary>
        /// アノテーションパッケージの情報がアップロードできる場合は、新しい情報を返却します。
        /// </summary>
        /// <param name="document">対象となるドキュメント情報を指定します。</param>
        /// <param name="cancellationToken">任意の CancellationToken を指定します。</param>
        /// <returns>アップロードできる場合はアノテーションパッケージの情報、失敗している場合は null を返却します。</returns>
        async Task<AnnotationLayerUploadPackage> CreateAnnotationUploadPackage(CardClip document, CancellationToken cancellationToken)
        {
            // Builds the upload input for the document and page of the clip's primary drawn
            // gadget. A document whose keeping-landscape state comes back false is skipped with a
            // logged null, and the caller must handle that null.
            var logger = this.Session.Logger;
            var remoteRepository = this.Session.RemoteRepository;
            var remoteCardRelationRepository = this.Session.RemoteCardRelationRepository;
            var documentId = document.PrimaryDrawnGadget.DocumentId;
            var page = document.PrimaryDrawnGadget.Page;

            var landscapeState = await this.Session.AccessCatalog.GetDocumentKeepingLandscapeStateAsync(documentId);
            if (landscapeState == false)
            {
                logger.VerboseWrite($"アノテーションタイルの保存に失敗しました。: documentId={documentId}");
                return null;
            }

            // When the method reaches the remote calls, writeEntries holds exactly one annotation
            // entry: either the extracted annotation or, when extraction gives null, an empty
            // annotation file.
            var writeEntries = new List<DocumentUploadWriteEntry>();

            // アノテーションタイルの生成と保存
            var annotationFileDeclaration = await this.ResourcesContext.TryExtractAnnotationAsync(documentId, page);
            if (annotationFileDeclaration != null)
            {
                writeEntries.Add(DocumentUploadWriteEntry.Annotation((annotationFileDeclaration.FileStreamGetter, annotationFileDeclaration.FileDescriptor, annotationFileDeclaration.FileDirectory)));
            }
            else
            {
                // 空のアノテーションファイルの生成と保存
                var emptyAnnotationFileDeclaration = await this.ResourcesContext.TryCreateEmptyAnnotationAsync(documentId, page);
                // If neither an annotation nor an empty file can be produced, the
                // CommandExecuteException ends the method before any remote card is added.
                if (emptyAnnotationFileDeclaration == null)
                {
                    // アノテーションタイルの生成か空のアノテーションファイルの生成に失敗
                    throw new CommandExecuteException($"アノテーションタイルの生成" + $"か空のアノテーションファイルの生成に失敗しました。 : documentId={documentId}");
                }

                writeEntries.Add(DocumentUploadWriteEntry.Annotation((emptyAnnotationFileDeclaration.FileStreamGetter, emptyAnnotationFileDeclaration.FileDescriptor, emptyAnnotationFileDeclaration.FileDirectory)));
            }

            // The remote card and its relation are created only after the annotation entry exists,
            // so a failure above leaves no new remote records. The package carries both alongside
            // the entries.
            var remoteCard = await remoteRepository.AddRemoteCardAsync(this.Session.CurrentClient, document);
            var remoteCardRelation = await remoteCardRelationRepository.AddRemoteCardRelationAsync(this.Session.CurrentClient, document, remoteCard);
            return new AnnotationLayerUploadPackage(documentId, writeEntries.ToArray(), remoteCard, remoteCardRelation);
        }

        /// <summary>
        /// 指定したカードを即時にアップロードし、共有ユーザに通知を送ります。
        /// </summary>
        /// <remarks>
        /// 不正なドキュメント情報である場合は例外が発生します。リカバリ方法はありません。
        /// </remarks>
        /// <param name="remoteCourseId">カードが共有されるコースのサーバIDを指定します。</param>
        /// <param name="cardClip">カード集合の情報を指定します。</param>
        /// <param name="sendTo">カードを共有する対象となるユーザのコレクションを指定します。</param>
        /// <param name="cancellationToken">任意の CancellationToken を指定します。</param>
        /// <param name="progress">任意の IProgress を指定します。</param>
        /// <returns>何も返却しません。</returns>
        public async Task ImmediateShareCardsAsync(long remoteCourseId, CardClip cardClip, IEnumerable<RemoteUser> sendTo, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress)
        {
            // Uploads every document of the clip inline, without the queue. Each document gets
            // tile preparation, a tile upload, thumbnails, a full document upload, remote card
            // records and a share. Unlike UploadShareItemAsync, there is no synchronization wait
            // and no check of the server insert reason.
            var logger = this.Session.Logger;
            var remoteRepository = this.Session.RemoteRepository;
            var remoteCardRelationRepository = this.Session.RemoteCardRelationRepository;

            // Documents are handled one after another. A document's failure of a type that is not
            // retried stops the whole call, so later documents are not processed.
            foreach (var document in cardClip.Documents)
            {
                // The while loop repeats one document until its whole sequence completes. The
                // exception types caught below restart it from the lock and tile preparation, so
                // steps already done before the failure, uploads included, run again.
                while (true)
                {
                    try
                    {
                        try
                        {
                            // ExclusiveWrite lock here, the same as the queued publishers take
                            // on the same document.
                            using (await this.ResourcesContext.LockDocumentAsync(this.Session.CurrentClient, document.PrimaryDrawnGadget.DocumentId, DocumentLockState.ExclusiveWrite, cancellationToken, progress, null, null))
                            {
                                // ドキュメントタイルアップロードに必要なファイルを作成
                                var prepared = await this.Session.AccessCatalog.TryCreateDocumentTileUploadAsync(document.PrimaryDrawnGadget.DocumentId, document.Width, document.Height, document.Background.HasPucture);
                                // A false result means the tile upload files could not be
                                // prepared. The CommandExecuteException is not one of the retried
                                // types, so it ends the whole call.
                                if (prepared == false)
                                {
                                    logger.WarningWrite($"ドキュメントタイルのアップロードに失敗しました。 : documentId={document.PrimaryDrawnGadget.DocumentId}");
                                    throw new CommandExecuteException($"ドキュメントタイルのアップロードに失敗しました。 : documentId={document.PrimaryDrawnGadget.DocumentId}");
                                }

                                var documentSource = await this.ResourcesContext.TryGetDocumentSourceAsync(document.PrimaryDrawnGadget.DocumentId);
                                // The package lookup uses CancellationToken.None, so the caller's
                                // token cannot cut it short. Its InsertReason is normalized before
                                // it shapes the upload packages.
                                var reason = (await this.ResourcesContext.TryGetDocumentPackageAsync(this.Session.CurrentClient, CancellationToken.None, document.PrimaryDrawnGadget.DocumentId)).InsertReason;
                                var relationalProductionInfo = this.RelationalDocumentsWithDocumentSource(documentSource, remoteCourseId);
                                // The upload packages combine the document source's relational
                                // information for this course with the normalized insert reason,
                                // and the request built next carries them with the label subject
                                // and the course id.
                                var documentUploadPackages = await this.ResourcesContext.PrepareDocumentUploadPackages(document.PrimaryDrawnGadget.DocumentId, relationalProductionInfo, Document.NormalizeInsertReason(reason));
                                var request = new DocumentUploadRequest(document.Label.Captions.Subject, documentUploadPackages, remoteCourseId);
                                // ドキュメントタイルアップロード
                                var tileResponse = await this.ServerContext.UploadContentTileAsync(this.Session.CurrentClient, document.PrimaryDrawnGadget.DocumentId, this.ResourcesContext.DocumentThumbnailTileFilesGetters(document.PrimaryDrawnGadget.DocumentId), cancellationToken, progress);
                                // AfterContentTileUploadedAsync runs twice per document: here with
                                // the gadget's document id after the tile upload, and again below
                                // with the new server id after the document upload.
                                await AfterContentTileUploadedAsync(remoteCourseId, document.PrimaryDrawnGadget.DocumentId);
                                // ドキュメントサムネイル作成
                                var documentTileInfo = await this.Session.AccessCatalog.TryCreateDocumentBroaderTileAsync(document.PrimaryDrawnGadget.DocumentId);
                                // Thumbnails are built from the broader tile's data set at the
                                // card's width and height, then sent to the server as one array of
                                // requests.
                                var thumbnailInfos = await this.CreateDocumentThumbnailInfos(documentTileInfo.TileDataSet, document.PrimaryDrawnGadget.DocumentId, document.Width, document.Height);
                                // ドキュメントサムネイルアップロード
                                await this.ServerContext.SendDocumentThumbnailsAsync(this.Session.CurrentClient, thumbnailInfos.Select(info => info.Request).ToArray(), cancellationToken, progress);
                                // warning: アノテーションタイルの生成は、ドキュメントタイルのアップロード時に 10~30 秒かかる。
                                var filesGetter = await this.Session.AccessCatalog.GainAnnotationFileStreamGetterAsync(document.PrimaryDrawnGadget.DocumentId, document.PrimaryDrawnGadget.Page);
                                // ドキュメントアップロード
                                var result = await this.ServerContext.UploadContentTileAndUploadDocumentAsync(this.Session.CurrentClient, request, filesGetter, cancellationToken, progress);
                                // From here on the new server document id drives the rest: the
                                // second tile hook, the snapshot refresh, the broadcast, saving,
                                // the label and the relations.
                                await AfterContentTileUploadedAsync(remoteCourseId, result.NewServerDocumentId);
                                // NOTE: アップロードを確定させる前に、ドキュメントスナップショットの生成を確定させるため、ここで投入する。
                                await RequestImmediateRefreshDocumentSnapshotThumbnailAsync(result.NewServerDocumentId, document.PrimaryDrawnGadget.Page);
                                // The broadcast comes after the snapshot refresh request and
                                // before FinishDocumentSavingAsync, so saving is marked finished
                                // only after both have run.
                                await this.BroadcastAfterUploadDocumentAsync(result.NewServerDocumentId);
                                // アップロードを確定
                                await this.ResourcesContext.FinishDocumentSavingAsync(result.NewServerDocumentId, result.NewServerDocumentSnapshotId, document.Width, document.Height, document.Background.HasPucture);
                                // 学習資源ラベルアップロード
                                await this.UpdateDocumentLabelAsync(new PostMaterialTicket(remoteCourseId, document.Label.Captions.Subject, cardClip, null), result.NewServerDocumentId, result.NewServerDocumentSnapshotId, cancellationToken, progress);
                                // The remote card is looked up or imported through the node for
                                // the gadget's document id. The relation built from it is later
                                // replaced by one for the clip's first card before sharing.
                                var remoteCardNode = this.Session.Status.RemoteCardNodes.GetAndAdd(this.Session.CurrentClient, document.PrimaryDrawnGadget.DocumentId);
                                var remoteCard = await remoteCardNode.GetOrImportRemoteCardAsync(this.Session.CurrentClient, document.PrimaryDrawnGadget.DocumentId, document.Label.Captions.Subject, remoteCardNode, remoteCardRelationRepository, remoteRepository);
                                var remoteCardRelation = await remoteCardRelationRepository.AddRemoteCardRelationAsync(this.Session.CurrentClient, document, remoteCard);
                                // Documents/{web_id} -(コピー)-> Cards/{uuid}
                                var documentRelation = new DocumentRelation(result.NewServerDocumentId, remoteCardRelation.Id, cardClip.AssetModifiedAt);
                                // The document relation links the new server document to the card
                                // relation and stores the clip's AssetModifiedAt. The queued
                                // workers use each document's own AssetModifiedAt instead.
                                await remoteCardRelationRepository.AddOrUpdateDocumentRelationAsync(this.Session.CurrentClient, documentRelation);
                                // 生成したドキュメント情報を出力
                                document.PrimaryDrawnGadget.PushDocument(result.NewServerDocumentId, result.NewServerDocumentSnapshotId);
                                {
                                    // The editor is created for this course and client, and the
                                    // share response is used only for the video thumbnail path
                                    // below.
                                    var editor = CreateCardEditor(remoteCourseId, this.Session.CurrentClient);
                                    var response = await ShareCardClipWithoutThrowAsync(remoteCourseId, cardClip, editor, null, cancellationToken, progress);
                                    // The relation for the clip's first card replaces the earlier
                                    // one. That replacement is what the export and
                                    // CreateSharesAsync receive.
                                    remoteCardRelation = await remoteCardRelationRepository.AddRemoteCardRelationAsync(this.Session.CurrentClient, cardClip.FirstCard, remoteCard);
                                    remoteCard = await remoteRepository.ExportOrIgnoreRemoteCardAsync(this.Session.CurrentClient, cardClip.FirstCard, remoteCardRelation, document.PrimaryDrawnGadget.FileName);
                                    // The export receives the gadget's document id together with
                                    // the new server document id, snapshot id and relation id.
                                    await this.ResourcesContext.ExportDocumentResourceAsync(document.PrimaryDrawnGadget.DocumentId, result.NewServerDocumentId, result.NewServerDocumentSnapshotId, remoteCardRelation.Id);

                                    // The remote path and relation id are read from the response
                                    // only when the editor asks for thumbnail generation. A video
                                    // thumbnail is then generated and uploaded for that path.
                                    if (editor.RequireThumbnailGeneration)
                                    {
                                        var path = response.PathProvider.GetRemotePath(remoteCourseId);
                                        var relationId = response.PathProvider.GetRelationId(remoteCourseId);
                                        await this.GenerateAndUploadVideoThumbnailAsync(this.Session.CurrentClient, path, relationId, cancellationToken, progress);
                                    }
                                }
                                // 共有
                                await this.CreateSharesAsync(remoteCourseId, remoteCardRelation, sendTo, document.UpdatedAt, cancellationToken, progress);
                            }
                        }
                        catch (LalaCurlException ex)
                        {
                            // A curl transport error restarts the same document after a warning.
                            // The continue applies to the retry while loop, not to the foreach.
                            logger.WarningWrite(ex);
                            continue;
                        }
                        catch (Faye.JsonConversionException ex)
                        {
                            logger.WarningWrite(ex);
                            // NOTE: サーバから想定しない応答が返信されたケース。loiloserver/okapiがcurlerrorで落ちてるときに、応答できなくなる。リトライで解決することもあるし、保守もあり得る。
                            continue;
                        }
                        // Reached only when the whole sequence inside the lock finished, lock
                        // release included. break leaves the retry loop and moves on to the
                        // recent-entry step for this document.
                        break;
                    }
                    catch (ConflictException ex)
                    {
                        // Conflicts, unavailable exclusive access and missing document tiles are
                        // caught outside the inner try, but they too restart the document, with no
                        // delay between attempts.
                        logger.WarningWrite(ex);
                        continue;
                    }
                    catch (UnavailableExclusiveAccessException ex)
                    {
                        logger.WarningWrite(ex);
                        continue;
                    }
                    catch (DocumentTileNotFoundException ex)
                    {
                        logger.WarningWrite(ex);
                        continue;
                    }
                }
                // AddRecentAllEntryAsync は新しいドキュメント単位で十分。
                await this.AddRecentAllEntryAsync(document.PrimaryDrawnGadget.DocumentId);
            }
        }

        /// <summary>
        /// チケットで指定した情報を共有ユーザに通知を送る処理を実行します。
        /// </summary>
        /// <remarks>
        /// このメソッドに渡す情報は、あらかじめサーバへアップロード済みである必要があります。
        /// また、不正なドキュメント情報である場合は例外が発生します。リカバリ方法はありません。
        /// </remarks>
        /// <param name="ticket">チケットの情報を指定します。</param>
        /// <param name="cancellationToken">任意の CancellationToken を指定します。</param>
        /// <param name="progress">任意の IProgress を指定します。</param>
        /// <returns>何も返却しません。</returns>
        async Task UploadShareItemAsync(ShareTicket ticket, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress)
        {
            // Worker for Share tickets on the publisher loop. For each document it waits for
            // course synchronization, registers the remote card, uploads the document only when
            // its server insert reason is Unknown, and then shares the clip with the ticket's
            // users. Failures of the retried types restart that document.
            var logger = this.Session.Logger;
            var remoteRepository = this.Session.RemoteRepository;
            var remoteCardRelationRepository = this.Session.RemoteCardRelationRepository;

            foreach (var document in ticket.CardClip.Documents)
            {
                while (true)
                {
                    try
                    {
                        try
                        {
                            // Each document is handled under an ExclusiveWrite lock on its id, so
                            // the synchronization wait below also holds that lock.
                            using (await this.ResourcesContext.LockDocumentAsync(this.Session.CurrentClient, document.PrimaryDrawnGadget.DocumentId, DocumentLockState.ExclusiveWrite, cancellationToken, progress, null, null))
                            {
                                // Sync state is kept per course in the session status. When the
                                // course is not synchronized, up to 10 checks run 3 seconds apart,
                                // so a course that never syncs costs about 30 seconds of waiting.
                                var sync = this.Session.Status.Syncs.GetAndAdd(this.Session.CurrentClient, ticket.RemoteCourseId);
                                if (sync.Synchronized == false)
                                {
                                    for (var c = 0; c < 10; c++)
                                    {
                                        this.Session.Logger.WarningWrite($"{c}/10 同期結果をチェックしています。 : code={ticket.RemoteCourseId}");
                                        await sync.CheckSynchronizedAsync(this.Session.CurrentClient, cancellationToken);
                                        // Returning to true ends the checks early. For example, a
                                        // course that syncs on the third check waits only two
                                        // delays, about 6 seconds.
                                        if (sync.Synchronized == true)
                                        {
                                            break;
                                        }
                                        await Task.Delay(TimeSpan.FromSeconds(3.0), cancellationToken);
                                    }
                                    // Here an unsynchronized course only logs a warning and the
                                    // share goes on. The distribute worker throws in the same
                                    // situation.
                                    if (sync.Synchronized == false)
                                    {
                                        this.Session.Logger.WarningWrite($"カードを共有しました。しかし、{ticket.RemoteCourseId} のカード情報が同期していません。 : documentId={document.PrimaryDrawnGadget.DocumentId}");
                                    }
                                }
                                // The remote card is resolved for the gadget's document id before
                                // registration. RegisterNormalDocumentResourceAsync returns the
                                // card whose document source decides whether an upload is needed.
                                var remoteCardNode = this.Session.Status.RemoteCardNodes.GetAndAdd(this.Session.CurrentClient, document.PrimaryDrawnGadget.DocumentId);
                                var remoteCard = await remoteCardNode.GetOrImportRemoteCardAsync(this.Session.CurrentClient, document.PrimaryDrawnGadget.DocumentId, document.Label.Captions.Subject, remoteCardNode, remoteCardRelationRepository, remoteRepository);
                                var remoteCardRelation = await remoteCardRelationRepository.AddRemoteCardRelationAsync(this.Session.CurrentClient, document, remoteCard);
                                // NOTE: こちらはドキュメントへのラベル挿入まで完了している必要があります。
                                var remoteCard2 = await this.RegisterNormalDocumentResourceAsync(document.PrimaryDrawnGadget.DocumentId, remoteCardRelation.Id, remoteCard);
                                // GetValueOrDefault turns a missing insert reason into the enum's
                                // default value. When the reason is Unknown, the document is
                                // uploaded as a new server document; otherwise the existing one is
                                // reused.
                                if (remoteCard2.ResourcesGadget.Source.DocumentSource.ServerDocumentInsertReason.GetValueOrDefault() == DocumentInsertReason.Unknown)
                                {
                                    var documentSource = await this.ResourcesContext.TryGetDocumentSourceAsync(document.PrimaryDrawnGadget.DocumentId);
                                    var reason = (await this.ResourcesContext.TryGetDocumentPackageAsync(this.Session.CurrentClient, CancellationToken.None, document.PrimaryDrawnGadget.DocumentId)).InsertReason;
                                    var relationalProductionInfo = this.RelationalDocumentsWithDocumentSource(documentSource, ticket.RemoteCourseId);
                                    var documentUploadPackages = await this.ResourcesContext.PrepareDocumentUploadPackages(document.PrimaryDrawnGadget.DocumentId, relationalProductionInfo, Document.NormalizeInsertReason(reason));
                                    var request = new DocumentUploadRequest(document.Label.Captions.Subject, documentUploadPackages, ticket.RemoteCourseId);
                                    // This path uploads with AnnotationFilesGetters directly.
                                    // There is no separate content tile or thumbnail upload,
                                    // unlike the submit and immediate share paths.
                                    var result = await this.ServerContext.UploadContentTileAndUploadDocumentAsync(this.Session.CurrentClient, request, this.ResourcesContext.AnnotationFilesGetters(document.PrimaryDrawnGadget.DocumentId, document.PrimaryDrawnGadget.Page), cancellationToken, progress);
                                    // NOTE: アップロードを確定させる前に、ドキュメントスナップショットの生成を確定させるため、ここで投入する。
                                    await RequestImmediateRefreshDocumentSnapshotThumbnailAsync(result.NewServerDocumentId, document.PrimaryDrawnGadget.Page);
                                    await this.BroadcastAfterUploadDocumentAsync(result.NewServerDocumentId);
                                    // 完了フラグを立てる
                                    await this.ResourcesContext.FinishDocumentSavingAsync(result.NewServerDocumentId, result.NewServerDocumentSnapshotId, document.Width, document.Height, document.Background.HasPucture);
                                    // The label is updated with the new server ids only after
                                    // saving is finished. PushDocument then records those ids on
                                    // the gadget as the last step of this branch.
                                    await this.UpdateDocumentLabelAsync(ticket, result.NewServerDocumentId, result.NewServerDocumentSnapshotId, cancellationToken, progress);
                                    // Documents/{web_id} -(コピー)-> Cards/{uuid}
                                    var documentRelation = new DocumentRelation(result.NewServerDocumentId, remoteCardRelation.Id, document.AssetModifiedAt);
                                    // The relation uses this document's AssetModifiedAt, linking
                                    // the new server document to the card relation made above.
                                    await remoteCardRelationRepository.AddOrUpdateDocumentRelationAsync(this.Session.CurrentClient, documentRelation);
                                    document.PrimaryDrawnGadget.PushDocument(result.NewServerDocumentId, result.NewServerDocumentSnapshotId);
                                }
                                else
                                {
                                    // A document the server already has keeps its current ids. The
                                    // label is updated with the gadget's DocumentId and
                                    // DocumentSnapshotId, and no upload happens.
                                    await UpdateDocumentLabelAsync(ticket, document.PrimaryDrawnGadget.DocumentId, document.PrimaryDrawnGadget.DocumentSnapshotId, cancellationToken, progress);

                                    // Cards/{uuid} -(コピー)-> Documents/{web_id}
                                    var remoteAssetRelations = await remoteCardRelationRepository.ExtractRemoteAssetRelationsAsync(this.Session.CurrentClient, remoteCard.RemoteId);
                                    // Every remote asset relation of the card is removed one at a
                                    // time. A failure partway leaves the rest in place until the
                                    // retry restarts the document.
                                    foreach (var remoteAssetRelation in remoteAssetRelations)
                                    {
                                        await remoteCardRelationRepository.RemoveRemoteAssetRelationAsync(this.Session.CurrentClient, remoteAssetRelation.RelationId);
                                    }
                                }
                                // Both branches continue here: they share the clip, replace the
                                // card relation with one for the clip's first card, export the
                                // card and resource, and create shares dated by the clip's
                                // AssetModifiedAt.
                                var editor = CreateCardEditor(ticket.RemoteCourseId, this.Session.CurrentClient);
                                var response = await ShareCardClipWithoutThrowAsync(ticket.RemoteCourseId, ticket.CardClip, editor, null, cancellationToken, progress);
                                remoteCardRelation = await remoteCardRelationRepository.AddRemoteCardRelationAsync(this.Session.CurrentClient, ticket.CardClip.FirstCard, remoteCard);
                                remoteCard = await remoteRepository.ExportOrIgnoreRemoteCardAsync(this.Session.CurrentClient, ticket.CardClip.FirstCard, remoteCardRelation, document.PrimaryDrawnGadget.FileName);
                                // The first card's ids are read with null-conditional access, so a
                                // clip without a first card or primary gadget passes nulls for the
                                // server document and snapshot.
                                await this.ResourcesContext.ExportDocumentResourceAsync(document.PrimaryDrawnGadget.DocumentId, ticket.CardClip.FirstCard?.PrimaryDrawnGadget?.DocumentId, ticket.CardClip.FirstCard?.PrimaryDrawnGadget?.DocumentSnapshotId, remoteCardRelation.Id);

                                // Generation happens only when the editor asks for it, using the
                                // path and relation id the share response gives for this course.
                                if (editor.RequireThumbnailGeneration)
                                {
                                    var path = response.PathProvider.GetRemotePath(ticket.RemoteCourseId);
                                    var relationId = response.PathProvider.GetRelationId(ticket.RemoteCourseId);
                                    // サムネイル生成
                                    await this.GenerateAndUploadVideoThumbnailAsync(this.Session.CurrentClient, path, relationId, cancellationToken, progress);
                                }
                                // 共有
                                await this.CreateSharesAsync(ticket.RemoteCourseId, remoteCardRelation, ticket.RemoteUsers(), ticket.CardClip.AssetModifiedAt, cancellationToken, progress);
                            }
                        }
                        catch (LalaCurlException ex)
                        {
                            // Same retry rules as ImmediateShareCardsAsync. These two types and
                            // the three caught outside restart the document from the lock, while
                            // any other exception leaves the worker and reaches the publisher
                            // loop's handlers.
                            logger.WarningWrite(ex);
                            continue;
                        }
                        catch (Faye.JsonConversionException ex)
                        {
                            logger.WarningWrite(ex);
                            // NOTE: サーバから想定しない応答が返信されたケース。loiloserver/okapiがcurlerrorで落ちてるときに、応答できなくなる。リトライで解決することもあるし、保守もあり得る。
                            continue;
                        }
                        break;
                    }
                    catch (ConflictException ex)
                    {
                        logger.WarningWrite(ex);
                        continue;
                    }
                    catch (UnavailableExclusiveAccessException ex)
                    {
                        logger.WarningWrite(ex);
                        continue;
                    }
                    catch (DocumentTileNotFoundException ex)
                    {
                        logger.WarningWrite(ex);
                        continue;
                    }
                }
                // AddRecentAllEntryAsync は新しいドキュメント単位で十分。
                await this.AddRecentAllEntryAsync(document.PrimaryDrawnGadget.DocumentId);
            }
        }

        /// <summary>
        /// チケットで指定した情報を配布する処理を実行します。
        /// </summary>
        /// <remarks>
        /// このメソッドに渡す情報は、あらかじめサーバへアップロード済みである必要があります。
        /// また、不正なドキュメント情報である場合は例外が発生します。リカバリ方法はありません。
        /// </remarks>
        /// <param name="ticket">チケットの情報を指定します。</param>
        /// <param name="cancellationToken">任意の CancellationToken を指定します。</param>
        /// <param name="progress">任意の IProgress を指定します。</param>
        /// <returns>何も返却しません。</returns>
        async Task UploadDistributeItemAsync(DistributeTicket ticket, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress)
        {
            // Follows UploadShareItemAsync step by step with two differences. A course that does
            // not synchronize stops the ticket instead of only warning, and the last step creates
            // distributions for the course rather than shares to chosen users.
            var logger = this.Session.Logger;
            var remoteRepository = this.Session.RemoteRepository;
            var remoteCardRelationRepository = this.Session.RemoteCardRelationRepository;

            foreach (var document in ticket.CardClip.Documents)
            {
                while (true)
                {
                    try
                    {
                        try
                        {
                            // The ExclusiveWrite lock on the document is held for the whole
                            // synchronization wait, which can last minutes here.
                            using (await this.ResourcesContext.LockDocumentAsync(this.Session.CurrentClient, document.PrimaryDrawnGadget.DocumentId, DocumentLockState.ExclusiveWrite, cancellationToken, progress, null, null))
                            {
                                // Up to 60 checks run 3 seconds apart, so the worst case is about
                                // 180 seconds of waiting, compared with 10 checks in the share
                                // worker.
                                var sync = this.Session.Status.Syncs.GetAndAdd(this.Session.CurrentClient, ticket.RemoteCourseId);
                                if (sync.Synchronized == false)
                                {
                                    for (var c = 0; c < 60; c++)
                                    {
                                        this.Session.Logger.WarningWrite($"{c}/60 同期結果をチェックしています。 : code={ticket.RemoteCourseId}");
                                        await sync.CheckSynchronizedAsync(this.Session.CurrentClient, cancellationToken);
                                        if (sync.Synchronized == true)
                                        {
                                            break;
                                        }
                                        await Task.Delay(TimeSpan.FromSeconds(3.0), cancellationToken);
                                    }
                                    if (sync.Synchronized == false)
                                    {
                                        // The message starts with the current distribute queue
                                        // count, read twice, once for the log and once for the
                                        // exception.
                                        this.Session.Logger.WarningWrite($"{_publishQueue.GetCount(TicketType.Distribute)}。{ticket.RemoteCourseId} の同期チェックが通りません。配布をスキップします。 : documentId={document.PrimaryDrawnGadget.DocumentId}");
                                        // CommandExecuteException is not a retried type, so it
                                        // leaves this worker and skips the clip's remaining
                                        // documents. RunPublisherAsync then logs it as a warning
                                        // without completing the ticket.
                                        throw new CommandExecuteException($"{_publishQueue.GetCount(TicketType.Distribute)}。{ticket.RemoteCourseId} の同期チェックが通りません。配布をスキップします。 : documentId={document.PrimaryDrawnGadget.DocumentId}");
                                    }
                                }
                                var remoteCardNode = this.Session.Status.RemoteCardNodes.GetAndAdd(this.Session.CurrentClient, document.PrimaryDrawnGadget.DocumentId);
                                var remoteCard = await remoteCardNode.GetOrImportRemoteCardAsync(this.Session.CurrentClient, document.PrimaryDrawnGadget.DocumentId, document.Label.Captions.Subject, remoteCardNode, remoteCardRelationRepository, remoteRepository);
                                var remoteCardRelation = await remoteCardRelationRepository.AddRemoteCardRelationAsync(this.Session.CurrentClient, document, remoteCard);
                                // NOTE: こちらはドキュメントへのラベル挿入まで完了している必要があります。
                                var remoteCard2 = await this.RegisterNormalDocumentResourceAsync(document.PrimaryDrawnGadget.DocumentId, remoteCardRelation.Id, remoteCard);
                                // Same insert-reason test as the share worker. An Unknown reason
                                // leads to a new server document upload, and PushDocument records
                                // the new ids on the gadget.
                                if (remoteCard2.ResourcesGadget.Source.DocumentSource.ServerDocumentInsertReason.GetValueOrDefault() == DocumentInsertReason.Unknown)
                                {
                                    var documentSource = await this.ResourcesContext.TryGetDocumentSourceAsync(document.PrimaryDrawnGadget.DocumentId);
                                    var reason = (await this.ResourcesContext.TryGetDocumentPackageAsync(this.Session.CurrentClient, CancellationToken.None, document.PrimaryDrawnGadget.DocumentId)).InsertReason;
                                    var relationalProductionInfo = this.RelationalDocumentsWithDocumentSource(documentSource, ticket.RemoteCourseId);
                                    var documentUploadPackages = await this.ResourcesContext.PrepareDocumentUploadPackages(document.PrimaryDrawnGadget.DocumentId, relationalProductionInfo, Document.NormalizeInsertReason(reason));
                                    var request = new DocumentUploadRequest(document.Label.Captions.Subject, documentUploadPackages, ticket.RemoteCourseId);
                                    var result = await this.ServerContext.UploadContentTileAndUploadDocumentAsync(this.Session.CurrentClient, request, this.ResourcesContext.AnnotationFilesGetters(document.PrimaryDrawnGadget.DocumentId, document.PrimaryDrawnGadget.Page), cancellationToken, progress);
                                    // NOTE: アップロードを確定させる前に、ドキュメントスナップショットの生成を確定させるため、ここで投入する。
                                    await RequestImmediateRefreshDocumentSnapshotThumbnailAsync(result.NewServerDocumentId, document.PrimaryDrawnGadget.Page);
                                    await BroadcastAfterUploadDocumentAsync(result.NewServerDocumentId);
                                    // 完了フラグを立てる
                                    await this.ResourcesContext.FinishDocumentSavingAsync(result.NewServerDocumentId, result.NewServerDocumentSnapshotId, document.Width, document.Height, document.Background.HasPucture);
                                    await this.UpdateDocumentLabelAsync(ticket, result.NewServerDocumentId, result.NewServerDocumentSnapshotId, cancellationToken, progress);
                                    // Documents/{web_id} -(コピー)-> Cards/{uuid}
                                    var documentRelation = new DocumentRelation(result.NewServerDocumentId, remoteCardRelation.Id, document.AssetModifiedAt);
                                    await remoteCardRelationRepository.AddOrUpdateDocumentRelationAsync(this.Session.CurrentClient, documentRelation);
                                    document.PrimaryDrawnGadget.PushDocument(result.NewServerDocumentId, result.NewServerDocumentSnapshotId);
                                }
                                else
                                {
                                    // Logged at debug level on every pass through this branch,
                                    // including each retry of the same document.
                                    this.Session.Logger.DebugWrite($"共有でドキュメントを上げようとしているときは、serverInsertReason になる");
                                    await UpdateDocumentLabelAsync(ticket, document.PrimaryDrawnGadget.DocumentId, document.PrimaryDrawnGadget.DocumentSnapshotId, cancellationToken, progress);

                                    // Cards/{uuid} -(コピー)-> Documents/{web_id}
                                    var remoteAssetRelations = await remoteCardRelationRepository.ExtractRemoteAssetRelationsAsync(this.Session.CurrentClient, remoteCard.RemoteId);
                                    foreach (var remoteAssetRelation in remoteAssetRelations)
                                    {
                                        await remoteCardRelationRepository.RemoveRemoteAssetRelationAsync(this.Session.CurrentClient, remoteAssetRelation.RelationId);
                                    }
                                }
                                // From here the flow matches the share worker except for the final
                                // step, and the clip's first card supplies the relation and export
                                // ids.
                                var editor = CreateCardEditor(ticket.RemoteCourseId, this.Session.CurrentClient);
                                var response = await ShareCardClipWithoutThrowAsync(ticket.RemoteCourseId, ticket.CardClip, editor, null, cancellationToken, progress);
                                remoteCardRelation = await remoteCardRelationRepository.AddRemoteCardRelationAsync(this.Session.CurrentClient, ticket.CardClip.FirstCard, remoteCard);
                                remoteCard = await remoteRepository.ExportOrIgnoreRemoteCardAsync(this.Session.CurrentClient, ticket.CardClip.FirstCard, remoteCardRelation, document.PrimaryDrawnGadget.FileName);
                                // The null-conditional reads pass nulls when the clip has no first
                                // card or primary gadget, exactly as in the share worker.
                                await this.ResourcesContext.ExportDocumentResourceAsync(document.PrimaryDrawnGadget.DocumentId, ticket.CardClip.FirstCard?.PrimaryDrawnGadget?.DocumentId, ticket.CardClip.FirstCard?.PrimaryDrawnGadget?.DocumentSnapshotId, remoteCardRelation.Id);

                                if (editor.RequireThumbnailGeneration)
                                {
                                    var path = response.PathProvider.GetRemotePath(ticket.RemoteCourseId);
                                    var relationId = response.PathProvider.GetRelationId(ticket.RemoteCourseId);
                                    await this.GenerateAndUploadVideoThumbnailAsync(this.Session.CurrentClient, path, relationId, cancellationToken, progress);
                                }
                                // 配布
                                await this.CreateDistributionsAsync(ticket.RemoteCourseId, remoteCardRelation, ticket.CardClip.AssetModifiedAt, cancellationToken, progress);
                            }
                        }
                        catch (LalaCurlException ex)
                        {
                            // Transport and JSON errors retry the document from the lock, as in
                            // the other workers. Each retry also repeats the synchronization check
                            // if the course is still unsynchronized.
                            logger.WarningWrite(ex);
                            continue;
                        }
                        catch (Faye.JsonConversionException ex)
                        {
                            logger.WarningWrite(ex);
                            // NOTE: サーバから想定しない応答が返信されたケース。loiloserver/okapiがcurlerrorで落ちてるときに、応答できなくなる。リトライで解決することもあるし、保守もあり得る。
                            continue;
                        }
                        break;
                    }
                    catch (ConflictException ex)
                    {
                        logger.WarningWrite(ex);
                        continue;
                    }
                    catch (UnavailableExclusiveAccessException ex)
                    {
                        logger.WarningWrite(ex);
                        continue;
                    }
                    catch (DocumentTileNotFoundException ex)
                    {
                        logger.WarningWrite(ex);
                        continue;
                    }
                }
                // AddRecentAllEntryAsync は新しいドキュメント単位で十分。
                await this.AddRecentAllEntryAsync(document.PrimaryDrawnGadget.DocumentId);
            }
        }

        /// <summary>
        /// 指定したチケットに含まれるドキュメントをサーバに提出する処理を実行します。
        /// </summary>
        /// <remarks>
        /// 不正なドキュメント情報である場合は例外が発生します。リカバリ方法はありません。
        /// </remarks>
        /// <param name="ticket">チケットの情報を指定します。</param>
        /// <param name="cancellationToken">任意の CancellationToken を指定します。</param>
        /// <param name="progress">任意の IProgress を指定します。</param>
        /// <returns>何も返却しません。</returns>
        async Task UploadSubmitItemAsync(SubmitTicket ticket, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress)
        {
            // Worker for Submit tickets. For each document it always prepares and uploads tiles
            // and thumbnails, then uploads the document itself only if the package does not list
            // the ticket's course among its successful post destinations.
            var remoteCourseId = ticket.RemoteCourseId;
            var logger = this.Session.Logger;
            var remoteRepository = this.Session.RemoteRepository;
            var remoteCardRelationRepository = this.Session.RemoteCardRelationRepository;

            // Each document runs its own retry loop, and AddRecentAllEntryAsync follows only after
            // that document's sequence finished.
            foreach (var document in ticket.CardClip.Documents)
            {
                while (true)
                {
                    try
                    {
                        try
                        {
                            // Like the other workers, every document is processed under an
                            // ExclusiveWrite lock, covering the package check below as well.
                            using (await this.ResourcesContext.LockDocumentAsync(this.Session.CurrentClient, document.PrimaryDrawnGadget.DocumentId, DocumentLockState.ExclusiveWrite, cancellationToken, progress, null, null))
                            {
                                // ドキュメントタイルアップロードに必要なファイルを作成
                                var prepared = await this.Session.AccessCatalog.TryCreateDocumentTileUploadAsync(document.PrimaryDrawnGadget.DocumentId, document.Width, document.Height, document.Background.HasPucture);
                                // A false result means the tile upload files could not be
                                // prepared, and the CommandExecuteException ends this ticket on
                                // the publisher loop.
                                if (prepared == false)
                                {
                                    logger.WarningWrite($"ドキュメントタイルのアップロードに失敗しました。 : documentId={document.PrimaryDrawnGadget.DocumentId}");
                                    throw new CommandExecuteException($"ドキュメントタイルのアップロードに失敗しました。 : documentId={document.PrimaryDrawnGadget.DocumentId}");
                                }

                                var documentSource = await this.ResourcesContext.TryGetDocumentSourceAsync(document.PrimaryDrawnGadget.DocumentId);
                                // As in the other paths, this package lookup uses
                                // CancellationToken.None, and the insert reason is normalized
                                // before the packages are prepared.
                                var reason = (await this.ResourcesContext.TryGetDocumentPackageAsync(this.Session.CurrentClient, CancellationToken.None, document.PrimaryDrawnGadget.DocumentId)).InsertReason;
                                var relationalProductionInfo = this.RelationalDocumentsWithDocumentSource(documentSource, remoteCourseId);
                                var documentUploadPackages = await this.ResourcesContext.PrepareDocumentUploadPackages(document.PrimaryDrawnGadget.DocumentId, relationalProductionInfo, Document.NormalizeInsertReason(reason));
                                var request = new DocumentUploadRequest(document.Label.Captions.Subject, documentUploadPackages, remoteCourseId);

                                // ドキュメントタイルアップロード
                                var tileResponse = await this.ServerContext.UploadContentTileAsync(this.Session.CurrentClient, document.PrimaryDrawnGadget.DocumentId, this.ResourcesContext.DocumentThumbnailTileFilesGetters(document.PrimaryDrawnGadget.DocumentId), cancellationToken, progress);
                                // As in ImmediateShareCardsAsync, AfterContentTileUploadedAsync is
                                // called here with the gadget's id and again with the new server
                                // id after the document upload.
                                await AfterContentTileUploadedAsync(remoteCourseId, document.PrimaryDrawnGadget.DocumentId);

                                // ドキュメントサムネイル作成
                                var documentTileInfo = await this.Session.AccessCatalog.TryCreateDocumentBroaderTileAsync(document.PrimaryDrawnGadget.DocumentId);
                                // The thumbnail infos come from the broader tile's data set at the
                                // card's size, and only their Request parts are sent.
                                var thumbnailInfos = await this.CreateDocumentThumbnailInfos(documentTileInfo.TileDataSet, document.PrimaryDrawnGadget.DocumentId, document.Width, document.Height);
                                // ドキュメントサムネイルアップロード
                                await this.ServerContext.SendDocumentThumbnailsAsync(this.Session.CurrentClient, thumbnailInfos.Select(info => info.Request).ToArray(), cancellationToken, progress);

                                // The package lookup goes through RetryAsync with 100 ms and 16 as
                                // its arguments, and the returned package's
                                // PostSuccessfullyDestination decides the branch below.
                                var tryGetResource = await this.RetryAsync(async (cancellation) =>
                                {
                                    // The lambda uses the cancellation token RetryAsync hands in,
                                    // not the outer one, so each attempt follows the token
                                    // RetryAsync supplies.
                                    return await this.ResourcesContext.TryGetDocumentPackageAsync(this.Session.CurrentClient, cancellation, document.PrimaryDrawnGadget.DocumentId);
                                }, cancellationToken, TimeSpan.FromMilliseconds(100.0), 16);
                                // A package whose destinations already hold the ticket's course
                                // skips the annotation gain and document upload; it only finishes
                                // saving and relabels with the gadget's existing ids. Otherwise a
                                // new server document is uploaded and linked to the remote card.
                                if (tryGetResource.PostSuccessfullyDestination.Contains(ticket.RemoteCourseId) == false)
                                {
                                    // warning: アノテーションタイルの生成は、ドキュメントタイルのアップロード時に 10~30 秒かかる。
                                    var filesGetter = await this.Session.AccessCatalog.GainAnnotationFileStreamGetterAsync(document.PrimaryDrawnGadget.DocumentId, document.PrimaryDrawnGadget.Page);
                                    // ドキュメントアップロード
                                    var result = await this.ServerContext.UploadContentTileAndUploadDocumentAsync(this.Session.CurrentClient, request, filesGetter, cancellationToken, progress);
                                    // The new server id from the upload drives the tile hook, the
                                    // snapshot refresh, saving, the label and the relations that
                                    // follow.
                                    await AfterContentTileUploadedAsync(remoteCourseId, result.NewServerDocumentId);

                                    // 完了フラグを立てる
                                    await RequestImmediateRefreshDocumentSnapshotThumbnailAsync(result.NewServerDocumentId, document.PrimaryDrawnGadget.Page);
                                    // Saving is marked finished after the snapshot refresh
                                    // request, matching the order the share paths keep.
                                    await this.ResourcesContext.FinishDocumentSavingAsync(result.NewServerDocumentId, result.NewServerDocumentSnapshotId, document.Width, document.Height, document.Background.HasPucture);
                                    // The label gets the new server document and snapshot ids,
                                    // passing this SubmitTicket to UpdateDocumentLabelAsync.
                                    await this.UpdateDocumentLabelAsync(ticket, result.NewServerDocumentId, result.NewServerDocumentSnapshotId, cancellationToken, progress);
                                    // Documents/{web_id} -(コピー)-> Cards/{uuid}
                                    var remoteCardNode = this.Session.Status.RemoteCardNodes.GetAndAdd(this.Session.CurrentClient, document.PrimaryDrawnGadget.DocumentId);
                                    // The card is resolved through the node for the gadget's
                                    // document id, even though registration below uses the new
                                    // server id.
                                    var remoteCard = await remoteCardNode.GetOrImportRemoteCardAsync(this.Session.CurrentClient, document.PrimaryDrawnGadget.DocumentId, document.Label.Captions.Subject, remoteCardNode, remoteCardRelationRepository, remoteRepository);
                                    var remoteCardRelation = await remoteCardRelationRepository.AddRemoteCardRelationAsync(this.Session.CurrentClient, document, remoteCard);
                                    // Registration here receives the new server document id,
                                    // whereas the share and distribute workers pass the gadget's
                                    // DocumentId before deciding whether to upload.
                                    var remoteCard2 = await this.RegisterNormalDocumentResourceAsync(result.NewServerDocumentId, remoteCardRelation.Id, remoteCard);
                                    var documentRelation = new DocumentRelation(result.NewServerDocumentId, remoteCardRelation.Id, document.AssetModifiedAt);
                                    // The document relation links the new server document to this
                                    // card relation with the document's own AssetModifiedAt.
                                    await remoteCardRelationRepository.AddOrUpdateDocumentRelationAsync(this.Session.CurrentClient, documentRelation);
                                }
                                else
                                {
                                    // The already posted case uses the gadget's current ids for
                                    // both finishing and the label update, and does no remote card
                                    // or relation work.
                                    var primaryDrawnGadget = document.PrimaryDrawnGadget;
                                    await this.ResourcesContext.FinishDocumentSavingAsync(primaryDrawnGadget.DocumentId, primaryDrawnGadget.DocumentSnapshotId, document.Width, document.Height, document.Background.HasPucture);
                                    await this.UpdateDocumentLabelAsync(ticket, primaryDrawnGadget.DocumentId, primaryDrawnGadget.DocumentSnapshotId, cancellationToken, progress);
                                }
                            }
                        }
                        catch (LalaCurlException ex)
                        {
                            // Transport errors retry the document from the lock. Tiles and
                            // thumbnails are prepared and uploaded again on every retry, before
                            // the package check runs.
                            logger.WarningWrite(ex);
                            continue;
                        }
                        catch (Faye.JsonConversionException ex)
                        {
                            logger.WarningWrite(ex);
                            // NOTE: サーバから想定しない応答が返信されたケース。loiloserver/okapiがcurlerrorで落ちてるときに、応答できなくなる。リトライで解決することもあるし、保守もあり得る。
                            continue;
                        }
                        // Reached after the whole sequence and the lock release succeeded; break
                        // ends this document's retries.
                        break;
                    }
                    catch (ConflictException ex)
                    {
                        logger.WarningWrite(ex);
                        continue;
                    }
                    catch (UnavailableExclusiveAccessException ex)
                    {
                        logger.WarningWrite(ex);
                        continue;
                    }
                    catch (DocumentTileNotFoundException ex)
                    {
                        logger.WarningWrite(ex);
                        continue;
                    }
                }
                // AddRecentAllEntryAsync は新しいドキュメント単位で十分。
                await this.AddRecentAllEntryAsync(document.PrimaryDrawnGadget.DocumentId);
            }
        }
    }
}
