/*
 * Calls the server's course-submission endpoints for a signed-in user: saving a submission
 * message, reopening a submission and listing a submission's documents. Each public method hands a
 * lambda to RunPersonalUserFunctionAsync, which supplies the user token and a cancellation token;
 * the lambda builds the URI from the token's server information and sends the request through
 * _httpClient. The response is checked with EnsureSuccessStatusCode and disposed by the using
 * block, so any body reading happens inside that block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Storage.Streams;
using Windows.Web.Http;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Services.Remote {

    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable {

        public async Task LegacyUpdateSubmissionMessageAsync(long courseId, string message, ISignedInUserCore user, CancellationToken cancellationToken) {
            using (var response = await this.RunPersonalUserFunctionAsync(async (userToken, cancelToken) => {
                // courseId fills the {0} placeholder of the path.
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{0}/update_submission_message", courseId);
                // The token and message travel in a JSON body here, not as a query parameter.
                var requestContent = new HttpJsonContent(new JsonObject {
                    { "auth_token", userToken.AuthToken.SafeCreateStringValue() },
                    { "submission_message", message.SafeCreateStringValue()}
                });
                return await this._httpClient.HookPostAsync(uri, requestContent, cancelToken);
            }, user, cancellationToken)) {

                this.EnsureSuccessStatusCode(response);
            }
        }

        public async Task<long> LegacyReOpenSubmissionAsync(long courseId, long submissionNumber, ISignedInUserCore user, CancellationToken cancellationToken) {
            using (var response = await this.RunPersonalUserFunctionAsync(async (userToken, cancelToken) => {
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{0}/submissions/{1}/reopen", courseId, submissionNumber);
                var requestContent = new HttpMultipartFormDataContent();
                // This endpoint receives the token as a multipart form field named auth_token
                // instead of JSON.
                requestContent.Add(new HttpStringContent(userToken.AuthToken, UnicodeEncoding.Utf8), "auth_token");
                return await this._httpClient.HookPostAsync(uri, requestContent, cancelToken);
            }, user, cancellationToken)) {

                this.EnsureSuccessStatusCode(response);

                var text = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(text);

                // The response is parsed as a JSON object, and its submission_number is returned,
                // with 0 passed as the fallback value.
                return JsonObject.Parse(text).SafeGetNamedInt64("submission_number", 0);
            }
        }

        public async Task<List<RemoteSubmittedDocument>> ListSubmitDocumentsAsync(long courseId, long submissionNumber, ISignedInUserCore user, CancellationToken cancellationToken) {
            using (var response = await this.RunPersonalUserFunctionAsync(async (userToken, cancelToken) => {
                // The token is {0}, so courseId and submissionNumber fill {1} and {2}; with
                // ApiVersion 10 or higher the query gains with_teacher=true, while version 9 or
                // lower omits it.
                var template = userToken.ApiVersion > 9 ? "/api/courses/{1}/submissions/{2}?auth_token={0}&with_teacher=true" : "/api/courses/{1}/submissions/{2}?auth_token={0}";
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, template, userToken.AuthToken, courseId, submissionNumber);
                return await this._httpClient.HookGetAsync(uri, cancelToken);
            }, user, cancellationToken)) {

                this.EnsureSuccessStatusCode(response);

                return await this.PerseSubmitsAsync(response, cancellationToken);
            }
        }

        /// <summary>
        /// The body must be a JSON array; each element becomes one RemoteSubmittedDocument, and the
        /// last three constructor arguments are always null.
        /// </summary>
        private async Task<List<RemoteSubmittedDocument>> PerseSubmitsAsync(HttpResponseMessage response, CancellationToken cancellationToken) {

            var text = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
            Log.Debug(text);

            return JsonArray.Parse(text).Select(entry => {
                var obj = entry.SafeGetObject(null);
                var docId = obj.SafeGetNamedInt64("id", 0);
                var ext = obj.SafeGetNamedFileExtension("extension");
                var pageCount = obj.SafeGetNamedInt32("page_count", 0);
                var authorId = obj.SafeGetNamedInt64("author_id", 0);
                // The timestamp is read as nullable, so an entry can produce a document without
                // one.
                var timestamp = obj.SafeGetNamedNullableDateTimeOffset("timestamp");
                return new RemoteSubmittedDocument(docId, ext, pageCount, authorId, timestamp, null, null, null);
            }).ToList();
        }
    }
}
