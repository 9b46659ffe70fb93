/*
 * Loads one course's details from the server and records attendance, either for a given course or
 * for self-study. Each public method hands `RunPersonalUserFunctionAsync` a lambda that receives
 * the user's token and a cancel token and builds the HTTP request from them. Each method then
 * checks the status of the response, which the using block disposes. The GET path goes on to
 * `PerseCourseDetailsAsync`, which turns the JSON body into a `RemoteCourseDetails`; the two
 * attend paths send multipart POSTs and return nothing.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Models.Remote;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Networking;
using Windows.Networking.Connectivity;
using Windows.Networking.Sockets;
using Windows.Web.Http;
using Windows.Web.Http.Headers;

namespace QuataTix.Services.Remote
{
    using DravoNia.Foundation; // its OrderedDictionary, before the framework's
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        public async Task<RemoteCourseDetails> GetCourseDetailsAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
        {
            // A course id of 0 gets an empty `RemoteCourseDetails` with no request sent: empty
            // name and message, no teachers or students, submission number 0, a material root with
            // id 0 and no folders, and every flag false.
            if (courseId == 0) { return new RemoteCourseDetails(String.Empty, new OrderedDictionary<Int64, RemoteUser>(), new OrderedDictionary<Int64, RemoteUser>(), false, String.Empty, 0, new RemoteMaterialBoxRoot(0, new List<RemoteMaterialBoxFolder>()), false, false); }

            // The format arguments fill `{0}` with the auth token and `{1}` with the course id, so
            // the token travels in the query string; for course 42 the path becomes
            // `/api/courses/42?auth_token=` followed by the token.
            using (HttpResponseMessage response = await RunPersonalUserFunctionAsync(
                (userToken, cancelToken) => _httpClient.HookGetAsync(
                    ServerApiUriBuilder.GetSignedInServerApiUri(
                        userToken.ServerInformation,
                        "/api/courses/{1}?auth_token={0}",
                        userToken.AuthToken,
                        courseId),
                    cancelToken),
                user,
                cancellationToken)
                                                                                   )
            {
                // The status is checked first, so an error body is never parsed as course data.
                EnsureSuccessStatusCode(response);
                // Parsing reads the response content, so it must finish inside the using block,
                // before the response is disposed.
                return await PerseCourseDetailsAsync(user, response, cancellationToken);
            }
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        private async Task<RemoteCourseDetails> PerseCourseDetailsAsync(ISignedInUserCore user, HttpResponseMessage response, CancellationToken cancellationToken)
        {
            // The cancellation token also covers reading the body, and the raw JSON is written to
            // the debug log before it is parsed.
            string json = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
            Log.Debug(json);
            JsonObject courseDetails = JsonObject.Parse(json);
            // Every SafeGet call here passes a fallback value of null, 0 or false as its second
            // argument.
            string courseName = courseDetails.SafeGetNamedString("name", null);

            // Teachers are keyed by their `id` field, and each teacher's sign-in id pairs the JSON
            // `username` with the signed-in user's own domain.
            JsonArray jsonTeachers = courseDetails.SafeGetNamedArray("teachers", null);
            OrderedDictionary<Int64, RemoteUser> teachers = new OrderedDictionary<long, RemoteUser>();
            foreach (var teacherValue in jsonTeachers)
            {
                JsonObject jsonTeacher = teacherValue.SafeGetObject(null);
                // Array entries that yield no object are skipped instead of producing an empty
                // teacher.
                if (jsonTeacher == null) { continue; }
                RemoteUser teacher = new RemoteUser
                    (new SignInId
                        (jsonTeacher.SafeGetNamedString("username", null), user.PersonalUser.SignInId.Domain),
                        jsonTeacher.SafeGetNamedInt64("id", 0),
                        jsonTeacher.SafeGetNamedString("first_name", null),
                        jsonTeacher.SafeGetNamedString("last_name", null),
                        jsonTeacher.SafeGetNamedString("lang", null),
                        Role.Teacher,
                        jsonTeacher.SafeGetNamedString("sort_key", null));
                teachers.Add(teacher.Id, teacher);
            }

            // Students are built the same way as teachers, differing only in the `Role.Student`
            // value.
            JsonArray jsonStudents = courseDetails.SafeGetNamedArray("students", null);
            OrderedDictionary<Int64, RemoteUser> students = new OrderedDictionary<long, RemoteUser>();
            foreach (var studentValue in jsonStudents)
            {
                JsonObject jsonStudent = studentValue.SafeGetObject(null);
                if (jsonStudent == null) { continue; }
                RemoteUser student = new RemoteUser
                    (new SignInId
                        (jsonStudent.SafeGetNamedString("username", null), user.PersonalUser.SignInId.Domain),
                        jsonStudent.SafeGetNamedInt64("id", 0),
                        jsonStudent.SafeGetNamedString("first_name", null),
                        jsonStudent.SafeGetNamedString("last_name", null),
                        jsonStudent.SafeGetNamedString("lang", null),
                        Role.Student,
                        jsonStudent.SafeGetNamedString("sort_key", null));
                // The dictionary key is the id read from JSON, so an entry without `id` is keyed
                // by the fallback 0.
                students.Add(student.Id, student);
            }

            bool isSubmissionOpen = courseDetails.SafeGetNamedBoolean("is_submission_open", false);
            string submissionMessage = courseDetails.SafeGetNamedString("submission_message", null);
            Int64 currentSubmissionNumber = courseDetails.SafeGetNamedInt64("current_submission_number", 0);

            // `document_groups` holds the material box layout: `common_group_id` becomes the root
            // id, and every object in `class_group_ids` becomes a folder from its `id` and `name`.
            JsonObject materialBoxRootGroup = courseDetails.SafeGetNamedObject("document_groups", null);
            Int64 materialBoxRootGroupId = materialBoxRootGroup.SafeGetNamedInt64("common_group_id", 0);
            List<RemoteMaterialBoxFolder> materialBoxFolders = materialBoxRootGroup
                .SafeGetNamedArray("class_group_ids", null)
                .Select(entry => entry.SafeGetObject(null))
                .Select(entry => new RemoteMaterialBoxFolder
                    (entry.SafeGetNamedInt64("id", 0),
                    entry.SafeGetNamedString("name", null)))
                .ToList();

            RemoteMaterialBoxRoot materialBoxRoot = new RemoteMaterialBoxRoot(materialBoxRootGroupId, materialBoxFolders);

            bool isTunnelEnabled = courseDetails.SafeGetNamedBoolean("is_tunnel_enabled", false);

            bool isScreenLocked = courseDetails.SafeGetNamedBoolean("is_screen_locked", false);

            // The arguments follow the same constructor order as the empty result returned for
            // course id 0.
            return new RemoteCourseDetails(courseName, teachers, students, isSubmissionOpen, submissionMessage, currentSubmissionNumber, materialBoxRoot, isTunnelEnabled, isScreenLocked);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public async Task AttendCourseAsync(ISignedInUserCore user, long courseId, int timeoutMinutes, CancellationToken cancellationToken)
        {
            // Unlike the GET call, this request carries the auth token as a multipart form field
            // rather than in the URI.
            using (HttpResponseMessage response = await RunPersonalUserFunctionAsync(
                (userToken, cancelToken) =>
                {
                    Uri uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                        userToken.ServerInformation,
                        "/api/courses/{0}/attend",
                        courseId);
                    // The content is built inside the lambda from the token passed to it, so every
                    // invocation gets its own form.
                    HttpMultipartFormDataContent content = new HttpMultipartFormDataContent()
                    {
                        { new HttpStringContent(userToken.AuthToken), "auth_token" },
                    };
                    // A timeout field is sent only for a positive value: 30 sends "30", while 0 or
                    // -5 sends no field at all.
                    if (timeoutMinutes > 0)
                    {
                        // The invariant culture keeps the number as plain digits whatever the
                        // device's regional settings are.
                        content.Add(new HttpStringContent(timeoutMinutes.ToString(CultureInfo.InvariantCulture)), "timeout");
                    }
                    return _httpClient.HookPostAsync(uri, content, cancelToken);
                },
                user,
                cancellationToken)
                                                                                   )
            {
                // Success is the only result, since the response body is never read.
                EnsureSuccessStatusCode(response);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public async Task AttendSelfStudyCourseAsync(ISignedInUserCore user, int timeoutMinutes, CancellationToken cancellationToken)
        {
            // The request matches `AttendCourseAsync` except that the path names no course id.
            using (HttpResponseMessage response = await RunPersonalUserFunctionAsync(
                (userToken, cancelToken) =>
                {
                    // The path has no placeholders, so no format arguments follow it.
                    Uri uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                        userToken.ServerInformation,
                        "/api/courses/self-study/attend");
                    HttpMultipartFormDataContent content = new HttpMultipartFormDataContent()
                    {
                        { new HttpStringContent(userToken.AuthToken), "auth_token" },
                    };
                    if (timeoutMinutes > 0)
                    {
                        // The same positive-only rule applies here, for example 15 is sent as
                        // "15".
                        content.Add(new HttpStringContent(timeoutMinutes.ToString(CultureInfo.InvariantCulture)), "timeout");
                    }
                    return _httpClient.HookPostAsync(uri, content, cancelToken);
                },
                user,
                cancellationToken)
                                                                                   )
            {
                // A failed status is reported through `EnsureSuccessStatusCode`, and the response
                // is disposed when the using block exits.
                EnsureSuccessStatusCode(response);
            }
        }
    }
}
