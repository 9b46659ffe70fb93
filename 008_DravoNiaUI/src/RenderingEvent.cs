/*
 * Wraps the per-frame CompositionTarget.Rendering event behind Subscribe and Unsubscribe and adds
 * timing. Elapsed is the time since the latest Subscribe, and Interval is the time since the
 * previous frame. Example: frames at 16 ms and 33 ms after subscribing give Intervals of 16 ms,
 * then 17 ms. One RenderingEventArgs instance is reused every frame, so a handler that keeps it
 * sees later frames' values.
 */
#region

using System;
using System.Diagnostics;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.UI.Xaml.Media;

#endregion

namespace DravoNia.UI
{
    public sealed class RenderingEventArgs : EventArgs
    {
        public TimeSpan Elapsed { get; internal set; }

        public TimeSpan Interval { get; internal set; }
    }

    public sealed class RenderingEvent : IDisposable
    {
        private bool _isSubscribed;

        private readonly Stopwatch _stopwatch;

        private TimeSpan _lastTimestamp;

        private readonly RenderingEventArgs _renderingEventArgs;

        public RenderingEvent()
        {
            _renderingEventArgs = new RenderingEventArgs();
            _stopwatch = new Stopwatch();
        }

        public event EventHandler<RenderingEventArgs> Rendering;

        public bool IsSubscribed
        {
            get { return _isSubscribed; }
        }

        private void CompositionTarget_Rendering(object sender, object e)
        {
            // Drops a frame callback that arrives after Unsubscribe has cleared the flag.
            if (!IsSubscribed)
            {
                return;
            }

            var timestamp = _stopwatch.Elapsed;
            var interval = timestamp - _lastTimestamp;
            _lastTimestamp = timestamp;

            if (Rendering != null)
            {
                _renderingEventArgs.Elapsed = timestamp;
                _renderingEventArgs.Interval = interval;

                Rendering(this, _renderingEventArgs);
            }
        }

        public void Subscribe()
        {
            if (IsSubscribed)
            {
                return;
            }

            // The flag is set before attaching and cleared again if attaching throws, so
            // IsSubscribed matches whether the handler is attached.
            _isSubscribed = true;

            try
            {
                CompositionTarget.Rendering += CompositionTarget_Rendering;

                // Resetting both values here makes the first Interval after each Subscribe equal
                // to that frame's Elapsed.
                _lastTimestamp = TimeSpan.Zero;
                _stopwatch.Restart();
            }
            catch
            {
                _isSubscribed = false;
                throw;
            }
        }

        public void Unsubscribe()
        {
            if (!IsSubscribed)
            {
                return;
            }

            _isSubscribed = false;

            CompositionTarget.Rendering -= CompositionTarget_Rendering;

            _stopwatch.Stop();
        }

        /// <summary>
        /// Disposal only unsubscribes, so a later Subscribe attaches the handler again.
        /// </summary>
        public void Dispose()
        {
            Unsubscribe();
        }
    }
}
