namespace QuataTix.Logic.Services.Local
{
    using System;
    using System.Threading.Tasks;
    using SQLite;

    /// <summary>
    /// Represents a database transaction for SQLite database.
    /// </summary>
    public sealed class SQLiteTransaction : IDisposable
    {
        private readonly SQLiteConnection _connection;

        /// <summary>
        /// Begins a database transaction.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <returns>A <see cref="Task"/> that represents the asynchronous operation, and is compatible with await keyword.</returns>
        public static async Task<SQLiteTransaction> BeginTransactionAsync(SQLiteConnection connection)
        {
            // The transaction begins on a thread-pool thread before this object exists; if that
            // throws, no SQLiteTransaction is returned and there is nothing to dispose.
            await SQLiteConnectionExtension.BeginTransactionAsync(connection);

            return new SQLiteTransaction(connection, true);
        }

        private SQLiteTransaction(SQLiteConnection connection, bool isBegun)
        {
            _connection = connection;
            // With isBegun true, as BeginTransactionAsync passes it, this is skipped so the
            // transaction is not begun a second time.
            if (isBegun == false)
            {
                _connection.BeginTransaction();
            }
        }


        #region - IDisposable -
        public void Dispose()
        {
            // After a commit the connection is no longer in a transaction, so disposing a
            // committed transaction does nothing; otherwise the uncommitted work is rolled back.
            if (_connection.IsInTransaction)
            {
                _connection.Rollback();
            }
        }
        #endregion

        /// <summary>
        /// Commits the current transaction.
        /// </summary>
        /// <returns>A <see cref="Task"/> that represents the asynchronous operation, and is compatible with await keyword.</returns>
        public async Task CommitAsync()
        {
            // Skipping the commit when no transaction is open makes a second CommitAsync call do
            // nothing instead of throwing.
            if (_connection.IsInTransaction)
            {
                await SQLiteConnectionExtension.CommitAsync(_connection);
            }
        }
    }
}
