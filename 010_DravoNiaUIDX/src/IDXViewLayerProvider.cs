/*
 * Supplies the layers a view draws: a player background, an icon path layer, two text layers, and
 * separate content and annotation ink layers. SetupAsync receives a resource transit, a font
 * family and a cancellation token. Narration can be updated asynchronously. Each ink layer has its
 * own flush method and state-changed event, and the provider is disposable.
 */
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using DravoNia.Foundation;
using DravoNiaDX;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.UI.Xaml.Media;

namespace DravoNia.UI.DX
{
    public interface IDXViewLayerProvider : IDisposable
    {
        bool UseVideo { get; }
        Task SetupAsync(DXResourceTransit transit, FontFamily fontFamily, CancellationToken cancellationToken);
        DXPlayer BackgroundLayer { get; }
        DXPathLayer IconLayer { get; }
        DXTextLayer BackTextLayer { get; }
        DXInkLayer ContentDrawnLayer { get; }
        DXTextLayer ForeTextLayer { get; }
        DXInkLayer AnnotationDrawnLayer { get; }
        Task UpdateNarrationAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Content and annotation ink are flushed separately, each with its own matching
        /// state-changed event.
        /// </summary>
        Task ContentDrawnDataFlushAsync();
        event EventHandler ContentDrawnLayerStateChanged;

        Task AnnotationDrawnDataFlushAsync();
        event EventHandler AnnotationDrawnLayerStateChanged;
    }
}
