/*
 * Sends per-user status calls and screen-sharing readiness calls to the signed-in server, and
 * reads back which users are ready. Every request URI comes from ServerApiUriBuilder. In the path
 * format, {0} is the auth token and {1} and {2} carry the course and screen ids. The background
 * and ping calls hand the raw response back to the caller. The two screen-sharing calls go through
 * RunPersonalUserFunctionAsync, which supplies the token and cancellation to their lambdas; each
 * then checks the status and disposes the response itself.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Web.Http;
using DravoNia.Foundation;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        #region Public Methods

        /// <summary>
        /// The response is returned without a status check or disposal, so the caller must inspect
        /// and dispose it.
        /// </summary>
        public async Task<HttpResponseMessage> EnterBackgroundAsync(SignedInToken userToken, CancellationToken cancelToken = default(CancellationToken))
        {
            var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                userToken.ServerInformation,
                "/api/status/enter_background?auth_token={0}", userToken.AuthToken);
            return await _httpClient.HookGetAsync(uri, cancelToken);
        }

        /// <summary>
        /// Same shape as EnterBackgroundAsync with a different path; no status check is made here
        /// either.
        /// </summary>
        public async Task<HttpResponseMessage> PingAsync(SignedInToken userToken,
            CancellationToken cancelToken = default(CancellationToken))
        {
            var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                userToken.ServerInformation,
                "/api/status/ping?auth_token={0}", userToken.AuthToken);
            return await _httpClient.HookGetAsync(uri, cancelToken);
        }

        public async Task NotifyScreenSharingReadiedAsync(long courseId, string screenId, ISignedInUserCore user,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // The POST carries an empty JSON object. The same ready URI, requested with GET,
            // returns the list parsed by GetScreenSharingReadiedUsersAsync.
            using (var response = await RunPersonalUserFunctionAsync((userToken, cancelToken) =>
            {
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                    userToken.ServerInformation,
                    @"/api/courses/{1}/screen_sharing/{2}/ready?auth_token={0}", userToken.AuthToken, courseId,
                    screenId);
                var json = new JsonObject();
                return _httpClient.HookPostAsync(uri, json, cancelToken);
            }, user, cancellationToken: cancellationToken))
            {
                // A failing status surfaces here, and the using block still disposes the response.
                EnsureSuccessStatusCode(response);
            }
        }

        public async Task<List<RemoteScreenSharingReadyState>> GetScreenSharingReadiedUsersAsync(long courseId,
            string screenId, ISignedInUserCore user, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                // The capability check runs inside the lambda before any request is built. An
                // unsupported server therefore raises NotSupportedServerVersionApiException
                // without a network call.
                var serverCapabilities = userToken.GetCapabilities();
                if (!serverCapabilities.IsScreenSharingSupported)
                {
                    throw new NotSupportedServerVersionApiException();
                }
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                    userToken.ServerInformation,
                    @"/api/courses/{1}/screen_sharing/{2}/ready?auth_token={0}", userToken.AuthToken, courseId,
                    screenId);
                return await _httpClient.HookGetAsync(uri, cancelToken);
            }, user, cancellationToken: cancellationToken))
            {
                EnsureSuccessStatusCode(response);

                var readyStateString = await response.Content.ReadAsStringAsync();
                var readyStates = new List<RemoteScreenSharingReadyState>();

                // ユーザ一覧はJSONなので解析する
                JsonObject json;
                // A body that is not a JSON object yields an empty list rather than an error.
                if (!JsonObject.TryParse(readyStateString, out json)) return readyStates;

                // 子役が操作可能状態になっているユーザのリストを取得する
                var jReady = json.SafeGetNamedArray("ready");
                if (jReady != null)
                {
                    foreach (var jState in jReady)
                    {
                        // Entries that read as 0 are skipped. Example:
                        // {"ready":[5,0],"notReady":[7]} gives (5, true) then (7, false). Ready
                        // users come first, and duplicates are not merged.
                        var state = jState.SafeGetInt64(0);
                        if (state != 0) readyStates.Add(new RemoteScreenSharingReadyState(state, true));
                    }
                }

                // 子役が操作可能状態になっていないユーザのリストを取得する
                var jNotReady = json.SafeGetNamedArray("notReady");
                // A missing key leaves the array null and that half of the list is simply empty.
                if (jNotReady != null)
                {
                    foreach (var jState in jNotReady)
                    {
                        var state = jState.SafeGetInt64(0);
                        if (state != 0) readyStates.Add(new RemoteScreenSharingReadyState(state, false));
                    }
                }
                return readyStates;
            }
        }

#endregion Public Methods
    }
}
