// Members of NoteSessionViewModel that the app's callers (DesktopPageViewModel, EditDialogViewModel
// and the session notices that the built pieces subscribe) use and that no version of the class
// holds; written from those callers over the built session (INoteSession) members.
namespace QuataTix.ViewModels.Cards
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using DravoNia.Foundation;
    using QuataTix.Models.Cards;
    using QuataTix.Models.Documents;
    using QuataTix.Models.Materials;
    using QuataTix.Models.Remote;
    using QuataTix.Services;
    using QuataTix.Services.Sessions;
    using Windows.Storage;

    public sealed partial class NoteSessionViewModel
    {
        /// <summary>
        /// The unsaved state of the open note's cards.
        /// </summary>
        public IDirtyState Workspace => _dirtyHandler;

        /// <summary>
        /// The card being edited; DeleteAsync clears it when asked.
        /// </summary>
        public CardViewModel EditingCard { get; set; }

        /// <summary>
        /// Called by the dirty handler before its quiet delay, and by the edit dialog when an edit
        /// completes: brings the cards' pending changes onto the view.
        /// </summary>
        public Task OnDirtyAsync()
        {
            Data.ApplyChanged();
            return Task.CompletedTask;
        }

        Task AutoSaveDirtyAsync()
        {
            return SaveDirtyAsync(false);
        }

        public Task SaveDirtyAsync(bool immediateUpload)
        {
            return SaveDirtyAsync(false, immediateUpload, Timeout.InfiniteTimeSpan, null, null);
        }

        /// <summary>
        /// Saves the note locally (and uploads it when <paramref name="immediateUpload" />); only
        /// when there are unsaved changes unless <paramref name="force" />. Waits for the save at
        /// most <paramref name="timeout" />; the save itself goes on after that. The changes stay
        /// marked unsaved until the save has completed, so a failed save is tried again.
        /// </summary>
        public async Task SaveDirtyAsync(bool force, bool immediateUpload, TimeSpan timeout, CancellationToken? cancellationToken, IProgress<double> progress)
        {
            if (!IsSessionLoaded || (!force && !_dirtyHandler.IsDirty))
            {
                return;
            }

            Data.ApplyChanged();

            var saving = Session.SaveAsync(immediateUpload);
            if (await Task.WhenAny(saving, Task.Delay(timeout, cancellationToken ?? CancellationToken.None)) == saving)
            {
                await saving;
                _dirtyHandler.ClearDirty();
            }
            progress?.Report(100.0);
        }

        /// <summary>
        /// Adds a copy of the card (a new id, the current author) to the note; the caller places it
        /// in its series. <paramref name="flushDrawing" /> first saves the ink still being drawn on
        /// the card, for callers that copy without saving.
        /// </summary>
        public async Task<CardViewModel> CopyCardAsync(CardViewModel card, bool flushDrawing)
        {
            if (flushDrawing)
                await FlushContentAsync(card, CancellationToken.None);
            using (var token = _semaphoreContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(token.Semaphore))
            {
                if (!IsSessionLoaded) return null;
                var copy = card.ReId();
                copy.ResetAuthor();
                Data.Add(copy);
                return copy;
            }
        }

        /// <summary>
        /// The form the edit dialog calls: a blank drawing card of <paramref name="size" />, or of the window's size when null.
        /// </summary>
        public Task<CardViewModel> AddDrawnCardAsync(Windows.Foundation.Size? size, string entranceSpot = null)
        {
            return AddDrawnCardAsync(entranceSpot, size);
        }

        public Task ResolveNoteVersionConflictAsync(CancellationToken cancellationToken)
        {
            return Session.ResolveNoteVersionConflictAsync(cancellationToken);
        }

        public Task<bool> RequestUnlockScreenAsync()
        {
            return Session.RequestUnlockScreenAsync(CancellationToken.None);
        }

        public Task RemoveCardsAsync(List<CardViewModel> viewModels)
        {
            return DeleteManyAsync(viewModels);
        }

        public void Submit(IEnumerable<CardViewModel> cards)
        {
            Session.SubmitCards(cards.Select(card => card.Card));
        }

        public void Share(IEnumerable<CardViewModel> cards, IEnumerable<RemoteUser> sendTo)
        {
            Session.ShareCards(cards.Select(card => card.Card), sendTo);
        }

        public void ShareWithAll(IEnumerable<CardViewModel> cards)
        {
            Session.ShareCardsWithAll(cards.Select(card => card.Card));
        }

        public void Distribute(IEnumerable<CardViewModel> cards)
        {
            Session.DistributeCards(cards.Select(card => card.Card));
        }

        public void UploadMaterial(string name, IEnumerable<CardViewModel> cards, MaterialBoxFolder folder = null)
        {
            Session.UploadCardsToMaterialBox(name, cards.Select(card => card.Card), folder);
        }

        public void UploadUnusableMaterials(IEnumerable<StorageFile> files, MaterialBoxFolder folder)
        {
            Session.UploadUnusableFilesToMaterialBox(files, folder);
        }

        public Task<IList<ICard>> CreateCardsFromFileAsync(StorageFile file, IProgress<double> progress, IUserSessionService userSessionService, IMessageDialogService messageDialogService, CancellationToken cancellationToken)
        {
            return CreateCardListAsync(file, progress, cancellationToken, userSessionService, messageDialogService);
        }

        /// <summary>
        /// Adds the cards and returns the view models of the series heads among them.
        /// </summary>
        public async Task<IList<CardViewModel>> AddVariousCardsAsGroupAsync(List<ICard> cards, string entranceSpot, CancellationToken cancellationToken)
        {
            var added = await LoadCardsCoreAsync(cards, entranceSpot, cancellationToken);
            return added.Where(viewModel => viewModel.Card.Socket == null).ToList();
        }

        /// <param name="saveFile">The file is a temporary one that the card takes over.</param>
        async Task<ICard> CreatePictureCardFromFileAsync(StorageFile file, bool saveFile, CancellationToken cancellationToken)
        {
            return await Awaitables
                .Using(this.PreparePictureCardAsync)
                .ProcessAsync(async dispenser =>
                {
                    var card = await dispenser.PayoutAsync(file, saveFile, cancellationToken);
                    await dispenser.CommitAsync();
                    return card;
                });
        }

        // The session raises its notices off the UI thread; each handler goes on to the UI thread,
        // where the bound properties change and the cards collection grows.
        void OnShareWillComming(object sender, WillComingNotifiedEventArgs e)
        {
            UIThreadDispatcher.Post(() => ShareMaybeWillComingAt = DateTimeOffset.Now + e.Duration);
        }

        void OnDistributeWillComming(object sender, WillComingNotifiedEventArgs e)
        {
            UIThreadDispatcher.Post(() => DistributeMaybeWillComingAt = DateTimeOffset.Now + e.Duration);
        }

        void OnShareNotified(object sender, ShareNotifiedEventArgs e)
        {
            UIThreadDispatcher.Post(() => OnShareNotified(e));
        }

        void OnReplyNotified(object sender, ReplyNotifiedEventArgs e)
        {
            UIThreadDispatcher.Post(() => OnReplyNotified(e));
        }

        void OnDistributeNotified(object sender, DistributeNotifiedEventArgs e)
        {
            UIThreadDispatcher.Post(async () =>
            {
                if (!IsSessionLoaded)
                    return;
                _distributeWillComingSoonCount++;
                OnPropertyChanged(nameof(DistributeWillComingSoon));
                try
                {
                    var incomingClips = await Session.GetDocumentDataAsync(e.Document, e.Publisher, DocumentAttachment.Static, CancellationToken.None, new Progress<AmountOfDataTransferred>());
                    await AppendClipAsync(incomingClips, false, true, DistributedCardEntranceSpot, CancellationToken.None);
                }
                catch (OperationCanceledException) { }
                catch (Exception ex)
                {
                    await UpdateUnreadDistributedCount();
                    _exceptionHandlingService.HandleException(ex);
                }
                finally
                {
                    _distributeWillComingSoonCount--;
                    OnPropertyChanged(nameof(DistributeWillComingSoon));
                }
            });
        }

        async void OnSubmitNotified(object sender, SubmitNotifiedEventArgs e)
        {
            await UpdateRecentSubmittedCount();
        }

        async void OnOpenSubmissionsChanged(object sender, EventArgs e)
        {
            await UpdateOpenSubmissionCountAsync();
        }

        async Task UpdateUnreadTimelineEntriesCountAsync()
        {
            var count = await Session.TryCountUnreadTimelineEntriesAsync(CancellationToken.None);
            if (count.HasValue)
                UnreadSharedCount = count.Value;
        }

        async Task UpdateUnreadSharedCountAsync()
        {
            var count = await Session.TryCountUnreadSharedFilesAsync(CancellationToken.None);
            if (count.HasValue)
                UnreadSharedCount = count.Value;
        }

        async Task UpdateUnreadDistributedCountAsync()
        {
            var count = await Session.TryCountUnreadDistributedFilesAsync(CancellationToken.None);
            if (count.HasValue)
                UnreadDistributedCount = count.Value;
        }

        async Task UpdateRecentSubmittedCountAsync()
        {
            var count = await Session.TryCountRecentlySubmittedFilesAsync(CancellationToken.None);
            if (count.HasValue)
                RecentSubmittedCount = count.Value;
        }
    }
}
