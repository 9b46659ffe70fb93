/*
 * Wraps the server's screen-sharing API for one course: start creates a session and returns its
 * id, update patches it, keep-alive posts an expiration, and end deletes it. Update, keep-alive
 * and end all address a session by screenId in the path. Each request runs as a callback passed to
 * RunPersonalUserFunctionAsync, which supplies the user's token and a cancel token. The callback
 * checks the server's capabilities first, then builds a URI carrying the auth token. Afterwards
 * the response is checked with EnsureSuccessStatusCode, and its body is read and logged at debug
 * level.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Extensions;
using QuataTix.Logic.Factories;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Remote;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Storage.Streams;
using Windows.UI.Notifications;
using Windows.UI.Xaml;
using Windows.Web.Http;


namespace QuataTix.Logic.Services.Remote
{
    /// <summary>
    /// Web API サーバーとの通信用クラス。
    /// </summary>
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        public async Task<string> StartScreenSharingAsync(long courseId, string data, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            using (var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                // The check sits inside the callback because it needs the token's server
                // information. A server without screen-sharing support gets
                // NotSupportedServerVersionApiException before any request is sent.
                if (!userToken.GetCapabilities().IsScreenSharingSupported)
                {
                    throw new NotSupportedServerVersionApiException();
                }
                // The order of the array decides the placeholders: {0} is the auth token and {1}
                // is the course id.
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                    userToken.ServerInformation,
                    "/api/courses/{1}/screen_sharing?auth_token={0}",
                    new object[] { userToken.AuthToken, courseId });
                // The caller's data string is sent unchanged as the JSON body; nothing here
                // validates it.
                var content = new HttpJsonContent(data);
                return await HttpAccessExtension.HookPostAsync(_httpClient, uri, content, cancelToken);
            }, user, cancellationToken))
            {
                EnsureSuccessStatusCode(response);
                var json = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(json);
                // Returns the "id" field of the response object, with null passed as the fallback.
                // JsonObject.Parse throws if the body is not valid JSON.
                return JsonObject.Parse(json).SafeGetNamedString("id", null);
            }
        }

        public async Task UpdateScreenSharingAsync(long courseId, string screenId, string data, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            using (var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                if (!userToken.GetCapabilities().IsScreenSharingSupported)
                {
                    throw new NotSupportedServerVersionApiException();
                }
                // Same path as end's DELETE, with {2} as the screen id; only the HTTP method
                // differs.
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                    userToken.ServerInformation,
                    "/api/courses/{1}/screen_sharing/{2}?auth_token={0}",
                    new object[] { userToken.AuthToken, courseId, screenId });
                var content = new HttpJsonContent(data);
                return await HttpAccessExtension.HookPatchAsync(_httpClient, uri, content, cancelToken);
            }, user, cancellationToken))
            {
                EnsureSuccessStatusCode(response);
                // The body is read only for logging; the method returns nothing from it.
                var json = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(json);
            }
        }

        public async Task KeepAliveScreenSharingAsync(long courseId, string screenId, long expiration, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            try
            {
                using (var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
                {
                    if (!userToken.GetCapabilities().IsScreenSharingSupported)
                    {
                        throw new NotSupportedServerVersionApiException();
                    }
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                        userToken.ServerInformation,
                        "/api/courses/{1}/screen_sharing/{2}/keepalive?auth_token={0}",
                        new object[] { userToken.AuthToken, courseId, screenId });
                    // The expiration goes as a UTF-8 multipart form field, formatted with the
                    // invariant culture so no culture-specific characters appear. For example, 300
                    // is sent as "300".
                    var content = new HttpMultipartFormDataContent
                    {
                        { new HttpStringContent(expiration.ToString(CultureInfo.InvariantCulture), Windows.Storage.Streams.UnicodeEncoding.Utf8), "expiration" },
                    };
                    return await HttpAccessExtension.HookPostAsync(_httpClient, uri, content, cancelToken);
                }, user, cancellationToken))
                {
                    // 既に終了している場合は 404 エラーになる
                    if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        // An already-ended session counts as success here, so its body is never
                        // read or logged.
                        return;
                    }
                    EnsureSuccessStatusCode(response);
                    var json = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                    Log.Debug(json);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown first so the general catch below never inspects its
                // HResult.
                throw;
            }
            catch (Exception ex)
            {
                // A not-found status can also arrive as an exception carrying
                // HTTP_E_STATUS_NOT_FOUND. It is swallowed the same way as the 404 response, and
                // every other exception is rethrown.
                if (ex.HResult == HResults.HTTP_E_STATUS_NOT_FOUND)
                {
                    return;
                }
                throw;
            }
        }

        public async Task EndScreenSharingAsync(long courseId, string screenId, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            using (var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                if (!userToken.GetCapabilities().IsScreenSharingSupported)
                {
                    throw new NotSupportedServerVersionApiException();
                }
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                    userToken.ServerInformation,
                    "/api/courses/{1}/screen_sharing/{2}?auth_token={0}",
                    new object[] { userToken.AuthToken, courseId, screenId });
                // The DELETE carries no body. Unlike keep-alive, a 404 here is not tolerated and
                // fails at EnsureSuccessStatusCode.
                return await HttpAccessExtension.HookDeleteAsync(_httpClient, uri, cancelToken);
            }, user, cancellationToken))
            {
                EnsureSuccessStatusCode(response);
                var json = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(json);
            }
        }
    }
}
