/*
 * Gives locked access to the local SQLite connection through a handle, and can reset the database.
 * Both calls are cancellable.
 */
using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.Logic.Services.Local
{
    public interface ILocalDatabaseService
    {
        Task<SQLiteConnectionHandle> LockConnectionAsync(CancellationToken cancellationToken);
        Task ResetAsync(CancellationToken cancellationToken);
    }
}
