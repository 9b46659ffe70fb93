using System;
using Windows.UI.Xaml;

namespace QuataTix.ViewModels.Edit
{
    /// <summary>
    /// Provides a function that time for passed to start processing.
    /// </summary>
    public sealed partial class DelayProcessTimer : IDisposable
    {
        private Action _process;
        private readonly DispatcherTimer _timer;

        /// <summary>
        /// Initializes a new instance of the DelayProcessTimer class with the specified parameters that performs action op
        /// </summary>
        /// <param name="interval">The time to timer intervals.</param>
        /// <param name="process">Method that executes a specific process.</param>
        public DelayProcessTimer(TimeSpan interval, Action process)
        {
            this._process = process;
            this._timer = new DispatcherTimer();
            this._timer.Interval = interval;
            this._timer.Tick += this._timer_Tick;
        }

        /// <summary>
        /// Start timer.
        /// </summary>
        public void Start()
        {
            // Start on a running timer does nothing, so the interval is not restarted.
            if (this._timer.IsEnabled)
            {
                return;
            }

            this._timer.Start();
        }

        /// <summary>
        /// Cancel timer.
        /// </summary>
        public void Stop()
        {
            this._timer.Stop();
        }

        /// <summary>
        /// The callback fires on every interval until Stop is called; the timer does not stop after
        /// one tick.
        /// </summary>
        private void _timer_Tick(object sender, object e)
        {
            // Skips a tick that arrives after Stop has already been called.
            if (!this._timer.IsEnabled)
            {
                return;
            }

            if (this._process == null)
            {
                return;
            }

            this._process();
        }

        public void Dispose()
        {
            // The timer is stopped and its handler dropped, so no tick runs the process afterwards.
            this._timer.Stop();
            this._timer.Tick -= this._timer_Tick;
            this._process = null;
        }
    }
}
