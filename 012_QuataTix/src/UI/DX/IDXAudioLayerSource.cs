/*
 * Extends the layer source with an audio clip: in and out points in seconds, a background brush,
 * and an asynchronous file fetch that takes a cancellation token and reports download progress.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.UI.Xaml.Media;
using DravoNia.Foundation;

namespace QuataTix.UI.DX
{
    public interface IDXAudioLayerSource : IDXViewLayerSource
    {
        double InSeconds { get; }
        double OutSeconds { get; }
        Task<StorageFile> GetAudioFileAsync(CancellationToken cancellationToken,
                                             IProgress<AmountOfDataTransferred> downloadProgress);
        SolidColorBrush Background { get; }
    }
}
