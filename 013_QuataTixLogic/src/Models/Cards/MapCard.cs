/*
 * Builds the layered drawing recipes for a map card: thumbnails, the full-size editing image and
 * the video frame. Each builder returns a list of layer factories that starts with a base layer.
 * The base is the map placeholder icon when the content is empty or has no snapshot file, and
 * otherwise the snapshot image. Optional overlays are then appended in a fixed order: the drawn
 * extension layer, the title and, when requested, annotations. Video output reuses the
 * editing-image builder with the printing flag set. Clone keeps the card's Id, while ReId builds
 * the copy through the parameterless constructor instead.
 */
using QuataTix.Logic.Models.Cards.Contents;
using QuataTix.Logic.Models.Cards.Imaging;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Serializers;
using QuataTix.Logic.Models.Thumbnails;
using QuataTix.Logic.Services.Sessions;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading;
using System.Threading.Tasks;
using Windows.UI;
using Windows.UI.Xaml.Media;
using DravoNia.UI;
using DravoNia.UI.DX;
using DravoNia.UI.Behaviors;
using DravoNia.Foundation;

namespace QuataTix.Logic.Models.Cards
{
    /// <summary>
    /// Card whose content is MapContent; both constructors start DurationSeconds at 5, and
    /// IsDurationFixed reports false.
    /// </summary>
    public sealed class MapCard : Card<MapContent>
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MapCard()
        {
            // ローカルプロパティ
            DurationSeconds = 5;
        }

        /// <summary>
        /// コンストラクタ
        /// コピー時他に使用。
        /// </summary>
        /// <param name="id">一意となるID</param>
        public MapCard(Guid id)
            : base(id)
        {

            // ローカルプロパティ
            DurationSeconds = 5;
        }

        #endregion



        #region プロパティ

        /// <summary>
        /// タイムラインのカードとして再生時間が固定であるか否かを取得する。
        /// </summary>
        /// <remarks>
        /// タイムラインのカードで行う透明度変更等のエフェクトの再生時間に影響する。
        /// ビデオなど、再生時間が固定のカードは確定した値を返さなければならない。
        /// </remarks>
        public override bool IsDurationFixed
        {
            // Map cards have no intrinsic playback length, so timeline effects use the card's
            // DurationSeconds rather than a value fixed by the content.
            get
            {
                // Always false: the 5 seconds set in the constructors is only the starting
                // duration, not a fixed one.
                return false;
            }
        }

        #endregion



        #region public メソッド

        /// <summary>
        /// リ-Idする(バックアップからの復元時にのみ使用する)
        /// </summary>
        /// <returns>カード</returns>
        public override ICard ReId()
        {
            // Uses the parameterless constructor rather than passing Id, so the copy does not get
            // this card's Id through the constructor; CopyTo then transfers the card's state onto
            // it.
            var backupCard = new MapCard();
            CopyTo(backupCard);
            return backupCard;
        }

        /// <summary>
        /// クローンを作成する。
        /// </summary>
        /// <returns>カード</returns>
        public override ICard Clone()
        {
            // Unlike ReId, passes the current Id to the constructor, so the clone carries the same
            // identity as this card.
            var newCard = new MapCard(Id);
            CopyTo(newCard);
            return newCard;
        }

        /// <summary>
        /// サムネール表示用のGF種別と GF プロパティべアを取得します。
        /// </summary>
        /// <param name="resourceLoader">静的リソース</param>
        /// <param name="resourceResolver">リソース取得</param>
        /// <param name="thumbnailSize">アイテムサイズ</param>
        /// <param name="withAnnotations">アノテーション付き</param>
        /// <param name="forPrinting">印刷用途</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <param name="downloadProgress">ダウンロード進捗</param>
        /// <returns>GF種別とGFプロパティのべア</returns>
        public override async Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, ThumbnailSize thumbnailSize, bool withAnnotations, bool forPrinting, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // 進捗管理
            var transferProgress = new TransferProgress(downloadProgress);

            // The order of Add calls below sets the layer order: base content first, then the
            // drawn layer, the title and the annotations.
            var drawingLayerFactories = new List<IDXLayerFactory>();

