/*
 * Builds the ordered layer-factory stacks that render a map card as a thumbnail, a full image or a
 * video frame; each card copy keeps or replaces its id. Every builder first picks a base: the map
 * placeholder icon when the content is empty or has no snapshot file, otherwise the snapshot
 * image. It then stacks the drawn layer, the title and, when asked, the annotation layer on top. A
 * small thumbnail that needs scaling up is rebuilt from the medium size instead. Video output
 * reuses the full-image stack with printing enabled.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Threading;

using Prism.Windows.AppModel;

using Windows.UI;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.FileProperties;

using DravoNia.Foundation;
using DravoNia.UI;

using QuataTix.Services.Sessions;
using QuataTix.Models.Thumbnails;
using QuataTix.Models.Documents;
using QuataTix.Models.Cards.Contents;
using QuataTix.Models.Cards.Imaging;
using QuataTix.Models.Cards.Gadgets;
using DX = DravoNia.UI.DX;

namespace QuataTix.Models.Cards
{
    /// <summary>
    /// 地図カードを表します。
    /// </summary>
    public sealed class MapCard : Card<MapContent>
    {
        /// <summary>
        /// MapCard クラスの新しいインスタンスを生成します。
        /// </summary>
        public MapCard()
        {
            // 保持時間を設定します。
            this.DurationSeconds = 5;
        }
        /// <summary>
        /// MapCard クラスの新しいインスタンスを生成します。
        /// </summary>
        /// <param name="id">カードの ID 。</param>
        public MapCard(Guid id)
            : base(id)
        {
            // 保持時間を設定します。
            this.DurationSeconds = 5;
        }
        /// <summary>
        /// このカードの既定の表示時間を調整できない（常に既定の表示時間で固定される）場合は true を返します。
        /// </summary>
        public override bool IsDurationFixed
        {
            // Returning false lets the display time be adjusted; both constructors only seed the
            // default of 5 seconds.
            get { return false; }
        }

        /// <summary>
        /// 新しい ID をもつ、複製したインスタンスを返します。
        /// </summary>
        /// <returns>新しい ID をもち、このインスタンスと同じ値で初期化された、新しいインスタンス。</returns>
        public override ICard ReId()
        {
            // Uses the constructor without an id, so the copy does not receive this.Id; CopyTo
            // then fills in the remaining values.
            MapCard card = new MapCard();
            this.CopyTo(card);
            return card;
        }

        /// <summary>
        /// このインスタンスと同じ ID と値を持つ、複製したインスタンスを返します。
        /// </summary>
        /// <returns>このインスタンスと同じ ID と値をもち、このインスタンスの初期値で初期化された、新しいインスタンス。</returns>
        public override ICard Clone()
        {
            // Passing this.Id makes the copy share this card's id, unlike ReId.
            MapCard card = new MapCard(this.Id);
            this.CopyTo(card);
            return card;
        }

        /// <summary>
        /// すべてのレイヤーのファクトリーのリストを取得します。
        /// </summary>
        public override async Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, ThumbnailSize thumbnailSize, bool withAnnotations, bool forPrinting, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // The wrapper goes to every resolver call and to the medium-size retry, where it is
            // passed in as downloadProgress and wrapped once more.
            var transferProgress = new TransferProgress(downloadProgress);

            // Insertion order is the stacking order: base first, then drawn, title and
            // annotations, each drawn over the ones before.
            var layers = new List<IDXLayerFactory>();

            // Emptiness is tested before the snapshot, so empty content shows the placeholder even
            // if a snapshot file is set.
            if (this.Content.IsEmpty)
            {
                var icon = PlaceholderIcons.Map;
                // The solid background takes the content size, and the icon path added next is
                // drawn on top of it.
                layers.Add(new DXColorLayerFactory(this.Content.Size, icon.BackgroundColor));
                layers.Add(new DXPathLayerFactory(icon.IconPathMarkup, icon.IonPathLayout, icon.IconFillColor, icon.IconStrokeColor, icon.IconStrokeTchikness));
            }
            else if (this.Content.SnapshotFile != null)
            {
                // Fetches a thumbnail of the requested size for the snapshot asset at its frame
                // index, not the full asset.
                StorageFile file = await resourceResolver.GetAssetThumbnailFileAsync(this.Content.SnapshotFile.Asset, thumbnailSize, this.Content.SnapshotFile.FrameIndex, cancellationToken, transferProgress);
                // Only the small size is checked here, so medium and larger thumbnails are used as
                // returned.
                if (thumbnailSize == ThumbnailSize.Small)
                {
                    ImageProperties properties = await file.Properties.GetImagePropertiesAsync();
                    // If the small file's pixel size calls for scaling up, the whole stack is
                    // rebuilt at medium size and returned as is, so the small file is not used.
                    // The retry cannot loop, because medium never enters this branch.
                    if (ThumbnailSpecifications.IsScaleUpRequired(properties.Width, properties.Height))
                    {
                        IEnumerable<IDXLayerFactory> currentLayers = await this.GetThumbnailLayerFactoriesAsync(resourceLoader, resourceResolver, ThumbnailSize.Medium, withAnnotations, forPrinting, cancellationToken, transferProgress);
                        return currentLayers;
                    }
                }
                // A transparent background lets any uncovered area show through.
                layers.Add(new DXImageLayerFactory(file, Colors.Transparent));
                file = null;
            }
            else
            {
                // 地図の画像を作成する便宜上のアセットがないため、プレースホルダのカード画像を用います。
                var icon = PlaceholderIcons.Map;
                // A non-empty map with no snapshot file gets the same placeholder as empty
                // content.
                layers.Add(new DXColorLayerFactory(this.Content.Size, icon.BackgroundColor));
                layers.Add(new DXPathLayerFactory(icon.IconPathMarkup, icon.IonPathLayout, icon.IconFillColor, icon.IconStrokeColor, icon.IconStrokeTchikness));
            }

            // 描画のレイヤを追加します。
            IDXLayerFactory drawnLayerFactory = await resourceResolver.TryGetDrawnThumbnailLayerFactoryAsync(thumbnailSize, this.DrawnGadget, this.DocumentPageTag, DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, transferProgress);
            // A null result means there is no drawn layer for this size and page tag, so nothing
            // is added.
            if (drawnLayerFactory != null)
            {
                layers.Add(drawnLayerFactory);
            }

            // タイトルレイヤーを追加します（カードのタイトルのあるなしは、それを取得したときに確定済み）。
            if (this.TitleGadget != null)
            {
                // The title font family is read from the resource key each time a stack is built.
                layers.Add(new DXTitleLayerFactory(this.TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), true));
            }

            // レビューを追加します。
            if (withAnnotations)
            {
                // Annotations are resolved from the AnnotationLayer attachment and drawn strokes
                // from the ExtensionLayer, so the two stay on separate layers.
                IDXLayerFactory annotationLayerFactory = await resourceResolver.TryGetDrawnThumbnailLayerFactoryAsync(thumbnailSize, this.AnnotationGadget, this.DocumentPageTag, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, transferProgress);
                if (annotationLayerFactory != null)
                {
                    layers.Add(annotationLayerFactory);
                }
            }

            // The list has two entries at minimum (placeholder) or one (snapshot image), plus up
            // to three optional layers.
            return layers;
        }
        /// <summary>
        /// Picks the base the same way as the thumbnail builder, but puts the caller's drawn-layer
        /// factory in place of the resolved one and never adds annotations.
        /// </summary>
        public override async Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesReplaceDrawnWithoutAnnotationAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, ThumbnailSize thumbnailSize, IDXLayerFactory replacementDrawnLayerFactory, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            var transferProgress = new TransferProgress(downloadProgress);

            var layers = new List<IDXLayerFactory>();

            if (this.Content.IsEmpty)
            {
                var icon = PlaceholderIcons.Map;
                layers.Add(new DXColorLayerFactory(this.Content.Size, icon.BackgroundColor));
                layers.Add(new DXPathLayerFactory(icon.IconPathMarkup, icon.IonPathLayout, icon.IconFillColor, icon.IconStrokeColor, icon.IconStrokeTchikness));
            }
            else if (this.Content.SnapshotFile != null)
            {
                StorageFile file = await resourceResolver.GetAssetThumbnailFileAsync(this.Content.SnapshotFile.Asset, thumbnailSize, this.Content.SnapshotFile.FrameIndex, cancellationToken, transferProgress);
                if (thumbnailSize == ThumbnailSize.Small)
                {
                    ImageProperties properties = await file.Properties.GetImagePropertiesAsync();
                    if (ThumbnailSpecifications.IsScaleUpRequired(properties.Width, properties.Height))
                    {
                        // The retry at medium size passes on the same replacement factory, so the
                        // substitution survives the size change.
                        IEnumerable<IDXLayerFactory> currentLayers = await this.GetThumbnailLayerFactoriesReplaceDrawnWithoutAnnotationAsync(resourceLoader, resourceResolver, ThumbnailSize.Medium, replacementDrawnLayerFactory, cancellationToken, transferProgress);
                        return currentLayers;
                    }
                }
                layers.Add(new DXImageLayerFactory(file, Windows.UI.Colors.Transparent));
                file = null;
            }
            else
            {
                // 地図の画像を作成する便宜上のアセットがないため、プレースホルダのカード画像を用います。
                var icon = PlaceholderIcons.Map;
                layers.Add(new DXColorLayerFactory(this.Content.Size, icon.BackgroundColor));
                // The replacement factory goes above this base and below the title.
                layers.Add(new DXPathLayerFactory(icon.IconPathMarkup, icon.IonPathLayout, icon.IconFillColor, icon.IconStrokeColor, icon.IconStrokeTchikness));
            }

            // 描画のレイヤを入れ替えます。
            layers.Add(replacementDrawnLayerFactory);

            // タイトルレイヤーを追加します（カードのタイトルのあるなしは、それを取得したときに確定済み）。
            if (this.TitleGadget != null)
            {
                // The title stays above the replacement drawing, as in the other builders.
                layers.Add(new DXTitleLayerFactory(this.TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), true));
            }

            // Unlike the thumbnail builder, this list never carries an annotation layer.
            return layers;
        }
        /// <summary>
        /// Builds a stack for the full-size image: the snapshot is fetched as the whole asset, with
        /// no thumbnail size or scale-up check, and the drawn layers are resolved at the content
        /// size.
        /// </summary>
        public override async Task<IEnumerable<IDXLayerFactory>> GetImageLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations, bool forPrinting, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            var transferProgress = new TransferProgress(downloadProgress);

            var layers = new List<IDXLayerFactory>();

            if (this.Content.IsEmpty)
            {
                var icon = PlaceholderIcons.Map;
                layers.Add(new DXColorLayerFactory(this.Content.Size, icon.BackgroundColor));
                layers.Add(new DXPathLayerFactory(icon.IconPathMarkup, icon.IonPathLayout, icon.IconFillColor, icon.IconStrokeColor, icon.IconStrokeTchikness));
            }
            else if (this.Content.SnapshotFile != null)
            {
                // No frame index is passed here, unlike the thumbnail builders, which pass the
                // snapshot's FrameIndex.
                StorageFile file = await resourceResolver.GetAssetFileAsync(this.Content.SnapshotFile.Asset, cancellationToken, transferProgress);
                layers.Add(new DXImageLayerFactory(file, Colors.Transparent));
            }
            else
            {
                // 地図の画像を作成する便宜上のアセットがないため、プレースホルダのカード画像を用います。
                var icon = PlaceholderIcons.Map;
                layers.Add(new DXColorLayerFactory(this.Content.Size, icon.BackgroundColor));
                layers.Add(new DXPathLayerFactory(icon.IconPathMarkup, icon.IonPathLayout, icon.IconFillColor, icon.IconStrokeColor, icon.IconStrokeTchikness));
            }

            // 描画のレイヤを追加します。
            IDXLayerFactory drawnLayerFactory = await resourceResolver.TryGetDrawnLayerFactoryAsync(this.Content.Size, this.DrawnGadget, this.DocumentPageTag, DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, transferProgress);
            // As in the thumbnail builder, a missing drawn layer is simply left out of the stack.
            if (drawnLayerFactory != null)
            {
                layers.Add(drawnLayerFactory);
            }

            // タイトルレイヤーを追加します（カードのタイトルのあるなしは、それを取得したときに確定済み）。
            if (this.TitleGadget != null)
            {
                layers.Add(new DXTitleLayerFactory(this.TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), true));
            }

            // レビューを追加します。
            if (withAnnotations)
            {
                // Annotations are sized to the content, so they line up with the full-size image
                // underneath.
                IDXLayerFactory annotationLayerFactory = await resourceResolver.TryGetDrawnLayerFactoryAsync(this.Content.Size, this.AnnotationGadget, this.DocumentPageTag, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, transferProgress);
                if (annotationLayerFactory != null)
                {
                    layers.Add(annotationLayerFactory);
                }
            }

            return layers;
        }
        public override async Task<IEnumerable<IDXLayerFactory>> GetVideoLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // Video frames use the full-image stack with forPrinting set to true.
            var layers = await this.GetImageLayerFactoriesAsync(resourceLoader, resourceResolver, withAnnotations, true, cancellationToken, downloadProgress);
            return layers;
        }
    }
}
