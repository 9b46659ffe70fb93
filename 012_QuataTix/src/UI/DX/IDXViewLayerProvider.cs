/*
 * Holds the rendering layers for one view: a background player, an icon path layer, back and fore
 * text layers, and content and annotation ink layers. SetupAsync takes a resource transit, a font
 * family and a cancellation token; narration can be updated asynchronously, and the provider is
 * disposable.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.DirectX.Direct3D11;
using Windows.UI.Xaml.Media;
using DravoNiaDX;

namespace QuataTix.UI.DX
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
        /// Each ink layer pairs an asynchronous flush of its drawn data with its own state-changed
        /// event; the annotation pair below mirrors this one.
        /// </summary>
        Task ContentDrawnDataFlushAsync();
        event EventHandler ContentDrawnLayerStateChanged;

        Task AnnotationDrawnDataFlushAsync();
        event EventHandler AnnotationDrawnLayerStateChanged;
    }
}
