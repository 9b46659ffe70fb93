/*
 * A card with color content and a five-second default duration that is not fixed, so it can be
 * changed. It renders by building an ordered list of layer factories for thumbnails, full images
 * and video. The list holds the color background first, then the drawn extension layer when the
 * resolver supplies one, then a title layer when a title gadget exists, and last the annotation
 * layer when annotations are requested. Video output goes through the image path, and copies come
 * from CopyTo, with or without the current Id.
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
using QuataTix.Services.Sessions;
using Prism.Windows.AppModel;

namespace QuataTix.Models.Cards
{
    public sealed class DrawnCard : Card<ColorContent>
    {
        public DrawnCard()
        {
            // Both constructors set the same five-second default, so a card starts with the same
            // duration whichever way it is built.
            DurationSeconds = 5;
        }

        public DrawnCard(Guid id) : base(id)
        {
            DurationSeconds = 5;
        }

        public override bool IsDurationFixed => false;

        /// <summary>
        /// Builds the copy through the parameterless constructor and does not pass Id, so the new
        /// card does not take this card's identity; CopyTo then transfers the rest of the state.
        /// </summary>
        public override ICard ReId()
        {
            var card = new DrawnCard();
            CopyTo(card);
            return card;
        }

        public override ICard Clone()
        {
            // Unlike ReId, this passes the current Id, so the copy keeps this card's identity.
            var card = new DrawnCard(Id);
            CopyTo(card);
            return card;
        }

        public override async Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, ThumbnailSize thumbnailSize, bool withAnnotations, bool forPrinting, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            var layerFactories = new List<IDXLayerFactory>();
            // One progress wrapper is shared by the drawn and annotation lookups, so both
            // downloads report through the same object.
            var transferProgress = new TransferProgress(downloadProgress);
            // The background is sized from the content and added first, so it always leads the
            // returned list.
            layerFactories.Add(new DXColorLayerFactory(Content.Size, Content.Backcolor));
            // The resolver may return null for this gadget; the layer is then left out and the
            // list keeps only the layers that were found.
            var drawnLayerFactory = await resourceResolver.TryGetDrawnThumbnailLayerFactoryAsync(thumbnailSize, DrawnGadget, DocumentPageTag, DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, transferProgress);
            if (drawnLayerFactory != null)
            {
                layerFactories.Add(drawnLayerFactory);
            }
            if (TitleGadget != null)
            {
                // The title font family name is read from resources by key on each call.
                layerFactories.Add(new DXTitleLayerFactory(TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), true));
            }
            if (withAnnotations)
            {
                // Uses the same thumbnail size and page tag as the drawn layer, but asks for the
                // annotation layer type.
                var annotationLayerFactory = await resourceResolver.TryGetDrawnThumbnailLayerFactoryAsync(thumbnailSize, AnnotationGadget, DocumentPageTag, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, transferProgress);
                if (annotationLayerFactory != null)
                {
                    layerFactories.Add(annotationLayerFactory);
                }
            }
            return layerFactories;
        }

        /// <summary>
        /// Completes at once with no awaits; the supplied factory takes the drawn layer's slot, and
        /// this path never adds annotations.
        /// </summary>
        public override Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesReplaceDrawnWithoutAnnotationAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, ThumbnailSize thumbnailSize, IDXLayerFactory replacementDrawnLayerFactory, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            var layerFactories = new List<IDXLayerFactory>()
            {
                new DXColorLayerFactory(Content.Size, Content.Backcolor),
                replacementDrawnLayerFactory
            };
            if (TitleGadget != null)
            {
                layerFactories.Add(new DXTitleLayerFactory(TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), true));
            }
            return Task.FromResult<IEnumerable<IDXLayerFactory>>(layerFactories);
        }

        public override async Task<IEnumerable<IDXLayerFactory>> GetImageLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations, bool forPrinting, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            var layerFactories = new List<IDXLayerFactory>();
            var transferProgress = new TransferProgress(downloadProgress);
            layerFactories.Add(new DXColorLayerFactory(Content.Size, Content.Backcolor));
            // Full images ask for the drawn layer at the content's own size, not at a thumbnail
            // size.
            var drawnLayerFactory = await resourceResolver.TryGetDrawnLayerFactoryAsync(Content.Size, DrawnGadget, DocumentPageTag, DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, transferProgress);
            if (drawnLayerFactory != null)
            {
                layerFactories.Add(drawnLayerFactory);
            }
            if (TitleGadget != null)
            {
                layerFactories.Add(new DXTitleLayerFactory(TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), true));
            }
            if (withAnnotations)
            {
                var annotationLayer = await resourceResolver.TryGetDrawnLayerFactoryAsync(Content.Size, AnnotationGadget, DocumentPageTag, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, transferProgress);
                if (annotationLayer != null)
                {
                    layerFactories.Add(annotationLayer);
                }
            }
            return layerFactories;
        }

        public override async Task<IEnumerable<IDXLayerFactory>> GetVideoLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // Video output reuses the full-image layers, always passing forPrinting as true.
            return await GetImageLayerFactoriesAsync(resourceLoader, resourceResolver, withAnnotations, forPrinting: true, cancellationToken: cancellationToken, downloadProgress: downloadProgress);
        }
    }
}
