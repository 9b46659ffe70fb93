/*
 * Downloads an annotation-layer thumbnail snapshot to a file and builds the multipart POST that
 * shares a document back to a course. Both run their HTTP work inside
 * RunPersonalUserFunctionAsync, which hands the lambda a signed-in token carrying the server
 * information and auth token. The share path fills one HttpMultipartFormDataContent with form
 * fields, file streams and JSON index arrays. AddAnnotationPackageToContentPartsAsync adds
 * per-frame annotation parts to that same content, and its streams go into the caller's
 * Disposables.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Models;
using QuataTix.Models.Remote;
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Web.Http;
using Windows.Web.Http.Headers;

namespace QuataTix.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// Returns null when the snapshot is absent or not accessible, either as a 404 response or
        /// as a 404/403 HResult on an exception. Throws DownloadWaitingForReadiedException while
        /// the server reports Processing.
        /// </summary>
        public async Task<IResponseInformation> TryDownloadDocumentAnnotationThumbnailSnapshotAsync(ISignedInUserCore user, long documentId, long snapshotId, ThumbnailSize thumbnailSize, uint index, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            try
            {
                var hr = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
                {
                    // The placeholders map in order to auth token {0}, documentId {1}, snapshotId
                    // {2}, index {3} and the size string {4}, so the argument order must match the
                    // template.
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                        userToken.ServerInformation,
                        "/api/documents/{1}/annotation_layers/snapshots/{2}/thumbnail/{3}/{4}?auth_token={0}",
                        userToken.AuthToken, documentId, snapshotId, index, ThumbnailSizeToUriString(thumbnailSize));
                    // The response is written into storageFile, with progress reported through the
                    // supplied progress sink.
                    return await _httpClient.HookClientDownloadAsync(uri, storageFile, true, cancelToken, progress);
                }, user, cancellationToken);
                // The response is wrapped so the using block owns it. Only the Ok branch calls
                // Detach, which passes it on to the returned information object.
                using (var response = Detachable.Attach(hr))
                {
                    // A 404 is checked before the success-code mapping, so a missing thumbnail
                    // yields null instead of an exception.
                    if (response.Ref.StatusCode == HttpStatusCode.NotFound)
                    {
                        return null;
                    }
                    switch (EnsureSuccessDownloadResponseCode(response.Ref))
                    {
                        case DownloadResponseCode.Ok:
                            return new HttpClinetResponseInformation(response.Detach());
                        case DownloadResponseCode.Processing:
                            {
                                // A Processing response means the server has not produced the
                                // thumbnail yet, so it is signalled separately from a general
                                // failure.
                                throw new DownloadWaitingForReadiedException();
                            }
                        default:
                            throw new UnexpectedException();
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown before the general catch so it is never turned into a
                // null result.
                throw;
            }
            catch (Exception exception)
            {
                // The same not-found and forbidden outcomes can arrive as exceptions carrying an
                // HRESULT, and they map to null like the status check above.
                if (exception.HResult == HResults.HTTP_E_STATUS_NOT_FOUND || exception.HResult == HResults.HTTP_E_STATUS_FORBIDDEN)
                {
                    return null;
                }
                throw;
            }
        }

        private async Task<Windows.Web.Http.HttpResponseMessage> SendBackDocumentAsync(ISendBackUploadPackage uploadPackage, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress, Func<SignedInToken, CancellationToken, System.Threading.Tasks.Task<Windows.Web.Http.HttpResponseMessage>> pq, ISignedInUserCore user)
        {
            return await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                    userToken.ServerInformation,
                    "/api/courses/{0}/share",
                    uploadPackage.CourseId);
                // Every field, file and index array of the share request goes into this one
                // multipart body, in the order added below.
                var contentParts = new HttpMultipartFormDataContent();
                contentParts.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
                contentParts.Add(new HttpStringContent(uploadPackage.SendTo), "send_to");
                contentParts.Add(new HttpStringContent(uploadPackage.FrameCount.ToString(CultureInfo.InvariantCulture)), "page_count");
                var userCapabilities = userToken.GetCapabilities();
                // reply_document is sent only when the token's capabilities report reply-status
                // support. Older servers get no such field.
                if (userCapabilities.IsReplyStatusSupported)
                {
                    contentParts.Add(new HttpStringContent(uploadPackage.DocumentId.ToString()), "reply_document");
                }
                // Every opened stream is registered here and disposed when the block exits. That
                // is after the awaited POST at the end, so the streams stay readable while the
                // body is sent.
                using (var disposables = new Disposables())
                {
                    {
                        // The main document goes in the "data" part. Its file name is "document"
                        // plus the file's extension, and its content type comes from the file.
                        var inputStream = disposables.Add(await uploadPackage.Content.OpenReadAsync().AsTask(cancellationToken));
                        {
                            var httpStreamContent = new HttpStreamContent(inputStream);
                            httpStreamContent.Headers.ContentType = new Windows.Web.Http.Headers.HttpMediaTypeHeaderValue(uploadPackage.Content.SafeGetContentType());
                            contentParts.Add(httpStreamContent, "data", "document" + uploadPackage.Content.FileType);
                        }
                    }
                    {
                        // The assets field is omitted entirely when there are no asset references,
                        // and is otherwise a JSON array of their GUID values.
                        var assets = uploadPackage.AssetReference.ToList();
                        if (assets.Count > 0)
                        {
                            var jsonArray = new JsonArray();
                            foreach (var asset in assets)
                            {
                                jsonArray.Add(asset.CreateGuidValue());
                            }

                            contentParts.Add(new HttpStringContent(jsonArray.Stringify()), "assets");
                        }
                    }
                    {
                        var thumbnails = uploadPackage.Thumbnails.ToList();
                        if (thumbnails.Count > 0)
                        {
                            var jsonArray = new JsonArray();
                            for (var indexThumbnail = 0; indexThumbnail < thumbnails.Count; ++indexThumbnail)
                            {
                                var thumbnail = thumbnails[indexThumbnail];
                                var inputStream = disposables.Add(await thumbnail.OpenReadAsync().AsTask(cancellationToken));
                                {
                                    // Thumbnail parts are named by position. For two thumbnails
                                    // this gives parts thumb0 and thumb1 and a thumbnail_index of
                                    // ["thumb0","thumb1"], which tells the server the order.
                                    var contentName = string.Format(CultureInfo.InvariantCulture, "thumb{0}", indexThumbnail);
                                    {
                                        var httpStreamContent = new HttpStreamContent(inputStream);
                                        httpStreamContent.Headers.ContentType = new Windows.Web.Http.Headers.HttpMediaTypeHeaderValue(thumbnail.SafeGetContentType());
                                        contentParts.Add(httpStreamContent, contentName, contentName + thumbnail.FileType);
                                    }
                                    jsonArray.Add(contentName.SafeCreateStringValue());
                                }
                            }
                            {
                                var httpStringContent = new HttpStringContent(jsonArray.Stringify());
                                contentParts.Add(httpStringContent, "thumbnail_index");
                            }
                        }
                    }
                    // Annotation parts are added only when the server supports document
                    // attachments and the package has annotations.
                    if (userCapabilities.IsDocumentAttachmentSupported && uploadPackage.Annotations != null)
                    {
                        await AddAnnotationPackageToContentPartsAsync(disposables, contentParts, uploadPackage.FrameCount, uploadPackage.Annotations, cancellationToken);
                    }
                    return await _httpClient.HookPostAsync(uri, contentParts, cancellationToken, progress);
                }
            }, user, cancellationToken);
        }

        /// <summary>
        /// Adds, for each frame in 0..frameCount-1, either an annotation JSON part plus its
        /// thumbnail stream or a null placeholder. The two index arrays therefore always have
        /// frameCount entries in frame order.
        /// </summary>
        private static async Task AddAnnotationPackageToContentPartsAsync(Disposables disposables, HttpMultipartFormDataContent contentParts, int frameCount, IAnnotationLayerUploadPackage annotationPackage, CancellationToken cancellationToken)
        {
            var annotationIndexContent = new JsonArray();
            var annotationThumbnailIndexContent = new JsonArray();
            for (var indexFrame = 0; indexFrame < frameCount; ++indexFrame)
            {
                Windows.Foundation.Size canvasSize;
                IStorageFile thumbnailFile;
                // TryGetAt supplies the frame's canvas size and thumbnail file. A false result
                // marks the frame as having no annotation.
                if (annotationPackage.TryGetAt(indexFrame, out canvasSize, out thumbnailFile))
                {
                    var contentName = string.Format(CultureInfo.InvariantCulture, "annotation{0}", indexFrame);
                    {
                        var jsonObject = new JsonObject();
                        jsonObject.Add("version", "1.1.0.0".SafeCreateStringValue());
                        jsonObject.Add("canvas", canvasSize.CreateSizeValue());
                        // Each frame is sent with its canvas size and empty contents and garbage
                        // arrays, so only the size and the thumbnail carry per-frame data.
                        jsonObject.Add("contents", new JsonArray());
                        jsonObject.Add("garbage", new JsonArray());
                        var httpStringContent = new HttpStringContent(jsonObject.Stringify());
                        contentParts.Add(httpStringContent, contentName);
                    }
                    annotationIndexContent.Add(contentName.SafeCreateStringValue());
                    {
                        // The thumbnail stream is handed to the caller's disposables rather than
                        // disposed here, because the POST reads it after this method returns.
                        var inputStream = disposables.Add(await thumbnailFile.OpenReadAsync().AsTask(cancellationToken));
                        {
                            var thunbailContentName = string.Format(CultureInfo.InvariantCulture, "annot_thumb{0}", indexFrame);
                            {
                                var httpStreamContent = new HttpStreamContent(inputStream);
                                httpStreamContent.Headers.ContentType = new Windows.Web.Http.Headers.HttpMediaTypeHeaderValue(thumbnailFile.SafeGetContentType());
                                contentParts.Add(httpStreamContent, thunbailContentName, thunbailContentName + thumbnailFile.FileType);
                            }
                            annotationThumbnailIndexContent.Add(thunbailContentName.SafeCreateStringValue());
                        }
                    }
                }
                else
                {
                    // Nulls keep positions aligned with frame numbers. With frameCount 3 and only
                    // frames 0 and 2 present, annotation_index becomes
                    // ["annotation0",null,"annotation2"] and the thumbnail index becomes
                    // ["annot_thumb0",null,"annot_thumb2"].
                    annotationIndexContent.Add(JsonExtension.CreateNullValue());
                    annotationThumbnailIndexContent.Add(JsonExtension.CreateNullValue());
                }
            }
            // Both index arrays are added after the loop, even when every entry is null. When
            // frameCount is 0 they are sent as empty arrays.
            var annotationIndexStringContent = new HttpStringContent(annotationIndexContent.Stringify());
            contentParts.Add(annotationIndexStringContent, "annotation_index");
            var annotationThumbIndexStringContent = new HttpStringContent(annotationThumbnailIndexContent.Stringify());
            contentParts.Add(annotationThumbIndexStringContent, "annotation_thumbnail_index");
        }
    }
}
