/*
 * Wraps the screen-sharing endpoints of a course on the signed-in server, which read the current
 * state, create a share, patch it and keep it alive. Each method hands a delegate to
 * RunPersonalUserFunctionAsync, which supplies the user token and a cancellation token. The
 * delegate checks the server's capabilities, builds the URI and sends the request through
 * _httpClient. The caller then checks the status and disposes the response. The read and
 * keep-alive methods treat a 404 as nothing to report rather than as an error.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Storage.Streams;
using Windows.Web.Http;
using Faye;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Exceptions;
using QuataTix.Models.Remote;

namespace QuataTix.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        #region ### Screen Sharing ###

        /// <summary>
        /// Returns the raw JSON body of the course's current screen-sharing state, or null when the
        /// server answers 404, whether as a status code or as an exception carrying the not-found
        /// HResult.
        /// </summary>
        public async Task<string> TryGetCurrentScreenSharingStateAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
        {
            try
            {
                var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
                {
                    var capabilities = userToken.GetCapabilities();
                    // The check runs inside the delegate, so it uses the capabilities of the token
                    // that RunPersonalUserFunctionAsync supplies, and an unsupported server fails
                    // before any request is sent.
                    if (!capabilities.IsScreenSharingSupported)
                    {
                        throw new NotSupportedServerVersionApiException();
                    }
                    // The auth token fills {0} and the course id fills {1}, so course 42 gives
                    // /api/courses/42/screen_sharing?auth_token=...
                    var serverUri = ServerApiUriBuilder.GetSignedInServerApiUri(
                        userToken.ServerInformation,
                        "/api/courses/{1}/screen_sharing?auth_token={0}",
                        userToken.AuthToken,
                        courseId);
                    return await _httpClient.HookGetAsync(serverUri, cancelToken);
                }, user, cancellationToken);
                // Disposes the response on every exit, including the early null return and an
                // exception thrown by the status check.
                using (response)
                {
                    // This is tested before EnsureSuccessStatusCode so that a missing share yields
                    // null instead of an exception.
                    if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        return null;
                    }
                    EnsureSuccessStatusCode(response);
                    return await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown untouched so the general handler below never inspects
                // it.
                throw;
            }
            catch (Exception ex)
            {
                // A 404 can also arrive as an exception from the HTTP stack, and its HResult is
                // mapped to the same null result as a 404 status.
                if (ex.HResult == HResults.HTTP_E_STATUS_NOT_FOUND)
                {
                    return null;
                }
                throw;
            }
        }

        /// <summary>
        /// Posts the caller's JSON as the new share and returns the string "id" from the reply.
        /// Unlike the read, a 404 here throws through EnsureSuccessStatusCode.
        /// </summary>
        public async Task<string> StartScreenSharingAsync(ISignedInUserCore user, long courseId, string data, CancellationToken cancellationToken)
        {
            var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var capabilities = userToken.GetCapabilities();
                if (!capabilities.IsScreenSharingSupported)
                {
                    throw new NotSupportedServerVersionApiException();
                }
                var serverUri = ServerApiUriBuilder.GetSignedInServerApiUri(
                    userToken.ServerInformation,
                    "/api/courses/{1}/screen_sharing?auth_token={0}",
                    userToken.AuthToken,
                    courseId);
                var content = new ImmutableHttpJsonContent(data);
                return await _httpClient.HookPostAsync(serverUri, content, cancelToken);
            }, user, cancellationToken);
            using (response)
            {
                EnsureSuccessStatusCode(response);
                var responseText = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(responseText);
                // The whole body must parse as a JSON object, because JsonObject.Parse throws on
                // anything else.
                var id = JsonObject.Parse(responseText).SafeGetNamedString("id");
                return id;
            }
        }

        /// <summary>
        /// Patches the share named by screenId with the caller's JSON. The reply body is only
        /// logged, and nothing is returned.
        /// </summary>
        public async Task UpdateScreenSharingAsync(ISignedInUserCore user, long courseId, string screenId, string data, CancellationToken cancellationToken)
        {
            var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var capabilities = userToken.GetCapabilities();
                if (!capabilities.IsScreenSharingSupported)
                {
                    throw new NotSupportedServerVersionApiException();
                }
                // The screen id fills {2}, which adds a path segment after screen_sharing.
                var serverUri = ServerApiUriBuilder.GetSignedInServerApiUri(
                    userToken.ServerInformation,
                    "/api/courses/{1}/screen_sharing/{2}?auth_token={0}",
                    userToken.AuthToken,
                    courseId,
                    screenId);
                var content = new ImmutableHttpJsonContent(data);
                return await _httpClient.HookPatchAsync(serverUri, content, cancelToken);
            }, user, cancellationToken);
            using (response)
            {
                EnsureSuccessStatusCode(response);
                var responseText = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(responseText);
            }
        }

        /// <summary>
        /// Posts the expiration as a multipart form field to the share's keepalive path. A 404,
        /// whether as a status or as an HResult, returns quietly, so a share the server no longer
        /// has does not fail the caller.
        /// </summary>
        public async Task KeepAliveScreenSharingAsync(ISignedInUserCore user, long courseId, string screenId, long expiration, CancellationToken cancellationToken)
        {
            try
            {
                var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
                {
                    var capabilities = userToken.GetCapabilities();
                    if (!capabilities.IsScreenSharingSupported)
                    {
                        throw new NotSupportedServerVersionApiException();
                    }
                    var serverUri = ServerApiUriBuilder.GetSignedInServerApiUri(
                        userToken.ServerInformation,
                        "/api/courses/{1}/screen_sharing/{2}/keepalive?auth_token={0}",
                        userToken.AuthToken,
                        courseId,
                        screenId);
                    var content = new HttpMultipartFormDataContent();
                    // Formats the value independently of the current culture, so 3600 is sent as
                    // "3600".
                    content.Add(new HttpStringContent(expiration.ToString(CultureInfo.InvariantCulture)), "expiration");
                    return await _httpClient.HookPostAsync(serverUri, content, cancelToken);
                }, user, cancellationToken);
                using (response)
                {
                    if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        return;
                    }
                    EnsureSuccessStatusCode(response);
                    var responseText = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                    Log.Debug(responseText);
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Like the status check above, this lets a not-found reported by exception end the
                // call silently.
                if (ex.HResult == HResults.HTTP_E_STATUS_NOT_FOUND)
                {
                    return;
                }
                throw;
            }
        }

        #endregion
    }
}
