/*
 * Renews a generic user's token and makes a generic user act as another user, with both public
 * methods waiting on _tokenSemaphore before touching tokens. Renewal hands back the stored generic
 * token while it is unexpired; otherwise it signs in again with the user's stored credential,
 * parses the JSON reply into a new token and user, writes them onto the user object and saves the
 * user. Impersonation sends its request through UnsafeRunGenericUserFunctionAsync, then parses and
 * saves the reply the same way. The Unsafe method takes no lock, so its callers must already hold
 * the semaphore.
 */
using System;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Web.Http;
using Windows.Web.Http.Filters;
using Windows.Web.Http.Headers;

using DravoNia.Logging;

using DravoNia.Foundation;

using QuataTix.Models.Remote;


namespace QuataTix.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        #region Renewal generic token
        public async Task<QuataTix.Models.Remote.SignedInToken> RenewalGenericTokenAsync(QuataTix.Models.Remote.ISignedInUserCore user, System.Threading.CancellationToken cancellationToken)
        {
            // The semaphore is held until the using block ends, so a renewal cannot overlap an
            // ImpersonateAsync call on this service.
            using (await ConcurrentRestrictor.WaitAsync(this._tokenSemaphore, cancellationToken))
            {
                return await this.UnsafeRenewalGenericTokenAsync(user, cancellationToken);
            }
        }

        /// <summary>
        /// Takes no lock itself; callers must hold _tokenSemaphore, as RenewalGenericTokenAsync
        /// does.
        /// </summary>
        private async Task<QuataTix.Models.Remote.SignedInToken> UnsafeRenewalGenericTokenAsync(QuataTix.Models.Remote.ISignedInUserCore user, System.Threading.CancellationToken cancellationToken)
        {
            {
                var renewalToken = user.GetGenericToken();

                // An unexpired token is returned as-is, with no network call.
                if (!renewalToken.IsExpired)
                {
                    return renewalToken;
                }
                {
                    Log.Info("Start");

                    // The renewed token keeps the old token's server information.
                    var serverInformation = renewalToken.ServerInformation;
                    var credential = user.SignInCredential;

                    try
                    {
                        using (var response = await this.UncheckSignInAsync(serverInformation, credential, cancellationToken))
                        {
                            // A non-success status throws here, and the catch below decides
                            // whether it becomes a sign-out.
                            this.EnsureSuccessStatusCode(response);

                            Log.Info("Succeeded");
                            {
                                var text = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                                Log.Debug($"Received {text.Length} characters.");

                                var responseObj = JsonObject.Parse(text);


                                var newToken = CreateSignedInTokenFromTokenJson(serverInformation, responseObj);
                                var newUser = CreateUserFromTokenJson(credential.Id.Domain, responseObj);

                                var schoolName = responseObj.SafeGetNamedString("school_name");
                                var isMaster = responseObj.SafeGetNamedBoolean("is_master");

                                // A reply without is_master set to true is rejected before the
                                // user object is changed.
                                if (false == isMaster) throw new InvalidUserTypeException("Not generic user.");

                                var schoolDocumentGroupId = responseObj.SafeGetNamedInt64("school_document_group_id");
                                var teacherDocumentGroupId = responseObj.SafeGetNamedInt64("teacher_document_group_id");

                                user.RenewalGenericToken(schoolName, newToken, newUser, schoolDocumentGroupId, teacherDocumentGroupId);

                                await this._serverInformationProvider.SaveSignedInUserAsync(user);

                                {
                                    // The return value is read back from the user, so callers get
                                    // what the user now holds rather than newToken itself.
                                    renewalToken = user.GetGenericToken();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only a denied HTTP status becomes SignedOutException; every other
                        // failure, cancellation included, is rethrown unchanged with its stack.
                        if (ex.HResult == HResults.HTTP_E_STATUS_DENIED)
                        {
                            throw new Exceptions.SignedOutException(false, "Failed to renewal token.", ex);
                        }
                        else
                        {
                            throw;
                        }
                    }
                }

                return renewalToken;
            }
        }
        #endregion

        #region Impersonate
        public async Task ImpersonateAsync(ISignedInUserCore user, long impersonateUserId, SecretText genericTeacherPassword, System.Threading.CancellationToken cancellationToken)
        {
            using (await ConcurrentRestrictor.WaitAsync(this._tokenSemaphore, cancellationToken))
            {
                // The impersonate request is built from the token and cancellation token that
                // UnsafeRunGenericUserFunctionAsync passes to the lambda.
                using (var response = await this.UnsafeRunGenericUserFunctionAsync(
                    (userToken, c) => this.UncheckImpersonateAsync(userToken, impersonateUserId, genericTeacherPassword, c),
                    user, cancellationToken))
                {
                    this.EnsureSuccessStatusCode(response);
                    {
                        var responseText = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                        Log.Debug($"Received {responseText.Length} characters.");

                        var responseObj = JsonObject.Parse(responseText);

                        var newToken = CreateSignedInTokenFromTokenJson(user.ServerInformation, responseObj);
                        // The domain comes from the generic user's sign-in id, whereas renewal
                        // takes it from the sign-in credential.
                        var newUser = CreateUserFromTokenJson(user.GenericUser.SignInId.Domain, responseObj);

                        // Unlike renewal, this reply is not checked for is_master.
                        var schoolName = responseObj.SafeGetNamedString("school_name");

                        var schoolDocumentGroupId = responseObj.SafeGetNamedInt64("school_document_group_id");
                        var teacherDocumentGroupId = responseObj.SafeGetNamedInt64("teacher_document_group_id");

                        // The generic teacher password is handed to the user along with the new
                        // token and user, and the result is then saved.
                        user.Impersonate(schoolName, newToken, newUser, genericTeacherPassword, schoolDocumentGroupId, teacherDocumentGroupId);

                        await this._serverInformationProvider.SaveSignedInUserAsync(user);
                    }
                }
            }
        }
        #endregion
    }
}
