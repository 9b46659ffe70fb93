/*
 * Renews a signed-in user's server token by signing in again and writing the server's response
 * back to the stored user. A generic user goes through the generic-token auto-renewal wrapper, and
 * only once personalized. Any other user posts its stored credential to the sign-in endpoint under
 * the network monitor's auto-retry. Both paths hold _tokenSemaphore across the request, the update
 * and the save, so token renewals do not overlap. A new user object is returned only when the
 * server's is_master flag differs from the user's generic state; every other outcome returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Data;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services.Setting;
using DravoNiaPdf;
using DravoNiaPdf.Core;
using Windows.Data.Json;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Web.Http;
using Windows.UI.Core;

namespace QuataTix.Logic.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        #region Generic Users

        #endregion

        #region Personal User

        /// <summary>
        /// A null result means either the renewal failed or the passed user was updated and saved
        /// in place, so callers keep using the same instance in both cases.
        /// </summary>
        public async Task<ISignedInUserCore> RefreshSignedInUserIfPossibleAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            // This branch returns on every path, so a generic user never reaches the credential
            // post further down.
            if (user.IsGenericUser)
            {
                //
                // Renewal token
                //
                if (!user.IsPersonalized)
                {
                    // We don't have login id/password for the user yet.
                    return null;
                }
                // The semaphore is taken only after the personalization check, so an
                // unpersonalized user returns without waiting on it.
                using (await _tokenSemaphore.WaitAsync(cancellationToken))
                {
                    Log.Info("Start");
                    // The user is passed through to GenericUserSignInAsync inside the wrapper, and
                    // the response is disposed when this block ends.
                    using (
                        var response =
                            await
                                UnsafeRunWithAutoRenewalGenericTokenAsync(GenericUserSignInAsync, user, cancellationToken)
                            )
                    {
                        // On a non-success status the user keeps its old token and nothing is
                        // saved.
                        if (!IsSuccessStatusCode(response))
                            return null;
                        Log.Info("Succeeded");
                        var responseText = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                        var responseJson = JsonObject.Parse(responseText);
                        var newToken = CreateSignedInTokenFromTokenJson(user.ServerInformation, responseJson);
                        var newUser = CreateUserFromTokenJson(user.GenericUser.SignInId.Domain, responseJson);
                        var schoolName = responseJson.SafeGetNamedString("school_name");

                        var isMaster = responseJson.SafeGetNamedBoolean("is_master");
                        // A master response is rejected here without touching the stored user.
                        if (isMaster)
                        {
                            Log.Warn("Personal user expected.");
                            return null;
                        }
                        var schoolGroupId = (long) responseJson.SafeGetNamedInt64("school_document_group_id");
                        var teacherGroupId = (long) responseJson.SafeGetNamedInt64("teacher_document_group_id");
                        // Only the personal token is renewed on this path, and it is persisted
                        // before returning.
                        user.RenewalPersonalToken(schoolName, newToken, newUser, schoolGroupId, teacherGroupId);
                        await _serverInformationProvider.SaveSignedInUserAsync(user);
                        return null;
                    } // using (HttpResponseMessage response)
                } // using (await _tokenSemaphore.WaitAsync(cancellationToken))
            } // if (user.IsGenericUser)

            //
            // Renewal token and perform upgrade if necessary
            //
            using (await _tokenSemaphore.WaitAsync(cancellationToken))
            {
                Log.Info("Start");
                // The token read here supplies only the server information, because the request
                // inside the retry lambda reads the personal token again.
                var token = user.GetPersonalToken();
                var serverInformation = token.ServerInformation;
                var credential = user.SignInCredential;
                using (
                    var response =
                        await
                            _networkStatusMonitor.RunWithAutoRetryAsync(async () =>
                            {
                                // Because this is built inside the lambda, each retry attempt
                                // reads the user's current auth token.
                                var requestUri = ServerApiUriBuilder.GetSignedInServerApiUri(serverInformation, "/api/signin?auth_token={0}",
                                    user.GetPersonalToken().AuthToken);
                                var requestJson = new JsonObject();
                                // The credential id and password go into a JSON body, sent with an
                                // application/json content type.
                                requestJson.SetNamedValue("login_user", credential.Id.GetJsonValue());
                                requestJson.SetNamedValue("login_password", credential.Password.ToJsonValue());
                                var requestContent = new HttpStringContent(requestJson.Stringify());
                                Log.Info("Start");
                                return await _httpClient.PostAsync(requestUri, requestContent, "application/json");
                            }, cancellationToken))
                {
                    if (!IsSuccessStatusCode(response))
                        return null;
                    Log.Info("Succeeded");
                    var responseText = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                    var responseJson = JsonObject.Parse(responseText);
                    var newToken = CreateSignedInTokenFromTokenJson(serverInformation, responseJson);
                    var newUser = CreateUserFromTokenJson(credential.Id.Domain, responseJson);
                    var schoolName = responseJson.SafeGetNamedString("school_name");
                    var isMaster = responseJson.SafeGetNamedBoolean("is_master");
                    var schoolGroupId = (long) responseJson.SafeGetNamedInt64("school_document_group_id");
                    var teacherGroupId = (long) responseJson.SafeGetNamedInt64("teacher_document_group_id");
                    // For a non-generic user whose response has is_master true, the check becomes
                    // true != false, so a new SignedInUser is built with isMaster true.
                    if (isMaster != user.IsGenericUser)
                    {
                        // The user is upgraded to 先生.
                        var generichUser = SignedInUser.Create(newToken, schoolName, newUser, credential.Password, isMaster,
                            schoolGroupId, teacherGroupId);
                        // The new user is saved before the old one is invalidated, so a saved user
                        // exists when the old instance stops being valid.
                        await _serverInformationProvider.SaveSignedInUserAsync(generichUser);
                        user.Invalidate();
                        // Returning the new instance tells the caller to replace the invalidated
                        // one.
                        return generichUser;
                    }
                    if (isMaster)
                    {
                        // Generic user
                        user.RenewalGenericToken(schoolName, newToken, newUser, schoolGroupId, teacherGroupId);
                        await _serverInformationProvider.SaveSignedInUserAsync(user);
                        return null;
                    }
                    // Personal user
                    user.RenewalPersonalToken(schoolName, newToken, newUser, schoolGroupId, teacherGroupId);
                    // The personal token, school name and group ids are replaced in place, then
                    // the same user is persisted.
                    await _serverInformationProvider.SaveSignedInUserAsync(user);
                    return null;
                } // using (HttpResponseMessage response)
            } // using (await _tokenSemaphore.WaitAsync(cancellationToken))
        }

        #endregion
    }
}
