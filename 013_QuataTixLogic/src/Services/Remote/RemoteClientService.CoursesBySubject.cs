/*
 * Fetches a signed-in user's courses from the server, either the school-wide list or the teacher
 * list, current or archived, and groups them by subject. Each public method passes a private
 * request builder to RunPersonalUserFunctionAsync together with the user, which supplies the
 * token. The reply is then parsed by PerseCoursesGroupBySubjectAsync and disposed.
 * ListCoursesInSchoolAsync and ListCoursesInSchoolForTeacherUserAsync throw on a non-success
 * status. TryListCoursesInSchoolAsync instead returns null, except that cancellation and
 * SignedOutException still propagate.
 */
using DravoNia;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Models.Local;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Remote.Contracts;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Data.Json;
using Windows.Web.Http;
using Windows.Web.Http.Headers;
using Windows.Networking.Connectivity;
using QuataTix.Logic.Services.Remote.HttpReplaying;

namespace QuataTix.Logic.Services.Remote
{
    #region RemoteClientService

    /// <summary>
    /// クライアントサービスの実装クラス。
    /// </summary>
    public sealed partial class RemoteClientService
    {
        /// <summary>
        /// The archive flag selects the archive path: false requests /api/courses/school and true
        /// requests /api/courses/archive/school. In both cases the auth token goes to the {0} slot
        /// of the auth_token query parameter.
        /// </summary>
        private async Task<HttpResponseMessage> UncheckListCoursesInSchoolAsync(SignedInToken token, bool archive, CancellationToken cancellationToken)
        {
            //Archived課題表示の適用（隠す）
            var apiurl = !archive
                ? ServerApiUriBuilder.GetSignedInServerApiUri(token.ServerInformation, "/api/courses/school?auth_token={0}", token.AuthToken)
                : ServerApiUriBuilder.GetSignedInServerApiUri(token.ServerInformation, "/api/courses/archive/school?auth_token={0}", token.AuthToken);

            return await _httpClient.HookGetAsync(apiurl, cancellationToken);
        }

        public async Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> ListCoursesInSchoolAsync(bool archive, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            // The response stays alive until parsing finishes, because the using block disposes it
            // only after the body has been read.
            using (var response = await RunPersonalUserFunctionAsync(
                (userToken, cancelToken) => this.UncheckListCoursesInSchoolAsync(userToken, archive, cancelToken),
                user,
                cancellationToken))
            {
                // Any non-success status throws here, before the body is parsed.
                this.EnsureSuccessStatusCode(response);

                return await PerseCoursesGroupBySubjectAsync(response, cancellationToken);
            }
        }

        public async Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> TryListCoursesInSchoolAsync(bool archive, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            try
            {
                using (var response = await RunPersonalUserFunctionAsync(
                    (userToken, cancelToken) => this.UncheckListCoursesInSchoolAsync(userToken, archive, cancelToken),
                    user,
                    cancellationToken))
                {
                    // A failed status yields null instead of an exception, so callers must treat
                    // null as "no data".
                    if (!this.IsSuccessStatusCode(response))
                    {
                        return null;
                    }

                    return await PerseCoursesGroupBySubjectAsync(response, cancellationToken);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown so that it is not turned into a null result by the
                // general catch below.
                throw;
            }
            catch (SignedOutException)
            {
                // Sign-out is also rethrown, so that callers can react to it instead of seeing an
                // ordinary empty result.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure, including a body that is not valid JSON, is logged as a
                // warning and turned into null.
                Log.Warn(ex);

                return null;
            }
        }

        /// <summary>
        /// This matches the school request except for the path: false uses /api/courses/teacher and
        /// true uses /api/courses/archive/teacher.
        /// </summary>
        private async Task<HttpResponseMessage> UncheckListCoursesForTeacherAsync(SignedInToken token, bool archive, CancellationToken cancellationToken)
        {
            //Archived課題表示の適用（隠す）
            var apiurl = !archive
                ? ServerApiUriBuilder.GetSignedInServerApiUri(token.ServerInformation, "/api/courses/teacher?auth_token={0}", token.AuthToken)
                : ServerApiUriBuilder.GetSignedInServerApiUri(token.ServerInformation, "/api/courses/archive/teacher?auth_token={0}", token.AuthToken);

            return await _httpClient.HookGetAsync(apiurl, cancellationToken);
        }

        public async Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> ListCoursesInSchoolForTeacherUserAsync(bool archive, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            using (var response = await RunPersonalUserFunctionAsync(
                (userToken, cancelToken) => this.UncheckListCoursesForTeacherAsync(userToken, archive, cancelToken),
                user,
                cancellationToken))
            {
                this.EnsureSuccessStatusCode(response);

                return await PerseCoursesGroupBySubjectAsync(response, cancellationToken);
            }
        }

        #region PerseSubjects, PerseCourses, PerseCoursesInSchool

        /// <summary>
        /// The body must be a top-level JSON array, since JsonArray.Parse throws otherwise. Each
        /// usable array item becomes one category holding its courses. For example,
        /// [{"subject_id":5,"subject_name":"A","courses":[{"course_id":0,"user_group_id":3}]}]
        /// produces one category for subject 5 with no courses, because that course lacks an id.
        /// </summary>
        private static async Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> PerseCoursesGroupBySubjectAsync(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            // AsTask with the token lets a cancel request abort the body read itself.
            var responseString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
            // The whole raw body is written to the debug log.
            Log.Debug(responseString);
            var jobj = JsonArray.Parse(responseString);

            var result = new List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>();

            //科目一つずつの単位
            foreach (var subject in jobj)
            {
                // Cancellation is checked before each subject, so a long list can be stopped
                // partway through.
                cancellationToken.ThrowIfCancellationRequested();

                var subjectObj = subject.SafeGetObject();
                if (subjectObj == null) continue;

                //科目ID
                var subjectId = subjectObj.SafeGetNamedInt64("subject_id", 0);
                // A missing subject_id falls back to 0, so missing and zero ids are both skipped.
                if (subjectId == 0) continue; //科目IDが無いとだめだよ
                //科目名
                var subjectName = subjectObj.SafeGetNamedString("subject_name");

                var courseCategory = new RemoteCourseCategory<RemoteSubject, RemoteUserGroup>(new RemoteSubject(subjectId, subjectName));

                foreach (var course in subjectObj.SafeGetNamedArray("courses"))
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    var courseObj = course.SafeGetObject();
                    if (courseObj == null) continue;

                    //講義ID
                    var courseId = courseObj.SafeGetNamedInt64("course_id", 0);
                    //ユーザーグループID
                    var userGroupId = courseObj.SafeGetNamedInt64("user_group_id", 0);
                    // A course is kept only when both its course id and its user group id are
                    // non-zero.
                    if (courseId == 0 || userGroupId == 0) continue; //講義ID、ユーザーグループIDが無いとだめだよ
                    //ユーザーグループ名
                    var userGroupName = courseObj.SafeGetNamedString("user_group_name");
                    var timestamp = courseObj.SafeGetNamedDateTimeOffset("timestamp");

                    courseCategory.Add(new RemoteCourse<RemoteUserGroup>(courseId, timestamp, new RemoteUserGroup(userGroupId, userGroupName)));
                }

                // The category is added even when none of its courses survived the filtering.
                result.Add(courseCategory);
            }

            return result;
        }

        #endregion
    }

    #endregion
}
