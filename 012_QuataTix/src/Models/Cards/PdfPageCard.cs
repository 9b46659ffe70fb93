/*
 * Describes a card that shows one PDF page and builds ordered lists of layer factories for
 * thumbnails, full-size images and video. Each builder starts with a base layer: the page's asset
 * thumbnail, the PDF file itself, or a solid invalid-card color when no PDF file is set. It then
 * appends the drawn gadget layer, a title layer when a title gadget exists, and, if requested, the
 * annotation layer. The thumbnail builders retry once at Medium size when a Small thumbnail needs
 * scaling up. Clone and ReId create a fresh card and rely on CopyTo to carry this card's state
 * over.
 */
using QuataTix.Models.Cards.Contents;
using Prism.Windows.AppModel;
using QuataTix.Services.Sessions;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Cards.Imaging;
using QuataTix.Models.Thumbnails;
using QuataTix.Models.Documents;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.UI.Xaml;

namespace QuataTix.Models.Cards
{
    /// <summary>
    /// PDFページカードのクラスです。
    /// </summary>
    public sealed class PdfPageCard : Card<PdfPageContent>
    {
        /// <summary>
        /// 新しいインスタンスを生成します。
        /// </summary>
        public PdfPageCard()
        {
            // Default display time in seconds; the other constructor sets the same value, so both
            // construction paths start alike.
            DurationSeconds = 5.0;
        }

        /// <summary>
        /// ガジェットIDを指定して新しいインスタンスを生成します。
        /// </summary>
        /// <param name="id">ガジェットID。</param>
        public PdfPageCard(Guid id)
            : base(id)
        {
            DurationSeconds = 5.0;
        }

        /// <summary>
        /// このカードの表示継続時間の変更の可否を示す Boolean 型の値を取得します。
        /// </summary>
        public override bool IsDurationFixed
        {
            // Returning false leaves the 5.0-second default open to change.
            get { return false; }
        }

        /// <summary>
        /// このカードの内容を維持し、新しいガジェットIDを持つ同じ種類の抽象カードのインスタンスを返します。
        /// </summary>
        /// <returns>このカードの内容を維持し、新しいガジェットIDを持ったカードの新規インスタンス。</returns>
        public override ICard ReId()
        {
            // The parameterless constructor leaves the identity to the base class default, unlike
            // Clone below; the new card has the default duration until CopyTo runs.
            var result = new PdfPageCard();
            CopyTo(result);
            return result;
        }

        /// <summary>
        /// このカードを複製した新しい抽象カードのインスタンスを返します。
        /// </summary>
        /// <returns>このカードを複製した新しいカードのインスタンス。</returns>
        public override ICard Clone()
        {
            // Passing Id keeps the copy's identity equal to this card's, which is the only
            // difference from ReId.
            var result = new PdfPageCard(Id);
            CopyTo(result);
            return result;
        }

        /// <summary>
        /// サムネイル用のレイヤー構築の指定をコレクションに非同期に取得します。
        /// </summary>
        /// <param name="resourceLoader">リソースローダー。</param>
        /// <param name="resourceResolver">リソースリゾルバ。</param>
        /// <param name="thumbnailSize">サムネイルサイズ。</param>
        /// <param name="withAnnotations">注釈付きの意図を示す値。</param>
        /// <param name="forPrinting">印刷用の意図を示す値。</param>
        /// <param name="cancellationToken">中止を監視する通知。</param>
        /// <param name="downloadProgress">他の実行と共有する入手量の進捗状況報告ツール。</param>
        /// <returns>ドキュメント構築の指示群の生成タスク。</returns>
        public override async Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, ThumbnailSize thumbnailSize, bool withAnnotations, bool forPrinting, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // Reports from every resolver call below go through this wrapper; the retry further
            // down receives the wrapper rather than the caller's original reporter.
            var progress = new TransferProgress(downloadProgress);

