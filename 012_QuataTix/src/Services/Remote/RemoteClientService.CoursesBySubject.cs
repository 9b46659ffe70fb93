/*
 * Fetches the course list from the server, either for the whole school or only for the signed-in
 * teacher, from either the current or the archived set, and groups the courses by subject. Each
 * public list method passes an Uncheck method to RunPersonalUserFunctionAsync, which supplies the
 * user's token. The Uncheck method builds the URL with the auth token in the query and sends a
 * GET. PerseCoursesGroupBySubjectAsync then reads the JSON body before the response is disposed.
 * The Try variant returns null on a non-success status or on most errors, but rethrows
 * cancellation and sign-out.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Exceptions;
using QuataTix.Models;
using QuataTix.Models.Remote;
using Microsoft.Graphics.Canvas;
using Windows.Data.Json;
using Windows.Storage;
using Windows.UI;
using Windows.UI.Popups;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.Web.Http;
using Windows.Web.Http.Headers;

namespace QuataTix.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// Unlike the Try variant, a non-success status throws from EnsureSuccessStatusCode instead
        /// of yielding null.
        /// </summary>
        public async Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> ListCoursesInSchoolAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken)
        {
            using (var response = await RunPersonalUserFunctionAsync(
                (userToken, cancelToken) => UncheckListCoursesInSchoolAsync(userToken, archive, cancelToken),
                user, cancellationToken))
            {
                EnsureSuccessStatusCode(response);
                return await PerseCoursesGroupBySubjectAsync(response, cancellationToken);
            }
        }

        /// <summary>
        /// Null here means either a non-success status or a caught failure, so callers cannot tell
        /// the two apart.
        /// </summary>
        public async Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> TryListCoursesInSchoolAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken)
        {
            try
            {
                using (var response = await RunPersonalUserFunctionAsync(
                    (userToken, cancelToken) => UncheckListCoursesInSchoolAsync(userToken, archive, cancelToken),
                    user, cancellationToken))
                {
                    if (!IsSuccessStatusCode(response))
                        return null;
                    return await PerseCoursesGroupBySubjectAsync(response, cancellationToken);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation propagates unchanged rather than being logged and turned into null
                // like other failures.
                throw;
            }
            catch (SignedOutException)
            {
                // Sign-out is also rethrown, so the caller sees it instead of an empty-looking
                // null result.
                throw;
            }
            catch (Exception ex)
            {
                // Every other exception, including a JSON parse failure, is logged as a warning
                // and reported as null.
                Log.Warn(ex);
                return null;
            }
        }

        public async Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> ListCoursesForTeacherAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken)
        {
            using (var response = await RunPersonalUserFunctionAsync(
                (userToken, cancelToken) => UncheckListCoursesForTeacherAsync(userToken, archive, cancelToken),
                user, cancellationToken))
            {
                EnsureSuccessStatusCode(response);
                return await PerseCoursesGroupBySubjectAsync(response, cancellationToken);
            }
        }

        public async Task<HttpResponseMessage> UncheckListCoursesInSchoolAsync(SignedInToken token, bool archive, CancellationToken cancellationToken)
        {
            // For example, archive true selects /api/courses/archive/school with the auth token
            // filling the {0} slot of the query.
            var uri = archive
                ? ServerApiUriBuilder.GetSignedInServerApiUri(token.ServerInformation, "/api/courses/archive/school?auth_token={0}", token.AuthToken)
                : ServerApiUriBuilder.GetSignedInServerApiUri(token.ServerInformation, "/api/courses/school?auth_token={0}", token.AuthToken);
            return await _httpClient.HookGetAsync(uri, cancellationToken);
        }

        public async Task<HttpResponseMessage> UncheckListCoursesForTeacherAsync(SignedInToken token, bool archive, CancellationToken cancellationToken)
        {
            var uri = archive
                ? ServerApiUriBuilder.GetSignedInServerApiUri(token.ServerInformation, "/api/courses/archive/teacher?auth_token={0}", token.AuthToken)
                : ServerApiUriBuilder.GetSignedInServerApiUri(token.ServerInformation, "/api/courses/teacher?auth_token={0}", token.AuthToken);
            return await _httpClient.HookGetAsync(uri, cancellationToken);
        }

        /// <summary>
        /// The body is read as a JSON array of subject objects, each holding subject_id,
        /// subject_name and a courses array. Each kept subject becomes one category whose items are
        /// its courses.
        /// </summary>
        private static async Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> PerseCoursesGroupBySubjectAsync(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            var responseBodyText = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
            Log.Debug(responseBodyText);
            
            // Parse throws if the body is not a JSON array, so the result is an exception, not an
            // empty list.
            var jsonArray = JsonArray.Parse(responseBodyText);
            var courses = new List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>();
            foreach (var element in jsonArray)
            {
                // Cancellation is checked once per subject and again per course, so a long reply
                // can be abandoned partway through.
                cancellationToken.ThrowIfCancellationRequested();
                var jsonObject = element.SafeGetObject();
                if (jsonObject == null)
                    continue;
                var subjectId = jsonObject.SafeGetNamedInt64("subject_id");
                // A subject_id of 0 drops the whole subject, including all of its courses.
                if (subjectId == 0)
                    continue;
                var subjectName = jsonObject.SafeGetNamedString("subject_name");
                var course = new RemoteCourseCategory<RemoteSubject, RemoteUserGroup>(
                    new RemoteSubject(subjectId, subjectName));
                foreach (var cource in jsonObject.SafeGetNamedArray("courses"))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    var courceObject = cource.SafeGetObject();
                    if (courceObject == null)
                        continue;
                    var id = courceObject.SafeGetNamedInt64("course_id");
                    var userGroupId = courceObject.SafeGetNamedInt64("user_group_id");
                    // A course is dropped if either id is 0, while the rest of the subject's
                    // courses are kept. For example, course_id 5 with user_group_id 0 is skipped.
                    if (id == 0 || userGroupId == 0)
                        continue;
                    var userGroupName = courceObject.SafeGetNamedString("user_group_name");
                    var timestamp = courceObject.SafeGetNamedDateTimeOffset("timestamp");
                    course.Add(new RemoteCourse<RemoteUserGroup>(id, timestamp,
                        new RemoteUserGroup(userGroupId, userGroupName)));

                }
                // The subject is added even when every one of its courses was skipped, so a
                // category can come back empty.
                courses.Add(course);
            }
            return courses;
        }
    }
}
