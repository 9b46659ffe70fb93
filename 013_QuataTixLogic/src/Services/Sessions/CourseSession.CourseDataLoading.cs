/*
 * Provides the course-facing operations of a signed-in session: screen-sharing notifications and
 * readiness queries, user-group lookups, open-submission listing, an attendance heartbeat, and
 * course-data refreshes. Most calls forward to _userContext with Course.RemoteCourseId, where zero
 * means there is no remote course; each method handles that case in its own way (throw, empty
 * list, or silent return). All course-data refresh paths hand their core routine to
 * _courseDataUpdater.RunAsync rather than running it directly. Cancellation is rethrown or
 * ignored, while other failures are logged as warnings instead of reaching the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage.Streams;
using Windows.System.Threading;
using DravoNia.Foundation;
using DravoNia.Foundation.Windows.Storage;
using DravoNia.Logging;
using QuataTix.Logic.Events;
using QuataTix.Logic.Events.Payloads;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Homework;
using QuataTix.Logic.Models.Logs;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Remote.ControllerChannels;
using QuataTix.Logic.Models.Remote.EventChannels;
using QuataTix.Logic.Models.Repositories;
using QuataTix.Logic.Models.Session;
using QuataTix.Logic.Models.Submissions;
using QuataTix.Logic.Models.Work;
using QuataTix.Logic.Requests;
using QuataTix.Logic.Services.Remote;
using QuataTix.Logic.Services.Synchronization;

namespace QuataTix.Logic.Services.Sessions
{
    /// <summary>
    /// コースへ入室しているセッション情報を表す、
    /// </summary>
    public sealed partial class CourseSession : ICourseSession, IResourceResolver, IAssetResolver, ISignedInToken, IDocumentResolver, ICourseUserGroupWatcher, DravoNia.Foundation.IAsyncDisposable, IRemoteNotificationCallback
    {
        public async Task NotifyScreenSharingPreparingAsync(string screenId, CancellationToken cancellationToken)
        {
            // A zero RemoteCourseId means no remote course is bound, so sending a notification is
            // treated as an invalid state rather than skipped.
            if (Course.RemoteCourseId == 0L)
            {
                throw new InvalidOperationException();
            }
            await _userContext.NotifyScreenSharingPreparingAsync(Course.RemoteCourseId, screenId, cancellationToken);
        }

        public async Task NotifyScreenSharingReadiedAsync(string screenId, CancellationToken cancellationToken)
        {
            if (Course.RemoteCourseId == 0L)
            {
                throw new InvalidOperationException();
            }
            await _userContext.NotifyScreenSharingReadiedAsync(Course.RemoteCourseId, screenId, cancellationToken);
        }

        public async Task<List<RemoteScreenSharingReadyState>> GetScreenSharingReadiedUsersAsync(string screenSharingId, CancellationToken cancellationToken)
        {
            // Unlike the notify methods, this query returns an empty list when there is no remote
            // course instead of throwing.
            if (Course.RemoteCourseId == 0L)
            {
                return new List<RemoteScreenSharingReadyState>();
            }
            return await _userContext.GetScreenSharingReadiedUsersAsync(Course.RemoteCourseId, screenSharingId, cancellationToken);
        }

        public async Task<RemoteUserGroupEx> GetUserGroupAsync(CancellationToken cancellationToken)
        {
            // Only the join code is fetched remotely; the id and name come from the local Course.
            string code = await _userContext.GetUserGroupCodeAsync(Course.RemoteUserGroupId, cancellationToken);
            return new RemoteUserGroupEx(Course.RemoteUserGroupId, Course.UserGroupName, code);
        }

        public async Task<int> CountUsersInGroupAsync(CancellationToken cancellationToken)
        {
            return await _userContext.CountUsersInGroupAsync(Course.RemoteUserGroupId, cancellationToken);
        }

        public async Task<bool> TryUpdateCourseDataAsync(CancellationToken cancellationToken)
        {
            try
            {
                // A refresh is attempted only after the course details have been loaded once;
                // before that it returns false without contacting the server.
                if (!_courseData.IsCourseDetailsLoaded)
                {
                    return false;
                }
                await UpdateCourseDataAsync(cancellationToken);
                return true;
            }
            catch (OperationCanceledException)
            {
                // Cancellation propagates to the caller, while any other failure is logged and
                // reported as false.
                throw;
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
                return false;
            }
        }

        private async Task OnUpdateCourseAttendanceRequested(CancellationToken cancellationToken)
        {
            // After disposal the heartbeat does nothing: it does not push, delay or touch the
            // server.
            if (_isDisposed)
            {
                return;
            }
            try
            {
                // Blocks until the network is reported available, so the attend or background call
                // is not made while offline.
                await _networkStatusMonitor.WaitAvailableAsync(cancellationToken);
                // With an activated window the user is marked as attending, using
                // AttendCourseTimeoutMinutes; otherwise the server is told the app is in the
                // background.
                if (_windowActivityMonitor.IsActivated)
                {
                    await _userContext.AttendCourseAsync(Course.RemoteCourseId, AttendCourseTimeoutMinutes, cancellationToken);
                }
                else
                {
                    await _userContext.EnterBackgroundAsync(cancellationToken);
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Network or server failures are only logged, so the push and delay below still
                // run.
                Log.Warn(ex);
            }
            // An empty payload is pushed even after a failure; a cancellation during the 30-minute
            // delay still propagates.
            _courseAttendanceUpdater.Push(Payload.Empty);
            await SmartTask.Delay(TimeSpan.FromMinutes(30.0), cancellationToken);
        }

        public async Task<OpenSubmissionList> ListOpenSubmissionsAsync(SubmissionTag legacyCurrentSubmission, CancellationToken token)
        {
            // Teachers always query the server; other roles do so only when the server supports
            // multiple submissions.
            if (SignedInUser.PersonalUser.Role != Role.Teacher)
            {
                ServerCapabilities capabilities = SignedInUser.GetCapabilities();
                if (!capabilities.IsMultiSubmissionSupported)
                {
                    if (legacyCurrentSubmission == null)
                    {
                        // On a legacy server without a current submission, null is returned rather
                        // than an empty list.
                        return null;
                    }
                    // The clock is built from the local time, so the single synthesized entry is
                    // stamped with the device's current time.
                    ServerClock clock = new ServerClock(DateTimeOffset.Now, null);
                    return new OpenSubmissionList(clock, new List<OpenSubmissionTag> { new OpenSubmissionTag(legacyCurrentSubmission.Number, legacyCurrentSubmission.Message, null, false, clock.ServerNow) }, false);
                }
            }
            return await _userContext.ListOpenSubmissionsAsync(Course.RemoteCourseId, token);
        }

        /// <summary>
        /// Because this is async void, the caller cannot observe exceptions, so all of them are
        /// caught here and cancellation is silently ignored; no token is passed to RunAsync.
        /// </summary>
        private async void ReloadCourseData()
        {
            if (_isDisposed)
            {
                return;
            }
            try
            {
                await _courseDataUpdater.RunAsync(new Func<CancellationToken, Task>(ReloadCourseDataCoreAsync));
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
        }

        public async Task UpdateCourseDataAsync(CancellationToken cancellationToken)
        {
            if (Course.RemoteCourseId == 0L)
            {
                // No remote course means there is nothing to refresh, so the call completes
                // without doing anything.
                return;
            }
            await _courseDataUpdater.RunAsync(new Func<CancellationToken, Task>(UpdateCourseDataCoreAsync), cancellationToken);
        }

        public async Task UpdateCourseDetailsAsync(CancellationToken cancellationToken)
        {
            if (Course.RemoteCourseId == 0L)
            {
                return;
            }
            await _courseDataUpdater.RunAsync(new Func<CancellationToken, Task>(UpdateCourseDetailsCoreAsync), cancellationToken);
        }
    }
}
