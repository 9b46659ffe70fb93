/*
 * Wraps one open note, holding its header and card data and marking it as the user context's
 * current note for as long as the session lives. It forwards course, document and asset calls to
 * the course session it wraps, and sends a few thumbnail calls to the user context instead.
 * Note-scoped work (temporary files, dispenser preparation, saving and upload scheduling) takes
 * its token from a private cancellation context that Dispose cancels. Forwarded course calls use
 * the caller's own token. Several dispensers begin a user-context transaction keyed by the note id
 * that Header holds at call time, so after ReplaceHeader later calls act on the new id.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using DravoNiaDX;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Models.Materials;
using QuataTix.Logic.Models.Publishes;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Submissions;
using QuataTix.Logic.Services.Sessions.Dispensers;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;

namespace QuataTix.Logic.Services.Sessions
{
	/// <summary>
	/// Implements ICourseSession itself, so code that needs a course session can be handed the note
	/// session. Course members pass through to the inner session and note members are added on top.
	/// </summary>
	public sealed class NoteSession
		: INoteSession, ICourseSession
	{
		#region Fields

		/// <summary>
		/// Source of the tokens used by the note-scoped methods below. Each of them takes a token
		/// provider from it for the length of one operation, and Dispose cancels it.
		/// </summary>
		readonly CancellationTokenContext _cancellationTokenContext = new CancellationTokenContext();
		/// <summary>
		/// The course session this note belongs to. It supplies the course view for Header and
		/// receives every ICourseSession call.
		/// </summary>
		readonly ICourseSession _courseSession;
		/// <summary>
		/// Per-user services: current note tracking, transactions, saving, upload scheduling and
		/// temporary files, all addressed by the note's local id.
		/// </summary>
		readonly IUserContext _userContext;

		#endregion // Fields

		#region Constructors

		/// <summary>
		/// Expects a live user context and course session and a header for a note in that course.
		/// The header and data are kept as given, with no checks.
		/// </summary>
		public NoteSession( IUserContext userContext, ICourseSession courseSession, LocalNoteView header, CardClip data )
		{
			// NOTE Do NOT use assertions here.

			_userContext = userContext;
			// Must be assigned before Header is built, because the next line reads the course from
			// it.
			_courseSession = courseSession;
			// Pairs the note header with the course view as it stands at construction.
			// ReplaceHeader later builds a new pairing from the course view current at that time.
			Header = new LocalCourseNoteView( _courseSession.Course, header );
			// Data is get-only, so this clip stays the one that SaveAsync persists for the whole
			// session, even across header replacements.
			Data = data;

			// Marks this note as current in the user context. Dispose clears the mark and
			// ReplaceHeader moves it to the new header's id.
			_userContext.SetCurrentNoteId( header.LocalNoteId );
		}

		#endregion // Constructors

		#region INoteSession Members

		/// <summary>
		/// Idempotent: a second call returns at once, so the cancel and the clearing of the current
		/// note id happen at most once per session.
		/// </summary>
		public void Dispose()
		{
			// NOTE Do NOT use assertions here.

			if ( IsDisposed ) { return; }

			// Set before cancelling, so a Dispose call reached again while cancelling is running
			// takes the early return.
			IsDisposed = true;

			// Cancels the shared context from which every session-scoped operation in this class
			// takes its token, namely CreateUserTemporaryFileAsync, the transaction-based Prepare
			// methods, SaveAsync, TriggerUploadAsync and DelayUploadingAsync.
			_cancellationTokenContext.Cancel();
			// Undoes the registration made in the constructor or the last ReplaceHeader.
			_userContext.ClearCurrentNoteId();
		}

		/// <summary>
		/// Private set: it changes only in Dispose, and it goes from false to true once.
		/// </summary>
		public Boolean IsDisposed { get; private set; }

		/// <summary>
		/// Uses the session's own token, unlike the overload that takes a CancellationToken, which
		/// goes to the course session instead of the user context.
		/// </summary>
		public async Task<TemporaryFile> CreateUserTemporaryFileAsync( String extension )
		{
			// The await sits inside the using, so the token provider is disposed only after the
			// awaited call finishes. Returning the task without awaiting would dispose it while
			// the call was still running.
			using ( var tp = _cancellationTokenContext.GetTokenProvider() )
			{
				// The token comes from the session context, so disposing the session is how
				// callers cancel this request.
				return await _userContext.CreateUserTemporaryFileAsync( extension, tp.Token );
			}
		}

		/// <summary>
		/// Rebuilds Header from the course session's current course view and the new note header.
		/// Data is not touched.
		/// </summary>
		public void ReplaceHeader( LocalNoteView header )
		{
			// NOTE: Avoid assertions; we need to call this method even after disposed.

			Header = new LocalCourseNoteView( _courseSession.Course, header );
			// Moves the user context's current note mark to the new id. After this, every method
			// that reads Header.LocalNoteId targets the new note.
			_userContext.SetCurrentNoteId( header.LocalNoteId );
		}

		/// <summary>
		/// Begins a user-context transaction on the current note and hands it to the dispenser. The
		/// token provider covers only the transaction start and is disposed when the method
		/// returns.
		/// </summary>
		public async Task<PictureCardDispenser> PreparePictureCardAsync()
		{
			using ( var tp = _cancellationTokenContext.GetTokenProvider() )
			{
				// Header is read at call time, so a ReplaceHeader before this point changes which
				// note the transaction opens on.
				var transaction = await _userContext.BeginTransactionAsync( Header.LocalNoteId, tp.Token );
				return new PictureCardDispenser( transaction );
			}
		}

		/// <summary>
		/// Same pattern as PreparePictureCardAsync: a transaction on the current note id is wrapped
		/// in a video dispenser.
		/// </summary>
		public async Task<VideoCardDispenser> PrepareVideoCardAsync()
		{
			using ( var tp = _cancellationTokenContext.GetTokenProvider() )
			{
				var transaction = await _userContext.BeginTransactionAsync( Header.LocalNoteId, tp.Token );
				return new VideoCardDispenser( transaction );
			}
		}

		/// <summary>
		/// Same transaction-then-dispenser pattern, here for audio cards.
		/// </summary>
		public async Task<AudioCardDispenser> PrepareAudioCardAsync()
		{
			using ( var tp = _cancellationTokenContext.GetTokenProvider() )
			{
				var transaction = await _userContext.BeginTransactionAsync( Header.LocalNoteId, tp.Token );
				return new AudioCardDispenser( transaction );
			}
		}

		/// <summary>
		/// No transaction is started here. The dispenser gets the whole user context and the note
		/// id, and the method returns an already completed task with no cancellation involved.
		/// </summary>
		public Task<PdfPageCardsDispenser> PreparePdfPageCardAsync()
		{
			return Task.FromResult( new PdfPageCardsDispenser( _userContext, Header.LocalNoteId ) );
		}

		/// <summary>
		/// Built from the signed-in user alone, with no note id or transaction, so Header changes
		/// do not affect it. The map, drawn-card and title dispensers below follow the same
		/// pattern.
		/// </summary>
		public Task<WebPageCardDispenser> PrepareWebPageCardAsync()
		{
			return Task.FromResult( new WebPageCardDispenser( _userContext.SignedInUser ) );
		}

		public Task<MapCardDispenser> PrepareMapCardAsync()
		{
			return Task.FromResult( new MapCardDispenser( _userContext.SignedInUser ) );
		}

		public Task<DrawnCardDispenser> PrepareDrawnCardAsync()
		{
			return Task.FromResult( new DrawnCardDispenser( _userContext.SignedInUser ) );
		}

		/// <summary>
		/// Unlike PrepareDrawnCardAsync, which uses only the signed-in user, the gadget dispenser
		/// is backed by a transaction on the current note.
		/// </summary>
		public async Task<DrawnGadgetDispenser> PrepareDrawnGadgetAsync()
		{
			using ( var tp = _cancellationTokenContext.GetTokenProvider() )
			{
				var transaction = await _userContext.BeginTransactionAsync( Header.LocalNoteId, tp.Token );
				return new DrawnGadgetDispenser( transaction );
			}
		}

		public Task<TitleCardDispenser> PrepareTitleCardAsync()
		{
			return Task.FromResult( new TitleCardDispenser( _userContext.SignedInUser ) );
		}

		/// <summary>
		/// Content dispensers for web pages and maps open a transaction on the note, while the
		/// matching card dispensers above do not.
		/// </summary>
		public async Task<WebPageContentDispenser> PrepareWebPageContentAsync()
		{
			using ( var tp = _cancellationTokenContext.GetTokenProvider() )
			{
				var transaction = await _userContext.BeginTransactionAsync( Header.LocalNoteId, tp.Token );
				return new WebPageContentDispenser( transaction );
			}
		}

		public async Task<MapContentDispenser> PrepareMapContentAsync()
		{
			using ( var tp = _cancellationTokenContext.GetTokenProvider() )
			{
				var transaction = await _userContext.BeginTransactionAsync( Header.LocalNoteId, tp.Token );
				return new MapContentDispenser( transaction );
			}
		}

		/// <summary>
		/// Transaction-backed, like the other gadget dispenser.
		/// </summary>
		public async Task<NarrationGadgetDispenser> PrepareNarrationGadgetAsync()
		{
			using ( var tp = _cancellationTokenContext.GetTokenProvider() )
			{
				var transaction = await _userContext.BeginTransactionAsync( Header.LocalNoteId, tp.Token );
				return new NarrationGadgetDispenser( transaction );
			}
		}

		/// <summary>
		/// Saves the clip from Data under the current Header id. The immediateUpload flag is passed
		/// to the user context, which decides what it means for upload timing.
		/// </summary>
		public async Task SaveAsync( Boolean immediateUpload )
		{
			using ( var tp = _cancellationTokenContext.GetTokenProvider() )
			{
				await _userContext.SaveNoteDataAsync( Header.LocalNoteId, Data, immediateUpload, tp.Token );
			}
		}

		/// <summary>
		/// Asks the user context to start uploading this note. The session token lets Dispose
		/// cancel the request.
		/// </summary>
		public async Task TriggerUploadAsync()
		{
			using ( var tp = _cancellationTokenContext.GetTokenProvider() )
			{
				await _userContext.TriggerUploadNoteAsync( Header.LocalNoteId, tp.Token );
			}
		}

		/// <summary>
		/// The counterpart of TriggerUploadAsync: it asks the user context to hold back uploading
		/// for the current note id.
		/// </summary>
		public async Task DelayUploadingAsync()
		{
			using ( var tp = _cancellationTokenContext.GetTokenProvider() )
			{
				await _userContext.DelayNoteUploadingAsync( Header.LocalNoteId, tp.Token );
			}
		}

		/// <summary>
		/// Set only by the constructor and ReplaceHeader. ResolveNoteVersionConflictAsync changes
		/// it through ReplaceHeader.
		/// </summary>
		public LocalCourseNoteView Header { get; private set; }

		public CardClip Data { get; }

		#endregion // INoteSession Members

		#region INoteResolver Members

		/// <summary>
		/// Uses the caller's token rather than the session context. The header the user context
		/// returns replaces the current one, which also updates the current note id.
		/// </summary>
		public async Task ResolveNoteVersionConflictAsync( CancellationToken cancellationToken )
		{
			var header = await _userContext.ResolveNoteVersionConflictAsync( Header.LocalNoteId, cancellationToken );
			// Routing through ReplaceHeader keeps Header and the user context's current note id in
			// step after the conflict is resolved.
			ReplaceHeader( header );
		}

		#endregion // INoteResolver Members

		#region ICourseUserGroupWatcher Members

		/// <summary>
		/// Counts users in the course session's group. It is awaited here rather than the task
		/// being returned, which changes nothing about the result.
		/// </summary>
		public async Task<Int32> CountUsersInGroupAsync( CancellationToken cancellationToken )
		{
			return await _courseSession.CountUsersInGroupAsync( cancellationToken );
		}

		#endregion // ICourseUserGroupWatcher Members

		#region IDocumentResolver Members

		/// <summary>
		/// Calls go through the course session's IDocumentResolver interface rather than through
		/// ICourseSession members. The other document-data and thumbnail overloads in this region,
		/// and the annotation thumbnail overloads further down, do the same.
		/// </summary>
		public Task<CardClip> GetDocumentDataAsync( Document document, Int64 authorId, DocumentAttachment attachment, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress )
		{
			return ( (IDocumentResolver)_courseSession ).GetDocumentDataAsync( document, authorId, attachment, cancellationToken, downloadProgress );
		}

		public Task<CardClip> GetDocumentDataAsync( SubmittedDocumentInfo document, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress )
		{
			return ( (IDocumentResolver)_courseSession ).GetDocumentDataAsync( document, cancellationToken, downloadProgress );
		}

		public Task<StorageFile> GetDocumentThumbnailFileAsync( Document document, ThumbnailSize size, UInt32 frameIndex, bool isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress )
		{
			return ( (IDocumentResolver)_courseSession ).GetDocumentThumbnailFileAsync( document, size, frameIndex, isImmutable, cancellationToken, downloadProgress );
		}

		public Task<StorageFile> GetDocumentThumbnailFileAsync( SubmittedDocumentInfo document, ThumbnailSize size, UInt32 frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress )
		{
			return ( (IDocumentResolver)_courseSession ).GetDocumentThumbnailFileAsync( document, size, frameIndex, cancellationToken, downloadProgress );
		}

		/// <summary>
		/// The layer lookups below call the course session directly without the cast, passing every
		/// argument through unchanged.
		/// </summary>
		public Task<IInkObjectDataSet> TryGetDocumentAttachmentLayerAsync( Int64 documentId, Int32 page, DocumentAttachmentLayerType layerType, Int64 generation, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress )
		{
			return _courseSession.TryGetDocumentAttachmentLayerAsync( documentId, page, layerType, generation, cancellationToken, downloadProgress );
		}

		public Task<IInkObjectDataSet> TryGetFullsetDocumentAttachmentLayerAsync( Int64 documentId, Int32 page, DocumentAttachmentLayerType layerType, bool isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress )
		{
			return _courseSession.TryGetFullsetDocumentAttachmentLayerAsync( documentId, page, layerType, isImmutable, cancellationToken, downloadProgress );
		}

		public Task<CardClip> GetDocumentDataAsync( Int64 documentRemoteId, Int64 authorId, DocumentAttachment attachment, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress )
		{
			return ( (IDocumentResolver)_courseSession ).GetDocumentDataAsync( documentRemoteId, authorId, attachment, cancellationToken, downloadProgress );
		}

		#endregion // IDocumentResolver Members

		#region IAssetResolver Members

		/// <summary>
		/// Asset files and thumbnails come from the course session, using the caller's token and
		/// progress reporter.
		/// </summary>
		public Task<StorageFile> GetAssetFileAsync( Asset asset, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress )
		{
			return _courseSession.GetAssetFileAsync( asset, cancellationToken, downloadProgress );
		}

		public Task<StorageFile> GetAssetThumbnailFileAsync( Asset asset, ThumbnailSize size, UInt32 frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress )
		{
			return _courseSession.GetAssetThumbnailFileAsync( asset, size, frameIndex, cancellationToken, downloadProgress );
		}

		#endregion // IAssetResolver Members

		#region ICourseSession Members

		/// <summary>
		/// From here to the end of the ICourseSession region, each member passes straight to the
		/// wrapped course session with the caller's token. None of them use the session's
		/// cancellation context, so Dispose does not cancel them.
		/// </summary>
		public ISignedInUser SignedInUser { get { return _courseSession.SignedInUser; } }

		/// <summary>
		/// Read live from the course session on every access, while Header keeps the course view
		/// captured when it was last built.
		/// </summary>
		public LocalCourseView Course { get { return _courseSession.Course; } }

		public Task<List<RemoteUser>> GetTeachersAsync( CancellationToken cancellationToken )
		{
			return _courseSession.GetTeachersAsync( cancellationToken );
		}

		public Task<List<RemoteUser>> GetTemporaryTeachersAsync( CancellationToken cancellationToken )
		{
			return _courseSession.GetTemporaryTeachersAsync( cancellationToken );
		}

		public Task<List<RemoteUser>> GetStudentsAsync( CancellationToken cancellationToken )
		{
			return _courseSession.GetStudentsAsync( cancellationToken );
		}

		public Task<SubmissionTag> GetLegacyCurrentSubmissionAsync( CancellationToken cancellationToken )
		{
			return _courseSession.GetLegacyCurrentSubmissionAsync( cancellationToken );
		}

		public Task<OpenSubmissionInfo> GetOpenSubmissionInfoAsync( CancellationToken cancellationToken )
		{
			return _courseSession.GetOpenSubmissionInfoAsync( cancellationToken );
		}

		public Task<Boolean> GetTunnelEnableAsync( CancellationToken cancellationToken )
		{
			return _courseSession.GetTunnelEnableAsync( cancellationToken );
		}

		public Task<Boolean?> TryGetTunnelEnableAsync( CancellationToken cancellationToken )
		{
			return _courseSession.TryGetTunnelEnableAsync( cancellationToken );
		}

		public Task<Boolean?> TryGetScreenLockStateAsync( CancellationToken cancellationToken )
		{
			return _courseSession.TryGetScreenLockStateAsync( cancellationToken );
		}

		public Task<RemoteUser> RetrieveUserAsync( Int64 userId, CancellationToken cancellationToken )
		{
			return _courseSession.RetrieveUserAsync( userId, cancellationToken );
		}

		public Task<List<RemoteUser>> RetrieveUsersAsync( IEnumerable<Int64> userIds, CancellationToken cancellationToken )
		{
			return _courseSession.RetrieveUsersAsync( userIds, cancellationToken );
		}

		/// <summary>
		/// The fire-and-forget card operations (distribute, share, submit and upload to the
		/// material box) return void and pass the card sequence on unchanged.
		/// </summary>
		public void DistributeCards( IEnumerable<ICard> cards )
		{
			_courseSession.DistributeCards( cards );
		}

		public void ShareCards( IEnumerable<ICard> cards, IEnumerable<RemoteUser> sendTo )
		{
			_courseSession.ShareCards( cards, sendTo );
		}

		public void ShareCardsWithAll( IEnumerable<ICard> cards )
		{
			_courseSession.ShareCardsWithAll( cards );
		}

		public async Task ImmediateShareCardsAsync( CardClip cardClip, IEnumerable<RemoteUser> sendTo, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress )
		{
			await _courseSession.ImmediateShareCardsAsync( cardClip, sendTo, cancellationToken, progress );
		}

		public void SubmitCards( IEnumerable<ICard> cards )
		{
			_courseSession.SubmitCards( cards );
		}

		public void SubmitCardsToSelected( SubmissionTag submissionTag, IEnumerable<ICard> cards )
		{
			_courseSession.SubmitCardsToSelected( submissionTag, cards );
		}

		public Task<RemoteTimeline> ListShareTimelineAsync( Int64 beforeId, CancellationToken cancellationToken )
		{
			return _courseSession.ListShareTimelineAsync( beforeId, cancellationToken );
		}

		public Task<RemoteTimeline> LegacyListSubmissionTimelineAsync( DateTimeOffset? beforeTimestamp, CancellationToken cancellationToken )
		{
			return _courseSession.LegacyListSubmissionTimelineAsync( beforeTimestamp, cancellationToken );
		}

		public Task<SubmissionList> ListSubmissionHeadlineAsync( Boolean isMultiSubmissionEnabled, Int64? beforeSubmissionNumber, ServerClock serverClock, CancellationToken cancellationToken )
		{
			return _courseSession.ListSubmissionHeadlineAsync( isMultiSubmissionEnabled, beforeSubmissionNumber, serverClock, cancellationToken );
		}

		public async Task SetSubmissionSuppressNameStateAsync( Int64 submissionNumber, Boolean hideAuthor, CancellationToken cancellationToken )
		{
			await _courseSession.SetSubmissionSuppressNameStateAsync( submissionNumber, hideAuthor, cancellationToken );
		}

		public async Task UpdateRevealAnswerInSubmissionAsync( Int64 submissionNumber, RevealAnswer revealAnswer, CancellationToken cancellationToken )
		{
			await _courseSession.UpdateRevealAnswerInSubmissionAsync( submissionNumber, revealAnswer, cancellationToken );
		}

		public async Task UpdateExpiryDateInSubmissionAsync( Int64 submissionNumber, DateTimeOffset expiryDate, CancellationToken cancellationToken )
		{
			await _courseSession.UpdateExpiryDateInSubmissionAsync( submissionNumber, expiryDate, cancellationToken );
		}

		/// <summary>
		/// Handlers are attached to the course session itself, not stored here. Dispose does not
		/// remove them, so a handler stays attached until it is removed with the matching remove
		/// call.
		/// </summary>
		public event EventHandler<SubmissionNotification> SubmissionNotified
		{
			add { _courseSession.SubmissionNotified += value; }
			remove { _courseSession.SubmissionNotified -= value; }
		}

		public event EventHandler<WillComingNotifiedEventArgs> ShareWillComming
		{
			add { _courseSession.ShareWillComming += value; }
			remove { _courseSession.ShareWillComming -= value; }
		}

		public event EventHandler<WillComingNotifiedEventArgs> DistributeWillComming
		{
			add { _courseSession.DistributeWillComming += value; }
			remove { _courseSession.DistributeWillComming -= value; }
		}

		public event EventHandler<ShareNotifiedEventArgs> ShareNotified
		{
			add { _courseSession.ShareNotified += value; }
			remove { _courseSession.ShareNotified -= value; }
		}

		public event EventHandler<ReplyNotifiedEventArgs> ReplyNotified
		{
			add { _courseSession.ReplyNotified += value; }
			remove { _courseSession.ReplyNotified -= value; }
		}

		public event EventHandler<DistributeNotifiedEventArgs> DistributeNotified
		{
			add { _courseSession.DistributeNotified += value; }
			remove { _courseSession.DistributeNotified -= value; }
		}

		/// <summary>
		/// These three events carry no argument type and are forwarded the same way: add and remove
		/// go straight to the course session.
		/// </summary>
		public event EventHandler OpenSubmissionsChanged
		{
			add { _courseSession.OpenSubmissionsChanged += value; }
			remove { _courseSession.OpenSubmissionsChanged -= value; }
		}

		public event EventHandler TunnelEnableChanged
		{
			add { _courseSession.TunnelEnableChanged += value; }
			remove { _courseSession.TunnelEnableChanged -= value; }
		}

		public event EventHandler ScreenLockChanged
		{
			add { _courseSession.ScreenLockChanged += value; }
			remove { _courseSession.ScreenLockChanged -= value; }
		}

		/// <summary>
		/// Submission lifecycle calls, both current and legacy, go to the course session with
		/// identical arguments.
		/// </summary>
		public Task<NewSubmissionResult> StartNewSubmissionAsync( String message, DateTimeOffset expiry, CancellationToken cancellationToken )
		{
			return _courseSession.StartNewSubmissionAsync( message, expiry, cancellationToken );
		}

		public Task<NewSubmissionResult> LegacyStartNewSubmissionAsync( String message, CancellationToken cancellationToken )
		{
			return _courseSession.LegacyStartNewSubmissionAsync( message, cancellationToken );
		}

		public Task UpdateSubmissionMessageAsync( Int64 submissionNumber, String message, CancellationToken cancellationToken )
		{
			return _courseSession.UpdateSubmissionMessageAsync( submissionNumber, message, cancellationToken );
		}

		public Task LegacyUpdateSubmissionMessageAsync( String message, CancellationToken cancellationToken )
		{
			return _courseSession.LegacyUpdateSubmissionMessageAsync( message, cancellationToken );
		}

		public Task<Int64> LegacyReOpenSubmissionAsync( Int64 submissionNumber, CancellationToken cancellationToken )
		{
			return _courseSession.LegacyReOpenSubmissionAsync( submissionNumber, cancellationToken );
		}

		public Task<List<SubmittedDocumentInfo>> ListSubmitDocumentsAsync( Int64 submissionNumber, CancellationToken cancellationToken )
		{
			return _courseSession.ListSubmitDocumentsAsync( submissionNumber, cancellationToken );
		}

		public Task<SubmissionDetails> GetSubmissionDetailsAsync( Int64 submissionNumber, CancellationToken cancellationToken )
		{
			return _courseSession.GetSubmissionDetailsAsync( submissionNumber, cancellationToken );
		}

		public async Task ReplyDocumentAsync( Int64 documentId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress )
		{
			await _courseSession.ReplyDocumentAsync( documentId, cancellationToken, progress );
		}

		/// <summary>
		/// The await only unwraps and passes on the course session's result; no note state is
		/// involved.
		/// </summary>
		public async Task<Timeline2> ListTimelineEntriesAsync( Int64? queryId, Boolean? queryAfter, CancellationToken cancellationToken )
		{
			return await _courseSession.ListTimelineEntriesAsync( queryId, queryAfter, cancellationToken );
		}

		public async Task<Int32?> TryCountUnreadTimelineEntriesAsync( CancellationToken cancellationToken )
		{
			return await _courseSession.TryCountUnreadTimelineEntriesAsync( cancellationToken );
		}

		/// <summary>
		/// Forwarded like the other events: the subscription lives on the course session.
		/// </summary>
		public event EventHandler<SubmitNotifiedEventArgs> SubmitNotified
		{
			add { _courseSession.SubmitNotified += value; }
			remove { _courseSession.SubmitNotified -= value; }
		}

		public Task<List<UserStatusInfo>> ListUserStatusAsync( Boolean withoutMe, CancellationToken cancellationToken )
		{
			return _courseSession.ListUserStatusAsync( withoutMe, cancellationToken );
		}

		public Task LockScreenAsync( CancellationToken cancellationToken )
		{
			return _courseSession.LockScreenAsync( cancellationToken );
		}

		public Task UnlockScreenAsync( CancellationToken cancellationToken )
		{
			return _courseSession.UnlockScreenAsync( cancellationToken );
		}

		public Task SetEnableTunnelAsync( Boolean isEnabled, CancellationToken cancellationToken )
		{
			return _courseSession.SetEnableTunnelAsync( isEnabled, cancellationToken );
		}

		public Task<Boolean> RequestUnlockScreenAsync( CancellationToken cancellationToken )
		{
			return _courseSession.RequestUnlockScreenAsync( cancellationToken );
		}

		/// <summary>
		/// The material-box folder and file operations below all forward by id list or folder, with
		/// the caller's token.
		/// </summary>
		public Task<MaterialBoxRoot> GetMaterialBoxRootAsync( CancellationToken cancellationToken )
		{
			return _courseSession.GetMaterialBoxRootAsync( cancellationToken );
		}

		public Task<MaterialBoxContents> TryGetMaterialBoxContentsAsync( MaterialBoxFolder folder, CancellationToken cancellationToken )
		{
			return _courseSession.TryGetMaterialBoxContentsAsync( folder, cancellationToken );
		}

		public Task<MaterialBoxFolder> AddMaterialBoxFolderAsync( MaterialBoxFolder toFolder, String name, CancellationToken cancellationToken )
		{
			return _courseSession.AddMaterialBoxFolderAsync( toFolder, name, cancellationToken );
		}

		public Task RenameMaterialBoxFolderAsync( Int64 documentGroupId, String name, CancellationToken cancellationToken )
		{
			return _courseSession.RenameMaterialBoxFolderAsync( documentGroupId, name, cancellationToken );
		}

		public Task MoveMaterialBoxFoldersAsync( IEnumerable<Int64> documentGroupIds, String toDocumentGroupToken, CancellationToken cancellationToken )
		{
			return _courseSession.MoveMaterialBoxFoldersAsync( documentGroupIds, toDocumentGroupToken, cancellationToken );
		}

		public Task CopyMaterialBoxFoldersAsync( IEnumerable<Int64> documentGroupIds, String toDocumentGroupToken, CancellationToken cancellationToken )
		{
			return _courseSession.CopyMaterialBoxFoldersAsync( documentGroupIds, toDocumentGroupToken, cancellationToken );
		}

		public Task DeleteMaterialBoxFoldersAsync( IEnumerable<Int64> documentGroupIds, CancellationToken cancellationToken )
		{
			return _courseSession.DeleteMaterialBoxFoldersAsync( documentGroupIds, cancellationToken );
		}

		public Task RenameMaterialBoxFileAsync( Int64 documentId, String name, CancellationToken cancellationToken )
		{
			return _courseSession.RenameMaterialBoxFileAsync( documentId, name, cancellationToken );
		}

		public Task MoveMaterialBoxFilesAsync( IEnumerable<Int64> documentIds, String toDocumentGroupToken, CancellationToken cancellationToken )
		{
			return _courseSession.MoveMaterialBoxFilesAsync( documentIds, toDocumentGroupToken, cancellationToken );
		}

		public Task CopyMaterialBoxFilesAsync( IEnumerable<Int64> documentIds, String toDocumentGroupToken, CancellationToken cancellationToken )
		{
			return _courseSession.CopyMaterialBoxFilesAsync( documentIds, toDocumentGroupToken, cancellationToken );
		}

		public Task DeleteMaterialBoxFilesAsync( IEnumerable<Int64> documentIds, CancellationToken cancellationToken )
		{
			return _courseSession.DeleteMaterialBoxFilesAsync( documentIds, cancellationToken );
		}

		public void UploadCardsToMaterialBox( String name, IEnumerable<ICard> cards, MaterialBoxFolder folder )
		{
			_courseSession.UploadCardsToMaterialBox( name, cards, folder );
		}

		public Task<Int32?> TryCountUnreadSharedFilesAsync( CancellationToken cancellationToken )
		{
			return _courseSession.TryCountUnreadSharedFilesAsync( cancellationToken );
		}

		public Task<Int32?> TryCountUnreadDistributedFilesAsync( CancellationToken cancellationToken )
		{
			return _courseSession.TryCountUnreadDistributedFilesAsync( cancellationToken );
		}

		public Task<Int32?> TryCountRecentlySubmittedFilesAsync( CancellationToken cancellationToken )
		{
			return _courseSession.TryCountRecentlySubmittedFilesAsync( cancellationToken );
		}

		public async Task ClearUnreadSharedFilesCountAsync( CancellationToken cancellationToken )
		{
			await _courseSession.ClearUnreadSharedFilesCountAsync( cancellationToken );
		}

		public async Task ClearUnreadDistributedFilesCountAsync( CancellationToken cancellationToken )
		{
			await _courseSession.ClearUnreadDistributedFilesCountAsync( cancellationToken );
		}

		public Task MarkDocumentAsReadAsync( Int64 documentId, CancellationToken cancellationToken )
		{
			return _courseSession.MarkDocumentAsReadAsync( documentId, cancellationToken );
		}

		public void ResetLastCheckSubmittedFiles()
		{
			_courseSession.ResetLastCheckSubmittedFiles();
		}

		/// <summary>
		/// Passes the remote id, extension and frame count through as given.
		/// </summary>
		public Task<Document> PrepareDocumentAsync( Int64 remoteId, String extension, Int32 frameCount, CancellationToken cancellationToken )
		{
			return _courseSession.PrepareDocumentAsync( remoteId, extension, frameCount, cancellationToken );
		}

		public Task DeleteSubmissionAsync( Int64 submissionNumber, CancellationToken cancellationToken )
		{
			return _courseSession.DeleteSubmissionAsync( submissionNumber, cancellationToken );
		}

		/// <summary>
		/// The screen-sharing calls below pass ids and data strings through unchanged.
		/// </summary>
		public Task<String> TryGetCurrentScreenSharingStateAsync( CancellationToken cancellationToken )
		{
			return _courseSession.TryGetCurrentScreenSharingStateAsync( cancellationToken );
		}

		public Task ShareScreenAsync( String data, CancellationToken cancellationToken )
		{
			return _courseSession.ShareScreenAsync( data, cancellationToken );
		}

		public Task UpdateSharedScreenAsync( String screenSharingId, String data, CancellationToken cancellationToken )
		{
			return _courseSession.UpdateSharedScreenAsync( screenSharingId, data, cancellationToken );
		}

		public Task EndScreenSharingAsync( CancellationToken cancellationToken )
		{
			return _courseSession.EndScreenSharingAsync( cancellationToken );
		}

		/// <summary>
		/// Awaits the upload and returns the document id the course session produces.
		/// </summary>
		public async Task<Int64> UploadScreenSharingTemporaryDocumentAsync( IEnumerable<ICard> cards, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress )
		{
			var docId = await _courseSession.UploadScreenSharingTemporaryDocumentAsync( cards, cancellationToken, progress );
			return docId;
		}

		public Task NotifyScreenSharingPreparingAsync( String screenId, CancellationToken cancellationToken )
		{
			return _courseSession.NotifyScreenSharingPreparingAsync( screenId, cancellationToken );
		}

		public Task NotifyScreenSharingReadiedAsync( String screenId, CancellationToken cancellationToken )
		{
			return _courseSession.NotifyScreenSharingReadiedAsync( screenId, cancellationToken );
		}

		public Task EnsureNewScreenSharingAsync( String data, CancellationToken cancellationToken )
		{
			return _courseSession.EnsureNewScreenSharingAsync( data, cancellationToken );
		}

		public Task<List<RemoteScreenSharingReadyState>> GetScreenSharingReadiedUsersAsync( String screenSharingId, CancellationToken cancellationToken )
		{
			return _courseSession.GetScreenSharingReadiedUsersAsync( screenSharingId, cancellationToken );
		}

		/// <summary>
		/// Pushes an ink layer for one page through the course session and reports upload progress
		/// to the caller's reporter.
		/// </summary>
		public Task PushDocumentAttachmentLayerAsync( Int64 documentId, Int32 page, DocumentAttachmentLayerType targetLayer, IInkObjectDataSet dataSet, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> uploadProgress )
		{
			return _courseSession.PushDocumentAttachmentLayerAsync( documentId, page, targetLayer, dataSet, cancellationToken, uploadProgress );
		}

		public Task<StorageFile> TryGetDocumentAnnotationThumbnailFileAsync( Document document, ThumbnailSize size, UInt32 frameIndex, Boolean isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress )
		{
			return ( (IDocumentResolver)_courseSession ).TryGetDocumentAnnotationThumbnailFileAsync( document, size, frameIndex, isImmutable, cancellationToken, downloadProgress );
		}

		public Task<StorageFile> TryGetDocumentAnnotationThumbnailFileAsync( SubmittedDocumentInfo document, ThumbnailSize size, UInt32 frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress )
		{
			return ( (IDocumentResolver)_courseSession ).TryGetDocumentAnnotationThumbnailFileAsync( document, size, frameIndex, cancellationToken, downloadProgress );
		}
		#endregion // ICourseSession Members

		#region ICourseUserCacheSession Members

		/// <summary>
		/// Snapshot thumbnail files and layer snapshots come from the course session, while the
		/// annotation snapshot thumbnail and the reserve calls below go to the user context.
		/// </summary>
		public Task<StorageFile> GetDocumentThumbnailSnapshotFileAsync( Document document, Int64 snapshotId, ThumbnailSize size, UInt32 frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress )
		{
			return _courseSession.GetDocumentThumbnailSnapshotFileAsync( document, snapshotId, size, frameIndex, cancellationToken, downloadProgress );
		}

		public Task<IInkObjectDataSet> TryGetDocumentAttachmentLayerSnapshotAsync( Int64 documentId, Int64 snapshotId, Int32 page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress )
		{
			return _courseSession.TryGetDocumentAttachmentLayerSnapshotAsync( documentId, snapshotId, page, layerType, cancellationToken, progress );
		}

		/// <summary>
		/// Served by the user context, not the course session, unlike the snapshot lookups just
		/// above.
		/// </summary>
		public Task<StorageFile> TryGetDocumentAnnotationThumbnailSnapshotFileAsync( Document document, Int64 snapshotId, ThumbnailSize size, UInt32 frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress )
		{
			return _userContext.TryGetDocumentAnnotationThumbnailSnapshotFileAsync( document, snapshotId, size, frameIndex, cancellationToken, downloadProgress );
		}

		/// <summary>
		/// Both reserve calls pass the document id and page to the user context with the caller's
		/// token.
		/// </summary>
		public Task ReserveUpdateDocumentThumbnailAsync( Int64 documentId, Int32 page, CancellationToken cancellationToken )
		{
			return _userContext.ReserveUpdateDocumentThumbnailAsync( documentId, page, cancellationToken );
		}

		public Task ReserveUpdateDocumentAnnotationThumbnailAsync( Int64 documentId, Int32 page, CancellationToken cancellationToken )
		{
			return _userContext.ReserveUpdateDocumentAnnotationThumbnailAsync( documentId, page, cancellationToken );
		}

		/// <summary>
		/// The caller's token is used here and the request goes to the course session. The
		/// extension-only overload uses the session token and goes to the user context.
		/// </summary>
		public Task<TemporaryFile> CreateUserTemporaryFileAsync( String extension, CancellationToken cancellationToken )
		{
			return _courseSession.CreateUserTemporaryFileAsync( extension, cancellationToken );
		}

		#endregion // ICourseUserCacheSession Members

		#region Methods

		/// <summary>
		/// Public members outside the interface regions, forwarded to the course session in the
		/// same way.
		/// </summary>
		public Task<RemoteUserGroupEx> GetUserGroupDetailsAsync( CancellationToken cancellationToken )
		{
			return _courseSession.GetUserGroupDetailsAsync( cancellationToken );
		}

		public Task<Boolean> IsCourseMemberAsync( Int64 userId, CancellationToken cancellationToken )
		{
			return _courseSession.IsCourseMemberAsync( userId, cancellationToken );
		}

		public Task<Boolean> TryUpdateCourseDataAsync( CancellationToken cancellationToken )
		{
			return _courseSession.TryUpdateCourseDataAsync( cancellationToken );
		}

		#endregion // Methods
	}
}
