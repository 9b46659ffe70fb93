/*
 * Runs three server API calls for a signed-in user: deleting a user group, listing suggested
 * subject names for a group, and requesting subjects that share a given name. Each method passes a
 * callback to RunPersonalUserFunctionAsync, which hands it a user token and a cancel token. The
 * callback builds the URI with the token's auth value and sends the request. The method then
 * awaits the response, checks its status with EnsureSuccessStatusCode, logs the body and disposes
 * the response in a finally block. Deletion also reads the error code from a bad-request body, so
 * some refusals become localized exceptions and others count as already done.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Helpers;
using QuataTix.Logic.Models.Performance;
using QuataTix.Logic.Models.Received;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Persistence.TemporaryData;
using Windows.Data.Json;
using Windows.Storage;
using Microsoft.Practices.Prism.Mvvm;
using Windows.Web.Http;
using Windows.Security.Cryptography;
using Windows.Security.Cryptography.Core;
using Windows.Storage.Streams;
using QuataTix.Logic.Models.Single;
using QuataTix.Logic.Models.Submission;
using QuataTix.Logic.Repositories;
using QuataTix.Logic.Settings;
using QuataTix.Logic.Exceptions;
using Microsoft.Practices.Prism.StoreApps;
using DravoNia.UI;
using Windows.Foundation;
using DravoNia.Foundation.Helpers;

namespace QuataTix.Logic.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// Sends an HTTP DELETE for the group, then sorts the outcome by status and error code
        /// before the general status check.
        /// </summary>
        public async Task DeleteUserGroupAsync(long userGroupId, ISignedInUserCore signedInUser, CancellationToken cancellationToken)
        {
            var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var apiUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/user_groups/{1}?auth_token={0}", userToken.AuthToken, userGroupId);
                return await _httpClient.HookDeleteAsync(apiUri, cancelToken);
            }, signedInUser: signedInUser, cancellationToken: cancellationToken);
            try
            {
                // Only a 400 response has its body parsed; any other status goes straight to
                // EnsureSuccessStatusCode.
                if (response.StatusCode == HttpStatusCode.BadRequest)
                {
                    var msg = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                    Log.Debug(msg);
                    JsonObject jsonObj;
                    // A body that is not a JSON object, has no "error" object, or has an unmatched
                    // code falls through to EnsureSuccessStatusCode with the 400 response still in
                    // place.
                    if (JsonObject.TryParse(msg, out jsonObj))
                    {
                        var errorObj = jsonObj.SafeGetNamedObject("error");
                        if (errorObj != null)
                        {
                            // A missing or non-numeric code becomes -1, which matches no case
                            // below.
                            var code = errorObj.SafeGetNamedInt32("code", -1);
                            switch (code)
                            {
                                // Open notices or allowed attachments block deletion, so the
                                // server's refusal becomes an HttpAccessException with the
                                // bad-request HResult and a localized message.
                                case (int)RemoteErrorCode.ExistOpenNotices:
                                    throw new HttpAccessException(HResults.HTTP_E_STATUS_BAD_REQUEST, _resourceLoader.GetString("Code_CanNotDeleteGroupBecauseExistStudents"));
                                // A group that is already deleted, archived or disabled is treated
                                // as done: the method logs a warning and returns without error,
                                // and the finally block still disposes the response.
                                case (int)RemoteErrorCode.UserGroupHasBeenDeleted:
                                    Log.Warn("The user group was already deleted.");
                                    return;
                                case (int)RemoteErrorCode.UserGroupHasBeenArchived:
                                    Log.Warn("The user group was already archived.");
                                    return;
                                case (int)RemoteErrorCode.UserGroupHasBeenDisabled:
                                    Log.Warn("The user group was already unusable.");
                                    return;
                                case (int)RemoteErrorCode.AllowedAttachmentsExist:
                                    throw new HttpAccessException(HResults.HTTP_E_STATUS_BAD_REQUEST, _resourceLoader.GetString("Code_CanNotDeleteGroupBecauseExistCourse"));
                            }
                        }
                    }
                }
                EnsureSuccessStatusCode(response);
                Log.Debug(await response.Content.ReadAsStringAsync().AsTask(cancellationToken));
            }
            finally
            {
                // Runs on every path, including the early returns and thrown exceptions above.
                response.SafeDispose();
            }
        }

        /// <summary>
        /// Returns the suggested names from a JSON array body, dropping entries whose string value
        /// is null or empty, e.g. ["Math", ""] gives ["Math"].
        /// </summary>
        public async Task<List<string>> ListSubjectSuggestionNamesAsycn(long userGroupId, ISignedInUserCore signedInUser, CancellationToken cancellationToken)
        {
            var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var apiUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/subjects/suggested_names?auth_token={0}&user_group_id={1}", userToken.AuthToken, userGroupId);
                return await _httpClient.HookGetAsync(apiUri, cancelToken);
            }, signedInUser: signedInUser, cancellationToken: cancellationToken);
            try
            {
                EnsureSuccessStatusCode(response);
                var data = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(data);
                // JsonArray.Parse throws if the body is not a valid JSON array.
                var jsonArray = JsonArray.Parse(data);
                return jsonArray.Select(element => element.SafeGetString()).Where(name => !string.IsNullOrEmpty(name)).ToList();
            }
            finally
            {
                response.SafeDispose();
            }
        }

        public async Task<RemoteSameNameSubjects> GetSameNameSubjectsAsync(long targetUserGroupId, string subjectName, ISignedInUserCore signedInUser, CancellationToken cancellationToken)
        {
            var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                // The name is escaped with Uri.EscapeDataString so characters such as & or = stay
                // inside the name parameter, e.g. "A&B" is sent as "A%26B".
                var apiUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/subjects/suggestion?auth_token={0}&user_group_id={1}&name={2}", userToken.AuthToken, targetUserGroupId, Uri.EscapeDataString(subjectName));
                return await _httpClient.HookGetAsync(apiUri, cancelToken);
            }, signedInUser: signedInUser, cancellationToken: cancellationToken);
            try
            {
                EnsureSuccessStatusCode(response);
                var data = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                // The body is only logged here; nothing in it is parsed.
                Log.Debug(data);
                return null;
            }
            finally
            {
                response.SafeDispose();
            }
        }
    }
}
