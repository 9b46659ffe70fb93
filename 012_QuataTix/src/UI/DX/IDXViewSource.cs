/*
 * A layer source that works with a presenter: it can be given or reset an IDXPresenter, reports
 * Idle, Standby or Active state with a change event, and raises zoom requests and fade-out start
 * and stop events. Notify methods carry zoom, screen size, loading start and completion, and drawn
 * changes into the source. PrepareAsync returns the layer provider, with cancellation and download
 * progress.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using DravoNia.Foundation;

namespace QuataTix.UI.DX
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
        /// Asynchronous confirmation before erasing every stroke; the returned bool carries the
        /// answer.
        /// </summary>
        Task<bool> ConfirmEraseAllStrokesAsync();

        bool IsNarrationRecording { get; }
        event EventHandler NarrationFileChanged;

        DXZoom RequestedZoom { get; }
        event EventHandler ZoomRequested;

        void NotifyZoom(DXZoom zoom);
        void NotifyScreenSize(Size size);
        void NotifyViewSourceLoadingStarted();
        void NotifyViewSourceLoadingCompleted();
        void NotifyDrawnChanged(DXDrawTarget target);

        event EventHandler StartFadeOut;
        event EventHandler StopFadeOut;

        Task<IDXViewLayerProvider> PrepareAsync(CancellationToken cancellationToken,
                                                 IProgress<AmountOfDataTransferred> downloadProgress);
    }
}
