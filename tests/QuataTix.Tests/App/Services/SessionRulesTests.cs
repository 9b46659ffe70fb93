/*
 * Tests session rules against fakes built by Fake.Of, each fake member a name paired with a lambda
 * over the call's argument array. Most fakes append strings to a shared calls list, so a test can
 * check which calls happened, in what order and with which note or share id. Internal key types
 * and private fields are reached through reflection, and one UserContext is built without running
 * its constructor. Other cases check image shrink limits, map zoom and span conversion, and the
 * equality of download cache keys.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.UI;
using QuataTix.Models.Assets;
using QuataTix.Models.Cards;
using QuataTix.Models.Documents;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Remote;
using QuataTix.Repositories;
using QuataTix.Services.Remote;
using QuataTix.Services.Map;
using QuataTix.Services.Sessions;
using QuataTix.Services.Sessions.Dispensers;
using QuataTix.Tests.App.ViewModels;
using QuataTix.Tests.Foundation;
using Xunit;

namespace QuataTix.Tests.App.Services
{
    public class SessionRulesTests
    {
        /// <summary>
        /// One shared course; its RemoteCourseId of 40 is what the header test expects to see
        /// copied into the session header.
        /// </summary>
        static readonly LocalCourseView Course = new LocalCourseView { LocalCourseId = Guid.NewGuid(), RemoteCourseId = 40, SubjectName = "Math" };

        /// <summary>
        /// Every call makes a new LocalNoteId, so two notes built with this helper are told apart
        /// by id in the recorded calls.
        /// </summary>
        static LocalNoteView Note(string name) => new LocalNoteView { LocalNoteId = Guid.NewGuid(), RemoteNoteId = 9, NoteName = name };

        /// <summary>
        /// Builds a NoteSession over a fake user context with the test's own members plus four that
        /// record calls tagged with the note id passed in.
        /// </summary>
        static NoteSession Session(LocalNoteView note, CardClip data, List<string> calls, params (string, Func<object[], object>)[] members)
        {
            var all = new List<(string, Func<object[], object>)>(members)
            {
                ("SetCurrentNoteId", a => { calls.Add("current " + a[0]); return null; }),
                ("ClearCurrentNoteId", a => { calls.Add("cleared"); return null; }),
                ("TriggerUploadNoteAsync", a => { calls.Add("upload " + a[0]); return Task.CompletedTask; }),
                ("DelayNoteUploadingAsync", a => { calls.Add("delay " + a[0]); return Task.CompletedTask; }),
            };
            // The fake course session answers only get_Course, with the shared Course.
            return new NoteSession(Fake.Of<IUserContext>(all.ToArray()), Fake.Of<ICourseSession>(("get_Course", _ => Course)), note, data);
        }

        [Fact]
        public async Task NoteSessionWorksOnItsCurrentHeaderAndCancelsOnDispose()
        {
            var calls = new List<string>();
            var first = Note("Memo");
            var data = new CardClip();
            var saved = new List<(Guid, CardClip, bool)>();
            // The fake save records its arguments and returns a delay that never ends unless its
            // token is cancelled, so the pending save can only finish by cancellation.
            var session = Session(first, data, calls,
                ("SaveNoteDataAsync", a => { saved.Add(((Guid)a[0], (CardClip)a[1], (bool)a[2])); return Task.Delay(Timeout.Infinite, (CancellationToken)a[3]); }));

            // Building the session alone marks the first note as current.
            Assert.Equal(new[] { "current " + first.LocalNoteId }, calls);
            Assert.Equal(Course.RemoteCourseId, session.Header.RemoteCourseId);
            Assert.Equal("Memo", session.Header.NoteName);

            // a header replaced after a conflict becomes the note that is saved and uploaded
            var second = Note("Memo(2)");
            // Replacing the header marks the second note current, and every later upload, delay
            // and save uses its id.
            session.ReplaceHeader(second);
            await session.TriggerUploadAsync();
            await session.DelayUploadingAsync();
            var pending = session.SaveAsync(true);
            Assert.Equal(new[] { (second.LocalNoteId, data, true) }, saved);
            Assert.Equal(new[] { "current " + first.LocalNoteId, "current " + second.LocalNoteId, "upload " + second.LocalNoteId, "delay " + second.LocalNoteId }, calls);

            // disposing cancels the pending save and clears the current note once
            session.Dispose();
            // The second Dispose must not add another "cleared" call, as the Single check below
            // shows.
            session.Dispose();
            // ThrowsAnyAsync also accepts TaskCanceledException, which derives from
            // OperationCanceledException.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => pending);
            Assert.True(session.IsDisposed);
            Assert.Single(calls, c => c == "cleared");
        }

        [Fact]
        public async Task NarrationGadgetIsBuiltOnATransactionOfTheCurrentNote()
        {
            var calls = new List<string>();
            var note = Note("Memo");
            var asset = new Asset { LocalId = Guid.NewGuid(), Extension = "m4a" };
            // The register call is recorded with its second argument; the expected list shows that
            // argument is "narration".
            var transaction = Fake.Of<IUserTransaction>(
                ("RegisterAndMoveToLocalAssetFolderAsync", a => { calls.Add("register " + a[1]); return Task.FromResult(asset); }),
                ("CommitAsync", a => { calls.Add("commit"); return Task.CompletedTask; }),
                ("DisposeAsync", a => { calls.Add("dispose"); return Task.CompletedTask; }));
            var session = Session(note, new CardClip(), calls,
                ("BeginTransactionAsync", a => { calls.Add("begin " + a[0]); return Task.FromResult(transaction); }));

            var dispenser = await session.PrepareNarrationGadgetAsync();
            // The three values come back as StartSeconds, SourceVolume and IsMuted in the check
            // below.
            var gadget = await dispenser.PayoutAsync(2.5, 0.5f, true, null, CancellationToken.None);
            await dispenser.CommitAsync();
            await dispenser.DisposeAsync();

            Assert.Same(asset, gadget.NarrationFile.Asset);
            Assert.Equal(0u, gadget.NarrationFile.FrameIndex);
            Assert.Equal((2.5, 0.5f, true), (gadget.StartSeconds, gadget.SourceVolume, gadget.IsMuted));
            // The transaction is begun on the current note, the file is registered before the
            // commit, and disposal comes last.
            Assert.Equal(new[] { "current " + note.LocalNoteId, "begin " + note.LocalNoteId, "register narration", "commit", "dispose" }, calls);
        }

        [Fact]
        public async Task PdfPagePreviewsAreReleasedBeforeTheirTransaction()
        {
            // Stays null unless the transaction's DisposeAsync runs.
            int? stillTracked = null;
            var tracked = new DravoNia.Foundation.AsyncDisposables<DravoNia.Foundation.TemporaryFile>();
            tracked.Add(new DravoNia.Foundation.TemporaryFile());
            var transaction = Fake.Of<IUserTransaction>(
                ("DisposeAsync", a => { stillTracked = System.Linq.Enumerable.Count(tracked); return Task.CompletedTask; }));
            var dispenser = new PdfPageCardDispenser(null, Guid.NewGuid(), transaction, new Asset { LocalId = Guid.NewGuid(), Extension = ".pdf" }, null);
            // Puts the tracked set, holding one temporary file, into the dispenser's private field
            // so its release can be observed.
            typeof(PdfPageCardDispenser).GetField("_temporaryFiles", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(dispenser, tracked);

            // disposed without a commit while a page preview is still tracked
            await dispenser.DisposeAsync();

            // A count of 0 shows the temporary files were all released before the transaction was
            // disposed.
            Assert.Equal(0, stillTracked);
        }

        [Theory]
        // the long side is held to 1280 and the short side to 960, whatever the orientation
        [InlineData(1280u, 960u, false)]
        [InlineData(960u, 1280u, false)]
        [InlineData(1281u, 10u, true)]
        [InlineData(10u, 1281u, true)]
        [InlineData(1000u, 961u, true)]
        public void PicturesAreShrunkPastTheWallpaperSize(uint width, uint height, bool shrink)
        {
            // All three checkers must give the same answer for each size.
            Assert.Equal(shrink, PictureImageSizeChecker.IsShrinkRequiredAsync(width, height));
            Assert.Equal(shrink, WebPageImageSizeChecker.IsShrinkRequired(width, height));
            Assert.Equal(shrink, MapImageSizeChecker.IsShrinkRequired(width, height));
        }

        [Theory]
        [InlineData(0d)]
        [InlineData(35.68d)]
        [InlineData(-60d)]
        public void MapZoomAndSpanConvertBothWays(double latitude)
        {
            // at zoom 0 the whole world is 256 pixels wide
            Assert.Equal(360d, MapHelper.GetLongitudeDelta(latitude, 0, 256), 6);
            // The inverse of the line above: a span of 360 degrees at 256 pixels is zoom 0.
            Assert.Equal(0d, MapHelper.GetZoomLevel(latitude, 360, 256), 6);

            // Round trip: the span for zoom 12.5 on an 800 pixel width must give zoom 12.5 back to
            // six decimals.
            var span = MapHelper.GetLongitudeDelta(latitude, 12.5, 800);
            Assert.Equal(12.5, MapHelper.GetZoomLevel(latitude, span, 800), 6);
            // each zoom step halves the span
            Assert.Equal(MapHelper.GetLatitudeDelta(latitude, 12.5, 600) / 2, MapHelper.GetLatitudeDelta(latitude, 13.5, 600), 9);
        }

        /// <summary>
        /// Creates an internal key type by name from the app assembly, passing the arguments to its
        /// constructor.
        /// </summary>
        static object Key(string name, params object[] args) =>
            Activator.CreateInstance(typeof(NoteSession).Assembly.GetType("QuataTix.Services.Sessions." + name), args);

        [Fact]
        public void DownloadCacheKeysMatchOnEveryFieldAndKind()
        {
            // the keys are internal to the app; the download sync contexts share work per equal key
            var id = Guid.NewGuid();
            var keys = new HashSet<object>
            {
                Key("ThumbnailKey", id, ThumbnailSize.Small, 0u),
                Key("ThumbnailKey", id, ThumbnailSize.Small, 0u),
                Key("ThumbnailKey", id, ThumbnailSize.Medium, 0u),
                Key("ThumbnailKey", id, ThumbnailSize.Small, 1u),
                Key("ThumbnailKey", Guid.NewGuid(), ThumbnailSize.Small, 0u),
                Key("ThumbnailSnapshotKey", id, 5L, ThumbnailSize.Small, 0u),
                Key("ThumbnailSnapshotKey", id, 5L, ThumbnailSize.Small, 0u),
                Key("ThumbnailSnapshotKey", id, 6L, ThumbnailSize.Small, 0u),
                Key("DocumentAttachmentLayerKey", 3L, 1, DocumentAttachmentLayerType.ExtensionLayer),
                Key("DocumentAttachmentLayerKey", 3L, 1, DocumentAttachmentLayerType.ExtensionLayer),
                Key("DocumentAttachmentLayerKey", 3L, 2, DocumentAttachmentLayerType.ExtensionLayer),
                Key("DocumentAttachmentLayerSnapshotKey", 3L, 5L, 1, DocumentAttachmentLayerType.ExtensionLayer),
                Key("DocumentAttachmentLayerSnapshotKey", 3L, 5L, 1, DocumentAttachmentLayerType.ExtensionLayer),
                Key("DocumentAttachmentLayerSnapshotKey", 3L, 7L, 1, DocumentAttachmentLayerType.ExtensionLayer),
            };
            // ThumbnailKey gives 4 distinct keys from 5, and each other kind gives 2 from 3, so
            // 4+2+2+2 = 10; keys of different kinds never count as equal.
            Assert.Equal(10, keys.Count);
        }

        [Fact]
        public async Task RosterFetchedForAnEarlierCourseIsNotTakenByTheNextOne()
        {
            // Builds course details whose second dictionary holds one user with the given id.
            RemoteCourseDetails Roster(long memberId) => new RemoteCourseDetails("3-A",
                new DravoNia.Foundation.OrderedDictionary<long, RemoteUser>(),
                new DravoNia.Foundation.OrderedDictionary<long, RemoteUser> { { memberId, new RemoteUser(SignInId.Parse("s@school.example"), memberId, "S", "T", "ja", Role.Student) } },
                false, "", 0, new RemoteMaterialBoxRoot(1, new List<RemoteMaterialBoxFolder>()), false, false);
            var pending = new TaskCompletionSource<RemoteCourseDetails>();
            // Course 40 waits on the pending source; any other course answers at once with a
            // roster holding member 2.
            var watcher = new CourseUserGroupWatcher(new KeyResources(), Fake.Of<IUserContext>(
                ("GetCourseDetailsAsync", a => (long)a[0] == 40 ? pending.Task : Task.FromResult(Roster(2)))));

            watcher.SetCourse(new LocalCourseView { RemoteCourseId = 40 });
            var asking = watcher.IsCourseMemberAsync(1, CancellationToken.None);
            // The course changes to 41 while the lookup for 40 is still waiting.
            watcher.SetCourse(new LocalCourseView { RemoteCourseId = 41 });
            // The late roster for course 40 holds member 1.
            pending.SetResult(Roster(1));
            await asking;

            // Member 1 from the late roster must not be taken as a member of course 41, while
            // member 2 from course 41's own roster is.
            Assert.False(await watcher.IsCourseMemberAsync(1, CancellationToken.None));
            Assert.True(await watcher.IsCourseMemberAsync(2, CancellationToken.None));
        }

        [Fact]
        public async Task ScreenSharingEndsTheRecordedShareOnStartAndKeepsAnUpdatedOneAlive()
        {
            var calls = new List<string>();
            void Call(string call) { lock (calls) calls.Add(call); }
            bool Called(string call) { lock (calls) return calls.Contains(call); }
            string recorded = "s1";
            // Created without running the constructor, so only the fields set below exist.
            var context = (UserContext)RuntimeHelpers.GetUninitializedObject(typeof(UserContext));
            void Set(string field, object value) => typeof(UserContext).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(context, value);
            // A semaphore of one slot lets only one screen sharing step run at a time.
            Set("_shareScreenSemaphore", new SemaphoreSlim(1, 1));
            Set("_signedInUser", new PersonalSignedInUser(new SignedInToken(new ServerInformation(new Uri("https://school.example/")), "t", 12), "School",
                new RemoteUser(SignInId.Parse("taro@school.example"), 7, "Taro", "Yamada", "ja", Role.Teacher), SecretText.FromClearText("pw"), 1, 2));
            // The repository fake keeps the recorded share id in a local variable: save stores its
            // third argument, clear sets it to null.
            Set("_activityRepository", Fake.Of<IUserSessionActivityRepository>(
                ("RestoreLastScreenSharingId", a => recorded),
                ("SaveLastScreenSharingId", a => recorded = (string)a[2]),
                ("ClearLastScreenSharingId", a => recorded = null)));
            // Starting returns the new share id s2; the other calls record the share id they were
            // given.
            Set("_remoteClientService", Fake.Of<IRemoteClientService>(
                ("StartScreenSharingAsync", a => { Call("start"); return Task.FromResult("s2"); }),
                ("UpdateScreenSharingAsync", a => { Call("update " + a[2]); return Task.CompletedTask; }),
                ("EndScreenSharingAsync", a => { Call("end " + a[2]); return Task.CompletedTask; }),
                ("KeepAliveScreenSharingAsync", a => { Call("keep " + a[2]); return Task.CompletedTask; })));

            // a share still recorded (its end failed, or from an earlier run) is updated and kept alive
            await context.UpdateScreenSharingAsync(40, "d1", CancellationToken.None);
            // The keep-alive runs after UpdateScreenSharingAsync returns, so the test polls for
            // it; the calls list is locked because the fakes may be called from other threads.
            await Wait.Until(() => Called("keep s1"));

            // a new share first ends the recorded one on the server
            await context.StartScreenSharingAsync(40, "d2", CancellationToken.None);
            await context.EndScreenSharingAsync(40, CancellationToken.None);
            // Filtering to these two calls shows the recorded share s1 is ended before the new one
            // starts.
            lock (calls) Assert.Equal(new[] { "end s1", "start" }, calls.FindAll(c => c == "end s1" || c == "start"));
            // Ending the sharing ends s2, the share returned by the start.
            Assert.True(Called("end s2"));
        }
    }
}
