/*
 * Represents a web-page card and builds the ordered list of drawing-layer factories used to render
 * it as a thumbnail, a preview, a full-size image or a video frame. Each layer method starts from
 * the same base layer. That base is an image of the content's snapshot asset, fetched through the
 * resource resolver, or, when no snapshot exists, a placeholder colour fill with an icon path.
 * Optional overlays follow: the drawn extension layer, the title and, where asked for,
 * annotations. Every method creates one TransferProgress around the caller's progress and hands it
 * to each asset fetch.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Cards.Contents;
using QuataTix.Models.Cards.Imaging;
using QuataTix.Models.Documents;
using QuataTix.Models.Thumbnails;
using QuataTix.Services.Sessions;
using DravoNia.UI.DX;
using Prism.Windows.AppModel;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.UI;

namespace QuataTix.Models.Cards
{
    /// <summary>
    /// Content, DrawnGadget, AnnotationGadget, TitleGadget and DocumentPageTag come from the Card
    /// base; this class only reads them and never assigns them.
    /// </summary>
    public sealed class WebPageCard : Card<WebPageContent>
    {
        // --------------------------------------------------------------------
        #region コンストラクタ
        public WebPageCard()
        {
            // Both constructors give a new card a 5-second duration. Because IsDurationFixed
            // returns false, this is only a starting value.
            DurationSeconds = 5.0;
        }
        
        public WebPageCard(Guid id)
            : base(id)
        {
            DurationSeconds = 5.0;
        }
        #endregion
        
        // --------------------------------------------------------------------
        public override bool IsDurationFixed
        {
            get { return false; }
        }

        public override ICard ReId()
        {
            // Unlike Clone, this passes no Id to the constructor, so the new card is not built
            // with this card's Id before CopyTo fills it from this one.
            var clone = new WebPageCard();
            CopyTo(clone);
            return clone;
        }

        public override ICard Clone()
        {
            // Passing Id to the constructor before CopyTo runs gives a duplicate built with the
            // same identity as this card.
            var clone = new WebPageCard(Id);
            CopyTo(clone);
            return clone;
        }

        // --------------------------------------------------------------------
        #region サムネイル
        // オリジナルレイヤー (互換形式)
        public override async Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesAsync(
            IResourceLoader resourceLoader, IResourceResolver resourceResolver, ThumbnailSize thumbnailSize,
            bool withAnnotations, bool forPrinting, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // Factories are appended bottom first: snapshot image or placeholder, then drawn
            // extension layer, title, and annotations.
            var layerFactories = new List<IDXLayerFactory>();

            // ダウンロードの進捗は、それぞれのアセットの進捗を合算する形で管理します
            var transferProgress = new TransferProgress(downloadProgress);

            // アセットがあれば画像を作る
            if (Content.SnapshotFile != null)
            {
                // Fetches a thumbnail-sized rendition of the snapshot asset at its stored frame
                // index, reporting downloads into transferProgress.
                var file = await resourceResolver.GetAssetThumbnailFileAsync(
                    Content.SnapshotFile.Asset, thumbnailSize, Content.SnapshotFile.FrameIndex, cancellationToken, transferProgress);

                // Only Small thumbnails are size-checked. If the file's pixel width and height
                // make IsScaleUpRequired true, the method restarts at Medium and discards this
                // partial list. The retry uses Medium, so it can never recurse a second time. It
                // is handed transferProgress as its progress sink.
                if (thumbnailSize == ThumbnailSize.Small)
                {
                    var properties = await file.Properties.GetImagePropertiesAsync();
                    if (ThumbnailSpecifications.IsScaleUpRequired(properties.Width, properties.Height))
                    {
                        // 解像度が足りない場合
                        // 高解像度ファイルのかわりに、レンダリングサムネイルを使用する
                        return await GetThumbnailLayerFactoriesAsync(
                            resourceLoader, resourceResolver, ThumbnailSize.Medium, withAnnotations,
                            forPrinting, cancellationToken, transferProgress);
                    }
                }
                layerFactories.Add(new DXImageLayerFactory(file, Colors.Transparent));
            }
            else
            {
                // ファイルがないとき
                // ・プレースホルダーの背景色と地球を並べる
                // ・レンダリングサムネイルがあれば地球の上に乗せる
                var icon = PlaceholderIcons.WebPage;
                // The colour fill is sized to Content.Size, so the placeholder covers the card's
                // full content area, and the icon path is drawn over it.
                layerFactories.Add(new DXColorLayerFactory(Content.Size, icon.BackgroundColor));
                layerFactories.Add(new DXPathLayerFactory(icon.IconPathMarkup, icon.IonPathLayout, icon.IconFillColor, icon.IconStrokeColor, icon.IconStrokeTchikness));
            }

            // レンダリングサムネイル
            {
                // The resolver may have no drawn extension layer for this page tag and size. A
                // null result is skipped, leaving the snapshot or placeholder uncovered.
                var renderingLayerFactory = await resourceResolver.TryGetDrawnThumbnailLayerFactoryAsync(thumbnailSize, DrawnGadget, DocumentPageTag, DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, transferProgress);
                if (renderingLayerFactory != null)
                {
                    layerFactories.Add(renderingLayerFactory);
                }
            }

            // タイトル
            if (TitleGadget != null)
            {
                // The title goes above the drawn layer and below annotations. Its font family name
                // is read from resources on every call.
                layerFactories.Add(new DXTitleLayerFactory(TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), true));
            }

            // アノテーション
            if (withAnnotations)
            {
                // Annotations are added last so they sit above every other layer. When
                // withAnnotations is false, no annotation fetch or download happens.
                var annotationLayerFactory = await resourceResolver.TryGetDrawnThumbnailLayerFactoryAsync(thumbnailSize, AnnotationGadget, DocumentPageTag, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, transferProgress);
                if (annotationLayerFactory != null)
                {
                    layerFactories.Add(annotationLayerFactory);
                }
            }

            return layerFactories;
        }

        // プレビュー表示時などの使用
        public override async Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesReplaceDrawnWithoutAnnotationAsync(
            IResourceLoader resourceLoader, IResourceResolver resourceResolver, ThumbnailSize thumbnailSize,
            IDXLayerFactory replacementDrawnLayerFactory, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            var layerFactories = new List<IDXLayerFactory>();

            // ダウンロードの進捗は、それぞれのアセットの進捗を合算する形で管理します
            var transferProgress = new TransferProgress(downloadProgress);

            // アセットがあれば画像を作る
            if (Content.SnapshotFile != null)
            {
                var file = await resourceResolver.GetAssetThumbnailFileAsync(
                    Content.SnapshotFile.Asset, thumbnailSize, Content.SnapshotFile.FrameIndex, cancellationToken, transferProgress);

                // Same Small-to-Medium fallback as the thumbnail method. It recurses into this
                // method, so the caller's replacement layer is carried into the retry.
                if (thumbnailSize == ThumbnailSize.Small)
                {
                    var properties = await file.Properties.GetImagePropertiesAsync();
                    if (ThumbnailSpecifications.IsScaleUpRequired(properties.Width, properties.Height))
                    {
                        // 解像度が足りない場合
                        // 高解像度ファイルのかわりに、レンダリングサムネイルを使用する
                        return await GetThumbnailLayerFactoriesReplaceDrawnWithoutAnnotationAsync(
                            resourceLoader, resourceResolver, ThumbnailSize.Medium, replacementDrawnLayerFactory, cancellationToken, transferProgress);
                    }
                }
                layerFactories.Add(new DXImageLayerFactory(file, Colors.Transparent));
            }
            else
            {
                // ファイルがないとき
                // ・プレースホルダーの背景色と地球を並べる
                var icon = PlaceholderIcons.WebPage;
                layerFactories.Add(new DXColorLayerFactory(Content.Size, icon.BackgroundColor));
                layerFactories.Add(new DXPathLayerFactory(icon.IconPathMarkup, icon.IonPathLayout, icon.IconFillColor, icon.IconStrokeColor, icon.IconStrokeTchikness));
            }

            // 保持中の置換用レンダリングサムネイル
            layerFactories.Add(replacementDrawnLayerFactory);

            // タイトル
            if (TitleGadget != null)
            {
                // By this point replacementDrawnLayerFactory has already been added where the
                // stored drawn layer would go, so the title still lands above the substituted
                // drawing. This method never adds an annotation layer.
                layerFactories.Add(new DXTitleLayerFactory(TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), true));
            }

            return layerFactories;
        }
        #endregion


        // --------------------------------------------------------------------
        #region 描画用レイヤー
        // 最終描画用
        public override async Task<IEnumerable<IDXLayerFactory>> GetImageLayerFactoriesAsync(
            IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations,
            bool forPrinting, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            var layerFactories = new List<IDXLayerFactory>();

            // ダウンロードの進捗は、それぞれのアセットの進捗を合算する形で管理します
            var transferProgress = new TransferProgress(downloadProgress);

            // アセットがあれば画像を作る
            if (Content.SnapshotFile != null)
            {
                // Final rendering fetches the full asset file instead of a thumbnail, so there is
                // no resolution check or Medium fallback here.
                var file = await resourceResolver.GetAssetFileAsync(
                    Content.SnapshotFile.Asset, cancellationToken, transferProgress);

                layerFactories.Add(new DXImageLayerFactory(file, Colors.Transparent));
            }
            else
            {
                // ファイルがないとき
                // ・プレースホルダーの背景色と地球を並べる
                var icon = PlaceholderIcons.WebPage;
                // Same placeholder as the thumbnail paths: a fill the size of the content with the
                // icon path on top.
                layerFactories.Add(new DXColorLayerFactory(Content.Size, icon.BackgroundColor));
                layerFactories.Add(new DXPathLayerFactory(icon.IconPathMarkup, icon.IonPathLayout, icon.IconFillColor, icon.IconStrokeColor, icon.IconStrokeTchikness));
            }

            // レンダリング
            {
                // The drawn extension layer is requested at Content.Size rather than at a
                // thumbnail size. It is skipped when the resolver returns null.
                var layerFactory = await resourceResolver.TryGetDrawnLayerFactoryAsync(Content.Size, DrawnGadget, DocumentPageTag, DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, transferProgress);
                if (layerFactory != null)
                {
                    layerFactories.Add(layerFactory);
                }
            }

            // タイトル
            if (TitleGadget != null)
            {
                layerFactories.Add(new DXTitleLayerFactory(TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), true));
            }

            // アノテーション
            if (withAnnotations)
            {
                // The annotation layer is also sized to Content.Size, and it is appended after the
                // title.
                var layerFactory = await resourceResolver.TryGetDrawnLayerFactoryAsync(Content.Size, AnnotationGadget, DocumentPageTag, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, transferProgress);
                if (layerFactory != null)
                {
                    layerFactories.Add(layerFactory);
                }
            }

            return layerFactories;
        }

        // 再生用
        public override async Task<IEnumerable<IDXLayerFactory>> GetVideoLayerFactoriesAsync(
            IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations,
            CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // Video playback reuses the still-image layers with forPrinting set to true. This card
            // adds no layers of its own for video.
            return await GetImageLayerFactoriesAsync(resourceLoader, resourceResolver, withAnnotations, true, cancellationToken, downloadProgress);
        }
        #endregion
    }
}
