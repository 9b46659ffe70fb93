using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.Services
{
    /// <summary>
    /// Provides current server's date and time.
    /// </summary>
    public interface IServerDateKnown
    {
        /// <summary>
        /// Gets current server's date and time.
        /// </summary>
        /// <param name="cancellationToken">Cancellation feature.</param>
        /// <returns>Server's date and time.</returns>
        Task<DateTimeOffset?> QueryServerDateAsync(CancellationToken cancellationToken);
    }
}
