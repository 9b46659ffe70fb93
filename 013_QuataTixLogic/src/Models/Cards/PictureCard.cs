/*
 * Builds the ordered lists of layer factories that make up a picture card's thumbnail, full-size
 * image and video background, and gives the card a default display time. Each list starts with a
 * base layer. That layer is the card's image asset fetched through the IResourceResolver, or a
 * solid color layer of the content size when the card has no image file. After it come, in order,
 * the drawn extension layer when the resolver returns one, a title layer when a title gadget
 * exists, and the annotation layer when it is requested and available. Original-size thumbnail
 * requests whose image needs scaling up start over at Small size, and the video list is the image
 * list built with forPrinting set to true.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.StoreApps.Interfaces;

using DravoNia.Foundation;
using DravoNia.UI;

using QuataTix.Logic.Logs;
using QuataTix.Logic.Models.Cards.Contents;
using QuataTix.Logic.Models.Cards.Imaging;
using QuataTix.Logic.Models.Cards.Utils;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Thumbnails;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.Services.Systems;

using Windows.UI;

namespace QuataTix.Logic.Models.Cards { 
    /// <summary>
    /// カード付箋紙オブジェクト。
    /// </summary>
    public sealed class PictureCard: Card<PictureContent> {

        #region [constructor]

        /// <summary>
        /// PictureCard の初期化メソッド
        /// </summary>
        /// <remarks>デフォルトの表示時間を５秒に設定する。</remarks>
        public PictureCard() {
            // Both constructors set the same 5 second default, so a card made by either one,
            // including those built inside ReId and Clone, has it before CopyTo runs.
            this.DurationSeconds = 5.0;
        }

        /// <summary>
        /// PictureCard の初期化メソッド
        /// </summary>
        /// <remarks>
        /// デフォルトの表示時間を５秒に設定する。
        /// </remarks>
        /// <param name="id">カードに割り当てるユニーク Id</param>
        public PictureCard(Guid id): base(id) {
            this.DurationSeconds = 5.0;
        }

        #endregion


        #region [Public Methods (branc)]

        /// <summary>
        /// この PictureCard の内容をコピーした、新しい Id を持つ PictureCard を生成します。
        /// </summary>
        /// <returns>新しい Id を持つカードオブジェクト</returns>
        public override ICard ReId() {
            // Differs from Clone only in the constructor: this one passes no Id, while Clone
            // passes this.Id. In both, CopyTo fills in the contents afterwards.
            PictureCard card = new PictureCard();
            this.CopyTo(card);
            return card;
        }

        /// <summary>
        /// この PictureCard の内容及び Id をコピーした PictureCard を生成します。
        /// </summary>
        /// <returns>同じ Id を持つカードオブジェクト</returns>
        public override ICard Clone() {
            PictureCard card = new PictureCard(this.Id);
            this.CopyTo(card);
            return card;
        }

        #endregion


        /// <summary>
        /// 表示時間固定型の PictureCard かどうか
        /// </summary>
        /// <remarks>
        /// falseを返却。
        /// </remarks>
        public override bool IsDurationFixed {
            get {
                return false;
            }
        }


        #region [Public Methods (override Card)]

        /// <summary>
        /// サムネール用レイヤーファクトリを取得します。
        /// </summary>
        /// <param name="resourceLoader">ResourceLoader</param>
        /// <param name="resourceResolver">IResourceResolver</param>
        /// <param name="thumbnailSize">ThumbnailSize</param>
        /// <param name="withAnnotations">true:アノテーション付き, false:アノテーションなし</param>
        /// <param name="forPrinting">印刷用であるかどうか</param>
        /// <param name="cancellationToken">CancellationToken</param>
        /// <param name="downloadProgress">IProgress>AmountOfDataTransferred></param>
        /// <returns>Task>IEnumerable>IDXLayerFactory></returns>
        public override async Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, ThumbnailSize thumbnailSize, bool withAnnotations, bool forPrinting, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) {
            // One wrapper around the caller's progress is handed to every resolver call in this
            // method. A Small-size retry receives it as its downloadProgress and wraps it once
            // more.
            TransferProgress progress = new TransferProgress(downloadProgress);
            var r = new List<IDXLayerFactory>();
            if (this.Content.ImageFile != null) {   // 空カードであれば実ファイルを持たない
                var imageFile = await resourceResolver.GetAssetThumbnailFileAsync(this.Content.ImageFile.Asset, thumbnailSize, this.Content.ImageFile.FrameIndex, cancellationToken, progress);

                // The size check runs only for Original and the retry asks for Small, so the
                // method recurses at most once. The list r is still empty at this point, so
                // nothing built so far is lost.
                if (thumbnailSize == ThumbnailSize.Original) {
                    // サムネールサイズが0だったら拡大生成しない。
                    var imageProperties = await imageFile.Properties.GetImagePropertiesAsync();
                    // Width and height come from the file just fetched at Original size. When the
                    // check is true, that file is dropped and the whole request, title and
                    // annotation layers included, is rebuilt from the Small-size file.
                    if (ThumbnailSpecifications.IsScaleUpRequired(imageProperties.Width, imageProperties.Height)) {
                        // オリジナルサイズだと、refineThumbnailDecorationSize で間違ったリサイズが発生するので Small サイズで上書きする。
                        return await this.GetThumbnailLayerFactoriesAsync(resourceLoader, resourceResolver, ThumbnailSize.Small, withAnnotations, forPrinting, cancellationToken, progress);
                    }
                }
                // This is the first entry in r, so the drawn, title and annotation layers are all
                // added after the image.
                r.Add(new DXImageLayerFactory(imageFile, Colors.Black));
                imageFile = null;   // 解放の意識づけ
            } else {
                // With no image file the card still gets a base layer of Content.Size in the
                // invalid-card background color. The layers below therefore take the same
                // positions as for a card with an image.
                r.Add(new DXColorLayerFactory(this.Content.Size, ThumbnailSpecifications.InvalidCardBackgroundColor));
            }
            // The extension drawing is looked up from DrawnGadget and DocumentPageTag. A null
            // result means nothing is added, and the list simply skips that position.
            var drawnLayerFactory = await resourceResolver.TryGetDrawnThumbnailLayerFactoryAsync(thumbnailSize, this.DrawnGadget, this.DocumentPageTag, DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, progress); // nullable
            if (drawnLayerFactory != null) {
                r.Add(drawnLayerFactory);
            }

            if (this.TitleGadget != null) {
                // The font family name is read from resources under the key
                // TitleGadgetFontFamilyName each time a title layer is built.
                r.Add(new DXTitleLayerFactory(this.TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), true));
            }

            if (withAnnotations) {
                // Annotations are fetched last and only on request, reusing the drawnLayerFactory
                // variable. AnnotationGadget and the AnnotationLayer type select them in place of
                // the extension drawing.
                drawnLayerFactory = await resourceResolver.TryGetDrawnThumbnailLayerFactoryAsync(thumbnailSize, this.AnnotationGadget, this.DocumentPageTag, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, progress);   // nullable
                if (drawnLayerFactory != null) {
                    r.Add(drawnLayerFactory);
                }
            }
            return r;
        }

        /// <summary>
        /// 描画レイヤーを指定のレイヤーで置き換えた、アノテーションなしのサムネール用レイヤーファクトリを取得します。
        /// </summary>
        public override async Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesReplaceDrawnWithoutAnnotationAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, ThumbnailSize thumbnailSize, IDXLayerFactory replacementDrawnLayerFactory, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) {
            // Follows the same base-layer and Small-size retry steps as
            // GetThumbnailLayerFactoriesAsync, but it never asks the resolver for drawn or
            // annotation layers.
            TransferProgress progress = new TransferProgress(downloadProgress);
            var r = new List<IDXLayerFactory>();
            if (this.Content.ImageFile != null) {   // 空カードであれば実ファイルを持たない
                var imageFile = await resourceResolver.GetAssetThumbnailFileAsync(this.Content.ImageFile.Asset, thumbnailSize, this.Content.ImageFile.FrameIndex, cancellationToken, progress);

                if (thumbnailSize == ThumbnailSize.Original) {
                    // サムネールサイズが0だったら拡大生成しない。
                    var imageProperties = await imageFile.Properties.GetImagePropertiesAsync();
                    if (ThumbnailSpecifications.IsScaleUpRequired(imageProperties.Width, imageProperties.Height)) {
                        // オリジナルサイズだと、refineThumbnailDecorationSize で間違ったリサイズが発生するので Small サイズで上書きする。
                        return await this.GetThumbnailLayerFactoriesReplaceDrawnWithoutAnnotationAsync(resourceLoader, resourceResolver, ThumbnailSize.Small, replacementDrawnLayerFactory, cancellationToken, progress);
                    }
                }
                r.Add(new DXImageLayerFactory(imageFile, Colors.Black));
                imageFile = null;   // 解放の意識づけ
            } else {
                r.Add(new DXColorLayerFactory(this.Content.Size, ThumbnailSpecifications.InvalidCardBackgroundColor));
            }
            // The caller's layer takes the position that the resolver-fetched extension drawing
            // has in GetThumbnailLayerFactoriesAsync, between the base and title layers.
            r.Add(replacementDrawnLayerFactory);    // nullable
            if (this.TitleGadget != null) {
                r.Add(new DXTitleLayerFactory(this.TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), true));
            }
            return r;
        }

        /// <summary>
        /// 表示イメージの描画レイヤーリストを取得します。
        /// </summary>
        /// <param name="resourceLoader">ResourceLoader</param>
        /// <param name="resourceResolver">IResourceResolver</param>
        /// <param name="withAnnotations">true:アノテーション付き, false:アノテーションなし</param>
        /// <param name="forPrinting">印刷用であるかどうか</param>
        /// <param name="cancellationToken">CancellationToken</param>
        /// <param name="downloadProgress">IProgress>AmountOfDataTransferred></param>
        /// <returns>Task>IEnumerable>IDXLayerFactory></returns>
        public override async Task<IEnumerable<IDXLayerFactory>> GetImageLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations, bool forPrinting, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) {
            TransferProgress progress = new TransferProgress(downloadProgress);
            var r = new List<IDXLayerFactory>();
            if (this.Content.ImageFile != null) {   // 空カードでなければ
                // Full display fetches the whole asset file. Unlike the thumbnail paths, no frame
                // index is passed and there is no image size check or retry.
                var imageFile = await resourceResolver.GetAssetFileAsync(this.Content.ImageFile.Asset, cancellationToken, progress);
                r.Add(new DXImageLayerFactory(imageFile, Colors.Black));
            } else {
                r.Add(new DXColorLayerFactory(this.Content.Size, ThumbnailSpecifications.InvalidCardBackgroundColor));
            }
            // Drawn layers here are sized by Content.Size instead of by a thumbnail size.
            var drawnLayerFactory = await resourceResolver.TryGetDrawnLayerFactoryAsync(this.Content.Size, this.DrawnGadget, this.DocumentPageTag, DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, progress); // nullable
            if (drawnLayerFactory != null) {
                r.Add(drawnLayerFactory);
            }
            if (this.TitleGadget != null) {
                r.Add(new DXTitleLayerFactory(this.TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), true));
            }
            if (withAnnotations) {
                drawnLayerFactory = await resourceResolver.TryGetDrawnLayerFactoryAsync(this.Content.Size, this.AnnotationGadget, this.DocumentPageTag, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, progress);   // nullable

                if (drawnLayerFactory != null) {
                    r.Add(drawnLayerFactory);
                }
            }
            return r;
        }

        /// <summary>
        /// ビデオ編集UI用の背景レイヤーリストを取得します。
        /// </summary>
        public override async Task<IEnumerable<IDXLayerFactory>> GetVideoLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress) {
            // The caller's progress is passed through unwrapped, because
            // GetImageLayerFactoriesAsync creates its own TransferProgress around it.
            return await this.GetImageLayerFactoriesAsync(resourceLoader, resourceResolver, withAnnotations, true, cancellationToken, downloadProgress);
        }

        #endregion
    }
}
