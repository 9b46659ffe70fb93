/*
 * Sends course and subject requests to the server for a signed-in user: leaving a subject,
 * creating a course from a subject and a student group, and deleting a course. Each method passes
 * a request-building lambda to RunPersonalUserFunctionAsync, which supplies the user token (server
 * information and auth token) and a cancellation token, and the returned response is disposed by
 * the using block. Status is checked with EnsureSuccessStatusCode, and the body is logged at debug
 * level. Creation turns the returned JSON into a one-course category. Deletion first maps server
 * error codes in a 400 response to specific exceptions or to a quiet return.
 */
namespace QuataTix.Logic.Services.Remote
{
    using System;
    using System.Globalization;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Windows.Data.Json;
    using Windows.Foundation;
    using Windows.Storage;
    using Windows.Storage.Streams;
    using Windows.Web.Http;
    using Windows.Web.Http.Filters;
    using Windows.Web.Http.Headers;
    using DravoNia.Foundation;
    using DravoNia.Logging;
    using QuataTix.Logic.Configurations;
    using QuataTix.Logic.Exceptions;
    using QuataTix.Logic.Models.Local;
    using QuataTix.Logic.Models.Remote;
    using QuataTix.Logic.Resources;
    using QuataTix.Logic.ViewModels;

    /// <summary>
    /// リモート クライアント API サービスを表します。
    /// </summary>
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        #region 課題管理

