/*
 * Gives callers one per-user entry point: most members pass straight through to the shared
 * UserContext, and course selection goes to the CourseUserGroupWatcher. The note operations also
 * keep the single open NoteSession and CourseSession in step with the stored data. Renaming the
 * open note refreshes its header, and deleting it closes the session. Opening or copying a note
 * reuses, replaces or creates the course session so that the new NoteSession is always built over
 * a session for the note's own course. The synchronizer can be stopped and restarted around work
 * that needs it idle.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Logic.Interfaces.StoreServices;
using QuataTix.Logic.Interfaces.StoreServices.Cards;
using QuataTix.Logic.Interfaces.StoreServices.Local;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Models.Publishes;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Submissions;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Remote;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;

namespace QuataTix.Logic.Services.Sessions
{
	public sealed partial class UserSession :
		IUserSession
	{
		/// <summary>
		/// Read from the user context on every access rather than cached here, so it reflects
		/// whatever the context currently holds.
		/// </summary>
		public ISignedInUser SignedInUser
		{
			get { return this._userContext.SignedInUser; }
		}

		public ICourseUserGroupWatcher CourseUserGroupWatcher
		{
			get { return this._courseUserGroupWatcher; }
		}

		public bool IsCourseSelected
		{
			get { return this._courseUserGroupWatcher.IsCourseSelected; }
		}

		/// <summary>
		/// Handlers are attached directly to the watcher's event and not stored here, so removal
		/// must pass the same delegate and subscriptions live as long as the watcher.
		/// </summary>
		public event EventHandler IsCourseSelectedChanged
		{
			add { this._courseUserGroupWatcher.IsCourseSelectedChanged += value; }
			remove { this._courseUserGroupWatcher.IsCourseSelectedChanged -= value; }
		}

		/// <summary>
		/// Only the watcher's selected course changes here; the open course and note sessions are
		/// left alone and switch only when a note session is opened, copied or deleted.
		/// </summary>
		public void SelectCourse(LocalCourseView course)
		{
			this._courseUserGroupWatcher.SetCourse(course);
		}

		public void ResetCourse()
		{
			this._courseUserGroupWatcher.ResetCourse();
		}

		/// <summary>
		/// From here through the document and snapshot methods, calls pass straight to the user
		/// context without touching the open note or course session. Their behaviour on empty ids,
		/// cancellation or failure is whatever UserContext does.
		/// </summary>
		public Task<NoteConflictState> GetNoteConflictStateAsync(Guid noteId, CancellationToken cancellationToken)
		{
			return this._userContext.GetNoteConflictStateAsync(noteId, cancellationToken);
		}

		public Task<LocalNoteView> ResolveNoteVersionConflictAsync(Guid noteId, CancellationToken cancellationToken)
		{
			return this._userContext.ResolveNoteVersionConflictAsync(noteId, cancellationToken);
		}

		public Task CopyNotesAsync(IEnumerable<Guid> noteIds, Guid courseId, string suffix, CancellationToken cancellationToken, IProgress<double> progress)
		{
			return this._userContext.CopyNotesAsync(noteIds, courseId, suffix, cancellationToken, progress);
		}

		public Task<TemporaryFile> CreateUserTemporaryFileAsync(string extension, CancellationToken cancellationToken)
		{
			return this._userContext.CreateUserTemporaryFileAsync(extension, cancellationToken);
		}

		public Task<IReadOnlyCollection<LocalCourseGroupView>> ListOwnCoursesAsync(CancellationToken cancellationToken)
		{
			return this._userContext.ListOwnCoursesAsync(cancellationToken);
		}

		public Task<IReadOnlyCollection<LocalCourseGroupView>> ListOtherCoursesAsync(CancellationToken cancellationToken)
		{
			return this._userContext.ListOtherCoursesAsync(cancellationToken);
		}

		/// <summary>
		/// Each List and TryUpdateAndList pair forwards to the same-named UserContext method, so
		/// any difference between the plain and the updating variant lies entirely there.
		/// </summary>
		public Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListOwnCoursesAsync(CancellationToken cancellationToken)
		{
			return this._userContext.TryUpdateAndListOwnCoursesAsync(cancellationToken);
		}

		public Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListOtherCoursesAsync(CancellationToken cancellationToken)
		{
			return this._userContext.TryUpdateAndListOtherCoursesAsync(cancellationToken);
		}

		public Task<IReadOnlyCollection<LocalCourseGroupView>> ListArchiveOwnCoursesAsync(string year, CancellationToken cancellationToken)
		{
			return this._userContext.ListArchiveOwnCoursesAsync(year, cancellationToken);
		}

		public Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListArchiveOwnCoursesAsync(string year, CancellationToken cancellationToken)
		{
			return this._userContext.TryUpdateAndListArchiveOwnCoursesAsync(year, cancellationToken);
		}

		public Task<IReadOnlyCollection<LocalCourseGroupView>> ListArchiveOtherCoursesAsync(string year, CancellationToken cancellationToken)
		{
			return this._userContext.ListArchiveOtherCoursesAsync(year, cancellationToken);
		}

		public Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListArchiveOtherCoursesAsync(string year, CancellationToken cancellationToken)
		{
			return this._userContext.TryUpdateAndListArchiveOtherCoursesAsync(year, cancellationToken);
		}

		public Task<IReadOnlyCollection<string>> ListArchiveYearsAsync(CancellationToken cancellationToken)
		{
			return this._userContext.ListArchiveYearsAsync(cancellationToken);
		}

		public Task<IReadOnlyCollection<string>> TryUpdateAndListArchiveYearsAsync(CancellationToken cancellationToken)
		{
			return this._userContext.TryUpdateAndListArchiveYearsAsync(cancellationToken);
		}

		public Task<LocalCourseNotesView> ListCourseNotesAsync(Guid courseId, CancellationToken cancellationToken)
		{
			return this._userContext.ListCourseNotesAsync(courseId, cancellationToken);
		}

		public Task<LocalCourseNotesView> TryUpdateAndListCourseNotesAsync(Guid courseId, CancellationToken cancellationToken)
		{
			return this._userContext.TryUpdateAndListCourseNotesAsync(courseId, cancellationToken);
		}

		/// <summary>
		/// The rename goes through the context first; only after it succeeds is the open session
		/// checked. A failing rename therefore leaves the session header untouched. The returned
		/// entity is the rename result, not the reloaded view.
		/// </summary>
		public async Task<LocalNote> RenameNoteAsync(Guid noteId, string newName, CancellationToken cancellationToken)
		{
			var note = await this._userContext.RenameNoteAsync(noteId, newName, cancellationToken);

			// The null check covers the state where no note is open; only a session on exactly
			// this LocalNoteId is refreshed.
			if (null != this._noteSession && this._noteSession.Header.LocalNoteId == noteId)
			{
				// The view is fetched after the rename so the replaced header carries the new
				// data; headers of other notes are never reloaded here.
				var view = await this._userContext.GetNoteViewAsync(noteId, cancellationToken);
				this._noteSession.ReplaceHeader(view);
			}

			return note;
		}

		/// <summary>
		/// The note is deleted before any session is touched, so if deletion throws, the open
		/// sessions stay as they were. Deleting a note that is not open affects no session.
		/// </summary>
		public async Task DeleteNoteAsync(Guid noteId, CancellationToken cancellationToken)
		{
			await this._userContext.DeleteNoteAsync(noteId, cancellationToken);

			if (null != this._noteSession && this._noteSession.Header.LocalNoteId == noteId)
			{
				// The deleted note's session is disposed and cleared first, so nothing keeps
				// working on a note that no longer exists.
				this.CloseNoteSession();
				// For example, a course session whose Course has LocalCourseId Guid.Empty and
				// RemoteCourseId 0 is kept as it is. A session with either id set is disposed and
				// replaced by one over CreateFreeCourseView, the same kind the constructor starts
				// with. If _courseSession is null, nothing is created.
				if (null != this._courseSession && (this._courseSession.Course.LocalCourseId != Guid.Empty || 0 != this._courseSession.Course.RemoteCourseId))
				{
					// Awaiting the close first means the old course session is fully disposed
					// before its replacement is constructed, and the field briefly holds null
					// between the two steps.
					await this.CloseCourseSessionAsync();
					this._courseSession = new CourseSession(
						this._resourceLoader,
						this._eventAggregator,
						this._windowActivityMonitor,
						this._networkStatusMonitor,
						this._notificationAcceralator,
						this._userContext,
						LocalDatabaseQueryExtension.CreateFreeCourseView());
				}
			}
		}

		/// <summary>
		/// When the note is open, the in-memory header is returned without a query, so the answer
		/// matches what the session shows, including a header swapped in by RenameNoteAsync.
		/// Task.FromResult hands back an already completed task.
		/// </summary>
		public Task<LocalCourseNoteView> GetCourseNoteAsync(Guid noteId, CancellationToken cancellationToken)
		{
			if (null != this._noteSession && this._noteSession.Header.LocalNoteId == noteId)
				return Task.FromResult(this._noteSession.Header);

			return this._userContext.GetCourseNoteViewAsync(noteId, cancellationToken);
		}

		/// <summary>
		/// Only creates the note; no note or course session is opened, so callers open it
		/// afterwards through GetNoteSessionAsync.
		/// </summary>
		public async Task<Guid> CreateNoteAsync(Guid courseId, string title, CancellationToken cancellationToken)
		{
			var noteId = await this._userContext.CreateNoteAsync(courseId, title, cancellationToken);
			return noteId;
		}

		public async Task EnsureNoteFileAsync(Guid noteId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			await this._userContext.EnsureNoteFileAsync(noteId, cancellationToken, downloadProgress);
		}

		/// <summary>
		/// Reuse, example: note A is open and the context reports no newer version, so the same
		/// session object comes back with no further loading. Requesting note B in A's course
		/// closes A and keeps the course session. Requesting B in another course closes A, disposes
		/// the course session and opens a new one for B's course. The new NoteSession is then built
		/// with freshly loaded ink data.
		/// </summary>
		public async Task<INoteSession> GetNoteSessionAsync(Guid noteId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			if (null != this._noteSession)
			{
				if (this._noteSession.Header.LocalNoteId == noteId)
				{
					// The newer-version check runs on every reuse, so asking again for the open
					// note may still discard it and reload it.
					var newerVersion = await this._userContext.IsNewerNoteAvailableAsync(noteId, cancellationToken);

					if (!newerVersion)
						return this._noteSession;
				}

				// Reached for a different note or when a newer version exists. The old session is
				// closed before any loading, so if a later step throws, no note session stays
				// open.
				this.CloseNoteSession();
			}

			var header = await this._userContext.GetCourseNoteViewAsync(noteId, cancellationToken);

			// A null course session is replaced by one for the header's course instead of being
			// used as it is.
			if (null == this._courseSession)
			{
				this._courseSession = new CourseSession(
					this._resourceLoader,
					this._eventAggregator,
					this._windowActivityMonitor,
					this._networkStatusMonitor,
					this._notificationAcceralator,
					this._userContext,
					header.CourseView);
			}
			else if (this._courseSession.Course.LocalCourseId != header.LocalCourseId)
			{
				// Only LocalCourseId is compared; a session already on the header's course is
				// kept, so its state survives switching between notes of one course.
				await this.CloseCourseSessionAsync();
				this._courseSession = new CourseSession(
					this._resourceLoader,
					this._eventAggregator,
					this._windowActivityMonitor,
					this._networkStatusMonitor,
					this._notificationAcceralator,
					this._userContext,
					header.CourseView);
			}

			// The course session is already switched when the ink data loads. If this load throws
			// or is cancelled, the new course session remains while _noteSession stays null.
			var inkDataSet = await this._userContext.GetNoteDataAsync(noteId, cancellationToken, downloadProgress);

			// The note session is handed the current course session, which is why the course
			// session must match the header's course before this point.
			this._noteSession = new NoteSession(this._userContext, this._courseSession, header.NoteView, inkDataSet);
			return this._noteSession;
		}

		/// <summary>
		/// Any open note session is closed unconditionally, even one on a different note. The
		/// context then copies the note and returns a view of the resulting note, and the rest
		/// mirrors GetNoteSessionAsync: the course session is created, replaced or kept by
		/// LocalCourseId before the ink data loads.
		/// </summary>
		public async Task<INoteSession> CopyIncompatibleNoteAsync(Guid noteId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			this.CloseNoteSession();
			var courseNoteView = await this._userContext.CopyIncompatibleNoteFileAsync(noteId, cancellationToken, downloadProgress);

			if (null == this._courseSession)
			{
				this._courseSession = new CourseSession(
					this._resourceLoader,
					this._eventAggregator,
					this._windowActivityMonitor,
					this._networkStatusMonitor,
					this._notificationAcceralator,
					this._userContext,
					courseNoteView.CourseView);
			}
			else if (this._courseSession.Course.LocalCourseId != courseNoteView.LocalCourseId)
			{
				await this.CloseCourseSessionAsync();
				this._courseSession = new CourseSession(
					this._resourceLoader,
					this._eventAggregator,
					this._windowActivityMonitor,
					this._networkStatusMonitor,
					this._notificationAcceralator,
					this._userContext,
					courseNoteView.CourseView);
			}

			// Data is read for the LocalNoteId the copy returned, not for the noteId passed in, so
			// the opened session describes the note the context produced.
			var inkDataSet = await this._userContext.GetNoteDataAsync(courseNoteView.LocalNoteId, cancellationToken, downloadProgress);

			this._noteSession = new NoteSession(this._userContext, this._courseSession, courseNoteView.NoteView, inkDataSet);
			return this._noteSession;
		}


		/// <summary>
		/// The asset, document, layer and thumbnail members below only forward their arguments,
		/// progress reporters included, and leave the open sessions untouched.
		/// </summary>
		public Task<StorageFile> GetAssetFileAsync(QuataTix.Logic.Models.Assets.Asset asset, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			return this._userContext.GetAssetFileAsync(asset, cancellationToken, downloadProgress);
		}

		public Task<StorageFile> GetAssetThumbnailFileAsync(QuataTix.Logic.Models.Assets.Asset asset, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			return this._userContext.GetAssetThumbnailFileAsync(asset, size, frameIndex, cancellationToken, downloadProgress);
		}

		public Task<CardClip> GetDocumentDataAsync(QuataTix.Logic.Models.Documents.Document document, long authorId, QuataTix.Logic.Models.Documents.DocumentAttachment attachment, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			return this._userContext.GetDocumentDataAsync(document, authorId, attachment, cancellationToken, downloadProgress);
		}

		public Task<CardClip> GetDocumentDataAsync(SubmittedDocumentInfo document, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			return this._userContext.GetDocumentDataAsync(document, cancellationToken, downloadProgress);
		}

		public Task<StorageFile> GetDocumentThumbnailFileAsync(QuataTix.Logic.Models.Documents.Document document, ThumbnailSize size, uint frameIndex, bool isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			return this._userContext.GetDocumentThumbnailFileAsync(document, size, frameIndex, isImmutable, cancellationToken, downloadProgress);
		}

		public Task<StorageFile> GetDocumentThumbnailFileAsync(SubmittedDocumentInfo document, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			return this._userContext.GetDocumentThumbnailFileAsync(document, size, frameIndex, cancellationToken, downloadProgress);
		}

		public Task<DravoNiaDX.IInkObjectDataSet> TryGetDocumentAttachmentLayerAsync(long documentId, int page, QuataTix.Logic.Models.Documents.DocumentAttachmentLayerType layerType, long generation, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			return this._userContext.TryGetDocumentAttachmentLayerAsync(documentId, page, layerType, generation, cancellationToken, downloadProgress);
		}

		public Task<DravoNiaDX.IInkObjectDataSet> TryGetFullsetDocumentAttachmentLayerAsync(long documentId, int page, QuataTix.Logic.Models.Documents.DocumentAttachmentLayerType layerType, bool isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			return this._userContext.TryGetFullsetDocumentAttachmentLayerAsync(documentId, page, layerType, isImmutable, cancellationToken, downloadProgress);
		}

		public Task PushDocumentAttachmentLayerAsync(long documentId, int page, QuataTix.Logic.Models.Documents.DocumentAttachmentLayerType targetLayer, DravoNiaDX.IInkObjectDataSet dataSet, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> uploadProgress)
		{
			return this._userContext.PushDocumentAttachmentLayerAsync(documentId, page, targetLayer, dataSet, cancellationToken, uploadProgress);
		}

		public Task<StorageFile> TryGetDocumentAnnotationThumbnailFileAsync(QuataTix.Logic.Models.Documents.Document document, ThumbnailSize size, uint frameIndex, bool isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			return this._userContext.TryGetDocumentAnnotationThumbnailFileAsync(document, size, frameIndex, isImmutable, cancellationToken, downloadProgress);
		}

		public Task<StorageFile> TryGetDocumentAnnotationThumbnailFileAsync(SubmittedDocumentInfo document, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			return this._userContext.TryGetDocumentAnnotationThumbnailFileAsync(document, size, frameIndex, cancellationToken, downloadProgress);
		}

		public Task<StorageFile> GetDocumentThumbnailSnapshotFileAsync(QuataTix.Logic.Models.Documents.Document document, long snapshotId, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			return this._userContext.GetDocumentThumbnailSnapshotFileAsync(document, snapshotId, size, frameIndex, cancellationToken, downloadProgress);
		}

		public Task<DravoNiaDX.IInkObjectDataSet> TryGetDocumentAttachmentLayerSnapshotAsync(long documentId, long snapshotId, int page, QuataTix.Logic.Models.Documents.DocumentAttachmentLayerType layerType, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
		{
			return this._userContext.TryGetDocumentAttachmentLayerSnapshotAsync(documentId, snapshotId, page, layerType, cancellationToken, progress);
		}

		public Task<StorageFile> TryGetDocumentAnnotationThumbnailSnapshotFileAsync(QuataTix.Logic.Models.Documents.Document document, long snapshotId, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			return this._userContext.TryGetDocumentAnnotationThumbnailSnapshotFileAsync(document, snapshotId, size, frameIndex, cancellationToken, downloadProgress);
		}

		public Task ReserveUpdateDocumentThumbnailAsync(long documentId, int page, CancellationToken cancellationToken)
		{
			return this._userContext.ReserveUpdateDocumentThumbnailAsync(documentId, page, cancellationToken);
		}

		public Task ReserveUpdateDocumentAnnotationThumbnailAsync(long documentId, int page, CancellationToken cancellationToken)
		{
			return this._userContext.ReserveUpdateDocumentAnnotationThumbnailAsync(documentId, page, cancellationToken);
		}

		public Task<CardClip> GetDocumentDataAsync(long documentRemoteId, long authorId, QuataTix.Logic.Models.Documents.DocumentAttachment attachment, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
		{
			return this._userContext.GetDocumentDataAsync(documentRemoteId, authorId, attachment, cancellationToken, downloadProgress);
		}

		/// <summary>
		/// Awaits the synchronizer's stop, so callers can rely on it having stopped once the task
		/// completes. ResumeSynchronizer restarts it with the same Run call the constructor makes.
		/// </summary>
		public async Task SuspendSynchronizerAsync()
		{
			await this._synchronizer.StopAsync();
		}

		public void ResumeSynchronizer()
		{
			// Run is called synchronously and nothing here records whether the synchronizer is
			// stopped, so pairing it with SuspendSynchronizerAsync is left to the caller.
			this._synchronizer.Run();
		}


		/// <summary>
		/// The boolean result and the per-note progress messages come unchanged from the context.
		/// </summary>
		public async Task<bool> UploadAllDirtyNotesAsync(CancellationToken cancellationToken, IProgress<ProgressMessage> noteUploadProgress)
		{
			return await this._userContext.UploadAllDirtyNotesAsync(cancellationToken, noteUploadProgress);
		}

		public async Task<List<LocalNote>> ListVersionConflictNotesAsync(CancellationToken cancellationToken)
		{
			return await this._userContext.ListVersionConflictNotesAsync(cancellationToken);
		}

		#region UserGroup
		/// <summary>
		/// UserGroupのリストを取得する
		/// </summary>
		public async Task<List<RemoteUserGroup>> ListUserGroupAsync(CancellationToken cancellationToken)
		{
			return await _userContext.ListUserGroupAsync(cancellationToken);
		}

		/// <summary>
		/// UserGroupに属するSubjectのリストを取得する。
		/// </summary>
		public async Task<List<LocalSubject>> ListNotOwnSubjectsByUserGroupAsync(RemoteUserGroup userGroup, CancellationToken cancellationToken)
		{
			return await _userContext.ListNotOwnSubjectsByUserGroupAsync(userGroup, cancellationToken);
		}

		/// <summary>
		/// 自分が作成したSubjectに同じSubject名が存在していないか
		/// </summary>
		public async Task ThrowIfExistSameNameOwnSubjectAsync(RemoteUserGroup userGroup, string subjectName, CancellationToken cancellationToken)
		{
			await _userContext.ThrowIfExistSameNameOwnSubjectAsync(userGroup, subjectName, cancellationToken);
		}

		/// <summary>
		/// UserGroupを作成する
		/// </summary>
		public async Task<RemoteUserGroupEx> CreateUserGroupAsync(string name, CancellationToken cancellationToken)
		{
			return await _userContext.CreateUserGroupAsync(name, cancellationToken);
		}

		/// <summary>
		/// Subjectに入る
		/// </summary>
		public async Task<LocalCourseView> JoinSubjectAsync(RemoteSubject subject, RemoteUserGroup userGroup, CancellationToken cancellationToken)
		{
			return await this._userContext.JoinSubjectAsync(subject, userGroup, cancellationToken);
		}

		/// <summary>
		/// Subjectを作成してその中にCourseを作成する
		/// </summary>
		public async Task<LocalCourseView> CreateSubjectAndCourseAsync(string subjectName, RemoteUserGroup userGroup, CancellationToken cancellationToken)
		{
			return await _userContext.CreateSubjectAndCourseAsync(subjectName, userGroup, cancellationToken);

		}

		/// <summary>
		/// Subjectに対するCourseを作成する
		/// </summary>
		public async Task<LocalCourseView> CreateCourseAsync(RemoteSubject subject, RemoteUserGroup userGroup, CancellationToken cancellationToken)
		{
			return await _userContext.CreateCourseAsync(subject, userGroup, cancellationToken);
		}

		/// <summary>
		/// Courseを削除する。
		/// </summary>
		public async Task DeleteCourseAsync(long courseId, CancellationToken cancellationToken)
		{
			// Like the other group and subject operations, this leaves the open course and note
			// sessions as they are, even if they belong to the deleted course.
			await this._userContext.DeleteCourseAsync(courseId, cancellationToken);
		}

		/// <summary>
		/// 入力補助用Subject名のリストを取得
		/// </summary>
		public async Task<List<string>> ListSubjectSuggestionNamesAsync(long userGroupId, CancellationToken cancellationToken)
		{
			return await _userContext.ListSubjectSuggestionNamesAsycn(userGroupId, cancellationToken);
		}

		/// <summary>
		/// グループコードからグループを取得する
		/// </summary>
		public async Task<RemoteUserGroup> GetUserGroupByCodeAsync(string groupCode, CancellationToken cancellationToken)
		{
			return await _userContext.GetUserGroupByCodeAsync(groupCode, cancellationToken);
		}

		/// <summary>
		/// グループに加入する
		/// </summary>
		public async Task JoinUserGroupAsync(long groupId, CancellationToken cancellationToken)
		{
			await _userContext.JoinUserGroupAsync(groupId, cancellationToken);
		}

		/// <summary>
		/// グループを脱退する
		/// </summary>
		public async Task DeleteUserGroupAsync(long userGroupId, CancellationToken cancellationToken)
		{
			await this._userContext.DeleteUserGroupAsync(userGroupId, cancellationToken);
		}

		/// <summary>
		/// UserGroupに属している人数取得
		/// </summary>
		/// <returns>UserGroupに属しているUserの数。自分を含む。</returns>
		public async Task<int> CountUsersInGroupAsync(long userGroupId, CancellationToken cancellationToken)
		{
			return await this._userContext.CountUsersInGroupAsync(userGroupId, cancellationToken);
		}

		/// <summary>
		/// Subjectを脱退する
		/// </summary>
		public async Task LeaveSubjectAsync(long subjectId, CancellationToken cancellationToken)
		{
			// Leaving a subject does not close or replace the open course or note session.
			await this._userContext.LeaveSubjectAsync(subjectId, cancellationToken);
		}
		/// <summary>
		/// ユーザーがSubjectから離れてしまっているのでSubjectに属しているユーザーのグループのリストを取得する。
		/// </summary>
		public async Task<List<LocalUserGroup>> ListUserGroupsBySubjectAsync(long subjectId, CancellationToken cancellationToken)
		{
			return await _userContext.ListUserGroupsBySubjectAsync(subjectId, cancellationToken);
		}

		/// <summary>
		/// Subject作成時に、指定されたUserGroupに同じ名前のSubjectがあるか確認
		/// </summary>
		public async Task<RemoteSameNameSubjects> GetSameNameSubjectsAsync(long targetUserGroupId, string subjectName, CancellationToken cancellationToken)
		{
			return await _userContext.GetSameNameSubjectsAsync(targetUserGroupId, subjectName, cancellationToken);
		}
		#endregion
	}
}
