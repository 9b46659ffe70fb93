/*
 * Turns the current contents of a WebView into a captioned image and two thumbnails.
 * CaptureWebPageAsync captures a preview into memory and decodes it. When a size check asks for
 * it, the canvas is shrunk to fit 1280 by 960. The image is drawn with a caption naming the URI's
 * host and rendered once as JPEG, and that single stream is then re-encoded three times: full
 * content, medium thumbnail and small thumbnail. The caller supplies the three output streams and
 * picks each encoder.
 */
namespace QuataTix.Services
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using DravoNia.Foundation;
    using DravoNia.UI;
    using DravoNiaDX;
    using QuataTix.Models.Cards.Gadgets;
    using QuataTix.Models.Thumbnails;
    using QuataTix.Services.Sessions.Dispensers;
    using Prism.Windows.AppModel;
    using Windows.Foundation;
    using Windows.Storage.Streams;
    using Windows.UI;
    using Windows.UI.Xaml;
    using Windows.UI.Xaml.Controls;

    // ウェブビューキャプチャを表します。
    public sealed class WebViewCapture : IWebViewCapture
    {
        private readonly IResourceLoader _resourceLoader;
        private readonly WebView _webView;

        // WebViewCapture クラスの新しいインスタンスを初期化します。
        public WebViewCapture(IResourceLoader resourceLoader, WebView webView, Uri uri, string title)
        {
            _resourceLoader = resourceLoader;
            _webView = webView;
            Uri = uri;
            Title = title;
        }

        // ユニフォームリソース識別子 (URI) を取得します。
        public Uri Uri { get; }

        // 文字列を取得します。
        public string Title { get; }

        // ウェブページをキャプチャします。
        public async Task CaptureWebPageAsync(IRandomAccessStream contentStream, Guid contentBitmapEncoderId, IRandomAccessStream mediumThumbnailStream, Guid mediumThumbnailBitmapEncoderId, IRandomAccessStream smallThumbnailStream, Guid smallThumbnailBitmapEncoderId, CancellationToken cancellationToken)
        {
            using (var inMemoryCaptureContentStream = new InMemoryRandomAccessStream())
            {
                await _webView.CapturePreviewToStreamAsync(inMemoryCaptureContentStream);

                // Flush, then rewind so the decoder reads the captured preview from its first byte
                // instead of from the end of the written data.
                await inMemoryCaptureContentStream.FlushAsync();
                inMemoryCaptureContentStream.Seek(0);

                var imageSource = await DXImageSource.FromStreamAsync(inMemoryCaptureContentStream);
                // The casts truncate any fractional width or height to whole pixels.
                var imageWidth = (uint)imageSource.Size.Width;
                var imageHeight = (uint)imageSource.Size.Height;

                if (WebPageImageSizeChecker.IsShrinkRequired(imageWidth, imageHeight))
                {
                    // When shrinking is required, the dimensions are recomputed against a 1280 by
                    // 960 bound and converted to whole pixels; otherwise the captured size is
                    // kept.
                    var size = Math2D.Resize(imageWidth, imageHeight, 1280d, 960d).ToPixelSize();
                    imageWidth = size.Width;
                    imageHeight = size.Height;
                }

                using (var imageRenderer = new DXImageRenderer(imageWidth, imageHeight))
                {
                    var resources = imageRenderer.TakeResources();

                    // The layer's rectangle matches the renderer's size, which may be smaller than
                    // the source, so the image is drawn scaled into the reduced canvas.
                    var imageLayer = new DXInstantImageLayer(resources, imageSource, Colors.Transparent, new Rect(0, 0, imageWidth, imageHeight));
                    imageRenderer.AddLayer(imageLayer);

                    // The caption is a localized format string filled with only the host of Uri,
                    // formatted for the current UI culture.
                    var titleGadgetText = string.Format(System.Globalization.CultureInfo.CurrentUICulture, _resourceLoader.GetString("Code_QuoteSourceFormat"), Uri.Host);
                    var titleGadgetFontFamilyName = _resourceLoader.GetString("TitleGadgetFontFamilyName");
                    // The caption canvas is derived from the final, possibly reduced, image size;
                    // the text layer sits at the image's top-left and places its text at the
                    // bottom of that canvas with a 6.4 margin.
                    var titleGadgetSize = TitleGadget.CanvasSizeFromWindowSize(new Size(imageWidth, imageHeight));
                    var textLayer = new DXInstantTextLayer(resources, titleGadgetSize, titleGadgetText, titleGadgetFontFamilyName, 6.4, Color.FromArgb(255, 84, 84, 84), TextAlignment.Left, VerticalAlignment.Bottom, new Thickness(6.4), Colors.Transparent, new Rect(0, 0, titleGadgetSize.Width, titleGadgetSize.Height));
                    imageRenderer.AddLayer(textLayer);

                    using (var inMemoryContentStream = new InMemoryRandomAccessStream())
                    {
                        // The composed layers are rendered once to JPEG; every output below is
                        // produced from this one stream.
                        await imageRenderer.RenderToJpegStreamAsync(inMemoryContentStream);

                        await inMemoryContentStream.FlushAsync();
                        inMemoryContentStream.Seek(0);

                        await ImageUtils.EncodeAsync(inMemoryContentStream, contentBitmapEncoderId, contentStream, cancellationToken);

                        // The stream is rewound before every pass so each consumer starts at the
                        // first byte of the JPEG.
                        inMemoryContentStream.Seek(0);
                        await ImageUtils.FitWithinAreaAsync(ThumbnailSpecifications.GetThumbnailArea(ThumbnailSize.Medium), inMemoryContentStream, mediumThumbnailBitmapEncoderId, mediumThumbnailStream, cancellationToken);

                        inMemoryContentStream.Seek(0);
                        await ImageUtils.FitWithinAreaAsync(ThumbnailSpecifications.GetThumbnailArea(ThumbnailSize.Small), inMemoryContentStream, smallThumbnailBitmapEncoderId, smallThumbnailStream, cancellationToken);
                    }
                }
            }
        }
    }
}