            // コンテンツのスナップショット
            if (Content.IsEmpty)
            {
                // 空の場合
                var icon = PlaceholderIcons.Map;
                // Empty content: a solid fill of the placeholder background color over the full
                // Content.Size, with the map icon path added next.
                drawingLayerFactories.Add(new DXColorLayerFactory(Content.Size, icon.BackgroundColor));
                // The icon path layer follows the color fill, so the icon sits on top of the
                // background in the layer list.
                drawingLayerFactories.Add(new DXPathLayerFactory(icon.IconPathMarkup, icon.IonPathLayout, icon.IconFillColor, icon.IconStrokeColor, icon.IconStrokeTchikness));
            }
            // コンテンツ
            else if (Content.SnapshotFile != null)
            {
                // ファイルから
                var asset = await resourceResolver.GetAssetThumbnailFileAsync(Content.SnapshotFile.Asset, thumbnailSize, Content.SnapshotFile.FrameIndex, cancellationToken, transferProgress);

                // Only small thumbnails are checked. If the small rendition needs scaling up, the
                // method rebuilds the whole layer list at Medium size instead.
                if (thumbnailSize == ThumbnailSize.Small)
                {
                    // 小サイズの場合
                    var assetProperties = await asset.Properties.GetImagePropertiesAsync();
                    // ThumbnailSpecifications decides from the pixel width and height of the
                    // fetched small asset whether it would have to be enlarged.
                    if (ThumbnailSpecifications.IsScaleUpRequired(assetProperties.Width, assetProperties.Height))
                    {
                        // Recursive call with Medium, which never takes the Small branch again, so
                        // the recursion is at most one level deep. The existing TransferProgress
                        // is passed on as the progress sink for the nested call.
                        var alternativeLayerFactories = await GetThumbnailLayerFactoriesAsync(resourceLoader, resourceResolver, ThumbnailSize.Medium, withAnnotations, forPrinting, cancellationToken, transferProgress);
                        return alternativeLayerFactories;
                    }
                }

                // The snapshot image is the base layer, with a transparent background color.
                drawingLayerFactories.Add(new DXImageLayerFactory(asset, Colors.Transparent));
                asset = null;
            }
            else
            {
                // プレースホルダーから
                var icon = PlaceholderIcons.Map;
                // Content is not empty but has no snapshot file, so the same placeholder as the
                // empty case is used.
                drawingLayerFactories.Add(new DXColorLayerFactory(Content.Size, icon.BackgroundColor));
                drawingLayerFactories.Add(new DXPathLayerFactory(icon.IconPathMarkup, icon.IonPathLayout, icon.IconFillColor, icon.IconStrokeColor, icon.IconStrokeTchikness));
            }

            // 描画拡張ガジェット
            var drawnLayerFactory = await resourceResolver.TryGetDrawnThumbnailLayerFactoryAsync(thumbnailSize, this.DrawnGadget, DocumentPageTag, DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, transferProgress);
            // The resolver may return null, for example when there is nothing drawn to render;
            // only a non-null factory is added.
            if (drawnLayerFactory != null)
            {
                drawingLayerFactories.Add(drawnLayerFactory);
            }

