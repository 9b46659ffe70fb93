/*
 * The base contract shared by every layer source. It covers content and title canvas sizes,
 * content validity, an optional text source, and flags for annotation support and narration.
 * Content ink, annotation ink and the narration file are each loaded asynchronously, with
 * cancellation and download progress reporting.
 */
using DravoNia.Foundation;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;

namespace DravoNia.UI.DX
{
    public interface IDXViewLayerSource
    {
        Size ContentSize { get; }
        bool IsValidContent { get; }
        IDXTextSource TextSource { get; }
        bool IsAnnotationSupported { get; }
        bool HasNarrationFile { get; }
        Size TitleCanvasSize { get; }

        /// <summary>
        /// Ink arrives as a scoped provider rather than as raw data.
        /// </summary>
        Task<IScopedInkObjectDataProvider> GetContentDrawnDataAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);
        Task<IScopedInkObjectDataProvider> GetAnnotationDrawnDataAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);
        Task<NarrationFile> GetNarrationFileAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);
    }
}
