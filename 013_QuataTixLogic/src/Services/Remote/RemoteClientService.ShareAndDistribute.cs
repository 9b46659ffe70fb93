/*
 * Uploads a document file with its asset ids, thumbnails and optional annotations as one multipart
 * form post, either to the personal upload endpoint or to a course's distribute endpoint, and
 * returns the document id the server reports. Both methods pass the form building to
 * RunPersonalUserFunctionAsync as a callback that receives a user token and a cancel token, so the
 * server address, auth token and capabilities all come from that token. Streams opened for the
 * parts are registered with a Disposables scope that ends only after the post has been awaited.
 * The response is then checked, logged, parsed as JSON and disposed.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI.Desktop;
using QuataTix.Logic.Models.Remote;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.Data.Json;
using Windows.Media.Capture;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Web.Http;
using Windows.Web.Http.Headers;
using HttpMethod = Windows.Web.Http.HttpMethod;

namespace QuataTix.Logic.Services.Remote
{
    /// <summary>
    /// リモートサーバへのアクセスするための実装を提供します。
    /// </summary>
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// ドキュメントをサーバにアップロードする非同期操作を実行します。
        /// </summary>
        /// <param name="uploadPackage">ドキュメント送信時に必要となるパッケージ</param>
        /// <param name="progress">データ送受信の進捗状態の変更通知ハンドラ</param>
        /// <param name="cancellationToken">キャンセル トークン</param>
        /// <returns>ドキュメントのアップロードを行う非同期操作</returns>
        private async Task<long> ShareDocumentAsync(
            IShareUploadPackage uploadPackage, CancellationToken cancellationToken,
            IProgress<AmountOfDataTransferred> progress, ISignedInUserCore user)
        {
            // This check runs only in debug builds; in release a null package fails inside the
            // callback on first member access.
            Debug.Assert(uploadPackage != null);

            // The lambda builds and sends the request, and the response it returns is what the
            // rest of this method reads. Inside it, cancelToken is the token supplied by
            // RunPersonalUserFunctionAsync, not the outer cancellationToken.
            var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                // Streams added here must stay open until HookPostAsync has read them into the
                // request body, so the scope closes only after that await returns.
                using (var disposables = new Disposables())
                {
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/classes/personal/upload");
                    var multipart = new HttpMultipartFormDataContent();

                    // The auth token is sent as a form field, not as a request header.
                    multipart.Add(new HttpStringContent(userToken.AuthToken), "auth_token");

                    // A null group id omits the field entirely rather than sending an empty value.
                    if (uploadPackage.DocumentGroupId != null)
                        multipart.Add(new HttpStringContent(uploadPackage.DocumentGroupId.Value.ToString(CultureInfo.InvariantCulture)), "document_group_id");

                    // InvariantCulture keeps the number free of culture-specific formatting.
                    multipart.Add(new HttpStringContent(uploadPackage.FrameCount.ToString(CultureInfo.InvariantCulture)), "page_count");

                    var stream = disposables.Add(await uploadPackage.Content.OpenReadAsync().AsTask(cancelToken));
                    var e = new HttpStreamContent(stream);
                    e.Headers.ContentType = new HttpMediaTypeHeaderValue(uploadPackage.Content.SafeGetContentType());
                    // The part's file name joins "document" with the content's FileType; for
                    // example, a FileType of ".pdf" gives "document.pdf".
                    multipart.Add(e, "data", "document" + uploadPackage.Content.FileType);

                    // Materialising the references once keeps the count check and the loop on the
                    // same items.
                    var assetList = uploadPackage.AssetReference.ToList();

                    // With no asset references the "assets" part is left out instead of sending an
                    // empty array.
                    if (assetList.Count > 0)
                    {
                        var json = new JsonArray();

                        foreach (var id in assetList)
                            json.Add(id.CreateGuidValue());

                        var content = new HttpStringContent(json.Stringify());
                        multipart.Add(content, "assets");
                    }

                    // Thumbnails are materialised once so each index i stays stable across the
                    // loop.
                    var thumbs = uploadPackage.Thumbnails.ToList();

                    if (thumbs.Count > 0)
                    {
                        var json = new JsonArray();

                        // Each thumbnail becomes a part named "thumb" plus its index, and
                        // "thumbnail_index" lists those names in order. For example, two ".png"
                        // thumbnails give parts thumb0/thumb0.png and thumb1/thumb1.png and the
                        // index ["thumb0","thumb1"].
                        for (var i = 0; i < thumbs.Count; i++)
                        {
                            var thumb = thumbs[i];

                            var thumbStream = disposables.Add(await thumb.OpenReadAsync().AsTask(cancelToken));
                            var id = string.Format(CultureInfo.InvariantCulture, "thumb{0}", i);
                            var thumbContent = new HttpStreamContent(thumbStream);
                            thumbContent.Headers.ContentType = new HttpMediaTypeHeaderValue(thumb.SafeGetContentType());
                            multipart.Add(thumbContent, id, id + thumb.FileType);
                            json.Add(id.SafeCreateStringValue());
                        }

                        var content = new HttpStringContent(json.Stringify());
                        multipart.Add(content, "thumbnail_index");
                    }

                    var capabilities = userToken.GetCapabilities();

                    // Annotations are added only when the server token reports attachment support
                    // and the package has some; otherwise they are skipped without error.
                    if (capabilities.IsDocumentAttachmentSupported && uploadPackage.Annotations != null)
                        await AddAnnotationPackageToContentPartsAsync(disposables, multipart, uploadPackage.FrameCount, uploadPackage.Annotations, cancelToken);

                    // Progress reports the amount of data transferred while the form is posted.
                    return await _httpClient.HookPostAsync(uri, multipart, cancelToken, progress);
                }
            }, user, cancellationToken);

            try
            {
                // A failure status is raised here before the body is read; the finally block still
                // disposes the response.
                EnsureSuccessStatusCode(response);

                // The body is read with the caller's cancellationToken, since the callback's token
                // is out of scope here.
                var source = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(source);

                JsonObject data;

                // A body that is not a JSON object yields 0 instead of an exception, and a missing
                // "document_id" also yields 0 through the default.
                if (JsonObject.TryParse(source, out data))
                {
                    var documentId = data.SafeGetNamedInt64("document_id", 0);
                    return documentId;
                }

                return 0;
            }
            finally
            {
                // Disposing in finally releases the response whether parsing succeeds, returns
                // early or throws.
                response.Dispose();
            }
        }

        /// <summary>
        /// ドキュメントをコースへ発行する非同期操作を実行します。
        /// </summary>
        /// <param name="uploadPackage">ドキュメント送信時に必要となるパッケージ</param>
        /// <param name="progress">データ送受信の進捗状態の変更通知ハンドラ</param>
        /// <param name="cancellationToken">キャンセル トークン</param>
        /// <returns>ドキュメントのアップロードを行う非同期操作</returns>
        private async Task<long> DistributeDocumentAsync(
            IDistributeUploadPackage uploadPackage, IProgress<AmountOfDataTransferred> progress,
            ISignedInUserCore user, CancellationToken cancellationToken)
        {
            // As in ShareDocumentAsync, this assertion is absent in release builds.
            Debug.Assert(uploadPackage != null);

            // The form built here matches ShareDocumentAsync field for field; only the endpoint
            // differs, and this method takes its parameters in a different order.
            var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                using (var disposables = new Disposables())
                {
                    // The course id is placed into the "{0}" segment of the path, so a course id
                    // of 12 targets "/api/courses/12/distribute".
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{0}/distribute", uploadPackage.CourseId);
                    var multipart = new HttpMultipartFormDataContent();

                    multipart.Add(new HttpStringContent(userToken.AuthToken), "auth_token");

                    if (uploadPackage.DocumentGroupId != null)
                        multipart.Add(new HttpStringContent(uploadPackage.DocumentGroupId.Value.ToString(CultureInfo.InvariantCulture)), "document_group_id");

                    multipart.Add(new HttpStringContent(uploadPackage.FrameCount.ToString(CultureInfo.InvariantCulture)), "page_count");

                    var stream = disposables.Add(await uploadPackage.Content.OpenReadAsync().AsTask(cancelToken));
                    var e = new HttpStreamContent(stream);
                    e.Headers.ContentType = new HttpMediaTypeHeaderValue(uploadPackage.Content.SafeGetContentType());
                    multipart.Add(e, "data", "document" + uploadPackage.Content.FileType);

                    var assetList = uploadPackage.AssetReference.ToList();

                    if (assetList.Count > 0)
                    {
                        var json = new JsonArray();

                        foreach (var id in assetList)
                            json.Add(id.CreateGuidValue());

                        var content = new HttpStringContent(json.Stringify());
                        multipart.Add(content, "assets");
                    }

                    var thumbs = uploadPackage.Thumbnails.ToList();

                    if (thumbs.Count > 0)
                    {
                        var json = new JsonArray();

                        for (var i = 0; i < thumbs.Count; i++)
                        {
                            var thumb = thumbs[i];

                            // Each thumbnail stream is registered so it stays open through the
                            // post and is closed with the scope.
                            var thumbStream = disposables.Add(await thumb.OpenReadAsync().AsTask(cancelToken));
                            var id = string.Format(CultureInfo.InvariantCulture, "thumb{0}", i);
                            var thumbContent = new HttpStreamContent(thumbStream);
                            thumbContent.Headers.ContentType = new HttpMediaTypeHeaderValue(thumb.SafeGetContentType());
                            multipart.Add(thumbContent, id, id + thumb.FileType);
                            json.Add(id.SafeCreateStringValue());
                        }

                        var content = new HttpStringContent(json.Stringify());
                        multipart.Add(content, "thumbnail_index");
                    }

                    var capabilities = userToken.GetCapabilities();

                    // Annotations need both server support and a non-null annotation package;
                    // either missing leaves the form without them.
                    if (capabilities.IsDocumentAttachmentSupported && uploadPackage.Annotations != null)
                        await AddAnnotationPackageToContentPartsAsync(disposables, multipart, uploadPackage.FrameCount, uploadPackage.Annotations, cancelToken);

                    // The scope holding the streams closes only after this awaited post completes.
                    return await _httpClient.HookPostAsync(uri, multipart, cancelToken, progress);
                }
            }, user, cancellationToken);

            try
            {
                // Failure statuses are raised before any body read, and the response is still
                // disposed in finally.
                EnsureSuccessStatusCode(response);

                var source = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(source);

                JsonObject data;

                // An unparseable body or a missing "document_id" results in 0 rather than an
                // error.
                if (JsonObject.TryParse(source, out data))
                {
                    var documentId = data.SafeGetNamedInt64("document_id", 0);
                    return documentId;
                }

                return 0;
            }
            finally
            {
                // The response is disposed on every path out of the try block.
                response.Dispose();
            }
        }
    }
}