            // タイトルガジェット
            if (this.TitleGadget != null)
            {
                // The title font family comes from the string resource
                // "TitleGadgetFontFamilyName"; the layer is added only when a title gadget exists.
                drawingLayerFactories.Add(new DXTitleLayerFactory(this.TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), true));
            }

            // アノテーションガジェットが付与されている場合
            if (withAnnotations)
            {
                // アノテーションレイヤー
                var annotationLayerFactory = await resourceResolver.TryGetDrawnThumbnailLayerFactoryAsync(thumbnailSize, this.AnnotationGadget, DocumentPageTag, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, transferProgress);
                // Annotation layers are fetched only when withAnnotations is true, and they are
                // added only if the resolver returns one.
                if (annotationLayerFactory != null)
                {
                    drawingLayerFactories.Add(annotationLayerFactory);
                }
            }

            // Holds at least the base layer or layers (one image, or a color fill plus an icon)
            // and up to three overlays.
            return drawingLayerFactories;
        }

        /// <summary>
        /// サムネール表示用の GF プロパティべアを取得します。
        /// ※リビジョン増加からの帰結として、コンテンツ内に静止画を持つカードでのみ使用される。
        /// </summary>
        /// <param name="resourceLoader">静的リソース</param>
        /// <param name="resourceResolver">リソース取得</param>
        /// <param name="thumbnailSize">アイテムサイズ</param>
        /// <param name="replacementDrawnLayerFactory">描画の代わりに使用するレイヤー</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <param name="downloadProgress">ダウンロード進捗</param>
        /// <returns>GF種別とGFプロパティのべア</returns>
        public override async Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesReplaceDrawnWithoutAnnotationAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, ThumbnailSize thumbnailSize, IDXLayerFactory replacementDrawnLayerFactory, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // 進捗管理
            var transferProgress = new TransferProgress(downloadProgress);

            // Same base-layer rules as GetThumbnailLayerFactoriesAsync, but it takes the drawn
            // layer from the caller and never adds annotations.
            var drawingLayerFactories = new List<IDXLayerFactory>();

            // コンテンツのスナップショット
            if (Content.IsEmpty)
            {
                // 空の場合
                var icon = PlaceholderIcons.Map;
                drawingLayerFactories.Add(new DXColorLayerFactory(Content.Size, icon.BackgroundColor));
                drawingLayerFactories.Add(new DXPathLayerFactory(icon.IconPathMarkup, icon.IonPathLayout, icon.IconFillColor, icon.IconStrokeColor, icon.IconStrokeTchikness));
            }
            // コンテンツ
            else if (Content.SnapshotFile != null)
            {
                // ファイルから
                var asset = await resourceResolver.GetAssetThumbnailFileAsync(Content.SnapshotFile.Asset, thumbnailSize, Content.SnapshotFile.FrameIndex, cancellationToken, transferProgress);

                if (thumbnailSize == ThumbnailSize.Small)
                {
                    // 小サイズの場合
                    var assetProperties = await asset.Properties.GetImagePropertiesAsync();
                    if (ThumbnailSpecifications.IsScaleUpRequired(assetProperties.Width, assetProperties.Height))
                    {
                        // The recursive Medium call forwards the same replacement layer, so the
                        // rebuilt list still carries the caller's drawn layer in place of the
                        // card's own.
                        var alternativeLayerFactories = await GetThumbnailLayerFactoriesReplaceDrawnWithoutAnnotationAsync(resourceLoader, resourceResolver, ThumbnailSize.Medium, replacementDrawnLayerFactory, cancellationToken, transferProgress);
                        return alternativeLayerFactories;
                    }
                }

                // The base image comes from the thumbnail rendition of the snapshot at the
                // requested size.
                drawingLayerFactories.Add(new DXImageLayerFactory(asset, Colors.Transparent));
                asset = null;
            }
            else
            {
                // プレースホルダーから
                var icon = PlaceholderIcons.Map;
                // Placeholder for content that is not empty but has no snapshot file, matching the
                // empty case.
                drawingLayerFactories.Add(new DXColorLayerFactory(Content.Size, icon.BackgroundColor));
                drawingLayerFactories.Add(new DXPathLayerFactory(icon.IconPathMarkup, icon.IonPathLayout, icon.IconFillColor, icon.IconStrokeColor, icon.IconStrokeTchikness));
            }

            // 描画
            drawingLayerFactories.Add(replacementDrawnLayerFactory);

            // タイトルガジェット
            if (this.TitleGadget != null)
            {
                // By this point the caller's replacement layer has been added without a null
                // check, and the title is appended above it.
                drawingLayerFactories.Add(new DXTitleLayerFactory(this.TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), true));
            }

            // Annotations are never included here, whatever the card holds.
            return drawingLayerFactories;
        }

        /// <summary>
        /// 編集用表示の GF プロパティべアを取得します。
        /// 実装側でコンテンツ情報の取得方法について制限を行ってはならない。
        /// </summary>
        /// <param name="resourceLoader">静的リソース</param>
        /// <param name="resourceResolver">リソース取得</param>
        /// <param name="withAnnotations">アノテーション付き</param>
        /// <param name="forPrinting">印刷用途</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <param name="downloadProgress">ダウンロード進捗</param>
        /// <returns>GF種別とGFプロパティのべア</returns>
        public override async Task<IEnumerable<IDXLayerFactory>> GetImageLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations, bool forPrinting, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // 進捗管理
            var transferProgress = new TransferProgress(downloadProgress);

            // The editing image uses the full snapshot asset rather than a thumbnail, so there is
            // no small-size check and no recursion.
            var drawingLayerFactories = new List<IDXLayerFactory>();

            // コンテンツのスナップショット
            if (Content.IsEmpty)
            {
                // 空の場合
                var icon = PlaceholderIcons.Map;
                // Empty content gets the placeholder background over Content.Size, followed by the
                // map icon path.
                drawingLayerFactories.Add(new DXColorLayerFactory(Content.Size, icon.BackgroundColor));
                drawingLayerFactories.Add(new DXPathLayerFactory(icon.IconPathMarkup, icon.IonPathLayout, icon.IconFillColor, icon.IconStrokeColor, icon.IconStrokeTchikness));
            }
            // コンテンツ
            else if (Content.SnapshotFile != null)
            {
                // ファイルから
                var asset = await resourceResolver.GetAssetFileAsync(Content.SnapshotFile.Asset, cancellationToken, transferProgress);
                // The original snapshot file becomes the base layer, with a transparent
                // background.
                drawingLayerFactories.Add(new DXImageLayerFactory(asset, Colors.Transparent));
            }
            else
            {
                // プレースホルダーから
                var icon = PlaceholderIcons.Map;
                // The placeholder is used when there is no snapshot file, as in the empty case.
                drawingLayerFactories.Add(new DXColorLayerFactory(Content.Size, icon.BackgroundColor));
                drawingLayerFactories.Add(new DXPathLayerFactory(icon.IconPathMarkup, icon.IonPathLayout, icon.IconFillColor, icon.IconStrokeColor, icon.IconStrokeTchikness));
            }

            // 描画拡張ガジェット
            var drawnLayerFactory = await resourceResolver.TryGetDrawnLayerFactoryAsync(Content.Size, this.DrawnGadget, DocumentPageTag, DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, transferProgress);
            // The drawn extension layer is requested at Content.Size, not at a thumbnail size, and
            // it is added only when the resolver returns one.
            if (drawnLayerFactory != null)
            {
                drawingLayerFactories.Add(drawnLayerFactory);
            }

            // タイトルガジェット
            if (this.TitleGadget != null)
            {
                // The title layer uses the same font resource key as the thumbnail builders.
                drawingLayerFactories.Add(new DXTitleLayerFactory(this.TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), true));
            }


            // アノテーションガジェットをふくむ場合
            if (withAnnotations)
            {
                // アノテーションレイヤー
                var annotationLayerFactory = await resourceResolver.TryGetDrawnLayerFactoryAsync(Content.Size, this.AnnotationGadget, DocumentPageTag, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, transferProgress);
                // The annotation layer is sized to Content.Size; it is added only when
                // withAnnotations is true and the resolver finds a layer.
                if (annotationLayerFactory != null)
                {
                    drawingLayerFactories.Add(annotationLayerFactory);
                }
            }

            // Same layer order as the thumbnail builder: base, drawn, title, annotations.
            return drawingLayerFactories;
        }

        /// <summary>
        /// ビデオ作成用表示の GF プロパティべアを取得します。
        /// 実装側でコンテンツ情報の取得方法について制限を行ってはならない。
        /// </summary>
        /// <param name="resourceLoader">静的リソース</param>
        /// <param name="resourceResolver">リソース取得</param>
        /// <param name="withAnnotations">アノテーション付き</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <param name="downloadProgress">ダウンロード進捗</param>
        /// <returns>GF種別とGFプロパティのべア</returns>
        public override async Task<IEnumerable<IDXLayerFactory>> GetVideoLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // Video frames are built by the editing-image builder with forPrinting passed as true.
            // The raw downloadProgress goes straight through, because that method wraps it in its
            // own TransferProgress.
            var imageLayers = await GetImageLayerFactoriesAsync(resourceLoader, resourceResolver, withAnnotations, true, cancellationToken, downloadProgress);
            return imageLayers;
        }

        #endregion



    }
}