        /// <summary>
        /// 科目から退出します。
        /// </summary>
        /// <param name="signedInUser">サインインしているユーザーの情報。</param>
        /// <param name="subjectId">科目 ID。</param>
        /// <param name="cancellationToken">非同期操作をキャンセルするための通知を受け取るオブジェクト。</param>
        /// <returns>非同期操作を表示します。</returns>
        /// <exception cref="T:QuataTix.Logic.Exceptions.HttpAccessException" />
        /// <exception cref="T:QuataTix.Logic.Exceptions.RemoteAccessException" />
        public async Task LeaveSubjectAsync(ISignedInUserCore signedInUser, long subjectId, CancellationToken cancellationToken)
        {
            // The lambda takes the token given by RunPersonalUserFunctionAsync rather than reading
            // signedInUser itself. The subject ID fills the path placeholder, and the auth token
            // travels in the multipart body.
            using (var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/subjects/{0}/leave", subjectId);
                var content = new HttpMultipartFormDataContent();
                content.Add(new HttpStringContent(userToken.AuthToken), "auth_token");

                return await _httpClient.HookPostAsync(uri, content, cancelToken);
            }, signedInUser, cancellationToken))
            {
                // The status is checked before the body is read, so the debug log below only runs
                // once the check has passed.
                EnsureSuccessStatusCode(response);

                // The outer cancellationToken is used here, not the lambda's cancelToken, because
                // this read happens after the lambda has returned.
                var responseString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);

                Log.Debug(responseString);
            }
        }

        /// <summary>
        /// 講座を作成します。
        /// </summary>
        /// <param name="signedInUser">サインインしているユーザーの情報。</param>
        /// <param name="subject">講座を作成する科目。</param>
        /// <param name="userGroup">講座を作成する生徒グループ。</param>
        /// <param name="cancellationToken">非同期操作をキャンセルするための通知を受け取るオブジェクト。</param>
        /// <returns>非同期操作を表示します。</returns>
        /// <exception cref="T:QuataTix.Logic.Exceptions.HttpAccessException" />
        /// <exception cref="T:QuataTix.Logic.Exceptions.RemoteAccessException" />
        public async Task<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> CreateCourseAsync(ISignedInUserCore signedInUser, RemoteSubject subject, RemoteUserGroup userGroup, CancellationToken cancellationToken)
        {
            using (var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses");

                var content = new HttpMultipartFormDataContent();
                content.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
                // IDs are formatted with the invariant culture so the number text sent in the form
                // does not depend on the current culture.
                content.Add(new HttpStringContent(subject.SubjectId.ToString(CultureInfo.InvariantCulture)), "subject_id");
                content.Add(new HttpStringContent(userGroup.GroupId.ToString(CultureInfo.InvariantCulture)), "user_group_id");

                return await _httpClient.HookPostAsync(uri, content, cancelToken);
            }, signedInUser, cancellationToken))
            {
                EnsureSuccessStatusCode(response);

                var responseString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);

                Log.Debug(responseString);
                // Parse throws if the body is not a JSON object, so a malformed success response
                // surfaces as an exception rather than a default course.
                var responseJson = JsonObject.Parse(responseString);

                var courseId = responseJson.SafeGetNamedInt64("course_id");
                var timestamp = responseJson.SafeGetNamedDateTimeOffset("course_timestamp");

                // The result wraps the caller's subject and holds exactly one course. That course
                // is built from the server's course ID and timestamp plus the group that was
                // passed in, not a full listing of the subject's courses.
                return new RemoteCourseCategory<RemoteSubject, RemoteUserGroup>(subject)
                {
                    new RemoteCourse<RemoteUserGroup>(courseId, timestamp, userGroup),
                };
            }
        }

        /// <summary>
        /// 講座を削除します。
        /// </summary>
        /// <param name="signedInUser">サインインしているユーザーの情報。</param>
        /// <param name="courseId">講座 ID。</param>
        /// <param name="cancellationToken">非同期操作をキャンセルするための通知を受け取るオブジェクト。</param>
        /// <returns>非同期操作を表示します。</returns>
        /// <exception cref="T:QuataTix.Logic.Exceptions.HttpAccessException" />
        /// <exception cref="T:QuataTix.Logic.Exceptions.RemoteAccessException" />
        /// <exception cref="T:QuataTix.Logic.Services.Remote.CourseUsedByOtherTeachersException" />
        public async Task DeleteCourseAsync(ISignedInUserCore signedInUser, long courseId, CancellationToken cancellationToken)
        {
            using (var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                // In the format string {0} is the auth token and {1} the course ID, so the
                // arguments follow placeholder numbers, not their order in the path. The token
                // goes in the query string because this DELETE sends no content.
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{1}?auth_token={0}", userToken.AuthToken, courseId);

                return await _httpClient.HookDeleteAsync(uri, cancelToken);
            }, signedInUser, cancellationToken))
            {
                // Only a 400 response gets the error-body inspection. Any other status goes
                // straight to EnsureSuccessStatusCode.
                if (response.StatusCode == HttpStatusCode.BadRequest)
                {
                    var errorResponseString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);

                    Log.Debug(errorResponseString);

                    // サーバーのエラーは Json 形式でクライアントに返されます。
                    JsonObject jErrorRoot;

                    // If the body is not JSON, has no "error" object, or carries a code outside
                    // 0–3, control falls through to EnsureSuccessStatusCode, which handles the 400
                    // generically.
                    if (JsonObject.TryParse(errorResponseString, out jErrorRoot))
                    {
                        var jError = jErrorRoot.SafeGetNamedObject("error");

                        if (jError != null)
                        {
                            // エラーのレベルが高い順に例外を送ります。
                            var errorCode = jError.SafeGetNamedInt32("code", -1);

                            // The -1 given as fallback matches no case. For example,
                            // {"error":{"code":1}} throws the message about existing submissions,
                            // while a missing code falls through.
                            switch (errorCode)
                            {
                                // 他の先生がいる
                                case 0:
                                    throw new CourseUsedByOtherTeachersException();

                                // 課題がある
                                case 1:
                                    throw new HttpAccessException(HResults.HTTP_E_STATUS_BAD_REQUEST, _resourceLoader.GetString("Code_CanNotDeleteCourseBecauseExistSubmission"));

                                // ノートがある
                                case 2:
                                    throw new HttpAccessException(HResults.HTTP_E_STATUS_BAD_REQUEST, _resourceLoader.GetString("Code_CanNotDeleteCourseBecauseExistNotes"));

                                // 講座がもう無い
                                case 3:
                                    // Code 3 means the course is already gone. Returning here
                                    // skips EnsureSuccessStatusCode, so the caller sees the same
                                    // result as a successful delete.
                                    Log.Warn("The course was already deleted.");

                                    // 削除の処理にうつります。
                                    return;
                            }
                        }
                    }
                }

                // Reached by every non-400 status and by any 400 response not matched above.
                EnsureSuccessStatusCode(response);

                var responseString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);

                Log.Debug(responseString);
            }
        }

        #endregion

    }
}
