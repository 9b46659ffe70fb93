// Another version's members of NoteSessionViewModel (written against another INoteSession and
// CardClipViewModel). Out of the build: the built pieces hold the working members that callers use
// (LoadClipAsync, SuspendNotepages, ApplyClip, AppendClipAsync, GetOtherTeacherListAsync,
// GetOtherStudentListAsync, ShareUriAsync, CaptureWebPageAsync, ApplyCaptureWebPageContentAsync,
// AddMapAsync, CreateVideoCardAsync, CreateAudioCardAsync).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Models.Cards;
using QuataTix.Models.Remote;
using QuataTix.Services.Sessions.Dispensers;
using QuataTix.Views;
using Windows.Storage;

namespace QuataTix.ViewModels.Cards
{
    public sealed partial class NoteSessionViewModel
    {
        /// <summary>
        /// Returns the teachers a card can be sent to: for a teacher, the teachers of the signed-in
        /// user's current user group, found after loading the personal user record; every other
        /// role gets an empty list, so callers can bind the result without a null check.
        /// </summary>
        public async Task<List<RemoteUser>> ListRecipientTeachersAsync()
        {
            // 送信者が教師の場合は自分と同じ User Groupの教師リストを表示する。
            if (CurrentRole == Role.Teacher)
            {
                var me = await Session.SignedInUser.GetPersonalUserAsync();

                return await Session.SignedInUser.ListTeachersOfUserGroupAsync(me.CurrentUserGroupId);
            }
            else
            {
                return new List<RemoteUser>();
            }
        }

        /// <summary>
        /// Returns the students a teacher can send to; as in ListRecipientTeachersAsync, every
        /// non-teacher role gets an empty list.
        /// </summary>
        public async Task<List<RemoteUser>> ListRecipientStudentsAsync()
        {
            // 送信者が教師の場合は自分と同じ User Groupの生徒リストを表示する。
            if (CurrentRole == Role.Teacher)
            {
                var me = await Session.SignedInUser.GetPersonalUserAsync();

                // Guid.Empty marks a teacher with no current user group; in that case the friend
                // students are listed instead of a group's students.
                if (me.CurrentUserGroupId == Guid.Empty)
                {
                    // 送信先の UserGroup ID が空の場合は友達リストから宛先を検索する
                    return await Session.SignedInUser.ListFriendStudentsAsync();
                }
                else
                {
                    return await Session.SignedInUser.ListStudentsOfUserGroupAsync(me.CurrentUserGroupId);
                }
            }
            else
            {
                return new List<RemoteUser>();
            }
        }

        /// <summary>
        /// Reverses what LoadSessionAsync sets up, under the same semaphore, so it waits for a load
        /// in progress instead of interleaving with it. Being async void, its callers cannot await
        /// its completion.
        /// </summary>
        public async void UnloadSession()
        {
            await _semaphoreContext.WaitAsync(CancellationToken.None);
            try
            {
                // The tokens stored by LoadSessionAsync identify the handlers to remove.
                _networkStatusMonitor.NetworkStatusChangedEvent.Unsubscribe(_networkStatusChangedEventToken);
                _windowInformationService.WindowActivationStateChangedEvent.Unsubscribe(_windowActivationStateChangedEventToken);

                // Cleared inside the lock; members that check IsSessionLoaded stop acting on the
                // note from here on.
                _isSessionLoaded = false;
                OnPropertyChanged(nameof(IsSessionLoaded));
            }
            finally
            {
                _semaphoreContext.Release();
            }
        }

