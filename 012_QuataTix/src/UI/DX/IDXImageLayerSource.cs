/*
 * Layer source for an image: HasImage says whether an image exists, a placeholder icon is offered
 * alongside, and GetImageFileAsync fetches the file with cancellation and download progress.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using DravoNia.Foundation;

namespace QuataTix.UI.DX
{
    public interface IDXImageLayerSource : IDXViewLayerSource
    {
        bool HasImage { get; }
        PlaceholderIcon ImagePlaceholderIcon { get; }
        Task<StorageFile> GetImageFileAsync(CancellationToken cancellationToken,
                                             IProgress<AmountOfDataTransferred> downloadProgress);
    }
}
