/*
 * Records a local time and an optional server time taken together, and uses their difference to
 * estimate the server's current time. Gap is zero without a server time, and ServerNow subtracts
 * Gap from the live local clock. For example, local 10:00:05 against server 10:00:00 gives a
 * 5-second gap, so a later local 10:01:05 maps to 10:01:00.
 */
using System;

namespace QuataTix.Models.Remote
{
    /// <summary>
    /// サーバーとクライアントとで日付の差があることを考慮するためのモデル。
    /// </summary>
    public class ServerClock
    {
        public ServerClock(DateTimeOffset localDate, DateTimeOffset? serverDate)
        {
            this.LocalDate = localDate;
            this.ServerDate = serverDate;
        }

        public DateTimeOffset LocalDate { get; }
        public DateTimeOffset? ServerDate { get; }

        /// <summary>
        /// クライアント端末の時刻とサーバーの時刻との差を取得する。
        /// </summary>
        public TimeSpan Gap
        {
            get
            {
                if (this.ServerDate.HasValue == false) return TimeSpan.Zero;
                return this.LocalDate - this.ServerDate.Value;
            }
        }

        public DateTimeOffset ServerNow => DateTimeOffset.Now - this.Gap;
    }
}
