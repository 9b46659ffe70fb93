/*
 * Event data that carries one TimeSpan, set in the constructor and read back through Duration.
 */
using System;
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed class WillComingNotifiedEventArgs : EventArgs
    {
        /// <summary>
        /// Readonly, so the duration stays fixed once the arguments are created.
        /// </summary>
        private readonly TimeSpan _duration;

        public WillComingNotifiedEventArgs(TimeSpan duration)
        {
            this._duration = duration;
        }

        public TimeSpan Duration
        {
            get
            {
                return this._duration;
            }
        }
    }
}
