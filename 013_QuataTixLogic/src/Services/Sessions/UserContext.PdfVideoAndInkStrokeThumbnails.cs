/*
 * Produces thumbnail images as user temporary files for three kinds of asset: one PDF page, the
 * first frame of a video, and a set of ink strokes. Each method first gets an image frame, then
 * creates a temporary file through CreateUserTemporaryFileAsync, writes the encoded image into it
 * and returns it through Detach inside the ProcessWithDetachableAsync callback. PDF and video
 * frames are scaled with ThumbnailSpecifications.GetThumbnailRenderSize and saved as JPEG. Ink
 * output is cropped to its drawn area and saved as PNG at that cropped size.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Models.Cards.Imaging;
using System;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Logic.Models.Thumbnails;
using Windows.Data.Pdf;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext
        : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {

        #region IAssetResolver メソッド

        /// <summary>
        /// frameIndex is passed straight to PdfDocument.GetPage, which counts pages from zero.
        /// </summary>
        public async Task<TemporaryFile> ResolvePdfAssetThumbnailAsync(StorageFile pdfFile, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken)
        {
            var doc = await PdfDocument.LoadFromFileAsync(pdfFile).AsTask(cancellationToken);
            using (var page = doc.GetPage(frameIndex))
                {


                using (var fullSizeStream = new InMemoryRandomAccessStream())
                {

                    // Only the encoder is set, so the page is rendered as BMP at the renderer's
                    // default size; scaling happens later on the decoded frame.
                    var op = new PdfPageRenderOptions();
                    op.BitmapEncoderId = BitmapEncoder.BmpEncoderId;

                    await page.RenderToStreamAsync(fullSizeStream, op);
                    await fullSizeStream.FlushAsync();
                    // Rendering leaves the stream position at the end, and the decoder below reads
                    // from the current position, so it must be rewound to zero first.
                    fullSizeStream.Seek(0);

                    // The ".jpg" extension matches the JPEG container written into the file below.
                    return (await Awaitables.Using(() => this.CreateUserTemporaryFileAsync(".jpg", cancellationToken)).ProcessWithDetachableAsync(async thumbnailFile =>
                    {
                        using (var ss = await thumbnailFile.Ref.Ref.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken))
                        {
                            var frame = await DravoNiaDX.DXComputedImageFrame.FromFileAsync(fullSizeStream);

                            var decodedSize = new Size((double)frame.Width, (double)frame.Height);
                            // The target width and height come from the requested thumbnail size
                            // combined with the page's real pixel dimensions.
                            var renderSize = ThumbnailSpecifications.GetThumbnailRenderSize(size, decodedSize);

                            await frame.RenderToStreamAsync(renderSize.Width, renderSize.Height, DravoNiaDX.DXImageContainerFormats.Jpeg, ss).AsTask(cancellationToken);
                            await ss.FlushAsync();
                        }

                        // The filled file is handed back through Detach as the result of the whole
                        // method.
                        return (thumbnailFile.Detach());
                    }));
                }


            }

        }

        public async Task<TemporaryFile> ResolveVideoAssetThumbnailAsync(StorageFile videoFile, ThumbnailSize size, CancellationToken cancellationToken)
        {

            using (var file = await videoFile.OpenReadAsync().AsTask(cancellationToken))
            {
                // Only the first video stream is opened, and only one frame is read from it.
                var r = new DravoNiaDX.MediaReader(file, DravoNiaDX.MediaStreamTypes.VideoAndAudio).OpenFirstVideoStream();
                // The frame is decoded before the temporary file is created, so if reading the
                // frame fails no file is made.
                var frame = await r.NextFrameAsync();


                return (await Awaitables.Using(() => this.CreateUserTemporaryFileAsync(".jpg", cancellationToken)).ProcessWithDetachableAsync(async thumbnailFile =>
                {
                    using (var ss = await thumbnailFile.Ref.Ref.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken))
                    {



                        var decodedSize = new Size((double)frame.Width, (double)frame.Height);
                        // The same sizing rule as for PDF pages is applied, so both kinds of asset
                        // give thumbnails of matching dimensions.
                        var renderSize = ThumbnailSpecifications.GetThumbnailRenderSize(size, decodedSize);

                        await frame.RenderToStreamAsync(renderSize.Width, renderSize.Height, DravoNiaDX.DXImageContainerFormats.Jpeg, ss).AsTask(cancellationToken);
                        await ss.FlushAsync();


                    }

                    return (thumbnailFile.Detach());
                }));

            }

        }

        public async Task<TemporaryFile> RenderInkStrokesAssetAsync(QuataTix.Logic.Models.Cards.Imaging.DXInkLayerFactory inkLayerFactory, DravoNiaDX.IInkObjectDataSet dataSet, ThumbnailSize size, CancellationToken cancellationToken)
        {

            // PNG is used here instead of JPEG, and the extension matches the format written
            // below.
            return (await Awaitables.Using(() => this.CreateUserTemporaryFileAsync(".png", cancellationToken)).ProcessWithDetachableAsync(async thumbnailFile =>
            {
                using (var outputStream = await thumbnailFile.Ref.Ref.OpenAsync(FileAccessMode.ReadWrite).AsTask(cancellationToken))
                {

                    // Stroke colour and width come from the factory's thumbnail line settings.
                    var brush = new DravoNiaDX.InkBrush(inkLayerFactory.OperationThumbnailLines.LineColor, inkLayerFactory.OperationThumbnailLines.LineWidth);

                    using (var annotationFrame = await (await inkLayerFactory.CreateAsync().RenderInkLayerToFrameAsync(dataSet, brush)).CropToImageAreaAsync())
                    {
                        // Width and height are taken from the cropped frame, so the PNG is exactly
                        // as large as the area the strokes cover.
                        await annotationFrame.RenderToStreamAsync((uint)annotationFrame.Size.Width, (uint)annotationFrame.Size.Height, DravoNiaDX.DXImageContainerFormats.Png, outputStream).AsTask(cancellationToken);
                        await outputStream.FlushAsync();
                    }

                }

                return (thumbnailFile.Detach());
            }));

        }


        #endregion


    }



}
