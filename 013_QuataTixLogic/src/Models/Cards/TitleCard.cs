/*
 * Defines a card whose content is a solid color and which builds ordered lists of layer factories
 * for thumbnails, full images and video. Each list starts with a background color layer sized to
 * the content. A title text layer is added only when a title gadget exists. Drawn and, on request,
 * annotation layers from the resource resolver follow, and any the resolver returns as null is
 * skipped. Thumbnails request layers at a thumbnail size, images at the content size, and video
 * reuses the image path with forPrinting set to true.
 */
namespace QuataTix.Logic.Models.Cards
{
    #region 公開型

    using DravoNia.Foundation;
    using DravoNia.UI;
    using QuataTix.Logic.Models.Cards.Contents;
    using QuataTix.Logic.Models.Cards.Gadgets;
    using QuataTix.Logic.Models.Cards.Imaging;
    using QuataTix.Logic.Models.Documents;
    using QuataTix.Logic.Services.Sessions;
    using Microsoft.Practices.Prism.StoreApps.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// タイトルカードを表します。
    /// </summary>
    public sealed class TitleCard : Card<ColorContent>
    {
        #region コンストラクター・デストラクター

        /// <summary>
        /// タイトルカードの新しいインスタンスを初期化します。
        /// </summary>
        public TitleCard()
        {
            // Starts every new title card at 5.0 seconds of display time; in ReId and Clone this
            // runs before CopyTo copies the source card's state.
            this.DurationSeconds = 5.0;
        }

        /// <summary>
        /// タイトルカードの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="id">識別子。</param>
        public TitleCard(Guid id)
            : base(id)
        {
            // Same default as the parameterless constructor, so both construction paths begin from
            // identical duration state.
            this.DurationSeconds = 5.0;
        }

        #endregion // コンストラクター・デストラクター

        #region プロパティー

        /// <summary>
        /// 表示時間を延長可能かを取得します。
        /// </summary>
        public override Boolean IsDurationFixed
        {
            // Constant for every title card, so callers that check IsDurationFixed always see
            // false here.
            get { return false; }
        }

        #endregion // プロパティー

        #region パブリック メソッド

        /// <summary>
        /// カードから複製されたインスタンスを新しい識別子で生成して返します。
        /// </summary>
        public override ICard ReId()
        {
            // Uses the constructor without an id, so the copy does not take this card's Id; CopyTo
            // then supplies the rest of the state.
            var card = new TitleCard();
            this.CopyTo(card);
            return card;
        }

        /// <summary>
        /// カードから複製されたインスタンスを同じ識別子で生成して返します。
        /// </summary>
        public override ICard Clone()
        {
            // Passing this.Id gives the copy the same identifier as the source, which is the only
            // difference from ReId.
            var card = new TitleCard(this.Id);
            this.CopyTo(card);
            return card;
        }

        /// <summary>
        /// サムネイルのレイヤーの生成メソッドを取得します。
        /// </summary>
        /// <param name="resourceLoader">リソース ローダー。</param>
        /// <param name="resourceResolver">リソース リゾルバー。</param>
        /// <param name="thumbnailSize">生成するサムネイル画像のサイズ。</param>
        /// <param name="withAnnotations">注釈有りで生成するかどうか。</param>
        /// <param name="forPrinting">このサムネイルが印刷用途で使用されるかどうか。</param>
        /// <param name="cancellationToken">キャンセル トークン。</param>
        /// <param name="downloadProgress">データ転送進行状況。</param>
        /// <returns>サムネイルのレイヤーの生成メソッドを返す非同期操作。</returns>
        public override async Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, ThumbnailSize thumbnailSize, Boolean withAnnotations, Boolean forPrinting, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // One TransferProgress wraps the caller's reporter and is passed to both resolver
            // calls below.
            var progress = new TransferProgress(downloadProgress);

            // レイヤー作成
            var layers = new List<IDXLayerFactory>();
            // Always the first entry, ahead of title, drawn and annotation layers, and sized from
            // Content.Size rather than thumbnailSize.
            layers.Add(new DXColorLayerFactory(this.Content.Size, this.Content.Backcolor));    // 背景色
            // The title layer needs a gadget; its font family name is read from resources under
            // the key TitleGadgetFontFamilyName.
            if (this.TitleGadget != null)
            {
                // タイトル画像はベクトル画像として再描画
                layers.Add(new DXTitleLayerFactory(this.TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), false));    // タイトル文字
            }

            {
                // The drawn layer is requested whatever withAnnotations is, as an ExtensionLayer
                // at the thumbnail size; a null result adds nothing.
                var layer = await resourceResolver.TryGetDrawnThumbnailLayerFactoryAsync(thumbnailSize, this.DrawnGadget, this.DocumentPageTag, DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, progress);
                if (layer != null) layers.Add(layer);
            }

