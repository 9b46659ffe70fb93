/*
 * Turns each blocking sqlite-net connection call into a Task by running it on the thread pool with
 * Task.Run. This keeps the caller's thread free while the query runs. The methods do no locking
 * themselves, so concurrent use of one connection is kept apart only by the handle semaphore in
 * LocalDatabaseService. CountAsync builds on ExecuteScalarAsync and maps a null result to zero.
 */
namespace QuataTix.Services.Local
{
    using System;
    using System.Linq.Expressions;
    using System.Threading.Tasks;
    using SQLite;

    /// <summary>
    /// SQLite データベース接続の拡張メソッドを提供します。このクラスは静的メンバーのみを公開します。
    /// 各メソッドは対応する SQLite 版標準メソッドを非同期で呼び出します。
    /// </summary>
    public static class SQLiteConnectionExtension
    {
        #region All
        /// <summary>
        /// These three return once the BEGIN, COMMIT or ROLLBACK has run on a pool thread;
        /// SQLiteTransaction uses them to track whether a transaction is open.
        /// </summary>
        public static Task BeginTransactionAsync(
            this SQLiteConnection connection)
        {
            return Task.Run(() => connection.BeginTransaction());
        }

        public static Task CommitAsync(
            this SQLiteConnection connection)
        {
            return Task.Run(() => connection.Commit());
        }

        public static Task RollbackAsync(
            this SQLiteConnection connection)
        {
            return Task.Run(() => connection.Rollback());
        }

        /// <summary>
        /// Looks the row up by primary key; sqlite-net's Find returns null rather than throwing
        /// when there is no match.
        /// </summary>
        public static Task<TEntity> FindAsync<TEntity>(
            this SQLiteConnection connection,
            object pk)
            where TEntity : new()
        {
            return Task.Run(() => connection.Find<TEntity>(pk));
        }

        public static Task<TEntity> FindAsync<TEntity>(
            this SQLiteConnection connection,
            Expression<Func<TEntity, bool>> predicate)
            where TEntity : new()
        {
            return Task.Run(() => connection.Find<TEntity>(predicate));
        }

        public static Task<System.Collections.Generic.List<T>> QueryAsync<T>(
            this SQLiteConnection connection,
            string query,
            params object[] args)
            where T : new()
        {
            return Task.Run(() => connection.Query<T>(query, args));
        }

        /// <summary>
        /// Unlike FindAsync, sqlite-net's Get throws when no row has the key, so the returned task
        /// faults instead of yielding null.
        /// </summary>
        public static Task<T> GetAsync<T>(
            this SQLiteConnection connection,
            object pk)
            where T : new()
        {
            return Task.Run(() => connection.Get<T>(pk));
        }

        public static Task<int> InsertAsync(
            this SQLiteConnection connection,
            object o)
        {
            return Task.Run(() => connection.Insert(o));
        }

        public static Task<int> UpdateAsync(
            this SQLiteConnection connection,
            object obj)
        {
            return Task.Run(() => connection.Update(obj));
        }

        public static Task<int> DeleteAsync<T>(
            this SQLiteConnection connection,
            object primaryKey)
        {
            return Task.Run(() => connection.Delete<T>(primaryKey));
        }

        /// <summary>
        /// The result is the count of rows changed, as reported by sqlite-net's Execute.
        /// </summary>
        public static Task<int> ExecuteAsync(
            this SQLiteConnection connection,
            string query,
            params object[] args)
        {
            return Task.Run(() => connection.Execute(query, args));
        }

        public static Task<T> ExecuteScalarAsync<T>(
            this SQLiteConnection connection,
            string query,
            params object[] args)
        {
            // sqlite-net's ExecuteScalar gives default(T) for an SQL NULL result, so a nullable T comes back as null instead
            // of throwing.
            return Task.Run(() => connection.ExecuteScalar<T>(query, args));
        }
        #endregion

        /// <summary>
        /// The scalar is read as int? so that an SQL NULL result becomes 0 instead of failing; for
        /// example, a query that yields NULL returns 0.
        /// </summary>
        public static async Task<int> CountAsync(
            this SQLiteConnection connection,
            string query,
            params object[] args)
        {
            var value = await connection.ExecuteScalarAsync<int?>(query, args);
            return value.HasValue ? value.Value : 0;
        }
    }
}
