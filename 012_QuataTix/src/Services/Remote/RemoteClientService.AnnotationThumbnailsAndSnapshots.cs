/*
 * Queries and downloads a document's annotation-layer thumbnails and attachment-layer snapshots
 * from the signed-in server. Each method passes a lambda to RunPersonalUserFunctionAsync, which
 * supplies the user's token and server information. The lambda builds the API URI with the auth
 * token as {0} and issues a GET, HEAD or download through the shared _httpClient. Back in the
 * method, a 404 status, a not-found HResult and, in most methods,
 * NotSupportedServerVersionApiException become a neutral result (0, null or false), while
 * cancellation is always rethrown. Downloads turn DownloadResponseCode.Processing into
 * DownloadWaitingForReadiedException.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Exceptions;
using QuataTix.Models.Documents;
using QuataTix.Models.Remote;
using Windows.Storage;
using Windows.Web.Http;

namespace QuataTix.Services.Remote {
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable {
        #region 操作

        #region GetDocumentAnnotationThumbnailGenerationAsync

        /// <summary>
        /// Returns the generation number the server reports for one annotation thumbnail, read from
        /// the response headers. 0 means no thumbnail, an unsupported server, or a response without
        /// the generation header.
        /// </summary>
        public async Task<long> GetDocumentAnnotationThumbnailGenerationAsync(
            ISignedInUserCore user,
            long documentId,
            ThumbnailSize thumbnailSize,
            uint index,
            CancellationToken cancellationToken)
        {
            try {
                using (var response = await this.RunPersonalUserFunctionAsync(
                    async (userToken, cancelToken) => {
                        // {2} carries the whole tail. For example, document 42 and index 3 give
                        // "/api/documents/42/annotation_layers/thumbnail/<size string>/3".
                        var url = ServerApiUriBuilder.GetSignedInServerApiUri(
                            userToken.ServerInformation,
                            "/api/documents/{1}/annotation_layers/{2}?auth_token={0}",
                            userToken.AuthToken,
                            documentId,
                            "thumbnail/" + RemoteClientService.ThumbnailSizeToUriString(thumbnailSize) + "/" + index);
                        return await this._httpClient.GetAsync(url).AsTask(cancelToken);
                    },
                    user,
                    cancellationToken)) {
                    // 404 is checked before EnsureSuccessStatusCode, so a missing thumbnail yields
                    // 0 instead of going through the general status check.
                    if (response.StatusCode == HttpStatusCode.NotFound) {
                        return 0;
                    }
                    this.EnsureSuccessStatusCode(response);

                    long generation;
                    // A successful response without this header is logged and treated like a
                    // missing thumbnail.
                    if (!response.Headers.TryGetDocumentAttachmentGeneration(out generation)) {
                        Log.Warn("Generation missing.");
                        return 0;
                    }
                    return generation;
                }
            }
            catch (NotSupportedServerVersionApiException) {
                return 0;
            }
            catch (OperationCanceledException) {
                // Rethrown on its own so that the general handler below never turns a cancellation
                // into 0.
                throw;
            }
            catch (Exception ex) {
                // A not-found can also arrive as an exception carrying this HResult, and it is
                // mapped to 0 like a 404 status. Every other error propagates.
                if (ex.HResult == HResults.HTTP_E_STATUS_NOT_FOUND) {
                    return 0;
                }
                throw;
            }
        }

        #endregion

        #region TryDownloadDocumentAnnotationThumbnailAsync

        /// <summary>
        /// Downloads one annotation thumbnail into storageFile. Returns the response information on
        /// success, or null when the server reports not found or forbidden. Throws
        /// DownloadWaitingForReadiedException while the server is still processing.
        /// </summary>
        public async Task<IResponseInformation> TryDownloadDocumentAnnotationThumbnailAsync(
            ISignedInUserCore user,
            long documentId,
            ThumbnailSize thumbnailSize,
            uint index,
            IStorageFile storageFile,
            CancellationToken cancellationToken,
            IProgress<AmountOfDataTransferred> progress)
        {
            try {
                // The Detachable wrapper lets the using block dispose the response on every path
                // except Ok. There, Detach hands the response to the returned
                // HttpClinetResponseInformation, and from then on the caller owns it.
                using (var response = Detachable.Attach(await this.RunPersonalUserFunctionAsync(
                    async (userToken, cancelToken) => {
                        // Here index is {2} and size is {3}, so document 42 with index 3 gives
                        // ".../annotation_layers/thumbnail/3/<size string>". This is the reverse
                        // of the segment order in the generation query.
                        var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                            userToken.ServerInformation,
                            "/api/documents/{1}/annotation_layers/thumbnail/{2}/{3}?auth_token={0}",
                            userToken.AuthToken,
                            documentId,
                            index,
                            RemoteClientService.ThumbnailSizeToUriString(thumbnailSize));
                        return await this._httpClient.HookClientDownloadAsync(uri, storageFile, false, cancellationToken: cancelToken, progress: progress);
                    },
                    user,
                    cancellationToken))) {
                    if (response.Ref.StatusCode == HttpStatusCode.NotFound) {
                        return null;
                    }
                    // Ok hands the live response out, Processing asks the caller to wait, and any
                    // other classified code raises UnexpectedException.
                    switch (this.EnsureSuccessDownloadResponseCode(response.Ref)) {
                        case DownloadResponseCode.Ok:
                            return new HttpClinetResponseInformation(response.Detach());
                        case DownloadResponseCode.Processing:
                            throw new DownloadWaitingForReadiedException();
                        default:
                            throw new UnexpectedException();
                    }
                }
            }
            catch (OperationCanceledException) {
                throw;
            }
            catch (Exception ex) {
                // Unlike the other methods, forbidden also maps to null here. There is no separate
                // NotSupportedServerVersionApiException handler, so that exception is rethrown
                // unless its HResult matches one of these two.
                if (ex.HResult == HResults.HTTP_E_STATUS_NOT_FOUND || ex.HResult == HResults.HTTP_E_STATUS_FORBIDDEN) {
                    return null;
                }
                throw;
            }
        }

        #endregion

        #region ExistDocumentAttachmentLayerSnapshotAsync

        /// <summary>
        /// Issues a HEAD request to learn whether a snapshot page exists without transferring its
        /// body. Returns false for 404, an unsupported server, or a not-found HResult.
        /// </summary>
        public async Task<bool> ExistDocumentAttachmentLayerSnapshotAsync(
            ISignedInUserCore user,
            long documentId,
            long snapshotId,
            int page,
            DocumentAttachmentLayerType layerType,
            CancellationToken cancellationToken)
        {
            try {
                using (var response = await this.RunPersonalUserFunctionAsync(
                    async (userToken, cancelToken) => {
                        // The capability check happens inside the lambda because capabilities come
                        // from the user token. Throwing here skips the request, and the catch
                        // below turns it into false.
                        if (!userToken.GetCapabilities().IsDocumentAttachmentSupported) {
                            throw new NotSupportedServerVersionApiException();
                        }
                        var layerPart = RemoteClientService.CreateDocumentAttachmentLayerPartString(layerType);
                        // For example, document 42, snapshot 7 and page 1 give
                        // "/api/documents/42/<layer part>/snapshots/7/1", where the layer part
                        // comes from layerType.
                        var url = ServerApiUriBuilder.GetSignedInServerApiUri(
                            userToken.ServerInformation,
                            "/api/documents/{1}/{2}/snapshots/{3}/{4}?auth_token={0}",
                            userToken.AuthToken,
                            documentId,
                            layerPart,
                            snapshotId,
                            page);
                        return await this._httpClient.HookHeadAsync(url, cancelToken);
                    },
                    user,
                    cancellationToken)) {
                    if (response.StatusCode == HttpStatusCode.NotFound) {
                        return false;
                    }
                    this.EnsureSuccessStatusCode(response);
                    // Any status that gets past EnsureSuccessStatusCode counts as an existing
                    // snapshot.
                    return true;
                }
            }
            catch (NotSupportedServerVersionApiException) {
                return false;
            }
            catch (OperationCanceledException) {
                throw;
            }
            catch (Exception ex) {
                if (ex.HResult == HResults.HTTP_E_STATUS_NOT_FOUND) {
                    return false;
                }
                throw;
            }
        }

        #endregion

        #region TryGetDocumentAttachmentLayerSnapshotAsync

        /// <summary>
        /// Downloads one snapshot page into storageFile and returns true only when the download
        /// finished with Ok. The response is disposed on every path, because only a flag is
        /// returned.
        /// </summary>
        public async Task<bool> TryGetDocumentAttachmentLayerSnapshotAsync(
            ISignedInUserCore user,
            long documentId,
            long snapshotId,
            int page,
            DocumentAttachmentLayerType layerType,
            IStorageFile storageFile,
            CancellationToken cancellationToken,
            IProgress<AmountOfDataTransferred> progress)
        {
            try {
                using (var response = await this.RunPersonalUserFunctionAsync(
                    async (userToken, cancelToken) => {
                        // The same capability gate as the existence check; an unsupported server
                        // yields false without any request.
                        if (!userToken.GetCapabilities().IsDocumentAttachmentSupported) {
                            throw new NotSupportedServerVersionApiException();
                        }

                        var layerPart = RemoteClientService.CreateDocumentAttachmentLayerPartString(layerType);
                        var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                            userToken.ServerInformation,
                            "/api/documents/{1}/{2}/snapshots/{3}/{4}?auth_token={0}",
                            userToken.AuthToken,
                            documentId,
                            layerPart,
                            snapshotId,
                            page);
                        return await this._httpClient.HookClientDownloadAsync(uri, storageFile, true, cancellationToken: cancelToken, progress: progress);
                    },
                    user,
                    cancellationToken)) {
                    if (response.StatusCode == HttpStatusCode.NotFound) {
                        return false;
                    }
                    // The same classification as the thumbnail download, but Ok only reports
                    // success, since the data is already in storageFile.
                    switch (this.EnsureSuccessDownloadResponseCode(response)) {
                        case DownloadResponseCode.Ok:
                            return true;
                        case DownloadResponseCode.Processing:
                            throw new DownloadWaitingForReadiedException();
                        default:
                            throw new UnexpectedException();
                    }
                }
            }
            catch (NotSupportedServerVersionApiException) {
                return false;
            }
            catch (OperationCanceledException) {
                throw;
            }
            catch (Exception ex) {
                // A not-found HResult means the snapshot is absent, which the method reports as
                // false rather than as an error.
                if (ex.HResult == HResults.HTTP_E_STATUS_NOT_FOUND) {
                    return false;
                }
                throw;
            }
        }

        #endregion

        #endregion
    }
}