        /// <summary>
        /// Loads the note while holding the session semaphore. It subscribes to network and window
        /// notices, suspends the dirty handler, reads course and submission data, and applies the
        /// clip's base state. It then adds and marks each card and flags unread shares, and only
        /// then sets IsSessionLoaded. The semaphore is released in finally, even when a step throws
        /// or is cancelled.
        /// </summary>
        public async Task LoadSessionAsync(CancellationToken cancellationToken, IProgress<AmountOfData> progress)
        {
            await _semaphoreContext.WaitAsync(cancellationToken);
            try
            {
                _networkStatusChangedEventToken = _networkStatusMonitor.NetworkStatusChangedEvent.Subscribe(OnNetworkStatusChanged,
                    ThreadOption.BackgroundThread, true);
                _windowActivationStateChangedEventToken = _windowInformationService.WindowActivationStateChangedEvent.Subscribe(OnWindowActivationStateChanged,
                    ThreadOption.BackgroundThread, true);

                var start = DateTime.UtcNow;

                // Suspended before any card is added, so the additions below are not turned into
                // unsaved edits. When it resumes depends on the local database check at the end.
                await _dirtyHandler.SuspendAsync();

                await UpdateCourseDataAsync(cancellationToken);
                var submissionDescription = await Session.GetSubmissionDescriptionAsync(cancellationToken);
                var submissionStatus = await Session.LoadSubmissionStatusAsync(cancellationToken);

                // When Data is null, SubmissionMessage becomes null.
                SubmissionMessage = submissionDescription.Data?.AdditionalRequirements;
                HasSubmissionCompletionCheckMark = submissionDescription.IsSubmitted;
                SetSubmissionTimeLeft(submissionStatus.LimitTimeLeft, submissionStatus.IsDone);

                await Session.SignedInUser.LogAsync($"Open note: {Session.NoteId}");

                var cardClip = await Session.LoadCardClipAsync(cancellationToken);

                progress?.Report(cardClip.Progress);

                Data.EntranceSpot = CardEntranceSpot.Background;
                Data.EntranceTransition = CardEntranceTransition.Tradisional;

                Data.IsCardBaseValid = cardClip.IsBaseValid;

                Data.BeCardReceived(Guid.Empty);
                if (Session.SentAt.HasValue)
                    Data.BeCardSent(Guid.Empty, Session.SentAt.Value);
                Data.SetBaseAvailability(cardClip.AvailableAt);
                if (Session.Header.AvailabilityExpirationTime.HasValue)
                    Data.SetBaseDueDate(Session.Header.AvailabilityExpirationTime.Value);

                if (cardClip.ThumbnailPath != null)
                    Data.SetBaseThumbnail(await ThumbnailUtilities.CreateBitmapAsync(cardClip.ThumbnailPath));

                Data.BeClipEdited(cardClip.EditedAt);

                // External-role users and clips without cards skip card loading entirely. Data
                // then keeps only the base state set above, yet the session is still marked
                // loaded.
                if (CurrentRole != Role.External && cardClip.Cards.Count > 0)
                {
                    var cards = await Session.LoadCardsAsync(cardClip.Cards, Data.ViewportMaximumAxisSize, cancellationToken, progress);

                    SetDistributeMaybeWillComingAt(Session.DistributeMaybeWillComingAt);
                    SetShareMaybeWillComingAt(Session.ShareMaybeWillComingAt);

                    // PERF: Adding を抑止して一括でレイアウトを行う。
                    Data.SuspendViewportAdjusting = true;

                    // Copied to an array so the index and length stay fixed while AddCard changes
                    // Data.
                    var batch = cardClip.Cards.ToArray();
                    for (var i = 0; i < batch.Length; i++)
                    {
                        var card = batch[i];
                        // Only the last card, or a lone card, gets the "Left" entrance spot; the
                        // rest get null. With three cards, indexes 0 and 1 get null and index 2
                        // gets "Left"; with one card, index 0 gets "Left".
                        var entranceSpot = batch.Length <= 1 || i == batch.Length - 1 ? "Left" : null;
                        // Viewport adjusting is suspended for each card, and the collection is
                        // sorted once after the loop instead of after every addition.
                        var viewModel = AddCard(card, entranceSpot, suspendViewportAdjusting: true);

                        // Cards by another author are passed Session.SentAt, which may be null
                        // when the note was never sent.
                        if (card.AuthorId != Session.SignedInUser.UserId)
                        {
                            // 他人の配布の場合は or 自分の配布したもので、他人が送信した場合
                            viewModel.BeReceivedIf(Session.SentAt);
                        }
                        else
                        {
                            // 自分の配布の場合で未配布なら
                            if (!card.ReplyBaseId.HasValue && !card.ReplyPreId.HasValue && !card.ReplyPostId.HasValue)
                            {
                                // Reached only for the user's own cards that have none of the
                                // three reply ids.
                                viewModel.BePreparedIf(Session.PreparedAt);
                            }
                        }

                        viewModel.SetPostIndicator(card.PostIndicatorTitle);
                        viewModel.SetPreIndicator(card.PreIndicatorTitle);
                    }

                    // A single sort after all cards are in place.
                    await Data.SortCollectionAsync();

                    // Unread marks are applied only after sorting, and only when the submission
                    // status lists unread sharings.
                    if (submissionStatus.UnreadSharings.Count > 0)
                    {
                        var start2 = DateTime.UtcNow;

                        Debug.WriteLine("SubmisionStatus SharingExpiredCount {0}, SharingUnreadMessageCount {1}, SharingUnreadMessageBadgeCount {2}, SharingLastViewDate {3}, SharingDueDate {4}, SignedInUser {5}",
                            submissionStatus.SharingExpiredCount, submissionStatus.SharingUnreadMessageCount,
                            submissionStatus.SharingUnreadMessageBadgeCount, submissionStatus.SharingLastViewDate,
                            submissionStatus.SharingDueDate, submissionStatus.SignedInUser);

                        // 未読マークの付与をします。
                        foreach (var unreadSharing in submissionStatus.UnreadSharings)
                        {
                            Debug.WriteLine("baseId {0}, preId {1}, postId {2}, lastMessageAt {3}, unreadMessageCount {4}, isValid {5}, isDeleted {6}, availableAt {7}, expiredAt {8}, isSharePublished {9}",
                                unreadSharing.Base.Id, unreadSharing.Pre?.Id, unreadSharing.Post?.Id,
                                unreadSharing.LastMessageAt, unreadSharing.UnreadMessageCount,
                                unreadSharing.IsValid, unreadSharing.IsDeleted,
                                unreadSharing.AvailableAt, unreadSharing.ExpiredAt,
                                unreadSharing.IsSharePublished);

                            // Matches on the card's Post id; when no card matches, nothing is
                            // marked for that sharing.
                            var viewModel = Data.EnumerateCards().FirstOrDefault(i => i.Post?.Id == unreadSharing.Post.Id);

                            viewModel?.BeViewed(unreadSharing.LastMessageAt);
                        }

                        var end = DateTime.UtcNow;

                        Debug.WriteLine("Session.LoadEventOfScanningMessages(submissionStatus): {0}", (end - start2));
                    }

                    BeCardErased(Session.DeletedAt);

                    Debug.WriteLine("Session.BeingInitialized(Data.Count): {0}, {1}", Data.Count, (DateTime.UtcNow - start));
                }

                // Set only after every loading step has succeeded; an exception leaves it false
                // while the semaphore is still released.
                _isSessionLoaded = true;
                OnPropertyChanged(nameof(IsSessionLoaded));
                IsDataInitialized = true;
                IsDataLoading = false;
                // The first load of a note marks the local database initialized without resuming
                // the dirty handler. Later loads resume it before OnInitializedCoreDataAndReady.
                // Both paths mark the database initialized.
                if (!Session.IsInitializedLocalDb)
                {
                    Session.MarkInitializedLocalDb();
                    OnInitializedCoreDataAndReady();
                }
                else
                {
                    Session.MarkInitializedLocalDb();
                    _dirtyHandler.ResumeHandler();
                    OnInitializedCoreDataAndReady();

                }
            }
            finally
            {
                _semaphoreContext.Release();
            }
        }

