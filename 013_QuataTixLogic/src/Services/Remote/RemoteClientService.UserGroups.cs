/*
 * Wraps the server's user-group API: creating a group, fetching a group's invite code, looking a
 * group up by that code, and joining a group. Each method passes a lambda to
 * RunPersonalUserFunctionAsync, which supplies the signed-in user's token and a cancellation
 * token. The lambda builds the request URI from the token's server information and sends it
 * through the hooked HTTP client. Back in the method, the response is disposed by the using block,
 * its status is checked, and for the lookups its JSON body is read.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Models.Remote;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel.Resources;
using Windows.Data.Json;
using Windows.Web.Http;
using Windows.Web.Http.Headers;
using Windows.Web.Http.Filters;
using System.Net.NetworkInformation;
using System.ComponentModel.DataAnnotations;
using Windows.Security.Cryptography.Certificates;

namespace QuataTix.Logic.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        ///  ユーザーグループを新規作成する。
        /// </summary>
        /// <param name="name">グループ名。</param>
        /// <param name="signedInUser">サインインユーザー。</param>
        /// <param name="cancellationToken">キャンセルトークン。</param>
        /// <returns>ユーザーグループ情報。</returns>
        public async Task<RemoteUserGroupEx> CreateUserGroupAsync(
            string name, ISignedInUserCore signedInUser, CancellationToken cancellationToken)
        {
            // The lambda only builds and sends the request. Status checking and JSON parsing
            // happen after it returns, on the response it hands back.
            using (var response = await this.RunPersonalUserFunctionAsync(
                async (userToken, cancelToken) =>
                {
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/user_groups");

                    // The token and the group name go as multipart form fields in the POST body
                    // rather than in the query string.
                    var content = new HttpMultipartFormDataContent();
                    content.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
                    content.Add(new HttpStringContent(name), "name");

                    return await this._httpClient.HookPostAsync(uri, content, cancelToken, memberName: "CreateUserGroupAsync");
                },
                signedInUser, cancellationToken))
            {
                this.EnsureSuccessStatusCode(response);

                // AsTask(cancellationToken) lets the caller's token cancel reading the body, not
                // just the request itself.
                var jsonString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(jsonString);

                var json = JsonObject.Parse(jsonString);
                // If "id" is absent, SafeGetNamedInt64 yields the given default of 0, so a
                // returned id of 0 means the server sent none.
                var id = json.SafeGetNamedInt64("id", 0);
                var code = json.SafeGetNamedString("code");

                // The name comes from the caller's argument, not from the response. Only id and
                // code are taken from the server.
                return new RemoteUserGroupEx(id, name, code);
            }
        }

        /// <summary>
        ///  ユーザーグループの招待コードを取得する。
        /// </summary>
        /// <param name="groupId">グループ ID。</param>
        /// <param name="signedInUser">サインインユーザー。</param>
        /// <param name="cancellationToken">キャンセルトークン。</param>
        public async Task<string> GetUserGroupCodeAsync(
            long groupId, ISignedInUserCore signedInUser, CancellationToken cancellationToken)
        {
            using (var response = await this.RunPersonalUserFunctionAsync(
                async (userToken, cancelToken) =>
                {
                    // The token is passed first and the group id second, filling {0} and {1},
                    // although the template places {1} earlier in the path.
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                        userToken.ServerInformation, "/api/user_groups/{1}/code?auth_token={0}", userToken.AuthToken, groupId);

                    return await this._httpClient.HookGetAsync(uri, cancelToken, memberName: "GetUserGroupCodeAsync");
                },
                signedInUser, cancellationToken))
            {
                this.EnsureSuccessStatusCode(response);

                var jsonString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(jsonString);

                var json = JsonObject.Parse(jsonString);
                var code = json.SafeGetNamedString("code");

                return code;
            }
        }

        /// <summary>
        ///  ユーザーグループを検索する。。
        /// </summary>
        /// <param name="groupCode">招待コード。</param>
        /// <param name="signedInUser">サインインユーザー。</param>
        /// <param name="cancellationToken">キャンセルトークン。</param>
        /// <returns>ユーザーグループ情報。</returns>
        public async Task<RemoteUserGroup> GetUserGroupByCodeAsync(
            string groupCode, ISignedInUserCore signedInUser, CancellationToken cancellationToken)
        {
            // The try block lets a not-found status from this lookup be reported as an invalid
            // group code. Cancellation and sign-out exceptions are rethrown unchanged by the first
            // two catch clauses, before the general clause can handle them.
            try
            {
                using (var response = await this.RunPersonalUserFunctionAsync(
                    async (userToken, cancelToken) =>
                    {
                        // The code is escaped so that characters such as '/' or '?' in user input
                        // stay inside the single path segment.
                        var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                            userToken.ServerInformation, "/api/user_groups/by_code/{1}?auth_token={0}",
                            userToken.AuthToken, Uri.EscapeDataString(groupCode));

                        return await this._httpClient.HookGetAsync(uri, cancelToken, memberName: "GetUserGroupByCodeAsync");
                    },
                    signedInUser, cancellationToken))
                {
                    this.EnsureSuccessStatusCode(response);

                    var jsonString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                    Log.Debug(jsonString);

                    var json = JsonObject.Parse(jsonString);
                    var id = json.SafeGetNamedInt64("id", 0);
                    var name = json.SafeGetNamedString("name");

                    return new RemoteUserGroup(id, name);
                }
            }
            catch (OperationCanceledException) { throw; }
            catch (SignedOutException) { throw; }
            catch (Exception ex)
            {
                // Only a not-found result is turned into a localized "invalid group code" error
                // that keeps the same HResult.
                if (ex.HResult == HResults.HTTP_E_STATUS_NOT_FOUND)
                {
                    throw new HttpAccessException(ex.HResult, this._resourceLoader.GetString("Code_InvalidGroupCode"));
                }
                else
                {
                    // A bare throw keeps the original exception and its stack trace for every
                    // other failure.
                    throw;
                }
            }
        }

        /// <summary>
        ///  ユーザーグループに加入する。
        /// </summary>
        /// <param name="groupId">グループ ID。</param>
        /// <param name="signedInUser">サインインユーザー。</param>
        /// <param name="cancellationToken">キャンセルトークン。</param>
        public async Task JoinUserGroupAsync(
            long groupId, ISignedInUserCore signedInUser, CancellationToken cancellationToken)
        {
            using (var response = await this.RunPersonalUserFunctionAsync(
                async (userToken, cancelToken) =>
                {
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                        userToken.ServerInformation, "/api/user_groups/{1}/join?auth_token={0}",
                        userToken.AuthToken, groupId);

                    // The token goes both in the query string built above and as a form field in
                    // the POST body.
                    HttpMultipartFormDataContent content = new HttpMultipartFormDataContent();
                    content.Add(new HttpStringContent(userToken.AuthToken), "auth_token");

                    return await this._httpClient.HookPostAsync(uri, content, cancelToken, memberName: "JoinUserGroupAsync");
                },
                signedInUser, cancellationToken))
            {
                // Joining returns nothing, so a success status is the only result checked and the
                // body is never read.
                this.EnsureSuccessStatusCode(response);
            }
        }
    }
}
