/*
 * Forwards the note session's course-level work (documents, assets, users, tunnel and screen-lock
 * state, card sharing, submissions, timelines, unread counts, screen sharing, material box and
 * class control) to the ICourseSession in _courseSession. A few note-level and document-level
 * calls go to _userContext instead. Each method passes its arguments through unchanged, including
 * any CancellationToken from the caller, and hands back the inner result, so none of them uses the
 * session's own CancellationTokenContext and none checks IsDisposed. Events are forwarded by add
 * and remove accessors, so handlers are stored on the course session itself. Only
 * ResolveNoteVersionConflictAsync changes this object's state, by swapping Header through
 * ReplaceHeader.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNiaDX;
using QuataTix.Models;
using QuataTix.Models.Assets;
using QuataTix.Models.Cards;
using QuataTix.Models.Documents;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Materials;
using QuataTix.Models.Publishes;
using QuataTix.Models.Remote;
using QuataTix.Models.Submissions;
using Windows.Storage;

namespace QuataTix.Services.Sessions
{
	public sealed partial class NoteSession
	{
		#region Header

		/// <summary>
		/// ノートのバージョン競合を解決し、ヘッダーを最新のものに置き換えます。
		/// </summary>
		/// <exception cref="ObjectDisposedException">セッションオブジェクトが破棄されているため、操作を続行することが出来ません。</exception>
		/// <exception cref="DravoNia.Foundation.Exceptions.ApiClientRawException">API操作でエラーがあります。></exception>
		/// <exception cref="InvalidOperationException">まだデータベースを更新していません。時間をおいて操作を繰り返してください。</exception>
		public async Task ResolveNoteVersionConflictAsync(CancellationToken cancellationToken)
		{
			// Asks the user context, not the course session, to settle the conflict for the note
			// id the current Header holds. The result is awaited before anything changes, so if
			// this call throws or is cancelled, Header keeps its old value. This method itself
			// does not check IsDisposed.
			var latestHeader = await _userContext.ResolveNoteVersionConflictAsync(Header.LocalNoteId, cancellationToken);
			// ReplaceHeader rebuilds Header around the course as it is now and registers the
			// resolved note id with the user context, so SaveAsync, the upload calls and the
			// Prepare methods that run afterwards all use the new id.
			ReplaceHeader(latestHeader);
		}

		#endregion

		#region Users

		/// <summary>
		/// コースのユーザーグループメンバー数を取得します。
		/// </summary>
		/// <returns>コースに所属するユーザーグループメンバー数を返します。</returns>
		public async Task<int> CountUsersInGroupAsync(CancellationToken cancellationToken)
		{
			// The count is awaited and returned as is. This layer keeps no copy of it, so every
			// call asks the course session again.
			var count = await _courseSession.CountUsersInGroupAsync(cancellationToken);
			return count;
		}

		#endregion

		#region Documents

		/// <summary>
		/// Three overloads of GetDocumentDataAsync exist. This one takes a Document with author and
		/// attachment, the next a SubmittedDocumentInfo alone, and a later one a bare remote id
		/// with author and attachment. Each is passed to the matching course-session overload, with
		/// the progress reporter receiving download amounts.
		/// </summary>
		public Task<CardClip> GetDocumentDataAsync(Document document, long authorId, DocumentAttachment attachment, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			// The course session's task is returned itself rather than awaited here. An exception
			// thrown before that method hands back a task therefore reaches the caller at the
			// call, not at the await; the same holds for every non-async forwarder below.
			return _courseSession.GetDocumentDataAsync(document, authorId, attachment, cancellationToken, downloadProgress);
		}

		public Task<CardClip> GetDocumentDataAsync(SubmittedDocumentInfo document, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			return _courseSession.GetDocumentDataAsync(document, cancellationToken, downloadProgress);
		}

		/// <summary>
		/// isImmutable is passed on only in this Document overload. The SubmittedDocumentInfo
		/// overload below has no such flag and forwards size and frameIndex alone.
		/// </summary>
		public Task<StorageFile> GetDocumentThumbnailFileAsync(Document document, ThumbnailSize size, uint frameIndex, bool isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			return _courseSession.GetDocumentThumbnailFileAsync(document, size, frameIndex, isImmutable, cancellationToken, downloadProgress);
		}

		public Task<StorageFile> GetDocumentThumbnailFileAsync(SubmittedDocumentInfo document, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			return _courseSession.GetDocumentThumbnailFileAsync(document, size, frameIndex, cancellationToken, downloadProgress);
		}

		/// <summary>
		/// Selects a single page's layer by generation. The full-set variant below takes an
		/// isImmutable flag in place of a generation. What either returns when nothing is found is
		/// decided by the course session.
		/// </summary>
		public Task<IInkObjectDataSet> TryGetDocumentAttachmentLayerAsync(long documentId, int page, DocumentAttachmentLayerType layerType, long generation, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			return _courseSession.TryGetDocumentAttachmentLayerAsync(documentId, page, layerType, generation, cancellationToken, downloadProgress);
		}

		public Task<IInkObjectDataSet> TryGetFullsetDocumentAttachmentLayerAsync(long documentId, int page, DocumentAttachmentLayerType layerType, bool isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			return _courseSession.TryGetFullsetDocumentAttachmentLayerAsync(documentId, page, layerType, isImmutable, cancellationToken, downloadProgress);
		}

		/// <summary>
		/// Identifies the document by its remote id alone, for callers that hold no Document or
		/// SubmittedDocumentInfo object.
		/// </summary>
		public Task<CardClip> GetDocumentDataAsync(long documentRemoteId, long authorId, DocumentAttachment attachment, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			return _courseSession.GetDocumentDataAsync(documentRemoteId, authorId, attachment, cancellationToken, downloadProgress);
		}

		#endregion

		#region Assets

		/// <summary>
		/// Asset files and thumbnails are fetched through the course session, with size and
		/// frameIndex passed through as given.
		/// </summary>
		public Task<StorageFile> GetAssetFileAsync(Asset asset, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			return _courseSession.GetAssetFileAsync(asset, cancellationToken, downloadProgress);
		}

		public Task<StorageFile> GetAssetThumbnailFileAsync(Asset asset, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			return _courseSession.GetAssetThumbnailFileAsync(asset, size, frameIndex, cancellationToken, downloadProgress);
		}

		#endregion

		#region Remote Data

		/// <summary>
		/// Both properties read through to the course session on every access, so they show what
		/// that session holds at that moment. Header, by contrast, captures the course only when it
		/// is built in the constructor or in ReplaceHeader.
		/// </summary>
		public ISignedInUser SignedInUser => _courseSession.SignedInUser;

		#region Course

		public LocalCourseView Course => _courseSession.Course;

		#endregion

		#region Users

		/// <summary>
		/// Teachers, temporary teachers and students are three separate calls. A caller that needs
		/// every role makes all three.
		/// </summary>
		public Task<List<RemoteUser>> GetTeachersAsync(CancellationToken cancellationToken)
		{
			return _courseSession.GetTeachersAsync(cancellationToken);
		}

		public Task<List<RemoteUser>> GetTemporaryTeachersAsync(CancellationToken cancellationToken)
		{
			return _courseSession.GetTemporaryTeachersAsync(cancellationToken);
		}

		public Task<List<RemoteUser>> GetStudentsAsync(CancellationToken cancellationToken)
		{
			return _courseSession.GetStudentsAsync(cancellationToken);
		}

		#endregion

		#region Tunnel

		/// <summary>
		/// Returns the current submission in the legacy single-submission form.
		/// GetOpenSubmissionInfoAsync below serves the submission-group form.
		/// </summary>
		public Task<SubmissionTag> GetLegacyCurrentSubmissionAsync(CancellationToken cancellationToken)
		{
			return _courseSession.GetLegacyCurrentSubmissionAsync(cancellationToken);
		}

		#region Submission Groups

		/// <summary>
		/// オープン中の提出グループ情報をサーバー上から取得します。
		/// </summary>
		/// <returns>サーバー上から取得されたオープン中の提出グループ情報を返します。</returns>
		public Task<OpenSubmissionInfo> GetOpenSubmissionInfoAsync(CancellationToken cancellationToken)
		{
			return _courseSession.GetOpenSubmissionInfoAsync(cancellationToken);
		}

		#endregion

		#region Enable State

		/// <summary>
		/// 大型携帯端末用のトンネルの状態をサーバー上から取得します。
		/// </summary>
		public Task<bool> GetTunnelEnableAsync(CancellationToken cancellationToken)
		{
			// Yields a plain bool. TryGetTunnelEnableAsync below yields bool?, so it can report a
			// null result that this form cannot express.
			return _courseSession.GetTunnelEnableAsync(cancellationToken);
		}

		/// <summary>
		/// 大型携帯端末用のトンネルの状態をサーバー上から取得します。
		/// </summary>
		public Task<bool?> TryGetTunnelEnableAsync(CancellationToken cancellationToken)
		{
			return _courseSession.TryGetTunnelEnableAsync(cancellationToken);
		}

		#region Screen lock

		/// <summary>
		/// 生徒端末の画面をロックするかどうかの状態を取得します。
		/// </summary>
		public Task<bool?> TryGetScreenLockStateAsync(CancellationToken cancellationToken)
		{
			// Nullable like TryGetTunnelEnableAsync. A handler of ScreenLockChanged can call this
			// to read the new state, because that event carries no data.
			return _courseSession.TryGetScreenLockStateAsync(cancellationToken);
		}

		#endregion

		#endregion

		#endregion

		#region Base Data

		/// <summary>
		/// A single user id goes to RetrieveUserAsync and a set of ids to RetrieveUsersAsync.
		/// Duplicates or unknown ids in the set are handled by the course session.
		/// </summary>
		public Task<RemoteUser> RetrieveUserAsync(long userId, CancellationToken cancellationToken)
		{
			return _courseSession.RetrieveUserAsync(userId, cancellationToken);
		}

		public Task<List<RemoteUser>> RetrieveUsersAsync(IEnumerable<long> userIds, CancellationToken cancellationToken)
		{
			return _courseSession.RetrieveUsersAsync(userIds, cancellationToken);
		}

		#endregion

		#region Sends and Shares

		#region Distribute, Share

		/// <summary>
		/// Distribution, sharing and submission of cards return void. The caller gets no task to
		/// await, so neither completion nor failure can be observed through these calls.
		/// </summary>
		public void DistributeCards(IEnumerable<ICard> cards)
		{
			_courseSession.DistributeCards(cards);
		}

		/// <summary>
		/// Sends to the given recipients only. ShareCardsWithAll below takes no recipient list.
		/// </summary>
		public void ShareCards(IEnumerable<ICard> cards, IEnumerable<RemoteUser> sendTo)
		{
			_courseSession.ShareCards(cards, sendTo);
		}

		public void ShareCardsWithAll(IEnumerable<ICard> cards)
		{
			_courseSession.ShareCardsWithAll(cards);
		}

		#region reply

		/// <summary>
		/// 指定したカードに指定したユーザー宛ての返信を登録します。
		/// </summary>
		/// <param name="documentId">アップロード済みのドキュメントID。</param>
		/// <param name="cardClip">アップロードするカード。</param>
		/// <param name="sendTo">指定するユーザー。</param>
		public async Task SendBackCardsAsync(long documentId, CardClip cardClip, IEnumerable<RemoteUser> sendTo, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress)
		{
			// Unlike the void share calls, this awaits the course session. The document behind
			// documentId must already be uploaded, and upload progress is reported through
			// progress.
			await _courseSession.SendBackCardsAsync(documentId, cardClip, sendTo, cancellationToken, progress);
		}

		#endregion

		#endregion

		#region Submissions

		public void SubmitCards(IEnumerable<ICard> cards)
		{
			_courseSession.SubmitCards(cards);
		}

		/// <summary>
		/// 提出状況提出ボタンが押された時、以下の流れで提出を行います。
		/// </summary>
		/// <param name="submissionTag">提出対象の提出情報</param>
		/// <param name="cards">提出カード</param>
		/// <exception cref="ObjectDisposedException">セッションが解放されています。</exception>
		public void SubmitCardsToSelected(SubmissionTag submissionTag, IEnumerable<ICard> cards)
		{
			// Targets the submission given by submissionTag, whereas SubmitCards above takes no
			// target. No IsDisposed check is made at this level.
			_courseSession.SubmitCardsToSelected(submissionTag, cards);
		}

		#endregion

		#endregion

		#region Timelines

		/// <summary>
		/// 共有イベント コレクションをページ分割して取得します。
		/// </summary>
		/// <param name="beforeId">次のページを取得する場合、現在のページのなかで最も若い共有情報のIDを指定します。</param>
		public Task<RemoteTimeline> ListShareTimelineAsync(long beforeId, CancellationToken cancellationToken)
		{
			// Pages backwards by id. The caller passes the id found in the current page to fetch
			// the page before it.
			return _courseSession.ListShareTimelineAsync(beforeId, cancellationToken);
		}

		/// <summary>
		/// 提出状況イベント コレクションをページ分割して取得します。
		/// </summary>
		/// <param name="beforeTimestamp">次のページを取得する場合、表示しているページの中で最後の項目を指定します。先頭ページの場合は null を指定します。</param>
		public Task<RemoteTimeline> LegacyListSubmissionTimelineAsync(DateTimeOffset? beforeTimestamp, CancellationToken cancellationToken)
		{
			// Pages by timestamp instead of id. A null value asks for the first page.
			return _courseSession.LegacyListSubmissionTimelineAsync(beforeTimestamp, cancellationToken);
		}

		#region リッチな共有情報

		#region タイムライン

		public async Task<Timeline2> ListTimelineEntriesAsync(long? queryId, bool? queryAfter, CancellationToken cancellationToken)
		{
			// Both query values are nullable and go through untouched. Their meaning for paging
			// direction is decided by the course session.
			return await _courseSession.ListTimelineEntriesAsync(queryId, queryAfter, cancellationToken);
		}

		/// <summary>
		/// 未読のタイムライン記事数を数えます。
		/// </summary>
		/// <param name="cancellationToken">操作を取り消すためのトークンを指定します。</param>
		/// <returns>未読のタイムライン記事数を返します。トランザクションに失敗している場合は <see langword="null"/>を返します。</returns>
		public async Task<int?> TryCountUnreadTimelineEntriesAsync(CancellationToken cancellationToken)
		{
			// A null count is passed through unchanged, so callers must handle null as well as
			// zero.
			var count = await _courseSession.TryCountUnreadTimelineEntriesAsync(cancellationToken);
			return count;
		}

		#endregion

		/// <summary>
		/// 提出イベント一覧を取得し、ユーザーデータベースにキャッシュします。
		/// </summary>
		/// <param name="isMultiSubmissionEnabled">MSEの提出グループを取得するかどうかを指定します。</param>
		/// <param name="beforeSubmissionNumber">ページ分割に使われる提出番号を指定します。</param>
		/// <param name="serverClock">デバイス間の時刻のずれに対処するためサーバー時刻情報を指定します。</param>
		/// <param name="cancellationToken">操作を取り消すためのトークンです。</param>
		public Task<SubmissionList> ListSubmissionHeadlineAsync(bool isMultiSubmissionEnabled, long? beforeSubmissionNumber, ServerClock serverClock, CancellationToken cancellationToken)
		{
			// beforeSubmissionNumber is nullable for the first page. serverClock lets the course
			// session correct for clock differences between devices.
			return _courseSession.ListSubmissionHeadlineAsync(isMultiSubmissionEnabled, beforeSubmissionNumber, serverClock, cancellationToken);
		}

		/// <summary>
		/// 生徒の匿名モードを設定します。
		/// </summary>
		/// <param name="submissionNumber">生徒により開始された提出に付与された番号</param>
		/// <param name="hideAuthor">生徒の匿名モードの可否</param>
		public async Task SetSubmissionSuppressNameStateAsync(long submissionNumber, bool hideAuthor, CancellationToken cancellationToken)
		{
			// Switches author-name hiding for one submission, identified by its number.
			await _courseSession.SetSubmissionSuppressNameStateAsync(submissionNumber, hideAuthor, cancellationToken);
		}

		/// <summary>
		/// 提出状況の回答状態更新を行います。
		/// </summary>
		/// <param name="submissionNumber">生徒により開始された提出に付与された番号</param>
		/// <param name="revealAnswer">回答状態</param>
		public async Task UpdateRevealAnswerInSubmissionAsync(long submissionNumber, RevealAnswer revealAnswer, CancellationToken cancellationToken)
		{
			// Takes the submission number together with the new RevealAnswer value.
			await _courseSession.UpdateRevealAnswerInSubmissionAsync(submissionNumber, revealAnswer, cancellationToken);
		}

		/// <summary>
		/// 生徒により開始された提出に対してその有効期限を変更します。
		/// </summary>
		public async Task UpdateExpiryDateInSubmissionAsync(long submissionNumber, DateTimeOffset expiryDate, CancellationToken cancellationToken)
		{
			// The new expiryDate replaces the old one for the submission with this number.
			await _courseSession.UpdateExpiryDateInSubmissionAsync(submissionNumber, expiryDate, cancellationToken);
		}

		/// <summary>
		/// The accessors attach the handler directly to the course session's event. Handlers
		/// therefore get whatever sender the course session raises with. Dispose does not detach
		/// them, so a handler must be removed through this event to stop notifications. The same
		/// holds for every event below.
		/// </summary>
		public event EventHandler<SubmissionNotification> SubmissionNotified
		{
			add => _courseSession.SubmissionNotified += value;
			remove => _courseSession.SubmissionNotified -= value;
		}

		#endregion //リッチな共有情報

		#endregion //Timeline

		#region イベント

		/// <summary>
		/// チケットが提出した時のイベントの開始宣言を通知した時に呼び出されます。
		/// </summary>
		public event EventHandler<WillComingNotifiedEventArgs> ShareWillComming
		{
			// The event name is kept as spelled so that it matches the course session's member.
			add => _courseSession.ShareWillComming += value;
			remove => _courseSession.ShareWillComming -= value;
		}

		/// <summary>
		/// チケットが配布した時のイベントの開始宣言を通知した時に呼び出されます。
		/// </summary>
		public event EventHandler<WillComingNotifiedEventArgs> DistributeWillComming
		{
			add => _courseSession.DistributeWillComming += value;
			remove => _courseSession.DistributeWillComming -= value;
		}

		/// <summary>
		/// ユーザーが提出した時に呼び出されます。
		/// </summary>
		public event EventHandler<ShareNotifiedEventArgs> ShareNotified
		{
			// Forwards to the course session event of the same name, with ShareNotifiedEventArgs
			// as payload.
			add => _courseSession.ShareNotified += value;
			remove => _courseSession.ShareNotified -= value;
		}

		/// <summary>
		/// ユーザーに返信が送られた時に呼び出されます。
		/// </summary>
		public event EventHandler<ReplyNotifiedEventArgs> ReplyNotified
		{
			// Reply notifications use ReplyNotifiedEventArgs. SendBackCardsAsync and
			// ReplyDocumentAsync are the sending side in this class.
			add => _courseSession.ReplyNotified += value;
			remove => _courseSession.ReplyNotified -= value;
		}

		/// <summary>
		/// ユーザーに配布がされた時に呼び出されます。
		/// </summary>
		public event EventHandler<DistributeNotifiedEventArgs> DistributeNotified
		{
			add => _courseSession.DistributeNotified += value;
			remove => _courseSession.DistributeNotified -= value;
		}

		/// <summary>
		/// 提出の通知を受信した時に呼び出されます。
		/// </summary>
		public event EventHandler<SubmitNotifiedEventArgs> SubmitNotified
		{
			// Carries SubmitNotifiedEventArgs, separate from SubmissionNotified above, which uses
			// SubmissionNotification.
			add => _courseSession.SubmitNotified += value;
			remove => _courseSession.SubmitNotified -= value;
		}

		#region Submission Groups

		/// <summary>
		/// 提出状況の通知を受信した場合に呼び出されます。
		/// </summary>
		public event EventHandler OpenSubmissionsChanged
		{
			// The event carries no data. A handler that needs the new state has to query it, for
			// example through GetOpenSubmissionInfoAsync.
			add => _courseSession.OpenSubmissionsChanged += value;
			remove => _courseSession.OpenSubmissionsChanged -= value;
		}

		#endregion

		#region Enable State

		/// <summary>
		/// 大型携帯端末用のトンネル状態の通知を受信した場合に呼び出されます。
		/// </summary>
		public event EventHandler TunnelEnableChanged
		{
			// Also carries no data. GetTunnelEnableAsync or TryGetTunnelEnableAsync gives the
			// current value.
			add => _courseSession.TunnelEnableChanged += value;
			remove => _courseSession.TunnelEnableChanged -= value;
		}

		#region Screen lock

		/// <summary>
		/// ロックが戻された通知、ロックの変更通知を受信した時に呼び出されます。
		/// </summary>
		public event EventHandler ScreenLockChanged
		{
			// Pairs with TryGetScreenLockStateAsync, since the event itself holds no lock state.
			add => _courseSession.ScreenLockChanged += value;
			remove => _courseSession.ScreenLockChanged -= value;
		}

		#endregion

		#endregion

		#endregion

		#region Executions

		#region Submission Groups

		#region リッチな共有情報

		/// <summary>
		/// 新しい提出を開始します。
		/// </summary>
		/// <param name="message">提出時のメッセージ情報を含む文字列です。</param>
		/// <param name="expiry">提出状況を取得することができる有効期限日時を表すオブジェクトです。</param>
		/// <returns>値を返します。</returns>
		public Task<NewSubmissionResult> StartNewSubmissionAsync(string message, DateTimeOffset expiry, CancellationToken cancellationToken)
		{

			// This form takes an expiry time. LegacyStartNewSubmissionAsync below has only the
			// message.
			return _courseSession.StartNewSubmissionAsync(message, expiry, cancellationToken);
		}

		#endregion リッチな共有情報

		#region 旧・単一提出

		/// <summary>
		/// 新しい提出を開始します。
		/// </summary>
		/// <param name="message">提出時のメッセージ情報を含む文字列です。</param>
		/// <returns>値を返します。</returns>
		public Task<NewSubmissionResult> LegacyStartNewSubmissionAsync(string message, CancellationToken cancellationToken)
		{
			// Legacy single-submission start. It takes no expiry and returns the same
			// NewSubmissionResult type.
			return _courseSession.LegacyStartNewSubmissionAsync(message, cancellationToken);
		}

		/// <summary>
		/// 提出メッセージを更新します。
		/// </summary>
		/// <param name="message">更新する提出メッセージを含む文字列です。</param>
		public Task UpdateSubmissionMessageAsync(long submissionNumber, string message, CancellationToken cancellationToken)
		{
			// Names the submission by number. The legacy form below updates the message without
			// one.
			return _courseSession.UpdateSubmissionMessageAsync(submissionNumber, message, cancellationToken);
		}

		/// <summary>
		/// 提出メッセージを更新します。
		/// </summary>
		/// <param name="message">更新する提出メッセージを含む文字列です。</param>
		public Task LegacyUpdateSubmissionMessageAsync(string message, CancellationToken cancellationToken)
		{
			return _courseSession.LegacyUpdateSubmissionMessageAsync(message, cancellationToken);
		}

		/// <summary>
		/// 提出の状態を受付状態へ更新します。
		/// </summary>
		/// <returns>描画された提出トラックの新しい番号を返します。</returns>
		public Task<long> LegacyReOpenSubmissionAsync(long submissionNumber, CancellationToken cancellationToken)
		{
			// Returns the long number produced by the course session for the reopened submission.
			return _courseSession.LegacyReOpenSubmissionAsync(submissionNumber, cancellationToken);
		}

		#endregion 旧・単一提出

		#endregion

		#region Details

		/// <summary>
		/// 提出したドキュメントのヘッダー情報をサーバーから取得します。
		/// </summary>
		public Task<List<SubmittedDocumentInfo>> ListSubmitDocumentsAsync(long submissionNumber, CancellationToken cancellationToken)
		{
			// Lists the submitted documents for one submission number. Each SubmittedDocumentInfo
			// can then be passed to the SubmittedDocumentInfo overloads of GetDocumentDataAsync
			// and the thumbnail methods.
			return _courseSession.ListSubmitDocumentsAsync(submissionNumber, cancellationToken);
		}

		/// <summary>
		/// 提出の詳細情報をサーバーから取得します。
		/// </summary>
		/// <param name="submissionNumber">生徒により開始された提出に付与された番号</param>
		public Task<SubmissionDetails> GetSubmissionDetailsAsync(long submissionNumber, CancellationToken cancellationToken)
		{
			return _courseSession.GetSubmissionDetailsAsync(submissionNumber, cancellationToken);
		}

		#endregion

		#region Reply

		/// <summary>
		/// 返信を送ります。
		/// </summary>
		public async Task ReplyDocumentAsync(long documentId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
		{
			// Awaits the course session. Progress is reported as amounts transferred, unlike
			// SendBackCardsAsync, which reports UploadProgressInfo.
			await _courseSession.ReplyDocumentAsync(documentId, cancellationToken, progress);
		}

		#endregion

		#endregion

		#region Counts

		#region Timelines and Submissions

		/// <summary>
		/// 未読のドキュメント数を数えます。
		/// </summary>
		/// <param name="cancellationToken">操作を取り消すためのトークンを指定します。</param>
		/// <returns>ドキュメント数を返します。トランザクションに失敗している場合は <see langword="null"/>を返します。</returns>
		public Task<int?> TryCountUnreadSharedFilesAsync(CancellationToken cancellationToken)
		{
			// Shared, distributed and recently submitted counts are each nullable and passed
			// through without change.
			return _courseSession.TryCountUnreadSharedFilesAsync(cancellationToken);
		}

		/// <summary>
		/// 未読のドキュメント数を数えます。
		/// </summary>
		/// <param name="cancellationToken">操作を取り消すためのトークンを指定します。</param>
		/// <returns>ドキュメント数を返します。トランザクションに失敗している場合は <see langword="null"/>を返します。</returns>
		public Task<int?> TryCountUnreadDistributedFilesAsync(CancellationToken cancellationToken)
		{
			return _courseSession.TryCountUnreadDistributedFilesAsync(cancellationToken);
		}

		/// <summary>
		/// 最近提出したドキュメント数を数えます。
		/// </summary>
		/// <param name="cancellationToken">操作を取り消すためのトークンを指定します。</param>
		/// <returns>ドキュメント数を返します。トランザクションに失敗している場合は <see langword="null"/>を返します。</returns>
		public Task<int?> TryCountRecentlySubmittedFilesAsync(CancellationToken cancellationToken)
		{
			return _courseSession.TryCountRecentlySubmittedFilesAsync(cancellationToken);
		}

		/// <summary>
		/// 共有一覧から既読を通知する処理を行います。
		/// </summary>
		/// <param name="documentId">既読にするドキュメントのIDを指定します。</param>
		/// <param name="cancellationToken">操作を取り消すためのトークンを指定します。</param>
		public Task MarkDocumentAsReadAsync(long documentId, CancellationToken cancellationToken)
		{
			// Marks one document as read. The Clear methods below reset a whole unread count
			// instead.
			return _courseSession.MarkDocumentAsReadAsync(documentId, cancellationToken);
		}

		public async Task ClearUnreadSharedFilesCountAsync(CancellationToken cancellationToken)
		{
			await _courseSession.ClearUnreadSharedFilesCountAsync(cancellationToken);
		}

		public async Task ClearUnreadDistributedFilesCountAsync(CancellationToken cancellationToken)
		{
			await _courseSession.ClearUnreadDistributedFilesCountAsync(cancellationToken);
		}

		public void ResetLastCheckSubmittedFiles()
		{
			// Synchronous and returns nothing, so any reset work runs inside the course session
			// call before this returns.
			_courseSession.ResetLastCheckSubmittedFiles();
		}

		#endregion

		#endregion

		#region Document

		/// <summary>
		/// ユーザーデータベースにドキュメント識別子をアップロードします。
		/// </summary>
		public Task<Document> PrepareDocumentAsync(long remoteId, string extension, int frameCount, CancellationToken cancellationToken)
		{
			// Forwards the remote id, extension and frame count. The course session builds the
			// returned Document.
			return _courseSession.PrepareDocumentAsync(remoteId, extension, frameCount, cancellationToken);
		}

		#endregion

		#region Submissions

		public Task DeleteSubmissionAsync(long submissionNumber, CancellationToken cancellationToken)
		{
			return _courseSession.DeleteSubmissionAsync(submissionNumber, cancellationToken);
		}

		#endregion

		/// <summary>
		/// A screen sharing is named by a string id. TryGetCurrentScreenSharingStateAsync yields a
		/// string, UpdateSharedScreenAsync and GetScreenSharingReadiedUsersAsync take
		/// screenSharingId, the notify calls take screenId, and data goes through as an opaque
		/// string.
		/// </summary>
		public Task<string> TryGetCurrentScreenSharingStateAsync(CancellationToken cancellationToken)
		{
			return _courseSession.TryGetCurrentScreenSharingStateAsync(cancellationToken);
		}

		public Task ShareScreenAsync(string data, CancellationToken cancellationToken)
		{
			return _courseSession.ShareScreenAsync(data, cancellationToken);
		}

		public Task UpdateSharedScreenAsync(string screenSharingId, string data, CancellationToken cancellationToken)
		{
			return _courseSession.UpdateSharedScreenAsync(screenSharingId, data, cancellationToken);
		}

		public Task EndScreenSharingAsync(CancellationToken cancellationToken)
		{
			return _courseSession.EndScreenSharingAsync(cancellationToken);
		}

		/// <summary>
		/// Awaits the upload and returns the long id the course session produces for the uploaded
		/// cards.
		/// </summary>
		public async Task<long> UploadScreenSharingTemporaryDocumentAsync(IEnumerable<ICard> cards, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress)
		{
			return await _courseSession.UploadScreenSharingTemporaryDocumentAsync(cards, cancellationToken, progress);
		}

		public Task NotifyScreenSharingPreparingAsync(string screenId, CancellationToken cancellationToken)
		{
			return _courseSession.NotifyScreenSharingPreparingAsync(screenId, cancellationToken);
		}

		public Task NotifyScreenSharingReadiedAsync(string screenId, CancellationToken cancellationToken)
		{
			return _courseSession.NotifyScreenSharingReadiedAsync(screenId, cancellationToken);
		}

		/// <summary>
		/// Forwards only data and the token. Whether an existing sharing is ended first is up to
		/// the course session.
		/// </summary>
		public Task EnsureNewScreenSharingAsync(string data, CancellationToken cancellationToken)
		{
			return _courseSession.EnsureNewScreenSharingAsync(data, cancellationToken);
		}

		public Task<List<RemoteScreenSharingReadyState>> GetScreenSharingReadiedUsersAsync(string screenSharingId, CancellationToken cancellationToken)
		{
			return _courseSession.GetScreenSharingReadiedUsersAsync(screenSharingId, cancellationToken);
		}

		/// <summary>
		/// Counterpart of TryGetDocumentAttachmentLayerAsync. The data set for one page and layer
		/// goes up with progress reported as amounts transferred.
		/// </summary>
		public Task PushDocumentAttachmentLayerAsync(long documentId, int page, DocumentAttachmentLayerType targetLayer, IInkObjectDataSet dataSet, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> uploadProgress)
		{
			return _courseSession.PushDocumentAttachmentLayerAsync(documentId, page, targetLayer, dataSet, cancellationToken, uploadProgress);
		}

		/// <summary>
		/// Two overloads, one for a Document with isImmutable and one for a SubmittedDocumentInfo
		/// without it, mirroring GetDocumentThumbnailFileAsync.
		/// </summary>
		public Task<StorageFile> TryGetDocumentAnnotationThumbnailFileAsync(Document document, ThumbnailSize size, uint frameIndex, bool isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			return _courseSession.TryGetDocumentAnnotationThumbnailFileAsync(document, size, frameIndex, isImmutable, cancellationToken, downloadProgress);
		}

		public Task<StorageFile> TryGetDocumentAnnotationThumbnailFileAsync(SubmittedDocumentInfo document, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			return _courseSession.TryGetDocumentAnnotationThumbnailFileAsync(document, size, frameIndex, cancellationToken, downloadProgress);
		}

		#region Snapshots

		/// <summary>
		/// Snapshot lookups take a snapshotId on top of the document and frame arguments.
		/// </summary>
		public Task<StorageFile> GetDocumentThumbnailSnapshotFileAsync(Document document, long snapshotId, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			return _courseSession.GetDocumentThumbnailSnapshotFileAsync(document, snapshotId, size, frameIndex, cancellationToken, downloadProgress);
		}

		public Task<IInkObjectDataSet> TryGetDocumentAttachmentLayerSnapshotAsync(long documentId, long snapshotId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
		{
			return _courseSession.TryGetDocumentAttachmentLayerSnapshotAsync(documentId, snapshotId, page, layerType, cancellationToken, progress);
		}

		public Task<StorageFile> TryGetDocumentAnnotationThumbnailSnapshotFileAsync(Document document, long snapshotId, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			// Unlike the other snapshot calls, this one goes to the user context instead of the
			// course session.
			return _userContext.TryGetDocumentAnnotationThumbnailSnapshotFileAsync(document, snapshotId, size, frameIndex, cancellationToken, downloadProgress);
		}

		#endregion

		public Task ReserveUpdateDocumentThumbnailAsync(long documentId, int page, CancellationToken cancellationToken)
		{
			// Both thumbnail reservations go to the user context with the document id and page.
			return _userContext.ReserveUpdateDocumentThumbnailAsync(documentId, page, cancellationToken);
		}

		public Task ReserveUpdateDocumentAnnotationThumbnailAsync(long documentId, int page, CancellationToken cancellationToken)
		{
			return _userContext.ReserveUpdateDocumentAnnotationThumbnailAsync(documentId, page, cancellationToken);
		}

		public Task<TemporaryFile> CreateUserTemporaryFileAsync(string extension, CancellationToken cancellationToken)
		{
			// This overload takes the caller's token and goes to the course session. The
			// parameterless-token overload uses the session's own token and the user context
			// instead.
			return _courseSession.CreateUserTemporaryFileAsync(extension, cancellationToken);
		}

		#endregion

		#region Material box
		/// <summary>
		/// 教材箱のルートフォルダ情報を取得します。
		/// </summary>
		public Task<MaterialBoxRoot> GetMaterialBoxRootAsync(CancellationToken cancellationToken)
		{
			// The root returned here gives the MaterialBoxFolder values that the contents and
			// add-folder calls below take as arguments.
			return _courseSession.GetMaterialBoxRootAsync(cancellationToken);
		}

		/// <summary>
		/// 指定フォルダに含まれるフォルダ、ファイルを取得します。
		/// </summary>
		public Task<MaterialBoxContents> TryGetMaterialBoxContentsAsync(MaterialBoxFolder folder, CancellationToken cancellationToken)
		{
			// A Try method. Its result on failure is passed through unchanged.
			return _courseSession.TryGetMaterialBoxContentsAsync(folder, cancellationToken);
		}

		/// <summary>
		/// 教材箱にフォルダを新規作成します。
		/// </summary>
		/// <param name="toFolder">このフォルダの中にフォルダを作成します。</param>
		/// <param name="name">新規作成するフォルダの名前</param>
		public Task<MaterialBoxFolder> AddMaterialBoxFolderAsync(MaterialBoxFolder toFolder, string name, CancellationToken cancellationToken)
		{
			return _courseSession.AddMaterialBoxFolderAsync(toFolder, name, cancellationToken);
		}

		/// <summary>
		/// 教材箱のフォルダ名を変更します。
		/// </summary>
		public Task RenameMaterialBoxFolderAsync(long documentGroupId, string name, CancellationToken cancellationToken)
		{
			return _courseSession.RenameMaterialBoxFolderAsync(documentGroupId, name, cancellationToken);
		}

		/// <summary>
		/// 教材箱のフォルダを移動します。
		/// </summary>
		public Task MoveMaterialBoxFoldersAsync(IEnumerable<long> documentGroupIds, string toDocumentGroupToken, CancellationToken cancellationToken)
		{
			// Folders and files are selected by long ids, while the target folder is named by a
			// string token. Copy uses the same pair of arguments.
			return _courseSession.MoveMaterialBoxFoldersAsync(documentGroupIds, toDocumentGroupToken, cancellationToken);
		}

		/// <summary>
		/// 教材箱のフォルダをコピーします。
		/// </summary>
		public Task CopyMaterialBoxFoldersAsync(IEnumerable<long> documentGroupIds, string toDocumentGroupToken, CancellationToken cancellationToken)
		{
			return _courseSession.CopyMaterialBoxFoldersAsync(documentGroupIds, toDocumentGroupToken, cancellationToken);
		}

		/// <summary>
		/// 教材箱のフォルダを削除します。
		/// </summary>
		public Task DeleteMaterialBoxFoldersAsync(IEnumerable<long> documentGroupIds, CancellationToken cancellationToken)
		{
			return _courseSession.DeleteMaterialBoxFoldersAsync(documentGroupIds, cancellationToken);
		}

		/// <summary>
		/// 教材箱のファイル名を変更します。
		/// </summary>
		public Task RenameMaterialBoxFileAsync(long documentId, string name, CancellationToken cancellationToken)
		{
			return _courseSession.RenameMaterialBoxFileAsync(documentId, name, cancellationToken);
		}

		/// <summary>
		/// 教材箱のファイルを移動します。
		/// </summary>
		public Task MoveMaterialBoxFilesAsync(IEnumerable<long> documentIds, string toDocumentGroupToken, CancellationToken cancellationToken)
		{
			return _courseSession.MoveMaterialBoxFilesAsync(documentIds, toDocumentGroupToken, cancellationToken);
		}

		/// <summary>
		/// 教材箱のファイルをコピーします。
		/// </summary>
		public Task CopyMaterialBoxFilesAsync(IEnumerable<long> documentIds, string toDocumentGroupToken, CancellationToken cancellationToken)
		{
			return _courseSession.CopyMaterialBoxFilesAsync(documentIds, toDocumentGroupToken, cancellationToken);
		}

		/// <summary>
		/// 教材箱のファイルを削除します。
		/// </summary>
		public Task DeleteMaterialBoxFilesAsync(IEnumerable<long> documentIds, CancellationToken cancellationToken)
		{
			// Deletes the files with the given ids. Folders are deleted through
			// DeleteMaterialBoxFoldersAsync.
			return _courseSession.DeleteMaterialBoxFilesAsync(documentIds, cancellationToken);
		}

		/// <summary>
		/// 教材箱のフォルダにファイルをアップロードします。
		/// </summary>
		public void UploadCardsToMaterialBox(string name, IEnumerable<ICard> cards, MaterialBoxFolder folder)
		{
			// Both upload calls are void, so the caller cannot await the upload or see it fail
			// through them.
			_courseSession.UploadCardsToMaterialBox(name, cards, folder);
		}

		/// <summary>
		/// サポートされていないファイルを教材箱にアップロードします。
		/// </summary>
		public void UploadUnusableFilesToMaterialBox(IEnumerable<StorageFile> files, MaterialBoxFolder folder)
		{
			_courseSession.UploadUnusableFilesToMaterialBox(files, folder);
		}

		#endregion

		#region Class

		/// <summary>
		/// このコースに参加するすべてのユーザーの状態を取得します。
		/// </summary>
		/// <returns>ユーザーの状態情報のリストを返却します。</returns>
		public Task<List<UserStatusInfo>> ListUserStatusAsync(bool withoutMe, CancellationToken cancellationToken)
		{
			// withoutMe is passed on to decide whether the signed-in user is left out of the list.
			return _courseSession.ListUserStatusAsync(withoutMe, cancellationToken);
		}

		/// <summary>
		/// 先生 ユーザーが管理する全ての生徒ユーザーの操作をロックします。
		/// </summary>
		public Task LockScreenAsync(CancellationToken cancellationToken)
		{
			// Locking and unlocking take only the token. Which devices are affected is decided by
			// the course session.
			return _courseSession.LockScreenAsync(cancellationToken);
		}

		/// <summary>
		/// 指定した生徒ユーザー端末のロックを解除します。
		/// </summary>
		public Task UnlockScreenAsync(CancellationToken cancellationToken)
		{
			return _courseSession.UnlockScreenAsync(cancellationToken);
		}

		public Task SetEnableTunnelAsync(bool isEnabled, CancellationToken cancellationToken)
		{
			// Sets the tunnel state. TunnelEnableChanged announces changes to it.
			return _courseSession.SetEnableTunnelAsync(isEnabled, cancellationToken);
		}

		public Task<bool> RequestUnlockScreenAsync(CancellationToken cancellationToken)
		{
			// Returns the course session's bool answer to the unlock request.
			return _courseSession.RequestUnlockScreenAsync(cancellationToken);
		}

		#endregion //Class

		/// <summary>
		/// グループのメンバー一覧等の情報を取得します。
		/// </summary>
		public Task<RemoteUserGroupEx> GetUserGroupDetailsAsync(CancellationToken cancellationToken)
		{
			return _courseSession.GetUserGroupDetailsAsync(cancellationToken);
		}

		/// <summary>
		/// 指定したユーザーIDがグループのメンバーかどうかを判定します。
		/// </summary>
		public Task<bool> IsCourseMemberAsync(long userId, CancellationToken cancellationToken)
		{
			// Answers membership for one user id. GetUserGroupDetailsAsync above returns the whole
			// group.
			return _courseSession.IsCourseMemberAsync(userId, cancellationToken);
		}

		public Task<bool> TryUpdateCourseDataAsync(CancellationToken cancellationToken)
		{
			// Returns the course session's bool, and nothing in this class reads Course again in
			// response.
			return _courseSession.TryUpdateCourseDataAsync(cancellationToken);
		}
	}
}
