/*
 * Handles server notifications and timeline queries for one course session. A submit notification
 * refreshes course details and the open-submission list through the course-data updater, then
 * prepares the submitted document and its publisher and raises SubmitNotified. A user-status
 * notification resolves the user and publishes the status through a Prism event. Both handlers
 * take tokens from one shared cancellation-token context and ignore cancellation. Course details
 * are loaded before the open-submission list, since the list query reads LegacyCurrentSubmission
 * from the loaded course data.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Auth;
using QuataTix.Logic.Models.Courses;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Submissions;
using QuataTix.Logic.Repositories.Local;
using QuataTix.Logic.Services.Documents.External;
using QuataTix.Logic.Services.Documents.Parsing;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Services.Remote.Exceptions;
using QuataTix.Logic.Services.Sessions.Processes;
using QuataTix.Logic.Services.Users;
using QuataTix.Logic.Services.Viewers;
using QuataTix.Logic.ViewModels;
using QuataTix.Logic.ViewModels.Documents;
using QuataTix.Logic.ViewModels.Submission;
using Microsoft.Practices.Prism.PubSubEvents;
using DravoNia.Logging;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class CourseSession : ICourseSession, IResourceResolver, IAssetResolver
    {
        /// <summary>
        /// Runs as an async void event handler, so every awaited step sits inside the try; an
        /// escaping exception would not be observable by the caller.
        /// </summary>
        private async void OnSubmitNotified(object sender, SubmitNotification notification)
        {
            // Notifications arriving after disposal are dropped before any remote call or token is
            // created.
            if (this._isDisposed)
            {
                return;
            }

            try
            {
                // The token provider is disposed when the using block ends, after the event below
                // has been raised.
                using (var cts = this._cancellationTokenContext.GetTokenProvider())
                {
                    await this._courseDataUpdater.RunAsync(async token =>
                    {
                        await this.SyncCourseDetailsAsync(token);
                        // hasLoaded makes the open-submission sync run once per notification. It
                        // runs inside the try when the submission number is 0 or above and
                        // TryFindOpenSubmissionAsync finds no match. Otherwise it runs in the
                        // finally, which also covers a lookup that throws; the sync still runs
                        // there and the exception then propagates.
                        var hasLoaded = false;
                        try
                        {
                            // Sync CurrentSubmission
                            if ((-1L < notification.SubmissionNumber) && (await this.TryFindOpenSubmissionAsync(notification.SubmissionNumber, token)) == null)
                            {
                                hasLoaded = true;
                                await this.SyncOpenSubmissionListAsync(token);
                            }
                        }
                        finally
                        {
                            if (!hasLoaded)
                            {
                                await this.SyncOpenSubmissionListAsync(token);
                            }
                        }
                    }, cts.Token);

                    // Runs only after the refresh delegate completes, so subscribers see updated
                    // course data.
                    var document = await this._userContext.PrepareLocalDocumentAsync(notification.File, notification.Extension, notification.FrameCount, cts.Token);

                    var publisher = await this.RetrieveUserAsync(notification.Publisher, cts.Token);

                    var eventArgs = new SubmitNotifiedEventArgs(
                        notification.SubmissionNumber,
                        new SubmittedDocumentInfo(
                            document,
                            notification.Publisher,
                            publisher,
                            notification.Timestamp));
                    // Reached only if the refresh, document preparation and publisher lookup all
                    // succeeded; any failure above skips the event.
                    this.SubmitNotified?.Invoke(this, eventArgs);
                }
            }
            catch (OperationCanceledException)
            {
                // ignored
            }
            catch (Exception e)
            {
                // Exceptions happened in async void method cause application crash.
                Log.Error(e);
            }
        }

        /// <summary>
        /// Returns early after disposal. Otherwise it reloads details and the open-submission list
        /// and raises change events for each.
        /// </summary>
        private async Task SyncCourseDetailsAsync(CancellationToken token)
        {
            if (this._isDisposed)
            {
                return;
            }

            var details = await this._userContext.GetCourseDetailsAsync(this.Course.RemoteCourseId, token);

            this._courseData.LoadCourseDetails(details);

            // Both events fire after every details load, whether or not the underlying values
            // changed.
            this.TunnelEnableChanged?.Invoke(this, EventArgs.Empty);

            this.ScreenLockChanged?.Invoke(this, EventArgs.Empty);

            // Must follow LoadCourseDetails, because LegacyCurrentSubmission is read from the
            // freshly loaded details.
            var openSubmissionList = await this.ListOpenSubmissionsAsync(this._courseData.LegacyCurrentSubmission, token);
            this._courseData.LoadOpenSubmissionList(openSubmissionList);

            // The countdown timer is resynced from the new list before OpenSubmissionsChanged
            // tells subscribers about it.
            this.SyncSubmissionCountDownTimer();

            this.OpenSubmissionsChanged?.Invoke(this, EventArgs.Empty);
        }

        private async void OnHandleUserStatusChangeNotified(object sender, UserStatusChangeNotification notification)
        {
            if (this._isDisposed)
            {
                return;
            }

            try
            {
                using (var cts = this._cancellationTokenContext.GetTokenProvider())
                {
                    // Resolving the user and publishing run inside _userStatusProxy.RunAsync;
                    // failures are logged as warnings rather than errors.
                    await this._userStatusProxy.RunAsync(async cancelToken =>
                    {
                        var user = await this.RetrieveUserAsync(notification.UserId, cancelToken);
                        this._userStatusChangedEvent.Publish(new UserStatusInfo(notification.UserId, user, notification.Status));
                    }, cts.Token);
                }
            }
            catch (OperationCanceledException)
            {
                // ignored
            }
            catch (Exception e)
            {
                Log.Warn(e);
            }
        }

        public async Task ReplyDocumentAsync(long documentId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            await this._userContext.ReplyDocumentAsync(documentId, cancellationToken, progress);
        }

        /// <summary>
        /// queryId and queryAfter are passed unchanged to the remote call.
        /// </summary>
        public async Task<Timeline2> ListTimelineEntriesAsync(long? queryId, bool? queryAfter, CancellationToken cancellationToken)
        {
            // A RemoteCourseId of 0 means there is no remote course; this method throws for it,
            // while TryCountUnreadTimelineEntriesAsync returns null instead.
            if (this.Course.RemoteCourseId == 0L)
            {
                throw new InvalidOperationException();
            }

            var timeline = await this._userContext.ListTimelineEntriesAsync(this.Course.RemoteCourseId, queryId, queryAfter, cancellationToken);

            // Entries are resolved one at a time: each entry's user is resolved before its
            // document is prepared, and each entry completes before the next starts.
            foreach (var entry in timeline.Entries)
            {
                await entry.EntryValue.ResolveUserAsync(this.RetrieveUserAsync, cancellationToken);
                await entry.EntryValue.PrepareDocumentAsync(this.PrepareDocumentAsync, cancellationToken);
            }

            return timeline;
        }

        public async Task<int?> TryCountUnreadTimelineEntriesAsync(CancellationToken cancellationToken)
        {
            if (this.Course.RemoteCourseId == 0L)
            {
                return null;
            }

            return await this._userContext.TryCountUnreadTimelineEntriesAsync(this.Course.RemoteCourseId, cancellationToken);
        }

        /// <summary>
        /// Loads only the parts not yet loaded. Unlike SyncCourseDetailsAsync, it raises no change
        /// events.
        /// </summary>
        private async Task SyncOpenSubmissionListAsync(CancellationToken token)
        {
            if (this._courseData.IsCourseDetailsLoaded && this._courseData.IsOpenSubmissionListLoaded)
            {
                return;
            }

            if (!this._courseData.IsCourseDetailsLoaded)
            {
                var details = await this._userContext.GetCourseDetailsAsync(this.Course.RemoteCourseId, token);
                this._courseData.LoadCourseDetails(details);
            }

            if (!this._courseData.IsOpenSubmissionListLoaded)
            {
                var openSubmissionList = await this.ListOpenSubmissionsAsync(this._courseData.LegacyCurrentSubmission, token);
                this._courseData.LoadOpenSubmissionList(openSubmissionList);

                // The timer is resynced only when the list was actually reloaded here.
                this.SyncSubmissionCountDownTimer();
            }
        }
    }
}
