/*
 * Sends three screen-sharing requests for a course: uploading a temporary document as a multipart
 * form, posting a "preparing" state for a shared screen, and ending that screen with a DELETE.
 * Each method passes a lambda to RunPersonalUserFunctionAsync, which supplies the user token
 * (server information, auth token, capabilities) and a cancellation token. The response the lambda
 * returns is then checked with EnsureSuccessStatusCode inside a using block, so it is disposed
 * once the method is done with it. Only the upload reads a value from the body, the new document
 * id.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Exceptions;
using QuataTix.Models.Remote;
using Windows.Data.Json;
using Windows.Storage.Streams;
using Windows.Web.Http;
using Windows.Web.Http.Headers;

namespace QuataTix.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// Builds a multipart form of the auth token, page count, document stream, optional asset
        /// and thumbnail parts and optional annotations, posts it, and returns the "id" field of
        /// the JSON response.
        /// </summary>
        public async Task<long> UploadScreenSharingTemporaryDocumentAsync(ISignedInUserCore user, IScreenSharingDocumentUploadPackage uploadPackage, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            using (var backgroundTask = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                // Every opened stream is registered here, and the POST is awaited inside this
                // block, so the streams stay open until the body has been sent and are closed
                // afterwards.
                using (var resourceDisposables = new Disposables())
                {
                    // Only the course id fills the path; unlike the other two methods, the auth
                    // token travels as a form field rather than in the query string.
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{0}/screen_sharing/documents", uploadPackage.CourseId);

                    var content = new HttpMultipartFormDataContent();

                    // 認証タグ設定
                    content.Add(new HttpStringContent(userToken.AuthToken, UnicodeEncoding.Utf8), "auth_token");

                    // Invariant culture keeps the page count in plain digits whatever the device
                    // locale.
                    content.Add(new HttpStringContent((uploadPackage.FrameCount).ToString(CultureInfo.InvariantCulture), UnicodeEncoding.Utf8), "page_count");

                    var stream = resourceDisposables.Add(await uploadPackage.Content.OpenReadAsync().AsTask(cancelToken));
                    var streamContent = new HttpStreamContent(stream);
                    streamContent.Headers.ContentType = new HttpMediaTypeHeaderValue(uploadPackage.Content.SafeGetContentType());
                    // The part's file name is "document" followed by the content's FileType, so a
                    // ".pdf" file is sent as "document.pdf".
                    content.Add(streamContent, "data", "document" + uploadPackage.Content.FileType);

                    // The "assets" part is added only when there is at least one reference; each
                    // reference becomes a GUID value in one JSON array.
                    var assetReferences = uploadPackage.AssetReference.ToList();
                    if (assetReferences.Count > 0)
                    {
                        var assetArray = new JsonArray();
                        foreach (var id in assetReferences)
                        {
                            assetArray.Add(id.CreateGuidValue());
                        }

                        content.Add(new HttpStringContent(assetArray.Stringify(), UnicodeEncoding.Utf8), "assets");
                    }

                    var thumbnails = uploadPackage.Thumbnails.ToList();
                    if (thumbnails.Count > 0)
                    {
                        var thumbnailIndexes = new JsonArray();

                        // Thumbnail i is sent under both part name and file name "thumb{i}", and
                        // the same name is appended to thumbnail_index in order, so the third
                        // thumbnail becomes part "thumb2" and the array's third entry.
                        for (var i = 0; i < thumbnails.Count; i++)
                        {
                            var thumbnailFile = thumbnails[i]; // IStorageFile

                            var thumbnailStream = resourceDisposables.Add(await thumbnailFile.OpenReadAsync().AsTask(cancelToken));

                            var identifier = string.Format(CultureInfo.InvariantCulture, "thumb{0}", i);

                            var thumbnailContent = new HttpStreamContent(thumbnailStream);
                            thumbnailContent.Headers.ContentType = new HttpMediaTypeHeaderValue(thumbnailFile.SafeGetContentType());
                            content.Add(thumbnailContent, identifier, identifier + thumbnailFile.FileType);
                            thumbnailIndexes.Add(identifier.SafeCreateStringValue());
                        }

                        // サムネイルのインデックス
                        // ex. ["thumb0", "thumb1", "thumb2"]
                        content.Add(new HttpStringContent(thumbnailIndexes.Stringify(), UnicodeEncoding.Utf8), "thumbnail_index");
                    }

                    // アノテーション付き対応
                    var capabilities = userToken.GetCapabilities();
                    // Annotations are included only when the server reports attachment support and
                    // the package has annotations; otherwise they are left out without an error.
                    if (capabilities.IsDocumentAttachmentSupported && uploadPackage.Annotations != null)
                    {
                        await AddAnnotationPackageToContentPartsAsync(resourceDisposables, content, uploadPackage.FrameCount, uploadPackage.Annotations, cancelToken);
                    }

                    // The progress reporter passed in by the caller goes to HookPostAsync.
                    return await _httpClient.HookPostAsync(uri, content, cancelToken, progress);
                }
            }, user, cancellationToken))
            {
                // Checked before the body is read, so a failed upload never reaches the JSON
                // parsing.
                EnsureSuccessStatusCode(backgroundTask);
                var body = await backgroundTask.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(body);
                var values = JsonObject.Parse(body);
                return values.SafeGetNamedInt64("id");
            }
        }

        public async Task NotifyScreenSharingPreparingAsync(ISignedInUserCore user, long courseId, string screenId, CancellationToken cancellationToken)
        {
            // 共有を開始するように通知
            using (var backgroundTask = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var capabilities = userToken.GetCapabilities();

                // Throws before any request is built when the server lacks screen-sharing support.
                if (!capabilities.IsScreenSharingSupported)
                {
                    throw new NotSupportedServerVersionApiException();
                }

                // Placeholder order differs from the path order: {0} is the auth token in the
                // query, {1} the course and {2} the screen id.
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{1}/screen_sharing/{2}/ready?auth_token={0}", userToken.AuthToken, courseId, screenId);

                /* POST /api/courses/:course_id/screen_sharing/:session_id/ready
                  
                    Request:
                        {
                            "state": 0 // 0:preparing
                        } 
                    Response:
                        {
                        }
                  */
                var hs = new JsonObject();
                // The body is a JSON object whose only member is the numeric state.
                hs.Add("state", JsonValue.CreateNumberValue(0));
                var content = new MutableHttpJsonContent(hs);

                return await _httpClient.HookPostAsync(uri, content, cancelToken);
            }, user, cancellationToken))
            {
                EnsureSuccessStatusCode(backgroundTask);
            }
        }

        /// <summary>
        /// Sends a DELETE to the screen's URI after the same capability check as the preparing
        /// notice; the response body is only logged.
        /// </summary>
        public async Task EndScreenSharingAsync(ISignedInUserCore user, long courseId, string screenId, CancellationToken cancellationToken)
        {
            using (var backgroundTask = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var capabilities = userToken.GetCapabilities();

                if (!capabilities.IsScreenSharingSupported)
                {
                    throw new NotSupportedServerVersionApiException();
                }

                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{1}/screen_sharing/{2}?auth_token={0}", userToken.AuthToken, courseId, screenId);

                return await _httpClient.HookDeleteAsync(uri, cancelToken);
            }, user, cancellationToken))
            {
                EnsureSuccessStatusCode(backgroundTask);
                // The body is read only for logging, after the status check has passed.
                Log.Debug(await backgroundTask.Content.ReadAsStringAsync().AsTask(cancellationToken));
            }
        }
    }
}
