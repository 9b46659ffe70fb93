namespace QuataTix.Logic.Services.Local
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using SQLite;

    /// <summary>
    /// Represents a connnection to a local SQLite database.
    /// </summary>
    public sealed class SQLiteConnectionHandle : IDisposable
    {
        private readonly SQLiteConnection _connection;
        private readonly SemaphoreSlim _semaphore;

        /// <summary>
        /// Locks the specified <see cref="SQLiteConnection"/> instance for thread safe.
        /// </summary>
        /// <param name="connection">The connection returns.</param>
        /// <param name="semaphore">The semaphore.</param>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> to stop the asynchronous operation.</param>
        /// <returns>A <see cref="Task"/> that represents the asynchronous operation, and is compatible with await keyword.</returns>
        public static async Task<SQLiteConnectionHandle> LockConnectionAsync(SQLiteConnection connection, SemaphoreSlim semaphore, CancellationToken cancellationToken)
        {
            // When the token is cancelled, this throws before any handle is created, so no Release
            // is owed and the semaphore count stays correct.
            await semaphore.WaitAsync(cancellationToken);

            // The semaphore is held from here until Dispose, so the caller must dispose the handle
            // exactly once or every later caller waits forever.
            return new SQLiteConnectionHandle(connection, semaphore);
        }

        private SQLiteConnectionHandle(SQLiteConnection connection, SemaphoreSlim semaphore)
        {
            _connection = connection;
            _semaphore = semaphore;
        }

        #region - IDisposable -
        public void Dispose()
        {
            // Releasing twice would let two callers hold the connection at once, or throw once the
            // semaphore is full, so Dispose must not be called more than once.
            _semaphore.Release();
        }
        #endregion

        /// <summary>
        /// Gets a connection for SQLite database.
        /// </summary>
        public SQLiteConnection Connection
        {
            get
            {
                return _connection;
            }
        }

        /// <summary>
        /// Begins a new transaction.
        /// </summary>
        /// <returns>A <see cref="Task"/> that represents the asynchronous operation, and is compatible with await keyword.</returns>
        public Task<SQLiteTransaction> BeginTransactionAsync()
        {
            // The transaction uses this same connection, so dispose it before the handle; that way
            // any rollback still happens while the lock is held.
            return SQLiteTransaction.BeginTransactionAsync(_connection);
        }
    }
}
