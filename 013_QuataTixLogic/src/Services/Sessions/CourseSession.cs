/*
 * Course-scoped operations are forwarded to the user context. Submission timelines, submission
 * edits, screen lock and tunnel settings, screen sharing and group queries get this course's
 * remote id added. Material box, document layer and thumbnail calls pass their arguments through
 * unchanged. The course id comes from one of three sources: Course.RemoteCourseId for most calls,
 * CurrentRemoteCourseId for screen sharing, and _courseData.LocalCurrentCourse.RemoteCourseId for
 * the legacy submission timeline. Starting a submission also reruns the attendance update. A
 * submission countdown timer is started or stopped on the UI thread, depending on whether the
 * course data has an expiry. Each tick of that timer refreshes the submission time and raises
 * OpenSubmissionsChanged, and both the tick and the sync check _isDisposed first.
 */
using System;
using System.Collections.Generic;
using Windows.Storage;
using QuataTix.Logic.Events;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Materials;
using QuataTix.Logic.Models.Remote;
using DravoNiaDX;
using QuataTix.Logic.Models.Submissions;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Models.Publishes;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Services.Users;
using QuataTix.Logic.Tools;
using Windows.UI.Xaml;
using DravoNia.UI;
using DravoNiaPdf;
using QuataTix.Logic.Services.StudyPlans;
using QuataTix.Logic.Tools.Converters;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class CourseSession : ICourseSession, IResourceResolver, IAssetResolver, ISignedInToken, IDocumentResolver, ICourseUserGroupWatcher, DravoNia.Foundation.IAsyncDisposable, IRemoteNotificationCallback
    {
        /// <summary>
        /// Pages backwards through the course's share timeline, starting before the given entry id.
        /// </summary>
        public async Task<RemoteTimeline> ListShareTimelineAsync(long beforeId, CancellationToken cancellationToken)
        {
            return await _userContext.ListShareTimelineAsync(Course.RemoteCourseId, beforeId, cancellationToken);
        }

        /// <summary>
        /// Reads the course id from _courseData.LocalCurrentCourse instead of Course, unlike the
        /// other submission calls here, and pages by timestamp instead of by number.
        /// </summary>
        public async Task<RemoteTimeline> LegacyListSubmissionTimelineAsync(DateTimeOffset? beforeTimestamp, CancellationToken cancellationToken)
        {
            return await _userContext.LegacyListSubmissionTimelineAsync(_courseData.LocalCurrentCourse.RemoteCourseId, beforeTimestamp, cancellationToken);
        }

        public async Task<SubmissionList> ListSubmissionHeadlineAsync(bool isMultiSubmissionEnabled, long? beforeSubmissionNumber, ServerClock serverClock, CancellationToken cancellationToken)
        {
            // When no server clock is supplied, the device's local time is used. Headlines are
            // then judged against the device clock, which can differ from the server's.
            var serverTime = serverClock != null ? serverClock.Invoke() : DateTimeOffset.Now;
            return await _userContext.ListSubmissionHeadlineAsync(Course.RemoteCourseId, isMultiSubmissionEnabled, serverTime, beforeSubmissionNumber, cancellationToken);
        }

        public async Task SetSubmissionSuppressNameStateAsync(long submissionNumber, bool hideAuthor, CancellationToken cancellationToken)
        {
            await _userContext.SetSubmissionSuppressNameStateAsync(Course.RemoteCourseId, submissionNumber, hideAuthor, cancellationToken);
        }

        public async Task UpdateRevealAnswerInSubmissionAsync(long submissionNumber, RevealAnswer revealAnswer, CancellationToken cancellationToken)
        {
            await _userContext.UpdateRevealAnswerInSubmissionAsync(Course.RemoteCourseId, submissionNumber, revealAnswer, cancellationToken);
        }

        public async Task UpdateExpiryDateInSubmissionAsync(long submissionNumber, DateTimeOffset expiryDate, CancellationToken cancellationToken)
        {
            await _userContext.UpdateExpiryDateInSubmissionAsync(Course.RemoteCourseId, submissionNumber, expiryDate, cancellationToken);
        }

        /// <summary>
        /// Creates a submission with an expiry, then refreshes attendance before returning the
        /// creation result.
        /// </summary>
        public async Task<NewSubmissionResult> StartNewSubmissionAsync(string message, DateTimeOffset expiry, CancellationToken cancellationToken)
        {
            var result = await _userContext.StartNewSubmissionAsync(Course.RemoteCourseId, message, expiry, cancellationToken);
            // CounterStateの変更通知が遅れて来る場合があるため、ここでも強制的に終了カウントを走らせる
            await UpdateCourseAttendanceAsync(default(System.Threading.CancellationToken));
            return result;
        }

        /// <summary>
        /// The same as StartNewSubmissionAsync, but the legacy call takes no expiry.
        /// </summary>
        public async Task<NewSubmissionResult> LegacyStartNewSubmissionAsync(string message, CancellationToken cancellationToken)
        {
            var result = await _userContext.LegacyStartNewSubmissionAsync(Course.RemoteCourseId, message, cancellationToken);
            // CounterStateの変更通知が遅れて来る場合があるため、ここでも強制的に終了カウントを走らせる
            await UpdateCourseAttendanceAsync(default(System.Threading.CancellationToken));
            return result;
        }

        public async Task UpdateSubmissionMessageAsync(long submissionNumber, string message, CancellationToken cancellationToken)
        {
            await _userContext.UpdateSubmissionMessageAsync(Course.RemoteCourseId, submissionNumber, message, cancellationToken);
        }

        public async Task LegacyUpdateSubmissionMessageAsync(string message, CancellationToken cancellationToken)
        {
            await _userContext.LegacyUpdateSubmissionMessageAsync(Course.RemoteCourseId, message, cancellationToken);
        }

        /// <summary>
        /// Returns the long produced by the legacy reopen call for the given submission number.
        /// </summary>
        public async Task<long> LegacyReOpenSubmissionAsync(long submissionNumber, CancellationToken cancellationToken)
        {
            return await _userContext.LegacyReOpenSubmissionAsync(Course.RemoteCourseId, submissionNumber, cancellationToken);
        }

        public async Task DeleteSubmissionAsync(long submissionNumber, CancellationToken cancellationToken)
        {
            await _userContext.DeleteSubmissionAsync(Course.RemoteCourseId, submissionNumber, cancellationToken);
        }

        public async Task<List<SubmittedDocumentInfo>> ListSubmitDocumentsAsync(long submissionNumber, CancellationToken cancellationToken)
        {
            return await _userContext.ListSubmitDocumentsAsync(Course.RemoteCourseId, submissionNumber, cancellationToken);
        }

        public async Task<SubmissionDetails> GetSubmissionDetailsAsync(long submissionNumber, CancellationToken cancellationToken)
        {
            return await _userContext.GetSubmissionDetailsAsync(Course.RemoteCourseId, submissionNumber, cancellationToken);
        }

        /// <summary>
        /// This method is not async, so a course id of 0 throws InvalidOperationException at call
        /// time rather than inside the returned task. A caller that only awaits later still sees
        /// the throw at the call.
        /// </summary>
        public Task LockScreenAsync(CancellationToken cancellationToken)
        {
            if (Course.RemoteCourseId == 0) throw new InvalidOperationException();
            return _userContext.LockScreenAsync(Course.RemoteCourseId, cancellationToken);
        }

        /// <summary>
        /// The same zero-id guard as LockScreenAsync, thrown synchronously.
        /// </summary>
        public Task UnlockScreenAsync(CancellationToken cancellationToken)
        {
            if (Course.RemoteCourseId == 0) throw new InvalidOperationException();
            return _userContext.UnlockScreenAsync(Course.RemoteCourseId, cancellationToken);
        }

        /// <summary>
        /// Turns the tunnel on or off for this course, with the same synchronous guard against a
        /// course id of 0.
        /// </summary>
        public Task SetEnableTunnelAsync(bool isEnabled, CancellationToken cancellationToken)
        {
            if (Course.RemoteCourseId == 0) throw new InvalidOperationException();
            return _userContext.SetEnableTunnelAsync(Course.RemoteCourseId, isEnabled, cancellationToken);
        }

        /// <summary>
        /// Material box calls carry no course id. They are addressed only by folder objects, group
        /// or document ids and destination tokens.
        /// </summary>
        public Task<MaterialBoxContents> TryGetMaterialBoxContentsAsync(MaterialBoxFolder folder, CancellationToken cancellationToken)
        {
            return _userContext.TryGetMaterialBoxContentsAsync(folder, cancellationToken);
        }

        public Task<MaterialBoxFolder> AddMaterialBoxFolderAsync(MaterialBoxFolder toFolder, string name, CancellationToken cancellationToken)
        {
            return _userContext.AddMaterialBoxSubfolderAsync(toFolder, name, cancellationToken);
        }

        public Task RenameMaterialBoxFolderAsync(long documentGroupId, string name, CancellationToken cancellationToken)
        {
            return _userContext.RenameMaterialBoxFolderAsync(documentGroupId, name, cancellationToken);
        }

        /// <summary>
        /// Moves a set of folders under the folder named by the destination token. The copy call
        /// below takes the same arguments.
        /// </summary>
        public Task MoveMaterialBoxFoldersAsync(IEnumerable<long> documentGroupIds, string toDocumentGroupToken, CancellationToken cancellationToken)
        {
            return _userContext.MoveMaterialBoxFoldersAsync(documentGroupIds, toDocumentGroupToken, cancellationToken);
        }

        public Task CopyMaterialBoxFoldersAsync(IEnumerable<long> documentGroupIds, string toDocumentGroupToken, CancellationToken cancellationToken)
        {
            return _userContext.CopyMaterialBoxFoldersAsync(documentGroupIds, toDocumentGroupToken, cancellationToken);
        }

        public Task DeleteMaterialBoxFoldersAsync(IEnumerable<long> documentGroupIds, CancellationToken cancellationToken)
        {
            return _userContext.DeleteMaterialBoxFoldersAsync(documentGroupIds, cancellationToken);
        }

        /// <summary>
        /// File operations mirror the folder ones, but work on document ids rather than document
        /// group ids.
        /// </summary>
        public Task RenameMaterialBoxFileAsync(long documentId, string name, CancellationToken cancellationToken)
        {
            return _userContext.RenameMaterialBoxFileAsync(documentId, name, cancellationToken);
        }

        public Task MoveMaterialBoxFilesAsync(IEnumerable<long> documentIds, string toDocumentGroupToken, CancellationToken cancellationToken)
        {
            return _userContext.MoveMaterialBoxFilesAsync(documentIds, toDocumentGroupToken, cancellationToken);
        }

        public Task CopyMaterialBoxFilesAsync(IEnumerable<long> documentIds, string toDocumentGroupToken, CancellationToken cancellationToken)
        {
            return _userContext.CopyMaterialBoxFilesAsync(documentIds, toDocumentGroupToken, cancellationToken);
        }

        public Task DeleteMaterialBoxFilesAsync(IEnumerable<long> documentIds, CancellationToken cancellationToken)
        {
            return _userContext.DeleteMaterialBoxFilesAsync(documentIds, cancellationToken);
        }

        /// <summary>
        /// Screen sharing is keyed on CurrentRemoteCourseId rather than Course.RemoteCourseId.
        /// </summary>
        public async Task<string> TryGetCurrentScreenSharingStateAsync(CancellationToken cancellationToken)
        {
            return await _userContext.TryGetCurrentScreenSharingStateAsync(CurrentRemoteCourseId, cancellationToken);
        }

        public async Task ShareScreenAsync(string data, CancellationToken cancellationToken)
        {
            await _userContext.ShareScreenAsync(CurrentRemoteCourseId, data, cancellationToken);
        }

        public async Task EnsureNewScreenSharingAsync(string data, CancellationToken cancellationToken)
        {
            await _userContext.EnsureNewScreenSharingAsync(CurrentRemoteCourseId, data, cancellationToken);
        }

        /// <summary>
        /// Updates an existing sharing, named by its id, with new data.
        /// </summary>
        public async Task UpdateSharedScreenAsync(string screenSharingId, string data, CancellationToken cancellationToken)
        {
            await _userContext.UpdateSharedScreenAsync(CurrentRemoteCourseId, screenSharingId, data, cancellationToken);
        }

        public async Task EndScreenSharingAsync(CancellationToken cancellationToken)
        {
            await _userContext.EndScreenSharingAsync(CurrentRemoteCourseId, cancellationToken);
        }

        /// <summary>
        /// Uploads the cards as a temporary document for screen sharing and returns its id as a
        /// long. Progress comes after the token, matching the user context's order.
        /// </summary>
        public async Task<long> UploadScreenSharingTemporaryDocumentAsync(IEnumerable<ICard> cards, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress)
        {
            return await _userContext.UploadScreenSharingTemporaryDocumentAsync(CurrentRemoteCourseId, cards, cancellationToken, progress);
        }

        /// <summary>
        /// The preparing and readied notifications below report a client's state for one screen id.
        /// GetScreenSharingReadiedUsersAsync then lists the users that have reported ready for a
        /// sharing.
        /// </summary>
        public async Task NotifyScreenSharingPreparingAsync(string screenId, CancellationToken cancellationToken)
        {
            await _userContext.NotifyScreenSharingPreparingAsync(CurrentRemoteCourseId, screenId, cancellationToken);
        }

        public async Task NotifyScreenSharingReadiedAsync(string screenId, CancellationToken cancellationToken)
        {
            await _userContext.NotifyScreenSharingReadiedAsync(CurrentRemoteCourseId, screenId, cancellationToken);
        }

        public async Task<List<RemoteScreenSharingReadyState>> GetScreenSharingReadiedUsersAsync(string screenSharingId, CancellationToken cancellationToken)
        {
            return await _userContext.GetScreenSharingReadiedUsersAsync(CurrentRemoteCourseId, screenSharingId, cancellationToken);
        }

        /// <summary>
        /// Uploads one page's ink data set into the chosen attachment layer of a document,
        /// reporting the amount of data transferred.
        /// </summary>
        public Task PushDocumentAttachmentLayerAsync(long documentId, int page, DocumentAttachmentLayerType targetLayer, IInkObjectDataSet dataSet, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> uploadProgress)
        {
            return _userContext.PushDocumentAttachmentLayerAsync(documentId, page, targetLayer, dataSet, cancellationToken, uploadProgress);
        }

        /// <summary>
        /// The cast selects the user context's IDocumentResolver implementation of this overload.
        /// The overload taking SubmittedDocumentInfo below has no isImmutable flag.
        /// </summary>
        public Task<StorageFile> TryGetDocumentAnnotationThumbnailFileAsync(Document document, ThumbnailSize size, uint frameIndex, bool isImmutable, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            return ((IDocumentResolver)_userContext).TryGetDocumentAnnotationThumbnailFileAsync(document, size, frameIndex, isImmutable, cancellationToken, downloadProgress);
        }

        public Task<StorageFile> TryGetDocumentAnnotationThumbnailFileAsync(SubmittedDocumentInfo document, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            return ((IDocumentResolver)_userContext).TryGetDocumentAnnotationThumbnailFileAsync(document, size, frameIndex, cancellationToken, downloadProgress);
        }

        public Task<StorageFile> GetDocumentThumbnailSnapshotFileAsync(Document document, long snapshotId, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            return _userContext.GetDocumentThumbnailSnapshotFileAsync(document, snapshotId, size, frameIndex, cancellationToken, downloadProgress);
        }

        /// <summary>
        /// Fetches one page's attachment layer as it stood at the given snapshot id, rather than
        /// its current state.
        /// </summary>
        public Task<IInkObjectDataSet> TryGetDocumentAttachmentLayerSnapshotAsync(long documentId, long snapshotId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            return _userContext.TryGetDocumentAttachmentLayerSnapshotAsync(documentId, snapshotId, page, layerType, cancellationToken, progress);
        }

        public Task<StorageFile> TryGetDocumentAnnotationThumbnailSnapshotFileAsync(Document document, long snapshotId, ThumbnailSize size, uint frameIndex, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            return _userContext.TryGetDocumentAnnotationThumbnailSnapshotFileAsync(document, snapshotId, size, frameIndex, cancellationToken, downloadProgress);
        }

        /// <summary>
        /// Both reserve methods only schedule a thumbnail refresh for one page. One targets the
        /// plain thumbnail and the other the annotation thumbnail.
        /// </summary>
        public Task ReserveUpdateDocumentThumbnailAsync(long documentId, int page, CancellationToken cancellationToken)
        {
            return _userContext.ReserveUpdateDocumentThumbnailAsync(documentId, page, cancellationToken);
        }

        public Task ReserveUpdateDocumentAnnotationThumbnailAsync(long documentId, int page, CancellationToken cancellationToken)
        {
            return _userContext.ReserveUpdateDocumentAnnotationThumbnailAsync(documentId, page, cancellationToken);
        }

        /// <summary>
        /// Exposed directly from the user context and not cached here.
        /// </summary>
        public ISignedInUser SignedInUser => _userContext.SignedInUser;

        public Task<TemporaryFile> CreateUserTemporaryFileAsync(string extension, CancellationToken cancellationToken)
        {
            return _userContext.CreateUserTemporaryFileAsync(extension, cancellationToken);
        }

        /// <summary>
        /// Both group queries are scoped to this course's remote id and to the signed-in user's own
        /// group.
        /// </summary>
        public async Task<RemoteUserGroupEx> GetUserGroupDetailsAsync(CancellationToken cancellationToken)
        {
            return await _userContext.GetMyGroupDetailsAsync(Course.RemoteCourseId, cancellationToken);
        }

        public async Task<int> CountUsersInGroupAsync(CancellationToken cancellationToken)
        {
            return await _userContext.CountMyGourpMembersAsync(Course.RemoteCourseId, cancellationToken);
        }

        /// <summary>
        /// Turns any failure into false after logging it as an error. Cancellation arrives as an
        /// OperationCanceledException, which is also an Exception, so a cancelled update returns
        /// false instead of throwing.
        /// </summary>
        public async Task<bool> TryUpdateCourseDataAsync(CancellationToken cancellationToken)
        {
            try
            {
                await UpdateCourseAttendanceAsync(cancellationToken);
                return true;
            }
            catch (Exception ex)
            {
                DravoNia.Logging.Log.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Once disposed, the handler does nothing, so a tick already queued after disposal touches
        /// no state. Otherwise the submission time is recomputed first, so subscribers read the
        /// updated value when OpenSubmissionsChanged fires with EventArgs.Empty.
        /// </summary>
        private void OnSubmissionCountDownTick(object sender, object e)
        {
            if (_isDisposed)
            {
                return;
            }
            _courseData.UpdateSubmissionTime();
            OpenSubmissionsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only logs as a warning. A failed attendance update from this path is not rethrown.
        /// </summary>
        private void OnUpdateCourseAttendanceError(Exception exception)
        {
            DravoNia.Logging.Log.Warn(exception);
        }

        /// <summary>
        /// The session id and payload are ignored. Every request simply triggers one attendance
        /// update with the supplied token.
        /// </summary>
        private async Task OnUpdateCourseAttendanceRequested(Guid session, Payload order, CancellationToken cancellationToken)
        {
            await UpdateCourseAttendanceAsync(cancellationToken);
        }

        /// <summary>
        /// The work is posted to the UI thread, so the timer is only started or stopped there.
        /// Disposal is rechecked inside the lambda because it may happen after posting and before
        /// running.
        /// </summary>
        private void SyncSubmissionCountDownTimer()
        {
            UIThreadDispatcher.Dispatch(() =>
            {
                if (_isDisposed)
                {
                    return;
                }
                // The timer runs only while the course data reports a submission expiry. For
                // example, an expiry set means ticks keep the countdown moving, and no expiry
                // stops further ticks.
                if (_courseData.HasSubmissionExpiry)
                {
                    _submittionCountDownTimer.Start();
                }
                else
                {
                    _submittionCountDownTimer.Stop();
                }
            });
        }
    }
}
