/*
 * Manages a note session's cards while the session is open: it loads clip data and attaches
 * session notifications, detaches them on unload, and inserts or pastes copies of cards.
 * LoadAsync, UnloadAsync, InsertAsync and PasteAsync each take a semaphore from _semaphoreContext
 * through ConcurrentRestrictor before touching state, so they run one at a time. LoadAsync throws
 * if the session is already loaded, so UnloadAsync has to run between two loads. InsertAsync and
 * PasteAsync return without changes unless IsSessionLoaded is true. Both insert paths index every
 * copy before adding any copy to Data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.ViewManagement;
using DravoNia;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNia.UI.Controls;
using DravoNia.UI.Desktop;
using DravoNia.UI.DX;
using DravoNia.UI.Lite;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.DataBase;
using QuataTix.Logic.Models.FileSystem;
using QuataTix.Logic.Models.Page;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Events.Services;
using QuataTix.Logic.Events.UI;
using QuataTix.Logic.ViewModels.Controls;
using QuataTix.Logic.ViewModels.Objects;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.Services.UI;
using QuataTix.Logic.Utilities;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.PubSubEvents;
using DravoNiaDX.Numerics;
using DravoNia.Logging;

namespace QuataTix.Logic.ViewModels.Cards {
	/// <summary>
	/// Represents a note session.
	/// </summary>
	public sealed partial class NoteSessionViewModel : BindableBase {
		#region Member Variables

		/// <summary>
		/// Set only at the end of a successful LoadAsync and cleared by UnloadAsync.
		/// </summary>
		bool _isSessionLoaded;

		/// <summary>
		/// Gives the semaphore token that the load, unload, insert and paste operations wait on.
		/// </summary>
		SemaphoreContext _semaphoreContext = new SemaphoreContext();

		DirtyHandler _dirtyHandler = new DirtyHandler();

		/// <summary>
		/// Subscription handle from the event aggregator. It is disposed and set to null on unload,
		/// so a second unload skips it through the null-conditional call.
		/// </summary>
		IDisposable _networkStatusChangedEventToken;

		IDisposable _windowActivationStateChangedEventToken;

		#endregion

		#region Public Methods

		/// <summary>
		/// Get the list of another users that are related to this session.
		/// </summary>
		public async Task<List<RemoteUser>> GetRelatedUsersAsync() {
			var teachers = await this.Session.GetTeachersAsync(CancellationToken.None);
			// Temporary teachers are appended to the list returned for regular teachers, and the
			// combined list is filtered below.
			teachers.AddRange(await this.Session.GetTemporaryTeachersAsync(CancellationToken.None));
			var myId = this.Session.SignedInUser.PersonalUser.Id;
			// Drops the signed-in user by Id, so only other users are returned.
			return teachers.Where(it => it.Id != myId).ToList();
		}

		/// <summary>
		/// Get the list of another users that participated in this session except temporary ones.
		/// </summary>
		public async Task<List<RemoteUser>> GetParticipatedUsersAsync() {
			// A teacher gets the students only when the tunnel is enabled, and otherwise an empty
			// list. A student always gets the student list.
			var users = this.CurrentRole == Role.Teacher
					? await this.Session.GetTunnelEnableAsync(CancellationToken.None)
						? await this.Session.GetStudentsAsync(CancellationToken.None)
						: new List<RemoteUser>()
					: await this.Session.GetStudentsAsync(CancellationToken.None);
			var myId = this.Session.SignedInUser.PersonalUser.Id;
			return users.Where(it => it.Id != myId).ToList();
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// Removes every session handler that LoadAsync adds.
		/// </summary>
		private void DetachSessionEvents() {
			// Undoes the subscriptions made in LoadAsync. It runs both on unload and when
			// LoadAsync fails after attaching, so this list must stay in step with the one there.
			this.Session.ShareWillComming -= this.OnShareWillComming;
			this.Session.DistributeWillComming -= this.OnDistributeWillComming;
			this.Session.ShareNotified -= this.OnShareNotified;
			this.Session.ReplyNotified -= this.OnReplyNotified;
			this.Session.DistributeNotified -= this.OnDistributeNotified;
			this.Session.SubmitNotified -= this.OnSubmitNotified;
			this.Session.OpenSubmissionsChanged -= this.OnOpenSubmissionsChanged;
		}

		/// <summary>
		/// Prepare for being transit to other session.
		/// </summary>
		internal async void UnloadAsync() {
			// Because the method is async void, callers cannot await it or catch its exceptions.
			// The semaphore still orders it against a following LoadAsync.
			using (var token = this._semaphoreContext.GetToken())
			using (await ConcurrentRestrictor.WaitAsync(token.Semaphore)) {
				this._isSessionLoaded = false;
				this._dirtyHandler.ClearDirty();

				this._networkStatusChangedEventToken?.Dispose();
				this._networkStatusChangedEventToken = null;

				this._windowActivationStateChangedEventToken?.Dispose();
				this._windowActivationStateChangedEventToken = null;

				this.DetachSessionEvents();
				// Badge counters and the submission message go back to their empty state, so the
				// next session starts from zero.
				this.UnreadSharedCount = 0;
				this.RecentSubmittedCount = 0;
				this.UnreadDistributedCount = 0;
				this.SubmissionMessage = string.Empty;
			}
		}

		/// <summary>
		/// Prepare for beginning a note session.
		/// </summary>
		/// <param name="progress">An object that serves as the recipients of the loading progress notifications.</param>
		internal async Task LoadAsync(CancellationToken cancellationToken, IProgress<AmountOfData> progress) {
			using (var token = this._semaphoreContext.GetToken())
			using (await ConcurrentRestrictor.WaitAsync(token.Semaphore, cancellationToken)) {
				// Guards against loading twice and attaching every handler a second time.
				if (this.IsSessionLoaded) throw new InvalidOperationException();

				this.IsDataLoading = true;
				try {
					await this.Data.LoadClipAsync(this.Session.Data, cancellationToken, progress);
				} finally {
					// Runs even when clip loading throws or is cancelled, so the data counts as
					// initialized and the loading indicator is cleared either way.
					this.IsDataInitialized = true;
					this.IsDataLoading = false;
				}

				//合図待ち受け開始
				this.Session.ShareWillComming += this.OnShareWillComming;
				this.Session.DistributeWillComming += this.OnDistributeWillComming;
				this.Session.ShareNotified += this.OnShareNotified;
				this.Session.ReplyNotified += this.OnReplyNotified;
				this.Session.DistributeNotified += this.OnDistributeNotified;
				this.Session.SubmitNotified += this.OnSubmitNotified;
				this.Session.OpenSubmissionsChanged += this.OnOpenSubmissionsChanged;

				//提出待機の情報を受け取る
				try {
					var info = await this.Session.GetOpenSubmissionInfoAsync(cancellationToken);
					this.SubmissionMessage = info.SubmissionMessage;
					this.OpenSubmissionCount = info.OpenCount;
					this.OpenUnsubmittedCount = info.UnsubmittedCount;
					this.HasSubmissionCompletionCheckMark = info.HasCompletionCheckMark;
					this.SetSubmissionTimeLeft(info.TimeLeft, info.HasCompletionCheckMark);
				} catch {
					// If fetching the submission info fails, the handlers are removed and the
					// loaded flag stays false. A later LoadAsync can then attach them again
					// without duplicates.
					this.DetachSessionEvents();
					throw;
				}

				//ロード完了
				this._isSessionLoaded = true;

				//その他
				this._networkStatusChangedEventToken = this._eventAggregator.GetEvent<NetworkStatusChangedEvent>().Subscribe(this.OnNetworkStatusChanged, ThreadOption.UIThread);
				this._windowActivationStateChangedEventToken = this._eventAggregator.GetEvent<WindowActivationStateChangedEvent>().Subscribe(this.OnWindowActivationStateChanged, ThreadOption.UIThread);
				this.UpdateTimelineBadge();
				// Teachers track recently submitted cards and students track unread distributed
				// cards.
				if (this.CurrentRole == Role.Teacher) {
					this.UpdateRecentSubmittedCount();
				} else {
					this.UpdateUnreadDistributedCount();
				}
			}
		}

		/// <summary>
		/// Insert designated cards.
		/// </summary>
		/// <param name="copyCards">The range of cards to be copied.</param>
		internal async Task InsertAsync(IEnumerable<CardViewModel> copyCards) {
			using (var token = this._semaphoreContext.GetToken())
			using (await ConcurrentRestrictor.WaitAsync(token.Semaphore)) {
				if (!this.IsSessionLoaded) return;

				this.IsDataLoading = true;
				try {
					// The first pass indexes every copy before any copy is added to Data. Each
					// position is moved by (106, 70) from its entrance point, so a card at (10,
					// 20) fades in from there to (116, 90).
					foreach (var copyCard in copyCards) {
						copyCard.SuspendViewportAdjusting = true;
						copyCard.EntrancePoint = copyCard.Position;
						copyCard.Position = copyCard.Position.Add(new Point(106, 70));
						copyCard.EntranceTransition = CardEntranceTransition.Fade;
						this.Data.AddToIndex(copyCard);
					}
					foreach (var copyCard in copyCards) {
						this.Data.Add(copyCard);
					}
				} finally {
					this.IsDataLoading = false;
				}
			}
		}

		/// <summary>
		/// Paste cards that was cut or copied to the designated session.
		/// </summary>
		/// <param name="cancellationToken">A cancellation token.</param>
		/// <param name="documents">Cards to be pasted.</param>
		/// <param name="hideAuthor">A flag indicating whether hide author name of the cards.</param>
		/// <param name="received">A flag indicating whether cards from external application.</param>
		/// <param name="entranceSpot">A name of the session that is an entrance spot of the cards.</param>
		internal async Task PasteAsync(CancellationToken cancellationToken, CardClip documents, bool hideAuthor, bool received, string entranceSpot) {
			using (var token = this._semaphoreContext.GetToken())
			using (await ConcurrentRestrictor.WaitAsync(token.Semaphore, cancellationToken)) {
				if (!this.IsSessionLoaded) return;

				this.IsDataLoading = true;
				try {
					var prevCard = documents.Cards.Any(it => it.Prev == null) ? this.Data.LastOrDefault() : null;

					List<CardViewModel> copyCards;
					if (received) {
						//編集中のカードの入力確定
						var toCommittedTasks = this.Data.Where(it => it.IsEditingText).Select(card => card.ToCommittedAsync(this.Session.Kind, false)).ToArray();
						if (toCommittedTasks.Any()) {
							await Task.WhenAll(toCommittedTasks);
						}
					}
					//コピー元の全面カードにあたる
					ICard frontCard = null;
					//複製ずみのカードリスト
					copyCards = new List<CardViewModel>();
					// copyCards is filled in the same order as documents.Cards, so a Prev index
					// maps an original card to its copy. For [A, B] with B.Prev = A, index 0 gives
					// A's copy, and that copy's Next becomes B's copy. A Prev outside the clip
					// gives -1 and a null link.
					foreach (var card in documents.Cards) {
						var copyCard = this.CreateDataChildViewModel(card.Kind);
						//カード連結情報
						if (card.Prev == null) {
							//前方カードに非連結
							frontCard = card;
							copyCard.Prev = null;
						} else {
							//前方カードも送られているので有無を線より
							var index = documents.Cards.IndexOf(it => it == card.Prev);
							copyCard.Prev = index > -1 ? copyCards[index] : null;
							if (copyCard.Prev != null) {
								copyCard.Prev.Next = copyCard;
							}
						}
						//スタックカード等内カード自動編集領域を流用することで階層構造を可能とする
						//※編集はどの道共同編集で使われていないので利用可能
						var copyPage = copyCard.Edits;
						foreach (var permalink in card.PermalinkIndexes) {
							// Each permalink is loaded into the copy's edit page. hideAuthor
							// chooses the HideAuthors flag, and the next flag is set only when a
							// student receives the cards from outside.
							await copyPage.LoadPagingContentFromStoringAsync(this.Session.Kind, permalink, hideAuthor ? PermalinkIndex.HideAuthors : PermalinkIndex.None, received && this.CurrentRole == Role.Student, entranceSpot, cancellationToken);
						}
						//入室前退室後に共有されたカード以外にはUserIdが設定されない
						copyPage.ResetUserId();
						copyCards.Add(copyCard);
					}
					// Sets prev/next aliases for each copy when SortableCards is present, and is
					// skipped when it is null.
					copyCards.ForEach(card => this.Data.SortableCards?.SetPrevNextAliases(card));
					//全カード共通の連結IDを再設定した上でのカード挿入
					foreach (var sortableChildViewModel in copyCards) {
						sortableChildViewModel.SuspendViewportAdjusting = true;
						sortableChildViewModel.EntrancePoint = sortableChildViewModel.Position;
						// Received cards keep their original position. Copied cards are offset by
						// (106, 70) like in InsertAsync.
						sortableChildViewModel.Position = sortableChildViewModel.Position.Add(received
							? new Point(0, 0)
							: new Point(106, 70));
						sortableChildViewModel.EntranceTransition = CardEntranceTransition.Fade;
						this.Data.AddToIndex(sortableChildViewModel);
					}
					//UIスレッドで挿入
					foreach (var copyCard in copyCards) {
						this.Data.Add(copyCard);
					}
				} finally {
					this.IsDataLoading = false;
				}
			}
		}

		#endregion
	}
}
