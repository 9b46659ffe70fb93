/*
 * Fetches lists of recently submitted files for a course, and deletes a submission, through the
 * signed-in server API. Each call builds its request URI inside a delegate passed to
 * RunPersonalUserFunctionAsync along with the user, so the auth token and server information come
 * from the token that helper supplies rather than from the caller. The two fetch methods hit the
 * same recent_files endpoint and differ only in which parser reads the response. They turn most
 * failures into null, while the delete lets errors propagate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Popups;
using Windows.Web.Http;
using HttpMethod = System.Net.Http.HttpMethod;
using HttpStatusCode = Windows.Web.Http.HttpStatusCode;
using HttpResponseMessage = Windows.Web.Http.HttpResponseMessage;
using HttpRequestMessage = Windows.Web.Http.HttpRequestMessage;
using Windows.UI.Xaml.Controls;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Exceptions;
using QuataTix.Models.Remote;

namespace QuataTix.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// Returns null when the status check fails or when any exception other than cancellation
        /// or sign-out occurs; the submission number is not sent to the server and is passed only
        /// to the parser.
        /// </summary>
        public async Task<List<RecentSubmittedDocument>> TryGetRecentlySubmittedFilesAsync(ISignedInUserCore user, long courseId, 
            long submissionNumber, DateTimeOffset since, CancellationToken cancellationToken)
        {
            try
            {
                var responseMessage = await RunPersonalUserFunctionAsync((userToken, cancelToken) =>
                    {
                        // Placeholder {0} takes the auth token, {1} the course id and {2} the
                        // since timestamp as converted by DateTimeToQueryString, matching the
                        // order of the arguments after the template.
                        var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                            userToken.ServerInformation, "/api/courses/{1}/submissions/recent_files?auth_token={0}&since={2}",
                            userToken.AuthToken, courseId, DateTimeToQueryString(since));
                        return _httpClient.HookGetAsync(uri, cancelToken);
                    }, user, cancellationToken);
                // Disposing the response here releases it on every path, including when parsing
                // throws.
                using (var response = responseMessage)
                {
                    if (!IsSuccessStatusCode(response))
                    {
                        return null;
                    }
                    return await PerseRecentlySubmittedFilesAsync(
                        response, courseId, submissionNumber, cancellationToken);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation and sign-out are rethrown so callers can stop or react to the lost
                // session instead of getting a null that looks like a server failure.
                throw;
            }
            catch (SignedOutException)
            {
                throw;
            }
            catch (Exception e)
            {
                // Any other error is logged as a warning and reported as null, the same result as
                // a non-success status.
                Log.Warn(e);
                return null;
            }
        }

        /// <summary>
        /// Sends the same request as TryGetRecentlySubmittedFilesAsync, but the whole response is
        /// parsed without a submission number; null signals failure, not an empty result.
        /// </summary>
        public async Task<List<RecentSubmittedDocument>> TryGetAllRecentlySubmittedFilesAsync(
            ISignedInUserCore user, long courseId, DateTimeOffset since, 
            CancellationToken cancellationToken)
        {
            try
            {
                var responseMessage = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
                    {
                        var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                            userToken.ServerInformation, "/api/courses/{1}/submissions/recent_files?auth_token={0}&since={2}",
                            userToken.AuthToken, courseId, DateTimeToQueryString(since));
                        return await _httpClient.HookGetAsync(uri, cancelToken);
                    }, user, cancellationToken);
                using (var response = responseMessage)
                {
                    if (!IsSuccessStatusCode(response))
                    {
                        return null;
                    }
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

        public async Task DeleteSubmissionAsync(ISignedInUserCore user, long courseId, long submissionNumber, 
            CancellationToken cancellationToken)
        {
            // Sends a DELETE to the submission's URI, with the auth token as {0}, the course id as
            // {1} and the submission number as {2}.
            var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
                {
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                        userToken.ServerInformation, "/api/courses/{1}/submissions/{2}?auth_token={0}",
                        userToken.AuthToken, courseId, submissionNumber);
                    return await _httpClient.HookDeleteAsync(uri, cancelToken);
                }, user, cancellationToken);
            using (response)
            {
                // Unlike the fetch methods, this method has no catch, so a failed status check or
                // request error reaches the caller.
                EnsureSuccessStatusCode(response);
            }
        }
    }
}
