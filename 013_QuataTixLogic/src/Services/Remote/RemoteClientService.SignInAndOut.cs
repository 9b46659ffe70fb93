using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services.Remote;
using Windows.Web.Http;
using Windows.Web.Http.Filters;
using Windows.Web.Http.Headers;
using Windows.Data.Json;
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
#if WINDOWS_PHONE_STORE
using QuataTix.Logic.Resources;
#else
using Windows.ApplicationModel.Resources;
#endif

namespace QuataTix.Logic.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        #region Sign in to DravoNia Note Server

        /// <exception cref="CryptographicException"></exception>
        /// <exception cref="SignInException"></exception>
        /// <exception cref="SignFailedException"></exception>
        private async Task<ISignedInUserCore> SignInAsync(Credential credential, CancellationToken cancellationToken)
        {
            using (await ConcurrentRestrictor.WaitAsync(_tokenSemaphore, cancellationToken).ConfigureAwait(ContinueOnCurrentContext))
            {
                var serverInformation = _serverInformationProvider.GetServerInformation();
                ClearCookie(serverInformation);
                using (var response = await _networkStatusMonitor.RunWithAutoRetryAsync(() => UncheckSignInAsync(serverInformation, credential, cancellationToken), cancellationToken, 1).ConfigureAwait(ContinueOnCurrentContext))
                {
                    await EnsureSignInSuccessStatusCodeAsync(response, cancellationToken).ConfigureAwait(ContinueOnCurrentContext);
                    var responseString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken).ConfigureAwait(ContinueOnCurrentContext);
                    Log.Debug("Received sign-in token response.");
                    var json = JsonObject.Parse(responseString);
                    var token = CreateSignedInTokenFromTokenJson(serverInformation, json);
                    var user = CreateUserFromTokenJson(credential.Id.Domain, json);
                    var schoolName = json.SafeGetNamedString("school_name");
                    var isMaster = json.SafeGetNamedBoolean("is_master");
                    var schoolDocumentGroupId = json.SafeGetNamedInt64("school_document_group_id");
                    var teacherDocumentGroupId = json.SafeGetNamedInt64("teacher_document_group_id");
                    var currentUser = SignedInUser.Create(token, schoolName, user, credential.Password, isMaster, schoolDocumentGroupId, teacherDocumentGroupId);
                    await _serverInformationProvider.SaveSignedInUserAsync(currentUser).ConfigureAwait(ContinueOnCurrentContext);
                    return currentUser;
                }
            }
        }

        private async Task<HttpResponseMessage> UncheckSignInAsync(ServerInformation serverInformation, Credential credential, CancellationToken cancellationToken)
        {
            var password = await credential.Password.GetAsync().ConfigureAwait(ContinueOnCurrentContext);
            if (string.IsNullOrEmpty(credential.Id.LocalPart) || string.IsNullOrEmpty(credential.Id.Domain) || string.IsNullOrEmpty(password))
            {
                throw new SignInException(_resourceLoader.GetString("Code_SignInParameterInsufficient"));
            }
            var url = new Uri(serverInformation.FrontendUri, "/api/tokens");
            var formData = new HttpMultipartFormDataContent
            {
                { new HttpStringContent(credential.Id.LocalPart, Windows.Storage.Streams.UnicodeEncoding.Utf8), "user" },
                { new HttpStringContent(credential.Id.Domain, Windows.Storage.Streams.UnicodeEncoding.Utf8), "school_code" },
                { new HttpStringContent(password, Windows.Storage.Streams.UnicodeEncoding.Utf8), "password" },
            };
            return await _httpClient.HookPostAsync(url, formData, cancellationToken).ConfigureAwait(ContinueOnCurrentContext);
        }

        /// <exception cref="SignOutException"></exception>
        private async Task GenericSignOutAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            using (await ConcurrentRestrictor.WaitAsync(_tokenSemaphore, cancellationToken).ConfigureAwait(ContinueOnCurrentContext))
            {
                if (user.IsGenericUser)
                {
                    try
                    {
                        var token = user.GetGenericToken();
                        if (!token.IsExpired)
                        {
                            var signOutUri = ServerApiUriBuilder.GetSignedInServerApiUri(token.ServerInformation, "/api/tokens?auth_token={0}", token.AuthToken);
                            using (var response = await _networkStatusMonitor.RunWithAutoRetryAsync(() => _httpClient.HookDeleteAsync(signOutUri, cancellationToken), cancellationToken, 1).ConfigureAwait(ContinueOnCurrentContext))
                            {
                                if (!IsSuccessStatusCode(response))
                                {
                                    Log.WarnFormat(Log.Current(), "Failed to sign out. Status code = {0}", response.StatusCode);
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
                    catch (Exception ex)
                    {
                        Log.Warn(ex);
                    }
                    try
                    {
                        var cookies = _baseFilter.CookieManager.GetCookies(user.ServerInformation.FrontendUri);
                        foreach (var cookie in cookies)
                        {
                            _baseFilter.CookieManager.DeleteCookie(cookie);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Warn(ex);
                    }
                    user.InvalidateGenericUser();
                    _serverInformationProvider.ClearSignedInUser();
                }
            }
        }

        /// <exception cref="SignOutException"></exception>
        private async Task SignOutAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            using (await ConcurrentRestrictor.WaitAsync(_tokenSemaphore, cancellationToken).ConfigureAwait(ContinueOnCurrentContext))
            {
                if (user.IsPersonalized)
                {
                    try
                    {
                        var token = user.GetPersonalToken();
                        if (!token.IsExpired)
                        {
                            var signOutUri = ServerApiUriBuilder.GetSignedInServerApiUri(token.ServerInformation, "/api/tokens?auth_token={0}", token.AuthToken);
                            using (var response = await _networkStatusMonitor.RunWithAutoRetryAsync(() => _httpClient.HookDeleteAsync(signOutUri, cancellationToken), cancellationToken, 1).ConfigureAwait(ContinueOnCurrentContext))
                            {
                                if (!IsSuccessStatusCode(response))
                                {
                                    Log.WarnFormat(Log.Current(), "Failed to sign out. Status code = {0}", response.StatusCode);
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
                    catch (Exception ex)
                    {
                        Log.Warn(ex);
                    }
                }
                try
                {
                    var cookies = _baseFilter.CookieManager.GetCookies(user.ServerInformation.FrontendUri);
                    foreach (var cookie in cookies)
                    {
                        _baseFilter.CookieManager.DeleteCookie(cookie);
                    }
                }
                catch (Exception ex)
                {
                    Log.Warn(ex);
                }
                user.InvalidatePersonalUser();
                _serverInformationProvider.ClearSignedInPersonalUser();
            }
        }
        #endregion
    }
}
