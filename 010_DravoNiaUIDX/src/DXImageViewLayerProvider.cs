/*
 * Prepares the layers for an image card and later draws its background from the image file it
 * found. PrepareAsync sends invalid content to DXInvalidViewLayerProvider. Otherwise it awaits, in
 * order, the drawn ink, the annotation ink, the image file (only when the source has one) and the
 * narration file, all with one token and progress reporter. CreateBackgroundLayerAsync then builds
 * a colour layer or a decoded image layer, depending on whether that file is null.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNiaDX;
using Windows.Storage;
using Windows.UI;
using Windows.UI.Xaml.Media;

namespace DravoNia.UI.DX
{
    /// <summary>
    /// Provider whose background is the source's image, or the placeholder's colour when the source has no image.
    /// </summary>
    public sealed class DXImageViewLayerProvider : DXViewLayerProvider<IDXImageLayerSource>
    {
        /// <summary>
        /// Null when the source had no image; CreateBackgroundLayerAsync chooses its layer by this.
        /// </summary>
        private readonly StorageFile _imageFile;

        private DXImageViewLayerProvider(IDXImageLayerSource source, StorageFile imageFile, NarrationFile narrationFile, IScopedInkObjectDataProvider drawnDataProvider, IScopedInkObjectDataProvider annotationDataProvider) : base(source, narrationFile, drawnDataProvider, annotationDataProvider, false)
        {
            _imageFile = imageFile;
        }

        public override bool UseVideo
        {
            get { return false; }
        }

        protected override async Task<DXPlayer> CreateBackgroundLayerAsync(DXResourceTransit transit, CancellationToken cancellationToken)
        {
            // Without a file the layer is a plain colour the size of the content: the placeholder
            // icon's background colour, or opaque grey when there is no icon.
            if (_imageFile == null)
            {
                var icon = Source.ImagePlaceholderIcon;
                return new DXColorLayer(transit, Source.ContentSize)
                {
                    Color = new SolidColorBrush(icon != null ? icon.BackgroundColor : Color.FromArgb(0xFF, 0x55, 0x55, 0x55)),
                };
            }
            // The read stream stays open until decoding finishes and is disposed afterwards; the
            // token can cancel either await.
            using (var stream = await _imageFile.OpenReadAsync().AsTask(cancellationToken))
            {
                var image = await DXImageSource.FromStreamAsync(stream).AsTask(cancellationToken);
                return new DXImageLayer(transit, image);
            }
        }

        public static async Task<IDXViewLayerProvider> PrepareAsync(IDXImageLayerSource source, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            if (!source.IsValidContent)
            {
                return await DXInvalidViewLayerProvider.PrepareAsync(source, cancellationToken, progress, false);
            }
            // Each ink provider stays wrapped in a using scope until Detach hands it to the
            // constructor.
            using (var drawnData = Detachable.Attach(await source.GetContentDrawnDataAsync(cancellationToken, progress)))
            using (var annotationData = Detachable.Attach(await source.TryGetAnnotationDrawnDataAsync(cancellationToken, progress)))
            {
                var imageFile = source.HasImage ? await source.GetImageFileAsync(cancellationToken, progress) : null;
                return new DXImageViewLayerProvider(source, imageFile, await source.TryGetNarrationFileAsync(cancellationToken, progress), drawnData.Detach(), annotationData.Detach());
            }
        }
    }
}