            // Annotation layers come last and only on request. With a title and both resolver
            // calls succeeding the list holds 4 factories: color, title, drawn, annotation. With
            // no title and both calls returning null it holds only the color layer.
            if (withAnnotations)
            {
                var layer = await resourceResolver.TryGetDrawnThumbnailLayerFactoryAsync(thumbnailSize, this.AnnotationGadget, this.DocumentPageTag, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, progress);
                if (layer != null) layers.Add(layer);
            }

            return layers;
        }

        /// <summary>
        /// サムネイルのレイヤーの生成メソッドを非同期で取得します。ただし、OneNote 注釈を削除したサムネイルを返します。
        /// </summary>
        /// <param name="resourceLoader">リソース ローダー。</param>
        /// <param name="resourceResolver">リソース リゾルバー。</param>
        /// <param name="thumbnailSize">生成するサムネイル画像のサイズ。</param>
        /// <param name="replacementDrawnLayerFactory">注釈二次曲線レイヤー作成メソッド</param>
        /// <param name="cancellationToken">キャンセル トークン。</param>
        /// <param name="downloadProgress">データ転送進行状況。</param>
        /// <returns>サムネイルのレイヤーの生成メソッドを返す非同期操作。</returns>
        public override Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesReplaceDrawnWithoutAnnotationAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, ThumbnailSize thumbnailSize, IDXLayerFactory replacementDrawnLayerFactory, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // Nothing here is awaited, so the list is built synchronously and wrapped with
            // Task.FromResult below.
            var results = new List<IDXLayerFactory>() { new DXColorLayerFactory(this.Content.Size, this.Content.Backcolor), };
            if (this.TitleGadget != null)
            {
                results.Add(new DXTitleLayerFactory(this.TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), false));    // タイトル文字
            }
            // The caller's factory is appended as passed, in the slot the drawn layer takes in the
            // other methods, and no annotation layer follows it.
            results.Add(replacementDrawnLayerFactory);
            return Task.FromResult<IEnumerable<IDXLayerFactory>>(results);
        }

        /// <summary>
        /// イメージのレイヤーの生成メソッドを取得します。
        /// </summary>
        /// <param name="resourceLoader">リソース ローダー。</param>
        /// <param name="resourceResolver">リソース リゾルバー。</param>
        /// <param name="withAnnotations">注釈有りで生成するかどうか。</param>
        /// <param name="forPrinting">このイメージが印刷用途で取得されるかどうか。</param>
        /// <param name="cancellationToken">キャンセル トークン。</param>
        /// <param name="downloadProgress">データ転送進行状況。</param>
        /// <returns>サムネイルのレイヤーの生成メソッドを返す非同期操作。</returns>
        public override async Task<IEnumerable<IDXLayerFactory>> GetImageLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, Boolean withAnnotations, Boolean forPrinting, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // Same layer order as the thumbnail method, but the resolver is asked for full-size
            // layers.
            var progress = new TransferProgress(downloadProgress);

            // レイヤー作成
            var layers = new List<IDXLayerFactory>();
            layers.Add(new DXColorLayerFactory(this.Content.Size, this.Content.Backcolor));    // 背景色
            if (this.TitleGadget != null)
            {
                // タイトル画像はベクトル画像として再描画
                layers.Add(new DXTitleLayerFactory(this.TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), false));    // タイトル文字
            }

            {
                // Size comes from Content.Size here instead of a thumbnail size, via
                // TryGetDrawnLayerFactoryAsync rather than the thumbnail variant.
                var layer = await resourceResolver.TryGetDrawnLayerFactoryAsync(this.Content.Size, this.DrawnGadget, this.DocumentPageTag, DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, progress);
                if (layer != null) layers.Add(layer);
            }

            if (withAnnotations)
            {
                // Requested only when withAnnotations is true; a null result leaves the list as
                // built so far.
                var layer = await resourceResolver.TryGetDrawnLayerFactoryAsync(this.Content.Size, this.AnnotationGadget, this.DocumentPageTag, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, progress);
                if (layer != null) layers.Add(layer);
            }

            return layers;
        }

        /// <summary>
        /// ビデオのレイヤーの生成メソッドを取得します。
        /// </summary>
        /// <param name="resourceLoader">リソース ローダー。</param>
        /// <param name="resourceResolver">リソース リゾルバー。</param>
        /// <param name="withAnnotations">注釈有りで生成するかどうか。</param>
        /// <param name="cancellationToken">キャンセル トークン。</param>
        /// <param name="downloadProgress">データ転送進行状況。</param>
        /// <returns>サムネイルのレイヤーの生成メソッドを返す非同期操作。</returns>
        public override async Task<IEnumerable<IDXLayerFactory>> GetVideoLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, Boolean withAnnotations, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // Video frames use exactly the image layers, passing true for forPrinting and
            // forwarding the other arguments unchanged.
            return await this.GetImageLayerFactoriesAsync(resourceLoader, resourceResolver, withAnnotations, true, cancellationToken, downloadProgress);
        }

        #endregion // パブリック メソッド
    }

    #endregion // 公開型
}
