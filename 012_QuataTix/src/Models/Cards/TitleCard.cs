/*
 * Builds a title card's picture as an ordered list of layer factories. The list always starts with
 * a solid colour layer made from the content's size and back colour, followed by a title layer
 * when a title gadget exists, a drawn layer when the resource resolver finds one, and an
 * annotation layer on request. The thumbnail path sizes the resolved layers by the thumbnail size,
 * while the image path uses Content.Size. Video reuses the image path, and the replacement variant
 * swaps the resolved layers for a caller-supplied factory. ReId and Clone differ only in whether
 * the new card is given this card's Id.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using QuataTix.Models.Cards.Imaging;
using QuataTix.Models.Documents;
using QuataTix.Services.Sessions;
using DravoNia.Foundation;
using DravoNiaDX;
using DravoNia.UI;
using Prism.Windows.AppModel;
namespace QuataTix.Models.Cards
{
    /// <summary>
    /// タイトルカード クラスの定義
    /// </summary>
    public sealed class TitleCard : Cards.Card<Contents.ColorContent>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TitleCard" /> class.
        /// </summary>
        public TitleCard() : base()
        {
            // A new title card defaults to five seconds on screen; because IsDurationFixed is
            // false, this is only a starting value.
            this.DurationSeconds = 5.0;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="TitleCard"/> class.
        /// </summary>
        /// <param name="id">カードのIDを格納した GUID.</param>
        public TitleCard(Guid id) : base(id)
        {
            // The same five-second default is set here, so cards built with or without an id start
            // with the same duration.
            this.DurationSeconds = 5.0;
        }
        /// <summary>
        /// コンテンツの表示時間が固定かどうかを示す値を取得します。
        /// 任意の場合は False、固定の場合は True を返します。
        /// </summary>
        public sealed override bool IsDurationFixed
        {
            get
            {
                // False marks the duration as adjustable, unlike card types whose length is fixed
                // by their content.
                return false;
            }
        }
        /// <summary>
        /// IDを振り直したオブジェクトを返します。
        /// </summary>
        /// <returns>
        /// IDを振り直したオブジェクト。
        /// </returns>
        public override ICard ReId()
        {
            // Unlike Clone, this uses the parameterless constructor instead of passing this.Id, so
            // the new card is not built with this card's Id; CopyTo then fills it from this card.
            var pen = new TitleCard();
            this.CopyTo(pen);
            return pen;
        }
        /// <summary>
        /// 複製されたオブジェクトを返します。
        /// </summary>
        /// <returns>
        /// 複製されたオブジェクト。
        /// </returns>
        public override ICard Clone()
        {
            // Passing this.Id keeps the copy's identity equal to the original before CopyTo fills
            // in the rest.
            var pen = new TitleCard(this.Id);
            this.CopyTo(pen);
            return pen;
        }
        /// <summary>
        /// このオブジェクトに関連付けられた背景レイヤーのファクトリーを返します。
        /// </summary>
        /// <param name="resourceLoader">リソース ローダーの実装。</param>
        /// <param name="resourceResolver">リソース リゾルバーの実装。</param>
        /// <param name="thumbnailSize">サムネイルのサイズ</param>
        /// <param name="withAnnotations">描画物と注釈を含む場合に True 、含まない場合に False を指定します。</param>
        /// <param name="forPrinting">印刷用の場合に True 、そうでない場合に False を指定します。</param>
        /// <param name="cancellationToken">取消トークン。</param>
        /// <param name="downloadProgress">ダウンロードの進捗報告。</param>
        public override async Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, ThumbnailSize thumbnailSize, bool withAnnotations, bool forPrinting, System.Threading.CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // A single TransferProgress wraps the caller's reporter, and both resolver calls below
            // report through it.
            var transferProgress = new TransferProgress(downloadProgress);
            // The order of the Add calls is the order of the returned layer stack, with the colour
            // layer first.
            var composition = new List<IDXLayerFactory>();
            composition.Add(// パターン、タイトル、背景画像をレイヤー状に重ねて表現します。
                new DXColorLayerFactory(Content.Size, Content.Backcolor));
            // A card without a title gadget skips this layer. The font family name is read from
            // resources under the key TitleGadgetFontFamilyName.
            if (TitleGadget != null)
            {
                composition.Add(new DXTitleLayerFactory(
                    TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"),
                    false /*ズームされた状態のタイトルは掲示対象外*/));
            }
            {
                // The drawn layer is requested at the thumbnail size as an extension layer; a null
                // result adds nothing.
                var layerFactory = await resourceResolver.TryGetDrawnThumbnailLayerFactoryAsync(thumbnailSize,
                    DrawnGadget, DocumentPageTag, DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, transferProgress);
                if (layerFactory != null) composition.Add(layerFactory);
            }
            // Annotations are fetched only on request. For example, a card with a title and a
            // found drawn layer but withAnnotations false returns three factories.
            if (withAnnotations)
            {
                var layerFactory = await resourceResolver.TryGetDrawnThumbnailLayerFactoryAsync(thumbnailSize,
                    AnnotationGadget, DocumentPageTag, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, transferProgress);
                if (layerFactory != null) composition.Add(layerFactory);
            }
            // The list can hold one factory, when there is no title and neither lookup finds
            // anything, and up to four.
            return composition;
        }
        /// <summary>
        /// このオブジェクトに関連付けられた背景レイヤーのファクトリーを返します。
        /// [注釈] 描画物の代わりに別の代替 DXレイヤー ファクトリーと注釈でレイヤーを取得します。
        /// </summary>
        /// <param name="resourceLoader">リソース ローダーの実装。</param>
        /// <param name="resourceResolver">リソース リゾルバーの実装。</param>
        /// <param name="thumbnailSize">サムネイルのサイズ</param>
        /// <param name="replacementDrawnLayerFactory">描画物の代わりの代替 DXレイヤー ファクトリー。</param>
        /// <param name="cancellationToken">取消トークン。</param>
        /// <param name="downloadProgress">ダウンロードの進捗報告。</param>
        public override Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesReplaceDrawnWithoutAnnotationAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, ThumbnailSize thumbnailSize, IDXLayerFactory replacementDrawnLayerFactory, System.Threading.CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // This variant calls no resolver and reports no progress; it keeps the colour and
            // title layers and puts the caller's factory where the drawn layer would go, without
            // annotations.
            var composition = new List<IDXLayerFactory>();
            composition.Add(// パターン、タイトル、背景画像をレイヤー状に重ねて表現します。
                new DXColorLayerFactory(Content.Size, Content.Backcolor));
            if (TitleGadget != null)
            {
                composition.Add(new DXTitleLayerFactory(
                    TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"),
                    false /*ズームされた状態のタイトルは掲示対象外*/));
            }
            // The replacement is added as given, directly after the title layer, without a null
            // check.
            composition.Add(replacementDrawnLayerFactory);
            // Nothing is awaited here, so the list is wrapped with Task.FromResult; the cast is
            // needed because Task<List<T>> does not convert to Task<IEnumerable<T>>.
            return Task.FromResult((IEnumerable<IDXLayerFactory>)composition);
        }
        /// <summary>
        /// このオブジェクトに関連付けられた背景レイヤーのファクトリーを返します。
        /// </summary>
        /// <param name="resourceLoader">リソース ローダーの実装。</param>
        /// <param name="resourceResolver">リソース リゾルバーの実装。</param>
        /// <param name="withAnnotations">描画物と注釈を含む場合に True 、含まない場合に False を指定します。</param>
        /// <param name="forPrinting">印刷用の場合に True 、そうでない場合に False を指定します。</param>
        /// <param name="cancellationToken">取消トークン。</param>
        /// <param name="downloadProgress">ダウンロードの進捗報告。</param>
        public override async Task<IEnumerable<IDXLayerFactory>> GetImageLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations, bool forPrinting, System.Threading.CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            var transferProgress = new TransferProgress(downloadProgress);
            var composition = new List<IDXLayerFactory>();
            composition.Add(// パターン、タイトル、背景画像をレイヤー状に重ねて表現します。
                new DXColorLayerFactory(Content.Size, Content.Backcolor));
            if (TitleGadget != null)
            {
                composition.Add(new DXTitleLayerFactory(
                    TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"),
                    false /*ズームされた状態のタイトルは掲示対象外*/));
            }
            {
                // Full images resolve the drawn layer at Content.Size rather than a thumbnail
                // size, through TryGetDrawnLayerFactoryAsync.
                var layerFactory = await resourceResolver.TryGetDrawnLayerFactoryAsync(Content.Size,
                    DrawnGadget, DocumentPageTag, DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, transferProgress);
                if (layerFactory != null) composition.Add(layerFactory);
            }
            if (withAnnotations)
            {
                // The annotation layer is sized the same way and added last, so it sits on top of
                // the drawn layer.
                var layerFactory = await resourceResolver.TryGetDrawnLayerFactoryAsync(Content.Size,
                    AnnotationGadget, DocumentPageTag, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, transferProgress);
                if (layerFactory != null) composition.Add(layerFactory);
            }
            return composition;
        }
        /// <summary>
        /// このオブジェクトに関連付けられた背景レイヤーのファクトリーを返します。
        /// </summary>
        /// <param name="resourceLoader">リソース ローダーの実装。</param>
        /// <param name="resourceResolver">リソース リゾルバーの実装。</param>
        /// <param name="withAnnotations">描画物と注釈を含む場合に True 、含まない場合に False を指定します。</param>
        /// <param name="cancellationToken">取消トークン。</param>
        /// <param name="downloadProgress">ダウンロードの進捗報告。</param>
        public override async Task<IEnumerable<IDXLayerFactory>> GetVideoLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations, System.Threading.CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // Video output is the image composition with forPrinting passed as true; the
            // annotation choice and cancellation token are forwarded unchanged.
            return await this.GetImageLayerFactoriesAsync(
                resourceLoader, resourceResolver, withAnnotations, true, cancellationToken, downloadProgress);
        }

    }
}
