using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Exceptions;
using QuataTix.Models.Remote;
using Windows.Web.Http;

namespace QuataTix.Services.Remote
{
    /// <summary>
    /// Remote client service.
    /// </summary>
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// Tries to list note headers of the course asynchronously.
        /// </summary>
        /// <param name="user">The signed-in user.</param>
        /// <param name="courseId">The course Id.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The note headers.
        /// Or null if the request failed.</returns>
        public async Task<List<RemoteNoteHeader>> TryListNoteHeadersAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
        {
            try
            {
                // The request runs through the personal-user wrapper, which supplies the signed-in
                // token; courseId is captured by the lambda because the wrapper passes only the
                // token and cancellation token.
                using (var response = await this.RunPersonalUserFunctionAsync((token, cancelToken) => this.UncheckListNoteHeadersAsync(token, courseId, cancelToken), user, cancellationToken))
                {
                    // A non-success status gives null without logging, unlike thrown errors.
                    if (!this.IsSuccessStatusCode(response))
                        return null;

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
                // Any other failure, including network and parse errors, is logged and gives null,
                // so callers must treat null as "request failed", not as an empty list.
                Log.Warn(ex);
                return null;
            }
        }

        /// <summary>
        /// tries to lists informations of all free notes asyncronously.
        /// </summary>
        /// <param name="user">The signed-in user.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The note infomations.</returns>
        public async Task<List<RemoteNoteHeader>> TryListFreeNoteHeadersAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            try
            {
                using (var response = await this.RunPersonalUserFunctionAsync(this.UncheckListFreeNoteHeadersAsync, user, cancellationToken))
                {
                    if (!this.IsSuccessStatusCode(response))
                        return null;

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
                Log.Warn(ex);
                return null;
            }
        }

        /// <summary>
        /// Tries to get note version asynchronously.
        /// </summary>
        /// <param name="user">The signed-in user.</param>
        /// <param name="noteId">The note Id.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The note version.</returns>
        public async Task<long?> TryGetNoteVersionAsync(ISignedInUserCore user, long noteId, CancellationToken cancellationToken)
        {
            try
            {
                using (var response = await this.RunPersonalUserFunctionAsync((userToken, cancelToken) => this.UncheckGetNoteVersionAsync(userToken, noteId, cancelToken), user, cancellationToken))
                {
                    // A non-success status gives null, the same as a missing version header, so
                    // callers cannot tell the two apart.
                    if (!this.IsSuccessStatusCode(response))
                        return null;

                    long version;
                    // A successful response without a readable version header is treated like a
                    // failed request and gives null rather than throwing.
                    if (!RemoteNoteApiExtension.TryGetNoteVersion(response.Headers, out version))
                        return null;

                    return version;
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
                Log.Warn(ex);
                return null;
            }
        }


        /// <summary>
        /// Gets note version asynchronously.
        /// </summary>
        /// <param name="token">The user token.</param>
        /// <param name="noteId">The note Id.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The response.</returns>
        private async Task<HttpResponseMessage> UncheckGetNoteVersionAsync(SignedInToken token, long noteId, CancellationToken cancellationToken)
        {
            // The note id fills {1} and the auth token {0}; a HEAD request is used, so only the
            // headers are read, which is where the version is carried.
            var uri = ServerApiUriBuilder.GetSignedInServerApiUri(token.ServerInformation, "/api/notes/{1}?auth_token={0}", token.AuthToken, noteId);
            return await this._httpClient.HookHeadAsync(uri, cancellationToken);
        }
    }
}
