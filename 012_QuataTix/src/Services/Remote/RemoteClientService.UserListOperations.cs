/*
 * Sends user-list requests to the system server: it fetches the teacher list as UserTag items,
 * requests impersonation of another user, checks a teacher password and counts the users in a
 * group. Each public method passes a request-building delegate to RunGenericUserFunctionAsync or
 * RunPersonalUserFunctionAsync, which supplies the SignedInToken whose server information and auth
 * token go into the request. The list, validation and count methods dispose the response
 * themselves and call EnsureSuccessStatusCode before reading the body. The list and count methods
 * walk a JSON array and skip any entry that is not an object or whose id reads as zero.
 * Impersonation returns the raw response, so the caller must dispose it.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Models.Cards.Metadata;
using QuataTix.Models.Remote;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Web.Http;

namespace QuataTix.Services.Remote
{
    /// <summary>
    /// システムサーバーのクライアント
    /// </summary>
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// ユーザー一覧操作：講師一覧を取得する
        /// </summary>
        /// <param name="user">操作対象ユーザーのサインイン情報</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>講師一覧</returns>
        public async Task<List<UserTag>> GenericUserListTeachersAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            // The delegate gets the token chosen by RunGenericUserFunctionAsync, and the auth
            // token is sent in the query string of a GET request.
            var response = await RunGenericUserFunctionAsync(async (userToken, canceltoken) =>
            {
                var requestUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/schools/teachers?auth_token={0}", userToken.AuthToken);

                var responseMessage = await _httpClient.HookGetAsync(requestUri, cancellationToken);

                return responseMessage;
            }, user, cancellationToken);

            // The using block releases the response on every exit path, including the early
            // empty-list return and any exception thrown while reading or parsing.
            using (response)
            {
                // The status is handled before the body is read, so a failed request's body never
                // reaches the JSON parsing below.
                EnsureSuccessStatusCode(response);

                // リクエスト結果をパースする.
                var responseString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(responseString);

                // エラー判定.
                JsonArray responseJsonArray;
                // A body that is not a JSON array returns an empty list instead of throwing, so
                // callers see the same result as an empty teacher list; only the warning log tells
                // the two apart.
                if (!JsonArray.TryParse(responseString, out responseJsonArray))
                {
                    Log.Warn("Invalid response.(not json array)");
                    // 失敗.

                    return new List<UserTag>();
                }

                var content = new List<UserTag>();

                // Bad items are skipped one by one, not the whole response: for example, an array
                // of three objects where one has id 0 gives a two-item list.
                foreach (var responseJsonValue in responseJsonArray)
                {
                    var responseJsonObject = responseJsonValue.SafeGetObject();
                    if (responseJsonObject == null)
                    {
                        Log.Warn("Invalid item in response.(not json object)");
                        continue;
                    }

                    var id = responseJsonObject.SafeGetNamedInt64("id");
                    if (id == 0)
                    {
                        Log.Warn("Invalid item in response.(id = 0)");
                        continue;
                    }

                    var name = responseJsonObject.SafeGetNamedString("name");
                    // sort_key is read with string.Empty passed as its fallback, while name is
                    // read with no fallback argument.
                    var sortKey = responseJsonObject.SafeGetNamedString("sort_key", string.Empty);

                    var item = new UserTag(id, name, sortKey);

                    content.Add(item);
                }

                return content;
            }
        }

        /// <summary>
        /// ユーザー一覧操作：講師立ち会い関係なしユーザーなりすまし
        /// </summary>
        /// <param name="userToken">サインイン情報</param>
        /// <param name="impersonateUserId">なりすましたいユーザーのユーザーID</param>
        /// <param name="genericTeacherPassword">講師共通パスワード(任意 なりすまされるユーザーが持つ講師共通パスワードが必要な場合は入力)</param>
        /// <param name="cancelToken">キャンセルトークン</param>
        /// <returns>HTTPレスポンス</returns>
        public Task<HttpResponseMessage> UncheckImpersonateAsync(ISignedInUserCore userToken, long impersonateUserId, SecretText genericTeacherPassword, CancellationToken cancelToken)
        {
            // The generic-user runner supplies the SignedInToken to the private overload, and the
            // HTTP response is returned unread and undisposed, so the caller owns it.
            return RunGenericUserFunctionAsync((token, c) => UncheckImpersonateAsync(token, impersonateUserId, genericTeacherPassword, c), userToken, cancelToken);
        }

        /// <summary>
        /// 発行済みトークンで講師立ち会い関係なしユーザーなりすましを要求する
        /// </summary>
        /// <param name="userToken">サインイン情報(トークン)</param>
        /// <param name="impersonateUserId">なりすましたいユーザーのユーザーID</param>
        /// <param name="genericTeacherPassword">講師共通パスワード(任意)</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>HTTPレスポンス</returns>
        private async Task<HttpResponseMessage> UncheckImpersonateAsync(SignedInToken userToken, long impersonateUserId, SecretText genericTeacherPassword, CancellationToken cancellationToken)
        {
            var requestUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/tokens_by_master");

            // The fields are sent as multipart form data: auth_token and user are always included,
            // and password only when one is given.
            var multipartContent = new HttpMultipartFormDataContent();
            {
                multipartContent.Add(new HttpStringContent(userToken.AuthToken), "auth_token");

                // InvariantCulture keeps the id as plain digits on any device locale, so 12345 is
                // sent as "12345".
                multipartContent.Add(new HttpStringContent(impersonateUserId.ToString(CultureInfo.InvariantCulture)), "user");

                // When no SecretText is given, the password field is left out completely; its
                // plain text is fetched asynchronously only at this point, right before it is
                // added.
                if (genericTeacherPassword != null)
                {
                    var genericTeacherPasswordString = await genericTeacherPassword.GetAsync();

                    multipartContent.Add(new HttpStringContent(genericTeacherPasswordString), "password");
                }
            }

            var responseMessage = await _httpClient.HookPostAsync(requestUri, multipartContent, cancellationToken);

            return responseMessage;
        }

        /// <summary>
        /// ユーザー一覧操作：講師立ち会い関係なし講師パスワードの検証
        /// </summary>
        /// <param name="user">操作対象ユーザーのサインイン情報</param>
        /// <param name="teacherPassword">講師パスワード</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <exception cref="ArgumentException">講師パスワードが入力されていない場合</exception>
        public async Task GenericUserValidateTeacherPasswordAsync(ISignedInUserCore user, string teacherPassword, CancellationToken cancellationToken)
        {
            // A null or empty password is rejected locally with the same message as a wrong
            // password, and no request is sent to the server.
            if (string.IsNullOrEmpty(teacherPassword)) throw new ArgumentException(_resourceLoader.GetString("Code_PasswordIsIncorrect"));
            // Unlike the list requests, the auth token and password go in a POST body, not in the
            // query string.
            var response = await RunGenericUserFunctionAsync(async (userToken, canceltoken) =>
            {
                var requestUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/schools/master_teacher_password_validation");

                var multipartContent = new HttpMultipartFormDataContent();
                {
                    multipartContent.Add(new HttpStringContent(userToken.AuthToken), "auth_token");

                    multipartContent.Add(new HttpStringContent(teacherPassword), "password");
                }

                var responseMessage = await _httpClient.HookPostAsync(requestUri, multipartContent, cancellationToken);

                return responseMessage;
            }, user, cancellationToken);

            using (response)
            {
                EnsureSuccessStatusCode(response);

                // リクエスト結果をパースする.
                var responseString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(responseString);

                // エラー判定.
                var responseJsonObject = JsonObject.Parse(responseString);
                var result = responseJsonObject.SafeGetNamedBoolean("result");
                // A false result throws the same ArgumentException as the empty-password check, so
                // callers handle both cases in one place; the method returning normally means the
                // password was accepted.
                if (!result) throw new ArgumentException(_resourceLoader.GetString("Code_PasswordIsIncorrect"));
            }
        }

        /// <summary>
        /// ユーザー一覧操作：ユーザー一覧(配下のユーザー数)
        /// </summary>
        /// <param name="user">操作対象ユーザーのサインイン情報</param>
        /// <param name="userGroupId">ユーザーグループ一覧のユーザーグループID</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>配下ユーザー数</returns>
        public async Task<int> CountUsersInGroupAsync(ISignedInUserCore user, long userGroupId, CancellationToken cancellationToken)
        {
            // This count uses the personal-user runner, while the other requests in this file use
            // the generic one.
            var response = await RunPersonalUserFunctionAsync(async (userToken, canceltoken) =>
            {
                // userGroupId is passed as a format argument and fills {1} in the query, next to
                // the auth token in {0}.
                var requestUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "api/group_users?auth_token={0}&group={1}", userToken.AuthToken, userGroupId);

                var responseMessage = await _httpClient.HookGetAsync(requestUri, cancellationToken);

                return responseMessage;
            }, user, cancellationToken);

            using (response)
            {
                EnsureSuccessStatusCode(response);

                // リクエスト結果をパースする.
                var responseString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(responseString);

                // エラー判定.
                JsonArray responseJsonArray;
                // A body that is not an array gives 0, which looks the same as an empty group.
                if (!JsonArray.TryParse(responseString, out responseJsonArray))
                {
                    Log.Warn("Invalid response.(not json array)");
                    // 失敗.

                    return 0;
                }

                var content = 0;

                // Only JSON objects with a nonzero id are counted: for example,
                // [{"id":5},{"id":0},7] counts 1, because the id-0 object and the bare number are
                // both skipped.
                foreach (var responseJsonValue in responseJsonArray)
                {
                    var responseJsonObject = responseJsonValue.SafeGetObject();
                    if (responseJsonObject == null)
                    {
                        Log.Warn("Invalid item in response.(not json object)");
                        continue;
                    }

                    var id = responseJsonObject.SafeGetNamedInt64("id");
                    if (id == 0)
                    {
                        Log.Warn("Invalid item in response.(id = 0)");
                        continue;
                    }

                    content++;
                }

                return content;
            }
        }
    }
}
