/*
 * Builds the ink data set or drawable layer factory for a drawn gadget on a document page, and
 * picks document thumbnail files, as extension methods on the resolver interfaces. The layer path
 * first asks the resolver for a stored attachment layer, choosing the latest, immutable or
 * snapshot variant from the tag's AttachmentStore. When that layer does not ignore its base and
 * the gadget has a drawn file, the file is downloaded and deserialized, attached as base, and the
 * layer is merged on top. When no layer is found, callers fall back to the drawn asset itself, or
 * to a blank data set sized from the content size. Layer factories wrap the resulting data set as
 * an ink layer, or use an asset thumbnail image instead.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Models.Cards.Gadgets;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNiaDX;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Imaging;
using Windows.Foundation;
using Colors = Windows.UI.Colors;

using QuataTix.Models.Documents;
using Windows.Storage;
using Windows.Storage.Streams;

using QuataTix.Serializing;
using DravoNia.UI.DX;

namespace QuataTix.Services.Sessions
{
    /// <summary>
    /// Holds no fields, so nothing is shared between calls; each method works only through the
    /// resolver it extends and its arguments.
    /// </summary>
    public static class ResourceResolverExtention
    {


        #region GetDrawnDataSetAsync

        /// <summary>
        /// Converts the window-sized content size to a canvas size with
        /// DrawnGadget.CanvasSizeFromWindowSize, then recycles a fresh editable set to that size,
        /// so callers get an empty set rather than null when there is nothing to load.
        /// </summary>
        static IInkObjectDataSet CreateDefaultDataSet(Size contentSize)
        {
            var size = DrawnGadget.CanvasSizeFromWindowSize(contentSize);
            var dataSet = new EditableInkObjectDataSet();
            dataSet.Recycle(size, -1L);
            return dataSet;
        }

        /// <summary>
        /// Returns the gadget's drawn file as an editable set, or a blank default set when the
        /// gadget or its DrawnFile is null. The method itself never returns null.
        /// </summary>
        async static Task<IInkObjectDataSet> GetDrawnAssetDataSetAsync(this IResourceResolver resourceResolver,
            Size contentSize, DrawnGadget drawnGadget, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {

            if (drawnGadget != null && drawnGadget.DrawnFile != null)
            {
                var drawnFile = await resourceResolver.GetAssetFileAsync(drawnGadget.DrawnFile.Asset, cancellationToken, downloadProgress);
                // The stream is disposed by the using block only after deserialization has
                // finished reading it.
                using (IRandomAccessStreamWithContentType stream = await drawnFile.OpenReadAsync().AsTask(cancellationToken))
                {
                    var ordinaryDataSet = await InkObjectDeserializer.DeserializeAsync(stream, cancellationToken);
                    var dataSet = new EditableInkObjectDataSet();
                    // The loaded drawing becomes the base of a new editable set, keeping the
                    // deserialized Size and the trimmed contents.
                    dataSet.AttachBase(ordinaryDataSet.Size, ordinaryDataSet.TrimContents());
                    return dataSet;
                }
            }
            else
            {
                return CreateDefaultDataSet(contentSize);
            }
        }

        #endregion

        #region GetLayerDataSetAsync

        /// <summary>
        /// Returns null when the resolver finds no full-set layer for this document, page and layer
        /// type. isImmutable is passed straight through; the dispatcher sets it to true for Static
        /// and false for Latest.
        /// </summary>
        async static Task<IInkObjectDataSet> TryGetFullsetLatestDrawnLayerDataSetAsync(this IResourceResolver resourceResolver,
            DrawnGadget drawnGadget, long documentId, int page, DocumentAttachmentLayerType layerType, bool isImmutable,
            CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {


            // A single TransferProgress wraps the caller's progress, so the layer download and any
            // later base download both report through the same object.
            var t = new TransferProgress(downloadProgress);
            var layerDataSet = await resourceResolver.TryGetFullsetDocumentAttachmentLayerAsync(
                documentId, page, layerType, isImmutable, cancellationToken, t);
            if (layerDataSet != null)
            {
                //DrawnGadgetのBaseが必要で、なおかつ最小限のBaseのDataSetを持っていない場合、
                //DrawnGadgetのDrawnFileから完全なBaseを取得する。
                if (!layerDataSet.IgnoreBase && drawnGadget != null && drawnGadget.DrawnFile != null)
                {
                    var drawnFile = await resourceResolver.GetAssetFileAsync(drawnGadget.DrawnFile.Asset, cancellationToken, t);
                    using (IRandomAccessStreamWithContentType stream = await drawnFile.OpenReadAsync().AsTask(cancellationToken))
                    {
                        var ordinaryDataSet = await InkObjectDeserializer.DeserializeAsync(stream, cancellationToken);
                        var mergedDataSet = new EditableInkObjectDataSet();
                        mergedDataSet.AttachBase(ordinaryDataSet.Size, ordinaryDataSet.TrimContents());
                        // The base has to be attached before Marge is called, so the layer is
                        // merged onto the full drawing. The merged set is returned in place of the
                        // bare layer.
                        mergedDataSet.Marge(layerDataSet);
                        return mergedDataSet;
                    }
                }
            }
            // Reached when the layer is null, ignores its base, or has no drawn file to merge
            // with.
            return layerDataSet;
        }

        /// <summary>
        /// Same flow as the latest variant, but the layer is fetched by snapshotId and no
        /// immutability flag is passed.
        /// </summary>
        async static Task<IInkObjectDataSet> TryGetFullsetSnapshotDrawnLayerDataSetAsync(this IResourceResolver resourceResolver,
            DrawnGadget drawnGadget, long documentId, long snapshotId, int page, DocumentAttachmentLayerType layerType,
            CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {

            var t = new TransferProgress(downloadProgress);
            var layerDataSet = await resourceResolver.TryGetDocumentAttachmentLayerSnapshotAsync(
                documentId, snapshotId, page, layerType, cancellationToken, t);
            if (layerDataSet != null)
            {
                //DrawnGadgetのBaseが必要で、なおかつ最小限のBaseのDataSetを持っていない場合、
                //DrawnGadgetのDrawnFileから完全なBaseを取得する。
                if (!layerDataSet.IgnoreBase && drawnGadget != null && drawnGadget.DrawnFile != null)
                {
                    var drawnFile = await resourceResolver.GetAssetFileAsync(drawnGadget.DrawnFile.Asset, cancellationToken, t);
                    using (IRandomAccessStreamWithContentType stream = await drawnFile.OpenReadAsync().AsTask(cancellationToken))
                    {
                        var ordinaryDataSet = await InkObjectDeserializer.DeserializeAsync(stream, cancellationToken);
                        var mergedDataSet = new EditableInkObjectDataSet();
                        mergedDataSet.AttachBase(ordinaryDataSet.Size, ordinaryDataSet.TrimContents());
                        mergedDataSet.Marge(layerDataSet);
                        return mergedDataSet;
                    }
                }
            }
            return layerDataSet;
        }

        /// <summary>
        /// Returns null for a null tag and for any AttachmentStore value other than Static, Latest
        /// or Snapshot. In those cases callers use their own fallbacks.
        /// </summary>
        async static public Task<IInkObjectDataSet> TryGetFullsetDrawnLayerDataSetAsync(this IResourceResolver resourceResolver,
            DrawnGadget drawnGadget, DocumentPageTag tag, DocumentAttachmentLayerType layerType,
            CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {

            if(tag == null) return null;
            switch (tag.Attachment.AttachmentStore)
            {
                case DocumentAttachmentStore.Static:
                    return await TryGetFullsetLatestDrawnLayerDataSetAsync(resourceResolver, drawnGadget, tag.Id, tag.Page, layerType, true, cancellationToken, downloadProgress);
                case DocumentAttachmentStore.Latest:
                    return await TryGetFullsetLatestDrawnLayerDataSetAsync(resourceResolver, drawnGadget, tag.Id, tag.Page, layerType, false, cancellationToken, downloadProgress);
                case DocumentAttachmentStore.Snapshot:
                    return await TryGetFullsetSnapshotDrawnLayerDataSetAsync(resourceResolver, drawnGadget, tag.Id, tag.Attachment.SnapshotId, tag.Page, layerType, cancellationToken, downloadProgress);
            }
            return null;
        }

        #endregion

        #region GetInkDataSetAsync

        /// <summary>
        /// Prefers the stored layer, merged with its base where needed. Otherwise it falls back to
        /// the drawn asset. For example, a null tag gives a null layer; then a gadget without
        /// DrawnFile yields a blank set sized from contentSize. The result is therefore never null.
        /// </summary>
        async static public Task<IInkObjectDataSet> GetFullsetDrawnDataSetAsync(this IResourceResolver resourceResolver,
            Size contentSize, DrawnGadget drawnGadget, DocumentPageTag tag, DocumentAttachmentLayerType layerType,
            CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {

            var dataSet = await resourceResolver.TryGetFullsetDrawnLayerDataSetAsync(drawnGadget, tag, layerType, cancellationToken, downloadProgress);
            if (dataSet != null) return dataSet;
            return await resourceResolver.GetDrawnAssetDataSetAsync(contentSize, drawnGadget, cancellationToken, downloadProgress);
        }

        #endregion

        #region GetLayerFactoryAsync

        /// <summary>
        /// Asks for an image thumbnail of the drawn asset at the gadget's FrameIndex and draws it
        /// on a transparent background. Returns null when there is no drawn file.
        /// </summary>
        async static Task<IDXLayerFactory> TryGetDrawnAssetThumbnailLayerFactoryAsync(this IResourceResolver resourceResolver,
            ThumbnailSize thumbnailSize, DrawnGadget drawnGadget,
            CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {

            if (drawnGadget != null && drawnGadget.DrawnFile != null)
            {
                var file = await resourceResolver.GetAssetThumbnailFileAsync(drawnGadget.DrawnFile.Asset,
                    thumbnailSize, drawnGadget.DrawnFile.FrameIndex,
                    cancellationToken, downloadProgress);
                return new DXImageLayerFactory(file, Colors.Transparent);
            }
            return null;
        }

        /// <summary>
        /// A found layer data set is rendered as ink. Otherwise it falls back to the asset's image
        /// thumbnail, so the result is null only when neither exists.
        /// </summary>
        async static public Task<IDXLayerFactory> TryGetDrawnThumbnailLayerFactoryAsync(this IResourceResolver resourceResolver,
            ThumbnailSize thumbnailSize, DrawnGadget drawnGadget, DocumentPageTag tag, DocumentAttachmentLayerType layerType,
            CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            var dataSet = await resourceResolver.TryGetFullsetDrawnLayerDataSetAsync(drawnGadget, tag, layerType, cancellationToken, downloadProgress);
            if (dataSet != null)
            {
                return new DXInkLayerFactory(dataSet);
            }
            return await resourceResolver.TryGetDrawnAssetThumbnailLayerFactoryAsync(thumbnailSize, drawnGadget, cancellationToken, downloadProgress);

        }

        /// <summary>
        /// Unlike the thumbnail variant, this always gets a data set, because
        /// GetFullsetDrawnDataSetAsync falls back to a blank set. Emptiness is therefore what
        /// decides whether a factory is returned.
        /// </summary>
        async static public Task<IDXLayerFactory> TryGetDrawnLayerFactoryAsync(this IResourceResolver resourceResolver,
            Size contentSize, DrawnGadget drawnGadget, DocumentPageTag tag,
            DocumentAttachmentLayerType layerType, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {

            var dataSet = await resourceResolver.GetFullsetDrawnDataSetAsync(contentSize, drawnGadget, tag, layerType, cancellationToken, downloadProgress);
            // Contents are checked after Simplify, so a set that simplifies to nothing produces
            // null instead of an empty ink layer.
            dataSet = dataSet.Simplify();
            if (dataSet.Contents.Any())
            {
                return new DXInkLayerFactory(dataSet);
            }
            return null;
        }
        #endregion


    #region GetThumbnailFile

    /// <summary>
    /// Static maps to the immutable request (true) and Latest to false, while Snapshot uses the
    /// attachment's SnapshotId. Any other store value falls back to the immutable request, so this
    /// method always attempts to fetch a file.
    /// </summary>
    async static public Task<StorageFile> GetDocumentThumbnailFileAsync(this IDocumentResolver resourceResolver,
        Document document, DocumentAttachment attachment, ThumbnailSize size, uint frameIndex,
        CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
    {
        switch (attachment.AttachmentStore)
        {
            case DocumentAttachmentStore.Static:
                return await resourceResolver.GetDocumentThumbnailFileAsync(document, size, frameIndex, true, cancellationToken, downloadProgress);
            case DocumentAttachmentStore.Latest:
                return await resourceResolver.GetDocumentThumbnailFileAsync(document, size, frameIndex, false, cancellationToken, downloadProgress);
            case DocumentAttachmentStore.Snapshot:
                return await resourceResolver.GetDocumentThumbnailSnapshotFileAsync(document, attachment.SnapshotId,
                    size, frameIndex, cancellationToken, downloadProgress);
        }
        return await resourceResolver.GetDocumentThumbnailFileAsync(document, size, frameIndex, true, cancellationToken, downloadProgress);
    }

    /// <summary>
    /// Uses the same store mapping as the document thumbnail method, but an unrecognized store
    /// value returns null rather than falling back.
    /// </summary>
    async static public Task<StorageFile> TryGetDocumentAnnotationLayerThumbnailFileAsync(this IDocumentResolver resourceResolver,
        Document document, DocumentAttachment attachment, ThumbnailSize size, uint frameIndex,
        CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
    {
        switch (attachment.AttachmentStore)
        {
            case DocumentAttachmentStore.Static:
                return await resourceResolver.TryGetDocumentAnnotationThumbnailFileAsync(document, size, frameIndex, true, cancellationToken, downloadProgress);
            case DocumentAttachmentStore.Latest:
                return await resourceResolver.TryGetDocumentAnnotationThumbnailFileAsync(document, size, frameIndex, false, cancellationToken, downloadProgress);
            case DocumentAttachmentStore.Snapshot:
                return await resourceResolver.TryGetDocumentAnnotationThumbnailSnapshotFileAsync(document, attachment.SnapshotId, size, frameIndex, cancellationToken, downloadProgress);
        }
        return null;
    }
    #endregion
  }
}
