/*
 * Talks to the server's document API for two jobs: downloading one annotation snapshot thumbnail
 * into a file the caller supplies, and sharing a document to a course as one multipart form
 * upload. Both build their HTTP call as a delegate that takes a SignedInToken and a cancellation
 * token, and both hand that delegate to RunPersonalUserFunctionAsync, which supplies the token for
 * the given user. The share upload always sends the document and its page count. It can also add
 * asset ids, thumbnails and, when the server's capabilities allow attachments, per-frame
 * annotation parts built by AddAnnotationPackageToContentPartsAsync. Every stream opened for a
 * part is registered in a Disposables owned by the upload delegate.
 */
#pragma warning disable 1591

using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using DravoNiaDX;
using QuataTix.Logic.Models.Remote;
using QuataTix.Storage;
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Web.Http;
using Windows.Web.Http.Headers;
using HttpResponseMessage = Windows.Web.Http.HttpResponseMessage;

namespace QuataTix.Logic.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// A missing or forbidden snapshot yields null, whether the server reports it as a 404
        /// status or as an exception carrying the matching HResult. A snapshot the server is still
        /// preparing surfaces as DownloadWaitingForReadiedException rather than as a result.
        /// </summary>
        public async Task<IResponseInformation> TryDownloadDocumentAnnotationThumbnailSnapshotAsync(long documentId, long snapshotId, uint index, ThumbnailSize thumbnailSize, IStorageFile storageFile, IProgress<AmountOfDataTransferred> progress, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> downloader = async (SignedInToken userToken, CancellationToken cancelToken) =>
            {
                // The placeholders are filled in argument order: {0} is the auth token, even
                // though it appears last in the path, then {1} the document, {2} the snapshot, {3}
                // the index and {4} the size string.
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/documents/{1}/annotation_layers/snapshots/{2}/thumbnail/{3}/{4}?auth_token={0}", userToken.AuthToken, documentId, snapshotId, index, ThumbnailSizeToUriString(thumbnailSize));
                return await _httpClient.HookClientDownloadAsync(uri, storageFile, true, cancelToken, progress);
            };
            try
            {
                var responseMessage = await RunPersonalUserFunctionAsync(downloader, user, cancellationToken);
                // The response sits in a using block, and only the Ok branch detaches it and
                // passes it into the returned object.
                using (var responseMessageDetacher = responseMessage.Attach())
                {
                    // A 404 is checked before EnsureSuccessDownloadResponseCode, so a missing
                    // snapshot becomes null instead of being mapped to a download code.
                    if (responseMessageDetacher.Ref.StatusCode == HttpStatusCode.NotFound)
                        return null;
                    switch (EnsureSuccessDownloadResponseCode(responseMessageDetacher.Ref))
                    {
                        case DownloadResponseCode.Ok:
                            return new HttpClinetResponseInformation(responseMessageDetacher.Detach());
                        case DownloadResponseCode.Processing:
                            throw new DownloadWaitingForReadiedException();
                        default:
                            throw new UnexpectedException();
                    }
                }
            }
            // キャンセルは上に伝える
            catch (OperationCanceledException)
            {
                throw;
            }
            // 見つからない・権限がない場合は無視する
            catch (Exception ex)
            {
                // Exceptions thrown by the switch above also pass through this catch, and are
                // rethrown unless their HResult is one of these two values.
                if (ex.HResult == HResults.HTTP_E_STATUS_NOT_FOUND || ex.HResult == HResults.HTTP_E_STATUS_FORBIDDEN)
                    return null;
                throw;
            }
        }

        /// <summary>
        /// Builds two index arrays whose positions match frame numbers from 0 to frameCount - 1. A
        /// frame the package cannot supply gets null in both arrays, which keeps later entries
        /// aligned. For example, with frameCount 3 and frame 1 missing, annotation_index becomes
        /// ["annotation0", null, "annotation2"].
        /// </summary>
        private static async Task AddAnnotationPackageToContentPartsAsync(Disposables disposables, HttpMultipartFormDataContent contentParts, int frameCount, IAnnotationLayerUploadPackage annotationPackage, CancellationToken cancellationToken)
        {
            var indexJsonArray = new JsonArray();
            var thumbnailIndexJsonArray = new JsonArray();
            for (var index = 0; index < frameCount; index++)
            {
                Size size;
                IStorageFile thumbnailStorageHandle;
                if (!annotationPackage.TryGetAt(index, out size, out thumbnailStorageHandle))
                {
                    indexJsonArray.Add(JsonExtension.CreateNullValue());
                    thumbnailIndexJsonArray.Add(JsonExtension.CreateNullValue());
                    continue;
                }
                var annotationName = string.Format(CultureInfo.InvariantCulture, "annotation{0}", index);
                // --------
                var annotationJsonObject = new JsonObject {
                    {"version", JsonExtension.SafeCreateStringValue("1.1.0.0")},
                    {"canvas", size.CreateSizeValue()},
                    {"contents", new JsonArray()},
                    {"garbage", new JsonArray()}
                };
                contentParts.Add(new Windows.Web.Http.HttpStringContent(annotationJsonObject.Stringify(), UnicodeEncoding.Utf8), annotationName);
                indexJsonArray.Add(annotationName.SafeCreateStringValue());
                // --------
                var inputStreamDetacher = disposables.Add(await ((IRandomAccessStreamReference)thumbnailStorageHandle).OpenReadAsync().AsTask(cancellationToken));
                var annotationThumbnailName = string.Format(CultureInfo.InvariantCulture, "annot_thumb{0}", index);
                // The stream opened above is owned by the caller's disposables. It is not closed
                // here, so it stays readable until the caller's post has sent it.
                var annotationThumbnailContent = new Windows.Web.Http.HttpStreamContent(inputStreamDetacher);
                annotationThumbnailContent.Headers.ContentType = new Windows.Web.Http.Headers.HttpMediaTypeHeaderValue(thumbnailStorageHandle.SafeGetContentType());
                // The file name is the part name plus the file's extension, so index 2 with a
                // ".png" file gives "annot_thumb2.png".
                contentParts.Add(annotationThumbnailContent, annotationThumbnailName, annotationThumbnailName + thumbnailStorageHandle.FileType);
                thumbnailIndexJsonArray.Add(annotationThumbnailName.SafeCreateStringValue());
            }
            // Both index parts are added once after the loop. They are added even when frameCount
            // is 0, in which case each carries an empty array.
            contentParts.Add(new Windows.Web.Http.HttpStringContent(indexJsonArray.Stringify(), UnicodeEncoding.Utf8), "annotation_index");
            contentParts.Add(new Windows.Web.Http.HttpStringContent(thumbnailIndexJsonArray.Stringify(), UnicodeEncoding.Utf8), "annotation_thumbnail_index");
        }

        /// <summary>
        /// Returns the id of the created object, read from the server's response by
        /// ExtractCreatedObjectIdAsync.
        /// </summary>
        public async Task<long> ShareDocumentAsync(IShareUploadPackage uploadPackage, IProgress<AmountOfDataTransferred> progress, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> uploader = async (SignedInToken userToken, CancellationToken cancelToken) =>
            {
                // Unlike the download, the auth token travels in the form body as the auth_token
                // part, not in the URI.
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{0}/share", uploadPackage.CourseId);
                // The disposables live across the HookPostAsync await, so every part stream stays
                // open until the post finishes. They are disposed only when the delegate exits.
                using (var disposables = new Disposables())
                {
                    var contentParts = new HttpMultipartFormDataContent();
                    contentParts.Add(new Windows.Web.Http.HttpStringContent(userToken.AuthToken, UnicodeEncoding.Utf8), "auth_token");
                    contentParts.Add(new Windows.Web.Http.HttpStringContent(uploadPackage.SendTo, UnicodeEncoding.Utf8), "send_to");
                    // The invariant culture keeps the page count as plain digits whatever the
                    // device locale is.
                    contentParts.Add(new Windows.Web.Http.HttpStringContent(uploadPackage.FrameCount.ToString(CultureInfo.InvariantCulture), UnicodeEncoding.Utf8), "page_count");
                    var inputStreamDetacher = disposables.Add(await ((IRandomAccessStreamReference)uploadPackage.Content).OpenReadAsync().AsTask(cancellationToken));
                    var contentContentPart = new Windows.Web.Http.HttpStreamContent(inputStreamDetacher);
                    contentContentPart.Headers.ContentType = new Windows.Web.Http.Headers.HttpMediaTypeHeaderValue(uploadPackage.Content.SafeGetContentType());
                    contentParts.Add(contentContentPart, "data", "document" + uploadPackage.Content.FileType);
                    // The sequence is materialized once, and the assets part is sent only when
                    // there is at least one entry, each encoded as a GUID value.
                    var assetReference = uploadPackage.AssetReference.ToList();
                    if (assetReference.Count > 0)
                    {
                        var shaingAssetContentJsonArray = new JsonArray();
                        foreach (var asset in assetReference)
                            shaingAssetContentJsonArray.Add(asset.CreateGuidValue());
                        contentParts.Add(new Windows.Web.Http.HttpStringContent(shaingAssetContentJsonArray.Stringify(), UnicodeEncoding.Utf8), "assets");
                    }
                    var thumbnails = uploadPackage.Thumbnails.ToList();
                    if (thumbnails.Count > 0)
                    {
                        var thumbnailIndexJsonArray = new JsonArray();
                        // Thumbnails are named thumb0, thumb1 and so on in list order, and
                        // thumbnail_index lists those names in the same order.
                        for (var thumbnailIndex = 0; thumbnailIndex < thumbnails.Count; thumbnailIndex++)
                        {
                            var thumbnail = thumbnails[thumbnailIndex];
                            // --------
                            var thumbnailInputStreamDetacher = disposables.Add(await ((IRandomAccessStreamReference)thumbnail).OpenReadAsync().AsTask(cancellationToken));
                            var thumbnailName = string.Format(CultureInfo.InvariantCulture, "thumb{0}", thumbnailIndex);
                            var thumbnailContentPart = new Windows.Web.Http.HttpStreamContent(thumbnailInputStreamDetacher);
                            thumbnailContentPart.Headers.ContentType = new Windows.Web.Http.Headers.HttpMediaTypeHeaderValue(thumbnail.SafeGetContentType());
                            contentParts.Add(thumbnailContentPart, thumbnailName, thumbnailName + thumbnail.FileType);
                            thumbnailIndexJsonArray.Add(thumbnailName.SafeCreateStringValue());
                        }
                        var thumbnailIndexContentPart = new Windows.Web.Http.HttpStringContent(thumbnailIndexJsonArray.Stringify(), UnicodeEncoding.Utf8);
                        contentParts.Add(thumbnailIndexContentPart, "thumbnail_index");
                    }
                    var capabilities = userToken.GetCapabilities();
                    // Annotations are added only when the server reports attachment support and
                    // the package has annotations. Otherwise they are left out without any error.
                    // They use the same FrameCount that is sent as page_count.
                    if (capabilities.IsDocumentAttachmentSupported)
                    {
                        if (uploadPackage.Annotations != null)
                            await AddAnnotationPackageToContentPartsAsync(disposables, contentParts, uploadPackage.FrameCount, uploadPackage.Annotations, cancellationToken);
                    }
                    return await _httpClient.HookPostAsync(uri, contentParts, cancellationToken, progress);
                }
            };
            var createResult = await RunPersonalUserFunctionAsync(uploader, user, cancellationToken);
            var createdObjectId = await ExtractCreatedObjectIdAsync(createResult);
            return createdObjectId;
        }
    }
}

#pragma warning restore 1591
