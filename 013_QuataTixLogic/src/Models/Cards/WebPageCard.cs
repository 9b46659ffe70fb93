using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.DX;
using QuataTix.Logic.Models.Cards.Contents;
using QuataTix.Logic.Models.Cards.Imaging;
using QuataTix.Logic.Models.Cards.WebPageCards;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Thumbnails;
using QuataTix.Logic.Services.Sessions;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Windows.UI;

namespace QuataTix.Logic.Models.Cards
{
    /// <summary>
    /// A card whose content is a saved web page. Each layer builder returns factories in
    /// back-to-front order and never includes null entries, except that the replace variant adds
    /// whatever factory it is given.
    /// </summary>
    public sealed class WebPageCard : Card<WebPageContent>
    {
        /// <summary>
        /// The constructor.
        /// </summary>
        public WebPageCard()
        {
            // Five seconds is the default display period. IsDurationFixed returns false, so this
            // value can be changed.
            this.DurationSeconds = 5.0;
        }
        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="id">ID</param>
        public WebPageCard(Guid id)
            : base(id)
        {
            // This uses the same default period as the parameterless constructor, so both paths
            // start out equal.
            this.DurationSeconds = 5.0;
        }


        #region ICard members.

        /// <summary>
        /// Obtains a value whether the card display period is fixed.
        /// </summary>
        public override bool IsDurationFixed { get { return false; } }

        /// <summary>
        /// Duplicates the card by replacing the identifier with a new one.
        /// </summary>
        /// <returns></returns>
        public override ICard ReId()
        {
            var newCard = new WebPageCard();
            // The copy goes into a card with a fresh identifier, so the duplicate shares content
            // but not the ID.
            this.CopyTo(newCard);

            return newCard;
        }
        /// <summary>
        /// Duplicates the card without changing the identifier.
        /// </summary>
        /// <returns></returns>
        public override ICard Clone()
        {
            // The identifier is passed in, so Clone keeps the ID and otherwise copies state the
            // same way as ReId.
            var newCard = new WebPageCard(this.Id);
            this.CopyTo(newCard);

            return newCard;
        }
        #endregion


        #region ICardContentsAccessor members.

        /// <summary>
        /// Obtains a thumbnail image layer factory collection representing the card asynchronously.
        /// </summary>
        /// <exception cref="ArgumentNullException">resourceLoader or assetResolver is null.</exception>
        /// <exception cref="TaskCanceledException">The task was canceled by cancellationToken.</exception>
        /// <exception cref="Exception">Any exception specific to the app is generated when any error has occurred.</exception>
        /// <param name="resourceLoader">Resource loader</param>
        /// <param name="resourceResolver">Resource resolver</param>
        /// <param name="thumbnailSize">Thumbnail size</param>
        /// <param name="withAnnotations">Obtains only layer factories to back, without an annotation.</param>
        /// <param name="forPrinting">Obtains a flag whether for printing.</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <param name="downloadProgress">Download progress hander</param>
        /// <returns>Thumbnail image layer factory collection</returns>
        public async override Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver,
                                                                                        ThumbnailSize thumbnailSize, bool withAnnotations, bool forPrinting,
                                                                                        CancellationToken cancellationToken,
                                                                                        IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // The collection of returns.
            var ret = new List<IDXLayerFactory>();
            // All downloads of this call, including a Large retry, feed this one wrapper, so the
            // caller sees one progress stream for the whole card.
            var progress = new TransferProgress(downloadProgress);

