using System;

namespace QuataTix.Models.Materials
{
    /// <summary>
    /// Represens material.
    /// </summary>
    public interface IMaterialBoxFile
    {
        /// <summary>
        /// File timestamp.
        /// </summary>
        DateTimeOffset Timestamp { get; }

        /// <summary>
        /// Publisher id.
        /// </summary>
        long Publisher { get; }
    }
}
