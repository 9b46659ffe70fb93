/*
 * Estimates server time from one paired reading of the local and server clocks. Gap is local minus
 * server, or zero when there is no server reading. For example, local 10:00:05 against server
 * 10:00:00 gives a Gap of 5 seconds, so ServerNow is the current local time minus 5 seconds.
 */
using System;
using System.Diagnostics.CodeAnalysis;
namespace QuataTix.Logic.Models.Remote
{
    public class ServerClock
    {
        public ServerClock(DateTimeOffset localDate, DateTimeOffset? serverDate)
        {
            this.LocalDate = localDate;
            this.ServerDate = serverDate;
        }

        public DateTimeOffset LocalDate { get; }
        public DateTimeOffset? ServerDate { get; }

        public TimeSpan Gap
        {
            get
            {
                if(!this.ServerDate.HasValue)
                {
                    return TimeSpan.Zero;
                }

                return this.LocalDate - this.ServerDate.Value;
            }
        }

        public DateTimeOffset ServerNow => DateTimeOffset.Now - this.Gap;
    }
}
