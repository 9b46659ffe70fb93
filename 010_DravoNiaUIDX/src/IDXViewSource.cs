/*
 * The full contract of a view source. It adds presenter attachment, a lifecycle state with a
 * change event, narration recording state, zoom requests, and fade-out start and stop events.
 * PrepareAsync yields the disposable layer provider. The view reports back through the Notify
 * methods, covering zoom, screen size, loading start and completion, and drawn-ink changes per
 * target.
 */
using DravoNia.Foundation;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.UI.Xaml.Media;

namespace DravoNia.UI.DX
{
    public interface IDXViewSource : IDXViewLayerSource
    {
        ProcessState ShowProgressState { get; }
        void ResetPresenter();
        void SetPresenter(IDXPresenter presenter);
        DXViewSourceState ViewSourceState { get; }
        bool IsActive { get; }
        bool IsStandby { get; }
        event EventHandler ViewSourceStateChanged;
        /// <summary>
        /// Confirmation happens asynchronously and returns a bool.
        /// </summary>
        Task<bool> ConfirmEraseAllStrokesAsync();

        bool IsNarrationRecording { get; }
        event EventHandler NarrationFileChanged;

        /// <summary>
        /// The requested zoom is read from RequestedZoom when ZoomRequested fires, and the applied
        /// zoom is reported back through NotifyZoom.
        /// </summary>
        DXZoom RequestedZoom { get; }
        event EventHandler ZoomRequested;

        void NotifyZoom(DXZoom zoom);
        void NotifyScreenSize(Size size);
        void NotifyViewSourceLoadingStarted();
        void NotifyViewSourceLoadingCompleted();
        /// <summary>
        /// Takes a DXDrawTarget, so content and annotation ink changes are reported separately.
        /// </summary>
        void NotifyDrawnChanged(DXDrawTarget target);

        event EventHandler StartFadeOut;
        event EventHandler StopFadeOut;

        Task<IDXViewLayerProvider> PrepareAsync(CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress);
    }
}
