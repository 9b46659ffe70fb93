using System;

namespace QuataTix.Models.Remote
{
    /// <summary>
    /// Represents an updated activity.
    /// </summary>
    public interface IRemoteActivity
    {
        /// <summary>
        /// Updated date time.
        /// </summary>
        DateTimeOffset Timestamp { get; }
    }
}
