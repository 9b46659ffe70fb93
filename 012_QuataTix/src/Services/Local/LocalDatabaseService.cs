/*
 * Opens one SQLite connection with every local entity table ensured, and hands out exclusive
 * access to it one caller at a time. Callers lock through LockConnectionAsync, which returns a
 * handle tied to a shared single-slot semaphore, and release it by disposing that handle.
 * ResetAsync follows the same path: it takes the lock, starts a transaction, drops and recreates
 * every table, then commits. Disposing the service frees the semaphore and closes the connection.
 */
namespace QuataTix.Services.Local
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using SQLite;
    using QuataTix.Models.Local.Entities;

    /// <summary>
    /// SQLite データベースへのアクセスを提供します。
    /// </summary>
    public sealed class LocalDatabaseService : ILocalDatabaseService, IDisposable
    {
        /// <summary>
        /// Created with an initial and maximum count of 1, so at most one SQLiteConnectionHandle
        /// holds the connection at any moment; every handle shares this instance.
        /// </summary>
        readonly SemaphoreSlim _semaphore;
        /// <summary>
        /// Opened once in the constructor and shared by every handle and transaction; it is closed
        /// only in Dispose.
        /// </summary>
        readonly SQLiteConnection _connection;

        static string CreateDefaultFilePath()
        {
            // The app's per-user local storage folder, so the default database file lives there.
            var folder = Windows.Storage.ApplicationData.Current.LocalFolder;
            return Path.Combine(folder.Path, "QuataTix_School.db");
        }

        public static LocalDatabaseService FromFilePath(string filePath)
        {
            return new LocalDatabaseService(filePath);
        }

        public LocalDatabaseService()
            : this(CreateDefaultFilePath())
        {
        }

        LocalDatabaseService(string filePath)
        {
            // storeDateTimeAsTicks makes sqlite-net store DateTime values as tick integers rather
            // than text.
            var connection = new SQLiteConnection(filePath, storeDateTimeAsTicks: true);
            // Tables are ensured before any field is assigned, so a failure here means no service
            // instance is produced.
            CreateTables(connection);
            _connection = connection;
            _semaphore = new SemaphoreSlim(1, 1);
        }

        static void CreateTables(SQLiteConnection connection)
        {
            connection.CreateTable<LocalSubject>();
            connection.CreateTable<LocalUserGroup>();
            connection.CreateTable<LocalCourse>();
            connection.CreateTable<LocalAsset>();
            connection.CreateTable<LocalNote>();
            connection.CreateTable<LocalDocument>();
            connection.CreateTable<LocalDocumentThumbnail>();
            connection.CreateTable<LocalAssetThumbnail>();
            connection.CreateTable<LocalDocumentAnnotationThumbnail>();
            connection.CreateTable<LocalDocumentSnapshotThumbnail>();
            connection.CreateTable<LocalDocumentSnapshotAnnotationThumbnail>();
            connection.CreateTable<LocalTemporaryAssetReference>();
        }

        static void DropTables(SQLiteConnection connection)
        {
            connection.DropTable<LocalSubject>();
            connection.DropTable<LocalUserGroup>();
            connection.DropTable<LocalCourse>();
            connection.DropTable<LocalAsset>();
            connection.DropTable<LocalNote>();
            connection.DropTable<LocalDocument>();
            connection.DropTable<LocalDocumentThumbnail>();
            connection.DropTable<LocalAssetThumbnail>();
            connection.DropTable<LocalDocumentAnnotationThumbnail>();
            connection.DropTable<LocalDocumentSnapshotThumbnail>();
            connection.DropTable<LocalDocumentSnapshotAnnotationThumbnail>();
            connection.DropTable<LocalTemporaryAssetReference>();
        }

        /// <summary>
        /// 指定されたキャンセル トークンを監視しながら、
        /// SQLite データベース接続を非同期で独占的にロックします。
        /// 呼び出し側は using や Dispose を使用してロックを解除する必要があります。
        /// </summary>
        public async Task<SQLiteConnectionHandle> LockConnectionAsync(
            CancellationToken cancellationToken)
        {
            return await SQLiteConnectionHandle.LockConnectionAsync(_connection, _semaphore, cancellationToken);
        }

        /// <summary>
        /// 指定されたキャンセル トークンを監視しながら、
        /// SQLite データベースを非同期でリセットします。
        /// </summary>
        public async Task ResetAsync(
            CancellationToken cancellationToken)
        {
            // The using blocks dispose in reverse order, so the transaction rolls back (if still
            // open) while the lock is still held, and the semaphore is released afterwards.
            using (var handle = await this.LockConnectionAsync(cancellationToken))
            using (var transaction = await handle.BeginTransactionAsync())
            {
                // The token only stops this work from starting; once dropping has begun it runs to
                // the end.
                await Task.Run(() =>
                {
                    var connection = handle.Connection;
                    DropTables(connection);
                    CreateTables(connection);
                }, cancellationToken);
                // If this step is not reached (an exception or a cancellation earlier), disposing
                // the transaction rolls back the drops, leaving the tables as they were.
                await transaction.CommitAsync();
            }
        }

        public void Dispose()
        {
            // The semaphore is disposed first; a handle still alive at this point cannot release
            // it afterwards.
            _semaphore.Dispose();
            _connection.Dispose();
        }
    }
}
