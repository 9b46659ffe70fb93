/*
 * Downloads an asset, a document, or a numbered thumbnail of either into a caller-supplied storage
 * file, and asks the server for a document thumbnail's generation number. Each call hands a lambda
 * to RunPersonalUserFunctionAsync, which supplies the signed-in user's token and a cancellation
 * token. The lambda builds the request URI and runs the HTTP call. The four download methods then
 * share the same ending: the download code decides between returning the file response and
 * throwing. The generation query sends a HEAD request instead of downloading, and returns 0 when
 * no generation is available.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Models.Auth;
using QuataTix.Logic.Models.Remote;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Web.Http;

namespace QuataTix.Logic.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// Format argument {0} is the user's auth token and {1} is the asset id, so the id goes
        /// into the path and the token into the query string.
        /// </summary>
        public async Task<IResponseInformation> DownloadAssetAsync(
            Guid assetId, IStorageFile storageFile, ISignedInUserCore user, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
                    "/api/assets/{1}?auth_token={0}", userToken.AuthToken, assetId);
                // ensureIsPrivate is true for all four downloads, and progress is passed straight
                // through so the caller receives transfer amounts during the download.
                return await _httpClient.HookClientDownloadAsync(uri: uri, getStorage: storageFile, ensureIsPrivate: true, cancelToken: cancelToken, progress: progress);
            }, user, cancellationToken);
            // The using block disposes the detached holder on every exit, including both throws;
            // only the Ok branch detaches the stream again to hand it to the returned information
            // object.
            using (var stream = response.Detach())
            {
                // Processing is a distinct outcome: the server has not finished preparing the
                // content, so the caller gets DownloadWaitingForReadiedException instead of a
                // file. Any other code becomes UnexpectedException.
                switch (EnsureSuccessDownloadResponseCode(stream.Ref))
                {
                    case DownloadResponseCode.Ok:
                        return new HttpClinetResponseInformation(stream.Detach());
                    case DownloadResponseCode.Processing:
                        throw new DownloadWaitingForReadiedException();
                    default:
                        throw new UnexpectedException();
                }
            }
        }

        /// <summary>
        /// Same flow as DownloadAssetAsync, with the thumbnail index and the URI form of the size
        /// appended as path segments {2} and {3}.
        /// </summary>
        public async Task<IResponseInformation> DownloadAssetThumbnailAsync(
            Guid assetId, uint index, ThumbnailSize thumbnailSize, IStorageFile storageFile, ISignedInUserCore user, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                // For asset 7, index 0, the path becomes /api/assets/7/thumbnail/0/ followed by
                // whatever ThumbnailSizeToUriString returns for the size.
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
                    "/api/assets/{1}/thumbnail/{2}/{3}?auth_token={0}", userToken.AuthToken, assetId, index, ThumbnailSizeToUriString(thumbnailSize));
                return await _httpClient.HookClientDownloadAsync(uri: uri, getStorage: storageFile, ensureIsPrivate: true, cancelToken: cancelToken, progress: progress);
            }, user, cancellationToken);
            using (var stream = response.Detach())
            {
                switch (EnsureSuccessDownloadResponseCode(stream.Ref))
                {
                    case DownloadResponseCode.Ok:
                        return new HttpClinetResponseInformation(stream.Detach());
                    case DownloadResponseCode.Processing:
                        throw new DownloadWaitingForReadiedException();
                    default:
                        throw new UnexpectedException();
                }
            }
        }

        /// <summary>
        /// Documents are addressed by a long id, whereas assets use a Guid; otherwise the request
        /// and the response handling match the asset download.
        /// </summary>
        public async Task<IResponseInformation> DownloadDocumentAsync(
            long documentId, IStorageFile storageFile, ISignedInUserCore user, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
                    "/api/documents/{1}?auth_token={0}", userToken.AuthToken, documentId);
                return await _httpClient.HookClientDownloadAsync(uri: uri, getStorage: storageFile, ensureIsPrivate: true, cancelToken: cancelToken, progress: progress);
            }, user, cancellationToken);
            using (var stream = response.Detach())
            {
                switch (EnsureSuccessDownloadResponseCode(stream.Ref))
                {
                    case DownloadResponseCode.Ok:
                        return new HttpClinetResponseInformation(stream.Detach());
                    case DownloadResponseCode.Processing:
                        throw new DownloadWaitingForReadiedException();
                    default:
                        throw new UnexpectedException();
                }
            }
        }

        /// <summary>
        /// Uses the same thumbnail path as GetDocumentThumbnailGenerationAsync, so both address the
        /// same resource for a given id, index and size.
        /// </summary>
        public async Task<IResponseInformation> DownloadDocumentThumbnailAsync(
            long documentId, uint index, ThumbnailSize thumbnailSize, IStorageFile storageFile, ISignedInUserCore user, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
                    "/api/documents/{1}/thumbnail/{2}/{3}?auth_token={0}", userToken.AuthToken, documentId, index, ThumbnailSizeToUriString(thumbnailSize));
                return await _httpClient.HookClientDownloadAsync(uri: uri, getStorage: storageFile, ensureIsPrivate: true, cancelToken: cancelToken, progress: progress);
            }, user, cancellationToken);
            using (var stream = response.Detach())
            {
                switch (EnsureSuccessDownloadResponseCode(stream.Ref))
                {
                    case DownloadResponseCode.Ok:
                        return new HttpClinetResponseInformation(stream.Detach());
                    case DownloadResponseCode.Processing:
                        throw new DownloadWaitingForReadiedException();
                    default:
                        throw new UnexpectedException();
                }
            }
        }

        /// <summary>
        /// A result of 0 means either that the server lacks document attachment support or that the
        /// generation header is missing; callers cannot tell these cases apart.
        /// </summary>
        public async Task<long> GetDocumentThumbnailGenerationAsync(long documentId, uint index, ThumbnailSize thumbnailSize, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            try
            {
                var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
                {
                    // The capability check runs inside the lambda because the capabilities come
                    // from the user token, which only exists there.
                    var caps = userToken.GetCapabilities();
                    if (!caps.IsDocumentAttachmentSupported)
                    {
                        // Caught by the catch clause below, so an older server yields 0 instead of
                        // a failure.
                        throw new NotSupportedServerVersionApiException();
                    }
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
                        "/api/documents/{1}/thumbnail/{2}/{3}?auth_token={0}", userToken.AuthToken, documentId, index, ThumbnailSizeToUriString(thumbnailSize));
                    // HEAD fetches only headers, so the generation is read without downloading the
                    // thumbnail itself.
                    return await _httpClient.HookHeadAsync(uri: uri, cancelToken: cancelToken);
                }, user, cancellationToken);
                using (var responseMessage = response)
                {
                    // A non-success status is handled here, before any header is read, so 0 is
                    // never returned for an HTTP error.
                    EnsureSuccessStatusCode(responseMessage);
                    long generation;
                    // The generation comes from a response header rather than from a body, which a
                    // HEAD request does not carry.
                    if (!responseMessage.Headers.TryGetDocumentAttachmentGeneration(out generation))
                    {
                        Log.Warn("Generation missing.");
                        return 0;
                    }
                    return generation;
                }
            }
            catch (NotSupportedServerVersionApiException)
            {
                // Only the unsupported-version exception is absorbed; cancellation and other
                // failures still reach the caller.
                return 0;
            }
        }
    }
}
