/*
 * Builds the stacked layer factories used to render a video card as a thumbnail, as a full-size
 * image, or as overlays for video playback, and makes copies of the card. Each layer method wraps
 * the caller's progress callback in one TransferProgress and passes it, with the cancellation
 * token, to every resource resolver call it awaits. Layers go in a fixed order. The base picture
 * comes first: a frame thumbnail, a video layer when printing, or a plain colour when
 * Content.VideoFile is null. Then come the drawn gadget layer, the title when TitleGadget is set,
 * and annotations when requested. GetVideoLayerFactoriesAsync leaves out the base picture, and the
 * thumbnail methods retry at Medium when a Small frame would need scaling up.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Models.Cards.Contents;
using QuataTix.Logic.Models.Cards.Imaging;
using QuataTix.Logic.Models.Thumbnails;
using QuataTix.Logic.Services.Sessions;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.FileProperties;

namespace QuataTix.Logic.Models.Cards
{
    /// <summary>
    /// Video カードを示す機能を提供します。
    /// </summary>
    public sealed class VideoCard : Card<VideoContent>
    {
        /// <summary>
        /// このカードの尺を加工作業中に変更することが許可されていないことを示す値を取得します。
        /// </summary>
        public override bool IsDurationFixed { get { return true; } }

        /// <summary>
        /// 新しい <c>VideoCard</c> インスタンスを初期化します。
        /// </summary>
        public VideoCard() { }

        /// <summary>
        /// 指定した固有識別値を持つ新しい <c>VideoCard</c> インスタンスを初期化します。
        /// </summary>
        /// <param name="id">このカードを識別するための固有値。</param>
        public VideoCard(Guid id) : base(id) { }



        /// <summary>
        /// 再利用識別値を新しい値に更新した現在のカードのコピーを返します。
        /// </summary>
        public override ICard ReId()
        {
            // Built with the parameterless constructor, unlike Clone, so this card's Id is not
            // handed to the copy; CopyTo then fills in the remaining state.
            var c = new VideoCard();
            CopyTo(c);
            return c;
        }

        /// <summary>
        /// 新しいオブジェクトにこのインスタンスと等しい値を複製します。
        /// </summary>
        public override ICard Clone()
        {
            // Passes this.Id to the constructor so the clone keeps the same identity, then CopyTo
            // carries over the rest of the card's values.
            var c = new VideoCard(this.Id);
            CopyTo(c);
            return c;
        }



        /// <summary>
        /// サムネイル生成情報の取得を非同期に行います。
        /// </summary>
        /// <param name="resourceLoader">リソースを読み込むためのクラス。</param>
        /// <param name="resourceResolver">リソースを解決するためのクラス。</param>
        /// <param name="thumbnailSize">希望するサムネイルサイズ。</param>
        /// <param name="withAnnotations">アノテーション インク ストロークが含まれていなければならない場合は <c>true</c>、それ以外の場合は <c>false</c>。</param>
        /// <param name="forPrinting">印刷様に書式化しなければならない場合は <c>true</c>、それ以外の場合は <c>false</c>。</param>
        /// <param name="cancellationToken">操作を取り消す通知を受け取る可能性のある取り消しトークン。</param>
        /// <param name="downloadProgress">リソースがダウンロードされた量についてのレポートに使用されるコールバック。</param>
        /// <returns>メソッドが正常に完了した場合はサムネイル描画レイヤのソース情報、失敗した場合は空の列挙体。</returns>
        public override async Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, ThumbnailSize thumbnailSize, bool withAnnotations, bool forPrinting, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // Layers are appended in a fixed order: base picture, drawn gadget layer, title, then
            // annotations.
            var layers = new List<IDXLayerFactory>();
            // One wrapper around the caller's callback is shared by every resolver call below, so
            // all downloads report through the same object.
            var transferProgress = new TransferProgress(downloadProgress);

            if (Content.VideoFile != null)
            {
                // When printing, a positive in-point selects a video layer built from the full
                // asset file at Content.InSeconds. An in-point of 0 or less falls through to the
                // still frame thumbnail, as does every non-printing request.
                if (forPrinting && Content.InSeconds > 0)
                {
                    var sourceFile = await resourceResolver.GetAssetFileAsync(Content.VideoFile.Asset, cancellationToken, transferProgress);
                    layers.Add(new DXVideoLayerFactory(sourceFile, Content.InSeconds));
                }
                else
                {
                    // Fetches the pre-rendered frame at Content.VideoFile.FrameIndex in the
                    // requested thumbnail size.
                    StorageFile sourceFile = await resourceResolver.GetAssetThumbnailFileAsync(Content.VideoFile.Asset, thumbnailSize, Content.VideoFile.FrameIndex, cancellationToken, transferProgress);
                    // Only Small thumbnails are checked. The file's image properties are read, and
                    // if IsScaleUpRequired reports the width and height as too small, the whole
                    // method starts again at Medium.
                    if (thumbnailSize == ThumbnailSize.Small)
                    {
                        var p = await sourceFile.Properties.GetImagePropertiesAsync();
                        if (ThumbnailSpecifications.IsScaleUpRequired(p.Width, p.Height))
                        {
                            // The retry drops this call's still-empty list and rebuilds every
                            // layer at Medium. The size check runs only for Small, so the
                            // recursion goes at most one level deep. The wrapper itself is passed
                            // as the progress argument, so the retry wraps it once more.
                            return await GetThumbnailLayerFactoriesAsync(resourceLoader, resourceResolver, ThumbnailSize.Medium, withAnnotations, forPrinting, cancellationToken, transferProgress);
                        }
                    }
                    // The frame image becomes the base layer over a transparent background colour.
                    layers.Add(new DXImageLayerFactory(sourceFile, Windows.UI.Colors.Transparent));
                }
            }
            else
            {
                // Without a video file the card still gets a base layer: a solid fill of
                // Content.Size in the invalid-card colour, beneath the overlays added next.
                layers.Add(new DXColorLayerFactory(Content.Size, ThumbnailSpecifications.InvalidCardBackgroundColor));
            }

            {
                // The braces scope renderedLayer so the annotation block can reuse the name. The
                // resolver may return null, and only a non-null result is added.
                var renderedLayer = await resourceResolver.TryGetDrawnThumbnailLayerFactoryAsync(thumbnailSize, DrawnGadget, this.DocumentPageTag, Models.Documents.DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, transferProgress);
                if (renderedLayer != null) layers.Add(renderedLayer);
            }
            if (TitleGadget != null)
            {
                // The title font family is read from the resource string
                // TitleGadgetFontFamilyName.
                layers.Add(new DXTitleLayerFactory(TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), true));
            }
            // Annotation strokes go last, and only when withAnnotations is true. They use the same
            // thumbnail size and page tag as the drawn layer, but with the AnnotationLayer
            // attachment type.
            if (withAnnotations)
            {
                var renderedLayer = await resourceResolver.TryGetDrawnThumbnailLayerFactoryAsync(thumbnailSize, AnnotationGadget, this.DocumentPageTag, Models.Documents.DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, transferProgress);
                if (renderedLayer != null) layers.Add(renderedLayer);
            }

            // The list holds from one layer (the base only) up to four.
            return layers;
        }

        /// <summary>
        /// サムネイル生成情報の取得を非同期に行います。(現在有効な手書き部品を除外)
        /// </summary>
        /// <param name="resourceLoader">リソースを読み込むためのクラス。</param>
        /// <param name="resourceResolver">リソースを解決するためのクラス。</param>
        /// <param name="thumbnailSize">希望するサムネイルサイズ。</param>
        /// <param name="replacementDrawnLayerFactory">リサイズ後に使用する現在有効な手書き部品。</param>
        /// <param name="cancellationToken">操作を取り消す通知を受け取る可能性のある取り消しトークン。</param>
        /// <param name="downloadProgress">リソースがダウンロードされた量についてのレポートに使用されるコールバック。</param>
        /// <returns>メソッドが正常に完了した場合はサムネイル描画レイヤのソース情報、失敗した場合は空の列挙体。</returns>
        public override async Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesReplaceDrawnWithoutAnnotationAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, ThumbnailSize thumbnailSize, IDXLayerFactory replacementDrawnLayerFactory, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // Follows the same layout as GetThumbnailLayerFactoriesAsync with two differences.
            // There is no printing branch, so the base is always a still thumbnail or the invalid
            // colour, and there is never an annotation layer.
            var layers = new List<IDXLayerFactory>();
            var transferProgress = new TransferProgress(downloadProgress);

            if (Content.VideoFile != null)
            {
                StorageFile sourceFile = await resourceResolver.GetAssetThumbnailFileAsync(Content.VideoFile.Asset, thumbnailSize, Content.VideoFile.FrameIndex, cancellationToken, transferProgress);
                if (thumbnailSize == ThumbnailSize.Small)
                {
                    var p = await sourceFile.Properties.GetImagePropertiesAsync();
                    if (ThumbnailSpecifications.IsScaleUpRequired(p.Width, p.Height))
                    {
                        // Retries at Medium with the same replacement layer. Medium skips this
                        // check, so there is at most one retry.
                        return await GetThumbnailLayerFactoriesReplaceDrawnWithoutAnnotationAsync(resourceLoader, resourceResolver, ThumbnailSize.Medium, replacementDrawnLayerFactory, cancellationToken, transferProgress);
                    }
                }
                layers.Add(new DXImageLayerFactory(sourceFile, Windows.UI.Colors.Transparent));
            }
            else
            {
                layers.Add(new DXColorLayerFactory(Content.Size, ThumbnailSpecifications.InvalidCardBackgroundColor));
            }
            // The caller's layer is added in place of the drawn gadget layer the resolver would
            // otherwise look up. It is added unconditionally, between the base and the title.
            layers.Add(replacementDrawnLayerFactory);

            if (TitleGadget != null)
            {
                layers.Add(new DXTitleLayerFactory(TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), true));
            }
            return layers;
        }

        /// <summary>
        /// 画像付き部品の描画レイヤ情報の取得を非同期に行います。
        /// </summary>
        /// <param name="resourceLoader">リソースを読み込むためのクラス。</param>
        /// <param name="resourceResolver">リソースを解決するためのクラス。</param>
        /// <param name="withAnnotations">アノテーション インク ストロークが含まれていなければならない場合は <c>true</c>、それ以外の場合は <c>false</c>。</param>
        /// <param name="forPrinting">印刷様に書式化しなければならない場合は <c>true</c>、それ以外の場合は <c>false</c>。</param>
        /// <param name="cancellationToken">操作を取り消す通知を受け取る可能性のある取り消しトークン。</param>
        /// <param name="downloadProgress">リソースがダウンロードされた量についてのレポートに使用されるコールバック。</param>
        /// <returns>メソッドが正常に完了した場合は描画レイヤのソース情報、失敗した場合は空の列挙体。</returns>
        public override async Task<IEnumerable<IDXLayerFactory>> GetImageLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations, bool forPrinting, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // This is the full-size counterpart of the thumbnail method. The drawn and annotation
            // layers are requested at Content.Size rather than at a ThumbnailSize, and there is no
            // Small-to-Medium fallback.
            var layers = new List<IDXLayerFactory>();
            var transferProgress = new TransferProgress(downloadProgress);

            if (Content.VideoFile != null)
            {
                // Unlike the thumbnail path, printing here uses the video layer for any
                // Content.InSeconds, including 0.
                if (forPrinting)
                {
                    var sourceFile = await resourceResolver.GetAssetFileAsync(Content.VideoFile.Asset, cancellationToken, transferProgress);
                    layers.Add(new DXVideoLayerFactory(sourceFile, Content.InSeconds));
                }
                else
                {
                    // Outside printing, the frame always comes from the Medium thumbnail, whatever
                    // size the layers are drawn at.
                    StorageFile sourceFile = await resourceResolver.GetAssetThumbnailFileAsync(Content.VideoFile.Asset, ThumbnailSize.Medium, Content.VideoFile.FrameIndex, cancellationToken, transferProgress);
                    layers.Add(new DXImageLayerFactory(sourceFile, Windows.UI.Colors.Transparent));
                }
            }
            else
            {
                layers.Add(new DXColorLayerFactory(Content.Size, ThumbnailSpecifications.InvalidCardBackgroundColor));
            }

            {
                // The drawn gadget layer is resolved at the card's own content size. A null result
                // means no layer is added.
                var renderedLayer = await resourceResolver.TryGetDrawnLayerFactoryAsync(Content.Size, DrawnGadget, this.DocumentPageTag, Models.Documents.DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, transferProgress);
                if (renderedLayer != null) layers.Add(renderedLayer);
            }
            if (TitleGadget != null)
            {
                layers.Add(new DXTitleLayerFactory(TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), true));
            }
            if (withAnnotations)
            {
                // The annotation layer is resolved at Content.Size with the AnnotationLayer type
                // and added only when the resolver returns one.
                var renderedLayer = await resourceResolver.TryGetDrawnLayerFactoryAsync(Content.Size, AnnotationGadget, this.DocumentPageTag, Models.Documents.DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, transferProgress);
                if (renderedLayer != null) layers.Add(renderedLayer);
            }

            return layers;
        }

        /// <summary>
        /// 動画付き部品の描画レイヤ情報の取得を非同期に行います。
        /// </summary>
        /// <param name="resourceLoader">リソースを読み込むためのクラス。</param>
        /// <param name="resourceResolver">リソースを解決するためのクラス。</param>
        /// <param name="withAnnotations">アノテーション インク ストロークが含まれていなければならない場合は <c>true</c>、それ以外の場合は <c>false</c>。</param>
        /// <param name="cancellationToken">操作を取り消す通知を受け取る可能性のある取り消しトークン。</param>
        /// <param name="downloadProgress">リソースがダウンロードされた量についてのレポートに使用されるコールバック。</param>
        /// <returns>メソッドが正常に完了した場合は描画レイヤのソース情報、失敗した場合は空の列挙体。</returns>
        public override async Task<IEnumerable<IDXLayerFactory>> GetVideoLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // Returns only overlay layers and never reads Content.VideoFile. The list is empty
            // when no drawn layer is found, TitleGadget is null and withAnnotations is false.
            var layers = new List<IDXLayerFactory>();
            var transferProgress = new TransferProgress(downloadProgress);

            {
                // Same drawn gadget lookup at Content.Size as in GetImageLayerFactoriesAsync, so
                // the overlay matches the full-size image layers.
                var renderedLayer = await resourceResolver.TryGetDrawnLayerFactoryAsync(Content.Size, DrawnGadget, this.DocumentPageTag, Models.Documents.DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, transferProgress);
                if (renderedLayer != null) layers.Add(renderedLayer);
            }
            if (TitleGadget != null)
            {
                layers.Add(new DXTitleLayerFactory(TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), true));
            }
            if (withAnnotations)
            {
                var renderedLayer = await resourceResolver.TryGetDrawnLayerFactoryAsync(Content.Size, AnnotationGadget, this.DocumentPageTag, Models.Documents.DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, transferProgress);
                if (renderedLayer != null) layers.Add(renderedLayer);
            }

            // At most three layers: drawn gadget, title and annotations, in that order.
            return layers;
        }
    }
}
