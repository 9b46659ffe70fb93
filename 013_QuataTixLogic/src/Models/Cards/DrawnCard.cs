/*
 * Defines a card whose content is a background color with a drawn layer on top, and builds the
 * lists of layer factories used to render it as a thumbnail, a full image or video frames. Each
 * builder adds layers in the same order: a color layer sized to the content, then the drawn layer
 * from the resource resolver, then the title layer when a title gadget exists, then, only when
 * requested, the annotation layer. A null factory from the resolver is skipped, so a card with
 * nothing drawn still renders its color and title. The video builder reuses the image builder, and
 * the one thumbnail variant swaps in a caller-supplied drawn layer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Windows.Data.Json;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNiaDX;
using QuataTix.Logic.Models.Cards.Actions;
using QuataTix.Logic.Models.Cards.Contents;
using QuataTix.Logic.Models.Cards.Gadgets;
using QuataTix.Logic.Models.Cards.Imaging;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.RuntimeExtensions;
using QuataTix.Logic.Serializer;
using QuataTix.Logic.Services.Gadgets;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.Tasks;
using QuataTix.Logic.Models.Cards.Stacking;
using QuataTix.Logic.Models.Cards.Ranging;
using System.Threading;
using QuataTix.Resources;
using System.Runtime.CompilerServices;

namespace QuataTix.Logic.Models.Cards
{
    /// <summary>
    /// カード
    /// </summary>
    public sealed class DrawnCard : Card<ColorContent>
    {
        #region Lifecycle

        /// <summary>
        /// Both constructors set the same 5-second default duration before any copying happens.
        /// </summary>
        public DrawnCard()
        {
            this.DurationSeconds = 5.00d;
        }

        public DrawnCard(Guid id)
            : base(id)
        {
            this.DurationSeconds = 5.00d;
        }

        #endregion

        /// <summary>
        /// Always false for this card type, so the 5-second value is a default rather than a fixed
        /// length.
        /// </summary>
        public override bool IsDurationFixed { get { return false; } }

        /// <summary>
        /// Builds the copy with the parameterless constructor, unlike Clone, which passes the
        /// current Id in before CopyTo runs.
        /// </summary>
        public override ICard ReId()
        {
            DrawnCard newCard = new DrawnCard();
            this.CopyTo(newCard);
            return newCard;
        }

        /// <summary>
        /// The copy is constructed with this card's Id, then CopyTo fills in the remaining state.
        /// </summary>
        public override ICard Clone()
        {
            DrawnCard newCard = new DrawnCard(this.Id);
            this.CopyTo(newCard);
            return newCard;
        }

        public async override Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesAsync(
            IResourceLoader resourceLoader, IResourceResolver resourceResolver,
            ThumbnailSize thumbnailSize, bool withAnnotations, bool forPrinting,
            CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            var list = new List<IDXLayerFactory>();
            // One TransferProgress wraps the caller's progress and is shared by both resolver
            // calls, so drawn and annotation downloads report through the same object.
            var transferProgress = new TransferProgress(downloadProgress);

            // The color layer goes in first and uses the content size, not the thumbnail size.
            list.Add(new DXColorLayerFactory(this.Content.Size, this.Content.Backcolor));

            var drawnFactory = await resourceResolver.TryGetDrawnThumbnailLayerFactoryAsync(
                thumbnailSize, this.DrawnGadget, this.DocumentPageTag, DocumentAttachmentLayerType.ExtensionLayer,
                cancellationToken, transferProgress);
            // A null result means no drawn layer is available; the card still gets its color and
            // title layers.
            if (drawnFactory != null) list.Add(drawnFactory);

            if (this.TitleGadget != null)
            {
                // The title font family comes from the resource string keyed
                // TitleGadgetFontFamilyName.
                list.Add(new DXTitleLayerFactory(this.TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), true));
            }

            // Annotations are fetched only on request; forPrinting does not change the result
            // here.
            if (withAnnotations)
            {
                var annotationFactory = await resourceResolver.TryGetDrawnThumbnailLayerFactoryAsync(
                    thumbnailSize, this.AnnotationGadget, this.DocumentPageTag, DocumentAttachmentLayerType.AnnotationLayer, 
                    cancellationToken, transferProgress);
                if (annotationFactory != null) list.Add(annotationFactory);
            }

            return list;
        }

        /// <summary>
        /// Runs synchronously and returns a completed task, with no resolver call or download
        /// progress.
        /// </summary>
        public override Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesReplaceDrawnWithoutAnnotationAsync(
            IResourceLoader resourceLoader, IResourceResolver resourceResolver, 
            ThumbnailSize thumbnailSize, IDXLayerFactory replacementDrawnLayerFactory, 
            CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // The caller's drawn layer takes the resolved drawn layer's place and is added as
            // given. No annotation layer is ever added.
            var ret = new List<IDXLayerFactory>
            {
                new DXColorLayerFactory(this.Content.Size, this.Content.Backcolor),
                replacementDrawnLayerFactory,
            };

            if (this.TitleGadget != null)
            {
                ret.Add(new DXTitleLayerFactory(this.TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), true));
            }

            return Task.FromResult<IEnumerable<IDXLayerFactory>>(ret);
        }

        public async override Task<IEnumerable<IDXLayerFactory>> GetImageLayerFactoriesAsync(
            IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations, bool forPrinting,
            CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            var list = new List<IDXLayerFactory>();
            var transferProgress = new TransferProgress(downloadProgress);

            list.Add(new DXColorLayerFactory(this.Content.Size, this.Content.Backcolor));

            // Unlike the thumbnail path, the drawn layer is requested at the full content size.
            var drawnFactory = await resourceResolver.TryGetDrawnLayerFactoryAsync(this.Content.Size, this.DrawnGadget, this.DocumentPageTag, DocumentAttachmentLayerType.ExtensionLayer, cancellationToken, transferProgress);
            if (drawnFactory != null) list.Add(drawnFactory);

            if (this.TitleGadget != null)
            {
                list.Add(new DXTitleLayerFactory(this.TitleGadget, resourceLoader.GetString("TitleGadgetFontFamilyName"), true));
            }

            if (withAnnotations)
            {
                var annotationFactory = await resourceResolver.TryGetDrawnLayerFactoryAsync(this.Content.Size, this.AnnotationGadget, this.DocumentPageTag, DocumentAttachmentLayerType.AnnotationLayer, cancellationToken, transferProgress);
                if (annotationFactory != null) list.Add(annotationFactory);
            }

            return list;
        }

        public async override Task<IEnumerable<IDXLayerFactory>> GetVideoLayerFactoriesAsync(
            IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations, 
            CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // Video frames use the full image layers, with forPrinting passed as true.
            return await this.GetImageLayerFactoriesAsync(resourceLoader, resourceResolver, withAnnotations, true, cancellationToken, downloadProgress);
        }
    }
}
