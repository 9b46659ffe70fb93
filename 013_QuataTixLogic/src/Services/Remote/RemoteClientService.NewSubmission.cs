/*
 * Creates and edits course submissions on the server. Each call goes through
 * RunPersonalUserFunctionAsync, which hands the user's token and a cancellation token to a lambda
 * that builds and sends the request. The two create methods post JSON to different paths, check
 * the status, and pair the local time with the response Date header in a ServerClock. They then
 * read submission_number from the body. The edit method sends a multipart PATCH, checks the status
 * and only logs the body. Each response is disposed by its using block.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Common;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Properties;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Storage.Streams;
using Windows.UI.Notifications;
using Windows.Web.Http;
using Windows.Web.Http.Filters;
using Windows.Web.Http.Headers;

namespace QuataTix.Logic.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// Posts to /api/courses/{courseId}/submissions with the message and the expiry as a
        /// query-string date, plus fixed hide_author false and reveal_answer 0. The returned result
        /// repeats those fixed values (false, RevealAnswer.No) instead of reading them back from
        /// the server.
        /// </summary>
        async Task<NewSubmissionResult> IRemoteClientService.StartNewSubmissionAsync(
            long courseId, string message, DateTimeOffset expiry, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            using(var response = await RunPersonalUserFunctionAsync(
                async (userToken, cancelToken) =>
                    await this._httpClient.HookPostAsync(
                        ServerApiUriBuilder.GetSignedInServerApiUri(
                            userToken.ServerInformation, "/api/courses/{0}/submissions", courseId),
                            new HttpJsonContent(
                                new JsonObject
                                {
                                    { "auth_token", JsonExtension.SafeCreateStringValue(userToken.AuthToken) },
                                    { "submission_message", JsonExtension.SafeCreateStringValue(message) },
                                    { "expiry", JsonExtension.SafeCreateStringValue(DateTimeToQueryString(expiry)) },
                                    { "hide_author", JsonValue.CreateBooleanValue(false) },
                                    { "reveal_answer", JsonValue.CreateNumberValue(0) },
                                }),
                        cancelToken),
                user,
                cancellationToken))
            {

                // The status is checked before the body is read, so a failed response is never
                // parsed for a submission number.
                this.EnsureSuccessStatusCode(response);

                // Now is taken as soon as the response arrives, next to the server's Date header,
                // so both readings describe roughly the same moment.
                var serverClock = new ServerClock(DateTimeOffset.Now, response.Headers.Date);

                var result = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(result);

                // A body such as {"submission_number": 42} yields 42. If the key is absent, 0 is
                // passed as the default.
                var submissionNumber = JsonObject.Parse(result).SafeGetNamedInt64("submission_number", 0);

                return new NewSubmissionResult(serverClock, submissionNumber, message, expiry, false, RevealAnswer.No);
            }
        }

        /// <summary>
        /// Older endpoint: the path ends in /new, and only the token and message are sent, with no
        /// expiry or visibility flags.
        /// </summary>
        async Task<NewSubmissionResult> IRemoteClientService.LegacyStartNewSubmissionAsync(
            long courseId, string message, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            using(var response = await RunPersonalUserFunctionAsync(
                async (userToken, cancelToken) =>
                    await this._httpClient.HookPostAsync(
                        ServerApiUriBuilder.GetSignedInServerApiUri(
                            userToken.ServerInformation, "/api/courses/{0}/submissions/new", courseId),
                            new HttpJsonContent(
                                new JsonObject
                                {
                                    { "auth_token", JsonExtension.SafeCreateStringValue(userToken.AuthToken) },
                                    { "submission_message", JsonExtension.SafeCreateStringValue(message) },
                                }),
                        cancelToken),
                user,
                cancellationToken))
            {

                this.EnsureSuccessStatusCode(response);

                var serverClock = new ServerClock(DateTimeOffset.Now, response.Headers.Date);

                var result = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(result);

                var submissionNumber = JsonObject.Parse(result).SafeGetNamedInt64("submission_number", 0);

                // Expiry is null here because this request never sends one.
                return new NewSubmissionResult(serverClock, submissionNumber, message, null, false, RevealAnswer.No);
            }
        }

        /// <summary>
        /// Sends a PATCH to /api/courses/{courseId}/submissions/{submissionNumber} as multipart
        /// form data rather than JSON, with the token and new message as named parts.
        /// </summary>
        async Task IRemoteClientService.UpdateSubmissionMessageAsync(long courseId, long submissionNumber, string message, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            using(var response = await RunPersonalUserFunctionAsync(
                async (userToken, cancelToken) =>
                    await this._httpClient.HookPatchAsync(
                        ServerApiUriBuilder.GetSignedInServerApiUri(
                            userToken.ServerInformation, "/api/courses/{0}/submissions/{1}", courseId, submissionNumber),
                            new HttpMultipartFormDataContent()
                                {{
                                    new HttpStringContent(userToken.AuthToken), "auth_token"
                                }, {
                                    new HttpStringContent(message), "submission_message"
                                }
                            },
                        cancelToken),
                user,
                cancellationToken))
            {

                this.EnsureSuccessStatusCode(response);

                // The body is read only to log it. Nothing from it is returned, so callers learn
                // of success only by the absence of an error from the status check.
                var result = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(result);
            }
        }
    }
}
