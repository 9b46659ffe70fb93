/*
 * Tests drive the note session view model over a NoteSession whose user context is faked: each
 * note save is recorded in a shared Saves object, or fails with the exception that object holds.
 * The first three tests open the view model through OpenAsync, which loads the clip and then
 * suspends the dirty handler, so a save happens only when the test calls SaveDirtyAsync or
 * FlushContentAsync. They append received cards and check what the view shows, what reaches the
 * save, and whether the workspace stays dirty after a failed save. The last test builds its own
 * course session to count subscriptions to its submission event across a load that fails and is
 * retried.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Desktop;
using DravoNia.UI.DX;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Contents;
using QuataTix.Models.Cards.Metadata;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Remote;
using QuataTix.Services;
using QuataTix.Services.Sessions;
using QuataTix.ViewModels.Cards;
using QuataTix.ViewModels.Common;
using Prism.Events;
using Xunit;

namespace QuataTix.Tests.App.ViewModels
{
    // The desktop's cards through the note session view model, on a note session whose saves reach a
    // user context that records them (or fails them).
    public class NoteSessionCardTests
    {
        static readonly ServerInformation Server = new ServerInformation(new Uri("https://school.example/"));
        /// <summary>
        /// The same signed-in user is returned by the course session and by every resource
        /// resolver, so cards and session see one user.
        /// </summary>
        static readonly ISignedInUser User = new PersonalSignedInUser(new SignedInToken(Server, "t", 12), "School",
            new RemoteUser(SignInId.Parse("taro@school.example"), 7, "Taro", "Yamada", "ja", Role.Student), SecretText.FromClearText("pw"), 1, 2);
        static readonly LocalNoteView Note = new LocalNoteView { LocalNoteId = Guid.NewGuid(), RemoteNoteId = 9, NoteName = "Memo" };

        /// <summary>
        /// Shared by a test and its fake user context: while Failure is set, every note save and
        /// every temporary file request fails with it, and setting it back to null lets the next
        /// save through.
        /// </summary>
        sealed class Saves
        {
            /// <summary>
            /// Each entry holds the local note id, the clip's cards copied into an array when the
            /// save ran, and the upload flag.
            /// </summary>
            public readonly List<(Guid Note, ICard[] Cards, bool Upload)> Done = new List<(Guid, ICard[], bool)>();
            public Exception Failure;
        }

        /// <summary>
        /// Builds the view model over a note whose clip starts empty, so the first appended card is
        /// the only item in Data.
        /// </summary>
        static async Task<NoteSessionViewModel> OpenAsync(Saves saves)
        {
            // The fakes read saves.Failure when they are called, not when they are made, so a test
            // can change it between two saves.
            var userContext = Fake.Of<IUserContext>(
                ("SaveNoteDataAsync", a =>
                {
                    // A failed save adds nothing to Done, which is how the tests tell that no data
                    // was written.
                    if (saves.Failure != null) return Task.FromException(saves.Failure);
                    // The fake reads its arguments by position: the local note id, the clip to
                    // save, and whether to upload.
                    saves.Done.Add(((Guid)a[0], ((CardClip)a[1]).ToArray(), (bool)a[2]));
                    return Task.CompletedTask;
                }),
                ("BeginTransactionAsync", _ => Task.FromResult(Fake.Of<IUserTransaction>(
                    ("CreateUserTemporaryFileAsync", _ => Task.FromException<TemporaryFile>(saves.Failure))))));
            // Every submission is reported closed, so loading the clip succeeds without open
            // submissions.
            var course = Fake.Of<ICourseSession>(
                ("get_Course", _ => new LocalCourseView { LocalCourseId = Guid.NewGuid(), RemoteCourseId = 40, SubjectName = "Math" }),
                ("get_SignedInUser", _ => User),
                ("GetOpenSubmissionInfoAsync", _ => Task.FromResult(OpenSubmissionInfo.AllClosed)));
            var session = new NoteSession(userContext, course, Note, new CardClip());
            var resolvers = Fake.Of<IResourceResolverProvider>(("GetResourceResolver", _ => Fake.Of<IResourceResolver>(("get_SignedInUser", _ => User))));
            var clips = new CardClipViewModelFactory(new EventAggregator(), new KeyResources(), Fake.Of<IMessageDialogService>(),
                Fake.Of<IExceptionHandlingService>(), resolvers, Fake.Of<IViewSwitch>());
            var viewModel = new NoteSessionViewModel(new KeyResources(), new EventAggregator(), Fake.Of<IExceptionHandlingService>(),
                Fake.Of<IWindowInformationService>(), Fake.Of<INetworkStatusMonitor>(), clips, session, new BooleanViewModel());
            // The clip has to be loaded before anything can be appended to it.
            await viewModel.LoadClipAsync(CancellationToken.None, new Progress<AmountOfData>());
            // the saves below run when the test asks, not on the quiet delay
            await viewModel.SuspendDirtyHandlerAsync();
            return viewModel;
        }

        /// <summary>
        /// A one-card clip: a title card with color content of 160 by 90 and the given author,
        /// which may be null.
        /// </summary>
        static CardClip Received(UserTag author)
        {
            return new CardClip { new TitleCard { Author = author, Content = new ColorContent(new Windows.Foundation.Size(160, 90)) } };
        }

        [Fact]
        public async Task AReceivedCardIsShownAndSavedWithTheAuthorThatItsViewHides()
        {
            var saves = new Saves();
            var viewModel = await OpenAsync(saves);
            var author = new UserTag(3, "Hanako");
            var received = Received(author);

            // Hidden view and received entrance, arriving at the spot the view model names for
            // distributed cards.
            await viewModel.AppendClipAsync(received, true, true, viewModel.DistributedCardEntranceSpot, CancellationToken.None);

            var card = Assert.Single(viewModel.Data);
            Assert.Same(received.Single(), card.Card);
            Assert.False(viewModel.IsDataLoading);
            // it enters from the teacher's button as a received card, and takes part in the desktop's fit
            Assert.Equal(CardEntranceTransition.Receive, card.EntranceTransition);
            Assert.Equal("Teacher", card.EntranceSpot);
            Assert.False(card.SuspendViewportAdjusting);
            // the view hides its author, the card keeps it
            Assert.False(card.DisplayLabel);
            Assert.Equal(string.Empty, card.Label);
            Assert.True(viewModel.Workspace.IsDirty);

            // Passing false here is what makes save.Upload false below.
            await viewModel.SaveDirtyAsync(false);

            var save = Assert.Single(saves.Done);
            Assert.Equal(Note.LocalNoteId, save.Note);
            Assert.False(save.Upload);
            // The saved card holds the very author object the test made, although the view showed
            // no label.
            Assert.Same(author, Assert.Single(save.Cards).Author);
            Assert.False(viewModel.Workspace.IsDirty);

            // a card appended without hiding shows its author
            await viewModel.AppendClipAsync(Received(author), false, false, "Share", CancellationToken.None);
            // The second appended card goes to the end of Data.
            var shown = viewModel.Data.Last();
            Assert.True(shown.DisplayLabel);
            Assert.Equal("Hanako", shown.Label);
            Assert.Equal(CardEntranceTransition.Tradisional, shown.EntranceTransition);
            Assert.Null(shown.EntranceSpot);
        }

        [Fact]
        public async Task AFailedSaveKeepsTheChangesUnsaved()
        {
            var saves = new Saves { Failure = new InvalidOperationException("disk full") };
            var viewModel = await OpenAsync(saves);
            await viewModel.AppendClipAsync(Received(null), false, true, "Students", CancellationToken.None);

            // The failure reaches the caller, and the dirty flag set by the append stays on.
            await Assert.ThrowsAsync<InvalidOperationException>(() => viewModel.SaveDirtyAsync(false));
            Assert.True(viewModel.Workspace.IsDirty);
            Assert.Empty(saves.Done);

            // the next save writes the card and only then clears the flag
            saves.Failure = null;
            // This save passes true for upload; the one card appended before the failure is what
            // gets written.
            await viewModel.SaveDirtyAsync(true);
            Assert.Single(Assert.Single(saves.Done).Cards);
            Assert.False(viewModel.Workspace.IsDirty);
        }

        [Fact]
        public async Task ContentInkWhoseSaveFailedStaysDirtyForTheNextFlush()
        {
            var saves = new Saves { Failure = new InvalidOperationException("disk full") };
            var viewModel = await OpenAsync(saves);
            await viewModel.AppendClipAsync(Received(null), false, true, "Students", CancellationToken.None);
            var card = viewModel.Data.Single();
            // Stands for the presenter's draw-dirty flags: IsDrawnDirty reads the set and
            // ClearDrawnDirty removes from it.
            var dirty = new HashSet<DXDrawTarget> { DXDrawTarget.Content };
            card.SetPresenter(Fake.Of<IDXPresenter>(("get_IsLoaded", _ => true),
                ("IsDrawnDirty", a => dirty.Contains((DXDrawTarget)a[0])),
                ("ClearDrawnDirty", a => dirty.Remove((DXDrawTarget)a[0]))));
            // With content drawing on, the flush has content ink to save through the failing user
            // context.
            card.IsContentDrawing = true;

            await Assert.ThrowsAsync<InvalidOperationException>(() => viewModel.FlushContentAsync(card, CancellationToken.None));

            // The content flag was never cleared, so the ink is written again at the next flush.
            Assert.Contains(DXDrawTarget.Content, dirty);
        }

        [Fact]
        public async Task ALoadRetriedAfterTheSubmissionInfoFailedListensToTheSessionOnce()
        {
            // Rises with each subscription to OpenSubmissionsChanged and falls with each removal.
            var listeners = 0;
            // failures-- > 0 is true only on the first call (1 > 0, then 0 > 0 is false), so the
            // first load fails and the retry succeeds.
            var failures = 1;
            var course = Fake.Of<ICourseSession>(
                ("get_Course", _ => new LocalCourseView { LocalCourseId = Guid.NewGuid(), RemoteCourseId = 40, SubjectName = "Math" }),
                ("get_SignedInUser", _ => User),
                ("add_OpenSubmissionsChanged", _ => { listeners++; return null; }),
                ("remove_OpenSubmissionsChanged", _ => { listeners--; return null; }),
                ("GetOpenSubmissionInfoAsync", _ => failures-- > 0
                    ? Task.FromException<OpenSubmissionInfo>(new InvalidOperationException("offline"))
                    : Task.FromResult(OpenSubmissionInfo.AllClosed)));
            var resolvers = Fake.Of<IResourceResolverProvider>(("GetResourceResolver", _ => Fake.Of<IResourceResolver>(("get_SignedInUser", _ => User))));
            var clips = new CardClipViewModelFactory(new EventAggregator(), new KeyResources(), Fake.Of<IMessageDialogService>(),
                Fake.Of<IExceptionHandlingService>(), resolvers, Fake.Of<IViewSwitch>());
            var viewModel = new NoteSessionViewModel(new KeyResources(), new EventAggregator(), Fake.Of<IExceptionHandlingService>(),
                Fake.Of<IWindowInformationService>(), Fake.Of<INetworkStatusMonitor>(), clips,
                new NoteSession(Fake.Of<IUserContext>(), course, Note, new CardClip()), new BooleanViewModel());

            await Assert.ThrowsAsync<InvalidOperationException>(() => viewModel.LoadClipAsync(CancellationToken.None, new Progress<AmountOfData>()));
            // The failed load leaves no handler attached to the course session.
            Assert.Equal(0, listeners);
            await viewModel.LoadClipAsync(CancellationToken.None, new Progress<AmountOfData>());
            Assert.True(viewModel.IsSessionLoaded);
            // After the retry the view model listens exactly once, not once per attempt.
            Assert.Equal(1, listeners);
            await viewModel.SuspendDirtyHandlerAsync();
        }
    }
}
