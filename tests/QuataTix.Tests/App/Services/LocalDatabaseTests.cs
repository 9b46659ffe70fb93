/*
 * Checks the local database service and the query extensions the app runs on it, each test against
 * its own temporary database file. Rows go in through Insert and are read through
 * WithConnectionAsync, both of which hold the connection lock only until their handle is disposed;
 * while any handle or user transaction is alive, other lock requests wait. The fixed signed-in
 * user has serial 7 on one server, the row helpers default to that serial, and rows with serial 8
 * belong to another user and must be left out of every result. Several tests replay the app's
 * calls in the order the app makes them.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.UI;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Remote;
using QuataTix.Services.Local;
using QuataTix.Tests.Foundation;
using Xunit;

namespace QuataTix.Tests.App.Services
{
    public sealed class LocalDatabaseTests : IDisposable
    {
        /// <summary>
        /// Every row's ServerUri is this server's UriString, so the queries for User match them.
        /// </summary>
        static readonly ServerInformation Server = new ServerInformation(new Uri("https://school.example/"));
        /// <summary>
        /// The 7 given to RemoteUser matches the helpers' default userSerial, which is how the
        /// queries find this user's rows.
        /// </summary>
        static readonly ISignedInUser User = new PersonalSignedInUser(new SignedInToken(Server, "t", 12), "School",
            new RemoteUser(SignInId.Parse("taro@school.example"), 7, "Taro", "Yamada", "ja", Role.Teacher), SecretText.FromClearText("pw"), 1, 2);

        readonly string _path = Path.Combine(Path.GetTempPath(), "quatatix-" + Guid.NewGuid().ToString("N") + ".db");
        /// <summary>
        /// Not readonly, because the reopen test disposes and replaces it.
        /// </summary>
        LocalDatabaseService _database;

        public LocalDatabaseTests()
        {
            _database = LocalDatabaseService.FromFilePath(_path);
        }

        public void Dispose()
        {
            _database.Dispose();
            File.Delete(_path);
        }

        /// <summary>
        /// The action's task is awaited inside the using block, so the lock is released only after
        /// the query has finished.
        /// </summary>
        async Task<T> WithConnectionAsync<T>(Func<SQLite.SQLiteConnection, Task<T>> action)
        {
            using (var handle = await _database.LockConnectionAsync(CancellationToken.None))
                return await action(handle.Connection);
        }

        void Insert(params object[] rows)
        {
            using (var handle = _database.LockConnectionAsync(CancellationToken.None).Result)
                foreach (var row in rows) handle.Connection.Insert(row);
        }

        /// <summary>
        /// By default a course is the user's own, outside the school list, not archived, with a
        /// default CreatedAt; every course shares RemoteId 100.
        /// </summary>
        static LocalCourse Course(LocalSubject subject, LocalUserGroup group, bool isOwn = true, bool inSchool = false, bool isArchive = false, DateTime createdAt = default, long userSerial = 7) =>
            new LocalCourse
            {
                LocalId = Guid.NewGuid(), ServerUri = Server.UriString, UserSerial = userSerial, RemoteId = 100,
                LocalSubjectId = subject.LocalId, LocalUserGroupId = group.LocalId,
                IsOwn = isOwn, InSchool = inSchool, IsArchive = isArchive, CreatedAt = createdAt,
            };

        /// <summary>
        /// The default remoteId 1 is the subject id that ListUserGroupsBySubjectAsync is asked for
        /// later.
        /// </summary>
        static LocalSubject Subject(string name, long userSerial = 7, long remoteId = 1) => new LocalSubject { LocalId = Guid.NewGuid(), Name = name, ServerUri = Server.UriString, UserSerial = userSerial, RemoteId = remoteId };

        static LocalUserGroup Group(string name, long userSerial = 7) => new LocalUserGroup { LocalId = Guid.NewGuid(), Name = name, ServerUri = Server.UriString, UserSerial = userSerial, RemoteId = 2 };

        [Fact]
        public async Task TablesAreCreatedKeptOnReopenAndEmptiedByReset()
        {
            // sqlite_master is read through LocalStringView by aliasing name as Value.
            var tables = await WithConnectionAsync(c => c.QueryAsync<LocalStringView>("select name as Value from sqlite_master where type = 'table'"));
            // Ordinal order sorts upper case before lower case, so the expected list is fixed.
            Assert.Equal(
                new[] { "AssetThumbnails", "Assets", "Courses", "DocumentAnnotationThumbnails", "DocumentSnapshotAnnotationThumbnails", "DocumentSnapshotThumbnails", "DocumentThumbnails", "Documents", "Notes", "Subjects", "TemporaryAssetReferences", "UserGroups" },
                tables.Select(t => t.Value).OrderBy(t => t, StringComparer.Ordinal));

            var subject = Subject("Math");
            Insert(subject);
            // Disposing and reopening the same file must keep the row, so opening does not
            // recreate or clear existing tables.
            _database.Dispose();
            _database = LocalDatabaseService.FromFilePath(_path);
            Assert.NotNull(await WithConnectionAsync(c => c.FindAsync<LocalSubject>(subject.LocalId)));

            // After ResetAsync the tables still answer queries but the row is gone.
            await _database.ResetAsync(CancellationToken.None);
            Assert.Null(await WithConnectionAsync(c => c.FindAsync<LocalSubject>(subject.LocalId)));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task TransactionKeepsRowsOnlyWhenCommitted(bool commit)
        {
            var subject = Subject("Math");
            using (var handle = await _database.LockConnectionAsync(CancellationToken.None))
            using (var transaction = await handle.BeginTransactionAsync())
            {
                await handle.Connection.InsertAsync(subject);
                // With commit false the transaction is disposed uncommitted, and the check below
                // expects the row to have been rolled back.
                if (commit)
                {
                    await transaction.CommitAsync();
                    // A second commit on the same transaction must not throw or undo the first.
                    await transaction.CommitAsync();
                }
            }

            Assert.Equal(commit, await WithConnectionAsync(c => c.FindAsync<LocalSubject>(subject.LocalId)) != null);
        }

        [Fact]
        public async Task ConnectionLockIsHeldUntilTheHandleIsDisposed()
        {
            // The first handle is held open for the whole test, so every later request has to
            // wait.
            var first = await _database.LockConnectionAsync(CancellationToken.None);
            // Not awaited: the request stays pending until the first handle is released.
            var second = _database.LockConnectionAsync(CancellationToken.None);
            using (var cancellation = new CancellationTokenSource(50))
                await Assert.ThrowsAnyAsync<OperationCanceledException>(() => _database.LockConnectionAsync(cancellation.Token));
            // The cancelled request must not have let the queued one through.
            Assert.False(second.IsCompleted);

            // Releasing the first handle completes the queued request; Wait.Long bounds the wait
            // so a stuck lock fails the test.
            first.Dispose();
            (await second.WaitAsync(Wait.Long)).Dispose();
        }

        [Fact]
        public async Task CourseCachingMarksDropsAndDeletesCoursesNoLongerListed()
        {
            var math = Subject("Math");
            var art = Subject("Art");
            var group = Group("1-A");
            var listed = Course(math, group);
            var dropped = Course(art, group);
            var archived = Course(math, group, isArchive: true);
            var school = Course(math, group, isOwn: false, inSchool: true);
            Insert(math, art, group, listed, dropped, archived, school);

            // the steps of the app's own-course caching, in its order
            using (var handle = await _database.LockConnectionAsync(CancellationToken.None))
            using (var transaction = await handle.BeginTransactionAsync())
            {
                var connection = handle.Connection;
                // IsOwn without IsArchive marks listed and dropped, the two own courses that are
                // not archived; archived and school are out of scope.
                Assert.Equal(2, await LocalDatabaseQueryExtension.SetCourseMissingAsync(connection, User, CourseQueryTypes.IsOwn));
                // The app clears the mark on every course the server still lists; here only listed
                // is.
                listed.IsMissing = false;
                await connection.UpdateAsync(listed);
                // At this point only dropped still carries the mark, and one row is expected to be
                // touched.
                Assert.Equal(1, await LocalDatabaseQueryExtension.ClearCourseMissingAsync(connection, User, CourseQueryTypes.IsOwn));
                // True means a course was deleted; the second call at the end returns false with
                // nothing left to delete.
                Assert.True(await connection.DeleteUnknownCoursesAsync(User));
                await LocalDatabaseQueryExtension.SetCoursesNoMissingAsync(connection, User);
                await transaction.CommitAsync();
            }

            var courses = await WithConnectionAsync(c => c.QueryAsync<LocalCourse>("select * from Courses"));
            // Only dropped is gone; the archived and school courses were never marked, so they
            // stay.
            Assert.Equal(new[] { listed.LocalId, archived.LocalId, school.LocalId }.OrderBy(x => x), courses.Select(c => c.LocalId).OrderBy(x => x));
            Assert.All(courses, c => Assert.False(c.IsMissing));
            // the subject only the dropped course used is gone with it
            Assert.Null(await WithConnectionAsync(c => c.FindAsync<LocalSubject>(art.LocalId)));
            Assert.False(await WithConnectionAsync(c => c.DeleteUnknownCoursesAsync(User)));
        }

        [Theory]
        [InlineData(CourseQueryTypes.IsOwn | CourseQueryTypes.IsArchive, 2)]
        [InlineData(CourseQueryTypes.InSchool, 1)]
        [InlineData(CourseQueryTypes.InSchool | CourseQueryTypes.IsArchive, 2)]
        public async Task CourseMissingMarksOnlyItsScope(CourseQueryTypes queryTypes, int expected)
        {
            var math = Subject("Math");
            var group = Group("1-A");
            Insert(math, group, Course(math, group), Course(math, group, isArchive: true),
                Course(math, group, isOwn: false, inSchool: true), Course(math, group, isOwn: false, inSchool: true, isArchive: true),
                Course(math, group, isOwn: true, inSchool: true, isArchive: true), Course(math, group, isArchive: true, userSerial: 8));

            // User 7 has own-only, own archived, school-only, school archived and own-and-school
            // archived courses. IsOwn|IsArchive counts the own archived two, InSchool only the one
            // not archived, and InSchool|IsArchive the two archived ones, so the course that is
            // both own and in school counts in both scopes; the serial-8 course never counts.
            Assert.Equal(expected, await WithConnectionAsync(c => LocalDatabaseQueryExtension.SetCourseMissingAsync(c, User, queryTypes)));
        }

        [Theory]
        [InlineData(CourseQueryTypes.Unknown)]
        [InlineData(CourseQueryTypes.IsArchive)]
        [InlineData(CourseQueryTypes.IsOwn | CourseQueryTypes.InSchool)]
        public async Task CourseMissingNeedsExactlyOneOwnership(CourseQueryTypes queryTypes)
        {
            // Both calls need exactly one of IsOwn and InSchool: none, IsArchive alone, or both
            // together are rejected.
            await Assert.ThrowsAsync<ArgumentException>(() => WithConnectionAsync(c => LocalDatabaseQueryExtension.SetCourseMissingAsync(c, User, queryTypes)));
            await Assert.ThrowsAsync<ArgumentException>(() => WithConnectionAsync(c => LocalDatabaseQueryExtension.ClearCourseMissingAsync(c, User, queryTypes)));
        }

        [Fact]
        public async Task CoursesAreListedByClass()
        {
            var math = Subject("Math");
            // Art gets server id 2 so that only Math matches subject id 1 below.
            var art = Subject("Art", remoteId: 2);
            var a = Group("1-A");
            var b = Group("1-B");
            var c = Group("1-C");
            var other = Group("2-A", userSerial: 8);
            Insert(math, art, a, b, c, other,
                Course(math, a), Course(art, a), Course(art, b, isArchive: true),
                Course(math, b, isOwn: false, inSchool: true), Course(art, c, isOwn: false, inSchool: false),
                Course(math, other, userSerial: 8));

            // 1-B's own course is archived and 1-C's course is neither own nor in school, so only
            // 1-A has an own, unarchived course.
            Assert.Equal(new[] { "1-A" }, (await WithConnectionAsync(x => x.ListUserGroupsAsync(User, true))).Select(g => g.Name));
            // School courses lead to 1-B; 1-C's course is neither own nor in school, so 1-C
            // appears in neither list.
            Assert.Equal(new[] { "1-B" }, (await WithConnectionAsync(x => x.ListUserGroupsAsync(User, false))).Select(g => g.Name));

            var own = await WithConnectionAsync(x => x.ListCoursesByUserGroupAsync(a.LocalId, true));
            // Art comes back before Math though Math was inserted first.
            Assert.Equal(new[] { "Art", "Math" }, own.Select(v => v.SubjectName));
            Assert.All(own, v => Assert.Equal("1-A", v.UserGroupName));
            Assert.Equal(new[] { "Math" }, (await WithConnectionAsync(x => x.ListCoursesByUserGroupAsync(b.LocalId, false))).Select(v => v.SubjectName));
            // 1-B's only own course is archived, so the own list for it is empty.
            Assert.Empty(await WithConnectionAsync(x => x.ListCoursesByUserGroupAsync(b.LocalId, true)));
            // the user's classes that have a course of the subject with that server id
            Assert.Equal(new[] { "1-A", "1-B" }, (await WithConnectionAsync(x => x.ListUserGroupsBySubjectAsync(User, 1))).Select(g => g.Name).OrderBy(n => n));
        }

        [Fact]
        public async Task ArchiveYearsAndTheirCourses()
        {
            var math = Subject("Math");
            var art = Subject("Art");
            var a = Group("1-A");
            var b = Group("1-B");
            var in2019 = new DateTime(2019, 6, 1, 0, 0, 0, DateTimeKind.Utc);
            Insert(math, art, a, b,
                Course(math, a, isArchive: true, createdAt: in2019),
                Course(art, a, isArchive: true),
                Course(math, b, isOwn: false, inSchool: true, isArchive: true, createdAt: new DateTime(2021, 6, 1, 0, 0, 0, DateTimeKind.Utc)),
                Course(art, b, createdAt: new DateTime(2023, 6, 1, 0, 0, 0, DateTimeKind.Utc)),
                Course(art, b, isArchive: true, createdAt: new DateTime(2022, 6, 1, 0, 0, 0, DateTimeKind.Utc), userSerial: 8));

            // Years come back as strings, newest first; the 2023 course is not archived and the
            // 2022 one is user 8's, so neither shows, and the archived course left with a default
            // CreatedAt is expected under "2014".
            Assert.Equal(new[] { "2021", "2019", "2014" }, await WithConnectionAsync(x => x.SelectYearsAsync(User)));

            Assert.Equal(new[] { "1-A" }, (await WithConnectionAsync(x => x.ListArchiveUserGroupsAsync(User, "2019", true))).Select(g => g.Name));
            Assert.Equal(new[] { "1-B" }, (await WithConnectionAsync(x => x.ListArchiveUserGroupsAsync(User, "2021", false))).Select(g => g.Name));
            // Only a's Math course is archived with a 2019 CreatedAt; a's Art course falls under
            // "2014".
            Assert.Equal(new[] { "Math" }, (await WithConnectionAsync(x => x.ListArchiveCoursesByUserGroupAsync(a.LocalId, "2019", true))).Select(v => v.SubjectName));
            Assert.Equal(new[] { "Art" }, (await WithConnectionAsync(x => x.ListArchiveCoursesByUserGroupAsync(a.LocalId, "2014", true))).Select(v => v.SubjectName));
            // b's 2021 archive is a school course, so asking for own courses returns none.
            Assert.Empty(await WithConnectionAsync(x => x.ListArchiveCoursesByUserGroupAsync(b.LocalId, "2021", true)));
        }
    
        [Fact]
        public async Task AssetRowsAreListedStampedAndErased()
        {
            // pending has no RemoteId and is found by its LocalUri for user 7; sent has a RemoteId
            // and one thumbnail.
            var pending = new LocalAsset { LocalId = Guid.NewGuid(), Extension = ".PNG", LocalUri = "/pictures/a.png", ServerUri = Server.UriString, LocalOwner = 7, LastAccessedAt = DateTime.UtcNow.AddDays(-1) };
            var sent = new LocalAsset { LocalId = Guid.NewGuid(), Extension = ".jpg", ServerUri = Server.UriString, RemoteId = Guid.NewGuid(), LastAccessedAt = DateTime.UtcNow.AddDays(-2) };
            var thumbnail = new LocalAssetThumbnail { LocalId = Guid.NewGuid(), LocalAssetId = sent.LocalId, FrameIndex = 0, ThumbnailSize = default, Extension = ".PNG" };
            Insert(pending, sent, thumbnail);

            Assert.Equal(pending.LocalId, (await WithConnectionAsync(c => c.ProperAssetForLocalUriAsync("/pictures/a.png", User))).LocalId);

            // the oldest cached asset that reached the server goes first; a fresh access keeps it
            Assert.Equal(sent.LocalId, (await WithConnectionAsync(c => c.FetchOldestCachedAssetAsync())).LocalId);
            await WithConnectionAsync(async c => { await c.RecordAssetAccessTimeAsync(sent.LocalId); return 0; });
            // Once sent has a fresh access time nothing qualifies, pending included.
            Assert.Null(await WithConnectionAsync(c => c.FetchOldestCachedAssetAsync()));

            var remoteId = Guid.NewGuid();
            var modifiedAt = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            await WithConnectionAsync(async c => { await c.SetRemoteAssetIdAsync(pending.LocalId, remoteId, modifiedAt); return 0; });
            var stored = await WithConnectionAsync(c => c.GetAsync<LocalAsset>(pending.LocalId));
            Assert.Equal(remoteId, stored.RemoteId);
            // The modified time must come back to the tick.
            Assert.Equal(modifiedAt.Ticks, stored.LocalModifiedAt.Ticks);

            // Deleting an asset also removes its thumbnail rows, as the next two checks require.
            await WithConnectionAsync(async c => { await c.DeleteAssetAsync(sent.LocalId); return 0; });
            Assert.Null(await WithConnectionAsync(c => c.FindAsync<LocalAsset>(sent.LocalId)));
            Assert.Null(await WithConnectionAsync(c => c.FindAsync<LocalAssetThumbnail>(thumbnail.LocalId)));
        }

        [Fact]
        public async Task TemporaryAssetReferencesFollowSavingAndUploading()
        {
            var noteId = Guid.NewGuid();
            var saved = new LocalTemporaryAssetReference { LocalId = Guid.NewGuid(), LocalAssetId = Guid.NewGuid(), LocalNoteId = noteId };
            var unsaved = new LocalTemporaryAssetReference { LocalId = Guid.NewGuid(), LocalAssetId = Guid.NewGuid(), LocalNoteId = noteId };
            Insert(saved, unsaved);

            // Only the reference to saved's asset is marked as having been saved.
            Assert.Equal(1, await WithConnectionAsync(c => c.SetSaveExperiencedToTemporaryAssetReferencesAsync(saved.LocalAssetId)));
            // Of the note's two references only the save-experienced one becomes uploading, as the
            // next line confirms.
            Assert.Equal(1, await WithConnectionAsync(c => c.SetUploadingToTemporaryAssetReferencesAsync(noteId)));
            Assert.Equal(new[] { saved.LocalId }, (await WithConnectionAsync(c => c.FindUploadingTemporaryAssetReferencesAsync(noteId))).Select(r => r.LocalId));
            // The waste delete removes the uploading reference and leaves the unsaved one, as the
            // final check shows.
            Assert.Equal(1, await WithConnectionAsync(c => c.DeleteWasteTemporaryAssetReferencesAsync(noteId)));
            Assert.Equal(new[] { unsaved.LocalId }, (await WithConnectionAsync(c => c.QueryAsync<LocalTemporaryAssetReference>("select * from TemporaryAssetReferences"))).Select(r => r.LocalId));
        }

        [Fact]
        public async Task NoteUploadIsReservedPickedDelayedAndCommitted()
        {
            var hourAgo = DateTime.UtcNow.AddHours(-1);
            var note = new LocalNote { LocalId = Guid.NewGuid(), ServerUri = Server.UriString, UserSerial = 7, Name = "Memo", Version = 3, IsModified = true, ModifiedAt = hourAgo };
            Insert(note, new LocalNote { LocalId = Guid.NewGuid(), ServerUri = Server.UriString, UserSerial = 8, IsModified = true, ModifiedAt = hourAgo.AddHours(-1) });

            // the steps of the app's note upload (UserContext), in its order
            using (var handle = await _database.LockConnectionAsync(CancellationToken.None))
            {
                var c = handle.Connection;
                // The user-8 note is older but belongs to another user, so the earliest modified
                // date is this note's.
                Assert.Equal(hourAgo.Ticks, (await c.GetFirstModifiedDateOfNoteAsync(User)).Value.Ticks);

                // a delay restarts the edit delay; a trigger forces the note past it, once
                await c.CancelNoteUploadingAsync(note.LocalId);
                Assert.Null(await c.GetNoteForUploadRequestAsync(User, 20));
                // The first commit returns true and the second false, since the note was already
                // forced once.
                Assert.True(await c.CommitNoteDeleteUploadingAsync(note.LocalId));
                Assert.False(await c.CommitNoteDeleteUploadingAsync(note.LocalId));
                var picked = await c.GetNoteForUploadRequestAsync(User, 20);
                Assert.Equal(note.LocalId, picked.LocalId);

                // a cancelled upload of a note not edited since it was picked leaves it as it was
                await c.CancelNoteUploadingAsync(note.LocalId);
                Assert.Equal(picked.ModifiedAt, (await c.GetAsync<LocalNote>(note.LocalId)).ModifiedAt);

                // an immediate save during the upload keeps the note modified and forced after the commit
                await c.UpdateNoteModifiedAsync(note.LocalId, immediate: true);
                await c.CommitNoteUploadingAsync(note.LocalId, picked.ModifiedAt, 55, 4, picked.ForceUploadRequestAt);
                var stored = await c.GetAsync<LocalNote>(note.LocalId);
                // The commit stores remote id 55 and version 4, but the save made during the
                // upload keeps IsModified and ForceUpload set.
                Assert.Equal((55L, 4L, true, true), (stored.RemoteId, stored.Version, stored.IsModified, stored.ForceUpload));

                // the next pass takes it at once, and its commit clears it
                picked = await c.GetNoteForUploadRequestAsync(User, 20);
                await c.CommitNoteUploadingAsync(note.LocalId, picked.ModifiedAt, 55, 5, picked.ForceUploadRequestAt);
                stored = await c.GetAsync<LocalNote>(note.LocalId);
                Assert.Equal((5L, false, false), (stored.Version, stored.IsModified, stored.ForceUpload));
                Assert.Null(await c.GetFirstModifiedDateOfNoteAsync(User));
                // Even with a delay of 0 nothing is picked once the note is no longer modified.
                Assert.Null(await c.GetNoteForUploadRequestAsync(User, 0));

                // a rename marks it for upload again
                Assert.Equal("Renamed", (await c.UpdateLocalAssetPathAsync(note.LocalId, "Renamed")).Name);
                Assert.Equal(new[] { note.LocalId }, (await c.GetUploadRequestedNotesAsync(User)).Select(n => n.LocalId));
            }
        }

        [Fact]
        public async Task NoteConflictIsMarkedListedAndResolved()
        {
            // The helper makes conflicted notes; the first is reset to unconflicted, the deleted
            // one and the user-8 one stay conflicted but must not be listed.
            LocalNote Note(long userSerial = 7, bool isDeleted = false) => new LocalNote { LocalId = Guid.NewGuid(), ServerUri = Server.UriString, UserSerial = userSerial, IsDeleted = isDeleted, IsConflicted = true, LocalCourseId = Guid.NewGuid() };
            var note = Note();
            note.IsConflicted = false;
            // The note's course row is inserted for user 7 so the note has a course to belong to.
            Insert(note, new LocalCourse { LocalId = note.LocalCourseId, ServerUri = Server.UriString, UserSerial = 7, RemoteId = 100 }, Note(isDeleted: true), Note(userSerial: 8));

            await WithConnectionAsync(async c => { await c.SetNoteConflictAsync(note.LocalId); return 0; });
            var listed = Assert.Single(await WithConnectionAsync(c => c.ListConflictNotesAsync(true, User)));
            // RemoteId is 0 because the note was never given one.
            Assert.Equal((note.LocalId, 0L), (listed.LocalId, listed.RemoteId));

            await WithConnectionAsync(async c => { await c.ResetNoteConflictAsync(note.LocalId); return 0; });
            Assert.Empty(await WithConnectionAsync(c => c.ListConflictNotesAsync(true, User)));
        }

        [Fact]
        public async Task CardAssetsWithoutARowAreLinkedToTheRowMadeForThem()
        {
            // UserContext is created without running its constructor, and only _signedInUser is
            // set; that is all EnsureLocalAssetsAsync uses here.
            var context = (QuataTix.Services.Sessions.UserContext)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(QuataTix.Services.Sessions.UserContext));
            typeof(QuataTix.Services.Sessions.UserContext).GetField("_signedInUser", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(context, User);
            var imported = new QuataTix.Models.Assets.Asset { LocalId = Guid.NewGuid(), Extension = "jpg" };
            var fresh = new QuataTix.Models.Assets.Asset { Extension = "png" };
            var card = QuataTix.Tests.App.ViewModels.Fake.Of<QuataTix.Models.Cards.ICard>(("get_Assets", _ => new[] { new QuataTix.Models.Assets.AssetFile(imported, 0, false), new QuataTix.Models.Assets.AssetFile(fresh, 0, false) }));
            var importedId = imported.LocalId;

            // an imported asset whose row is missing keeps its id (its files are named by it); a new one takes its row's id
            var ensure = typeof(QuataTix.Services.Sessions.UserContext).GetMethod("EnsureLocalAssetsAsync", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // The private method is called through reflection with the card list, the open
            // connection and a token.
            await WithConnectionAsync(async c => { await (Task)ensure.Invoke(context, new object[] { new[] { card }, c, CancellationToken.None }); return 0; });

            Assert.Equal(importedId, imported.LocalId);
            Assert.Equal("jpg", (await WithConnectionAsync(c => c.FindAsync<LocalAsset>(importedId))).Extension);
            Assert.NotEqual(Guid.Empty, fresh.LocalId);
            Assert.Equal("png", (await WithConnectionAsync(c => c.FindAsync<LocalAsset>(fresh.LocalId))).Extension);
        }

        [Fact]
        public async Task UserTransactionHoldsTheConnectionUntilDisposed()
        {
            var assetId = Guid.NewGuid();
            // The thumbnail is stored with the upper-case extension ".PNG" at frame 2, medium
            // size.
            Insert(new LocalAssetThumbnail { LocalId = Guid.NewGuid(), LocalAssetId = assetId, FrameIndex = 2, ThumbnailSize = ThumbnailSize.Medium, Extension = ".PNG" });
            var asset = new QuataTix.Models.Assets.Asset { LocalId = assetId };

            var transaction = await QuataTix.Services.Sessions.UserTransaction.BeginAsync(_database, new QuataTix.Repositories.LocalDataRepository(null, User), User, Guid.NewGuid(), CancellationToken.None);
            // Begun while the user transaction holds the connection, so it must stay pending.
            var waiting = _database.LockConnectionAsync(CancellationToken.None);
            // The stored ".PNG" comes back lower-cased; frame 1 has no row and gives null.
            Assert.Equal(".png", await transaction.TryGetAssetThumbnailExtension(asset, ThumbnailSize.Medium, 2));
            Assert.Null(await transaction.TryGetAssetThumbnailExtension(asset, ThumbnailSize.Medium, 1));
            Assert.False(waiting.IsCompleted);

            // Committing alone does not release the lock; only disposing does, after which the
            // waiting request completes.
            await transaction.CommitAsync();
            await transaction.DisposeAsync();
            (await waiting.WaitAsync(Wait.Long)).Dispose();
        }
}
}
