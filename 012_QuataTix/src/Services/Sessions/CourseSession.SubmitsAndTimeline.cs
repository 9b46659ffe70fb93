/*
 * Reacts to remote notifications about submissions and user status, and offers reply, timeline and
 * course-detail refresh operations for a course session. A submit notification first reloads the
 * open-submission list inside _courseDataUpdater. It then prepares the local document, fetches its
 * reply status if the user's capabilities allow it, resolves the publisher and raises
 * SubmitNotified. Timeline queries embed user and document data into each entry before returning
 * them. Both notification handlers are async void, so they swallow cancellation and log any other
 * exception instead of letting it escape.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using DravoNiaDX;
using QuataTix.Models;
using QuataTix.Models.Documents;
using QuataTix.Models.Remote;
using QuataTix.Models.Submissions;
using QuataTix.Services.Remote;

namespace QuataTix.Services.Sessions
{
    public sealed partial class CourseSession : ICourseSession, IResourceResolver, IAssetResolver, ISignedInToken,
        IDocumentResolver, ICourseUserGroupWatcher, IAsyncDisposable, IRemoteNotificationCallback
    {
        async void IRemoteNotificationCallback.OnSubmitNotified(SubmitNotification notification)
        {
            if (_isDisposed) return;

            try
            {
                // The token provider is disposed only after every await inside this block has
                // finished.
                using (var cancelToken = _cancellationTokenContext.GetTokenProvider())
                {
                    // 提出データ更新
                    await _courseDataUpdater.RunAsync(async () =>
                    {
                        // This fetch passes CancellationToken.None, so the token given to RunAsync
                        // does not stop the list request itself.
                        var listResult = await this._userContext.ListOpenSubmissionsAsync(
                            this.Course.RemoteCourseId, CancellationToken.None);

                        // While a remote request is scheduled, the fetched list is discarded:
                        // nothing is loaded, no event is raised and the timer is not resynced. The
                        // count below is still returned. For example, one headline with the
                        // notified number and IsOpened false yields 1.
                        if (!IsRemoteRequestScheduled)
                        {
                            this._courseData.LoadOpenSubmissionList(listResult);
                            this.OpenSubmissionsChanged?.Invoke(this, EventArgs.Empty);
                            this.SyncSubmissionCountDownTimer();
                        }

                        // OpenSubmissionsに残っている時は操作が可能なので返却しない
                        return listResult.Headlines
                            .Where(inspector => !inspector.IsOpened)
                            .Count(inspector => inspector.SubmissionNumber == notification.SubmissionNumber);
                    }, cancelToken.Token);

                    // ICourseSessionのイベントを発行
                    var resultDocument = await this._userContext.PrepareLocalDocumentAsync(
                        notification.File,
                        notification.Extension,
                        notification.FrameCount,
                        cancelToken.Token);

                    // 返却状態の取得
                    ReplyStatus replyStatus;
                    // Reply status is fetched only when the signed-in user's capabilities support
                    // it; otherwise it stays null.
                    var capabilities = this.SignedInUser.GetCapabilities();
                    if (capabilities.IsReplyStatusSupported)
                    {
                        var submission = await this._userContext.GetSubmissionDetailsAsync(
                            this.Course.RemoteCourseId,
                            notification.SubmissionNumber,
                            cancelToken.Token);

                        // Matches on the prepared document's remote id; if the submission holds no
                        // such document, FirstOrDefault yields null and the ?. leaves replyStatus
                        // null.
                        var submittedDocument = submission.Documents.FirstOrDefault(
                            (doc => doc.Id == resultDocument.RemoteId));

                        replyStatus = submittedDocument?.ReplyStatus;
                    }
                    else
                    {
                        replyStatus = null;
                    }

                    var publisher = await RetrieveUserAsync(notification.Publisher, cancelToken.Token);

                    // The event carries both the raw publisher id from the notification and the
                    // user resolved from it.
                    this.SubmitNotified?.Invoke(this,
                        new SubmitNotifiedEventArgs(
                            notification.SubmissionNumber,
                            new SubmittedDocumentInfo(
                                resultDocument,
                                notification.Publisher, publisher,
                                notification.Timestamp,
                                replyStatus: replyStatus)));
                }
            }
            catch (OperationCanceledException) { }
            catch (Exception ex) { Log.Error(ex); }
        }

        async void IRemoteNotificationCallback.OnHandleUserStatusChangeNotified(UserStatusChangeNotification notification)
        {
            if (_isDisposed) return;

            try
            {
                using (var cancellationToken = this._cancellationTokenContext.GetTokenProvider())
                {
                    var cancelToken = cancellationToken.Token;
                    // The user lookup and the publish both run inside _userStatusProxy; failures
                    // here are logged as warnings, not errors.
                    await this._userStatusProxy.RunAsync(async () =>
                    {
                        var updated = await this.RetrieveUserAsync(notification.UserId, cancelToken);

                        this._userStatusChangedEvent.Publish(new UserStatusInfo(
                            notification.UserId,
                            updated,
                            notification.Status));
                    }, cancelToken);
                }
            }
            catch (OperationCanceledException) { }
            catch (Exception ex) { Log.Warn(ex); }
        }

        public async Task ReplyDocumentAsync(long documentId, CancellationToken cancellationToken,
            IProgress<AmountOfDataTransferred> progress)
        {
            await _userContext.ReplyDocumentAsync(documentId, cancellationToken, progress);
        }

        public async Task<Timeline2> ListTimelineEntriesAsync(long? queryId, bool? queryAfter, CancellationToken cancellationToken)
        {
            // A remote course id of 0 makes listing throw, whereas
            // TryCountUnreadTimelineEntriesAsync returns null for the same case.
            if (Course.RemoteCourseId == 0)
                throw new InvalidOperationException();

            var results = await _userContext.ListTimelineEntriesAsync(
                Course.RemoteCourseId, queryId, queryAfter, cancellationToken);

            // Entries are handled one by one, each awaiting a user lookup and then document
            // preparation, so a page of n entries makes 2n awaited calls in sequence.
            foreach (var entry in results.Entries)
            {
                // ユーザ情報を引いて埋め込んでおく
                await entry.EntryValue.ResolveUserAsync(this.RetrieveUserAsync, cancellationToken);

                // ドキュメント情報を引いて埋め込んでおく
                await entry.EntryValue.PrepareDocumentAsync(PrepareDocumentAsync, cancellationToken);
            }

            return results;
        }

        public async Task<int?> TryCountUnreadTimelineEntriesAsync(CancellationToken cancellationToken)
        {
            if (Course.RemoteCourseId == 0)
                return null;

            return await _userContext.TryCountUnreadTimelineEntriesAsync(Course.RemoteCourseId, cancellationToken);
        }

        public async Task UpdateCourseDetailsAsync()
        {
            // Disposal is checked only here; after that, every call uses CancellationToken.None,
            // so the refresh cannot be cancelled.
            if (_isDisposed) return;

            // 第一に現在のコースの情報を取得
            var details = await this._userContext.GetCourseDetailsAsync(this.Course.RemoteCourseId, CancellationToken.None);
            this._courseData.LoadCourseDetails(details);

            // Both events fire after LoadCourseDetails so that handlers read the newly loaded
            // values.
            TunnelEnableChanged?.Invoke(this, EventArgs.Empty);
            ScreenLockChanged?.Invoke(this, EventArgs.Empty);

            // （おまけで提出の状況も）
            var submissionsResult =
                await ListOpenSubmissionsAsync(this._courseData.LegacyCurrentSubmission, CancellationToken.None);

            // Unlike the notification path, this load is not gated on IsRemoteRequestScheduled.
            this._courseData.LoadOpenSubmissionList(submissionsResult);

            // The countdown timer is resynced from the new list before OpenSubmissionsChanged
            // tells listeners about it.
            this.SyncSubmissionCountDownTimer();

            OpenSubmissionsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
