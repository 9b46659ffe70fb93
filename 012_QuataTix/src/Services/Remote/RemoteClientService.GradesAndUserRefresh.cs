/*
 * Refreshes a signed-in user's tokens against the remote server and lists the server's user groups
 * arranged by grade. The refresh method holds _tokenSemaphore while it either impersonates the
 * personal user through the generic account or signs in again with the stored credential. It then
 * parses the returned token JSON, updates or replaces the user, and saves it through
 * _serverInformationProvider. The listing method runs a user-groups request through the
 * generic-user runner, groups the items by grade and sorts both levels before returning them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel.Resources;
using Windows.Data.Json;
using Windows.Web.Http;

using DravoNia.Logging;
using DravoNia.Foundation;

using QuataTix.Formatting;
using QuataTix.Models.Remote;

namespace QuataTix.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        #region Public Methods

        /// <summary>
        /// Returns a replacement user only when the server's is_master flag disagrees with the
        /// user's IsGenericUser. Otherwise it returns null, either after updating the given user in
        /// place or after a failed request, so a null result does not by itself mean failure.
        /// </summary>
        public async Task<ISignedInUserCore> RefreshSignedInUserIfPossibleAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            // A generic user can only be refreshed when it carries a personal user; a
            // non-personalized generic user returns null without any request.
            if (user.IsGenericUser)
            {
                if (!user.IsPersonalized)
                {
                    return null;
                }

                // The semaphore is held across the request, the token renewal and the save, so two
                // refreshes cannot interleave their writes to the same user.
                using (await ConcurrentRestrictor.WaitAsync(this._tokenSemaphore, cancellationToken))
                {
                    Log.Info("Start");

                    HttpResponseMessage response = null;
                    try
                    {
                        // Impersonation is sent under the generic token, which the runner renews
                        // automatically, using the personal user's id and the generic teacher
                        // password.
                        response = await this.UnsafeRunWithAutoRenewalGenericTokenAsync
                            (
                                (SignedInToken userToken, CancellationToken canceltoken) =>
                                {
                                    return this.UncheckImpersonateAsync(userToken, user.PersonalUser.Id, user.GenericTeacherPassword, cancellationToken);
                                },
                                user,
                                cancellationToken
                            );
               
                        // A non-success status leaves the user untouched and returns null.
                        if (!this.IsSuccessStatusCode(response))
                        {
                            return null;
                        }

                        Log.Info("Succeeded");

                        string json = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);

                        JsonObject tokenJsonObject = JsonObject.Parse(json);

                        SignedInToken token = CreateSignedInTokenFromTokenJson(user.ServerInformation, tokenJsonObject);
                    
                        // The new account takes its domain from the generic user's sign-in id, not
                        // from the token JSON.
                        RemoteUser remoteUser = CreateUserFromTokenJson(user.GenericUser.SignInId.Domain, tokenJsonObject);

                        string schoolName = tokenJsonObject.SafeGetNamedString("school_name");

                        bool isMaster = tokenJsonObject.SafeGetNamedBoolean("is_master", false);
                        // Impersonation must yield a personal account; a master response is logged
                        // and discarded without saving anything.
                        if (isMaster)
                        {
                            Log.Warn("Personal user expected.");

                            return null;
                        }

                        long documentGroupId = tokenJsonObject.SafeGetNamedInt64("school_document_group_id");
                        long favoriteDocumentGroupId = tokenJsonObject.SafeGetNamedInt64("teacher_document_group_id");

                        // Only the personal token is renewed here, and the same user object is
                        // saved and kept, so the method returns null.
                        user.RenewalPersonalToken(schoolName, token, remoteUser, documentGroupId, favoriteDocumentGroupId);
                        
                        await this._serverInformationProvider.SaveSignedInUserAsync(user);

                        return null;
                    }
                    finally
                    {
                        // The response is disposed on every exit path, including the early returns
                        // and any exception.
                        response?.Dispose();
                    }
                }
            }
            else
            {
                using (await ConcurrentRestrictor.WaitAsync(this._tokenSemaphore, cancellationToken))
                {
                    Log.Info("Start");

                    HttpResponseMessage response = null;
                    ISignedInUserCore renewedUser = null;
                    try
                    {
                        // For a non-generic user, the current personal token supplies the server
                        // to sign in against.
                        SignedInToken token = user.GetPersonalToken();
                        ServerInformation serverInformation = token.ServerInformation;
                        Credential credential = user.SignInCredential;

                        // Unlike the shared branch, this sign-in with the stored credentials is
                        // retried by the network monitor on connectivity failures.
                        response = await this._networkStatusMonitor.RunWithAutoRetryAsync
                        (
                            () => this.UncheckSignInAsync(serverInformation, credential, cancellationToken),
                            cancellationToken
                        );
                        if (!this.IsSuccessStatusCode(response))
                        {
                            return null;
                        }

                        Log.Info("Succeeded");

                        string json = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);

                        JsonObject tokenJsonObject = JsonObject.Parse(json);

                        // The fresh token replaces the old local value and is built from the same
                        // server information.
                        token = CreateSignedInTokenFromTokenJson(serverInformation, tokenJsonObject);

                        RemoteUser remoteUser = CreateUserFromTokenJson(credential.Id.Domain, tokenJsonObject);

                        string schoolName = tokenJsonObject.SafeGetNamedString("school_name");

                        bool isMaster = tokenJsonObject.SafeGetNamedBoolean("is_master", false);
                        long documentGroupId = tokenJsonObject.SafeGetNamedInt64("school_document_group_id");
                        long favoriteDocumentGroupId = tokenJsonObject.SafeGetNamedInt64("teacher_document_group_id");

                        // A mismatch means the account's role changed on the server. For example,
                        // a user stored as personal (IsGenericUser false) for whom the server now
                        // reports is_master true is rebuilt as a new SignedInUser using the stored
                        // password.
                        if (isMaster != user.IsGenericUser)
                        {
                            renewedUser = SignedInUser.Create(token, schoolName, remoteUser, credential.Password, isMaster, documentGroupId, favoriteDocumentGroupId);

                            await this._serverInformationProvider.SaveSignedInUserAsync(renewedUser);

                            // The old user is invalidated only after the replacement has been
                            // saved, and callers must switch to the returned instance.
                            user.Invalidate();

                            return renewedUser;
                        }
                        else
                        {
                            if (isMaster)
                            {
                                user.RenewalGenericToken(schoolName, token, remoteUser, documentGroupId, favoriteDocumentGroupId);

                                await this._serverInformationProvider.SaveSignedInUserAsync(user);

                                return null;
                            }
                            else
                            {
                                // The role is unchanged, so the personal token is renewed on the
                                // existing object, which is then persisted.
                                user.RenewalPersonalToken(schoolName, token, remoteUser, documentGroupId, favoriteDocumentGroupId);

                                await this._serverInformationProvider.SaveSignedInUserAsync(user);

                                return null;
                            }
                        }
                    }
                    finally
                    {
                        // The response is disposed here whatever path the sign-in took.
                        response?.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Returns one RemoteGrade per distinct non-zero grade, each holding its user groups, with
        /// groups sorted by name and grades sorted by value.
        /// </summary>
        public async Task<List<RemoteGrade>> GenericUserListGradeUserGroupsAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            HttpResponseMessage response = null;

            try
            {
                response = await this.RunGenericUserFunctionAsync
                (
                    async (SignedInToken userToken, CancellationToken canceltoken) =>
                    {
                        // The auth token travels as a query-string parameter of the user_groups
                        // endpoint.
                        Uri apiUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/user_groups?auth_token={0}", userToken.AuthToken);

                        return await this._httpClient.HookGetAsync(apiUri, cancellationToken);
                    },
                    user,
                    cancellationToken
                );
               
                // Unlike the refresh method, this does not turn a bad status into a null return;
                // the status is handed to EnsureSuccessStatusCode.
                this.EnsureSuccessStatusCode(response);

                string json = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);

                Log.Debug(json);

                JsonArray jsonArray;
                // A body that is not a JSON array yields an empty list instead of an error.
                if (!JsonArray.TryParse(json, out jsonArray))
                {
                    Log.Warn("Invalid response.(not json array)");

                    return new List<RemoteGrade>();
                }

                Dictionary<string, RemoteGrade> table = new Dictionary<string, RemoteGrade>();
                foreach (IJsonValue value in jsonArray)
                {
                    // Entries that are not objects or have id 0 are logged and skipped, so one bad
                    // item does not abort the list.
                    JsonObject jsonObject = value.SafeGetObject();
                    if (jsonObject == null)
                    {
                        Log.Warn("Invalid item in response.(not json object)");

                        continue;
                    }

                    long id = jsonObject.SafeGetNamedInt64("id");
                    if (id == 0L)
                    {
                        Log.Warn("Invalid item in response.(id = 0)");

                        continue;
                    }

                    // Numeric grades are read as Int64 text, so a JSON value of 3 becomes "3". An
                    // empty or "0" grade marks a group with no grade, and it is skipped silently.
                    string grade = jsonObject.SafeGetNamedPrimitiveString("grade", JsonNumberAs.Int64);
                    if (string.IsNullOrEmpty(grade) || grade == "0")
                    {
                        continue;
                    }

                    string rawGroupName = jsonObject.SafeGetNamedString("name");
                    // The raw group name is formatted through the resource loader before it is
                    // stored.
                    string groupName = UserGroupFormatter.Format(this._resourceLoader, rawGroupName);

                    RemoteUserGroup userGroup = new RemoteUserGroup(id, groupName);
                    // The grade string is the grouping key: two groups both with grade "1" end up
                    // in the same RemoteGrade, in the order the server sent them until they are
                    // sorted below.
                    if (!table.ContainsKey(grade))
                    {
                        RemoteGrade remoteGrade = new RemoteGrade(grade);
                        remoteGrade.UserGroups.Add(userGroup);

                        table.Add(grade, remoteGrade);
                    }
                    else
                    {
                        // すでにリストが追加されている
                        table[grade].UserGroups.Add(userGroup);
                    }
                }

                List<RemoteGrade> result = table.Values.ToList();

                foreach (RemoteGrade grade in result)
                {
                    // Groups within each grade are ordered by display name using string.Compare.
                    grade.UserGroups.Sort((left, right) => string.Compare(left.GroupName, right.GroupName));
                }
                // Grades are compared as strings, not numbers, so "10" sorts before "2".
                result.Sort((left, right) => string.Compare(left.Value, right.Value));

                return result;
            }
            finally
            {
                // The response is disposed whether the parse succeeded, returned early or threw.
                response?.Dispose();
            }
        }
        #endregion
    }
}
