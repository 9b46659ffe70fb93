/*
 * Reads note headers and note versions from the remote server for a signed-in user. Each public
 * call hands a request builder to RunPersonalUserFunctionAsync, which supplies the user's
 * SignedInToken and returns the HTTP response, disposed after use. Plain variants throw on a
 * non-success status. Try variants return null instead, except for cancellation and sign-out,
 * which still propagate. Header lists come from the response body, while a note version comes from
 * the headers of a HEAD response.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Web.Http;
using Windows.Web.Http.Headers;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// Returns null on a non-success status, or when any failure other than cancellation or
        /// sign-out is caught.
        /// </summary>
        public async Task<List<RemoteNoteHeader>> TryListNoteHeadersAsync(long courseId, ISignedInUserCore user,
            CancellationToken cancellationToken)
        {
            try
            {
                using (
                    var response =
                        await
                            RunPersonalUserFunctionAsync(
                                (token, cancelToken) => UncheckListNoteHeadersAsync(token, courseId, cancelToken),
                                user, cancellationToken))
                {
                    if (!IsSuccessStatusCode(response)) return null;
                    return await PerseNoteHeadersAsync(response, cancellationToken);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown rather than turned into a null result.
                throw;
            }
            catch (SignedOutException)
            {
                // Sign-out is rethrown so the caller sees it instead of a null that looks like "no
                // data".
                throw;
            }
            catch (Exception ex)
            {
                // Every other failure, parsing errors included, is logged as a warning and
                // reported as null.
                Log.Warn(ex);
                return null;
            }
        }

        private async Task<HttpResponseMessage> UncheckListFreeNoteHeadersAsync(SignedInToken token,
            CancellationToken cancellationToken)
        {
            // The template's {0} takes the auth token; the endpoint lists free notes, so there is
            // no course or note id.
            var requestUri = ServerApiUriBuilder
                .GetSignedInServerApiUri(token.ServerInformation, "/api/notes/free?auth_token={0}",
                    token.AuthToken);
            return await _httpClient.HookGetAsync(requestUri, cancellationToken);
        }

        public async Task<List<RemoteNoteHeader>> ListFreeNoteHeadersAsync(ISignedInUserCore user,
            CancellationToken cancellationToken)
        {
            using (
                var response =
                    await RunPersonalUserFunctionAsync(UncheckListFreeNoteHeadersAsync,
                        user, cancellationToken))
            {
                // Unlike TryListFreeNoteHeadersAsync, a non-success status throws here and nothing
                // is caught.
                EnsureSuccessStatusCode(response);
                return await PerseNoteHeadersAsync(response, cancellationToken);
            }
        }

        public async Task<List<RemoteNoteHeader>> TryListFreeNoteHeadersAsync(ISignedInUserCore user,
            CancellationToken cancellationToken)
        {
            try
            {
                using (
                    var response =
                        await RunPersonalUserFunctionAsync(
                            UncheckListFreeNoteHeadersAsync, user, cancellationToken))
                {
                    if (!IsSuccessStatusCode(response)) return null;
                    return await PerseNoteHeadersAsync(response, cancellationToken);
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
            catch (Exception ex)
            {
                // Logs the failure and reports no result, as the per-course variant does.
                Log.Warn(ex);
                return null;
            }
        }

        /// <summary>
        /// Issues a HEAD request, so only headers come back; {1} takes the note id and {0} the
        /// token, so note 42 maps to /api/notes/42?auth_token=... .
        /// </summary>
        public async Task<HttpResponseMessage> UncheckGetNoteVersionAsync(SignedInToken userToken, long noteId,
            CancellationToken cancelToken)
        {
            var requestUri = ServerApiUriBuilder
                .GetSignedInServerApiUri(userToken.ServerInformation, "/api/notes/{1}?auth_token={0}",
                    userToken.AuthToken, noteId);
            return await _httpClient.HookHeadAsync(requestUri, cancelToken);
        }

        public async Task<long> GetNoteVersionAsync(long noteId, ISignedInUserCore user,
            CancellationToken cancellationToken)
        {
            using (
                var response =
                    await
                        RunPersonalUserFunctionAsync((userToken, cancelToken) => UncheckGetNoteVersionAsync(userToken, noteId, cancelToken),
                            user, cancellationToken))
            {
                // A non-success status throws before the version header is read.
                EnsureSuccessStatusCode(response);
                long version;
                // A success response that has no readable version header counts as a protocol
                // error, not a missing note.
                if (!response.Headers.TryGetNoteVersion(out version)) throw new UnexpectedException();
                return version;
            }
        }

        public async Task<long?> TryGetNoteVersionAsync(long noteId, ISignedInUserCore user,
            CancellationToken cancellationToken)
        {
            try
            {
                using (
                    var response =
                        await
                            RunPersonalUserFunctionAsync(
                                (userToken, cancelToken) => UncheckGetNoteVersionAsync(userToken, noteId, cancelToken), user, cancellationToken))
                {
                    if (!IsSuccessStatusCode(response)) return null;
                    long version;
                    // A missing or unreadable version header gives null, the same result as a
                    // failed request.
                    return response.Headers.TryGetNoteVersion(out version) ? version : (long?)null;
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
            catch (Exception ex)
            {
                // Any other failure is logged and reported as an unknown version (null).
                Log.Warn(ex);
                return null;
            }
        }
    }
}
