/*
 * Joins a user group, joins a subject or creates a subject with a course by posting a multipart
 * form to the signed-in server. Each request is built inside a lambda that
 * RunPersonalUserFunctionAsync calls with the user's token and a cancellation token, and the using
 * block disposes the response it returns. Each method then checks the status, reads and logs the
 * body, and parses the JSON result. Only the subject methods turn that JSON into a
 * RemoteCourseCategory.
 */
using DravoNia.Foundation;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Models.Remote;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Web.Http;
using Windows.Web.Http.Filters;
using Windows.Data.Json;
using System.Runtime.InteropServices.WindowsRuntime;
using DravoNia.Logging;
using Windows.Storage.Streams;
using System.Text;
using System.Diagnostics;
using System.Globalization;
using QuataTix.Logic.Models.Lite;
using QuataTix.Logic.Services.Serialization;

namespace QuataTix.Logic.Services.Remote
{
    /// <summary>
    /// Remote サーバーとの通信サービスを表すクラス。
    /// </summary>
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// The only special case is a 400 whose JSON "error" is exactly "already a member", which
        /// becomes an HttpAccessException with a localized message. Any other 400, or a body that
        /// is not JSON, is left to EnsureSuccessStatusCode.
        /// </summary>
        public async Task JoinUserGroupAsync(long groupId, ISignedInUserCore signedInUser, CancellationToken cancellationToken)
        {
            using (var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
                {
                    // パーソナルサーバー /api/users/<userId>/user_groups/<userGroupId>/join/
                    var url = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/users/{0}/user_groups/{1}/join", userToken.AuthUserId, groupId);
                    // The token goes in the form field "auth_token", while the user id is already
                    // part of the path.
                    var content = new HttpMultipartFormDataContent();
                    content.Add(new HttpStringContent(userToken.AuthToken), "auth_token");

                    return await _httpClient.HookPostAsync(url, content, cancelToken);
                }, signedInUser, cancellationToken))
            {
                // This check runs before EnsureSuccessStatusCode so that this one server error
                // text can get its own message.
                if(response.StatusCode == HttpStatusCode.BadRequest)
                {
                    var responseText = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                    Log.Debug(responseText);
                    JsonObject responseJson;
                    // TryParse is used so that a non-JSON 400 body does not throw here and falls
                    // through to the general status check.
                    if(JsonObject.TryParse(responseText, out responseJson))
                    {
                        var error = responseJson.SafeGetNamedString("error");
                        if (error == "already a member") // NOTE : サーバーから文字列だけしか返さないため、この方法でエラーの詳細を取得。
                        {
                            // 要求したユーザーグループは既に PersonalUser が参加しています
                            throw new HttpAccessException(HResults.HTTP_E_STATUS_BAD_REQUEST, _resourceLoader.GetString("Code_AlreadyBelongs"));
                        }
                    }
                }

                // 以外のエラー
                EnsureSuccessStatusCode(response);
                // On success the body is only logged and nothing is returned.
                var resultText = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(resultText);
            }
        }

        /// <summary>
        /// The result is a category for the given subject, holding one course for each usable entry
        /// of the response's "courses" array.
        /// </summary>
        public async Task<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> JoinSubjectAsync(RemoteSubject subject, ISignedInUserCore signedInUser, CancellationToken cancellationToken)
        {
            using (var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
                {
                    // 指定科目に属する講座一覧 : /api/subjects/<subjectID>/join/
                    var url = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/subjects/{0}/join", subject.SubjectId);
                    var content = new HttpMultipartFormDataContent();
                    content.Add(new HttpStringContent(userToken.AuthToken), "auth_token");

                    return await _httpClient.HookPostAsync(url, content, cancelToken);
                }, signedInUser, cancellationToken))
            {
                EnsureSuccessStatusCode(response);
                var responseText = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(responseText);

                // The category is keyed by the caller's subject object, not by subject data from
                // the response.
                var category = new RemoteCourseCategory<RemoteSubject, RemoteUserGroup>(subject);
                var courses = JsonObject.Parse(responseText).SafeGetNamedArray("courses");
                foreach (var jsonValue in courses)
                {
                    // Cancellation is checked once per entry so that a long array can be abandoned
                    // partway through.
                    cancellationToken.ThrowIfCancellationRequested();

                    var courseJson = jsonValue.SafeGetObject();
                    // Entries that are not JSON objects are skipped.
                    if (courseJson == null) continue;

                    var courseId = courseJson.SafeGetNamedInt64("id");
                    var userGroupId = courseJson.SafeGetNamedInt64("user_group_id");
                    // For example, an entry whose user_group_id reads as 0 is skipped even if its
                    // id is 42.
                    if (courseId == 0 || userGroupId == 0) continue; // データベース的に絶対つながってないといけないのでここに来ればバグ。飛ばす。

                    var userGroupName = courseJson.SafeGetNamedString("user_group_name");
                    var timestamp = courseJson.SafeGetNamedDateTimeOffset("timestamp");

                    category.Add(new RemoteCourse<RemoteUserGroup>(courseId, timestamp, new RemoteUserGroup(userGroupId, userGroupName)));
                }
                return category;
            }
        }

        /// <summary>
        /// A single POST to /api/courses creates the subject and its course for the given user
        /// group. The result is built from the returned ids plus the caller's own name and group.
        /// </summary>
        public async Task<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> CreateSubjectAndCourseAsync(string subjectName, RemoteUserGroup userGroup, ISignedInUserCore signedInUser, CancellationToken cancellationToken)
        {
            using (var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
                {
                    var url = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses");
                    var content = new HttpMultipartFormDataContent();
                    content.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
                    content.Add(new HttpStringContent(subjectName), "subject_name");
                    // The invariant culture keeps the group id's text, such as "1234", the same
                    // whatever the current culture is.
                    content.Add(new HttpStringContent(userGroup.GroupId.ToString(CultureInfo.InvariantCulture)), "user_group_id");

                    return await _httpClient.HookPostAsync(url, content, cancelToken);
                }, signedInUser, cancellationToken))
            {
                EnsureSuccessStatusCode(response);
                var responseJsonString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(responseJsonString);

                // Unlike JoinUserGroupAsync, Parse is used here, so a success body that is not
                // JSON throws.
                var responseJson = JsonObject.Parse(responseJsonString);
                var courseId = responseJson.SafeGetNamedInt64("course_id");
                var subjectId = responseJson.SafeGetNamedInt64("subject_id");
                var timestamp = responseJson.SafeGetNamedDateTimeOffset("course_timestamp");

                // The category always holds exactly one course, which reuses the caller's
                // userGroup instance.
                return new RemoteCourseCategory<RemoteSubject, RemoteUserGroup>(new RemoteSubject(subjectId, subjectName)) // NOTE : 入力された科目名を使っているので厳密には響いてくるサーバーデータの科目名とは異なる
                    {
                        new RemoteCourse<RemoteUserGroup>(courseId, timestamp, userGroup) // NOTE : 代入後値参照なので userGroup が何の処理もせずに入ってくる。
                    };
            }
        }
    }
}
