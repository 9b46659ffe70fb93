/*
 * Ties exclusive use of a shared SQLiteConnection to the life of one object. LockConnectionAsync
 * waits on the semaphore before it builds the handle, and Dispose releases it. Transactions are
 * opened through BeginTransactionAsync. The handle does not own the connection and never closes
 * it.
 */
namespace QuataTix.Services.Local
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using SQLite;

    /// <summary>
    /// SQLite データベース接続のロックを表すハンドルを提供します。
    /// </summary>
    public sealed class SQLiteConnectionHandle : IDisposable
    {
        readonly SQLiteConnection _connection;
        readonly SemaphoreSlim _semaphore;

        public static async Task<SQLiteConnectionHandle> LockConnectionAsync(
            SQLiteConnection connection,
            SemaphoreSlim semaphore,
            CancellationToken cancellationToken)
        {
            // If the token is cancelled, WaitAsync throws and no handle is created, so no slot was
            // taken that would need to be released.
            await semaphore.WaitAsync(cancellationToken);
            return new SQLiteConnectionHandle(connection, semaphore);
        }

        SQLiteConnectionHandle(
            SQLiteConnection connection,
            SemaphoreSlim semaphore)
        {
            _connection = connection;
            _semaphore = semaphore;
        }

        public void Dispose()
        {
            // Only gives back the semaphore slot; the connection stays open for the next holder.
            _semaphore.Release();
        }

        public SQLiteConnection Connection
        {
            get { return _connection; }
        }

        public Task<SQLiteTransaction> BeginTransactionAsync()
        {
            return SQLiteTransaction.BeginTransactionAsync(_connection);
        }
    }
}
