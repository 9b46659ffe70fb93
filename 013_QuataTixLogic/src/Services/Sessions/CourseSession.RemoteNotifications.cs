/*
 * Reacts to remote notifications for one signed-in course and handles preloading and
 * screen-sharing refresh. Handlers that change course state do their work inside
 * `_courseDataUpdater.RunAsync`, which supplies a token, update `_courseData`, and then raise the
 * matching event. Handlers that receive a file have `_userContext` prepare a local document using
 * a token from `_cancellationTokenContext`, then raise an event carrying that document and the
 * publisher. Every handler first returns early once `_isDisposed` is set. In the handlers that
 * catch exceptions, cancellation is swallowed and other failures are logged; `PreloadAsync` is the
 * exception and rethrows cancellation.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic;
using QuataTix.Logic.Models.Commons;
using QuataTix.Logic.Models.Courses;
using QuataTix.Logic.Models.Directive;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Remote.Dtos;
using QuataTix.Logic.Models.Submissions;
using QuataTix.Logic.Models.User;
using QuataTix.Logic.Services.Commands;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Services.Remote.CourseUploading;
using QuataTix.Logic.Services.Remote.ScreenSharing;

namespace QuataTix.Logic.Services.Sessions
{
    /// <summary>
    /// サインイン済みユーザー配下のサインインした講座を扱います。
    /// </summary>
    public sealed partial class CourseSession : ICourseSession, IResourceResolver, IAssetResolver, ISignedInToken, IDocumentResolver, ICourseUserGroupWatcher, IAsyncDisposable, IRemoteNotificationCallback
    {
        #region "Preloading"

        /// <summary>
        /// Loads course data ahead of use. A failed load is logged as a warning and not passed on,
        /// so the caller only ever sees a cancellation.
        /// </summary>
        public async Task PreloadAsync(CancellationToken cancellationToken)
        {
            try
            {
                await this.LoadCourseDataAsync(cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // Rethrown so the caller can tell that the preload was cancelled rather than
                // completed.
                throw;
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
        }

        #endregion

        /// <summary>
        /// Declared async void, so callers cannot await it or observe its failures; the result
        /// reaches subscribers only through `_screenSharingEvent`.
        /// </summary>
        public async void ReloadScreenSharingData()
        {
            if (this._isDisposed)
                return;

            try
            {
                // The provider is disposed when the fetch ends, so its token covers only this
                // single request.
                using (var tokenProvider = this._cancellationTokenContext.GetTokenProvider())
                {
                    var remoteCommand = await this._userContext.TryGetCurrentScreenSharingStateAsync(this.Course.RemoteCourseId, tokenProvider.Token).ConfigureAwait(false);
                    // A null result is treated as no active screen sharing. An end command is
                    // published and short polling stops; otherwise the current command is
                    // republished and short polling starts.
                    if (remoteCommand == null)
                    {
                        this._screenSharingEvent.Publish(ScreenSharingCommandBuilder.CreateEndNotificationCommand());
                        this._notificationAcceralator.EndShortPolling();
                    }
                    else
                    {
                        this._screenSharingEvent.Publish(remoteCommand);
                        this._notificationAcceralator.StartShortPolling();
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
        }

        public async void OnTunnelEnableNotified(EnableTunnelNotification notification)
        {
            if (this._isDisposed)
                return;

            // The update runs through the shared updater, so it happens in step with the other
            // course data changes made in this file.
            await this._courseDataUpdater.RunAsync(token =>
            {
                // Checked again inside the update, because the session may be disposed between
                // queuing the work and the moment it runs.
                if (this._isDisposed)
                    return;
                // The flag is stored before the event is raised, so handlers that read
                // `_courseData` see the new value.
                this._courseData.IsTunnelEnabled = notification.IsEnabled;
                if (this.TunnelEnableChanged != null)
                    this.TunnelEnableChanged(this, EventArgs.Empty);
            }).ConfigureAwait(false);
        }
        
        public async void OnScreenLockedNotified(ScreenLockNotification notification)
        {
            if (this._isDisposed)
                return;

            await this._courseDataUpdater.RunAsync(token =>
            {
                if (this._isDisposed)
                    return;
                // Follows the same order as the tunnel handler: the stored lock state is updated
                // first, then `ScreenLockChanged` is raised.
                this._courseData.IsScreenLocked = notification.IsLocked;
                if (this.ScreenLockChanged != null)
                    this.ScreenLockChanged(this, EventArgs.Empty);
            }).ConfigureAwait(false);
        }

        public async void OnSubmissionNotified(SubmissionNotification notification)
        {
            if (this._isDisposed)
                return;

            // This callback is asynchronous because the New case and one Update case fetch the
            // open submission list from the server.
            await this._courseDataUpdater.RunAsync(async token =>
            {
                if (this._isDisposed)
                    return;

                switch (notification.SubmissionAction)
                {
                    // The notified number and message replace the legacy current submission, and
                    // the open list is then fetched relative to that new tag.
                    case SubmissionNotificationAction.New:
                        try
                        {
                            this._courseData.LegacyCurrentSubmission = new SubmissionTag(notification.SubmissionNumber, notification.SubmissionMessage);
                            var result = await this.ListOpenSubmissionsAsync(this._courseData.LegacyCurrentSubmission, token).ConfigureAwait(false);
                            this._courseData.LoadOpenSubmissionList(result);
                            // The countdown timer is synced only after the new list is loaded, so
                            // it works from the refreshed submissions.
                            this.SyncSubmissionCountDownTimer();
                            if (this.OpenSubmissionsChanged != null)
                                this.OpenSubmissionsChanged(this, EventArgs.Empty);
                        }
                        catch (OperationCanceledException)
                        {
                            // skip
                        }
                        catch (Exception ex)
                        {
                            Log.Warn(ex);
                        }
                        break;

                    case SubmissionNotificationAction.Update:
                        // When an expiry is present, the whole open list is fetched again. When
                        // there is no expiry, only the number and message are updated locally.
                        if (notification.Expiry.HasValue)
                        {
                            try
                            {
                                var result = await this.ListOpenSubmissionsAsync(this._courseData.LegacyCurrentSubmission, token).ConfigureAwait(false);
                                this._courseData.LoadOpenSubmissionList(result);
                                this.SyncSubmissionCountDownTimer();
                                if (this.OpenSubmissionsChanged != null)
                                    this.OpenSubmissionsChanged(this, EventArgs.Empty);
                            }
                            catch (OperationCanceledException)
                            {
                                // skip
                            }
                            catch (Exception ex)
                            {
                                Log.Warn(ex);
                            }
                        }
                        else
                        {
                            // `OpenSubmissionsChanged` is raised only when `UpdateSubmission`
                            // reports true. For example, an update naming a number not in the list
                            // raises no change event.
                            if (this._courseData.UpdateSubmission(notification.SubmissionNumber, notification.SubmissionMessage))
                            {
                                this.SyncSubmissionCountDownTimer();
                                if (this.OpenSubmissionsChanged != null)
                                    this.OpenSubmissionsChanged(this, EventArgs.Empty);
                            }
                        }
                        break;

                    case SubmissionNotificationAction.Delete:
                        // Removal happens locally with no server call, and change events follow
                        // only when `DeleteSubmission` reports that something was removed.
                        if (this._courseData.DeleteSubmission(notification.SubmissionNumber))
                        {
                            this.SyncSubmissionCountDownTimer();
                            if (this.OpenSubmissionsChanged != null)
                                this.OpenSubmissionsChanged(this, EventArgs.Empty);
                        }
                        break;
                }
                // Raised for every notification that reaches this point, including ones whose
                // refresh failed or changed nothing, and ones with an action none of the cases
                // match.
                if (this.SubmissionNotified != null)
                    this.SubmissionNotified(this, notification);
            }).ConfigureAwait(false);
        }

        public async void OnShareNotified(ShareNotification args)
        {
            if (this._isDisposed)
                return;

            try
            {
                using (var tokenProvider = this._cancellationTokenContext.GetTokenProvider())
                {
                    // The notification's file, extension and frame count are turned into a local
                    // document before subscribers are told about the share.
                    var document = await this._userContext.PrepareLocalDocumentAsync(args.File, args.Extension, args.FrameCount, tokenProvider.Token).ConfigureAwait(false);
                    if (this.ShareNotified != null)
                        this.ShareNotified(this, new ShareNotifiedEventArgs(document, args.Publisher));
                }
            }
            catch (OperationCanceledException)
            {
                // skip
            }
            catch (Exception ex)
            {
                // Failures here are logged as errors, while the state-refresh paths above log them
                // as warnings.
                Log.Error(ex);
            }
        }

        public async void OnReplyNotified(ReplyNotification args)
        {
            if (this._isDisposed)
                return;

            try
            {
                using (var tokenProvider = this._cancellationTokenContext.GetTokenProvider())
                {
                    // Documents are prepared in the same way as in the share handler. The reply
                    // event also carries an attachment pointing at the notified snapshot id.
                    var document = await this._userContext.PrepareLocalDocumentAsync(args.File, args.Extension, args.FrameCount, tokenProvider.Token).ConfigureAwait(false);
                    if (this.ReplyNotified != null)
                        this.ReplyNotified(this, new ReplyNotifiedEventArgs(document, DocumentAttachment.SnapshotAt(args.SnapshotId), args.Publisher));
                }
            }
            catch (OperationCanceledException)
            {
                // skip
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        public async void OnDistributeNotified(DistributeNotification args)
        {
            if (this._isDisposed)
                return;

            try
            {
                using (var tokenProvider = this._cancellationTokenContext.GetTokenProvider())
                {
                    // Follows the same flow as the share and reply handlers, but raises
                    // `DistributeNotified` with only the document and the publisher.
                    var document = await this._userContext.PrepareLocalDocumentAsync(args.File, args.Extension, args.FrameCount, tokenProvider.Token).ConfigureAwait(false);
                    if (this.DistributeNotified != null)
                        this.DistributeNotified(this, new DistributeNotifiedEventArgs(document, args.Publisher));
                }
            }
            catch (OperationCanceledException)
            {
                // skip
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        public async void OnSubmitNotified(SubmitNotification notification)
        {
            if (this._isDisposed)
                return;

            await this._courseDataUpdater.RunAsync(token =>
            {
                // Only submissions published by the signed-in user's personal account are marked
                // as submitted; notifications about other users are ignored.
                if (this._userContext.SignedInUser.PersonalUser.Id == notification.Publisher)
                {
                    if (this._courseData.NotifySubmissionSubmitted(notification.SubmissionNumber))
                    {
                        if (this.OpenSubmissionsChanged != null)
                            this.OpenSubmissionsChanged(this, EventArgs.Empty);
                    }
                }
                // No work is awaited here, so the callback returns a task that is already
                // completed.
                return Task.FromResult(0);
            }).ConfigureAwait(false);
        }
    }
}
