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

        /// <summary>
        /// Returns the grade groups for a signed-in generic user, or null when the server answers
        /// with a non-success status. Groups already known to the user are updated in place and
        /// reused, so existing references stay valid.
        /// </summary>
        public async Task<List<RemoteGrade>> GenericUserListGradeUserGroupsAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            Assertion.Check(user.IsGenericUser && user.IsSignedIn, "Expect a generic user");
            using (
                var response =
                    await
                        UnsafeRunWithAutoRenewalGenericTokenAsync(async (userToken, canceltoken) =>
                        {
                            // The token is taken from the callback argument rather than from the
                            // user, so a token renewed inside the auto-renewal wrapper is used on
                            // the retry.
                            var requestUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/user_groups?auth_token={0}", userToken.AuthToken);
                            return await _httpClient.HookGetAsync(requestUri, cancellationToken);
                        }, user, cancellationToken)
                    )
            {
                if (!IsSuccessStatusCode(response))
                    return null;
                var responseText = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(responseText);
                var responseJson = JsonObject.Parse(responseText);
                var allGrade = responseJson.SafeGetNamedArray("user_groups");
                var gradeList = new List<RemoteGrade>();
                // Groups missing from the new response are dropped from the result; only ids the
                // server still returns survive.
                var oldGrade = user.GenericUser.RemoteGradeList;
                foreach (var gradeValue in allGrade)
                {
                    // Entries that are not JSON objects are skipped instead of failing the whole
                    // list.
                    if (gradeValue.ValueType != JsonValueType.Object)
                        continue;
                    var grade = gradeValue.GetObject();
                    var id = (long) grade.SafeGetNamedInt64("user_group_id", 0);
                    var name = grade.SafeGetNamedString("user_group_name");
                    var groupType = grade.SafeGetNamedString("user_group_type");
                    var userGroup = new RemoteGrade(id, name, groupType);
                    // A missing id reads as 0, so such entries are skipped along with the
                    // non-positive ids.
                    if (userGroup.Id <= 0)
                        continue; // Ignore "全体" group
                    // Matching is by id only; if the server repeats an id, the same existing
                    // object is updated twice and added twice.
                    var oldGradeValue = oldGrade.FirstOrDefault(item => item.Id == userGroup.Id);
                    if (oldGradeValue != null)
                    {
                        oldGradeValue.Update(userGroup);
                        gradeList.Add(oldGradeValue);
                    }
                    else
                    {
                        gradeList.Add(userGroup);
                    }
                }
                return gradeList;
            }
        }

        #endregion

        #region Personal User

        /// <summary>
        /// Renews the token of a signed-in user and saves it. Returns a new user object only when
        /// the server reports the account changed between generic and personal; in every other
        /// case, including failure, it returns null and the caller keeps the passed user.
        /// </summary>
        public async Task<ISignedInUserCore> RefreshSignedInUserIfPossibleAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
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
                // Token renewal is serialized so two refreshes cannot overwrite each other's saved
                // token.
                using (await _tokenSemaphore.WaitAsync(cancellationToken))
                {
                    Log.Info("Start");
                    using (
                        var response =
                            await
                                UnsafeRunWithAutoRenewalGenericTokenAsync(GenericUserSignInAsync, user, cancellationToken)
                            )
                    {
                        if (!IsSuccessStatusCode(response))
                            return null;
                        Log.Info("Succeeded");
                        var responseText = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                        var responseJson = JsonObject.Parse(responseText);
                        var newToken = CreateSignedInTokenFromTokenJson(user.ServerInformation, responseJson);
                        var newUser = CreateUserFromTokenJson(user.GenericUser.SignInId.Domain, responseJson);
                        var schoolName = responseJson.SafeGetNamedString("school_name");

                        var isMaster = responseJson.SafeGetNamedBoolean("is_master");
                        // A generic user that has been personalized must sign in as non-master; a
                        // master response leaves the stored token unchanged.
                        if (isMaster)
                        {
                            Log.Warn("Personal user expected.");
                            return null;
                        }
                        // Missing group ids read as 0.
                        var schoolGroupId = (long) responseJson.SafeGetNamedInt64("school_document_group_id");
                        var teacherGroupId = (long) responseJson.SafeGetNamedInt64("teacher_document_group_id");
                        // The user object is renewed in place before saving, so callers holding it
                        // see the new token.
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
                var token = user.GetPersonalToken();
                var serverInformation = token.ServerInformation;
                var credential = user.SignInCredential;
                using (
                    var response =
                        await
                            _networkStatusMonitor.RunWithAutoRetryAsync(async () =>
                            {
                                // The token is read again on each retry attempt rather than
                                // captured once outside the retry.
                                var requestUri = ServerApiUriBuilder.GetSignedInServerApiUri(serverInformation, "/api/signin?auth_token={0}",
                                    user.GetPersonalToken().AuthToken);
                                var requestJson = new JsonObject();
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
                    // A mismatch between the server's is_master flag and the local generic flag
                    // means the account type changed, in either direction. The saved credential
                    // password is carried over to the new user.
                    if (isMaster != user.IsGenericUser)
                    {
                        // The user is upgraded to 先生.
                        var generichUser = SignedInUser.Create(newToken, schoolName, newUser, credential.Password, isMaster,
                            schoolGroupId, teacherGroupId);
                        // The new user is saved before the old one is invalidated, so a stored
                        // signed-in user exists at every point.
                        await _serverInformationProvider.SaveSignedInUserAsync(generichUser);
                        user.Invalidate();
                        return generichUser;
                    }
                    // From here the type is unchanged, so the flag only selects which renewal
                    // keeps the user's current kind.
                    if (isMaster)
                    {
                        // Generic user
                        user.RenewalGenericToken(schoolName, newToken, newUser, schoolGroupId, teacherGroupId);
                        await _serverInformationProvider.SaveSignedInUserAsync(user);
                        return null;
                    }
                    // Personal user
                    user.RenewalPersonalToken(schoolName, newToken, newUser, schoolGroupId, teacherGroupId);
                    await _serverInformationProvider.SaveSignedInUserAsync(user);
                    return null;
                } // using (HttpResponseMessage response)
            } // using (await _tokenSemaphore.WaitAsync(cancellationToken))
        }

        #endregion
    }
}
