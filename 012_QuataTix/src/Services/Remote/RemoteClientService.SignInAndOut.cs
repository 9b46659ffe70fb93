/*
 * Signs a user in against the server's token endpoint and signs personal or generic users out
 * again. SignInAsync takes the token semaphore, posts the credential through UncheckSignInAsync
 * with network auto-retry, checks the status, builds a signed-in user from the JSON token and
 * saves it. Both sign-out methods take the same semaphore, send a DELETE for an unexpired token,
 * then delete the frontend URI's cookies and clear the stored user. Remote failures other than
 * cancellation are logged or ignored, so local sign-out state is still cleared.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Security.Credentials;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Web.Http;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Exceptions;
using QuataTix.Models.Remote;

namespace QuataTix.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// Returns the raw response without checking its status code, so callers must check it
        /// themselves, as SignInAsync does.
        /// </summary>
        public async Task<Windows.Web.Http.HttpResponseMessage> UncheckSignInAsync(ServerInformation serverInformation, Credential credential, CancellationToken cancellationToken)
        {
            var password = await credential.Password.GetAsync();
            // Validation runs before any request is built; an empty local part, domain or password
            // throws SignInException with a localized message.
            if (string.IsNullOrEmpty(credential.Id.LocalPart) || string.IsNullOrEmpty(credential.Id.Domain) || string.IsNullOrEmpty(password))
            {
                throw new SignInException(this._resourceLoader.GetString("Code_SignInParameterInsufficient"));
            }
            var uri = new Uri(serverInformation.FrontendUri, "/api/tokens");
            var content = new Windows.Web.Http.HttpMultipartFormDataContent();
            // The credential's local part is sent as "user" and its domain as "school_code", each
            // as a UTF-8 multipart field.
            content.Add(new Windows.Web.Http.HttpStringContent(credential.Id.LocalPart, encoding: Windows.Storage.Streams.UnicodeEncoding.Utf8), "user");
            content.Add(new Windows.Web.Http.HttpStringContent(credential.Id.Domain, encoding: Windows.Storage.Streams.UnicodeEncoding.Utf8), "school_code");
            content.Add(new Windows.Web.Http.HttpStringContent(password, encoding: Windows.Storage.Streams.UnicodeEncoding.Utf8), "password");
            Windows.Web.Http.HttpResponseMessage response = await this._httpClient.HookPostAsync(uri, content, cancellationToken);
            return response;
        }

        public async Task<ISignedInUserCore> SignInAsync(Credential credential, CancellationToken cancellationToken)
        {
            // Sign-in and both sign-out methods share this semaphore, and it is held until the
            // using block ends, so they never interleave.
            using (var token_ = await ConcurrentRestrictor.WaitAsync(this._tokenSemaphore, cancellationToken))
            {
                var serverInformation = this._serverInformationProvider.GetServerInformation();
                this.ClearCookie(serverInformation);
                // The lambda calls UncheckSignInAsync again on each retry, so every attempt posts
                // newly built multipart content.
                using (var responseMessage = await this._networkStatusMonitor.RunWithAutoRetryAsync(() => this.UncheckSignInAsync(serverInformation, credential, cancellationToken), cancellationToken: cancellationToken))
                {
                    // The status is checked before the body is read, so an error response is never
                    // parsed as a token.
                    await this.EnsureSignInSuccessStatusCodeAsync(responseMessage, cancellationToken);
                    var result = await responseMessage.Content.ReadAsStringAsync().AsTask(cancellationToken);
                    Log.Debug("Received sign-in token response.");
                    JsonObject token = JsonObject.Parse(result);
                    SignedInToken personalToken = CreateSignedInTokenFromTokenJson(serverInformation, token);
                    RemoteUser personalUser = CreateUserFromTokenJson(credential.Id.Domain, token);
                    // Missing fields fall back to defaults: a null school name, false for
                    // is_master and 0 for both folder ids.
                    var schoolName = token.SafeGetNamedString("school_name", null);
                    var masterTeacher = token.SafeGetNamedBoolean("is_master", false);
                    var schoolDocumentsFolderId = token.SafeGetNamedInt64("school_document_group_id", 0);
                    var teacherDocumentsFolderId = token.SafeGetNamedInt64("teacher_document_group_id", 0);
                    // The password is passed as the credential's Password object, not as the plain
                    // string read earlier.
                    var signedInUser = SignedInUser.Create(personalToken, schoolName, personalUser, credential.Password, masterTeacher, schoolDocumentsFolderId, teacherDocumentsFolderId);
                    // The user is saved before it is returned, so a failed save means the caller
                    // gets no user.
                    await this._serverInformationProvider.SaveSignedInUserAsync(signedInUser);
                    return signedInUser;
                }
            }
        }

        public async Task SignOutAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            using (var token_ = await ConcurrentRestrictor.WaitAsync(this._tokenSemaphore, cancellationToken))
            {
                // Only personalized users get the server-side DELETE; cookie removal and local
                // invalidation below run for every user.
                if (user.IsPersonalized)
                {
                    try
                    {
                        var token = user.GetPersonalToken();
                        // An expired token skips the network call, since there is no live session
                        // to end.
                        if (!token.IsExpired)
                        {
                            var signOutUri = ServerApiUriBuilder.GetSignedInServerApiUri(token.ServerInformation, "/api/tokens?auth_token={0}", token.AuthToken);
                            using (var responseMessage = await this._networkStatusMonitor.RunWithAutoRetryAsync(() => this._httpClient.HookDeleteAsync(signOutUri, cancellationToken), cancellationToken: cancellationToken))
                            {
                                // A non-success status is only logged; the local sign-out still
                                // goes ahead.
                                if (!this.IsSuccessStatusCode(responseMessage))
                                {
                                    Log.Current().WarnFormat("Failed to sign out. Status code = {0}", responseMessage.StatusCode);
                                }
                            }
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        // Cancellation is rethrown, so a cancelled sign-out leaves cookies and the
                        // stored user untouched.
                        throw;
                    }
                    catch (SignedOutException)
                    {
                    }
                    catch (Exception e)
                    {
                        Log.Warn(e);
                    }
                }
                // Cookie removal has its own try block so that a failure here cannot stop the
                // invalidation that follows.
                try
                {
                    var cookies = this._baseFilter.CookieManager.GetCookies(user.ServerInformation.FrontendUri);
                    foreach (var cookie in cookies)
                    {
                        this._baseFilter.CookieManager.DeleteCookie(cookie);
                    }
                }
                catch (Exception e)
                {
                    Log.Warn(e);
                }
                // The personal user is invalidated first, and then the provider's stored personal
                // user is cleared.
                user.InvalidatePersonalUser();
                this._serverInformationProvider.ClearSignedInPersonalUser();
            }
        }

        /// <summary>
        /// Unlike SignOutAsync, every step here, including cookie removal, runs only for a generic
        /// user; any other user leaves everything unchanged.
        /// </summary>
        public async Task GenericSignOutAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            using (var token_ = await ConcurrentRestrictor.WaitAsync(this._tokenSemaphore, cancellationToken))
            {
                if (user.IsGenericUser)
                {
                    try
                    {
                        var token = user.GetGenericToken();
                        if (!token.IsExpired)
                        {
                            var signOutUri = ServerApiUriBuilder.GetSignedInServerApiUri(token.ServerInformation, "/api/tokens?auth_token={0}", token.AuthToken);
                            using (var responseMessage = await this._networkStatusMonitor.RunWithAutoRetryAsync(() => this._httpClient.HookDeleteAsync(signOutUri, cancellationToken), cancellationToken: cancellationToken))
                            {
                                if (!this.IsSuccessStatusCode(responseMessage))
                                {
                                    Log.Current().WarnFormat("Failed to sign out. Status code = {0}", responseMessage.StatusCode);
                                }
                            }
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                    catch (SignedOutException)
                    {
                    }
                    catch (Exception e)
                    {
                        Log.Warn(e);
                    }
                    try
                    {
                        var cookies = this._baseFilter.CookieManager.GetCookies(user.ServerInformation.FrontendUri);
                        foreach (var cookie in cookies)
                        {
                            this._baseFilter.CookieManager.DeleteCookie(cookie);
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Warn(e);
                    }
                    // The generic user is invalidated, and ClearSignedInUser is called instead of
                    // ClearSignedInPersonalUser.
                    user.InvalidateGenericUser();
                    this._serverInformationProvider.ClearSignedInUser();
                }
            }
        }
    }
}