        /// <summary>
        /// Pastes clipboard cards as one batch. If any card is of a refused kind, the whole batch
        /// is dropped; otherwise each card is validated, added and recorded as an edit event. A
        /// null argument throws ArgumentNullException.
        /// </summary>
        public async Task AddCopiedCardsAsync(IEnumerable<CardViewModel> copyCards)
        {
            if (copyCards == null)
                throw new ArgumentNullException(nameof(copyCards));

            var added = new List<ICard>();
            foreach (var p in copyCards)
            {
                if (!IsValidClipboardCardKind(p))
                {
                    // Clearing and breaking makes the paste all or nothing. For three cards whose
                    // second is a Memo, the first card, already collected, is discarded and
                    // nothing is added.
                    added.Clear();
                    break;
                }

                var copy = p.Model;

                copy.Validate();

                added.Add(copy);
            }

            // An empty input also ends here with a count of zero, so no edit event and no copied
            // notice is raised.
            if (added.Count != 0)
            {
                var first = true;

                foreach (var card in added)
                {
                    // Only the first card enters at the cursor; later cards get a null entrance
                    // spot.
                    AddCard(card, first ? CardEntranceSpot.Cursor : null, suspendViewportAdjusting: false);

                    // Each addition is recorded as an edit event by the signed-in user, so a paste
                    // is saved like a manual edit.
                    await _dirtyHandler.AddEditedEventAsync(Session.EditEvents.Add(Session.NoteId, Session.SignedInUser.UserId, card));

                    first = false;
                }

                OnCardsCopied(added.Count);

                _dirtyHandler.InvokeAtNextPushEvent();
            }
        }