            // The order of adding layers is the drawing order, back first: snapshot or
            // placeholder, then drawn, then title, then annotations. Reordering changes which
            // layer covers which.
            if (this.Content.SnapshotFile != null)
            {
                // When available, obtain the snapshot realization file.
                var snapshotFile = await resourceResolver.GetAssetThumbnailFileAsync(this.Content.SnapshotFile.Asset,
                                                                                     thumbnailSize,
                                                                                     this.Content.SnapshotFile.FrameIndex,
                                                                                     cancellationToken, progress);

                // Reading image properties costs one more await on the downloaded file, so it is
                // done only for the size that can need the upgrade.
                if (thumbnailSize == ThumbnailSize.Normal)
                {
                    // When targeting a larger size thumbnail image, a check is also made whether you need to obtain another image.
                    // This because of the legacy implementation, the thumbnail image for 1024x1024 does not exist.
                    var properties = await snapshotFile.Properties.GetImagePropertiesAsync();
                    // Only the Normal request is checked: if the Normal snapshot is too small, the
                    // method restarts with ThumbnailSize.Large and returns that result, so
                    // everything built so far is dropped. The Large call never reaches this
                    // branch, which keeps the retry to a single extra pass.
                    if (ThumbnailSpecifications.IsScaleUpRequired(properties.Width, properties.Height))
                    {
                        // Perform termination processing on the spot to obtain a larger size thumbnail.
                        return await this.GetThumbnailLayerFactoriesAsync(resourceLoader, resourceResolver,
                                                                          ThumbnailSize.Large, withAnnotations, forPrinting,
                                                                          cancellationToken, progress);
                    }
                }

                // Transparent is passed as the color for the image layer, so no fill is added
                // behind the snapshot.
                ret.Add(new DXImageLayerFactory(snapshotFile, Colors.Transparent));
            }
            else
            {
                // Add a placeholder if it cannot get a snapshot.
                var placeholderIcon = PlaceholderIcons.WebPage;

                // The placeholder spans two layers, a solid color sized to the page content and
                // the icon path on top of it. Both are needed so the card is not transparent when
                // no snapshot exists.
                ret.Add(new DXColorLayerFactory(this.Content.Size, placeholderIcon.BackgroundColor));
                ret.Add(new DXPathLayerFactory(placeholderIcon.IconPathMarkup,
                                               placeholderIcon.IonPathLayout,
                                               placeholderIcon.IconFillColor,
                                               placeholderIcon.IconStrokeColor,
                                               placeholderIcon.IconStrokeTchikness));
            }

            // Get the painting layer when it exists.
            var drawnLayerFactory = await resourceResolver.TryGetDrawnThumbnailLayerFactoryAsync(thumbnailSize, this.DrawnGadget,
                                                                                                 this.DocumentPageTag,
                                                                                                 DocumentAttachmentLayerType.ExtensionLayer,
                                                                                                 cancellationToken, progress);
            // The resolver may return null when no drawing exists; the layer is skipped in that
            // case rather than adding a null entry.
            if (drawnLayerFactory != null) ret.Add(drawnLayerFactory);

            // When there is a title, obtains the title layer.
            if (this.TitleGadget != null) ret.Add(new DXTitleLayerFactory(this.TitleGadget,
                                                                          resourceLoader.GetString("TitleGadgetFontFamilyName"),
                                                                          true));

            // If you are using an annotation, gets the layer for the annotations.
            if (withAnnotations)
            {
                // This uses the annotation gadget with the AnnotationLayer type. The drawn layer
                // above uses the ExtensionLayer type with the drawn gadget, and the two must not
                // be swapped.
                var annotationLayerFactory = await resourceResolver.TryGetDrawnThumbnailLayerFactoryAsync(thumbnailSize, this.AnnotationGadget,
                                                                                                           this.DocumentPageTag,
                                                                                                           DocumentAttachmentLayerType.AnnotationLayer,
                                                                                                           cancellationToken, progress);
                // The annotation layer is optional in the same way and, when present, always goes
                // last so it sits above the title.
                if (annotationLayerFactory != null) ret.Add(annotationLayerFactory);
            }

            // The list is returned as IEnumerable; the order it was built in is the order it will
            // be drawn in.
            return ret;
        }

