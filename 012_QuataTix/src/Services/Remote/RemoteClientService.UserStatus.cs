/*
 * Fetches a course's list of user statuses from the server, once in a teacher-status form and once
 * in a user-status form. Each public method builds a signed-in API URI from the caller's token and
 * the course id, and sends a GET through RunPersonalUserFunctionAsync. It then checks the status
 * code and passes the response to the shared parser, which turns the JSON array body into
 * RemoteUserStatusInfo items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Foundation;
using Windows.Storage.Streams;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Models.Remote;
using Windows.Web.Http;
using Windows.Web.Http.Headers;

namespace QuataTix.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {

        //
        // Parse utility methods
        //
        static async Task<List<RemoteUserStatusInfo>> PerseUserStatusAsync(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            // AsTask with the token lets the caller cancel while the body is being read.
            var text = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
            Log.Debug(text);
            // The body must be a top-level JSON array. Each element maps to one entry in the same
            // order, and an empty array gives an empty list.
            return JsonArray.Parse(text)
                .Select(entry =>
                {
                    var entryObject = entry.SafeGetObject();
                    var id = entryObject.SafeGetNamedInt64("id");
                    // The "status" string is mapped through RemoteUserStatusExtension rather than
                    // being stored as raw text.
                    var studentStatus = RemoteUserStatusExtension.UserStatusFromString(entryObject.SafeGetNamedString("status"));
                    return new RemoteUserStatusInfo(id, studentStatus);
                })
                .ToList();
        }

        //
        // [Student] GET /api/courses/{course_id}/teacher_status
        //
        public async Task<List<RemoteUserStatusInfo>> ListTeacherStatusAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
        {
            using (var response = await RunPersonalUserFunctionAsync(
                (userToken, cancelToken) =>
                {
                    // By argument order, {1} takes courseId and {0} the token. For course 42 the
                    // path is /api/courses/42/teacher_status?auth_token=….
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{1}/teacher_status?auth_token={0}", userToken.AuthToken, courseId);
                    return _httpClient.HookGetAsync(uri, cancelToken);
                },
                user,
                cancellationToken))
            {
                // The status is checked first, so an error body is never parsed as a status array.
                EnsureSuccessStatusCode(response);
                // The task is awaited inside the using block so the response stays undisposed
                // until its content has been read.
                return await PerseUserStatusAsync(response, cancellationToken);
            }
        }

        //
        // [Teacher] GET /api/courses/{course_id}/user_status
        //
        public async Task<List<RemoteUserStatusInfo>> ListStudentStatusAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
        {
            using (var response = await RunPersonalUserFunctionAsync(
                (userToken, cancelToken) =>
                {
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{1}/user_status?auth_token={0}", userToken.AuthToken, courseId);
                    return _httpClient.HookGetAsync(uri, cancelToken);
                },
                user,
                cancellationToken))
            {
                EnsureSuccessStatusCode(response);
                return await PerseUserStatusAsync(response, cancellationToken);
            }
        }
    }
}
