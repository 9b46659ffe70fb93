/*
 * Calls the remote server on behalf of a signed-in user to delete a user group and to list
 * suggested subject names for a group. Each method passes a request lambda to
 * RunPersonalUserFunctionAsync, which supplies the user token and a cancellation token. The lambda
 * builds the URI from the token's server information and auth token. The returned response is
 * disposed by the surrounding using block. Deletion turns some 400 error codes into a quiet return
 * or a localized exception before the general status check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using Windows.ApplicationModel.Resources.Core;
using Windows.Data.Json;
using Windows.Storage;
using Windows.Web.Http;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Compat;
using Prism.Windows.AppModel;
using QuataTix.Models.Remote;
using QuataTix.Exceptions;

namespace QuataTix.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// A 400 response whose JSON error code says the group is already deleted, archived or
        /// unusable is logged and treated as done. Codes for existing students or courses throw
        /// with a localized message. Any other response goes to EnsureSuccessStatusCode.
        /// </summary>
        public async Task DeleteUserGroupAsync(
            ISignedInUserCore signedInUser,
            long userGroupId,
            CancellationToken cancellationToken)
        {
            using (var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                // The template's {0} takes the auth token and {1} the group id, so the argument
                // order must match the placeholders.
                var requestUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
                    "/api/user_groups/{1}?auth_token={0}", userToken.AuthToken, userGroupId);

                return await _httpClient.HookDeleteAsync(requestUri, cancelToken);
            }, signedInUser, cancellationToken))
            {
                if (response.StatusCode == HttpStatusCode.BadRequest)
                {
                    var debugRecord = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                    Log.Debug(debugRecord);

                    JsonObject json;
                    // A body that is not JSON, or that has no "error" object, skips the code check
                    // and falls through to the status check.
                    if (JsonObject.TryParse(debugRecord, out json))
                    {
                        const int ERROR_GROUP_NOT_FOUND = 1;
                        const int ERROR_GROUP_ARCHIVED = 2;
                        const int ERROR_GROUP_IMPOSSIBLE = 3;
                        // Code 0 means students still belong to the group; it is an error here,
                        // not a success.
                        const int ERROR_GROUP_EXIST_STUDENT = 0;
                        const int ERROR_GROUP_EXIST_COURSE = 4;

                        var errorInfo = json.SafeGetNamedObject("error");
                        if (errorInfo != null)
                        {
                            // A missing code yields -1, which reaches the default branch and then
                            // EnsureSuccessStatusCode.
                            var code = errorInfo.SafeGetNamedInt32("code", -1);
                            switch (code)
                            {
                                case ERROR_GROUP_NOT_FOUND:
                                    Log.Warn("The user group was already deleted.");
                                    // Returning inside the using block still disposes the
                                    // response.
                                    return;

                                case ERROR_GROUP_ARCHIVED:
                                    Log.Warn("The user group was already archived.");
                                    return;

                                case ERROR_GROUP_IMPOSSIBLE:
                                    Log.Warn("The user group was already unusable.");
                                    return;

                                case ERROR_GROUP_EXIST_STUDENT:
                                    throw new HttpAccessException(HResults.HTTP_E_STATUS_BAD_REQUEST, _resourceLoader.GetString("Code_CanNotDeleteGroupBecauseExistStudents"));

                                case ERROR_GROUP_EXIST_COURSE:
                                    throw new HttpAccessException(HResults.HTTP_E_STATUS_BAD_REQUEST, _resourceLoader.GetString("Code_CanNotDeleteGroupBecauseExistCourse"));

                                default:
                                    break;
                            }
                        }
                    }
                }

                // Ensure the request is successfully done.
                EnsureSuccessStatusCode(response);

                // The success body is only logged; the method returns nothing from it.
                var payload = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(payload);
            }
        }

        /// <summary>
        /// Returns the server's suggested subject names for one group, with null or empty entries
        /// removed.
        /// </summary>
        public async Task<List<string>> ListSubjectSuggestionNamesAsycn(
            ISignedInUserCore signedInUser,
            long userGroupId,
            CancellationToken cancellationToken)
        {
            using (var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var requestUri = ServerApiUriBuilder.GetSignedInServerApiUri(
                    userToken.ServerInformation,
                    "/api/subjects/suggested_names?auth_token={0}&user_group_id={1}", userToken.AuthToken, userGroupId);

                return await _httpClient.HookGetAsync(requestUri, cancelToken);
            }, signedInUser, cancellationToken))
            {
                // Ensure the request is successfully done.
                EnsureSuccessStatusCode(response);
            
                var payload = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(payload);

                // JsonArray.Parse throws if the payload is not a JSON array.
                var namesArray = JsonArray.Parse(payload);

                // Elements for which SafeGetString gives null or an empty string are dropped, e.g.
                // ["Math", "", "Art"] becomes ["Math", "Art"]; an empty array gives an empty list.
                var names = namesArray
                    .Select(element => element.SafeGetString(null))
                    .Where((name) => !string.IsNullOrEmpty(name))
                    .ToList();
                return names;
            }
        }
    }
}
