/*
 * Describes an audio layer. It gives in and out times in seconds and a background brush. It also
 * fetches the audio file asynchronously, with cancellation and download progress reporting.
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
    public interface IDXAudioLayerSource : IDXViewLayerSource
    {
        double InSeconds { get; }
        double OutSeconds { get; }
        Task<StorageFile> GetAudioFileAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);
        SolidColorBrush Background { get; }
    }
}
