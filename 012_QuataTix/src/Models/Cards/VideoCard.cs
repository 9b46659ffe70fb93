/*
 * Builds, for a card whose content is a video, the ordered lists of layer factories used to
 * compose its thumbnail, its still image and its video output. Each image builder starts from one
 * base layer: a video layer made from the whole asset file and Content.InSeconds, a thumbnail
 * image of the asset at VideoFile.FrameIndex, or a solid color of Content.Size when there is no
 * video file. It then appends the extension drawing, the title and, on request, the annotation
 * layer, all fetched through the resource resolver with one TransferProgress wrapping the caller's
 * progress. The video builder skips the base layer and returns only those overlays. Copying goes
 * through the base class CopyTo and differs only in which identifier the new card is created with.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.UI;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Cards.Contents;
using QuataTix.Models.Cards.Imaging;
using QuataTix.Models.Documents;
using QuataTix.Models.Thumbnails;
using QuataTix.Services.Sessions;
using Prism.Windows.AppModel;

namespace QuataTix.Models.Cards
{
    /// <summary>
    /// 動画カードを表す項目を表現します。
    /// </summary>
    public sealed class VideoCard : Card<VideoContent>
    {
        /// <summary>
        /// 新しいインスタンスを初期化します。
        /// </summary>
        public VideoCard()
        {
        }

        /// <summary>
        /// 識別子を指定して新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="id">識別子。</param>
        public VideoCard(Guid id) : base(id)
        {
        }

        /// <summary>
        /// 常に真を返します。
        /// </summary>
        public override bool IsDurationFixed => true;

        /// <summary>
        /// カードのコピーを行い、カードの識別子だけ新しいカードを返します。
        /// </summary>
        /// <returns>新しいカード。</returns>
        public override ICard ReId()
        {
            // The copy is created without this card's Id, unlike Clone, which passes it to the
            // constructor; CopyTo then fills in the remaining values.
            var t = new VideoCard();
            this.CopyTo(t);
            return t;
        }

        /// <summary>
        /// カードの複製を行います。
        /// </summary>
        /// <remarks>
        /// 識別子を除く項目の値を同じにした新しいインスタンスを返します。
        /// </remarks>
        /// <returns>複製カード。</returns>
        public override ICard Clone()
        {
            // Passing this.Id gives the clone the same identifier as this card, and CopyTo then
            // copies the other values across.
            var t = new VideoCard(this.Id);
            this.CopyTo(t);
            return t;
        }

        /// <summary>
        /// サムネール レイヤー ファクトリを非同期に取得します。
        /// </summary>
        /// <param name="resourceLoader">リソース ローダ。</param>
        /// <param name="resourceResolver">リソース リゾルバ。</param>
        /// <param name="thumbnailSize">サムネールのサイズ。</param>
        /// <param name="withAnnotations">注釈を合成するか。</param>
        /// <param name="forPrinting">印刷用か。</param>
        /// <param name="cancellationToken">キャンセル トークン。</param>
        /// <param name="downloadProgress">ダウンロード進捗状況。</param>
        /// <returns>処理タスク。</returns>
        public override async Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, ThumbnailSize thumbnailSize, bool withAnnotations, bool forPrinting, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred>? downloadProgress)
        {
            // Factories are appended in a fixed order (base layer, extension drawing, title,
            // annotation), and the list order is the layer order the caller receives.
            var layerFactories = new List<IDXLayerFactory>();
            // One wrapper around the caller's progress is shared by every resolver call below, so
            // all downloads made by this call report through it.
            var transferProgress = new TransferProgress(downloadProgress);
            if (this.Content.VideoFile != null)
            {
                // The full asset file is used only when printing and the in-point is above zero;
                // for example, forPrinting true with InSeconds 0 takes the thumbnail branch, as
                // does every non-printing request.
                if (forPrinting && this.Content.InSeconds > 0)
                {
                    var file = await resourceResolver.GetAssetFileAsync(this.Content.VideoFile.Asset, cancellationToken, transferProgress);
                    layerFactories.Add(new DXVideoLayerFactory(file, this.Content.InSeconds));
                }
                else
                {
                    var file = await resourceResolver.GetAssetThumbnailFileAsync(this.Content.VideoFile.Asset, thumbnailSize, this.Content.VideoFile.FrameIndex, cancellationToken, transferProgress);
                    {
                        var thumbnailFile = file;
                        if (thumbnailSize == ThumbnailSize.Small)
                        {
                            // Only Small thumbnails are measured; the pixel width and height from
                            // the image properties decide whether IsScaleUpRequired asks for a
                            // bigger source.
                            var p = await thumbnailFile.Properties.GetImagePropertiesAsync();
                            if (ThumbnailSpecifications.IsScaleUpRequired(p.Width, p.Height))
                            {
                                // The retry with Medium cannot recurse again, because the Small
                                // check is skipped on that pass; the small file and the still
                                // empty list are dropped. The retry receives transferProgress as
                                // its progress, so it is wrapped once more.
                                thumbnailSize = ThumbnailSize.Medium;
                                return await GetThumbnailLayerFactoriesAsync(resourceLoader, resourceResolver, thumbnailSize, withAnnotations, forPrinting, cancellationToken, transferProgress);
                            }
                        }
                        // Transparent is passed as the color for the thumbnail image layer.
                        layerFactories.Add(new DXImageLayerFactory(thumbnailFile, Colors.Transparent));
                    }
                }
            }
            else
            {
                // Without a video file, the base layer is a solid color the size of the content,
                // so the list always has a base before any overlays are added.
                layerFactories.Add(new DXColorLayerFactory(this.Content.Size, ThumbnailSpecifications.InvalidCardBackgroundColor));
            }
            // The extension drawing is requested at the same thumbnailSize as the base layer; a
            // null result adds no layer.
            var drawnLayerFactory = await resourceResolver.TryGetDrawnThumbnailLayerFactoryAsync(thumbnailSize, this.DrawnGadget, this.DocumentPageTag, DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, transferProgress);
            if (drawnLayerFactory != null)
            {
                layerFactories.Add(drawnLayerFactory);
            }
            if (this.TitleGadget != null)
            {
                // The title layer takes its font family name from the resources under
                // TitleGadgetFontFamilyName.
                layerFactories.Add(new DXTitleLayerFactory(this.TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), true));
            }
            if (withAnnotations)
            {
                // The annotation drawing is looked up only when withAnnotations is set, at the
                // same size as the extension drawing, and a null result again adds nothing.
                var annotationLayerFactory = await resourceResolver.TryGetDrawnThumbnailLayerFactoryAsync(thumbnailSize, this.AnnotationGadget, this.DocumentPageTag, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, transferProgress);
                if (annotationLayerFactory != null)
                {
                    layerFactories.Add(annotationLayerFactory);
                }
            }
            return layerFactories;
        }
        /// <summary>
        /// Builds thumbnail layers as the non-printing path of GetThumbnailLayerFactoriesAsync
        /// does, but puts replacementDrawnLayerFactory where the resolved extension drawing would
        /// go and never adds an annotation layer.
        /// </summary>
        public override async Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesReplaceDrawnWithoutAnnotationAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, ThumbnailSize thumbnailSize, IDXLayerFactory replacementDrawnLayerFactory, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred>? downloadProgress)
        {
            var layerFactories = new List<IDXLayerFactory>();
            var transferProgress = new TransferProgress(downloadProgress);
            if (this.Content.VideoFile != null)
            {
                // There is no printing branch here, so when a video file exists, the base layer is
                // always a thumbnail image at FrameIndex.
                var file = await resourceResolver.GetAssetThumbnailFileAsync(this.Content.VideoFile.Asset, thumbnailSize, this.Content.VideoFile.FrameIndex, cancellationToken, transferProgress);
                {
                    var thumbnailFile = file;
                    if (thumbnailSize == ThumbnailSize.Small)
                    {
                        var p = await thumbnailFile.Properties.GetImagePropertiesAsync();
                        if (ThumbnailSpecifications.IsScaleUpRequired(p.Width, p.Height))
                        {
                            // The same Small-to-Medium retry as in
                            // GetThumbnailLayerFactoriesAsync, carrying the replacement factory
                            // into the second pass.
                            thumbnailSize = ThumbnailSize.Medium;
                            return await this.GetThumbnailLayerFactoriesReplaceDrawnWithoutAnnotationAsync(resourceLoader, resourceResolver, thumbnailSize, replacementDrawnLayerFactory, cancellationToken, transferProgress);
                        }
                    }
                    layerFactories.Add(new DXImageLayerFactory(thumbnailFile, Colors.Transparent));
                }
            }
            else
            {
                layerFactories.Add(new DXColorLayerFactory(this.Content.Size, ThumbnailSpecifications.InvalidCardBackgroundColor));
            }
            // The replacement is added without a null check, between the base layer and the title,
            // in place of the resolver's extension drawing.
            layerFactories.Add(replacementDrawnLayerFactory);
            if (this.TitleGadget != null)
            {
                layerFactories.Add(new DXTitleLayerFactory(this.TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), true));
            }
            return layerFactories;
        }

        /// <summary>
        /// 画像レイヤー ファクトリを非同期に取得します。
        /// </summary>
        /// <param name="resourceLoader">リソース ローダ。</param>
        /// <param name="resourceResolver">リソース リゾルバ。</param>
        /// <param name="withAnnotations">注釈を合成するか。</param>
        /// <param name="forPrinting">印刷用か。</param>
        /// <param name="cancellationToken">キャンセル トークン。</param>
        /// <param name="downloadProgress">ダウンロード進捗状況。</param>
        /// <returns>処理タスク。</returns>
        public override async Task<IEnumerable<IDXLayerFactory>> GetImageLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations, bool forPrinting, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred>? downloadProgress)
        {
            var layerFactories = new List<IDXLayerFactory>();
            var transferProgress = new TransferProgress(downloadProgress);
            // Same layer order as the thumbnail builder, but the overlays are sized to
            // Content.Size instead of a thumbnail size.
            if (this.Content.VideoFile != null)
            {
                // Unlike the thumbnail path, printing uses the full asset file whatever InSeconds
                // is, so an in-point of 0 is passed straight to DXVideoLayerFactory.
                if (forPrinting)
                {
                    var file = await resourceResolver.GetAssetFileAsync(this.Content.VideoFile.Asset, cancellationToken, transferProgress);
                    layerFactories.Add(new DXVideoLayerFactory(file, this.Content.InSeconds));
                }
                else
                {
                    // Non-printing images always use a Medium thumbnail, with no size measurement
                    // or retry.
                    var file = await resourceResolver.GetAssetThumbnailFileAsync(this.Content.VideoFile.Asset, ThumbnailSize.Medium, this.Content.VideoFile.FrameIndex, cancellationToken, transferProgress);
                    {
                        var thumbnailFile = file;
                        layerFactories.Add(new DXImageLayerFactory(thumbnailFile, Colors.Transparent));
                    }
                }
            }
            else
            {
                // A missing video file yields the same invalid-card color layer as in the
                // thumbnail builders.
                layerFactories.Add(new DXColorLayerFactory(this.Content.Size, ThumbnailSpecifications.InvalidCardBackgroundColor));
            }
            // TryGetDrawnLayerFactoryAsync takes the content size rather than a ThumbnailSize, so
            // the drawing matches the full image.
            var drawnLayerFactory = await resourceResolver.TryGetDrawnLayerFactoryAsync(this.Content.Size, this.DrawnGadget, this.DocumentPageTag, DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, transferProgress);
            if (drawnLayerFactory != null)
            {
                layerFactories.Add(drawnLayerFactory);
            }
            if (this.TitleGadget != null)
            {
                layerFactories.Add(new DXTitleLayerFactory(this.TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), true));
            }
            if (withAnnotations)
            {
                // The annotation drawing is added last and only on request, sized like the
                // extension drawing.
                var annotationLayerFactory = await resourceResolver.TryGetDrawnLayerFactoryAsync(this.Content.Size, this.AnnotationGadget, this.DocumentPageTag, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, transferProgress);
                if (annotationLayerFactory != null)
                {
                    layerFactories.Add(annotationLayerFactory);
                }
            }
            return layerFactories;
        }
        
        /// <summary>
        /// 動画内容のレイヤー ファクトリを非同期に取得します。
        /// </summary>
        /// <param name="resourceLoader">リソース ローダ。</param>
        /// <param name="resourceResolver">リソース リゾルバ。</param>
        /// <param name="withAnnotations">注釈を合成するか。</param>
        /// <param name="cancellationToken">キャンセル トークン。</param>
        /// <param name="downloadProgress">ダウンロード進捗状況。</param>
        /// <returns>処理タスク。</returns>
        public override async Task<IEnumerable<IDXLayerFactory>> GetVideoLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred>? downloadProgress)
        {
            // Only overlays are built here: no base layer for the video or for the invalid-card
            // color is added, so with no drawing, no title and no annotations the returned list is
            // empty.
            var layerFactories = new List<IDXLayerFactory>();
            var transferProgress = new TransferProgress(downloadProgress);
            // The extension drawing is sized to Content.Size, as in GetImageLayerFactoriesAsync,
            // and a null result adds no layer.
            var drawnLayerFactory = await resourceResolver.TryGetDrawnLayerFactoryAsync(this.Content.Size, this.DrawnGadget, this.DocumentPageTag, DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, transferProgress);
            if (drawnLayerFactory != null)
            {
                layerFactories.Add(drawnLayerFactory);
            }
            if (this.TitleGadget != null)
            {
                // The title uses the same resource font name as the other builders.
                layerFactories.Add(new DXTitleLayerFactory(this.TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), true));
            }
            if (withAnnotations)
            {
                // The annotation layer follows the title and is fetched only when withAnnotations
                // is set.
                var annotationLayerFactory = await resourceResolver.TryGetDrawnLayerFactoryAsync(this.Content.Size, this.AnnotationGadget, this.DocumentPageTag, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, transferProgress);
                if (annotationLayerFactory != null)
                {
                    layerFactories.Add(annotationLayerFactory);
                }
            }
            return layerFactories;
        }
    }
}
