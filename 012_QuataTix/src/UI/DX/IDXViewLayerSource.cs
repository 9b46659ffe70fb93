/*
 * Base contract that the layer-source interfaces shown here extend: content size and validity,
 * optional text source, annotation support, narration presence, volume and mute, and title canvas
 * size. Its three asynchronous getters fetch content ink, annotation ink and the narration file,
 * each taking a cancellation token and reporting download progress.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using DravoNia.Foundation;

namespace QuataTix.UI.DX
{
    public interface IDXViewLayerSource
    {
        Size ContentSize { get; }
        bool IsValidContent { get; }
        IDXTextSource TextSource { get; }

        bool IsAnnotationSupported { get; }

        bool HasNarrationFile { get; }
        /// <summary>
        /// Narration volume is a float here, while the audio and video sources declare Volume as
        /// double.
        /// </summary>
        float NarrationVolume { get; }
        bool IsNarrationMuted { get; }

        Size TitleCanvasSize { get; }

        /// <summary>
        /// Returns a scoped provider of ink data for the content layer; the annotation getter below
        /// has the same shape.
        /// </summary>
        Task<IScopedInkObjectDataProvider> GetContentDrawnDataAsync(CancellationToken cancellationToken,
                                                                     IProgress<AmountOfDataTransferred> downloadProgress);
        Task<IScopedInkObjectDataProvider> GetAnnotationDrawnDataAsync(CancellationToken cancellationToken,
                                                                        IProgress<AmountOfDataTransferred> downloadProgress);
        Task<NarrationFile> GetNarrationFileAsync(CancellationToken cancellationToken,
                                                   IProgress<AmountOfDataTransferred> downloadProgress);
    }
}
