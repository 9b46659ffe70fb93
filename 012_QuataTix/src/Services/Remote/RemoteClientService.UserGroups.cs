using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Storage.Streams;
using Windows.Web.Http;
using Windows.Web.Http.Headers;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Exceptions;
using QuataTix.Models.Remote;

namespace QuataTix.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// Creates a group for the signed-in user and returns its server id, name and join code.
        /// </summary>
        public async Task<RemoteUserGroupEx> CreateUserGroupAsync(ISignedInUserCore signedInUser, string name, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The request is built inside the callback so every attempt uses the token handed in
            // for that attempt, never one captured earlier.
            using (
                var response = await RunPersonalUserFunctionAsync(
                    async (userToken, cancelToken) =>
                    {
                        var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/user_groups");
                        var content = new HttpMultipartFormDataContent
                        {
                            { new HttpStringContent(userToken.AuthToken, UnicodeEncoding.Utf8), "auth_token" },
                            { new HttpStringContent(name, UnicodeEncoding.Utf8), "name" },
                        };
                        
                        return await _httpClient.HookPostAsync(uri, content, cancelToken);
                    },
                    signedInUser,
                    cancellationToken))
            {
                // Non-success statuses are turned into exceptions here, before the body is read as
                // JSON.
                EnsureSuccessStatusCode(response);

                var responseContent = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(responseContent);
                var json = JsonObject.Parse(responseContent);
                
                // The group name is not read back from the response; the returned group takes the
                // name that was sent.
                var groupId = json.SafeGetNamedInt64("id");
                var groupCode = json.SafeGetNamedString("code");
                
                // The join code is returned along with the new group, so no separate code lookup
                // is needed right after creation.
                return new RemoteUserGroupEx(groupId, name, groupCode);
            }
        }

        public async Task<string> GetUserGroupCodeAsync(ISignedInUserCore signedInUser, long groupId, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (
                var response = await RunPersonalUserFunctionAsync(
                    async (userToken, cancelToken) =>
                    {
                        var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                            userToken.ServerInformation,
                            "/api/user_groups/{1}/code?auth_token={0}",
                            userToken.AuthToken, groupId);
                        
                        return await _httpClient.HookGetAsync(uri, cancelToken);
                    },
                    signedInUser,
                    cancellationToken))
            {
                EnsureSuccessStatusCode(response);

                var responseContent = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(responseContent);
                var json = JsonObject.Parse(responseContent);
                
                return json.SafeGetNamedString("code");
            }
        }

        /// <summary>
        /// Finds a group by its join code; a wrong code surfaces as an HttpAccessException carrying
        /// a readable message.
        /// </summary>
        public async Task<RemoteUserGroup> GetUserGroupByCodeAsync(ISignedInUserCore signedInUser, string groupCode, CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                using (
                    var response = await RunPersonalUserFunctionAsync(
                        async (userToken, cancelToken) =>
                        {
                            var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                                userToken.ServerInformation,
                                    "/api/user_groups/by_code/{1}?auth_token={0}",
                                userToken.AuthToken, Uri.EscapeDataString(groupCode));
                            
                            return await _httpClient.HookGetAsync(uri, cancelToken);
                        },
                        signedInUser,
                        cancellationToken))
                {
                    EnsureSuccessStatusCode(response);

                    var responseContent = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                    Log.Debug(responseContent);
                    var json = JsonObject.Parse(responseContent);
                    
                    var id = json.SafeGetNamedInt64("id");
                    var name = json.SafeGetNamedString("name");
                    
                    return new RemoteUserGroup(id, name);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown unchanged so the general handler below never turns it
                // into an invalid-code message.
                throw;
            }
            catch (SignedOutException)
            {
                // Sign-out is rethrown unchanged so callers can still react to it as a sign-out
                // rather than a lookup failure.
                throw;
            }
            catch (Exception ex)
            {
                // A not-found status from the by-code lookup is reported as a wrong join code,
                // with a localized message instead of the raw HTTP error.
                if (ex.HResult == HResults.HTTP_E_STATUS_NOT_FOUND)
                {
                    throw new HttpAccessException(ex.HResult, _resourceLoader.GetString("Code_InvalidGroupCode"));
                }
                // Any other failure, including other HTTP statuses, propagates as it was thrown.
                throw;
            }
        }
    }
}
