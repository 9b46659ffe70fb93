/*
 * Represents one PDF page as a card with a five-second default duration, and builds ordered lists
 * of layer factories for thumbnails, full images and video frames. Each list starts with one base
 * layer: a page thumbnail, the rendered page, or a placeholder fill when no PDF file is set. The
 * optional drawn, title and annotation layers follow it, in that order. A Medium thumbnail whose
 * image is too small is rebuilt at Large size. Video output reuses the full-image path.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Models.Cards.Contents;
using QuataTix.Logic.Models.Cards.Imaging;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Thumbnails;
using QuataTix.Logic.Services.Sessions;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.UI;

namespace QuataTix.Logic.Models.Cards
{
    public sealed class PdfPageCard : Card<PdfPageContent>
    {
        #region ctors

        /// <summary>
        /// The parameterless constructor leaves the id to the base class; ReId relies on this to
        /// produce a card with its own id.
        /// </summary>
        public PdfPageCard()
        {
            this.DurationSeconds = 5d;
        }

        /// <summary>
        /// Keeps the given id; Clone uses this so the copy shares this card's identity.
        /// </summary>
        public PdfPageCard(Guid id)
            : base(id)
        {
            this.DurationSeconds = 5d;
        }

        #endregion

        #region properties

        /// <summary>
        /// Reports the duration as adjustable, so the five seconds set by both constructors is a
        /// default only.
        /// </summary>
        public override bool IsDurationFixed { get { return false; } }

        #endregion

        #region methods

        /// <summary>
        /// Unlike Clone, this builds the copy through the parameterless constructor instead of
        /// passing this card's Id, then lets CopyTo carry the remaining state across.
        /// </summary>
        public override ICard ReId()
        {
            var result = new PdfPageCard();
            this.CopyTo(result);
            return result;
        }

        public override ICard Clone()
        {
            var result = new PdfPageCard(this.Id);
            this.CopyTo(result);
            return result;
        }

        /// <summary>
        /// Builds the thumbnail layer stack in this order: base layer, drawn extension layer, title
        /// layer, then the annotation layer only if withAnnotations is set.
        /// </summary>
        public override async Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, ThumbnailSize thumbnailSize, bool withAnnotations, bool forPrinting, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // One wrapped progress reporter is shared by every resolver call below, so all
            // downloads report through the same object.
            var transferProgress = new TransferProgress(downloadProgress);
            var layerFactories = new List<IDXLayerFactory>();
            if (this.Content.PdfFile != null)
            {
                var file = await resourceResolver.GetAssetThumbnailFileAsync(this.Content.PdfFile.Asset, thumbnailSize, this.Content.PdfFile.FrameIndex, cancellationToken, transferProgress).ConfigureAwait(false);
                // Only Medium is checked. The retry asks for Large, which skips this check, so the
                // method recurses at most once. For example, Medium that needs scaling leads to
                // one Large call, whose result is returned as is.
                if (thumbnailSize == ThumbnailSize.Medium)
                {
                    var imageProperties = await file.Properties.GetImagePropertiesAsync();
                    if (ThumbnailSpecifications.IsScaleUpRequired(imageProperties.Width, imageProperties.Height))
                    {
                        // The Medium file fetched above is dropped; every layer is rebuilt at
                        // Large size by the nested call.
                        return await this.GetThumbnailLayerFactoriesAsync(resourceLoader, resourceResolver, ThumbnailSize.Large, withAnnotations, forPrinting, cancellationToken, transferProgress).ConfigureAwait(false);
                    }
                }

                layerFactories.Add(new DXImageLayerFactory(file, Colors.White));
            }
            else
            {
                // With no PDF file the base slot still gets a layer, a fill at the content size in
                // the invalid-card colour, so the later layers keep their place in the stack.
                layerFactories.Add(new DXColorLayerFactory(this.Content.Size, ThumbnailSpecifications.InvalidCardBackgroundColor));
            }

            // The resolver returns null when there is nothing drawn, and that layer is then left
            // out.
            var drawnLayerFactory = await resourceResolver.TryGetDrawnThumbnailLayerFactoryAsync(thumbnailSize, this.DrawnGadget, this.DocumentPageTag, DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, transferProgress).ConfigureAwait(false);
            if (drawnLayerFactory != null)
            {
                layerFactories.Add(drawnLayerFactory);
            }
            if (this.TitleGadget != null)
            {
                // The title font family comes from the resource string with this key, not from the
                // gadget itself.
                layerFactories.Add(new DXTitleLayerFactory(this.TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), true));
            }
            if (withAnnotations)
            {
                var annotationLyerFactory = await resourceResolver.TryGetDrawnThumbnailLayerFactoryAsync(thumbnailSize, this.AnnotationGadget, this.DocumentPageTag, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, transferProgress).ConfigureAwait(false);
                if (annotationLyerFactory != null)
                {
                    layerFactories.Add(annotationLyerFactory);
                }
            }

            return layerFactories;
        }

        /// <summary>
        /// Same stack as the thumbnail method, except the caller's replacementDrawnLayerFactory
        /// fills the drawn slot and no annotation layer is added.
        /// </summary>
        public override async Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesReplaceDrawnWithoutAnnotationAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, ThumbnailSize thumbnailSize, IDXLayerFactory replacementDrawnLayerFactory, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            var transferProgress = new TransferProgress(downloadProgress);
            var layerFactories = new List<IDXLayerFactory>();
            if (this.Content.PdfFile != null)
            {
                var file = await resourceResolver.GetAssetThumbnailFileAsync(this.Content.PdfFile.Asset, thumbnailSize, this.Content.PdfFile.FrameIndex, cancellationToken, transferProgress).ConfigureAwait(false);
                if (thumbnailSize == ThumbnailSize.Medium)
                {
                    var imageProperties = await file.Properties.GetImagePropertiesAsync();
                    if (ThumbnailSpecifications.IsScaleUpRequired(imageProperties.Width, imageProperties.Height))
                    {
                        // Recurses at Large size for the same reason as the thumbnail method,
                        // passing the same replacement factory through.
                        return await this.GetThumbnailLayerFactoriesReplaceDrawnWithoutAnnotationAsync(resourceLoader, resourceResolver, ThumbnailSize.Large, replacementDrawnLayerFactory, cancellationToken, transferProgress).ConfigureAwait(false);
                    }
                }

                layerFactories.Add(new DXImageLayerFactory(file, Colors.White));
            }
            else
            {
                layerFactories.Add(new DXColorLayerFactory(this.Content.Size, ThumbnailSpecifications.InvalidCardBackgroundColor));
            }
            // Added as given, taking the slot the resolved extension layer holds in the other
            // builders.
            layerFactories.Add(replacementDrawnLayerFactory);
            if (this.TitleGadget != null)
            {
                layerFactories.Add(new DXTitleLayerFactory(this.TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), true));
            }

            return layerFactories;
        }

        /// <summary>
        /// Full-size variant: instead of a thumbnail it fetches the whole PDF asset, and the drawn
        /// layers are resolved at the content size.
        /// </summary>
        public override async Task<IEnumerable<IDXLayerFactory>> GetImageLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations, bool forPrinting, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            var transferProgress = new TransferProgress(downloadProgress);

            var layerFactories = new List<IDXLayerFactory>();
            if (this.Content.PdfFile != null)
            {
                var file = await resourceResolver.GetAssetFileAsync(this.Content.PdfFile.Asset, cancellationToken, transferProgress).ConfigureAwait(false);
                // The page is chosen by Content.PageIndex here, while the thumbnail paths pass
                // PdfFile.FrameIndex to the resolver.
                layerFactories.Add(new DXPdfPageLayerFactory(file, this.Content.PageIndex));
            }
            else
            {
                layerFactories.Add(new DXColorLayerFactory(this.Content.Size, ThumbnailSpecifications.InvalidCardBackgroundColor));
            }

            var drawnLayerFactory = await resourceResolver.TryGetDrawnLayerFactoryAsync(this.Content.Size, this.DrawnGadget, this.DocumentPageTag, DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, transferProgress).ConfigureAwait(false);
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
                var annotationLyerFactory = await resourceResolver.TryGetDrawnLayerFactoryAsync(this.Content.Size, this.AnnotationGadget, this.DocumentPageTag, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, transferProgress).ConfigureAwait(false);
                if (annotationLyerFactory != null)
                {
                    layerFactories.Add(annotationLyerFactory);
                }
            }

            return layerFactories;
        }

        /// <summary>
        /// Video frames reuse the full-image stack, with forPrinting fixed to true.
        /// </summary>
        public override async Task<IEnumerable<IDXLayerFactory>> GetVideoLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            return await this.GetImageLayerFactoriesAsync(resourceLoader, resourceResolver, withAnnotations, true, cancellationToken, downloadProgress).ConfigureAwait(false);
        }

        #endregion
    }
}
