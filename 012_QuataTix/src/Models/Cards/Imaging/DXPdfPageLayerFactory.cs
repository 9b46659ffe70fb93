/*
 * Renders one page of a PDF file into a bitmap layer. Each call loads the document, opens the page
 * at the stored index and renders it into an in-memory stream. It then rewinds and decodes that
 * stream with DXImageSource and wraps the result in a DXInstantImageLayer on white, with a clip
 * rect from the content size.
 */
using DravoNia.Foundation;
using DravoNiaDX;
using System;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Data.Pdf;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI;

namespace QuataTix.Models.Cards.Imaging
{
    public sealed class DXPdfPageLayerFactory : IDXLayerFactory
    {
        readonly StorageFile _pdfFile;

        readonly uint _pageIndex;

        public DXPdfPageLayerFactory(StorageFile pdfFile, uint pageIndex)
        {
            _pdfFile = pdfFile;
            _pageIndex = pageIndex;
        }

        public IAsyncOperation<IDXLayer> CreateLayerAsync(DXResourceTransit transit, Size contentSize, Size renderSize)
        {
            return AsyncInfo.Run(async ct =>
                {
                    var document = await PdfDocument.LoadFromFileAsync(_pdfFile);
                    using (var page = document.GetPage(_pageIndex))
                    {
                        using (var stream = new InMemoryRandomAccessStream())
                        {
                            // The target pixel size comes from Math2D.Resize over the page size
                            // and the render size. Explicit destination dimensions are passed only
                            // when that size exceeds the page size on either axis. Otherwise the
                            // page renders at its default size.
                            var pixelSize = Math2D.Resize(page.Size.Width, page.Size.Height, renderSize.Width, renderSize.Height).ToPixelSize();
                            if
                            (
                                   pixelSize.Width > page.Size.Width
                                || pixelSize.Height > page.Size.Height
                            )
                            {
                                var options = new PdfPageRenderOptions()
                                {
                                    DestinationWidth = pixelSize.Width,
                                    DestinationHeight = pixelSize.Height,
                                };

                                await page.RenderToStreamAsync(stream, options);
                            }
                            else
                            {
                                await page.RenderToStreamAsync(stream);
                            }

                            // Rendering leaves the stream position at the end. Without flushing
                            // and seeking back to 0, the decoder would start reading where there
                            // is no data.
                            await stream.FlushAsync();
                            stream.Seek(0);

                            // Decodes the rendered bitmap with the longer render side as the size
                            // hint, as the image factory does.
                            var source = await DXImageSource.FromStreamAsync(stream, (int)Math.Max(renderSize.Width, renderSize.Height));
                            var clipRect = contentSize.CreateUniformRect(source.Size);
                            return (IDXLayer)new DXInstantImageLayer(transit, source, Colors.White, clipRect);
                        }
                    }
                });
        }
    }
}
