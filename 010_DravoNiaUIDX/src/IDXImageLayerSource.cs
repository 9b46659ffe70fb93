/*
 * Describes an image layer. It reports whether an image is present and supplies a placeholder icon
 * for it. It fetches the image file asynchronously, with cancellation and download progress
 * reporting.
 */
using DravoNia.Foundation;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;

namespace DravoNia.UI.DX
{
    public interface IDXImageLayerSource : IDXViewLayerSource
    {
        bool HasImage { get; }
        PlaceholderIcon ImagePlaceholderIcon { get; }
        Task<StorageFile> GetImageFileAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);
    }
}
