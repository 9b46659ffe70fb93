/*
 * Handles screen-sharing readiness and two status requests for a signed-in user against the server
 * API. Both readiness methods build a request lambda that checks the token's capabilities and
 * targets the same ready endpoint. Each hands the lambda to RunPersonalUserFunctionAsync, checks
 * the response status and disposes the response. One method posts a ready state and the other
 * reads back who is ready and who is not. EnterBackgroundAsync and PingAsync take a token that is
 * already resolved, send a GET and return the raw response without checking its status, so their
 * caller must check and dispose it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Exceptions;
using QuataTix.Models.Remote;
using Windows.Data.Json;
using Windows.Web.Http;

namespace QuataTix.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        public async Task NotifyScreenSharingReadiedAsync(ISignedInUserCore user, long courseId, 
            string screenId, CancellationToken cancellationToken)
        {
            // Runs with the token resolved for the user. The capability check comes before the URI
            // is built, so an older server fails with NotSupportedServerVersionApiException and no
            // request is sent.
            Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> taskFunc =
                (userToken, cancelToken) =>
                {
                    var capabilities = userToken.GetCapabilities();
                    if (capabilities.IsScreenSharingSupported == false)
                    {
                        throw new NotSupportedServerVersionApiException();
                    }

                    // Placeholders follow the argument order after the template: {0} is the auth
                    // token, {1} the course id and {2} the screen id, so course 42 and screen "s1"
                    // give /api/courses/42/screen_sharing/s1/ready.
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                        userToken.ServerInformation, "/api/courses/{1}/screen_sharing/{2}/ready?auth_token={0}",
                        userToken.AuthToken, courseId, screenId);
                    
                    // The body is {"state":1}; a GET on the same path reads the states back.
                    var content = new JsonObject
                    {
                        {"state", JsonValue.CreateNumberValue(1)}
                    };
                    return _httpClient.HookPostAsync(uri, new MutableHttpJsonContent(content), cancelToken);
                };

            using (var response = await RunPersonalUserFunctionAsync(taskFunc, user,
                 cancellationToken).ConfigureAwait(false))
                this.EnsureSuccessStatusCode(response);
        }

        public async Task<List<RemoteScreenSharingReadyState>> GetScreenSharingReadiedUsersAsync(ISignedInUserCore user, long courseId, 
            string screenId, CancellationToken cancellationToken)
        {
            // Same capability guard and same path as the notify call, but sent as a GET with no
            // body.
            Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> taskFunc = (userToken, cancelToken) =>
            {
                var capabilities = userToken.GetCapabilities();
                if (capabilities.IsScreenSharingSupported == false)
                {
                    throw new NotSupportedServerVersionApiException();
                }

                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                    userToken.ServerInformation, "/api/courses/{1}/screen_sharing/{2}/ready?auth_token={0}",
                    userToken.AuthToken, courseId, screenId);

                return _httpClient.HookGetAsync(uri, cancelToken);
            };

            using (var response = await RunPersonalUserFunctionAsync(taskFunc, user,
                 cancellationToken).ConfigureAwait(false))
            {
                this.EnsureSuccessStatusCode(response);
                var content = await response.Content.ReadAsStringAsync();
                var list = new List<RemoteScreenSharingReadyState>();

                JsonObject map;
                // An unparsable body yields an empty list rather than an error, and only after a
                // success status has already been checked.
                if (!JsonObject.TryParse(content, out map)) return list;
                // Users marked ready are added before those not ready. Entries that read as 0 are
                // skipped, and either array may be absent without failing.
                var ready = map.SafeGetNamedArray("ready");
                if (ready != null)
                    foreach (var id in ready)
                    {
                        var value = id.SafeGetInt64();
                        if (value == 0) continue;
                        list.Add(new RemoteScreenSharingReadyState(value, true));
                    }
                var notReady = map.SafeGetNamedArray("notReady");
                if (notReady != null)
                    foreach (var id in notReady)
                    {
                        var value = id.SafeGetInt64();
                        if (value == 0) continue;
                        list.Add(new RemoteScreenSharingReadyState(value, false));
                    }
                return list;
            }
        }

        public async Task<HttpResponseMessage> EnterBackgroundAsync(SignedInToken userToken, CancellationToken cancelToken)
        {
            // Unlike the readiness calls, this does not go through RunPersonalUserFunctionAsync
            // and checks neither capabilities nor status.
            var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
                "/api/status/enter_background?auth_token={0}", userToken.AuthToken);
            return await _httpClient.HookGetAsync(uri, cancelToken);
        }

        public async Task<HttpResponseMessage> PingAsync(SignedInToken userToken, CancellationToken cancelToken)
        {
            var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
                "/api/status/ping?auth_token={0}", userToken.AuthToken);
            return await _httpClient.HookGetAsync(uri, cancelToken);
        }
    }
}
