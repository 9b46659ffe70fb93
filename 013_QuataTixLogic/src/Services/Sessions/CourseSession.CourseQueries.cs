/*
 * Answers a course session's queries: the screen-unlock request, the teacher and student lists,
 * the material tree, user statuses, the submission tag and the tunnel flag. Most methods first
 * bring the shared _courseData up to date through LoadCourseDataAsync, PreloadAsync or
 * UpdateCourseDataAsync, then read one field from it. Teacher lists and user statuses are fetched
 * through _userContext instead. A RemoteCourseId of 0 yields an empty list without any remote
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Materials;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Submissions;
using QuataTix.Logic.Services.Remote;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class CourseSession : ICourseSession, IResourceResolver, IAssetResolver, ISignedInToken, IDocumentResolver, ICourseUserGroupWatcher, DravoNia.Foundation.IAsyncDisposable, IRemoteNotificationCallback
    {
        #region Student

        /// <summary>
        /// Grants the unlock unless freshly updated course data says the screen is locked; when
        /// granted with a subscription, the channel is told the screen is unlocked.
        /// </summary>
        public async Task<Boolean> RequestUnlockScreenAsync(CancellationToken cancellationToken)
        {
            // Without a subscription there is no channel to notify, so the request is granted at
            // once.
            if (_subscription == null)
            {
                return true;
            }

            try
            {
                await UpdateCourseDataAsync(cancellationToken);

                // A missing lock flag after the update counts as unlocked, the same as false.
                if (!_courseData.IsScreenLocked.HasValue)
                {
                    _subscription.Channel.OnScreenLockNotified(new ScreenLockNotification(false));

                    return true;
                }

                if (_courseData.IsScreenLocked.Value)
                {
                    return false;
                }

                _subscription.Channel.OnScreenLockNotified(new ScreenLockNotification(false));

                return true;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Log.Warn(ex);

                return false;
            }
        }

        #endregion

        #region RetrieveCourseAsync

        public async Task<List<RemoteUser>> RetrieveTeachersAsync(CancellationToken cancellationToken)
        {
            // Zero means the course has no remote counterpart, so an empty list is returned.
            if (this.Course.RemoteCourseId == 0)
            {
                return new List<RemoteUser>();
            }

            var users = await _userContext.GetTemporaryTeachersInCourseAsync(this.Course.RemoteCourseId, cancellationToken);

            return users;
        }

        public async Task<List<RemoteUser>> RetrieveStudentsAsync(CancellationToken cancellationToken)
        {
            await LoadCourseDataAsync(cancellationToken);

            // ToList gives the caller its own list, separate from the Students sequence held in
            // _courseData.
            var students = _courseData.Students.ToList();

            return students;
        }

        public async Task<MaterialBoxRoot> RetrieveMaterialAsync(CancellationToken cancellationToken)
        {
            await LoadCourseDataAsync(cancellationToken);

            return _courseData.MaterialBoxRoot;
        }

        public async Task<List<UserStatusInfo>> RetrieveUserStatusInfosAsync(CancellationToken cancellationToken, Boolean withoutMe)
        {
            // Same zero-id rule as RetrieveTeachersAsync: empty result, and the status proxy is
            // not used.
            if (this.Course.RemoteCourseId == 0)
            {
                return new List<UserStatusInfo>();
            }

            var userStatusInfos = await _userStatusProxy.RunAsync(async cancelToken =>
            {
                var authenticatedUserId = this.SignedInUser.PersonalUser.Id;

                var remoteTeacherStatuses = await _userContext
                    .ListTeacherStatusAsync(this.Course.RemoteCourseId, cancellationToken);

                var remoteStudentStatuses = await _userContext
                    .ListStudentStatusAsync(this.Course.RemoteCourseId, cancellationToken);

                var retval = new List<UserStatusInfo>();

                // Teachers are added before students; with withoutMe set, the signed-in user's id
                // is skipped in both loops.
                foreach (var teacher in remoteTeacherStatuses)
                {
                    if (withoutMe && teacher.Id == authenticatedUserId)
                    {
                        continue;
                    }

                    // Each status triggers its own RetrieveUserAsync call, awaited one at a time,
                    // so the total time grows with the number of users.
                    var remoteTeacher = await this.RetrieveUserAsync(teacher.Id, cancellationToken);
                    retval.Add(new UserStatusInfo(teacher.Id, remoteTeacher, teacher.Status));
                }

                foreach (var student in remoteStudentStatuses)
                {
                    if (withoutMe && student.Id == authenticatedUserId)
                    {
                        continue;
                    }

                    var remoteStudent = await this.RetrieveUserAsync(student.Id, cancellationToken);
                    retval.Add(new UserStatusInfo(student.Id, remoteStudent, student.Status));
                }

                return retval;
            }, cancellationToken);

            return userStatusInfos;
        }

        #endregion

        #region PreloadAsync

        public async Task<SubmissionTag> GetCurrentSubmissionTagAsync(CancellationToken cancellationToken)
        {
            // Reads the tag after LoadCourseDataAsync, whereas GetMaterialFileInfoAsync goes
            // through PreloadAsync.
            await this.LoadCourseDataAsync(cancellationToken);

            var submissionInfo = _courseData.LegacyCurrentSubmission;

            return submissionInfo;
        }

        public async Task<OpenSubmissionInfo> GetMaterialFileInfoAsync(CancellationToken cancellationToken)
        {
            await this.PreloadAsync(cancellationToken);

            var openSubmissionInfo = _courseData.GetOpenSubmissionInfo();

            return openSubmissionInfo;
        }

        public async Task<Boolean> IsTunnelEnabledAsync(CancellationToken cancellationToken)
        {
            // Forces an update; a flag still unknown afterwards throws UnexpectedException rather
            // than returning a default.
            await UpdateCourseDataAsync(cancellationToken);

            if (_courseData.IsTunnelEnabled.HasValue == false)
            {
                throw new UnexpectedException();
            }

            return _courseData.IsTunnelEnabled.Value;
        }

        public async Task<bool?> GetIsTunnelEnabledCached(CancellationToken cancellationToken)
        {
            // Unlike IsTunnelEnabledAsync this only preloads and passes an unknown flag through as
            // null.
            await PreloadAsync(cancellationToken);

            return _courseData.IsTunnelEnabled;
        }

        #endregion
    }
}
