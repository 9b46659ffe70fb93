/*
 * Scopes one transaction on a connection, so that leaving a using block without committing undoes
 * the work. Both commit and rollback check the connection's IsInTransaction flag first, so a
 * second commit, or disposal after a commit, does nothing.
 */
namespace QuataTix.Services.Local
{
    using System;
    using System.Threading.Tasks;
    using SQLite;

    /// <summary>
    /// SQLiteConnection のトランザクションを表すオブジェクトを提供します。
    /// </summary>
    public sealed class SQLiteTransaction : IDisposable
    {
        readonly SQLiteConnection _connection;

        public static async Task<SQLiteTransaction> BeginTransactionAsync(SQLiteConnection connection)
        {
            // The BEGIN has already run when the object is built, which is why isBegun is passed
            // as true.
            await connection.BeginTransactionAsync();
            return new SQLiteTransaction(connection, isBegun: true);
        }

        SQLiteTransaction(SQLiteConnection connection, bool isBegun)
        {
            _connection = connection;
            if (!isBegun)
            {
                _connection.BeginTransaction();
            }
        }

        public async Task CommitAsync()
        {
            if (_connection.IsInTransaction)
            {
                await _connection.CommitAsync();
            }
        }

        public void Dispose()
        {
            // Rolls back synchronously only when the transaction is still open, for example after
            // an exception before CommitAsync.
            if (_connection.IsInTransaction)
            {
                _connection.Rollback();
            }
        }
    }
}