        /// <summary>
        /// Clips, memos and maps are refused; every other kind falls to the default and is allowed.
        /// </summary>
        static bool IsValidClipboardCardKind(CardViewModel card)
        {
            switch (card.Kind)
            {
                case CardKind.CardClip:
                case CardKind.Memo:
                case CardKind.Map:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Inserts a clip's cards into the note, skipping any card whose id the session already
        /// holds. The author-hidden flag is set on every card first, including the cards that are
        /// later skipped.
        /// </summary>
        public async Task AddDocumentAsync(CardClip documents, bool hideAuthor, string entranceSpot, bool received, CancellationToken cancellationToken)
        {
            foreach (var p in documents.Cards)
            {
                p.IsAuthorHidden = hideAuthor;
            }

            var start = DateTime.UtcNow;

            var addingViewModels = new List<CardViewModel>();

            try
            {
                // HashSet.Add returns false for an id already present. This rejects cards already
                // in the note and also a second card with the same id within this clip.
                var allCardIds = Session.Cards.ListIdsForInsertion().ToHashSet();

                for (var i = 0; i < documents.Cards.Count; i++)
                {
                    var rawCard = documents.Cards[i];
                    if (!allCardIds.Add(rawCard.Id))
                    {
                        // すでに存在しているカードは除外する。
                        continue;
                    }

                    // Checked between cards, so a cancellation keeps the cards already added and
                    // skips the final sort. The finally block still resets viewport adjusting.
                    cancellationToken.ThrowIfCancellationRequested();

                    // Image cards are added raw. They are not converted, not marked received, get
                    // no indicators, and are not counted in addingViewModels.
                    if (rawCard.IsImage())
                    {
                        // 図形は遅延初期化
                        AddCard(rawCard, entranceSpot, suspendViewportAdjusting: true);
                    }
                    else
                    {
                        // Other cards are converted with the note directory before being added.
                        var card = CardConverter.CreateCard(rawCard, Session.GetNoteDirectory());
                        var viewModel = AddCard(card, entranceSpot, suspendViewportAdjusting: true);
                        if (received)
                        {
                            viewModel.BeReceivedIf(Session.SentAt);
                        }

                        viewModel.SetPostIndicator(rawCard.PostIndicatorTitle);
                        viewModel.SetPreIndicator(rawCard.PreIndicatorTitle);

                        addingViewModels.Add(viewModel);
                    }
                }

                Data.SuspendViewportAdjusting = false;
            }
            finally
            {
                // Reset here as well, so an exception or cancellation does not leave the viewport
                // suspended.
                Data.SuspendViewportAdjusting = false;
            }

            await Data.SortCollectionAsync();

            var end = DateTime.UtcNow;
            // The count logged here covers only the non-image cards that were added.
            Debug.WriteLine($"NoteSessionViewModel.AddDocumentAsync({entranceSpot}) {end - start}, {received}, {hideAuthor}, {addingViewModels.Count}, ({cancellationToken.IsCancellationRequested})");
        }

        /// <summary>
        /// The capture lives for one card: it is disposed once the add completes or throws.
        /// </summary>
        public async Task<CardViewModel> AddWebPageCardAsync(string entranceSpot = null)
        {
            using (var capture = new WebViewCapture())
            {
                return await AddWebPageCardAsync(entranceSpot, capture, CancellationToken.None);
            }
        }

        /// <summary>
        /// Shows the web-page display cell, captures the content, validates a new card and adds it
        /// together with its edit event.
        /// </summary>
        public async Task<CardViewModel> AddWebPageCardAsync(string entranceSpot, IWebViewCapture capture, CancellationToken cancellationToken)
        {
            BeginDisplayCell(Session.FullNameOfNote, DisplayType.WebPage);

            var content = await CreateWebPageContentAsync(capture, cancellationToken);
            var card = new WebPageCard(content);
            card.Validate();

            return await AddCardToAndWriteEditedEventAsync(card, entranceSpot);
        }

        /// <summary>
        /// Replaces a web page card's content in place, then records the change as edit events
        /// followed by a conflict-scan event.
        /// </summary>
        public async Task UpdateWebPageContentAsync(IWebViewCapture capture, WebPageCardViewModel viewModel, CancellationToken cancellationToken)
        {
            var content = await CreateWebPageContentAsync(capture, cancellationToken);

            Card newCard;

            // Change notification and a backup are held while the image loads. Both CommitChanges
            // calls are reached only when the image load and WithContent succeed.
            using (var suspendKeeper = viewModel.BeginSuspendingChangeNotification())
            using (var keeper = viewModel.BeginBackUpKeeping())
            {
                viewModel.Data.BeLoading();

                await viewModel.Data.LoadPlayingCardImageAsync(content);

                newCard = viewModel.Card.WithContent(content);

                suspendKeeper.CommitChanges();
                keeper.CommitChanges();
            }

            // Applied after both keepers are disposed, so the new card lands once notifications
            // are no longer suspended.
            viewModel.ApplyCard(newCard);

            var id = viewModel.Id;
            var authorId = Session.SignedInUser.UserId;
            var eventDispensers = Session.EditEvents;
            var eventForScanConflicts = new EventOfScanningConflicts(Session.ConflictEvents);

            var events = new List<object>(Session.Summary.NumberOfCards + 8);

            var stubCard = new Card(viewModel.Id, CardKind.StubReferenceCard, viewModel.AuthorUserId,
                viewModel.CreatedAt, CardContent.None);

            // The three events share the card id and are passed as one array, in this order: the
            // delete, the stub add, then the add of the new card.
            events.Add(eventDispensers.Delete(id, authorId, viewModel.DeletedAt, 0));
            events.Add(eventDispensers.Add(id, authorId, stubCard, 0));
            events.Add(eventDispensers.Add(id, authorId, newCard, 1));

            await _dirtyHandler.AddEditedEventAsync(events.ToArray());
            // The conflict-scan event is added in its own call, after the edit events.
            await _dirtyHandler.AddEditedEventAsync(eventForScanConflicts);
        }

        /// <summary>
        /// Works like AddWebPageCardAsync, but with map content taken from the map view.
        /// </summary>
        public async Task<CardViewModel> AddMapCardAsync(string entranceSpot, IMapView mapView, CancellationToken cancellationToken)
        {
            BeginDisplayCell(Session.FullNameOfNote, DisplayType.Map);

            var mapContent = await CreateMapContentAsync(mapView, cancellationToken);
            var card = new MapCard(mapContent);
            card.Validate();

            return await AddCardToAndWriteEditedEventAsync(card, entranceSpot);
        }

        /// <summary>
        /// Chooses between the temporary-file and plain-file creators; the temporary path is for
        /// files that are removed soon after this call.
        /// </summary>
        public async Task<ICard> CreatePictureCardFromFileAsync(StorageFile file, bool isTemporaryFile, CancellationToken cancellationToken)
        {
            // すぐに削除されてしまうファイルから呼ばれることを前提にしています。
            if (isTemporaryFile)
            {
                return await PictureCardExtensions.CreateCardFromTemporaryFileAsync(file, cancellationToken);
            }
            return await PictureCardExtensions.CreateCardFromFileAsync(file, cancellationToken);
        }

        public async Task<ICard> CreateVideoCardFromFileAsync(StorageFile file, bool isTemporaryFile, CancellationToken cancellationToken)
        {
            // Cancellation is checked before either creator starts.
            cancellationToken.ThrowIfCancellationRequested();

            // すぐに削除されてしまうファイルから呼ばれることを前提にしています。
            if (isTemporaryFile)
            {
                return await VideoCardExtensions.CreateCardFromTemporaryFileAsync(file, cancellationToken);
            }
            return await VideoCardExtensions.CreateCardFromFileAsync(file, cancellationToken);
        }

        /// <summary>
        /// Audio has only the plain-file path; no temporary-file form is offered.
        /// </summary>
        public async Task<ICard> CreateAudioCardFromFileAsync(StorageFile file, CancellationToken cancellationToken)
        {
            return await AudioCardExtensions.CreateCardFromFileAsync(file, cancellationToken);
        }
    }
}
