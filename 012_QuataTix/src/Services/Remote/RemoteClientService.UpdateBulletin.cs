/*
 * Calls the server's submission endpoints for a signed-in user: changing a submission's message,
 * reopening a submission and listing the documents attached to one. Each public method passes a
 * request-building lambda to RunPersonalUserFunctionAsync, which hands that lambda the user's
 * token object and a cancellation token. The response is then checked with EnsureSuccessStatusCode
 * inside a using block, so it is disposed whether the check passes or throws. Response bodies are
 * read as text and logged at debug level. Listing turns the JSON array reply into
 * RemoteSubmittedDocument objects through PerseSubmitsAsync.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Models.Remote;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Web.Http;

namespace QuataTix.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        #region "提出物"

        public async Task UpdateSubmissionMessageAsync(ISignedInUserCore user, long courseId, long submissionNumber, string message, CancellationToken cancellationToken)
        {
            using (var response = await this.RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
                {
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{0}/submissions/{1}", courseId, submissionNumber);
                    var content = new HttpMultipartFormDataContent();
                    // The auth token travels as a multipart form field next to the message rather
                    // than in the query string.
                    content.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
                    content.Add(new HttpStringContent(message), "submission_message");
                    return await this._httpClient.HookPatchAsync(uri, content, cancelToken);
                }, user, cancellationToken))
            {
                this.EnsureSuccessStatusCode(response);
                // The body is read only to log it; the method returns nothing from the reply.
                var jsonString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(jsonString);
            }
        }

        /// <summary>
        /// Unlike UpdateSubmissionMessageAsync, this takes no submission number, addresses a
        /// course-level path, sends a JSON body and uses POST instead of PATCH.
        /// </summary>
        public async Task LegacyUpdateSubmissionMessageAsync(ISignedInUserCore user, long courseId, string message, CancellationToken cancellationToken)
        {
            using (var response = await this.RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
                {
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{0}/update_submission_message", courseId);
                    var parameters = new JsonObject()
                    {
                        { "auth_token", userToken.AuthToken.SafeCreateStringValue() },
                        { "submission_message", message.SafeCreateStringValue() },
                    };
                    var content = new MutableHttpJsonContent(parameters);
                    return await this._httpClient.HookPostAsync(uri, content, cancelToken);
                }, user, cancellationToken))
            {
                // The reply body is never read here; only the status code decides success.
                this.EnsureSuccessStatusCode(response);
            }
        }

        public async Task<long> LegacyReOpenSubmissionAsync(ISignedInUserCore user, long courseId, long submissionNumber, CancellationToken cancellationToken)
        {
            using (var response = await this.RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
                {
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{0}/submissions/{1}/reopen", courseId, submissionNumber);
                    var content = new HttpMultipartFormDataContent();
                    content.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
                    return await this._httpClient.HookPostAsync(uri, content, cancelToken);
                }, user, cancellationToken))
            {
                this.EnsureSuccessStatusCode(response);
                var jsonString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(jsonString);
                var json = JsonObject.Parse(jsonString);
                // The reopened submission's number is taken from the reply, with 0 given as the
                // default to SafeGetNamedInt64.
                return json.SafeGetNamedInt64("submission_number", 0);
            }
        }

        /// <summary>
        /// Expects the body to be a JSON array and makes one document per element, keeping array
        /// order. Numeric fields get 0 as their default and the timestamp may come back null. The
        /// last four constructor arguments are always null here.
        /// </summary>
        private async Task<List<RemoteSubmittedDocument>> PerseSubmitsAsync(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            var jsonString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
            Log.Debug(jsonString);
            var results = JsonArray.Parse(jsonString)
                .Select(entry =>
                {
                    var json = entry.SafeGetObject(null);

                    var id = json.SafeGetNamedInt64("id", 0);
                    var extension = json.SafeGetNamedFileExtension("extension");
                    var pageCount = json.SafeGetNamedInt32("page_count", 0);
                    var authorId = json.SafeGetNamedInt64("author_id", 0);
                    var submitted = json.SafeGetNamedNullableDateTimeOffset("timestamp");
                    return new RemoteSubmittedDocument(id, extension, pageCount, authorId, submitted, null, null, null, null);

                })
                .ToList();

            return results;
        }

        public async Task<List<RemoteSubmittedDocument>> ListSubmitDocumentsAsync(ISignedInUserCore user, long courseId, long submittionNumber, CancellationToken cancellationToken)
        {
            using (var response = await this.RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
                {
                    // The version check picks the query: ApiVersion 10 or higher adds
                    // with_teacher=true, while 9 or lower leaves it out. In the format, {0} is the
                    // auth token, {1} the course and {2} the submission number, matching the order
                    // of the arguments passed next.
                    var format = userToken.ApiVersion > 9 ? "/api/courses/{1}/submissions/{2}?auth_token={0}&with_teacher=true" : "/api/courses/{1}/submissions/{2}?auth_token={0}";
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, format, userToken.AuthToken, courseId, submittionNumber);
                    return await this._httpClient.HookGetAsync(uri, cancelToken);
                }, user, cancellationToken))
            {
                this.EnsureSuccessStatusCode(response);
                // The status is checked before parsing, so an error reply never reaches the JSON
                // array parser.
                return await PerseSubmitsAsync(response, cancellationToken);
            }
        }

        #endregion
    }
}
