using DravoNia.Series;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Cards.Contents;
using QuataTix.Logic.Models.Cards.Gadgets;
using QuataTix.Logic.Models.Cards.Imaging;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Cards.Metadata;
using QuataTix.Logic.Services.Sessions;
using DravoNia.Foundation;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using DravoNia.UI;

namespace QuataTix.Logic.Models.Cards
{
  /// <summary>
  /// Represents a feature of a Card (InkNote) object.
  /// </summary>
  public interface ICard : INode<ICard>, IAssetHolder
  {
    /// <summary>
    /// Gets the globally unique identifier of the Card.
    /// </summary>
    Guid Id { get; }

    /// <summary>
    /// Gets or sets the position of the center of the Card.
    /// </summary>
    Point Position { get; set; }

    /// <summary>
    /// Gets or sets the length of time ticked until the next Card become current.
    /// </summary>
    double DurationSeconds { get; set; }

    /// <summary>
    /// Gets the value indicating whether the Duration value set to the Card is a FIXED value.
    /// </summary>
    /// <remarks>
    /// The value is true only if the Card has Narration.
    /// In fact, Duration value of the card follows a time of Narration ticked in playback processing.
    /// </remarks>
    bool IsDurationFixed { get; }

    /// <summary>
    /// Gets or sets the content of the Card.
    /// </summary>
    IContent Content { get; set; }

    /// <summary>
    /// Gets the read-only list of the gadgets comprising the Card.
    /// </summary>
    IEnumerable<IGadget> Gadgets { get; }

    /// <summary>
    /// Gets or sets the InkNote title of the Card.
    /// </summary>
    TitleGadget TitleGadget { get; set; }

    /// <summary>
    /// Gets or sets the drawing of the Card.
    /// </summary>
    DrawnGadget DrawnGadget { get; set; }

    /// <summary>
    /// Gets or sets the annotation drawing of the Card.
    /// </summary>
    DrawnGadget AnnotationGadget { get; set; }

    /// <summary>
    /// Gets or sets the document page tag of the Card.
    /// </summary>
    DocumentPageTag DocumentPageTag { get; set; }

    /// <summary>
    /// Gets or sets the BGM attached to the Card.
    /// </summary>
    BgmGadget BgmGadget { get; set; }

    /// <summary>
    /// Gets or sets the narration attached to the Card.
    /// </summary>
    NarrationGadget NarrationGadget { get; set; }

    /// <summary>
    /// Gets or sets the transition which is to be applyied when the Card is leaving the current position or is coming the current position in playing.
    /// </summary>
    TransitionGadget TransitionGadget { get; set; }
    
    /// <summary>
    /// Gets or sets the user tag of the Card's author.
    /// </summary>
    UserTag Author { get; set; }

    /// <summary>
    /// Creates a new Card object which has same value except the Id value from the Card.
    /// </summary>
    /// <returns>A new Card object which has same value except the Id value from the Card</returns>
    ICard ReId();

    /// <summary>
    /// Creates a clone of the Card.
    /// </summary>
    /// <returns>A clone of the Card.</returns>
    ICard Clone();

    /// <summary>
    /// Retrieve a layer-factory list for drawing thumbnail images of the Card by arguments.
    /// </summary>
    /// <param name="resourceLoader">ResourceLoader</param>
    /// <param name="resourceResolver">ResourceResolver</param>
    /// <param name="thumbnailSize">The ThumbnailSeize type to be drawn thumbnail</param>
    /// <param name="withAnnotations">The annotation appending flag if it is true annotation will be appended</param>
    /// <param name="forPrinting">Whether to use resolution for printing</param>
    /// <param name="cancellationToken">Cancellation token</param>
    /// <param name="downloadProgress">Progress observer for the network transfer byte count progress</param>
    Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesAsync(
      IResourceLoader resourceLoader, IResourceResolver resourceResolver, ThumbnailSize thumbnailSize, bool withAnnotations, bool forPrinting,
      CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

    /// <summary>
    /// Retrieve a layer-factory list for drawing thumbnail images of the Card by arguments.
    /// </summary>
    /// <param name="resourceLoader">ResourceLoader</param>
    /// <param name="resourceResolver">ResourceResolver</param>
    /// <param name="thumbnailSize">The ThumbnailSeize type to be drawn thumbnail</param>
    /// <param name="replacementDrawnLayerFactory">Replacement source for DRAWN object layer factory</param>
    /// <param name="cancellationToken">Cancellation token</param>
    /// <param name="downloadProgress">Progress observer for the network transfer byte count progress</param>
    /// <remarks>
    /// As the annotation had already been drawn to the extension layer, it is NOT required to append annotation on the returned layer-factory list.
    /// </remarks>
    Task<IEnumerable<IDXLayerFactory>> GetThumbnailLayerFactoriesReplaceDrawnWithoutAnnotationAsync(
      IResourceLoader resourceLoader, IResourceResolver resourceResolver, ThumbnailSize thumbnailSize, IDXLayerFactory replacementDrawnLayerFactory,
      CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

    /// <summary>
    /// Retrieve a layer-factory list for drawing image of the Card by arguments.
    /// </summary>
    /// <param name="resourceLoader">ResourceLoader</param>
    /// <param name="resourceResolver">ResourceResolver</param>
    /// <param name="withAnnotations">The annotation appending flag if it is true annotation will be appended</param>
    /// <param name="forPrinting">Whether to use resolution for printing</param>
    /// <param name="cancellationToken">Cancellation token</param>
    /// <param name="downloadProgress">Progress observer for the network transfer byte count progress</param>
    Task<IEnumerable<IDXLayerFactory>> GetImageLayerFactoriesAsync(
      IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations, bool forPrinting,
      CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);

    /// <summary>
    /// Retrieve a layer-factory list for drawing video of the Card by arguments.
    /// </summary>
    /// <param name="resourceLoader">ResourceLoader</param>
    /// <param name="resourceResolver">ResourceResolver</param>
    /// <param name="withAnnotations">The annotation appending flag if it is true annotation will be appended</param>
    /// <param name="cancellationToken">Cancellation token</param>
    /// <param name="downloadProgress">Progress observer for the network transfer byte count progress</param>
    Task<IEnumerable<IDXLayerFactory>> GetVideoLayerFactoriesAsync(
      IResourceLoader resourceLoader, IResourceResolver resourceResolver, bool withAnnotations,
      CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);
  }
}
