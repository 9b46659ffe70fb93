using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Series;
using DravoNia.UI;
using QuataTix.Models.Assets;
using QuataTix.Models.Cards.Contents;
using QuataTix.Models.Cards.Gadgets;
using QuataTix.Models.Cards.Imaging;
using QuataTix.Models.Cards.Metadata;
using QuataTix.Models.Documents;
using QuataTix.Services.Sessions;
using Prism.Windows.AppModel;
using Windows.Foundation;

namespace QuataTix.Models.Cards
{
    /// <summary>
    /// Represents a card.
    /// </summary>
    public interface ICard : INode<ICard>, IAssetHolder
    {
        /// <summary>
        /// Gets globally unique card id.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// Position on note page.
        /// </summary>
        Point Position { get; set; }

        /// <summary>
        /// Display duration.
        /// </summary>
        double DurationSeconds { get; set; }

        /// <summary>
        /// Whether display duration is fixed.
        /// </summary>
        bool IsDurationFixed { get; }

        /// <summary>
        /// Content to display.
        /// </summary>
        IContent Content { get; set; }

        /// <summary>
        /// Gets attached gadget collection.
        /// </summary>
        IEnumerable<IGadget> Gadgets { get; }

        /// <summary>
        /// Title gadget.
        /// </summary>
        TitleGadget TitleGadget { get; set; }

        /// <summary>
        /// Drawing area gadget.
        /// </summary>
        DrawnGadget DrawnGadget { get; set; }

        /// <summary>
        /// Annotation gadget.
        /// </summary>
        DrawnGadget AnnotationGadget { get; set; }

        /// <summary>
        /// Document link info.
        /// </summary>
        DocumentPageTag DocumentPageTag { get; set; }

        /// <summary>
        /// BGM gadget.
        /// </summary>
        BgmGadget BgmGadget { get; set; }

        /// <summary>
        /// Narration gadget.
        /// </summary>
        NarrationGadget NarrationGadget { get; set; }

        /// <summary>
        /// Transition effect gadget.
        /// </summary>
        TransitionGadget TransitionGadget { get; set; }

        /// <summary>
        /// Card author.
        /// </summary>
        UserTag Author { get; set; }

        /// <summary>
        /// Replaces card id.
        /// </summary>
        /// <returns>New card if the resource id-depending components changed, or it's self.</returns>
        ICard ReId();

        /// <summary>
        /// Makes duplicated card. The attached gadgets are also duplicate.
        /// </summary>
        /// <returns>Duplicated card.</returns>
        ICard Clone();

        /// <summary>
        /// Gets thumbnail layers.
        /// </summary>
        /// <remarks>
        /// -# Non UI sensitive method.
        /// -# IDataErrorInfo based validation available.
        /// -# If you need to use Cooperative session deamon, set the parameter to <c>null</c>.
        /// </remarks>
        /// <param name="resourceLoader">Resource loader to get default thumbnail.</param>
        /// <param name="resourceResolver">Resouce context.</param>
        /// <param name="thumbnailSize">Requested thumbnail size.</param>
        /// <param name="withAnnotations">Whether embeds drawned area.</param>
        /// <param name="forPrinting">Whether for printing.</param>
        /// <param name="cancellationToken">Cancellation features.</param>
        /// <param name="downloadProgress">Resource download progress callback.</param>
        /// <returns>Operation</returns>
        Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, ThumbnailSize thumbnailSize, bool withAnnotations, bool forPrinting, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

        /// <summary>
        /// Gets thumbnail layers and replace only the drawned layer.
        /// </summary>
        /// <remarks>
        /// -# Non UI sensitive method.
        /// -# IDataErrorInfo based validation available.
        /// -# If you need to use Cooperative session deamon, set the parameter to <c>null</c>.
        /// </remarks>
        /// <param name="resourceLoader">Resource loader to get default thumbnail.</param>
        /// <param name="resourceResolver">Resouce context.</param>
        /// <param name="thumbnailSize">Requested thumbnail size.</param>
        /// <param name="replacementDrawnLayerFactory">Replacement factory for the drawned part.</param>
        /// <param name="cancellationToken">Cancellation features.</param>
        /// <param name="downloadProgress">Resource download progress callback.</param>
        /// <returns>Operation</returns>
        Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesReplaceDrawnWithoutAnnotationAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, ThumbnailSize thumbnailSize, IDXLayerFactory replacementDrawnLayerFactory, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

        /// <summary>
        /// Gets programming external image-layer factory.
        /// </summary>
        /// <remarks>
        /// -# Non UI sensitive method.
        /// -# IDataErrorInfo based validation available.
        /// -# If you need to use Cooperative session deamon, set the parameter to <c>null</c>.
        /// </remarks>
        /// <param name="resourceLoader">Resource loader to get default image.</param>
        /// <param name="resourceResolver">Resouce context.</param>
        /// <param name="withAnnotations">Whether embeds drawned area.</param>
        /// <param name="forPrinting">Whether for printing.</param>
        /// <param name="cancellationToken">Cancellation features.</param>
        /// <param name="downloadProgress">Resource download progress callback.</param>
        /// <returns>Operation</returns>
        Task<IEnumerable<IDXLayerFactory>> GetImageLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations, bool forPrinting, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

        /// <summary>
        /// Gets programming external preview image-layer factory.
        /// </summary>
        /// <remarks>
        /// -# Non UI sensitive method.
        /// -# IDataErrorInfo based validation available.
        /// -# If you need to use Cooperative session deamon, set the parameter to <c>null</c>.
        /// </remarks>
        /// <param name="resourceLoader">Resource loader to get default image.</param>
        /// <param name="resourceResolver">Resouce context.</param>
        /// <param name="withAnnotations">Whether embeds drawned area.</param>
        /// <param name="cancellationToken">Cancellation features.</param>
        /// <param name="downloadProgress">Resource download progress callback.</param>
        /// <returns>Operation</returns>
        Task<IEnumerable<IDXLayerFactory>> GetVideoLayerFactoriesAsync(IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);
    }
}
