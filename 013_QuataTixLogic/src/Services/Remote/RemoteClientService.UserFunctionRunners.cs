/*
 * Runs authenticated HTTP calls to the server for a signed-in user, handing each call a current
 * token and retrying when the server rejects it. Each public runner wraps a token-renewal loop
 * inside the shared auto-retry helper together with the network status monitor. Because of this,
 * the caller's delegate may run several times, and it must build a fresh request from the token it
 * receives on each call. The personal-token loop renews an expired token before each attempt and
 * expires a rejected one before trying again. The course lookup shows the pattern: its delegate
 * builds a token-bearing URI, and the method then checks, parses and disposes the returned
 * response.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Net;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.UI.Xaml;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Remote;
using Windows.Foundation;
using Windows.Web.Http;
using QuataTix.Logic.Models.Remote.BackLog;
using Microsoft.Practices.Unity;
using System.Threading;
using QuataTix.Logic.Utilities;
using DravoNia.Foundation.Utilities;
using Windows.Data.Json;
using Windows.Networking.BackgroundTransfer;
using Windows.Storage.Streams;
using QuataTix.Logic.Models.Remote.Message;
using DravoNia.Foundation.Messaging;
using DravoNia.Foundation.Messaging.Protocols.Binary;
using Windows.Security.Cryptography.Core;
using DravoNia.Foundation.Cryptography;
using Windows.Storage;
using Windows.UI.Popups;
using DravoNia.Logging.Model;
using DravoNia.Logging;
using QuataTix.Logic.Models.Inventory;
using Windows.UI.Xaml;
using System.Net.NetworkInformation;
using Windows.Security.Credentials;
using DravoNia.UI.Desktop.Commands;
using QuataTix.Logic.Services.Remote.Websocket;
using Windows.UI.Core;
using Windows.System.Profile;
using DravoNia.Foundation.Extensions;
using VersionLib;
using QuataTix.Logic.Commands;
using QuataTix.Logic.Services.Remote.Websocket.Event;

namespace QuataTix.Logic.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// Each pass reads the user's personal token, renews it if it has expired, and runs func. A
        /// 401 response, or an exception whose HResult is HTTP_E_STATUS_DENIED, expires that token
        /// and loops again while CanRetry(retryCount, 2) allows it. Any other outcome returns or
        /// rethrows at once.
        /// </summary>
        private async Task<HttpResponseMessage> RunWithAutoRenewalPersonalTokenAsync(
            Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> func,
            ISignedInUserCore user,
            CancellationToken cancellationToken)
        {
            // Counts completed retries; it feeds both the CanRetry limit and the backoff index.
            int retryCount = 0;
            while (true)
            {
                SignedInToken token = user.GetPersonalToken();
                if (token.IsExpired)
                {
                    token = await RenewalPersonalTokenAsync(user, cancellationToken);
                }

                try
                {
                    // The using block disposes the response on passes that retry; Detach on return
                    // hands ownership to the caller, who must dispose it.
                    using (var response = Detachable.Attach(await func(token, cancellationToken)))
                    {
                        if (!response.Ref.IsSuccessStatusCode)
                        {
                            // A failed status triggers a connectivity check through the monitor
                            // before the retry decision is made.
                            _networkStatusMonitor.EnsureOnline();
                        }
                        if (!HttpAccessExtension.CanRetry(retryCount, 2) ||
                            response.Ref.StatusCode != Windows.Web.Http.HttpStatusCode.Unauthorized)
                        {
                            return response.Detach();
                        }
                        // Expires the rejected token by its auth string, so the next pass reads
                        // the user's token again and renews it if needed.
                        user.ExpirePersonalToken(token.AuthToken);
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation and sign-out propagate unchanged, with no connectivity check
                    // and no retry.
                    throw;
                }
                catch (SignedOutException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    _networkStatusMonitor.EnsureOnline();
                    if (!HttpAccessExtension.CanRetry(retryCount, 2) || ex.HResult != HResults.HTTP_E_STATUS_DENIED)
                    {
                        throw;
                    }
                    user.ExpirePersonalToken(token.AuthToken);
                }

                // No delay comes before the first retry. After the first failure, retryCount is 0
                // and becomes 1. After the second failure, the loop waits DelayAsync(0) and the
                // count becomes 2.
                if (retryCount > 0)
                {
                    await ExponentialBackoff.DelayAsync(retryCount - 1, cancellationToken);
                }
                retryCount++;
                Log.InfoFormat(Log.Current(), "Retry {0}", retryCount);
            }
        }

        /// <summary>
        /// The delegate can run many times across both retry layers, so it should derive its whole
        /// request from the token passed in.
        /// </summary>
        public async Task<HttpResponseMessage> RunPersonalUserFunctionAsync(
            Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> func,
            ISignedInUserCore user,
            CancellationToken cancellationToken)
        {
            return await HttpAccessExtension.RunWithAutoRetryAsync(
                _networkStatusMonitor,
                func: () => RunWithAutoRenewalPersonalTokenAsync(func, user, cancellationToken),
                cancellationToken: cancellationToken);
        }

        /// <summary>
        /// Same layering as the personal runner, but token handling is done by the generic-token
        /// renewal runner.
        /// </summary>
        public async Task<HttpResponseMessage> RunSchoolUserFunctionAsync(
            Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> func,
            ISignedInUserCore user,
            CancellationToken cancellationToken)
        {
            return await HttpAccessExtension.RunWithAutoRetryAsync(
                _networkStatusMonitor,
                func: () => RunWithAutoRenewalGenericTokenAsync(func, user, cancellationToken),
                cancellationToken: cancellationToken);
        }

        /// <summary>
        /// Same layering again; any difference in behaviour lies in the unsafe generic-token runner
        /// it delegates to.
        /// </summary>
        public async Task<HttpResponseMessage> RunUnsafeSchoolUserFunctionAsync(
            Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> func,
            ISignedInUserCore user,
            CancellationToken cancellationToken)
        {
            return await HttpAccessExtension.RunWithAutoRetryAsync(
                _networkStatusMonitor,
                func: () => UnsafeRunWithAutoRenewalGenericTokenAsync(func, user, cancellationToken),
                cancellationToken: cancellationToken);
        }

        public async Task<List<RemoteUser>> GetTemporaryTeachersInCourseAsync(
            long courseId,
            ISignedInUserCore user,
            CancellationToken cancellationToken)
        {
            using (var response = await RunPersonalUserFunctionAsync(
                async (userToken, cancelToken) =>
                {
                    // {0} is the auth token and {1} the course id; for example, course 42 gives
                    // /api/courses/42/temporary_teachers?auth_token=<token>.
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                        userToken.ServerInformation,
                        "/api/courses/{1}/temporary_teachers?auth_token={0}",
                        userToken.AuthToken, courseId);
                    return await HttpAccessExtension.HookGetAsync(_httpClient, uri, cancelToken);
                },
                user,
                cancellationToken))
            {
                // A non-success status stops here, before any body is read or parsed.
                EnsureSuccessStatusCode(response);
                string json = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(json);

                // The body must be a top-level JSON array; an empty array yields an empty list,
                // and GetObject throws if an element is not an object.
                JsonArray array = JsonArray.Parse(json);
                var teachers = new List<RemoteUser>();
                foreach (IJsonValue value in array)
                {
                    JsonObject item = value.GetObject();
                    long id = JsonExtension.SafeGetNamedInt64(item, "id", 0L);
                    // A missing id defaults to 0 and is skipped, as is the signed-in user's own
                    // entry.
                    if (id == 0L || id == user.PersonalUser.Id)
                    {
                        continue;
                    }

                    string userName = JsonExtension.SafeGetNamedString(item, "username", null);
                    string firstName = JsonExtension.SafeGetNamedString(item, "first_name", null);
                    string lastName = JsonExtension.SafeGetNamedString(item, "last_name", null);
                    string lang = JsonExtension.SafeGetNamedString(item, "lang", null);
                    // The payload carries only a username, so each sign-in id borrows the
                    // signed-in user's domain, and every entry gets Role.Teacher.
                    teachers.Add(new RemoteUser(
                        new SignInId(userName, user.PersonalUser.SignInId.Domain),
                        id, firstName, lastName, lang, Role.Teacher));
                }
                return teachers;
            }
        }
    }
}
