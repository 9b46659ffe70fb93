using DravoNia;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Exceptions;
using QuataTix.Models.Remote;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Globalization.DateTimeFormatting;
using Windows.Networking.Connectivity;
using Windows.Security.Cryptography.Certificates;
using Windows.Storage;
using Windows.Storage.Compression;
using Windows.Storage.Streams;
using Windows.UI.Notifications;
using Windows.Web;
using Windows.Web.Http;
using Windows.Web.Http.Filters;

namespace QuataTix.Services.Remote
{
    using CookieSet = Dictionary<string, IReadOnlyList<HttpCookie>>;

    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// Runs func with the user's personal token, renewing an expired token up front and after a
        /// 401 or access-denied result, with a limit of two renewals passed to CanRetry.
        /// </summary>
        private async Task<HttpResponseMessage> RunWithAutoRenewalPersonalTokenAsync(Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> func, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            var renewal = 0;
            while (true)
            {
                // The token is read again on each pass so a token expired by the previous attempt
                // is replaced through renewal.
                SignedInToken token = user.GetPersonalToken();
                if (token.IsExpired)
                {
                    token = await RenewalPersonalTokenAsync(user, cancellationToken);
                }

                try
                {
                    // Attach keeps the response disposed on every path except the one that calls
                    // Detach, so retried responses are released before the next attempt.
                    using (var response = Detachable.Attach(await func(token, cancellationToken)))
                    {
                        if (!response.Ref.IsSuccessStatusCode)
                        {
                            // エラーの種類に応じて追加処理が必要な場合があるので一元化する
                            _networkStatusMonitor.EnsureOnline();
                        }

                        // A 401 while renewals remain invalidates this token so the next loop pass
                        // renews it; once CanRetry fails the 401 response is returned to the
                        // caller instead.
                        if (HttpAccessExtension.CanRetry(renewal, 2) &&
                            response.Ref.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            user.ExpirePersonalToken(token.AuthToken);
                        }
                        else
                        {
                            return response.Detach();
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation and sign-out pass straight through so they are never mistaken
                    // for a retryable network or auth failure.
                    throw;
                }
                catch (SignedOutException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    _networkStatusMonitor.EnsureOnline();
                    // Only an access-denied HRESULT is treated like a 401 and retried; any other
                    // failure, or running out of renewals, rethrows after the network check.
                    if (!HttpAccessExtension.CanRetry(renewal, 2) || ex.HResult != HResults.HTTP_E_STATUS_DENIED)
                    {
                        throw;
                    }
                    user.ExpirePersonalToken(token.AuthToken);
                }

                // The first renewal retries at once; later ones wait with backoff indexed from
                // zero, so the second retry uses step 0, the third step 1.
                if (renewal > 0)
                {
                    await ExponentialBackoff.DelayAsync(renewal - 1, cancellationToken);
                }
                renewal += 1;
                Log.InfoFormat(Log.Current(), "Retry {0}", renewal);
            }
        }

        /// <summary>
        /// This adds a second network-retry layer over RunWithAutoRenewalGenericTokenAsync, which
        /// already retries, so attempts multiply between the two layers.
        /// </summary>
        private async Task<HttpResponseMessage> RunGenericUserFunctionAsync(Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> func, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            // ネットワークエラー時にもリトライを入れる
            return await _networkStatusMonitor.RunWithAutoRetryAsync(
                () => RunWithAutoRenewalGenericTokenAsync(func, user, cancellationToken),
                cancellationToken,
                3);
        }

        /// <summary>
        /// Network retries (up to 3) wrap the token renewal loop, so each network retry starts a
        /// fresh renewal count.
        /// </summary>
        private async Task<HttpResponseMessage> RunPersonalUserFunctionAsync(Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> func, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            return await _networkStatusMonitor.RunWithAutoRetryAsync(
                () => RunWithAutoRenewalPersonalTokenAsync(func, user, cancellationToken),
                cancellationToken,
                3);
        }

        /// <summary>
        /// Returns the course's temporary teachers, each built with the current user's sign-in
        /// domain and the Teacher role.
        /// </summary>
        public async Task<List<RemoteUser>> GetTemporaryTeachersInCourseAsync(long courseId, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            using (var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var requestUrl = ServerApiUriBuilder.GetSignedInServerApiUri(
                    userToken.ServerInformation, "/api/courses/{1}/temporary_teachers?auth_token={0}", userToken.AuthToken, courseId
                    );
                return await _httpClient.HookGetAsync(requestUrl, cancelToken);
            }, user, cancellationToken))
            {
                EnsureSuccessStatusCode(response);
                var json = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(json);
                var jsonArray = JsonArray.Parse(json);
                var teachers = new List<RemoteUser>();
                foreach (var item in jsonArray)
                {
                    var o = item.GetObject();
                    var id = o.SafeGetNamedInt64("id", 0);
                    // Entries with a missing id (read as 0) and the current user are skipped.
                    if (id == 0 || id == user.PersonalUser.Id)
                    {
                        // この場合には処理すべきでない
                        // この先頭に来るべきはCurrentUser
                        // （除外するのは防衛的なコード）
                        continue;
                    }

                    var username = o.SafeGetNamedString("username", null);
                    var firstName = o.SafeGetNamedString("first_name", null);
                    var lastName = o.SafeGetNamedString("last_name", null);
                    var lang = o.SafeGetNamedString("lang", null);
                    var sortKey = o.SafeGetNamedString("sort_key", null);
                    var teacher = new RemoteUser(
                        new SignInId(username, user.PersonalUser.SignInId.Domain),
                        id,
                        firstName,
                        lastName,
                        lang,
                        Role.Teacher,
                        sortKey);

                    teachers.Add(teacher);
                }

                return teachers;
            }
        }

    }
}
