/*
 * Sends signed-in user requests to the server: join a user group, join a subject, create a subject
 * with a course, and subscribe a user group to a subject. Each method passes a lambda to
 * RunPersonalUserFunctionAsync, which supplies the user token. The lambda builds the URI from the
 * token's server information, puts the auth token in a multipart form and posts it through the
 * shared _httpClient. The response is disposed by the using block after EnsureSuccessStatusCode
 * runs and the body is read as a string and logged. The two subject-joining and subject-creating
 * calls also parse that body into a RemoteCourseCategory.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO.Compression;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Graphics.Imaging;
using Windows.Security.Cryptography;
using Windows.Security.Cryptography.Core;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Media.Imaging;
using Windows.Web.Http;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Exceptions;
using QuataTix.Models.Remote;

namespace QuataTix.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// Returns nothing on success; the response body is read only for the debug log.
        /// </summary>
        public async Task JoinUserGroupAsync(ISignedInUserCore signedInUser, Int64 groupId, CancellationToken cancellationToken)
        {
            using (var res = await RunPersonalUserFunctionAsync(
                async (userToken, cancelToken) =>
                {
                    // The auth token goes in the body under "join_key" and in the query as
                    // "auth_token", where the other user group calls take it; the group id fills the path.
                    var serverUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/user_groups/{1}/join?auth_token={0}", userToken.AuthToken, groupId);
                    var content = new HttpMultipartFormDataContent
                        {
                            {new HttpStringContent(userToken.AuthToken), "join_key"},
                        };
                    return await _httpClient.HookPostAsync(serverUri, content, cancelToken);
                }, signedInUser, cancellationToken))
            {
                // This runs before EnsureSuccessStatusCode so that an "already a member" reply
                // becomes an HttpAccessException carrying the localized Code_AlreadyBelongs
                // message instead of the generic status failure.
                if (res.StatusCode == HttpStatusCode.BadRequest)
                {
                    var errorResponse = await res.Content.ReadAsStringAsync().AsTask(cancellationToken);
                    Log.Debug(errorResponse);

                    JsonObject json;
                    // TryParse lets a 400 body that is not JSON, or that carries any other error
                    // code, fall through to EnsureSuccessStatusCode rather than throwing a parse
                    // error here.
                    if (JsonObject.TryParse(errorResponse, out json))
                    {
                        var errorCode = json.SafeGetNamedString("error");
                        // The comparison is exact and case-sensitive, so only this literal error
                        // text gets the localized message.
                        if (errorCode == "already a member")
                        {
                            throw new HttpAccessException(HResults.HTTP_E_STATUS_BAD_REQUEST, _resourceLoader.GetString("Code_AlreadyBelongs"));
                        }
                    }
                }

                EnsureSuccessStatusCode(res);

                var response = await res.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(response);
            }
        }

        #region 課題

        /// <summary>
        /// 参加させます。
        /// </summary>
        /// <param name="subject"></param>
        /// <param name="signedInUser"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> JoinSubjectAsync(ISignedInUserCore signedInUser, RemoteSubject subject,
            CancellationToken cancellationToken)
        {
            // The returned category is built around the subject passed in, and the courses listed
            // in the server's reply are added to it.
            using (var res = await RunPersonalUserFunctionAsync(
                async (userToken, cancelToken) => 
                {

                    var serverUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/subjects/{0}/join", subject.SubjectId);
                    // 参加元のauthを使用する。
                    var content = new HttpMultipartFormDataContent
                        {
                            {new HttpStringContent(userToken.AuthToken), "auth_token"},
                        };
                    return await _httpClient.HookPostAsync(serverUri, content, cancelToken);
                }, signedInUser, cancellationToken))
            {
                // Any non-success status throws here, before the body is parsed.
                EnsureSuccessStatusCode(res);

                var response = await res.Content.ReadAsStringAsync().AsTask(cancellationToken);

                Log.Debug(response);

                var category = new RemoteCourseCategory<RemoteSubject, RemoteUserGroup>(subject);
                // JsonObject.Parse throws on a body that is not valid JSON; the user-group join
                // uses TryParse instead.
                var json = JsonObject.Parse(response);
                // Each entry in "courses" becomes one course paired with its user group.
                foreach (var value in json.SafeGetNamedArray("courses"))
                {
                    // Cancellation is checked once per course entry, so a long list can be
                    // abandoned partway through.
                    cancellationToken.ThrowIfCancellationRequested();
                    var jsonCourse = value.SafeGetObject();
                    // Entries for which SafeGetObject returns null are skipped.
                    if (jsonCourse != null)
                    {
                        var courseId = jsonCourse.SafeGetNamedInt64("id");
                        var userGroupId = jsonCourse.SafeGetNamedInt64("user_group_id");
                        // A course is added only when both ids are nonzero. For example,
                        // {"id":5,"user_group_id":0} is skipped, and so is
                        // {"id":0,"user_group_id":3}.
                        if (courseId != 0 && userGroupId != 0)
                        {
                            var userGroupName = jsonCourse.SafeGetNamedString("user_group_name");
                            var timestamp = jsonCourse.SafeGetNamedDateTimeOffset("timestamp");
                            category.Add(new RemoteCourse<RemoteUserGroup>(courseId, timestamp,
                                new RemoteUserGroup(userGroupId, userGroupName)));
                        }
                    }
                }
                return category;
            }
        }

        /// <summary>
        /// Creates a subject with one course for the given user group in a single POST. It returns
        /// a category holding that subject and the one course.
        /// </summary>
        public async Task<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> CreateSubjectAndCourseAsync(
            ISignedInUserCore signedInUser, string subjectName, RemoteUserGroup userGroup,
            CancellationToken cancellationToken)
        {
            using (var res = await RunPersonalUserFunctionAsync(
                async (userToken, cancelToken) =>
                {
                    var serverUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses");
                    var content = new HttpMultipartFormDataContent
                        {
                            {new HttpStringContent(userToken.AuthToken), "auth_token"},
                            {new HttpStringContent(subjectName), "subject_name"},
                            {
                                new HttpStringContent(userGroup.GroupId.ToString(CultureInfo.InvariantCulture)),
                                "user_group_id"
                            },
                        };
                    return await _httpClient.HookPostAsync(serverUri, content, cancelToken);
                }, signedInUser, cancellationToken))
            {
                EnsureSuccessStatusCode(res);

                var response = await res.Content.ReadAsStringAsync().AsTask(cancellationToken);

                Log.Debug(response);

                var json = JsonObject.Parse(response);
                // Only the ids and the timestamp come from the response; the subject name comes
                // from the caller's argument.
                var courseId = json.SafeGetNamedInt64("course_id");
                var subjectId = json.SafeGetNamedInt64("subject_id");
                var courseTimestamp = json.SafeGetNamedDateTimeOffset("course_timestamp");
                // The new course is tied to the caller's userGroup object rather than to a group
                // read back from the server.
                return new RemoteCourseCategory<RemoteSubject, RemoteUserGroup>(new RemoteSubject(subjectId, subjectName))
                {
                    new RemoteCourse<RemoteUserGroup>(courseId, courseTimestamp, userGroup),
                };
            }
        }

        /// <summary>
        /// Posts the subject id in the path and the group id in the form. Once the status check
        /// passes, the reply is only logged.
        /// </summary>
        public async Task SubscribeSubjectAsync(RemoteSubject subject, RemoteUserGroup userGroup, ISignedInUserCore signedInUser,
            CancellationToken cancellationToken)
        {
            using (var res = await RunPersonalUserFunctionAsync(
                async (userToken, cancelToken) =>
                {
                    var serverUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/subjects/{0}/subscribe",
                        subject.SubjectId);
                    var content = new HttpMultipartFormDataContent
                        {
                            {new HttpStringContent(userToken.AuthToken), "auth_token"},
                            {
                                new HttpStringContent(userGroup.GroupId.ToString(CultureInfo.InvariantCulture)),
                                "user_group_id"
                            },
                        };
                    return await _httpClient.HookPostAsync(serverUri, content, cancelToken);
                }, signedInUser, cancellationToken))
            {
                EnsureSuccessStatusCode(res);

                var response = await res.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(response);
            }
        }
        #endregion
    }
}