        /// <summary>
        /// Obtains a thumbnail image layer factory collection representing the card asynchronously, with the replaced drawn.
        /// </summary>
        /// <exception cref="ArgumentNullException">resourceLoader, resourceResolver or replacementDrawnLayerFactory is null.</exception>
        /// <exception cref="TaskCanceledException">The task was canceled by cancellationToken.</exception>
        /// <exception cref="Exception">Any exception specific to the app is generated when any error has occurred.</exception>
        /// <param name="resourceLoader">Resource loader</param>
        /// <param name="resourceResolver">Resource resolver</param>
        /// <param name="thumbnailSize">Thumbnail size</param>
        /// <param name="replacementDrawnLayerFactory">A layer factory of the replacement drawn</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <param name="downloadProgress">Download progress hander</param>
        /// <returns>Thumbnail image layer factory collection</returns>
        public async override Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesReplaceDrawnWithoutAnnotationAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver,
                                                                                                                               ThumbnailSize thumbnailSize, IDXLayerFactory replacementDrawnLayerFactory,
                                                                                                                               CancellationToken cancellationToken,
                                                                                                                               IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // The return collection.
            var ret = new List<IDXLayerFactory>();
            // A single wrapper is shared by the snapshot download and a possible Large retry.
            var progress = new TransferProgress(downloadProgress);

            if (this.Content.SnapshotFile != null)
            {
                // When available, obtain the snapshot realization file.
                var snapshotFile = await resourceResolver.GetAssetThumbnailFileAsync(this.Content.SnapshotFile.Asset,
                                                                                     thumbnailSize,
                                                                                     this.Content.SnapshotFile.FrameIndex,
                                                                                     cancellationToken, progress);

                // This mirrors the Normal-size check of GetThumbnailLayerFactoriesAsync. Changes
                // to the upgrade rule must be made in both methods.
                if (thumbnailSize == ThumbnailSize.Normal)
                {
                    // When targeting a larger size thumbnail image, a check is also made whether you need to obtain another image.
                    // This because of the legacy implementation, the thumbnail image for 1024x1024 does not exist.
                    var properties = await snapshotFile.Properties.GetImagePropertiesAsync();
                    // Same one-step upgrade as the annotated variant. The replacement drawn layer
                    // is forwarded as is, so the Large pass places the same factory.
                    if (ThumbnailSpecifications.IsScaleUpRequired(properties.Width, properties.Height))
                    {
                        // Perform termination processing on the spot to obtain a larger size thumbnail.
                        return await this.GetThumbnailLayerFactoriesReplaceDrawnWithoutAnnotationAsync(resourceLoader, resourceResolver,
                                                                                                       ThumbnailSize.Large, replacementDrawnLayerFactory,
                                                                                                       cancellationToken, progress);
                    }
                }

                ret.Add(new DXImageLayerFactory(snapshotFile, Colors.Transparent));
            }
            else
            {
                // Add a placeholder if it cannot get a snapshot.
                var placeholderIcon = PlaceholderIcons.WebPage;

                // Same two-layer placeholder as the other builders. Its background is sized to
                // Content.Size, not to the thumbnail size.
                ret.Add(new DXColorLayerFactory(this.Content.Size, placeholderIcon.BackgroundColor));
                ret.Add(new DXPathLayerFactory(placeholderIcon.IconPathMarkup,
                                               placeholderIcon.IonPathLayout,
                                               placeholderIcon.IconFillColor,
                                               placeholderIcon.IconStrokeColor,
                                               placeholderIcon.IconStrokeTchikness));
            }

            // Add a replacement drawn layer factory.
            ret.Add(replacementDrawnLayerFactory);

            // When there is a title, obtains the title layer.
            if (this.TitleGadget != null) ret.Add(new DXTitleLayerFactory(this.TitleGadget,
                                                                          resourceLoader.GetString("TitleGadgetFontFamilyName"),
                                                                          true));

