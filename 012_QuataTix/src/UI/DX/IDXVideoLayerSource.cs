/*
 * Layer source for a video clip bounded by in and out points in seconds, with an asynchronous file
 * fetch that takes a cancellation token and reports download progress.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using DravoNia.Foundation;

namespace QuataTix.UI.DX
{
    public interface IDXVideoLayerSource : IDXViewLayerSource
    {
        double InSeconds { get; }
        double OutSeconds { get; }
        Task<StorageFile> GetVideoFileAsync(CancellationToken cancellationToken,
                                             IProgress<AmountOfDataTransferred> downloadProgress);
    }
}
