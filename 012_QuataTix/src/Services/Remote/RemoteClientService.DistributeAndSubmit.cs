/*
 * Uploads a document to a course on the signed-in server, either as a distribution or as a
 * submission, and returns the document id the server reports. Each method passes a lambda to
 * RunPersonalUserFunctionAsync, which hands it the user token and a cancellation token. The lambda
 * builds a multipart form and posts it. The form holds the auth token, the page count, the
 * document stream, an optional JSON array of asset ids, optional thumbnails with an index array,
 * and annotation parts when the server's capabilities allow them. The response is checked for
 * success, logged, and read for "document_id".
 */
using Prism.Windows.Mvvm;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.Services.Remote
{
    using Models.Remote;
    using DravoNia;
    using DravoNia.Foundation;
    using DravoNia.Logging;
    using Windows.Data.Json;
    using Windows.Foundation;
    using Windows.Storage;
    using Windows.Web.Http;
    using Windows.Web.Http.Headers;
    using QuataTix.Models;
    using System.Linq;
    using System.Globalization;

    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// Distributes a document to a course and returns the server's document id, or 0 when the
        /// body is not a JSON object. It differs from SubmitDocumentAsync only in the endpoint and
        /// the optional document_group_id field.
        /// </summary>
        public async Task<long> DistributeDocumentAsync(
            ISignedInUserCore user,
            IDistributeUploadPackage uploadPackage,
            CancellationToken cancellationToken,
            IProgress<DravoNia.Foundation.AmountOfDataTransferred> progress)
        {
            // The lambda's returned response is what this using owns, so it is disposed only after
            // the body has been read and parsed below.
            using (var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var serverUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{0}/distribute", uploadPackage.CourseId);
                var requestContent = new HttpMultipartFormDataContent();
                // The token goes into the form body as the auth_token field, alongside the file
                // parts.
                requestContent.Add(new HttpStringContent(userToken.AuthToken), "auth_token");

                // A group id is sent only when the nullable value is set; otherwise the field is
                // left out of the form entirely.
                if (uploadPackage.DocumentGroupId != null)
                {
                    // Invariant culture keeps the number free of locale-specific formatting such
                    // as digit grouping.
                    requestContent.Add(new HttpStringContent(uploadPackage.DocumentGroupId.Value.ToString(CultureInfo.InvariantCulture)), "document_group_id");
                }

                requestContent.Add(new HttpStringContent(uploadPackage.FrameCount.ToString(CultureInfo.InvariantCulture)), "page_count");

                // Every stream opened for the form is registered here and stays open until
                // HookPostAsync finishes, because the stream contents are read while the request
                // is sent; disposing them earlier would cut the upload short.
                using (var disposables = new Disposables())
                {
                    {
                        // The cancel token also covers opening the file, so a cancelled upload can
                        // stop before any bytes are sent.
                        var contentData = disposables.Add(await uploadPackage.Content.OpenReadAsync().AsTask(cancelToken));
                        var dataContent = new HttpStreamContent(contentData);

                        dataContent.Headers.ContentType = new HttpMediaTypeHeaderValue(StorageFileExtension.SafeGetContentType(uploadPackage.Content));
                        // The part's file name is "document" plus the storage file's type, for
                        // example ".pdf" gives "document.pdf".
                        requestContent.Add(dataContent, "data", "document" + uploadPackage.Content.FileType);
                    }

                    {
                        // The sequence is materialized once so the count check and the loop see
                        // the same items.
                        var assetIds = uploadPackage.AssetReference.ToList();
                        if (assetIds.Count > 0)
                        {
                            var assetIdArray = new JsonArray();
                            foreach (var assetId in assetIds)
                                assetIdArray.Add(JsonExtension.CreateGuidValue(assetId));

                            // Asset ids are sent as one JSON array string of GUID values under
                            // "assets"; with no ids the field is omitted.
                            var assetIdContent = new HttpStringContent(assetIdArray.Stringify());
                            requestContent.Add(assetIdContent, "assets");
                        }
                    }

                    {
                        var thumbnailStorages = uploadPackage.Thumbnails.ToList();
                        if (thumbnailStorages.Count > 0)
                        {
                            var thumbnailIndexArray = new JsonArray();

                            // Each thumbnail becomes its own part named by position, so two PNGs
                            // give parts thumb0 and thumb1 (files thumb0.png and thumb1.png), and
                            // thumbnail_index becomes ["thumb0","thumb1"], recording their order.
                            for (var i = 0; i < thumbnailStorages.Count; i++)
                            {
                                var thumbnailStorage = thumbnailStorages[i];
                                var thumbnailData = disposables.Add(await thumbnailStorage.OpenReadAsync().AsTask(cancelToken));
                                var fileName = string.Format(CultureInfo.InvariantCulture, "thumb{0}", i);
                                var dataContent = new HttpStreamContent(thumbnailData);
                                dataContent.Headers.ContentType = new HttpMediaTypeHeaderValue(StorageFileExtension.SafeGetContentType(thumbnailStorage));
                                requestContent.Add(dataContent, fileName, fileName + thumbnailStorage.FileType);

                                thumbnailIndexArray.Add(JsonExtension.SafeCreateStringValue(fileName));
                            }

                            var thumbnailIndexContent = new HttpStringContent(thumbnailIndexArray.Stringify());
                            requestContent.Add(thumbnailIndexContent, "thumbnail_index");
                        }
                    }

                    // Annotations are added only when the token's capabilities report attachment
                    // support and the package has annotations; otherwise they are silently left
                    // out and the upload still proceeds.
                    var capabilities = SignedInTokenExtension.GetCapabilities(userToken);
                    if (capabilities.IsDocumentAttachmentSupported && (uploadPackage.Annotations != null))
                    {
                        await AddAnnotationPackageToContentPartsAsync(disposables, requestContent, uploadPackage.FrameCount, uploadPackage.Annotations, cancelToken);
                    }

                    // The post runs inside the disposables scope so the streams are still open
                    // while they are sent; progress receives transfer amounts during the upload.
                    return await _httpClient.HookPostAsync(
                        serverUri, requestContent, cancelToken, progress);
                }
            }, user, cancellationToken))
            {
                // A failed status is handled before the body is read, so parsing only runs on
                // success responses.
                EnsureSuccessStatusCode(response);

                // The outer cancellation token is used here because the lambda's token exists only
                // inside the lambda.
                var result = await (response.Content.ReadAsStringAsync().AsTask(cancellationToken));
                Log.Debug(result);

                JsonObject jsonObj;
                // A body that is not a JSON object yields 0, so callers cannot tell it apart from
                // a response without a document id.
                if (!JsonObject.TryParse(result, out jsonObj))
                    return 0;

                return jsonObj.SafeGetNamedInt64("document_id", 0);
            }
        }

        /// <summary>
        /// Submits a document to a course through the submit endpoint and returns the server's
        /// document id. It builds the same form as DistributeDocumentAsync, except that no document
        /// group id is sent.
        /// </summary>
        public async Task<long> SubmitDocumentAsync(
            ISignedInUserCore user,
            ISubmitUploadPackage uploadPackage,
            CancellationToken cancellationToken,
            IProgress<DravoNia.Foundation.AmountOfDataTransferred> progress)
        {
            using (var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var serverUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{0}/submit", uploadPackage.CourseId);
                var requestContent = new HttpMultipartFormDataContent();
                requestContent.Add(new HttpStringContent(userToken.AuthToken), "auth_token");

                requestContent.Add(new HttpStringContent(uploadPackage.FrameCount.ToString(CultureInfo.InvariantCulture)), "page_count");

                // As in DistributeDocumentAsync, this scope keeps the document and thumbnail
                // streams open until the post completes.
                using (var disposables = new Disposables())
                {
                    {
                        var contentData = disposables.Add(await uploadPackage.Content.OpenReadAsync().AsTask(cancelToken));
                        var dataContent = new HttpStreamContent(contentData);
                        dataContent.Headers.ContentType = new HttpMediaTypeHeaderValue(StorageFileExtension.SafeGetContentType(uploadPackage.Content));
                        requestContent.Add(dataContent, "data", "document" + uploadPackage.Content.FileType);
                    }

                    {
                        var assetIds = uploadPackage.AssetReference.ToList();
                        if (assetIds.Count > 0)
                        {
                            var assetIdArray = new JsonArray();
                            foreach (var assetId in assetIds)
                                assetIdArray.Add(JsonExtension.CreateGuidValue(assetId));

                            var assetIdContent = new HttpStringContent(assetIdArray.Stringify());
                            requestContent.Add(assetIdContent, "assets");
                        }
                    }

                    {
                        var thumbnailStorages = uploadPackage.Thumbnails.ToList();
                        if (thumbnailStorages.Count > 0)
                        {
                            var thumbnailIndexArray = new JsonArray();

                            for (var i = 0; i < thumbnailStorages.Count; i++)
                            {
                                var thumbnailStorage = thumbnailStorages[i];
                                var thumbnailData = disposables.Add(await thumbnailStorage.OpenReadAsync().AsTask(cancelToken));
                                var fileName = string.Format(CultureInfo.InvariantCulture, "thumb{0}", i);
                                var dataContent = new HttpStreamContent(thumbnailData);
                                dataContent.Headers.ContentType = new HttpMediaTypeHeaderValue(StorageFileExtension.SafeGetContentType(thumbnailStorage));
                                requestContent.Add(dataContent, fileName, fileName + thumbnailStorage.FileType);

                                thumbnailIndexArray.Add(JsonExtension.SafeCreateStringValue(fileName));
                            }

                            var thumbnailIndexContent = new HttpStringContent(thumbnailIndexArray.Stringify());
                            requestContent.Add(thumbnailIndexContent, "thumbnail_index");
                        }
                    }

                    // The capability check applies here too; without attachment support any
                    // annotations are dropped without an error.
                    var capabilities = SignedInTokenExtension.GetCapabilities(userToken);
                    if (capabilities.IsDocumentAttachmentSupported && (uploadPackage.Annotations != null))
                    {
                        await AddAnnotationPackageToContentPartsAsync(disposables, requestContent, uploadPackage.FrameCount, uploadPackage.Annotations, cancelToken);
                    }

                    return await _httpClient.HookPostAsync(
                        serverUri, requestContent, cancelToken, progress);
                }
            }, user, cancellationToken))
            {
                // The status check again comes before the body is read.
                EnsureSuccessStatusCode(response);

                var result = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(result);

                JsonObject jsonObj;
                if (!JsonObject.TryParse(result, out jsonObj))
                    return 0;

                // The value 0 is the default when "document_id" is missing, and it is also what a
                // non-JSON body returns above.
                return jsonObj.SafeGetNamedInt64("document_id", 0);
            }
        }
    }
}