            var result = new List<IDXLayerFactory>();
            StorageFile imageFile;
            bool imageFileIsScaleUp = false;
            if (Content.PdfFile != null)
            {
                // Thumbnails come from the asset's pre-rendered image at FrameIndex, while the
                // full-size path uses the PDF itself with PageIndex.
                imageFile = await resourceResolver.GetAssetThumbnailFileAsync(Content.PdfFile.Asset, thumbnailSize, Content.PdfFile.FrameIndex, cancellationToken, progress);
                // Image properties are read only for Small requests, so a Medium or Large
                // thumbnail is never checked for scale-up.
                if (thumbnailSize == ThumbnailSize.Small)
                {
                    var properties = await imageFile.Properties.GetImagePropertiesAsync();
                    imageFileIsScaleUp = ThumbnailSpecifications.IsScaleUpRequired(properties.Width, properties.Height);
                }
            }
            else
            {
                imageFile = null;
            }
            if (imageFileIsScaleUp)
            {
                // The retry cannot loop. The second call runs with Medium, skips the Small-only
                // check, and leaves the flag false. For example, a Small request whose file needs
                // scale-up fetches the Small file, sets the flag, and then builds every layer from
                // the Medium file instead.
                thumbnailSize = ThumbnailSize.Medium;
                // The Small file fetched above is dropped and the whole layer list is built by the
                // retry, so none of the layers below are added twice.
                return await GetThumbnailLayerFactoriesAsync(resourceLoader, resourceResolver, thumbnailSize, withAnnotations, forPrinting, cancellationToken, progress);
            }
            else if (Content.PdfFile != null)
            {
                // The image layer is created with white as its color argument.
                result.Add(new DXImageLayerFactory(imageFile, Windows.UI.Colors.White));
                imageFile = null;
            }
            else
            {
                // With no PDF file, a solid layer of the content size and the invalid-card color
                // takes the base slot, so the list still starts with a base layer.
                result.Add(new DXColorLayerFactory(Content.Size, ThumbnailSpecifications.InvalidCardBackgroundColor));
            }
            // The Try call can return null. The list then omits the drawn layer, and the title and
            // annotation layers move up one position.
            var drawnLayerFactory = await resourceResolver.TryGetDrawnThumbnailLayerFactoryAsync(thumbnailSize, DrawnGadget, DocumentPageTag, DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, progress);
            if (drawnLayerFactory != null)
            {
                result.Add(drawnLayerFactory);
            }
            if (TitleGadget != null)
            {
                // The title's font family name is read from application resources under a fixed
                // key.
                result.Add(new DXTitleLayerFactory(TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), true)); 
            }
            // Annotations are fetched only on request and are always appended last, after the
            // title.
            if (withAnnotations)
            {
                var annotationLayerFactory = await resourceResolver.TryGetDrawnThumbnailLayerFactoryAsync(thumbnailSize, AnnotationGadget, DocumentPageTag, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, progress);
                if (annotationLayerFactory != null)
                {
                    result.Add(annotationLayerFactory);
                }
            }
            return result;
        }

        /// <summary>
        /// サムネイル用のレイヤー構築の指定をコレクションに非同期に取得します。
        /// 描画部分は、渡す既存のレイヤー構築の指定で置き換えます。
        /// </summary>
        /// <param name="resourceLoader">リソースローダー。</param>
        /// <param name="resourceResolver">リソースリゾルバ。</param>
        /// <param name="thumbnailSize">サムネイルサイズ。</param>
        /// <param name="replacementDrawnLayerFactory">描画置換用のレイヤー構築の指定。</param>
        /// <param name="cancellationToken">中止を監視する通知。</param>
        /// <param name="downloadProgress">他の実行と共有する入手量の進捗状況報告ツール。</param>
        /// <returns>ドキュメント構築の指示群の生成タスク。</returns>
        public override async Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesReplaceDrawnWithoutAnnotationAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, ThumbnailSize thumbnailSize, IDXLayerFactory replacementDrawnLayerFactory, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // The steps up to the base layer match the thumbnail builder above, including the
            // single Medium retry.
            var progress = new TransferProgress(downloadProgress);

            var result = new List<IDXLayerFactory>();
            StorageFile imageFile;
            bool imageFileIsScaleUp = false;
            if (Content.PdfFile != null)
            {
                imageFile = await resourceResolver.GetAssetThumbnailFileAsync(Content.PdfFile.Asset, thumbnailSize, Content.PdfFile.FrameIndex, cancellationToken, progress);
                if (thumbnailSize == ThumbnailSize.Small)
                {
                    var properties = await imageFile.Properties.GetImagePropertiesAsync();
                    imageFileIsScaleUp = ThumbnailSpecifications.IsScaleUpRequired(properties.Width, properties.Height);
                }
            }
            else
            {
                imageFile = null;
            }
            if (imageFileIsScaleUp)
            {
                thumbnailSize = ThumbnailSize.Medium;
                // The retry passes the same replacement factory, so the caller's layer survives
                // the size change.
                return await GetThumbnailLayerFactoriesReplaceDrawnWithoutAnnotationAsync(resourceLoader, resourceResolver, thumbnailSize, replacementDrawnLayerFactory, cancellationToken, progress);
            }
            else if (Content.PdfFile != null)
            {
                result.Add(new DXImageLayerFactory(imageFile, Windows.UI.Colors.White));
                imageFile = null;
            }
            else
            {
                result.Add(new DXColorLayerFactory(Content.Size, ThumbnailSpecifications.InvalidCardBackgroundColor));
            }
            // The caller's factory takes the drawn layer's slot without a null check or a resolver
            // lookup, so the order base, drawn, title matches the other builder.
            result.Add(replacementDrawnLayerFactory);
            if (TitleGadget != null)
            {
                result.Add(new DXTitleLayerFactory(TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), true)); 
            }
            // No annotation layer is ever added here, whatever the card holds.
            return result;
        }

        /// <summary>
        /// レイヤー群の構築のための指示群を非同期に取得します。
        /// </summary>
        /// <param name="resourceLoader">リソースローダー。</param>
        /// <param name="resourceResolver">リソースリゾルバ。</param>
        /// <param name="withAnnotations">注釈付きの意図を示す値。</param>
        /// <param name="forPrinting">印刷用の意図を示す値。</param>
        /// <param name="cancellationToken">中止を監視する通知。</param>
        /// <param name="downloadProgress">他の実行と共有する入手量の進捗状況報告ツール。</param>
        /// <returns>レイヤー構築の指示群の生成タスク。</returns>
        public override async Task<IEnumerable<IDXLayerFactory>> GetImageLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations, bool forPrinting, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            var progress = new TransferProgress(downloadProgress);

            var result = new List<IDXLayerFactory>();
            // The full-size path has no scale-up check. It uses the PDF asset file and renders the
            // page at Content.PageIndex.
            if (Content.PdfFile != null)
            {
                // Unlike the thumbnail path, this fetches the whole asset file, and progress is
                // reported through the shared wrapper.
                var pdfFile = await resourceResolver.GetAssetFileAsync(Content.PdfFile.Asset, cancellationToken, progress);
                result.Add(new DXPdfPageLayerFactory(pdfFile, Content.PageIndex));
            }
            else
            {
                result.Add(new DXColorLayerFactory(Content.Size, ThumbnailSpecifications.InvalidCardBackgroundColor));
            }
            // The drawn layer is requested at the content size, not at a thumbnail size; a null
            // result is skipped as in the thumbnail path.
            var drawnLayerFactory = await resourceResolver.TryGetDrawnLayerFactoryAsync(Content.Size, DrawnGadget, DocumentPageTag, DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, progress);
            if (drawnLayerFactory != null)
            {
                result.Add(drawnLayerFactory);
            }
            if (TitleGadget != null)
            {
                result.Add(new DXTitleLayerFactory(TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), true)); 
            }
            // The annotation layer is sized to the content as well and, when present, stays last
            // in the list.
            if (withAnnotations)
            {
                var annotationLayerFactory = await resourceResolver.TryGetDrawnLayerFactoryAsync(Content.Size, AnnotationGadget, DocumentPageTag, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, progress);
                if (annotationLayerFactory != null)
                {
                    result.Add(annotationLayerFactory);
                }
            }
            return result;
        }

        /// <summary>
        /// レイヤー群の構築のための指示群を非同期に取得します。
        /// </summary>
        /// <param name="resourceLoader">リソースローダー。</param>
        /// <param name="resourceResolver">リソースリゾルバ。</param>
        /// <param name="withAnnotations">注釈付きの意図を示す値。</param>
        /// <param name="cancellationToken">中止を監視する通知。</param>
        /// <param name="downloadProgress">他の実行と共有する入手量の進捗状況報告ツール。</param>
        /// <returns>レイヤー構築の指示群の生成タスク。</returns>
        public override async Task<IEnumerable<IDXLayerFactory>> GetVideoLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // Video reuses the full-size image layers with forPrinting set to true and passes the
            // original progress reporter straight through.
            return await GetImageLayerFactoriesAsync(resourceLoader, resourceResolver, withAnnotations, true, cancellationToken, downloadProgress);
        }
    }
}
