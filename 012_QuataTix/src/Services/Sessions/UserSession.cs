/*
 * Acts as the per-user facade over a UserContext that it builds from the injected services and
 * shares with a course-selection watcher, a remote synchronizer, and the course and note sessions
 * it opens. The constructor starts the synchronizer and opens a course session on a free course
 * view. Most members hand their arguments to the context unchanged. The members with their own
 * logic keep at most one open note session and one course session. When a note from another course
 * opens, the course session is swapped. The note session is refreshed or closed when its note is
 * renamed or deleted. DisposeAsync tears things down from the note session outward to the context.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Assets;
using QuataTix.Models.Cards;
using QuataTix.Models.Documents;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Publishes;
using QuataTix.Models.Remote;
using QuataTix.Models.Submissions;
using QuataTix.Repositories;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using QuataTix.Strings;
using Prism.Events;
using Prism.Windows.AppModel;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;

namespace QuataTix.Services.Sessions
{
    /// <summary>
    /// Holds no locks: the session fields are read and replaced across awaits, so the swapping
    /// logic below assumes calls on one instance do not overlap.
    /// </summary>
    public sealed class UserSession :IUserSession
    {
        /// <summary>
        /// Set once by DisposeAsync so that repeated calls do nothing. The other members do not
        /// check it.
        /// </summary>
        private bool _isDisposed;
        /// <summary>
        /// This and the next four services are kept only so that replacement CourseSession
        /// instances can be built with the same dependencies the constructor used.
        /// </summary>
        private readonly IResourceLoader _resourceLoader;
        private readonly IEventAggregator _eventAggregator;
        private readonly IWindowActivityMonitor _windowActivityMonitor;
        private readonly INetworkStatusMonitor _networkStatusMonitor;
        private readonly INotificationAcceralator _notificationAcceralator;
        /// <summary>
        /// Shared by every component this class creates. It is disposed last, after everything that
        /// holds it.
        /// </summary>
        private readonly UserContext _userContext;
        private readonly UserRemoteSynchronizer _synchronizer;
        private readonly CourseUserGroupWatcher _courseUserGroupWatcher;
        /// <summary>
        /// Starts as a session on the free course view and is null only between a close and its
        /// replacement. It is replaced when a note from a different course, or a different
        /// self-study state, is opened.
        /// </summary>
        private CourseSession _courseSession;
        /// <summary>
        /// Null until the first note is opened. It is cleared when that note is deleted, replaced,
        /// or the session is disposed. Only one note session exists at a time.
        /// </summary>
        private NoteSession _noteSession;

        public UserSession(
            IResourceLoader resourceLoader,
            IEventAggregator eventAggregator,
            IExceptionHandlingService exceptionHandlingService,
            IWindowActivityMonitor windowActivityMonitor,
            INetworkStatusMonitor networkStatusMonitor,
            INotificationAcceralator notificationAcceralator,
            IRemoteClientService remoteClientService,
            ILocalDatabaseService localDatabaseService,
            IUserSessionActivityRepository userSessionActivityRepository,
            ISignedInUserCore signedInUser)
        {
            _resourceLoader = resourceLoader;
            _eventAggregator = eventAggregator;
            _windowActivityMonitor = windowActivityMonitor;
            _networkStatusMonitor = networkStatusMonitor;
            _notificationAcceralator = notificationAcceralator;

            // Built first because the watcher, the course session and the synchronizer all take it
            // as a dependency.
            _userContext = new UserContext(
                resourceLoader, eventAggregator, exceptionHandlingService,
                networkStatusMonitor, notificationAcceralator, remoteClientService,
                localDatabaseService, userSessionActivityRepository, signedInUser);
            _courseUserGroupWatcher = new CourseUserGroupWatcher(resourceLoader, _userContext);
            // The starting course session is not self-study (false) and uses a free course view
            // rather than a real course. DeleteNoteAsync rebuilds this same state.
            _courseSession = new CourseSession(
                _resourceLoader, _eventAggregator, _windowActivityMonitor, _networkStatusMonitor,
                notificationAcceralator, _userContext, LocalDatabaseQueryExtension.CreateFreeCourseView(),
                false);
            // Started right away, so remote synchronization begins as soon as the session exists.
            // SuspendSynchronizerAsync and ResumeSynchronizer stop and restart it later.
            _synchronizer = new UserRemoteSynchronizer(_userContext);
            _synchronizer.Run();
        }

        public async Task DisposeAsync()
        {
            // A second call finds the flag set and returns at once, so nothing is disposed twice.
            if (_isDisposed) return;

            // Set before any await, so a call that arrives while teardown is still running also
            // returns early.
            _isDisposed = true;

            // The note session was built around the current course session, so it is closed before
            // that course session is disposed.
            CloseNoteSession();

            await CloseCourseSessionAsync();

            _courseUserGroupWatcher.ResetCourse();

            // Awaited before the context is disposed, because the synchronizer was built on that
            // context.
            await _synchronizer.DisposeAsync();

            await _userContext.DisposeAsync();
        }

        private void CloseNoteSession()
        {
            // The null check makes this safe to call whether or not a note is open. Nulling the
            // field makes later header comparisons treat the note as closed.
            if (_noteSession != null)
            {
                _noteSession.Dispose();
                _noteSession = null;
            }
        }

        private async Task CloseCourseSessionAsync()
        {
            // Like CloseNoteSession, repeated calls do nothing. The field is nulled only after
            // disposal completes.
            if (_courseSession != null)
            {
                await _courseSession.DisposeAsync();
                _courseSession = null;
            }
        }

        // IUserSession

        public ISignedInUser SignedInUser
        {
            get { return _userContext.SignedInUser; }
        }

        public ICourseUserGroupWatcher CourseUserGroupWatcher
        {
            get { return _courseUserGroupWatcher; }
        }

        public Boolean IsCourseSelected
        {
            get { return _courseUserGroupWatcher.IsCourseSelected; }
        }

        /// <summary>
        /// Handlers are attached to and removed from the watcher's own event, so this class never
        /// raises it. The sender a handler sees is whatever the watcher passes.
        /// </summary>
        public event EventHandler IsCourseSelectedChanged
        {
            add { _courseUserGroupWatcher.IsCourseSelectedChanged += value; }
            remove { _courseUserGroupWatcher.IsCourseSelectedChanged -= value; }
        }

        /// <summary>
        /// Only changes the watcher's selection. The open course and note sessions are left as they
        /// are.
        /// </summary>
        public void SelectCourse(LocalCourseView course)
        {
            _courseUserGroupWatcher.SetCourse(course);
        }

        public void ResetCourse()
        {
            _courseUserGroupWatcher.ResetCourse();
        }

        /// <summary>
        /// From here through TryUpdateAndListCourseNotesAsync, each member passes its arguments to
        /// the user context and returns that task. Nothing is cached in this class.
        /// </summary>
        public Task<NoteConflictState> GetNoteConflictStateAsync(Guid noteId, CancellationToken cancellationToken)
        {
            return _userContext.GetNoteConflictStateAsync(noteId, cancellationToken);
        }

        public Task<LocalNoteView> ResolveNoteVersionConflictAsync(Guid noteId, CancellationToken cancellationToken)
        {
            return _userContext.ResolveNoteVersionConflictAsync(noteId, cancellationToken);
        }

        public Task CopyNotesAsync(IEnumerable<Guid> noteIds, Guid courseId, String suffix, CancellationToken cancellationToken, IProgress<Double> progress)
        {
            return _userContext.CopyNotesAsync(noteIds, courseId, suffix, cancellationToken, progress);
        }

        public Task<TemporaryFile> CreateUserTemporaryFileAsync(String extension, CancellationToken cancellationToken)
        {
            return _userContext.CreateUserTemporaryFileAsync(extension, cancellationToken);
        }

        public Task<IReadOnlyCollection<LocalCourseGroupView>> ListOwnCoursesAsync(CancellationToken cancellationToken)
        {
            return _userContext.ListOwnCoursesAsync(cancellationToken);
        }

        public Task<IReadOnlyCollection<LocalCourseGroupView>> ListOtherCoursesAsync(CancellationToken cancellationToken)
        {
            return _userContext.ListOtherCoursesAsync(cancellationToken);
        }

        public Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListOwnCoursesAsync(CancellationToken cancellationToken)
        {
            return _userContext.TryUpdateAndListOwnCoursesAsync(cancellationToken);
        }

        public Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListOtherCoursesAsync(CancellationToken cancellationToken)
        {
            return _userContext.TryUpdateAndListOtherCoursesAsync(cancellationToken);
        }

        public Task<IReadOnlyCollection<LocalCourseGroupView>> ListArchiveOwnCoursesAsync(String year, CancellationToken cancellationToken)
        {
            return _userContext.ListArchiveOwnCoursesAsync(year, cancellationToken);
        }

        public Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListArchiveOwnCoursesAsync(String year, CancellationToken cancellationToken)
        {
            return _userContext.TryUpdateAndListArchiveOwnCoursesAsync(year, cancellationToken);
        }

        public Task<IReadOnlyCollection<LocalCourseGroupView>> ListArchiveOtherCoursesAsync(String year, CancellationToken cancellationToken)
        {
            return _userContext.ListArchiveOtherCoursesAsync(year, cancellationToken);
        }

        public Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListArchiveOtherCoursesAsync(String year, CancellationToken cancellationToken)
        {
            return _userContext.TryUpdateAndListArchiveOtherCoursesAsync(year, cancellationToken);
        }

        public Task<IReadOnlyCollection<String>> ListArchiveYearsAsync(CancellationToken cancellationToken)
        {
            return _userContext.ListArchiveYearsAsync(cancellationToken);
        }

        public Task<IReadOnlyCollection<String>> TryUpdateAndListArchiveYearsAsync(CancellationToken cancellationToken)
        {
            return _userContext.TryUpdateAndListArchiveYearsAsync(cancellationToken);
        }

        public Task<LocalCourseNotesView> ListCourseNotesAsync(Guid courseId, CancellationToken cancellationToken)
        {
            return _userContext.ListCourseNotesAsync(courseId, cancellationToken);
        }

        public Task<LocalCourseNotesView> TryUpdateAndListCourseNotesAsync(Guid courseId, CancellationToken cancellationToken)
        {
            return _userContext.TryUpdateAndListCourseNotesAsync(courseId, cancellationToken);
        }

        /// <summary>
        /// Renames through the context first. Only if the open note session shows that same note is
        /// its header reloaded, so GetCourseNoteAsync, which serves the session's header, returns
        /// the new name. For example, renaming note A while A is open reloads A's view; renaming B
        /// while A is open touches nothing. The returned LocalNote comes from the rename call, not
        /// from the reloaded view.
        /// </summary>
        public async Task<LocalNote> RenameNoteAsync(
            Guid noteId, String newName, CancellationToken cancellationToken)
        {
            var note = await _userContext.RenameNoteAsync(noteId, newName, cancellationToken);

            if (_noteSession != null && _noteSession.Header.LocalNoteId == noteId)
            {
                var local = await _userContext.GetNoteViewAsync(noteId, cancellationToken);
                _noteSession.ReplaceHeader(local);
            }

            return note;
        }

        public async Task DeleteNoteAsync(Guid noteId, CancellationToken cancellationToken)
        {
            // Runs before any session change, so if the delete throws, the open sessions stay as
            // they were.
            await _userContext.DeleteNoteAsync(noteId, cancellationToken);

            // Sessions are touched only when the deleted note is the open one. Deleting any other
            // note leaves both sessions in place.
            if (_noteSession != null && _noteSession.Header.LocalNoteId == noteId)
            {
                CloseNoteSession();

                // After the open note is gone, any existing course session is disposed. It is
                // replaced with one on the free course view, matching the state right after
                // construction. If no course session exists, none is created here.
                if (_courseSession != null)
                {
                    await CloseCourseSessionAsync();
                    _courseSession = new CourseSession(
                        _resourceLoader, _eventAggregator, _windowActivityMonitor, _networkStatusMonitor,
                        _notificationAcceralator, _userContext, LocalDatabaseQueryExtension.CreateFreeCourseView(),
                        false);
                }
            }
        }

        public Task<LocalCourseNoteView> GetCourseNoteAsync(Guid noteId, CancellationToken cancellationToken)
        {
            // When the requested note is the open one, its in-memory header is returned as a
            // completed task without a database read. RenameNoteAsync keeps that header up to
            // date.
            if (_noteSession != null && _noteSession.Header.LocalNoteId == noteId)
            {
                return Task.FromResult(_noteSession.Header);
            }

            return _userContext.GetCourseNoteViewAsync(noteId, cancellationToken);
        }

        /// <summary>
        /// Only creates the note. No note or course session is opened for it.
        /// </summary>
        public async Task<Guid> CreateNoteAsync(Guid courseId, String title, CancellationToken cancellationToken)
        {
            var noteId = await _userContext.CreateNoteAsync(courseId, title, cancellationToken);
            
            return noteId;
        }

        public async Task EnsureNoteFileAsync(Guid noteId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            await _userContext.EnsureNoteFileAsync(noteId, cancellationToken, downloadProgress);
        }

        /// <summary>
        /// Returns the existing note session when it is for the same note and the context reports
        /// no newer version. In that case no header, course check or data load happens. In every
        /// other case the old note session is closed before anything is fetched, so if a later step
        /// throws, no note session remains open.
        /// </summary>
        public async Task<INoteSession> GetNoteSessionAsync(
            Guid noteId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // has same note?
            if (_noteSession != null)
            {
                // yes
                if (_noteSession.Header.LocalNoteId == noteId)
                {
                    // has new note?
                    if (await _userContext.IsNewerNoteAvailableAsync(noteId, cancellationToken))
                    {
                        // close old note session.
                        CloseNoteSession();
                    }
                    else
                    {
                        return _noteSession;
                    }
                }
                else
                {
                    // close old note session.
                    CloseNoteSession();
                }
            }
            
            // The header supplies both the course identity used below and the NoteView that the
            // new note session is built from.
            var header = await _userContext.GetCourseNoteViewAsync(noteId, cancellationToken);
            
            // has same course?
            var isSelfStudy = header.RemoteCourseId == 0;

            if (_courseSession == null)
            {
                // no
                _courseSession = new CourseSession(_resourceLoader, _eventAggregator, _windowActivityMonitor, _networkStatusMonitor, _notificationAcceralator, _userContext, header.CourseView, isSelfStudy);
            }
            else
            {
                // The course session is reused only when both the self-study flag and the remote
                // course id match. For example, an open session for course 42 with IsSelfStudy
                // false is kept for a header with RemoteCourseId 42. A header with RemoteCourseId
                // 0 gives isSelfStudy true, so the flags differ and the session is replaced.
                if (_courseSession.IsSelfStudy == isSelfStudy && _courseSession.Course.RemoteCourseId == header.RemoteCourseId)
                {
                    // yes
                }
                else
                {
                    // no
                    await CloseCourseSessionAsync();
                    // The old course session is fully disposed before its replacement is created,
                    // so two course sessions never exist at once.
                    _courseSession = new CourseSession(_resourceLoader, _eventAggregator, _windowActivityMonitor, _networkStatusMonitor, _notificationAcceralator, _userContext, header.CourseView, isSelfStudy);
                }
            }

            // Loaded after the course session is settled. If this throws, the course session has
            // already been switched while no note session is stored.
            var data = await _userContext.GetNoteDataAsync(noteId, cancellationToken, downloadProgress);
            // The new note session shares the current course session. That is why closing the
            // course session elsewhere is preceded by closing the note session.
            var noteSession = new NoteSession(_userContext, _courseSession, header.NoteView, data);

            // Stored only after construction succeeds, so a failed open leaves the field null from
            // the earlier close.
            _noteSession = noteSession; 
            
            return noteSession;
        }

        public async Task<INoteSession> CopyIncompatibleNoteAsync(Guid noteId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // The open note session is closed unconditionally, even when it belongs to another
            // note, before the copy is attempted.
            CloseNoteSession();
            
            // The returned header describes the note that this call produces, and the course
            // choice and data load below use it.
            var header = await _userContext.CopyIncompatibleNoteFileAsync(noteId, cancellationToken, downloadProgress);

            // has same course?
            var isSelfStudy = header.RemoteCourseId == 0;

            if (_courseSession == null)
            {
                // no
                _courseSession = new CourseSession(_resourceLoader, _eventAggregator, _windowActivityMonitor, _networkStatusMonitor, _notificationAcceralator, _userContext, header.CourseView, isSelfStudy);
            }
            else
            {
                // This uses the same reuse rule as GetNoteSessionAsync: the self-study flag and
                // the remote course id must both match, or the course session is replaced.
                if (_courseSession.IsSelfStudy == isSelfStudy && _courseSession.Course.RemoteCourseId == header.RemoteCourseId)
                {
                    // yes
                }
                else
                {
                    // no
                    await CloseCourseSessionAsync();
                    _courseSession = new CourseSession(_resourceLoader, _eventAggregator, _windowActivityMonitor, _networkStatusMonitor, _notificationAcceralator, _userContext, header.CourseView, isSelfStudy);
                }
            }

            // Data is read by the id in the returned header, not by the noteId argument.
            var data = await _userContext.GetNoteDataAsync(header.LocalNoteId, cancellationToken, downloadProgress);
            var noteSession = new NoteSession(_userContext, _courseSession, header.NoteView, data);
            
            _noteSession = noteSession;

            return noteSession;
        }

        /// <summary>
        /// From here through the snapshot and thumbnail members, each call is handed to the user
        /// context unchanged. The Document and SubmittedDocumentInfo overloads also go to the
        /// matching context overloads.
        /// </summary>
        public Task<StorageFile> GetAssetFileAsync(Asset asset, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            return _userContext.GetAssetFileAsync(asset, cancellationToken, downloadProgress);
        }

        public Task<StorageFile> GetAssetThumbnailFileAsync(Asset asset, ThumbnailSize size, UInt32 frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            return _userContext.GetAssetThumbnailFileAsync(asset, size, frameIndex, cancellationToken, downloadProgress);
        }

        public Task<CardClip> GetDocumentDataAsync(Document document, Int64 authorId, DocumentAttachment attachment, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            return _userContext.GetDocumentDataAsync(document, authorId, attachment, cancellationToken, downloadProgress);
        }

        public Task<CardClip> GetDocumentDataAsync(SubmittedDocumentInfo document, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            return _userContext.GetDocumentDataAsync(document, cancellationToken, downloadProgress);
        }

        public Task<StorageFile> GetDocumentThumbnailFileAsync(Document document, ThumbnailSize size, UInt32 frameIndex, Boolean isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            return _userContext.GetDocumentThumbnailFileAsync(document, size, frameIndex, isImmutable, cancellationToken, downloadProgress);
        }

        public Task<StorageFile> GetDocumentThumbnailFileAsync(SubmittedDocumentInfo document, ThumbnailSize size, UInt32 frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            return _userContext.GetDocumentThumbnailFileAsync(document, size, frameIndex, cancellationToken, downloadProgress);
        }

        public Task<DravoNiaDX.IInkObjectDataSet> TryGetDocumentAttachmentLayerAsync(Int64 documentId, Int32 page, DocumentAttachmentLayerType layerType, Int64 generation, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            return _userContext.TryGetDocumentAttachmentLayerAsync(documentId, page, layerType, generation, cancellationToken, downloadProgress);
        }

        public Task<DravoNiaDX.IInkObjectDataSet> TryGetFullsetDocumentAttachmentLayerAsync(Int64 documentId, Int32 page, DocumentAttachmentLayerType layerType, Boolean isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            return _userContext.TryGetFullsetDocumentAttachmentLayerAsync(documentId, page, layerType, isImmutable, cancellationToken, downloadProgress);
        }

        public Task PushDocumentAttachmentLayerAsync(Int64 documentId, Int32 page, DocumentAttachmentLayerType targetLayer, DravoNiaDX.IInkObjectDataSet dataSet, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> uploadProgress)
        {
            return _userContext.PushDocumentAttachmentLayerAsync(documentId, page, targetLayer, dataSet, cancellationToken, uploadProgress);
        }

        public Task<StorageFile> TryGetDocumentAnnotationThumbnailFileAsync(Document document, ThumbnailSize size, UInt32 frameIndex, Boolean isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            return _userContext.TryGetDocumentAnnotationThumbnailFileAsync(document, size, frameIndex, isImmutable, cancellationToken, downloadProgress);
        }

        public Task<StorageFile> TryGetDocumentAnnotationThumbnailFileAsync(SubmittedDocumentInfo document, ThumbnailSize size, UInt32 frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            return _userContext.TryGetDocumentAnnotationThumbnailFileAsync(document, size, frameIndex, cancellationToken, downloadProgress);
        }

        public Task<StorageFile> GetDocumentThumbnailSnapshotFileAsync(Document document, Int64 snapshotId, ThumbnailSize size, UInt32 frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            return _userContext.GetDocumentThumbnailSnapshotFileAsync(document, snapshotId, size, frameIndex, cancellationToken, downloadProgress);
        }

        public Task<DravoNiaDX.IInkObjectDataSet> TryGetDocumentAttachmentLayerSnapshotAsync(Int64 documentId, Int64 snapshotId, Int32 page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            return _userContext.TryGetDocumentAttachmentLayerSnapshotAsync(documentId, snapshotId, page, layerType, cancellationToken, progress);
        }

        public Task<StorageFile> TryGetDocumentAnnotationThumbnailSnapshotFileAsync(Document document, Int64 snapshotId, ThumbnailSize size, UInt32 frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            return _userContext.TryGetDocumentAnnotationThumbnailSnapshotFileAsync(document, snapshotId, size, frameIndex, cancellationToken, downloadProgress);
        }

        public Task ReserveUpdateDocumentThumbnailAsync(Int64 documentId, Int32 page, CancellationToken cancellationToken)
        {
            return _userContext.ReserveUpdateDocumentThumbnailAsync(documentId, page, cancellationToken);
        }

        public Task ReserveUpdateDocumentAnnotationThumbnailAsync(Int64 documentId, Int32 page, CancellationToken cancellationToken)
        {
            return _userContext.ReserveUpdateDocumentAnnotationThumbnailAsync(documentId, page, cancellationToken);
        }

        public Task<CardClip> GetDocumentDataAsync(Int64 documentRemoteId, Int64 authorId, DocumentAttachment attachment, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            return _userContext.GetDocumentDataAsync(documentRemoteId, authorId, attachment, cancellationToken, downloadProgress);
        }

        /// <summary>
        /// Awaits the synchronizer's stop. ResumeSynchronizer restarts it with the same Run call
        /// the constructor made. Neither checks whether this session has been disposed.
        /// </summary>
        public async Task SuspendSynchronizerAsync()
        {
            await _synchronizer.StopAsync();
        }

        public void ResumeSynchronizer()
        {
            _synchronizer.Run();
        }

        /// <summary>
        /// The Boolean result comes straight from the context. This class does not interpret it,
        /// and the remaining members below likewise await and return the context's results
        /// unchanged.
        /// </summary>
        public async Task<Boolean> UploadAllDirtyNotesAsync(CancellationToken cancellationToken, IProgress<ProgressMessage> noteUploadProgress)
        {
            return await _userContext.UploadAllDirtyNotesAsync(cancellationToken, noteUploadProgress);
        }

        public async Task<List<LocalNote>> ListVersionConflictNotesAsync(CancellationToken cancellationToken)
        {
            return await _userContext.ListVersionConflictNotesAsync(cancellationToken);
        }

        public async Task<List<RemoteUserGroup>> ListUserGroupAsync(CancellationToken cancellationToken)
        {
            return await _userContext.ListUserGroupAsync(cancellationToken);
        }

        public async Task<List<LocalSubject>> ListNotOwnSubjectsByUserGroupAsync(RemoteUserGroup userGroup, CancellationToken cancellationToken)
        {
            return await _userContext.ListNotOwnSubjectsByUserGroupAsync(userGroup, cancellationToken);
        }

        public async Task ThrowIfExistSameNameOwnSubjectAsync(RemoteUserGroup userGroup, String subjectName, CancellationToken cancellationToken)
        {
            await _userContext.ThrowIfExistSameNameOwnSubjectAsync(userGroup, subjectName, cancellationToken);
        }

        /// <summary>
        /// Returns the group exactly as the context created it. It is not added to any session or
        /// watcher state here.
        /// </summary>
        public async Task<RemoteUserGroupEx> CreateUserGroupAsync(String name, CancellationToken cancellationToken)
        {
            var created = await _userContext.CreateUserGroupAsync(name, cancellationToken);
            return created;
        }

        public async Task<LocalCourseView> JoinSubjectAsync(RemoteSubject subject, RemoteUserGroup userGroup, CancellationToken cancellationToken)
        {
            return await _userContext.JoinSubjectAsync(subject, userGroup, cancellationToken);
        }

        public async Task<LocalCourseView> CreateSubjectAndCourseAsync(String subjectName, RemoteUserGroup userGroup, CancellationToken cancellationToken)
        {
            return await _userContext.CreateSubjectAndCourseAsync(subjectName, userGroup, cancellationToken);
        }

        public async Task<LocalCourseView> CreateCourseAsync(RemoteSubject subject, RemoteUserGroup userGroup, CancellationToken cancellationToken)
        {
            return await _userContext.CreateCourseAsync(subject, userGroup, cancellationToken);
        }

        /// <summary>
        /// Deleting a course does not close or replace the open course or note session, even if
        /// either belongs to that course.
        /// </summary>
        public async Task DeleteCourseAsync(Int64 courseId, CancellationToken cancellationToken)
        {
            await _userContext.DeleteCourseAsync(courseId, cancellationToken);
        }

        public async Task<List<String>> ListSubjectSuggestionNamesAsync(Int64 userGroupId, CancellationToken cancellationToken)
        {
            return await _userContext.ListSubjectSuggestionNamesAsycn(userGroupId, cancellationToken);
        }

        public async Task<RemoteUserGroup> GetUserGroupByCodeAsync(String groupCode, CancellationToken cancellationToken)
        {
            return await _userContext.GetUserGroupByCodeAsync(groupCode, cancellationToken);
        }

        public async Task JoinUserGroupAsync(Int64 groupId, CancellationToken cancellationToken)
        {
            await _userContext.JoinUserGroupAsync(groupId, cancellationToken);
        }

        public async Task DeleteUserGroupAsync(Int64 userGroupId, CancellationToken cancellationToken)
        {
            await _userContext.DeleteUserGroupAsync(userGroupId, cancellationToken);
        }

        public async Task<Int32> CountUsersInGroupAsync(Int64 userGroupId, CancellationToken cancellationToken)
        {
            return await _userContext.CountUsersInGroupAsync(userGroupId, cancellationToken);
        }

        /// <summary>
        /// Leaving a subject changes no session state here. Any open sessions for its courses stay
        /// open until another call replaces them.
        /// </summary>
        public async Task LeaveSubjectAsync(Int64 subjectId, CancellationToken cancellationToken)
        {
            await _userContext.LeaveSubjectAsync(subjectId, cancellationToken);
        }

        public async Task<List<LocalUserGroup>> ListUserGroupsBySubjectAsync(Int64 subjectId, CancellationToken cancellationToken)
        {
            return await _userContext.ListUserGroupsBySubjectAsync(subjectId, cancellationToken);
        }

        public async Task<RemoteSameNameSubjects> GetSameNameSubjectsAsync(Int64 targetUserGroupId, String subjectName, CancellationToken cancellationToken)
        {
            return await _userContext.GetSameNameSubjectsAsync(targetUserGroupId, subjectName, cancellationToken);
        }
    }
}
