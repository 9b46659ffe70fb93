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
        /// Only a personalized user has its token revoked, but cookies and the stored personal user
        /// are cleared for every user.
        /// </summary>
        public async Task SignOutAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            using (var token_ = await ConcurrentRestrictor.WaitAsync(this._tokenSemaphore, cancellationToken))
            {
                if (user.IsPersonalized)
                {
                    try
                    {
                        var token = user.GetPersonalToken();
                        // An expired token is not sent to the server; only local state is cleared.
                        if (!token.IsExpired)
                        {
                            var signOutUri = ServerApiUriBuilder.GetSignedInServerApiUri(token.ServerInformation, "/api/tokens?auth_token={0}", token.AuthToken);
                            using (var responseMessage = await this._networkStatusMonitor.RunWithAutoRetryAsync(() => this._httpClient.HookDeleteAsync(signOutUri, cancellationToken), cancellationToken: cancellationToken))
                            {
                                // A rejected revoke is only logged, and sign-out carries on.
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
                }
                // Cookie removal is best effort, so a failure here still lets the user be
                // invalidated.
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
                // Invalidates the user first and then forgets the stored personal sign-in. Both
                // always run unless the call was cancelled.
                user.InvalidatePersonalUser();
                this._serverInformationProvider.ClearSignedInPersonalUser();
            }
        }

        /// <summary>
        /// Does the same as SignOutAsync for the shared account, but everything, cookie clearing
        /// included, happens only when the user is a generic user. Otherwise the call does nothing.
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
                    // Clears the stored signed-in user rather than only the personal one.
                    user.InvalidateGenericUser();
                    this._serverInformationProvider.ClearSignedInUser();
                }
            }
        }
    }
}
