namespace QuataTix.Logic.Services.Local
{
    using Windows.Storage;
    using System.Threading;
    using System.Threading.Tasks;
    using System.IO;
    using SQLite;
    using QuataTix.Logic.Services.Local;
    using QuataTix.Logic.Models.Local.Entities;
    using Windows.Storage.FileProperties;
    using System;
    using QuataTix.Logic.Models;

    static class LocalEntityConverter
    {
        public static Models.Assets.Asset ToAsset(this LocalAsset localAsset)
        {
            return new Models.Assets.Asset
            {
                LocalId = localAsset.LocalId,
                RemoteId = localAsset.RemoteId,
                Description = localAsset.Description,
                Extension = localAsset.Extension,
                LocalUri = localAsset.LocalUri,
            };
        }
    }

	/// <summary>
    /// Represents a service for local database. This class cannot be inherited.
    /// </summary>
	public sealed class LocalDatabaseService : ILocalDatabaseService, IDisposable
	{
		private readonly SemaphoreSlim _semaphore;
		private readonly SQLiteConnection _connection;
        
        /// <summary>
        /// Keeps the database file in the app's local folder, which must be reached through the
        /// Windows Runtime path of ApplicationData.
        /// </summary>
        private static string CreateDefaultFilePath()
        {
			var localFolder = global::Windows.Storage.ApplicationData.Current.LocalFolder;
			return Path.Combine(localFolder.Path, "QuataTix_School.db");
        }

        /// <summary>
        /// Creates an instance of <see cref="LocalDatabaseService"/> from specified <paramref name="filePath">database file path</paramref>.
        /// </summary>
        /// <param name="filePath">The database file path.</param>
        /// <returns>An instance of <see cref="LocalDatabaseService"/> class.</returns>
        public static LocalDatabaseService FromFilePath(string filePath)
        {
            return new LocalDatabaseService(filePath);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalDatabaseService"/> class.
        /// </summary>
        public LocalDatabaseService()
            : this(CreateDefaultFilePath())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalDatabaseService"/> class.
        /// </summary>
        /// <param name="filePath">The database file path.</param>
        private LocalDatabaseService(string filePath)
        {
            // With storeDateTimeAsTicks, DateTime values are stored as ticks; the same setting
            // must be used every time this file is opened or stored dates will be read wrongly.
            var connection = new SQLiteConnection(filePath, storeDateTimeAsTicks: true);

            // Tables are created before the connection is stored, so every caller that takes the
            // lock can assume the tables exist.
            CreateTables(connection);
            _connection = connection;
            // A count of 1 with a maximum of 1 lets exactly one holder use the connection at a
            // time.
            _semaphore = new SemaphoreSlim(1, 1);
		}

        private static void CreateTables(SQLiteConnection connection)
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
						// Keep this list matching DropTables so that ResetAsync recreates every
						// table it drops.
						connection.CreateTable<LocalTemporaryAssetReference>();
				}

        private static void DropTables(SQLiteConnection connection)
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
        /// Occupies and locks a connection made to the local database asynchronously.
        /// </summary>
        /// <param name="cancellationToken">A token used to cancelling the operation.</param>
        /// <returns>The <see cref="Task">task</see> that represents the asynchronous operation a connection.</returns>
        public async Task<SQLiteConnectionHandle> LockConnectionAsync(CancellationToken cancellationToken)
        {
            var handle = await SQLiteConnectionHandle.LockConnectionAsync(_connection, _semaphore, cancellationToken);

            return handle;
        }

        /// <summary>
        /// Resets entire local database with asynchronous operation.
        /// </summary>
        /// <param name="cancellationToken">A token used to cancelling the operation.</param>
        /// <returns>The <see cref="Task"/> which represents the asynchronous operation.</returns>
        public async Task ResetAsync(CancellationToken cancellationToken)
        {
            // Using blocks dispose in reverse order: the transaction is rolled back if not
            // committed, and only after that is the lock released.
            using (var connectionHandle = await LockConnectionAsync(cancellationToken))
            using (var transaction = await connectionHandle.BeginTransactionAsync())
            {
                var connection = connectionHandle.Connection;
                // The drop and recreate both run inside one transaction, so a failure rolls back
                // the whole reset. The token is checked only before the work starts; it does not
                // stop work already running.
                await Task.Run(() =>
                {
                    DropTables(connection);
                    CreateTables(connection);
                }, cancellationToken);

                // Cancellation or an exception above skips the commit, and disposing the
                // transaction then rolls the reset back.
                await transaction.CommitAsync();
            }
        }
				
				public void Dispose()
		    {
						// Any handle still held or still waiting when this runs will fail on
						// release or wait, so dispose only after all database work has finished.
						_semaphore.Dispose();
						_connection.Dispose();
		    }
	}
}
