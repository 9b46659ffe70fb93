/*
 * Sends the signed-in user's status calls to the server's course API: a heartbeat while attending
 * a course, a background notice, a ping, and lists of student or teacher status for a course. Each
 * public method passes a lambda to RunPersonalUserFunctionAsync, which supplies a user token and a
 * cancel token to it. The lambda builds the URI with the auth token as {0} and any course id as
 * {1}, then sends the request through _httpClient. Each response is checked with
 * EnsureSuccessStatusCode and then disposed. The two list methods first parse the body through
 * PerseUserStatusAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Foundation;
using Windows.Storage;
using Faye;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using DravoNiaDX.Models.Drawing;
using QuataTix.Logic.Models.Ajax;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Source;
using QuataTix.Logic.Services.Remote;
using Windows.Storage.Streams;
using Windows.Web.Http.Headers;
using Windows.Foundation.Collections;
using QuataTix.Logic.Delegates;
using QuataTix.Logic.Exceptions.Remote;
using QuataTix.Logic.Models.Contents;
using QuataTix.Logic.NetworkInformations;
using QuataTix.Logic.Utilities;
using Windows.Web.Http;
using ServerSentEventArgs = Faye.ServerSentEventArgs;
using ServerSentEventReadyState = Faye.ServerSentEventReadyState;

namespace QuataTix.Logic.Services.Remote
{
    /// <summary>
    /// サーバーマネージャに接続するためのクラスです。
    /// </summary>
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// クライアントのハートビートをサーバーに送信します。
        /// </summary>
        /// <param name="courseId">コースのＩＤ</param>
        /// <param name="timeoutMinutes">クライアントの監視タイムアウト（分）</param>
        /// <param name="user">サインイン情報</param>
        /// <param name="cancellationToken">タスクキャンセルトークン</param>
        /// <returns>処理状態を表すタスク</returns>
        public async Task AttendCourseAsync(long courseId, int timeoutMinutes, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            // The lambda takes its token from RunPersonalUserFunctionAsync rather than from user
            // directly. The using block disposes the response once its status has been checked.
            using (var response = await this.RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                // {0} takes the auth token and {1} the course id, so courseId 42 yields
                // /api/courses/42/students/heartbeat?auth_token=<token>.
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                    userToken.ServerInformation,
                    "/api/courses/{1}/students/heartbeat?auth_token={0}",
                    new object[] { userToken.AuthToken, courseId });

                // The body is the single form field timeout=N, so timeoutMinutes 5 sends
                // "timeout=5". An int needs no URL encoding.
                using (var content = new HttpStringContent($"timeout={timeoutMinutes}"))
                {
                    // フォームタイプを application/x-www-form-urlencoded にします。直にフォームを投稿しているのと同じ処理に見えるようになります。
                    content.Headers.ContentType = new HttpMediaTypeHeaderValue("application/x-www-form-urlencoded");
                    
                    // The request is a PUT. It is awaited inside the using, so the content is
                    // disposed only after the request completes.
                    return await this._httpClient.HookPutAsync(uri, content, cancelToken);
                }
            }, user, cancellationToken))
            {
                // Nothing is returned, so a failing status is reported only through this check.
                this.EnsureSuccessStatusCode(response);
            }
        }

        /// <summary>
        /// クライアントが現在バックグラウンドな状態にある時のハートビートを送信します。
        /// </summary>
        /// <param name="user">サインイン情報</param>
        /// <param name="cancellationToken">タスクキャンセルトークン</param>
        /// <returns>処理状態を表すタスク</returns>
        public async Task EnterBackgroundAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            using (var response = await this.RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                    userToken.ServerInformation,
                    "/api/students/background?auth_token={0}",
                    new object[] { userToken.AuthToken });

                // A fixed form body. Unlike the heartbeat, this call carries no course id or
                // timeout.
                using (var content = new HttpStringContent("background=true"))
                {
                    // フォームタイプを application/x-www-form-urlencoded にします。直にフォームを投稿しているのと同じ処理に見えるようになります。
                    content.Headers.ContentType = new HttpMediaTypeHeaderValue("application/x-www-form-urlencoded");
                    
                    // This is also a PUT, sent the same way as the course heartbeat.
                    return await this._httpClient.HookPutAsync(uri, content, cancelToken);
                }
            }, user, cancellationToken))
            {
                this.EnsureSuccessStatusCode(response);
            }
        }

        /// <summary>
        /// クライアントのハートビートをサーバーに送信します。
        /// </summary>
        /// <param name="user">サインイン情報</param>
        /// <param name="cancellationToken">タスクキャンセルトークン</param>
        /// <returns>処理状態を表すタスク</returns>
        public async Task PingAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            using (var response = await this.RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                    userToken.ServerInformation,
                    "/api/students/ping?auth_token={0}",
                    new object[] { userToken.AuthToken });

                // A plain GET with no body. Only the auth token is sent, in the query string.
                return await this._httpClient.HookGetAsync(uri, cancelToken);
            }, user, cancellationToken))
            {
                this.EnsureSuccessStatusCode(response);
            }
        }

        /// <summary>
        /// コース受講中のユーザーの状態を取得します。
        /// </summary>
        /// <param name="response">HTTP レスポンスデータ</param>
        /// <param name="cancellationToken">タスクキャンセルトークン</param>
        /// <returns>ユーザーの状態を表すデータ</returns>
        private static async Task<List<RemoteUserStatusInfo>> PerseUserStatusAsync(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            // AsTask with the caller's token lets cancellation stop the read of the body, not only
            // the request.
            var body = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
            
            // The whole raw body is written to the debug log before parsing.
            Log.Debug(body);

            // The body must be a top-level JSON array, and JsonArray.Parse fails on anything else.
            // An empty array [] yields an empty list.
            return JsonArray.Parse(body)
                .Select(entry =>
                {
                    var details = entry.SafeGetObject();
                    var id = details.SafeGetNamedInt64("id");
                    // For an entry such as {"id": 7, "status": "..."}, the result is
                    // RemoteUserStatusInfo(7, s), where s is the status string converted by
                    // UserStatusFromString.
                    var status = RemoteUserStatusExtension.UserStatusFromString(details.SafeGetNamedString("status"));

                    return new RemoteUserStatusInfo(id, status);
                })
                .ToList();
        }
        
        /// <summary>
        /// 受講中のユーザーの状態を一覧で取得します。
        /// </summary>
        /// <param name="courseId">コースのＩＤ</param>
        /// <param name="user">サインイン情報</param>
        /// <param name="cancellationToken">タスクキャンセルトークン</param>
        /// <returns>ユーザーの状態を表すデータのリスト</returns>
        public async Task<List<RemoteUserStatusInfo>> ListStudentStatusAsync(long courseId, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            // The response is awaited outside a using here so it can be wrapped below. It must
            // stay open until PerseUserStatusAsync has read its content.
            var response = await this.RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                    userToken.ServerInformation,
                    "/api/courses/{1}/user_status?auth_token={0}",
                    new object[] { userToken.AuthToken, courseId });

                return await this._httpClient.HookGetAsync(uri, cancelToken);
            }, user, cancellationToken);

            // Disposal covers both the status check and the parse. An exception from either still
            // releases the response.
            using (response)
            {
                this.EnsureSuccessStatusCode(response);

                // Parsing must happen inside the using, because the body cannot be read after the
                // response is disposed.
                return await PerseUserStatusAsync(response, cancellationToken);
            }
        }
        
        /// <summary>
        /// 受講中の教師の状態を一覧で取得します。
        /// </summary>
        /// <param name="courseId">コースのＩＤ</param>
        /// <param name="user">サインイン情報</param>
        /// <param name="cancellationToken">タスクキャンセルトークン</param>
        /// <returns>ユーザーの状態を表すデータのリスト</returns>
        public async Task<List<RemoteUserStatusInfo>> ListTeacherStatusAsync(long courseId, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            // This mirrors ListStudentStatusAsync and differs only in the teacher_status endpoint.
            // The result is parsed into the same RemoteUserStatusInfo shape.
            var response = await this.RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                    userToken.ServerInformation,
                    "/api/courses/{1}/teacher_status?auth_token={0}",
                    new object[] { userToken.AuthToken, courseId });

                return await this._httpClient.HookGetAsync(uri, cancelToken);
            }, user, cancellationToken);

            // As in the student list, the response stays open through parsing and is released
            // afterward, even on failure.
            using (response)
            {
                // The status is checked before parsing, so an error body is never parsed as JSON.
                this.EnsureSuccessStatusCode(response);

                //　コース参加しているユーザーの状態を取得する
                return await PerseUserStatusAsync(response, cancellationToken);
            }
        }
    }
}
