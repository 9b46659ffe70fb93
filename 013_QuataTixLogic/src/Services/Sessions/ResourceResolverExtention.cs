/*
 * Extension methods that build ink data sets, drawing layer factories and thumbnail files for a
 * drawn gadget on a document page. Each public data-set or layer call first runs
 * TryGetFullsetDrawnLayerDataSetAsync, which picks the latest or the snapshot loader from the page
 * tag's attachment store. That loader fetches the stored foreground layer and, unless the layer
 * sets IgnoreBase, merges it onto the gadget's drawn asset loaded as a base. When no stored layer
 * exists, callers fall back to the asset alone, an empty default canvas, or an asset thumbnail
 * image. The two document-thumbnail methods map the same store kinds onto an immutable flag or a
 * snapshot id.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.DX;
using DravoNia.UI.Protocols;
using DravoNiaDX;
using QuataTix.Logic.Models.Cards.Imaging;
using QuataTix.Logic.Models.Cards.Quizzes;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Extensions;
using QuataTix.Logic.Services.Protocols;
using QuataTix.Logic.Serializing;
using DrawnGadget = QuataTix.Logic.Models.Cards.Gadgets.DrawnGadget;

namespace QuataTix.Logic.Services.Sessions
{
    using DravoNiaDX;

    /// <summary>
    /// Stateless: every method is static and works only with the resolver and arguments it
    /// receives, so the methods can be called in any order.
    /// </summary>
    public static class ResourceResolverExtention
    {
        /// <summary>
        /// Builds an empty editable data set whose canvas size comes from
        /// DrawnGadget.CanvasSizeFromWindowSize. The set still has a canvas size when there is no
        /// drawn asset to size it from.
        /// </summary>
        private static IInkObjectDataSet CreateDefaultDataSet( Windows.Foundation.Size contentSize )
        {
            var canvasSize = DrawnGadget.CanvasSizeFromWindowSize( contentSize );
            var answerDataSet = new EditableInkObjectDataSet();
            answerDataSet.Recycle( canvasSize, -1 );
            return answerDataSet;
        }
        /// <summary>
        /// Returns the gadget's drawn asset as the base of a new editable data set, or an empty
        /// default set sized from contentSize when the gadget or its DrawnFile is null. Neither
        /// branch returns null.
        /// </summary>
        async static Task<IInkObjectDataSet> GetDrawnAssetDataSetAsync( this IResourceResolver resourceResolver, Windows.Foundation.Size contentSize, DrawnGadget drawnGadget, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress )
        {
            if ( drawnGadget != null && drawnGadget.DrawnFile != null )
            {
                var assetFile = await resourceResolver.GetAssetFileAsync( drawnGadget.DrawnFile.Asset, cancellationToken: cancellationToken, downloadProgress: downloadProgress );
                // The stream is disposed by the using block only after deserialization has
                // finished and the result has been built.
                using ( var stream = await assetFile.OpenReadAsync().AsTask( cancellationToken ) )
                {
                    var dataSet = await InkObjectDeserializer.DeserializeAsync( stream, cancellationToken: cancellationToken );
                    var baseDataSet = new EditableInkObjectDataSet();
                    // The new set keeps the asset's original Size but holds only the trimmed
                    // contents as its base.
                    baseDataSet.AttachBase( dataSet.Size, dataSet.TrimContents() );
                    return baseDataSet;
                }
            }
            else
            {
                return CreateDefaultDataSet( contentSize );
            }
        }
        /// <summary>
        /// Loads the stored layer for a document page. It returns null when no layer is stored. It
        /// returns the layer alone when the layer sets IgnoreBase or when the gadget has no drawn
        /// file. Otherwise it returns the layer merged onto the drawn asset. isImmutable is passed
        /// through unchanged.
        /// </summary>
        async static Task<IInkObjectDataSet> TryGetFullsetLatestDrawnLayerDataSetAsync( this IResourceResolver resourceResolver, DrawnGadget drawnGadget, long documentId, int page, DocumentAttachmentLayerType layerType, bool isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress )
        {
            // The same wrapper is handed to both the layer download and the asset download, so
            // both report through one progress object.
            var transferProgress = new TransferProgress( downloadProgress );
            var foregroundDataSet = await resourceResolver.TryGetFullsetDocumentAttachmentLayerAsync( documentId, page, layerType, isImmutable, cancellationToken: cancellationToken, downloadProgress: transferProgress );
            if ( foregroundDataSet != null )
            {
                if ( foregroundDataSet.IgnoreBase )
                {
                    return foregroundDataSet;
                }
                else if ( drawnGadget != null && drawnGadget.DrawnFile != null )
                {
                    var assetFile = await resourceResolver.GetAssetFileAsync( drawnGadget.DrawnFile.Asset, cancellationToken: cancellationToken, downloadProgress: transferProgress );
                    using ( var stream = await assetFile.OpenReadAsync().AsTask( cancellationToken ) )
                    {
                        var dataSet = await InkObjectDeserializer.DeserializeAsync( stream, cancellationToken: cancellationToken );
                        var mergeDataSet = new EditableInkObjectDataSet();
                        mergeDataSet.AttachBase( dataSet.Size, dataSet.TrimContents() );
                        // The base is attached first and the stored layer is merged into it
                        // afterwards, so the result holds both the asset and the stored strokes.
                        mergeDataSet.Marge( foregroundDataSet );
                        return mergeDataSet;
                    }
                }
                else
                {
                    return foregroundDataSet;
                }
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Does the same as the latest-layer loader, but fetches the layer by snapshotId and takes
        /// no immutable flag. The base, merge and null rules are the same.
        /// </summary>
        async static Task<IInkObjectDataSet> TryGetFullsetSnapshotDrawnLayerDataSetAsync( this IResourceResolver resourceResolver, DrawnGadget drawnGadget, long documentId, long snapshotId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress )
        {
            var transferProgress = new TransferProgress( downloadProgress );
            var foregroundDataSet = await resourceResolver.TryGetDocumentAttachmentLayerSnapshotAsync( documentId, snapshotId, page, layerType, cancellationToken: cancellationToken, downloadProgress: transferProgress );
            if ( foregroundDataSet != null )
            {
                if ( foregroundDataSet.IgnoreBase )
                {
                    return foregroundDataSet;
                }
                else if ( drawnGadget != null && drawnGadget.DrawnFile != null )
                {
                    var assetFile = await resourceResolver.GetAssetFileAsync( drawnGadget.DrawnFile.Asset, cancellationToken: cancellationToken, downloadProgress: transferProgress );
                    using ( var stream = await assetFile.OpenReadAsync().AsTask( cancellationToken ) )
                    {
                        var dataSet = await InkObjectDeserializer.DeserializeAsync( stream, cancellationToken: cancellationToken );
                        var mergeDataSet = new EditableInkObjectDataSet();
                        mergeDataSet.AttachBase( dataSet.Size, dataSet.TrimContents() );
                        mergeDataSet.Marge( foregroundDataSet );
                        return mergeDataSet;
                    }
                }
                else
                {
                    return foregroundDataSet;
                }
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Sends the request to the right loader by attachment store. Static uses the latest loader
        /// with isImmutable true, Latest uses it with false, and Snapshot uses the tag's
        /// SnapshotId. A null tag, or any other store value, yields null.
        /// </summary>
        async public static Task<IInkObjectDataSet> TryGetFullsetDrawnLayerDataSetAsync( this IResourceResolver resourceResolver, DrawnGadget drawnGadget, DocumentPageTag tag, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress )
        {
            if ( tag != null )
            {
                switch ( tag.Attachment.AttachmentStore )
                {
                case DocumentAttachmentStore.Static:
                    return await resourceResolver.TryGetFullsetLatestDrawnLayerDataSetAsync( drawnGadget, tag.Id, tag.Page, layerType, true, cancellationToken, downloadProgress );
                case DocumentAttachmentStore.Latest:
                    return await resourceResolver.TryGetFullsetLatestDrawnLayerDataSetAsync( drawnGadget, tag.Id, tag.Page, layerType, false, cancellationToken, downloadProgress );
                case DocumentAttachmentStore.Snapshot:
                    return await resourceResolver.TryGetFullsetSnapshotDrawnLayerDataSetAsync( drawnGadget, tag.Id, tag.Attachment.SnapshotId, tag.Page, layerType, cancellationToken, downloadProgress );
                }
            }
            return null;
        }
        /// <summary>
        /// Prefers the stored layer (merged with the asset where it applies). If that is null, it
        /// falls back to the asset or an empty default canvas. Example: with a null tag and a
        /// gadget without DrawnFile, the result is CreateDefaultDataSet(contentSize), not null.
        /// </summary>
        async public static Task<IInkObjectDataSet> GetFullsetDrawnDataSetAsync( this IResourceResolver resourceResolver, Windows.Foundation.Size contentSize, DrawnGadget drawnGadget, DocumentPageTag tag, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress )
        {
            var dataSet = await resourceResolver.TryGetFullsetDrawnLayerDataSetAsync( drawnGadget, tag, layerType, cancellationToken, downloadProgress );
            if ( dataSet != null )
            {
                return dataSet;
            }
            else
            {
                return await resourceResolver.GetDrawnAssetDataSetAsync( contentSize, drawnGadget, cancellationToken, downloadProgress );
            }
        }
        /// <summary>
        /// Makes an image layer from the asset's thumbnail at DrawnFile.FrameIndex over a
        /// transparent background. It returns null when there is no drawn file, so no download
        /// happens.
        /// </summary>
        async static Task<IDXLayerFactory> TryGetDrawnAssetThumbnailLayerFactoryAsync( this IResourceResolver resourceResolver, ThumbnailSize thumbnailSize, DrawnGadget drawnGadget, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress )
        {
            if ( drawnGadget != null && drawnGadget.DrawnFile != null )
            {
                var thumbnailFile = await resourceResolver.GetAssetThumbnailFileAsync( drawnGadget.DrawnFile.Asset, thumbnailSize, drawnGadget.DrawnFile.FrameIndex, cancellationToken, downloadProgress );
                return new DXImageLayerFactory( thumbnailFile, Colors.Transparent );
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Uses vector ink from the stored layer when one exists. Otherwise it uses the asset's
        /// raster thumbnail. The result is null only when both are missing.
        /// </summary>
        async public static Task<IDXLayerFactory> TryGetDrawnThumbnailLayerFactoryAsync( this IResourceResolver resourceResolver, ThumbnailSize thumbnailSize, DrawnGadget drawnGadget, DocumentPageTag tag, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress )
        {
            var dataSet = await resourceResolver.TryGetFullsetDrawnLayerDataSetAsync( drawnGadget, tag, layerType, cancellationToken, downloadProgress );
            if ( dataSet != null )
            {
                return new DXInkLayerFactory( dataSet );
            }
            else
            {
                return await resourceResolver.TryGetDrawnAssetThumbnailLayerFactoryAsync( thumbnailSize, drawnGadget, cancellationToken, downloadProgress );
            }
        }
        /// <summary>
        /// Builds on GetFullsetDrawnDataSetAsync, so a missing layer falls back to the asset or the
        /// empty default. The simplified set is then checked for content. Example: no stored layer
        /// and no drawn file gives an empty default set, so this returns null instead of an empty
        /// layer.
        /// </summary>
        async public static Task<IDXLayerFactory> TryGetDrawnLayerFactoryAsync( this IResourceResolver resourceResolver, Windows.Foundation.Size contentSize, DrawnGadget drawnGadget, DocumentPageTag tag, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress )
        {
            var simplifiedDataSet = ( await resourceResolver.GetFullsetDrawnDataSetAsync( contentSize, drawnGadget, tag, layerType, cancellationToken, downloadProgress ) ).Simplify();
            // An empty result gives null, so callers can skip drawing a layer that has nothing in
            // it.
            if ( simplifiedDataSet.Contents.Any() )
            {
                return new DXInkLayerFactory( simplifiedDataSet );
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Chooses the thumbnail source from the attachment store. Static passes true and Latest
        /// passes false for the same boolean parameter. Snapshot fetches the file for
        /// attachment.SnapshotId. Any other store value is handled like Static, so this method
        /// always asks for some file.
        /// </summary>
        async public static Task<StorageFile> GetDocumentThumbnailFileAsync( this IDocumentResolver resourceResolver, Document document, DocumentAttachment attachment, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress )
        {
            switch ( attachment.AttachmentStore )
            {
            case DocumentAttachmentStore.Static:
                return await resourceResolver.GetDocumentThumbnailFileAsync( document, size, frameIndex, true, cancellationToken, downloadProgress );
            case DocumentAttachmentStore.Latest:
                return await resourceResolver.GetDocumentThumbnailFileAsync( document, size, frameIndex, false, cancellationToken, downloadProgress );
            case DocumentAttachmentStore.Snapshot:
                return await resourceResolver.GetDocumentThumbnailSnapshotFileAsync( document, attachment.SnapshotId, size, frameIndex, cancellationToken, downloadProgress );
            // Unknown store values fall back to the Static request with true.
            default:
                return await resourceResolver.GetDocumentThumbnailFileAsync( document, size, frameIndex, true, cancellationToken, downloadProgress );
            }
        }
        /// <summary>
        /// Uses the same store mapping as GetDocumentThumbnailFileAsync, but for the annotation
        /// layer. Unlike that method, an unknown store value returns null with no request.
        /// </summary>
        async public static Task<StorageFile> TryGetDocumentAnnotationLayerThumbnailFileAsync( this IDocumentResolver resourceResolver, Document document, DocumentAttachment attachment, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress )
        {
            switch ( attachment.AttachmentStore )
            {
            case DocumentAttachmentStore.Static:
                return await resourceResolver.TryGetDocumentAnnotationThumbnailFileAsync( document, size, frameIndex, true, cancellationToken, downloadProgress );
            case DocumentAttachmentStore.Latest:
                return await resourceResolver.TryGetDocumentAnnotationThumbnailFileAsync( document, size, frameIndex, false, cancellationToken, downloadProgress );
            case DocumentAttachmentStore.Snapshot:
                return await resourceResolver.TryGetDocumentAnnotationThumbnailSnapshotFileAsync( document, attachment.SnapshotId, size, frameIndex, cancellationToken, downloadProgress );
            // Unknown stores return null here, while the document thumbnail method falls back to
            // Static.
            default:
                return null;
            }
        }
    }
}
