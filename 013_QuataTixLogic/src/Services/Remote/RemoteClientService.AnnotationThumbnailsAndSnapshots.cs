/*
 * Talks to the server about per-document annotation thumbnails and attachment-layer snapshots for
 * a signed-in user. Each method passes a lambda to RunPersonalUserFunctionAsync, which supplies a
 * user token and a cancel token. The lambda builds a signed-in API URI carrying the auth token and
 * sends a HEAD request or a download through _httpClient. The caller then maps the response. A
 * 404, seen either as a status code or as an exception HResult, becomes a neutral result (0, null
 * or false), other failures are raised, and cancellation is always rethrown unchanged. The
 * snapshot methods refuse servers whose capabilities lack document attachment support.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Remote;
using Windows.Storage;
using Windows.Web.Http;
using Windows.Web.Http.Headers;

namespace QuataTix.Logic.Services.Remote			// [サーバに関わる]
{
	public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
	{
        #region Communcation with server : document thumbinal image
		// ドキュメントのサムネイル画像の世代を取得する
        public async Task<long> GetDocumentAnnotationThumbnailGenerationAsync(long documentId, uint index, ThumbnailSize thumbnailSize, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            // The generation is read from the response headers. 0 comes back when the thumbnail is
            // absent, the server version is unsupported or the header is missing, so all these
            // cases share one value.
            try
            {
                using (var result = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
                {
                    // Placeholder {0} is the auth token and {1} to {3} follow it: documentId 42
                    // and index 3 yield /api/documents/42/annotation_layers/thumbnail/3/, then the
                    // size segment and ?auth_token=.
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/documents/{1}/annotation_layers/thumbnail/{2}/{3}?auth_token={0}", userToken.AuthToken, documentId, index, ThumbnailSizeToUriString(thumbnailSize));
                    return await _httpClient.HookHeadAsync(uri, cancelToken);
                }, user, cancellationToken))
                {
                    // Checked before EnsureSuccessStatusCode so that a missing thumbnail maps to 0
                    // instead of going through the success check.
                    if (result.StatusCode == HttpStatusCode.NotFound) return 0L;		// ここでは 404 が発生することもありえる
                    EnsureSuccessStatusCode(result);

                    long generation;
                    if (result.Headers.TryGetDocumentAttachmentGeneration(out generation))
                    {
                        return generation;
                    }
                    else
                    {
                        // A successful response without the generation header is logged and
                        // reported as 0, the same value as a missing thumbnail.
                        Log.Warn("Generation missing.");
                        return 0L;
                    }
                }
            }
            catch (NotSupportedServerVersionApiException)
            {
                return 0L;
            }
            catch (OperationCanceledException)
            {
                // Rethrown ahead of the general handler so that cancellation never reaches the
                // HResult check.
                throw;
            }
            catch (Exception ex)
            {
                // 404
                if (ex.HResult == HResults.HTTP_E_STATUS_NOT_FOUND)
                {
                    // A 404 can also arrive as an exception carrying the HTTP HResult rather than
                    // as a status code, so it is mapped to 0 here too; every other exception is
                    // rethrown.
                    return 0L;
                }
                throw;
            }
        }

        // ドキュメントのサムネイル画像を取得する
        public async Task<IResponseInformation> TryDownloadDocumentAnnotationThumbnailAsync(long documentId, uint index, ThumbnailSize thumbnailSize, Windows.Storage.IStorageFile storageFile, IProgress<AmountOfDataTransferred> progress, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            try
            {
                // The response is attached so the using block disposes it on every early return or
                // throw; only the success path detaches it.
                using (var responseDetachable = Detachable.Attach(await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
                {
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/documents/{1}/annotation_layers/thumbnail/{2}/{3}?auth_token={0}", userToken.AuthToken, documentId, index, ThumbnailSizeToUriString(thumbnailSize));
                    return await _httpClient.HookClientDownloadAsync(uri, storageFile, false, cancelToken, progress);
                }, user, cancellationToken)))
                {
                    // null means no thumbnail; the same null is returned for 404 and 403
                    // exceptions below.
                    if (responseDetachable.Ref.StatusCode == HttpStatusCode.NotFound) return null;

                    // Processing becomes DownloadWaitingForReadiedException, and any code other
                    // than Ok or Processing becomes UnexpectedException.
                    switch (EnsureSuccessDownloadResponseCode(responseDetachable.Ref))
                    {
                        case DownloadResponseCode.Ok:
                            break;
                        case DownloadResponseCode.Processing:
                            throw new DownloadWaitingForReadiedException();
                        default:
                            throw new UnexpectedException();
                    }
                    // Detach takes the response out of the using scope, so the returned object,
                    // not this method, holds it afterwards.
                    return new HttpClinetResponseInformation(responseDetachable.Detach());
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // 404 or 403 -> File not found.
                if (ex.HResult == HResults.HTTP_E_STATUS_NOT_FOUND || ex.HResult == HResults.HTTP_E_STATUS_FORBIDDEN)
                {
                    // 403 is treated like 404 here, while the other methods in this file map only
                    // 404.
                    return null;
                }
                throw;
            }
        }
		#endregion

        #region Communcation with server : document attachment layer

        #region Snapshot : HEAD
		
        /// <summary>
        /// Checks with a HEAD request whether a snapshot of one page of an attachment layer exists,
        /// so no body is downloaded. Servers without attachment support, a 404 status and a 404
        /// exception all give false.
        /// </summary>
        public async Task<bool> ExistDocumentAttachmentLayerSnapshotAsync(DocumentAttachmentLayerType layerType, long documentId, long snapshotId, int page, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            try
            {
                using (var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
                {
                    var caps = userToken.GetCapabilities();
                    // Thrown inside the lambda and caught below to return false, so servers
                    // without attachment support look as if they had no snapshot.
                    if (!caps.IsDocumentAttachmentSupported) throw new NotSupportedServerVersionApiException();
                    
                    var typePart = CreateDocumentAttachmentLayerPartString(layerType);
                    // typePart selects the layer path segment: documentId 7, snapshotId 12 and
                    // page 0 give /api/documents/7/<typePart>/snapshots/12/0.
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/documents/{1}/{2}/snapshots/{3}/{4}?auth_token={0}", userToken.AuthToken, documentId, typePart, snapshotId, page);
                    return await _httpClient.HookHeadAsync(uri, cancelToken);
                }, user, cancellationToken))
                {
                    if (response.StatusCode == HttpStatusCode.NotFound) return false;
                    EnsureSuccessStatusCode(response);

                    return true;
                }
            }
            catch (NotSupportedServerVersionApiException)
            {
                return false;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // 404
                if (ex.HResult == HResults.HTTP_E_STATUS_NOT_FOUND)
                {
                    return false;
                }
                throw;
            }
        }
        #endregion
        #region Snapshot : GET
		
        /// <summary>
        /// Downloads the page snapshot into storageFile and returns true on Ok, false on 404;
        /// Processing and other codes throw. A capability miss is not caught by type here:
        /// NotSupportedServerVersionApiException reaches the general handler and is rethrown unless
        /// its HResult matches the not-found code.
        /// </summary>
        public async Task<bool> TryGetDocumentAttachmentLayerSnapshotAsync(DocumentAttachmentLayerType layerType, long documentId, long snapshotId, int page, IStorageFile storageFile, IProgress<AmountOfDataTransferred> progress, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            try
            {
                using (var result = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
                {
                    var caps = userToken.GetCapabilities();
                    if (!caps.IsDocumentAttachmentSupported) throw new NotSupportedServerVersionApiException();
			
                    var typePart = CreateDocumentAttachmentLayerPartString(layerType);
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/documents/{1}/{2}/snapshots/{3}/{4}?auth_token={0}", userToken.AuthToken, documentId, typePart, snapshotId, page);
                    return await _httpClient.HookClientDownloadAsync(uri, storageFile, true, cancelToken, progress);
                }, user, cancellationToken))
                {
                    if (result.StatusCode == HttpStatusCode.NotFound) return false;
                    
                    switch (EnsureSuccessDownloadResponseCode(result))
                    {
                        case DownloadResponseCode.Ok:
                            return true;
                        case DownloadResponseCode.Processing:
                            throw new DownloadWaitingForReadiedException();
                        default:
                            throw new UnexpectedException();
                    }
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // 404
                if (ex.HResult == HResults.HTTP_E_STATUS_NOT_FOUND)
                {
                    // As in the HEAD variant, a 404 arriving as an exception gives false; 403 gets
                    // no special mapping here.
                    return false;
                }
                throw;
            }
        }
        #endregion
        #endregion
	}
}
