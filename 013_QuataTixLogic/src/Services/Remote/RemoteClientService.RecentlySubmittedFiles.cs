/*
 * Fetches, on behalf of a signed-in user, lists of recently submitted files for one submission or
 * for a whole course, and the details of a single submission. Each public method passes a
 * request-building lambda to RunPersonalUserFunctionAsync, which calls it with the user's token
 * and a cancellation token. The JSON response is then turned into model objects, either by a
 * static parser or inline. The two Try methods return null on a non-success status or an
 * unexpected error but let cancellation and sign-out propagate. GetSubmissionDetailsAsync has no
 * catch blocks, so its failures reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using Windows.Data.Json;
using Windows.Storage.Streams;
using Windows.Web.Http;
using Windows.Web.Http.Filters;
using Windows.Web.Http.Headers;
using Windows.Networking.Connectivity;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Exceptions;

namespace QuataTix.Logic.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
         /// <summary>
         /// In the URI template, {0} is the auth token, {1} the course id, {2} the submission
         /// number and {3} the since time formatted by DateTimeToQueryString. Failure returns null
         /// rather than an empty list, so callers can tell a failed fetch from having no recent
         /// files.
         /// </summary>
         public async Task<List<RecentSubmittedDocument>> TryGetRecentlySubmittedFilesAsync(long courseId, long submissionNumber, ISignedInUserCore user, CancellationToken cancellationToken, DateTimeOffset since)
        {
            try
            {
                // Parsing reads the response content, so it has to finish inside this using block,
                // before the response is disposed.
                using (var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
                    await _httpClient.HookGetAsync(ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
                                                                                "/api/courses/{1}/submissions/{2}/recent_files?auth_token={0}&since={3}",
                                                                                userToken.AuthToken,
                                                                                courseId, submissionNumber,
                                                                                DateTimeToQueryString(since)), cancelToken),
                                    user, cancellationToken))
                {
                    // A non-success status yields null without throwing or logging.
                    if (!IsSuccessStatusCode(response)) return null;
                    return await PerseRecentlySubmittedFilesAsync(response, courseId, submissionNumber, cancellationToken);
                }
            }
            catch (OperationCanceledException)
            {
                // These specific catches must come before catch (Exception). Otherwise
                // cancellation would be logged and turned into a null result.
                throw;
            }
            catch (SignedOutException)
            {
                // Sign-out is rethrown so the caller can react to it instead of seeing an ordinary
                // failed fetch.
                throw; 
            }
            catch (Exception e)
            {
                // Any other error, such as a body that JsonArray.Parse cannot read as an array, is
                // logged as a warning and reported as null.
                Log.Warn(e);
                return null;
            }
        }

        /// <summary>
        /// Maps each array element to a RecentSubmittedDocument, keeping the array's order. For
        /// example, [{"id":5,"author_id":9}] with course 1 and submission 2 yields one document
        /// built from (1, 2, 5, 9). Parse errors are not caught here and reach the caller's catch.
        /// </summary>
        static async Task<List<RecentSubmittedDocument>> PerseRecentlySubmittedFilesAsync(HttpResponseMessage response, long courseId, long submissionNumber, CancellationToken cancellationToken)
        {
            var stringResponse = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
            // The raw body is logged at debug level before parsing.
            Log.Debug(stringResponse);

            return JsonArray.Parse(stringResponse).Select(entry =>
            {
                var jsonObject = entry.SafeGetObject();
                var id = jsonObject.SafeGetNamedInt64("id");
                var authorId = jsonObject.SafeGetNamedInt64("author_id");
                return new RecentSubmittedDocument(courseId, submissionNumber, id, authorId);
            }).ToList();
        }

        /// <summary>
        /// This is the course-wide variant. In its template, {0} is the token, {1} the course id
        /// and {2} the since time. Error handling matches the per-submission method.
        /// </summary>
        public async Task<List<RecentSubmittedDocument>> TryGetAllRecentlySubmittedFilesAsync(long courseId, ISignedInUserCore user, CancellationToken cancellationToken, DateTimeOffset since)
        {
            try
            {
                using (var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
                    await _httpClient.HookGetAsync(ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
                                                                                "/api/courses/{1}/all_recent_files?auth_token={0}&since={2}",
                                                                                userToken.AuthToken,
                                                                                courseId,
                                                                                DateTimeToQueryString(since)), cancelToken),
                                    user, cancellationToken))
                {
                    if (!IsSuccessStatusCode(response)) return null;
                    return await PerseAllRecentlySubmittedFilesAsync(response, courseId, cancellationToken);
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (SignedOutException)
            {
                throw; 
            }
            catch (Exception e)
            {
                Log.Warn(e);
                return null;
            }
        }

        /// <summary>
        /// Unlike the per-submission parser, each entry's submission number comes from its own
        /// submission_number field. This lets a single response span several submissions of the
        /// course.
        /// </summary>
        static async Task<List<RecentSubmittedDocument>> PerseAllRecentlySubmittedFilesAsync(HttpResponseMessage response, long courseId, CancellationToken cancellationToken)
        {
            var stringResponse = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
            Log.Debug(stringResponse);

            return JsonArray.Parse(stringResponse).Select(entry =>
            {
                var jsonObject = entry.SafeGetObject();
                var id = jsonObject.SafeGetNamedInt64("id");
                var authorId = jsonObject.SafeGetNamedInt64("author_id");
                var submissionNumber = jsonObject.SafeGetNamedInt64("submission_number");
                return new RecentSubmittedDocument(courseId, submissionNumber, id, authorId);
            }).ToList();
        }

        /// <summary>
        /// The query asks for with_teacher=true. No exceptions are caught here, so parse and
        /// network errors reach the caller.
        /// </summary>
        public async Task<RemoteSubmissionDetails> GetSubmissionDetailsAsync(long courseId, long submissionNumber, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            using (var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
                    await _httpClient.HookGetAsync(ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
                        "/api/courses/{1}/submissions/{2}/detail?auth_token={0}&with_teacher=true",
                            userToken.AuthToken,
                            courseId, submissionNumber), cancelToken),
                    user, cancellationToken))
            {
                // The status is checked before the body is read, so the detail JSON is only parsed
                // from a response that passes EnsureSuccessStatusCode.
                EnsureSuccessStatusCode(response);
                var stringResponse = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(stringResponse);
                var responseJson = JsonObject.Parse(stringResponse);
                // A missing message defaults to an empty string rather than null.
                var message = responseJson.SafeGetNamedString("message", string.Empty);
                var hideAuthor = responseJson.SafeGetNamedBoolean("hide_author");
                // A missing or unreadable reveal_answer falls back to RevealAnswer.DoNotReveal.
                var revealAnswer = SafeGetNamedNullableRevealAnswer(responseJson, "reveal_answer") ?? RevealAnswer.DoNotReveal;
                // Because of the null-conditional chain, a missing submissions array leaves
                // submittedFiles null, which is handled below. Elements that are not objects
                // become null and are removed by the Where filter.
                var submittedFiles = responseJson.SafeGetNamedArray("submissions")?.Select(it => 
                {
                    var item = it.SafeGetObject();
                    if (item == null) return null;
                    var id = item.SafeGetNamedInt64("id");
                    var extension = item.SafeGetNamedFileExtension("extension");
                    var pageCount = item.SafeGetNamedInt32("page_count");
                    var authorId = item.SafeGetNamedInt64("author_id");
                    var timestamp = item.SafeGetNamedNullableDateTimeOffset("timestamp");
                    var documentUrlString = item.SafeGetNamedString("document_url");
                    // Both thumbnail objects are optional. When one is absent, its
                    // DocumentThumbnailUrls is null instead of holding empty URLs.
                    var documentThumbnailObject = item.SafeGetNamedObject("document_thumbnail");
                    var documentThumbnail = documentThumbnailObject != null ? new DocumentThumbnailUrls(
                        documentThumbnailObject.SafeGetNamedInt64("generation"),
                        documentThumbnailObject.SafeGetNamedString("small"), 
                        documentThumbnailObject.SafeGetNamedString("medium")
                    ) : null;
                    var annotationThumbnailObject = item.SafeGetNamedObject("annotation_thumbnail");
                    var annotationThumbnail = annotationThumbnailObject != null ? new DocumentThumbnailUrls(
                        annotationThumbnailObject.SafeGetNamedInt64("generation"),
                        annotationThumbnailObject.SafeGetNamedString("small"), 
                        annotationThumbnailObject.SafeGetNamedString("medium")
                    ) : null;
                    return new RemoteSubmittedDocument(id, extension, pageCount, authorId, timestamp, documentUrlString, documentThumbnail, annotationThumbnail);
                })
                    ?.Where(it => it != null)
                    ?.ToList();

                // The details therefore always carry a non-null list, which is empty when the
                // response had no submissions array.
                if (submittedFiles == null) submittedFiles = new List<RemoteSubmittedDocument>();

                return new RemoteSubmissionDetails(message, hideAuthor, revealAnswer, submittedFiles);
            }
        }
    }
}
