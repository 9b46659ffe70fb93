namespace QuataTix.Logic.Services.Local
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Threading.Tasks;
    using SQLite;

    /// <summary>
    /// Provides extension methods to access <see cref="SQLiteConnection"/> asynchronously.
    /// </summary>
    public static class SQLiteConnectionExtension
    {
        /// <summary>
        /// Begins a new transaction.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <returns>A <see cref="Task"/> that represents the asynchronous operation.</returns>
        public static Task BeginTransactionAsync(this SQLiteConnection connection)
        {
            // Each call runs on a thread-pool thread, and the connection itself has no locking, so
            // callers must hold a SQLiteConnectionHandle so only one call uses the connection at a
            // time.
            return Task.Run(() => connection.BeginTransaction());
        }

        /// <summary>
        /// Commits a transaction.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <returns>A <see cref="Task"/> that represents the asynchronous operation.</returns>
        public static Task CommitAsync(this SQLiteConnection connection)
        {
            // Runs on a thread-pool thread like the other wrappers, so the commit is not
            // guaranteed to run on the thread that began the transaction.
            return Task.Run(() => connection.Commit());
        }

        /// <summary>
        /// Rolls back the transaction.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <returns>A <see cref="Task"/> that represents the asynchronous operation.</returns>
        public static Task RollbackAsync(this SQLiteConnection connection)
        {
            return Task.Run(() => connection.Rollback());
        }

        /// <summary>
        /// Finds the entity asynchronously.
        /// </summary>
        /// <typeparam name="TEntity">The type of entity.</typeparam>
        /// <param name="connection">The connection.</param>
        /// <param name="pk">The value of primary key.</param>
        /// <returns>A <see cref="Task"/> that represents the asynchronous operation.</returns>
        public static Task<TEntity> FindAsync<TEntity>(this SQLiteConnection connection, object pk)
                     where TEntity : new()
        {
            // sqlite-net's Find returns the type's default value when no row matches the key, so
            // callers must check for null rather than expect an exception.
            return Task.Run(() => connection.Find<TEntity>(pk));
        }

        /// <summary>
        /// Finds the entity asynchronously.
        /// </summary>
        /// <typeparam name="TEntity">The type of entity.</typeparam>
        /// <param name="connection">The connection.</param>
        /// <param name="predicate">The predicate expression.</param>
        /// <returns>A <see cref="Task"/> that represents the asynchronous operation.</returns>
        public static Task<TEntity> FindAsync<TEntity>(this SQLiteConnection connection, Expression<Func<TEntity, bool>> predicate)
                     where TEntity : new()
        {
            // Returns the first row matching the predicate, or the default value when none
            // matches.
            return Task.Run(() => connection.Find<TEntity>(predicate));
        }

        /// <summary>
        /// Queries the entities asynchronously.
        /// </summary>
        /// <typeparam name="T">The type of entity.</typeparam>
        /// <param name="connection">The connection.</param>
        /// <param name="query">The SQL to execute.</param>
        /// <param name="args">The args.</param>
        /// <returns>A <see cref="Task"/> that represents the asynchronous operation.</returns>
        public static Task<List<T>> QueryAsync<T>(this SQLiteConnection connection, string query, params object[] args)
                     where T : new()
        {
            return Task.Run(() => connection.Query<T>(query, args));
        }

        /// <summary>
        /// Gets the entity asynchronously.
        /// </summary>
        /// <typeparam name="T">The type of entity.</typeparam>
        /// <param name="connection">The connection.</param>
        /// <param name="pk">The primary key.</param>
        /// <returns>A <see cref="Task"/> that represents the asynchronous operation.</returns>
        public static Task<T> GetAsync<T>(this SQLiteConnection connection, object pk)
                     where T : new()
        {
            // Unlike FindAsync, sqlite-net's Get throws when no row has this key, and the task
            // completes faulted.
            return Task.Run(() => connection.Get<T>(pk));
        }

        /// <summary>
        /// Inserts an entity asynchronously.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="o">The entity.</param>
        /// <returns>A <see cref="Task"/> that represents the asynchronous operation.</returns>
        public static Task<int> InsertAsync(this SQLiteConnection connection, object o)
        {
            // The returned count is the number of rows sqlite-net reports as inserted.
            return Task.Run(() => connection.Insert(o));
        }

        /// <summary>
        /// Updates an entity asynchronously.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="obj">The entity.</param>
        /// <returns>A <see cref="Task"/> that represents the asynchronous operation.</returns>
        public static Task<int> UpdateAsync(this SQLiteConnection connection, object obj)
        {
            return Task.Run(() => connection.Update(obj));
        }

        /// <summary>
        /// Deletes the entity with the specified primary key asynchronously.
        /// </summary>
        /// <typeparam name="T">The type maps the record.</typeparam>
        /// <param name="connection">The connection.</param>
        /// <param name="primaryKey">The primary key.</param>
        /// <returns>A <see cref="Task"/> that represents the asynchronous operation.</returns>
        public static Task<int> DeleteAsync<T>(this SQLiteConnection connection, object primaryKey)
        {
            // T picks the table to delete from; the return value is the number of rows removed,
            // which is zero when no row had that key.
            return Task.Run(() => connection.Delete<T>(primaryKey));
        }

        /// <summary>
        /// Executes SQL query asynchronously.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="query">The SQL to execute.</param>
        /// <param name="args">The args.</param>
        /// <returns>A <see cref="Task"/> that represents the asynchronous operation.</returns>
        public static Task<int> ExecuteAsync(this SQLiteConnection connection, string query, params object[] args)
        {
            return Task.Run(() => connection.Execute(query, args));
        }

        /// <summary>
        /// Execute SQL query, returning the value on the first column of the first row.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="connection">The connection.</param>
        /// <param name="query">The SQL to execute.</param>
        /// <param name="args">The args.</param>
        /// <returns>A <see cref="Task"/> that represents the asynchronous operation.</returns>
        public static Task<T> ExecuteScalarAsync<T>(this SQLiteConnection connection, string query, params object[] args)
        {
            // NullableExecuteScalar is used so that a nullable T can carry "no value" instead of
            // failing.
            return Task.Run(() => connection.NullableExecuteScalar<T>(query, args));
        }

        /// <summary>
        /// Execute SQL query, returning the count of results.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="query">The SQL to execute.</param>
        /// <param name="args">The args.</param>
        /// <returns>A <see cref="Task"/> that represents the asynchronous operation.</returns>
        public static async Task<int> CountAsync(this SQLiteConnection connection, string query, params object[] args)
        {
            // Reads the scalar as int? so that a query returning no row or NULL can be told apart
            // from a real count.
            var result = await connection.ExecuteScalarAsync<int?>(query, args);

            // No row or NULL counts as 0; for example an empty table yields 0, not an exception.
            return result ?? 0;
        }
    }
}
