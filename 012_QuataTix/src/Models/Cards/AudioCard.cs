/*
 * Defines a sealed card type for audio content that builds the lists of layer factories used to
 * render it as a full image, a thumbnail or a video frame. Each list starts with a solid color
 * layer sized from the content, adds a title layer when a title gadget exists, then the drawn
 * extension layer and, if requested, the annotation layer. Drawn and annotation layers come from
 * the resource resolver and are skipped when it returns null. ReId and Clone both copy the card's
 * state through CopyTo and differ only in which constructor makes the copy.
 */
using QuataTix.Services.Sessions;
using Prism.Windows.AppModel;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Models.Cards.Contents;

using QuataTix.Models.Cards.Imaging;
using Microsoft.Graphics.Canvas;
using QuataTix.Models.Documents;
using DravoNia.UI;

namespace QuataTix.Models.Cards
{
    /// <summary>
    /// オーディオカードを表します。
    /// </summary>
    public sealed class AudioCard : Card<AudioContent>
    {
        /// <summary>
        /// コンストラクター
        /// </summary>
        public AudioCard()
        { }

        /// <summary>
        /// id指定付きコンストラクター
        /// </summary>
        /// <param name="id">id</param>
        public AudioCard(Guid id) : base(id) { }

        /// <summary>
        /// Always reports a fixed duration for this card type.
        /// </summary>
        public override Boolean IsDurationFixed
        {
            get { return true; }
        }

        /// <summary>
        /// Builds the copy with the parameterless constructor, unlike Clone, which passes the
        /// current Id on.
        /// </summary>
        public override ICard ReId()
        {
            var card = new AudioCard();
            CopyTo(card);
            return card;
        }
        /// <summary>
        /// Keeps the same Id as this card, so the result is a copy of the same card rather than a
        /// new one.
        /// </summary>
        public override ICard Clone()
        {
            AudioCard card = new AudioCard(Id);
            CopyTo(card);
            return card;
        }
        /// <summary>
        /// Asks the resolver for thumbnail-sized drawn layers; the optional layers are awaited one
        /// after the other, so the annotation request starts only after the drawn one finishes.
        /// </summary>
        public async override Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, ThumbnailSize thumbnailSize, bool withAnnotations, bool forPrinting, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            var forDownloadProgress = new TransferProgress(downloadProgress);
            var thumbLayerFactories = new List<IDXLayerFactory>();
            // The color layer always comes first, so the list is never empty even when every
            // optional layer is missing.
            thumbLayerFactories.Add(new DXColorLayerFactory(this.Content.Size, this.Content.Backcolor));
            // A title layer is added only when a title gadget exists, with its font family name
            // read from the resource loader.
            if (this.TitleGadget != null)
            {
                thumbLayerFactories.Add(new DXTitleLayerFactory(this.TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), false));
            }
            {
                // The drawn gadget is resolved as the extension layer; a null result leaves it out
                // instead of adding an empty entry.
                var f = await resourceResolver.TryGetDrawnThumbnailLayerFactoryAsync(thumbnailSize, this.DrawnGadget, this.DocumentPageTag, DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, forDownloadProgress);
                if (f != null) thumbLayerFactories.Add(f);
            }
            // Annotations are only looked up when the caller asks for them.
            if (withAnnotations)
            {
                var f = await resourceResolver.TryGetDrawnThumbnailLayerFactoryAsync(thumbnailSize, this.AnnotationGadget, this.DocumentPageTag, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, forDownloadProgress);
                if (f != null) thumbLayerFactories.Add(f);
            }
            return thumbLayerFactories;
        }
        /// <summary>
        /// Needs no awaiting, so the list is returned through Task.FromResult, and it never
        /// includes an annotation layer.
        /// </summary>
        public override Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesReplaceDrawnWithoutAnnotationAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, ThumbnailSize thumbnailSize, IDXLayerFactory replacementDrawnLayerFactory, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            var thumbLayerFactories = new List<IDXLayerFactory>() { new DXColorLayerFactory(this.Content.Size, this.Content.Backcolor) };
            if (this.TitleGadget != null)
            {
                thumbLayerFactories.Add(new DXTitleLayerFactory(this.TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), false));
            }
            // The caller's factory takes the place of the drawn layer the resolver would otherwise
            // supply.
            thumbLayerFactories.Add(replacementDrawnLayerFactory);
            return Task.FromResult<IEnumerable<IDXLayerFactory>>(thumbLayerFactories);
        }
        /// <summary>
        /// Same layer order as the thumbnail version, but drawn layers are requested at the
        /// content's full size rather than at a thumbnail size.
        /// </summary>
        public async override Task<IEnumerable<IDXLayerFactory>> GetImageLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations, bool forPrinting, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            var forDownloadProgress = new TransferProgress(downloadProgress);
            var layerFactories = new List<IDXLayerFactory>();
            layerFactories.Add(new DXColorLayerFactory(this.Content.Size, this.Content.Backcolor));
            if (this.TitleGadget != null)
            {
                layerFactories.Add(new DXTitleLayerFactory(this.TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), false));
            }
            {
                var f = await resourceResolver.TryGetDrawnLayerFactoryAsync(this.Content.Size, this.DrawnGadget, this.DocumentPageTag, DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, forDownloadProgress);
                if (f != null) layerFactories.Add(f);
            }
            if (withAnnotations)
            {
                var f = await resourceResolver.TryGetDrawnLayerFactoryAsync(this.Content.Size, this.AnnotationGadget, this.DocumentPageTag, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, forDownloadProgress);
                if (f != null) layerFactories.Add(f);
            }
            return layerFactories;
        }
        public async override Task<IEnumerable<IDXLayerFactory>> GetVideoLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // A video frame reuses the image layers, passing true for forPrinting.
            return await this.GetImageLayerFactoriesAsync(resourceLoader, resourceResolver, withAnnotations, true, cancellationToken, downloadProgress);
        }
    }

}
