/*
 * Merges bursts of NotifyChanged calls. Each call bumps a counter and posts a callback to the UI
 * thread, and that callback raises Changed only if no later call has bumped the counter since.
 */
using System;

namespace DravoNia.Foundation
{
    public sealed class ChangedEventSource : IChangedEventSource
    {
        private int _sequence;

        private int Increment()
        {
            _sequence++;
            // Wraps to 0 instead of ever holding Int32.MaxValue, so incrementing never overflows.
            if (_sequence == Int32.MaxValue)
            {
                _sequence = 0;
            }

            return _sequence;
        }

        #region IChangedEventSource members

        public event EventHandler Changed;

        public void NotifyChanged()
        {
            var sequence = Increment();
            UIThreadDispatcher.Post(() =>
            {
                if (sequence == _sequence)
                {
                    Changed?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        #endregion
    }
}
