/*
 * Fetches course lists, course details and course attendance from the signed-in server API. Each
 * request is built inside a lambda that RunPersonalUserFunctionAsync calls with the user's token.
 * The course details JSON is parsed into teachers, students, submission state, material box
 * folders and the tunnel and screen-lock flags. Listing courses logs most failures and returns
 * null, but lets cancellation and sign-out through. Details and attendance use
 * EnsureSuccessStatusCode and let errors reach the caller, and every response is disposed once its
 * status or body has been read.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Models.Remote;
using Windows.Data.Json;
using Windows.Storage.Streams;
using Windows.Web.Http;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Logic.Exceptions;

namespace QuataTix.Logic.Services.Remote
{
    /// <summary>
    /// このクラスは、リモートサーバにHTTPリクエストを送信します。
    /// </summary>
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        #region HTTP request functions

        /// <summary>Perses course details asynchronously.</summary>
        /// <param name="user">The <see cref="ISignedInUserCore"/>.</param>
        /// <param name="response">The HTTP response message returned by the course-details api.</param>        
        /// <param name="cancellationToken">A cancellation token.</param>
        /// <returns>The course details.</returns>
        private async Task<RemoteCourseDetails> PerseCourseDetailsAsync(ISignedInUserCore user,
            HttpResponseMessage response, CancellationToken cancellationToken)
        {
            // Reads the whole body as one string; the token reaches this WinRT read only through
            // AsTask.
            var content = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);

            Log.Debug(content);

            // Invalid JSON makes Parse throw, and nothing here catches it, so the error reaches
            // the caller of GetCourseDetailsAsync.
            var resultJson = JsonObject.Parse(content);

            // Course name
            var name = resultJson.SafeGetNamedString("name");

            // Teachers.
            var teachersJson = resultJson.SafeGetNamedArray("teachers");
            // Keyed by the server's numeric user id in response order; the response only gives a
            // username, so each SignInId takes its domain from the signed-in user.
            var teachers = new OrderedDictionary<long, RemoteUser>();
            foreach (var item in teachersJson)
            {
                var itemJson = item.SafeGetObject();
                // Entries for which SafeGetObject gives null are skipped, so one odd entry does
                // not fail the whole parse.
                if (itemJson == null)
                    continue;

                var row = new RemoteUser(
                    new SignInId(itemJson.SafeGetNamedString("username"), user.PersonalUser.SignInId.Domain),
                    itemJson.SafeGetNamedInt64("id"),
                    itemJson.SafeGetNamedString("first_name"),
                    itemJson.SafeGetNamedString("last_name"),
                    itemJson.SafeGetNamedString("lang"),
                    Role.Teacher);
                teachers.Add(row.Id, row);
            }

            // Students.
            var studentsJson = resultJson.SafeGetNamedArray("students");
            // Built the same way as the teachers, and only the role differs, so a change to one
            // loop usually belongs in both.
            var students = new OrderedDictionary<long, RemoteUser>();
            foreach (var item in studentsJson)
            {
                var itemJson = item.SafeGetObject();
                if (itemJson == null)
                    continue;

                var row = new RemoteUser(
                    new SignInId(itemJson.SafeGetNamedString("username"), user.PersonalUser.SignInId.Domain),
                    itemJson.SafeGetNamedInt64("id"),
                    itemJson.SafeGetNamedString("first_name"),
                    itemJson.SafeGetNamedString("last_name"),
                    itemJson.SafeGetNamedString("lang"),
                    Role.Student);
                students.Add(row.Id, row);
            }

            // Document submission.
            var isDocumentSubmissionOpen = resultJson.SafeGetNamedBoolean("is_submission_open");
            // The submission message and number are read whether or not submission is open.
            var documentSubmissionMessage = resultJson.SafeGetNamedString("submission_message");
            var documentSubmissionNumber = resultJson.SafeGetNamedInt64("current_submission_number");

            // Material box.
            var documentGroupsJson = resultJson.SafeGetNamedObject("document_groups");
            var commonFolderId = documentGroupsJson.SafeGetNamedInt64("common_group_id");
            // Each object in class_group_ids becomes one folder from its id and name;
            // common_group_id is kept apart as the root's own folder id.
            var remoteMaterialBoxFolders = documentGroupsJson
                .SafeGetNamedArray("class_group_ids")
                .Select(entry => entry.SafeGetObject())
                .Select(entry => new RemoteMaterialBoxFolder(
                    entry.SafeGetNamedInt64("id"),
                    entry.SafeGetNamedString("name")))
                .ToList();
            var remoteMaterialBox =
                new RemoteMaterialBoxRoot(
                    commonFolderId,
                    remoteMaterialBoxFolders);

            // Tunnel.
            var isTunnelEnabled = resultJson.SafeGetNamedBoolean("is_tunnel_enabled");

            // Display lock screen.
            var isScreenLocked = resultJson.SafeGetNamedBoolean("is_screen_locked");

            // (Result data)
            var result = new RemoteCourseDetails(
                name,
                teachers,
                students,
                isDocumentSubmissionOpen,
                documentSubmissionMessage,
                documentSubmissionNumber,
                remoteMaterialBox,
                isTunnelEnabled,
                isScreenLocked);
            return result;
        }

        /// <summary>Gets the course titles asynchronously.</summary>
        /// <param name="cancellationToken">A cancellation token.</param>
        /// <returns>The course titles.</returns>
        /// <param name="user">The <see cref="ISignedInUserCore"/>.</param>
        public async Task<List<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>>>
            TryListCoursesForStudentAsync(
                CancellationToken cancellationToken,
                ISignedInUserCore user,
                bool archive)
        {
            // Only cancellation and sign-out leave this method as exceptions; any other failure is
            // logged and turned into a null result.
            try
            {
                var response = await RunPersonalUserFunctionAsync(
                    async (userToken, cancelToken) =>
                    {
                        // Both the auth token and the archive flag go in the query string, and the
                        // flag is sent as 1 or 0, so archive true gives "archive=1".
                        var path = string.Format("/api/courses?auth_token={0}&archive={1}", userToken.AuthToken,
                            archive ? 1 : 0);
                        var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, path);
                        return await _httpClient.HookGetAsync(uri, cancelToken);
                    }, user, cancellationToken);
                using (response)
                {
                    // A non-success status also gives null without logging, so callers cannot tell
                    // an HTTP error from a thrown one and must handle null either way.
                    return IsSuccessStatusCode(response) ? await PerseCoursesGroupByUserGroupAsync(response, cancellationToken) : null;
                }
            }
            catch (OperationCanceledException)
            {
                // Rethrown so that a cancelled call is not mistaken for a failed request.
                throw;
            }
            catch (SignedOutException)
            {
                // Rethrown so the caller can react to the user being signed out instead of getting
                // null.
                throw;
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
                return null;
            }
        }

        /// <summary>Gets the course details asynchronously.</summary>
        /// <param name="cancellationToken">A cancellation token.</param>
        /// <param name="courseId">The course id.</param>
        /// <param name="user">The <see cref="ISignedInUserCore"/>.</param>
        /// <returns>The course details.</returns>
        public async Task<RemoteCourseDetails> GetCourseDetailsAsync(CancellationToken cancellationToken, ISignedInUserCore user, long courseId)
        {
            // Course id 0 returns empty details without a network call: empty name, no teachers or
            // students, submission closed with number 0, a material box root 0 with no folders,
            // and tunnel and lock both off.
            if (courseId == 0)
            {
                return
                    new RemoteCourseDetails(string.Empty,
                        new OrderedDictionary<long, RemoteUser>(), new OrderedDictionary<long, RemoteUser>(),
                        false, string.Empty, 0, new RemoteMaterialBoxRoot(0, new List<RemoteMaterialBoxFolder>()),
                        false, false);
            }

            var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                // The arguments fill the placeholders by index, so the token goes to {0} and the
                // course to {1}; course 42 gives "/api/courses/42?auth_token=…".
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{1}?auth_token={0}", userToken.AuthToken, courseId);
                return await _httpClient.HookGetAsync(uri, cancelToken);
            }, user, cancellationToken);
            using (response)
            {
                // Throws on a failure status before any parsing, so PerseCourseDetailsAsync only
                // sees successful bodies.
                EnsureSuccessStatusCode(response);
                return await PerseCourseDetailsAsync(user, response, cancellationToken);
            }
        }

        /// <summary>Attends the course asynchronously.</summary>
        /// <param name="cancellationToken">A cancellation token.</param>
        /// <param name="user">The <see cref="ISignedInUserCore"/>.</param>
        /// <param name="courseId">The course id.</param>
        /// <param name="timeoutMinutes">The attendance timeout in minutes; no timeout is sent when it is not positive.</param>
        public async Task AttendCourseAsync(CancellationToken cancellationToken, ISignedInUserCore user, long courseId, int timeoutMinutes = 0)
        {
            var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{0}/attend", courseId);
                // Unlike the GET calls, the auth token goes in a multipart form field named
                // auth_token, not in the URI.
                var content = new HttpMultipartFormDataContent { { new HttpStringContent(userToken.AuthToken, UnicodeEncoding.Utf8), "auth_token" } };
                // The timeout field is added only for positive values, so the default 0 or any
                // negative value posts the token alone.
                if (timeoutMinutes > 0)
                {
                    content.Add(new HttpStringContent(timeoutMinutes.ToString(CultureInfo.InvariantCulture), UnicodeEncoding.Utf8), "timeout");
                }
                return await _httpClient.HookPostAsync(uri, content, cancelToken);
            }, user, cancellationToken);
            // The status is checked before the response is disposed.
            using (response)
            {
                EnsureSuccessStatusCode(response);
                // The response body is never read; a success status is the only result.
                return;
            }
        }

        #endregion
    }
}
