using System.Threading.Tasks;
using System.Threading;

namespace QuataTix.Services.Local
{
    /// <summary>
    /// Behaviors related to <see cref="SQLitePCL.SQLiteConnection"/>.
    /// </summary>
    public interface ILocalDatabaseService
    {
        /// <summary>
        /// Requests <see cref="SQLitePCL.SQLiteConnection"/> operation with <see cref="SemaphoreSlim"/>.
        /// </summary>
        /// <param name="cancellationToken">Cancellation features.</param>
        /// <returns>Execution control.</returns>
        Task<SQLiteConnectionHandle> LockConnectionAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Reset all local databases in current server.
        /// </summary>
        /// <param name="cancellationToken">Cancel.</param>
        /// <returns>Operation.</returns>
        Task ResetAsync(CancellationToken cancellationToken);
    }
}
