/*
 * Each test instance opens its own sqlite-net database in a temporary file named by a new GUID,
 * and Dispose closes it and deletes the file, so no rows carry over between tests. Insert and
 * Query each take the connection lock, block on the task, and release the lock when the handle is
 * disposed, so a later call can lock again. The erase test gets a path-root provider that records
 * what it is asked and then throws, which leaves every row in place. The eviction test calls the
 * database steps the eviction uses directly and checks what remains.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Remote;
using QuataTix.Repositories;
using QuataTix.Services;
using QuataTix.Services.Local;
using Xunit;

namespace QuataTix.Tests.App.Services
{
    // The local cache's erase at the start and its eviction, on the app's database through sqlite-net.
    // Its files are under ApplicationData's folders, which a Windows Runtime class gives: not on Linux.
    public sealed class LocalCacheTests : IDisposable
    {
        readonly string _path = Path.Combine(Path.GetTempPath(), "quatatix-" + Guid.NewGuid().ToString("N") + ".db");
        readonly LocalDatabaseService _database;

        public LocalCacheTests()
        {
            _database = LocalDatabaseService.FromFilePath(_path);
        }

        /// <summary>
        /// The database is closed before its file is deleted, so the file is no longer held open
        /// when it goes.
        /// </summary>
        public void Dispose()
        {
            _database.Dispose();
            File.Delete(_path);
        }

        // Records the server whose files the erase looks for, then fails as a disk would.
        sealed class FailingPathRoots : ILocalDataPathRootProvider
        {
            /// <summary>
            /// Holds the UriString of each server asked for, in call order; the test sorts it
            /// because the order of the erases is not pinned.
            /// </summary>
            public readonly List<string> Asked = new List<string>();

            /// <summary>
            /// The throw happens during the call itself, since the method is not async and returns
            /// no faulted task.
            /// </summary>
            public Task<string> GetServerLocalDataPathRootAsync(ServerInformation serverInformation)
            {
                Asked.Add(serverInformation.UriString);
                throw new IOException("disk");
            }

            /// <summary>
            /// Any call throws, so a test that reached user paths would fail here.
            /// </summary>
            public Task<string> GetUserLocalDataPathRootAsync(ISignedInUser signedInUser) => throw new NotSupportedException();
        }

        /// <summary>
        /// Rows go in through the synchronous Insert while the lock is held; disposing the handle
        /// releases the lock for the next call.
        /// </summary>
        void Insert(params object[] rows)
        {
            using (var handle = _database.LockConnectionAsync(CancellationToken.None).Result)
                foreach (var row in rows) handle.Connection.Insert(row);
        }

        /// <summary>
        /// The result is awaited inside the using block, so the lock covers the whole query and not
        /// only its start.
        /// </summary>
        T Query<T>(Func<SQLite.SQLiteConnection, Task<T>> query)
        {
            using (var handle = _database.LockConnectionAsync(CancellationToken.None).Result)
                return query(handle.Connection).Result;
        }

        /// <summary>
        /// An unsent asset has RemoteId Guid.Empty; a sent one gets a fresh non-empty id.
        /// </summary>
        static LocalAsset Asset(string server, bool sent = false) =>
            new LocalAsset { LocalId = Guid.NewGuid(), ServerUri = server, RemoteId = sent ? Guid.NewGuid() : Guid.Empty };

        /// <summary>
        /// Each reference points at its asset and at a new note id; saved sets IsSaveExperienced.
        /// </summary>
        static LocalTemporaryAssetReference Reference(LocalAsset asset, bool saved) =>
            new LocalTemporaryAssetReference { LocalId = Guid.NewGuid(), LocalAssetId = asset.LocalId, LocalNoteId = Guid.NewGuid(), IsSaveExperienced = saved };

        [Fact]
        public async Task StartEraseTakesOnlyUnsentAssetsOfNeverSavedNotesAndAFailureDoesNotStopIt()
        {
            var ofSavedNote = Asset("https://saved.example/");
            var neverSaved = Asset("https://never-saved.example/");
            var alsoNeverSaved = Asset("https://also-never-saved.example/");
            var sent = Asset("https://sent.example/", sent: true);
            // Only neverSaved and alsoNeverSaved are unsent and referenced only by never-saved
            // notes, so only those two should reach the erase.
            Insert(ofSavedNote, neverSaved, alsoNeverSaved, sent,
                Reference(ofSavedNote, saved: true), Reference(neverSaved, saved: false), Reference(alsoNeverSaved, saved: false), Reference(sent, saved: false));
            var roots = new FailingPathRoots();

            await new LocalCacheEraseService(_database, roots).EraseMissingAssetsAsync(CancellationToken.None);

            // each never-saved asset is erased, files first: the failing disk keeps its row for the
            // next start and does not stop the other's erase
            Assert.Equal(new[] { "https://also-never-saved.example/", "https://never-saved.example/" }, roots.Asked.OrderBy(s => s));
            // All four rows remain: the two erases fail at their files, and the saved and sent
            // assets are never touched.
            Assert.Equal(4, Query(c => c.QueryAsync<LocalAsset>("select * from Assets")).Count);
        }

        [Fact]
        public void EvictionTakesTheIdleDocumentAndRemovesItsRowAndThumbnails()
        {
            // RemoteId takes the idle minutes only to keep the rows distinct; LastAccessedAt is
            // that many minutes ago.
            LocalDocument Document(int minutesIdle) => new LocalDocument { LocalId = Guid.NewGuid(), ServerUri = "https://school.example/", RemoteId = minutesIdle, LastAccessedAt = DateTime.UtcNow.AddMinutes(-minutesIdle) };
            var idle = Document(60);
            var open = Document(1);
            Insert(idle, open,
                new LocalDocumentThumbnail { LocalId = Guid.NewGuid(), LocalDocumentId = idle.LocalId },
                new LocalDocumentThumbnail { LocalId = Guid.NewGuid(), LocalDocumentId = open.LocalId });

            // the eviction's steps on the database, in its order
            var oldest = Query(c => c.FetchOldestCachedDocumentAsync());
            Assert.Equal(idle.LocalId, oldest.LocalId);
            // The lambda returns 0 only because Query needs a result.
            Query(async c => { await c.DeleteDocumentAndThumbnailsAsync(oldest.LocalId); return 0; });

            Assert.Equal(new[] { open.LocalId }, Query(c => c.QueryAsync<LocalDocument>("select * from Documents")).Select(d => d.LocalId));
            Assert.Equal(new[] { open.LocalId }, Query(c => c.QueryAsync<LocalDocumentThumbnail>("select * from DocumentThumbnails")).Select(t => t.LocalDocumentId));
            // The document accessed a minute ago is not returned, so the fetch passes over
            // recently accessed documents.
            Assert.Null(Query(c => c.FetchOldestCachedDocumentAsync()));
        }
    }
}
