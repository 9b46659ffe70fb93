/*
 * Event data carrying a single duration, fixed at construction and exposed read-only through
 * Duration.
 */
using System;

namespace QuataTix.Services.Sessions
{
    public sealed class WillComingNotifiedEventArgs : EventArgs
    {
        private readonly TimeSpan _duration;

        public WillComingNotifiedEventArgs(TimeSpan duration)
        {
            _duration = duration;
        }

        public TimeSpan Duration => _duration;
    }
}
