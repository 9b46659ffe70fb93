/*
 * Fetches the teacher and student lists with the signed-in user removed, loads the session's
 * cards, and adds copied or incoming cards to the loaded set. LoadClipAsync, SuspendNotepages,
 * ApplyClip and AppendClipAsync each hold a semaphore token from _semaphoreContext while they run,
 * so these four run one at a time. LoadClipAsync sets _isSessionLoaded only after the cards,
 * session handlers and submission info are in place, and SuspendNotepages clears it and undoes
 * that setup. ApplyClip and AppendClipAsync change nothing while IsSessionLoaded is false.
 */
namespace QuataTix.ViewModels.Cards
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Windows.Foundation;
    using Prism.Events;
    using Prism.Mvvm;
    using DravoNia.Foundation;
    using QuataTix.Events.Services;
    using QuataTix.Models.Cards;
    using QuataTix.Models.Remote;
    using DravoNia.UI.Desktop;

    public sealed partial class NoteSessionViewModel : BindableBase
    {
        /// <summary>
        /// Passes the caller's token to the session's TryUpdateCourseDataAsync. This method takes
        /// no semaphore, so it can overlap the card-loading methods below.
        /// </summary>
        public async Task UpdateCourseDataAsync(CancellationToken cancellationToken)
        {
            await this.Session.TryUpdateCourseDataAsync(cancellationToken);
        }

        public async Task<List<RemoteUser>> GetOtherTeacherListAsync()
        {
            // Regular and temporary teachers are merged into one list. An id found in both appears
            // twice, because only the signed-in user's id is filtered out. Neither fetch can be
            // cancelled, as both pass CancellationToken.None.
            var teachers = await this.Session.GetTeachersAsync(CancellationToken.None);
            teachers.AddRange(await this.Session.GetTemporaryTeachersAsync(CancellationToken.None));
            // こちらでも自分を除外する
            var myId = this.Session.SignedInUser.PersonalUser.Id;
            return teachers
                .Where(it => it.Id != myId)
                .ToList();
        }

        public async Task<List<RemoteUser>> GetOtherStudentListAsync()
        {
            List<RemoteUser> students;
            // A student sees other students only when the session reports the tunnel as enabled.
            // Otherwise the result is empty and GetStudentsAsync is not called. Every other role
            // gets the full list minus itself.
            if (this.CurrentRole == Role.Student)
            {
                var isEnableTunnel = await this.Session.GetTunnelEnableAsync(CancellationToken.None);
                students = isEnableTunnel
                    ? await this.Session.GetStudentsAsync(CancellationToken.None)
                    : new List<RemoteUser>();
            }
            else
            {
                students = await this.Session.GetStudentsAsync(CancellationToken.None);
            }

            // こちらでも自分を除外する
            var myId = this.Session.SignedInUser.PersonalUser.Id;
            return students
                .Where(it => it.Id != myId)
                .ToList();
        }

        /// <summary>
        /// Removes every session handler that LoadClipAsync attaches.
        /// </summary>
        private void DetachSessionEvents()
        {
            this.Session.ShareWillComming -= this.OnShareWillComming;
            this.Session.DistributeWillComming -= this.OnDistributeWillComming;
            this.Session.ShareNotified -= this.OnShareNotified;
            this.Session.ReplyNotified -= this.OnReplyNotified;
            this.Session.DistributeNotified -= this.OnDistributeNotified;
            this.Session.SubmitNotified -= this.OnSubmitNotified;
            this.Session.OpenSubmissionsChanged -= this.OnOpenSubmissionsChanged;
        }

        /// <summary>
        /// Because this is async void, callers cannot await it. It may return before the reset has
        /// run, since the reset waits until any running load or add releases the semaphore.
        /// </summary>
        public async void SuspendNotepages()
        {
            using (var token = this._semaphoreContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(token.Semaphore))
            {
                // Clears the flag that LoadClipAsync sets last, so the session counts as unloaded
                // again.
                this._isSessionLoaded = false;
                this._dirtyHandler.ClearDirty();

                // Disposing the subscription tokens taken in LoadClipAsync stops the network and
                // window-activation handlers. Nulling them leaves the fields clear for the next
                // load. The null-conditional calls do nothing when no load has stored a token.
                this._networkStatusChangedEventToken?.Dispose();
                this._networkStatusChangedEventToken = null;

                this._windowActivationStateChangedEventToken?.Dispose();
                this._windowActivationStateChangedEventToken = null;

                this.DetachSessionEvents();
                // The counts and the message are zeroed so none of the suspended session's figures
                // remain.
                this.UnreadSharedCount = 0;
                this.RecentSubmittedCount = 0;
                this.UnreadDistributedCount = 0;
                this.SubmissionMessage = string.Empty;
            }
        }

        /// <summary>
        /// セッションのページデータを読み込む。
        /// </summary>
        public async Task LoadClipAsync(CancellationToken cancellationToken, IProgress<AmountOfData> progress)
        {
            using (var token = this._semaphoreContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(token.Semaphore, cancellationToken))
            {
                // A second load without SuspendNotepages in between is refused with an exception.
                // Without this check every session handler would be attached twice.
                if (this.IsSessionLoaded)
                {
                    // こんなことはありえない
                    throw new InvalidOperationException();
                }

                this.IsDataLoading = true;
                try
                {
                    await this.Data.LoadClipAsync(this.Session.Data, cancellationToken, progress);
                }
                finally
                {
                    // IsDataInitialized is set even when loading throws or is cancelled. It
                    // therefore marks that a load was tried, not that it succeeded.
                    this.IsDataInitialized = true;
                    this.IsDataLoading = false;
                }

                // The handlers are attached only after the cards have loaded. If loading throws,
                // no handler is attached and _isSessionLoaded stays false. SuspendNotepages
                // detaches this same set through DetachSessionEvents.
                this.Session.ShareWillComming += this.OnShareWillComming;
                this.Session.DistributeWillComming += this.OnDistributeWillComming;
                this.Session.ShareNotified += this.OnShareNotified;
                this.Session.ReplyNotified += this.OnReplyNotified;
                this.Session.DistributeNotified += this.OnDistributeNotified;
                this.Session.SubmitNotified += this.OnSubmitNotified;
                this.Session.OpenSubmissionsChanged += this.OnOpenSubmissionsChanged;
                try
                {
                    // If fetching the submission info fails, the handlers just attached are
                    // removed and the error is rethrown. The flag stays unset and no network or
                    // window subscription is taken.
                    var opn = await this.Session.GetOpenSubmissionInfoAsync(cancellationToken);
                    this.SubmissionMessage = opn.SubmissionMessage;
                    this.OpenSubmissionCount = opn.OpenCount;
                    this.OpenUnsubmittedCount = opn.UnsubmittedCount;
                    this.HasSubmissionCompletionCheckMark = opn.HasCompletionCheckMark;
                    // SetSubmissionTimeLeft takes the check-mark flag from opn itself, not from
                    // the property set just above.
                    this.SetSubmissionTimeLeft(opn.TimeLeft, opn.HasCompletionCheckMark);
                    this._openSubmissionInfo = opn;
                }
                catch
                {
                    this.DetachSessionEvents();
                    throw;
                }
                this._isSessionLoaded = true;

                // Both subscriptions run their handlers on the UI thread. The tokens are kept so
                // SuspendNotepages can dispose them.
                this._networkStatusChangedEventToken = this._eventAggregator.GetEvent<NetworkStatusChangedEvent>().Subscribe(this.OnNetworkStatusChanged, ThreadOption.UIThread);
                this._windowActivationStateChangedEventToken = this._eventAggregator.GetEvent<WindowActivationStateChangedEvent>().Subscribe(this.OnWindowActivationStateChanged, ThreadOption.UIThread);
                this.UpdateTimelineBadge();

                // Teachers get their recent-submission count refreshed. Every other role, students
                // included, gets the unread-distributed count instead.
                if (this.CurrentRole == Role.Teacher)
                {
                    this.UpdateRecentSubmittedCount();
                }
                else
                {
                    this.UpdateUnreadDistributedCount();
                }
            }
        }

        /// <summary>
        /// ページ解析データをページリストに挿入・追加する。
        /// </summary>
        public async Task ApplyClip(IEnumerable<CardViewModel> copyCards)
        {
            using (var token = this._semaphoreContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(token.Semaphore))
            {
                // While IsSessionLoaded is false the copies are dropped without an error, and
                // IsDataLoading is not touched.
                if (!this.IsSessionLoaded)
                {
                    return;
                }

                this.IsDataLoading = true;
                try
                {
                    // A first pass indexes every copy, and a second pass adds them, so each Add
                    // finds the whole batch already indexed. Each copy enters from its current
                    // position and is shifted by (106, 70). A card at (200, 300) has its entrance
                    // point at (200, 300) and its position at (306, 370).
                    foreach (var copyCard in copyCards)
                    {
                        copyCard.SuspendViewportAdjusting = true;
                        copyCard.EntrancePoint = copyCard.Position;
                        copyCard.Position = Math2D.Add(copyCard.Position, new Point(106, 70));
                        copyCard.EntranceTransition = CardEntranceTransition.CopyEffect;
                        this.Data.AddToIndex(copyCard);
                    }
                    foreach (var copyCard in copyCards)
                    {
                        this.Data.Add(copyCard);
                    }
                }
                finally
                {
                    this.IsDataLoading = false;
                }
            }
        }

        /// <summary>
        /// ページリストに別のページリストから解析したデータを挿入・追加する。
        /// </summary>
        public async Task AppendClipAsync(CardClip documents, bool hideAuthor, bool received, string entranceSpot, CancellationToken cancellationToken)
        {
            using (var token = this._semaphoreContext.GetToken())
            using (await ConcurrentRestrictor.WaitAsync(token.Semaphore, cancellationToken))
            {
                if (!this.IsSessionLoaded)
                {
                    return;
                }

                this.IsDataLoading = true;
                try
                {
                    // As in ApplyClip, every entry is created and indexed before any is added, so
                    // the index is complete when the first card is added.
                    var traversed = new List<CardViewModel>();
                    foreach (var entry in documents)
                    {
                        // The author is hidden in the view only; the card keeps it. The cards
                        // take part in the desktop's fit, which it runs once, when loading ends
                        // below, after every card has been added.
                        var viewModel = this.Data.CreateViewModel(entry);
                        viewModel.IsAuthorHidden = hideAuthor;
                        viewModel.SuspendViewportAdjusting = false;
                        // A received entry gets the Receive transition, and any other entry gets
                        // Tradisional.
                        viewModel.EntranceTransition = received ? CardEntranceTransition.Receive : CardEntranceTransition.Tradisional;
                        // Only received cards keep an entrance spot. Cards that were not received
                        // get null.
                        viewModel.EntranceSpot = received ? entranceSpot : null;
                        this.Data.AddToIndex(viewModel);
                        traversed.Add(viewModel);
                    }
                    // Cards are added one at a time, 100 ms apart, while the semaphore stays held
                    // and IsDataLoading stays true, so five cards take at least 500 ms. The delay
                    // ignores cancellationToken, which only bounds the wait for the semaphore.
                    foreach (var viewModel in traversed)
                    {
                        this.Data.Add(viewModel);
                        await Task.Delay(100); // ポップアップ間隔を調整する
                    }
                }
                finally
                {
                    this.IsDataLoading = false;
                }
            }
        }
    }
}
