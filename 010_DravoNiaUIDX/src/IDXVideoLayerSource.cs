/*
 * Describes a video layer. It gives in and out times in seconds and fetches the video file
 * asynchronously, with cancellation and download progress reporting.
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
    public interface IDXVideoLayerSource : IDXViewLayerSource
    {
        double InSeconds { get; }
        double OutSeconds { get; }
        Task<StorageFile> GetVideoFileAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);
    }
}