            // No annotation layer is ever added here, whatever the card holds.
            return ret;
        }


        /// <summary>
        /// Obtains an image layer factory collection representing the card asynchronously.
        /// </summary>
        /// <exception cref="ArgumentNullException">resourceLoader or resourceResolver is null.</exception>
        /// <exception cref="TaskCanceledException">The task was canceled by cancellationToken.</exception>
        /// <exception cref="Exception">Any exception specific to the app is generated when any error has occurred.</exception>
        /// <param name="resourceLoader">Resource loader</param>
        /// <param name="resourceResolver">Resource resolver</param>
        /// <param name="withAnnotations">Obtains only layer factories to back, without an annotation.</param>
        /// <param name="forPrinting">Obtains a flag whether for printing.</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <param name="downloadProgress">Download progress hander</param>
        /// <returns>Image layer factory collection</returns>
        public async override Task<IEnumerable<IDXLayerFactory>> GetImageLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver,
                                                                                             bool withAnnotations, bool forPrinting,
                                                                                             CancellationToken cancellationToken,
                                                                                             IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // The return collection.
            var ret = new List<IDXLayerFactory>();
            // The snapshot, drawn and annotation downloads report through this one wrapper.
            var progress = new TransferProgress(downloadProgress);

            if (this.Content.SnapshotFile != null)
            {
                // When available, obtain the snapshot realization file.
                var snapshotFile = await resourceResolver.GetAssetFileAsync(this.Content.SnapshotFile.Asset, cancellationToken, progress);

                ret.Add(new DXImageLayerFactory(snapshotFile, Colors.Transparent));
            }
            else
            {
                // Add a placeholder if it cannot get a snapshot.
                var placeholderIcon = PlaceholderIcons.WebPage;

                // The full image path uses the same two-layer placeholder, sized to Content.Size.
                ret.Add(new DXColorLayerFactory(this.Content.Size, placeholderIcon.BackgroundColor));
                ret.Add(new DXPathLayerFactory(placeholderIcon.IconPathMarkup,
                                               placeholderIcon.IonPathLayout,
                                               placeholderIcon.IconFillColor,
                                               placeholderIcon.IconStrokeColor,
                                               placeholderIcon.IconStrokeTchikness));
            }

            // Get the painting layer when it exists.
            var drawnLayerFactory = await resourceResolver.TryGetDrawnLayerFactoryAsync(this.Content.Size, this.DrawnGadget,
                                                                                        this.DocumentPageTag,
                                                                                        DocumentAttachmentLayerType.ExtensionLayer,
                                                                                        cancellationToken, progress);
            // A missing drawn layer is left out, so the list can hold just the snapshot or
            // placeholder layers and the title.
            if (drawnLayerFactory != null) ret.Add(drawnLayerFactory);

            // When there is a title, obtains the title layer.
            if (this.TitleGadget != null) ret.Add(new DXTitleLayerFactory(this.TitleGadget,
                                                                          resourceLoader.GetString("TitleGadgetFontFamilyName"),
                                                                          true));

            // If you are using an annotation, gets the layer for the annotations.
            if (withAnnotations)
            {
                // Full images size the annotation layer to Content.Size, matching the drawn layer,
                // rather than to a thumbnail size.
                var annotationLayerFactory = await resourceResolver.TryGetDrawnLayerFactoryAsync(this.Content.Size, this.AnnotationGadget,
                                                                                                 this.DocumentPageTag,
                                                                                                 DocumentAttachmentLayerType.AnnotationLayer,
                                                                                                 cancellationToken, progress);
                if (annotationLayerFactory != null) ret.Add(annotationLayerFactory);
            }

            // forPrinting is not read in this method, so printing and display produce the same
            // layers.
            return ret;
        }


        /// <summary>
        /// Obtains a video layer factory collection representing the card asynchronously.
        /// </summary>
        /// <exception cref="ArgumentNullException">resourceLoader or resourceResolver is null.</exception>
        /// <exception cref="TaskCanceledException">The task was canceled by cancellationToken.</exception>
        /// <exception cref="Exception">Any exception specific to the app is generated when any error has occurred.</exception>
        /// <param name="resourceLoader">Resource loader</param>
        /// <param name="resourceResolver">Resource resolver</param>
        /// <param name="withAnnotations">Obtains only layer factories to back, without an annotation.</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <param name="downloadProgress">Download progress hander</param>
        /// <returns>Video layer factory collection</returns>
        public async override Task<IEnumerable<IDXLayerFactory>> GetVideoLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver,
                                                                                             bool withAnnotations,
                                                                                             CancellationToken cancellationToken,
                                                                                             IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // Currently, return into an image layer factory.
            return await this.GetImageLayerFactoriesAsync(resourceLoader, resourceResolver, withAnnotations, true, cancellationToken, downloadProgress);
        }
        #endregion
    }
}
