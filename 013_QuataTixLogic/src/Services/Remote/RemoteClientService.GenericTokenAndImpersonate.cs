/*
 * Renews a user's generic sign-in token and switches the user to act as another user, both by
 * posting to the server and writing the parsed token JSON back into the user. The public methods
 * hold _tokenSemaphore for the whole exchange, so renewal and impersonation never overlap; the
 * Unsafe helpers expect the caller to already hold it. Renewal signs in again with the stored
 * credential, but only once the current generic token has expired. After changing the user, both
 * paths save it through _serverInformationProvider.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Models.Remote;
using System;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Storage.Streams;
using Windows.Web.Http;

namespace QuataTix.Logic.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        // 認証 //////////////////////////////////////////////////////////////////////

        async Task<HttpResponseMessage> UncheckImpersonateAsync(SignedInToken userToken, long impersonateUserId, SecretText genericTeacherPassword, CancellationToken cancellationToken)
        {
            // The request is a multipart form with fields auth_token and user, plus password when
            // one is given.
            var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/tokens_by_master");
            var content = new HttpMultipartFormDataContent();
            content.Add(new HttpStringContent(userToken.AuthToken, UnicodeEncoding.Utf8), "auth_token");
            // Invariant culture keeps the ID as plain digits, so 12345 is sent as "12345" under
            // any locale.
            content.Add(new HttpStringContent(impersonateUserId.ToString(CultureInfo.InvariantCulture), UnicodeEncoding.Utf8), "user");

            // A null password leaves the field out of the form.
            if (genericTeacherPassword != null)
            {
                var password = await genericTeacherPassword.GetAsync();
                content.Add(new HttpStringContent(password, UnicodeEncoding.Utf8), "password");
            }

            // The response is returned without a status check; callers must check it and dispose
            // it.
            return await _httpClient.HookPostAsync(uri, content, cancellationToken);
        }

        public async Task<SignedInToken> RenewalGenericTokenAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            // Because the lock covers both the expiry check and the renewal, a second caller that
            // was waiting finds the fresh token and returns it without signing in again.
            using (await _tokenSemaphore.WaitAsync(cancellationToken))
            {
                return await this.UnsafeRenewalGenericTokenAsync(user, cancellationToken);
            }
        }

        /// <summary>
        /// Callers must already hold _tokenSemaphore.
        /// </summary>
        async Task<SignedInToken> UnsafeRenewalGenericTokenAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            var nowToken = user.GetGenericToken();
            // An unexpired token is returned as is, with no network call.
            if (false == nowToken.IsExpired)
            {
                return nowToken;
            }

            Log.Info("Start");
            var serverInformation = nowToken.ServerInformation;
            var credential = user.SignInCredential;

            try
            {
                using (var response = await this.UncheckSignInAsync(serverInformation, credential, cancellationToken))
                {
                    // A failing status throws here and is handled by the catch below.
                    this.EnsureSuccessStatusCode(response);

                    Log.Info("Succeeded");

                    var jsonText = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);

                    var json = JsonObject.Parse(jsonText);
                    var userToken = RemoteClientService.CreateSignedInTokenFromTokenJson(serverInformation, json);
                    var teacherUser = RemoteClientService.CreateUserFromTokenJson(credential.Id.Domain, json);
                    var schoolName = json.SafeGetNamedString("school_name", null);

                    // A missing is_master counts as false, so the response is rejected before the
                    // user is changed.
                    if (false == json.SafeGetNamedBoolean("is_master", false))
                    {
                        // 生徒IDを使用してサインインした場合に起こり得る
                        throw new InvalidUserTypeException("Not generic user.");
                    }

                    // Missing group IDs become 0.
                    var schoolDocumentGroupId = json.SafeGetNamedInt64("school_document_group_id", 0);
                    var teacherDocumentGroupId = json.SafeGetNamedInt64("teacher_document_group_id", 0);
                    user.RenewalGenericToken(schoolName, userToken, teacherUser, schoolDocumentGroupId, teacherDocumentGroupId);
                    await _serverInformationProvider.SaveSignedInUserAsync(user);
                    // The token is read back from the user after the update, not taken from the
                    // local userToken.
                    return user.GetGenericToken();
                }
            }
            catch (Exception ex)
            {
                // Only the HTTP denied status becomes a SignedOutException; every other error,
                // including InvalidUserTypeException, is rethrown unchanged.
                if (ex.HResult == HResults.HTTP_E_STATUS_DENIED)
                {
                    throw new SignedOutException(false, "Failed to renewal token.", ex);
                }
                else
                {
                    throw;
                }
            }
        }

        public async Task ImpersonateAsync(ISignedInUserCore user, long impersonateUserId, SecretText genericTeacherPassword, CancellationToken cancellationToken)
        {
            using (await _tokenSemaphore.WaitAsync(cancellationToken))
            {
                // The lambda captures the target ID and password, and
                // UnsafeRunGenericUserFunctionAsync supplies the token and cancellation token it
                // runs with.
                using (var response = await this.UnsafeRunGenericUserFunctionAsync(
                    (userToken, cancelToken) => this.UncheckImpersonateAsync(userToken, impersonateUserId, genericTeacherPassword, cancelToken),
                    user, cancellationToken
                ))
                {
                    this.EnsureSuccessStatusCode(response);

                    var jsonText = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);

                    var json = JsonObject.Parse(jsonText);
                    var userToken = RemoteClientService.CreateSignedInTokenFromTokenJson(user.ServerInformation, json);
                    // The domain comes from the generic user's sign-in ID.
                    var tempUser = RemoteClientService.CreateUserFromTokenJson(user.GenericUser.SignInId.Domain, json);
                    var schoolName = json.SafeGetNamedString("school_name", null);
                    var schoolDocumentGroupId = json.SafeGetNamedInt64("school_document_group_id", 0);
                    var teacherDocumentGroupId = json.SafeGetNamedInt64("teacher_document_group_id", 0);
                    // The password is stored on the user along with the new token.
                    user.Impersonate(schoolName, userToken, tempUser, genericTeacherPassword, schoolDocumentGroupId, teacherDocumentGroupId);
                    await _serverInformationProvider.SaveSignedInUserAsync(user);
                }
            }
        }
    }
}
