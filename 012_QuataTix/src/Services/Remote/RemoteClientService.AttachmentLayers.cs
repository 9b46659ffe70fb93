/*
 * These methods fetch one attachment layer of one document page from the server for a signed-in
 * user. The first reads only the layer's generation from the response headers. The second
 * downloads the layer and parses it into an ink data set, optionally asking only for what follows
 * a known generation. The third streams the layer into a storage file. Each sends its request
 * through RunPersonalUserFunctionAsync, which supplies the user token and a cancellation token,
 * and each checks the server's attachment capability before building the same path from document
 * id, layer part and page. A not-found turns into a neutral result, while cancellation is
 * rethrown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Exceptions;
using QuataTix.Models.Documents;
using QuataTix.Models.Remote;
using QuataTix.Serializing;
using DravoNia.Foundation;
using DravoNiaDX;
using Windows.Storage;
using Windows.Web.Http;
using DravoNia.Logging;

namespace QuataTix.Services.Remote
{
    public sealed partial class RemoteClientService
    {
        /// <summary>
        /// Returns 0 for a missing layer, a server without attachment support, a not-found
        /// exception or a missing generation header, so callers cannot tell these cases apart.
        /// </summary>
        public async Task<long> GetDocumentAttachmentLayerGenerationAsync(ISignedInUserCore user, long documentId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken)
        {
            try
            {
                using (var response = await RunPersonalUserFunctionAsync(
                    (userToken, cancelToken) =>
                    {
                        // Throwing inside the lambda stops the request from being sent, and the
                        // outer catch turns it into 0.
                        var capabilities = userToken.GetCapabilities();
                        if (!capabilities.IsDocumentAttachmentSupported)
                        {
                            throw new NotSupportedServerVersionApiException();
                        }
                        var layerPart = CreateDocumentAttachmentLayerPartString(layerType);
                        // Placeholders map {0} to the token, {1} to the document id, {2} to the
                        // page and {3} to the layer part, so the path puts the layer part before
                        // the page even though page is passed first.
                        var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
                            "/api/documents/{1}/{3}/{2}?auth_token={0}", userToken.AuthToken, documentId, page, layerPart);

                        // ResponseHeadersRead completes once headers arrive; only a header is read
                        // here, so the body is not loaded.
                        return _httpClient.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead).AsTask(cancelToken);
                    }, user, cancellationToken))
                {
                    // This check has to come before EnsureSuccessStatusCode, which would otherwise
                    // fail on the 404 that means the page has no such layer.
                    if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        return 0L;
                    }
                    EnsureSuccessStatusCode(response);

                    long generation;
                    // A successful response without the generation header is logged and treated
                    // like an absent layer.
                    if (!response.Headers.TryGetDocumentAttachmentGeneration(out generation))
                    {
                        Log.Warn("Generation missing.");
                        return 0L;
                    }
                    return generation;
                }
            }
            catch (NotSupportedServerVersionApiException)
            {
                return 0L;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // A not-found that arrives as an exception's HResult instead of a status code gets
                // the same result as the 404 branch.
                if (ex.HResult == HResults.HTTP_E_STATUS_NOT_FOUND)
                {
                    return 0L;
                }
                throw;
            }
        }

        /// <summary>
        /// Returns the parsed layer, or null when the layer is missing, a 404 is raised as an
        /// exception or the server lacks attachment support.
        /// </summary>
        public async Task<IInkObjectDataSet> TryFastGetDocumentAttachmentLayerAsync(ISignedInUserCore user, long documentId, int page, DocumentAttachmentLayerType layerType, long generation, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            try
            {
                using (var response = await RunPersonalUserFunctionAsync(
                    async (userToken, cancelToken) =>
                    {
                        var capabilities = userToken.GetCapabilities();
                        if (!capabilities.IsDocumentAttachmentSupported)
                        {
                            throw new NotSupportedServerVersionApiException();
                        }
                        var layerPart = CreateDocumentAttachmentLayerPartString(layerType);
                        Uri uri;
                        // A positive generation, such as one returned by the generation method,
                        // adds after_generation to the query; zero or below requests the layer
                        // without it.
                        if (generation > 0)
                        {
                            uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
                                "/api/documents/{1}/{3}/{2}?after_generation={4}&auth_token={0}",
                                userToken.AuthToken, documentId, page, layerPart, generation);
                        }
                        else
                        {
                            uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
                                "/api/documents/{1}/{3}/{2}?auth_token={0}", userToken.AuthToken, documentId, page, layerPart);
                        }

                        // The caller's progress reporter is passed through so transferred amounts
                        // can be reported during the read.
                        return await _httpClient.HookGetAsync(uri, cancelToken, progress);
                    } , user, cancellationToken))
                {
                    // A 404 yields null before the status check, matching the summary.
                    if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        return null;
                    }
                    EnsureSuccessStatusCode(response);
                    // Parsing uses the caller's cancellation token, not the one given to the
                    // lambda.
                    return await ParseDocumentAttachmentLayerAsync(response, cancellationToken);
                }
            }
            catch (NotSupportedServerVersionApiException)
            {
                return null;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                if (ex.HResult == HResults.HTTP_E_STATUS_NOT_FOUND)
                {
                    return null;
                }
                throw;
            }
        }

        /// <summary>
        /// Writes the layer into storageFile and returns true, or false on not-found; unlike the
        /// other two methods it does not catch NotSupportedServerVersionApiException, so that
        /// exception reaches the caller.
        /// </summary>
        public async Task<bool> TryGetDocumentAttachmentLayerAsync(ISignedInUserCore user, long documentId, int page, DocumentAttachmentLayerType layerType, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            try
            {
                using (var resp = await RunPersonalUserFunctionAsync(
                    async (userToken, cancelToken) =>
                    {
                        var capabilities = userToken.GetCapabilities();
                        if (!capabilities.IsDocumentAttachmentSupported)
                        {
                            throw new NotSupportedServerVersionApiException();
                        }

                        var layerPart = CreateDocumentAttachmentLayerPartString(layerType);
                        var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
                            "/api/documents/{1}/{3}/{2}?auth_token={0}", userToken.AuthToken, documentId, page, layerPart);
                        return await _httpClient.HookClientDownloadAsync(uri, storageFile, false, cancelToken, progress, false);
                    }, user, cancellationToken))
                {
                    if (resp.StatusCode == HttpStatusCode.NotFound)
                    {
                        return false;
                    }
                    // The response is mapped to a download code; Processing means the layer is not
                    // ready yet and is thrown as DownloadWaitingForReadiedException, keeping it
                    // distinct from a missing layer, which returns false.
                    var code = EnsureSuccessDownloadResponseCode(resp);
                    switch (code)
                    {
                        case DownloadResponseCode.Ok:
                            {
                                return true;
                            }
                        case DownloadResponseCode.Processing:
                            {
                                throw new DownloadWaitingForReadiedException();
                            }
                        default:
                            {
                                // Any code other than Ok or Processing is raised as
                                // UnexpectedException.
                                throw new UnexpectedException();
                            }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // This HResult check gives false for a not-found reported as an exception, just as
                // the 404 branch does.
                if (ex.HResult == HResults.HTTP_E_STATUS_NOT_FOUND)
                {
                    return false;
                }
                throw;
            }
        }
    }
}
