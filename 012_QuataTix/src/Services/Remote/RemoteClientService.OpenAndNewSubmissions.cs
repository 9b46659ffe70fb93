/*
 * Lists a user's open submissions for a course and registers new submissions on the remote server.
 * Each public method passes a request lambda to RunPersonalUserFunctionAsync, which calls it with
 * a user token and cancel token. The method then disposes the returned response, checks its status
 * with EnsureSuccessStatusCode and parses the JSON body. Every parse first builds a ServerClock
 * from the local time and the response's Date header, and hands it on into the result. The two
 * registration methods differ in endpoint, in request fields and in whether an expiry is echoed
 * into the result.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Models.Remote;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Web.Http;

namespace QuataTix.Services.Remote
{
    /// <summary>
    /// リモートサーバーとの通信を行います。
    /// </summary>
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        // 通信結果を JSON として解析し、提出物一覧として返します。
        static async Task<OpenSubmissionList> PerseOpenSubmissionListAsync(HttpResponseMessage response, ISignedInUser user, CancellationToken cancellationToken)
        {
            // Pairs the local time taken now with the server's Date header; the ServerNow it
            // yields is later shared by every tag parse.
            var serverClock = new ServerClock(DateTimeOffset.Now, response.Headers.Date);
            var capabilities = user.GetCapabilities();
            var isMultiSubmissionSupported = capabilities.IsMultiSubmissionSupported;
            var json = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
            Log.Debug(json);
            var root = JsonObject.Parse(json);
            // A body without a "submissions" key uses the supplied empty array as fallback, so the
            // method returns an empty list instead of stopping here.
            var array = root.SafeGetNamedArray("submissions", new JsonArray());
            var serverNow = serverClock.ServerNow;
            // Every element is parsed against the same serverNow snapshot, with course ids passed
            // through unchanged. Elements for which Parse returns null are dropped before the list
            // is built.
            var tags = array
                .Select(value => OpenSubmissionTag.Parse(value, courseId => courseId, serverNow))
                .Where(entry => entry != null)
                .ToList()
                ;
            // List.Sort with the default comparer, so the order comes from OpenSubmissionTag's own
            // comparison.
            tags.Sort();
            return new OpenSubmissionList(serverClock, tags, isMultiSubmissionSupported);
        }

        /// <summary>
        /// 提出物一覧を取得します。
        /// </summary>
        /// <remarks>
        /// ユーザー認証情報が失効した場合は、新しい認証情報で自動的にリトライします。
        /// </remarks>
        /// <param name="user">有効なユーザー認証情報</param>
        /// <param name="courseId">コース ID</param>
        /// <param name="cancellationToken">操作を中止するためのトークン</param>
        /// <returns>提出物一覧</returns>
        public async Task<OpenSubmissionList> ListOpenSubmissionsAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
        {
            HttpResponseMessage response;
            {
                // The headline request is issued with the fixed arguments 1 and null, and only the
                // response of that single call is parsed.
                response = await RunPersonalUserFunctionAsync(
                    (userToken, cancelToken) =>
                        UncheckListSubmissionHeadlineAsync(userToken, courseId, 1, null, cancelToken)
                    , user, cancellationToken);
            }

            // The using block disposes the response even when the status check or the parsing
            // throws.
            using (response)
            {
                EnsureSuccessStatusCode(response);
                return await PerseOpenSubmissionListAsync(response, user, cancellationToken);
            }
        }

        /// <summary>
        /// 新規提出物をサーバーに登録します。
        /// </summary>
        /// <remarks>
        /// ユーザー認証情報が失効した場合は、新しい認証情報で自動的にリトライします。
        /// </remarks>
        /// <param name="user">有効なユーザー認証情報</param>
        /// <param name="courseId">コース ID</param>
        /// <param name="message">今回の提出物提出時につけるメッセージ</param>
        /// <param name="expiry">提出期限</param>
        /// <param name="cancellationToken">操作を中止するためのトークン</param>
        /// <returns>新規提出物登録処理結果</returns>
        public async Task<NewSubmissionResult> StartNewSubmissionAsync(ISignedInUserCore user, long courseId, string message, DateTimeOffset expiry, CancellationToken cancellationToken)
        {
            HttpResponseMessage response;
            {
                response = await RunPersonalUserFunctionAsync(
                    async (userToken, cancelToken) =>
                    {
                        // Built inside the lambda so each call uses the server information and
                        // auth token of the token it is given; courseId fills the {0} placeholder.
                        var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{0}/submissions", courseId);
                        // hide_author is always false and reveal_answer always 0 here, and the
                        // result built below echoes the matching false and RevealAnswer.No.
                        var content = new MutableHttpJsonContent(new JsonObject {
                            {"auth_token", userToken.AuthToken.SafeCreateStringValue() },
                            {"submission_message", message.SafeCreateStringValue() },
                            {"expiry", DateTimeToQueryString(expiry).SafeCreateStringValue() },
                            {"hide_author", JsonValue.CreateBooleanValue(false) },
                            {"reveal_answer", JsonValue.CreateNumberValue(0) },
                        });
                        return await _httpClient.HookPostAsync(uri, content, cancelToken);
                    }
                    , user, cancellationToken);
            }
            using (response)
            {
                EnsureSuccessStatusCode(response);
                {
                    // Taken right after the status check, before the body is read, so the clock
                    // reflects this response's Date header.
                    var serverClock = new ServerClock(DateTimeOffset.Now, response.Headers.Date);
                    var json = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                    Log.Debug(json);
                    var root = JsonObject.Parse(json);
                    // When "submission_number" is missing, the fallback 0 becomes the submission
                    // number in the result.
                    var submissionNumber = root.SafeGetNamedInt64("submission_number", 0);
                    // Message and expiry are the caller's own values, not values read back from
                    // the server; only the number comes from the response.
                    return new NewSubmissionResult(
                        serverClock,
                        submissionNumber,
                        message,
                        expiry,
                        false,
                        RevealAnswer.No
                        );
                }
            }
        }

        /// <summary>
        /// 新規提出物をサーバーに登録します。
        /// </summary>
        /// <remarks>
        /// ユーザー認証情報が失効した場合は、新しい認証情報で自動的にリトライします。
        /// </remarks>
        /// <param name="user">有効なユーザー認証情報</param>
        /// <param name="courseId">コース ID</param>
        /// <param name="message">今回の提出物提出時につけるメッセージ</param>
        /// <param name="cancellationToken">操作を中止するためのトークン</param>
        /// <returns>新規提出物登録処理結果</returns>
        public async Task<NewSubmissionResult> LegacyStartNewSubmissionAsync(ISignedInUserCore user, long courseId, string message, CancellationToken cancellationToken)
        {
            HttpResponseMessage response;
            {
                response = await RunPersonalUserFunctionAsync(
                    async (userToken, cancelToken) =>
                    {
                        // The legacy endpoint ends in "/new" and receives only the auth token and
                        // message, with no expiry, hide_author or reveal_answer fields.
                        var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{0}/submissions/new", courseId);
                        var content = new MutableHttpJsonContent(new JsonObject {
                            {"auth_token", userToken.AuthToken.SafeCreateStringValue() },
                            {"submission_message", message.SafeCreateStringValue() },
                        });
                        return await _httpClient.HookPostAsync(uri, content, cancelToken);
                    }
                    , user, cancellationToken);
            }
            using (response)
            {
                EnsureSuccessStatusCode(response);
                {
                    // Same parse as the newer method: clock from the Date header, then the body's
                    // submission number with 0 as fallback.
                    var serverClock = new ServerClock(DateTimeOffset.Now, response.Headers.Date);
                    var json = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                    Log.Debug(json);
                    var root = JsonObject.Parse(json);
                    var submissionNumber = root.SafeGetNamedInt64("submission_number", 0);
                    // Expiry is null because the legacy request sends none; the author and answer
                    // flags are fixed at false and RevealAnswer.No.
                    return new NewSubmissionResult(
                        serverClock,
                        submissionNumber,
                        message,
                        null,
                        false,
                        RevealAnswer.No
                        );
                }
            }
        }
    }
}
