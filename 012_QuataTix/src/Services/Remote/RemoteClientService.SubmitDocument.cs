/*
 * Uploads a document submission for a course as one multipart HTTP POST and returns the
 * server-assigned document id. Both public methods build the same form: the auth token, the page
 * count, the document stream, a JSON list of asset GUIDs, optional numbered thumbnail parts with
 * an index of their names, and optional annotation parts. Each request runs inside
 * RunPersonalUserFunctionAsync, which supplies the user token and the cancellation token that the
 * lambda uses. Every opened stream is registered with a Disposables scope that stays alive until
 * the POST has been awaited. The response is then checked for success, logged and parsed for
 * "document_id".
 */
using Bing.Maps;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Models.Documents;
using QuataTix.Models.Remote;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Security.Cryptography;
using Windows.Security.Cryptography.Core;
using Windows.Storage;
using Windows.Storage.AccessCache;
using Windows.Storage.Streams;
using Windows.Web.Http;
using Windows.Web.Http.Headers;
using Windows.Web.Http.Filters;
using Windows.ApplicationModel.Core;

namespace QuataTix.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// Returns the parsed "document_id", or 0 when the response body is not a JSON object. A
        /// non-success status is passed to EnsureSuccessStatusCode before the body is read.
        /// </summary>
        public async Task<long> SubmitDocumentAsync(ISubmitUploadPackage uploadPackage, long submissionNumber, ISignedInUserCore user, IProgress<AmountOfDataTransferred> progress, CancellationToken cancellationToken)
        {
            // The lambda's response is returned out of RunPersonalUserFunctionAsync, and the outer
            // using disposes it once parsing is done.
            using (var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                // The template's {0} and {1} take the course id and the submission number, in that
                // order.
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{0}/submissions/{1}", uploadPackage.CourseId, submissionNumber);

                var content = new HttpMultipartFormDataContent();
                content.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
                // InvariantCulture keeps the count as plain digits whatever the device locale.
                content.Add(new HttpStringContent(uploadPackage.FrameCount.ToString(CultureInfo.InvariantCulture)), "page_count");

                // Streams opened below are read while the request is sent. The using block ends
                // only after HookPostAsync is awaited, so they stay open for the whole upload.
                using (var disposables = new Disposables())
                {
                    var contentStream = disposables.Add(await uploadPackage.Content.OpenReadAsync().AsTask(cancelToken));
                    var documentContent = new HttpStreamContent(contentStream);
                    documentContent.Headers.ContentType = new HttpMediaTypeHeaderValue(uploadPackage.Content.SafeGetContentType());
                    // The part's file name is "document" plus the content's FileType; a FileType
                    // of ".pdf" gives "document.pdf".
                    content.Add(documentContent, "data", "document" + uploadPackage.Content.FileType);

                    // An empty asset list still sends the "assets" field, as the JSON text "[]".
                    var assetReferences = uploadPackage.AssetReference.ToList();
                    var assetMatrix = new JsonArray();
                    foreach (var reference in assetReferences)
                    {
                        assetMatrix.Add(reference.CreateGuidValue());
                    }
                    content.Add(new HttpStringContent(assetMatrix.Stringify()), "assets");

                    // thumbnail データの追加
                    var thumbnails = uploadPackage.Thumbnails.ToList();
                    // With no thumbnails, neither the thumbnail parts nor the "thumbnail_index"
                    // field is sent.
                    if (0 < thumbnails.Count)
                    {
                        var order_table = new JsonArray();
                        for (int i = 0; i < thumbnails.Count; ++i)
                        {
                            var file = thumbnails[i];
                            var imageStream = disposables.Add(await file.OpenReadAsync().AsTask(cancelToken));
                            // Part names follow list position: with three thumbnails the parts are
                            // thumb0, thumb1 and thumb2.
                            var idPrefix = string.Format(CultureInfo.InvariantCulture, "thumb{0}", i);
                            var imageContent = new HttpStreamContent(imageStream);
                            imageContent.Headers.ContentType = new HttpMediaTypeHeaderValue(file.SafeGetContentType());
                            content.Add(imageContent, idPrefix, idPrefix + file.FileType);
                            // The index array repeats the part names in list order, so with two
                            // thumbnails "thumbnail_index" is ["thumb0","thumb1"].
                            order_table.Add(idPrefix.SafeCreateStringValue());
                        }
                        content.Add(new HttpStringContent(order_table.Stringify()), "thumbnail_index");
                    }

                    var capabilities = userToken.GetCapabilities();
                    // Annotations are added only when the token's capabilities report attachment
                    // support and the package has annotations; otherwise they are left out without
                    // any error.
                    if (capabilities.IsDocumentAttachmentSupported && (uploadPackage.Annotations != null))
                    {
                        // The Disposables scope is passed along so that streams opened for
                        // annotation parts also stay open until the POST finishes.
                        await AddAnnotationPackageToContentPartsAsync(disposables, content, uploadPackage.FrameCount, uploadPackage.Annotations, cancelToken);
                    }

                    // The progress reporter goes to HookPostAsync, so it reports transfer of the
                    // whole multipart body.
                    return await _httpClient.HookPostAsync(uri, content, cancelToken, progress);
                }
            }, user, cancellationToken))
            {
                EnsureSuccessStatusCode(response);
                var responseText = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(responseText);

                var info = default(JsonObject);
                // TryParse avoids an exception on a non-JSON body, and the method falls back to 0
                // in that case.
                return JsonObject.TryParse(responseText, out info) ? info.SafeGetNamedInt64("document_id") : 0;
            }
        }

        /// <summary>
        /// Builds and sends the same request as SubmitDocumentAsync and parses the reply the same
        /// way. Only the parameter order differs, with the user first and progress last.
        /// </summary>
        public async Task<long> SubmitDocumentToSelectedAsync(ISignedInUserCore user, ISubmitUploadPackage uploadPackage, long submissionNumber, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            using (var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                // The course id fills {0} and the submission number fills {1}, as in
                // SubmitDocumentAsync.
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{0}/submissions/{1}", uploadPackage.CourseId, submissionNumber);
                var content = new HttpMultipartFormDataContent();
                content.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
                content.Add(new HttpStringContent(uploadPackage.FrameCount.ToString(CultureInfo.InvariantCulture)), "page_count");

                // As above, the streams collected here must outlive the awaited POST.
                using (var disposables = new Disposables())
                {
                    var contentStream = disposables.Add(await uploadPackage.Content.OpenReadAsync().AsTask(cancelToken));
                    var documentContent = new HttpStreamContent(contentStream);
                    documentContent.Headers.ContentType = new HttpMediaTypeHeaderValue(uploadPackage.Content.SafeGetContentType());
                    content.Add(documentContent, "data", "document" + uploadPackage.Content.FileType);

                    var assetReferences = uploadPackage.AssetReference.ToList();
                    var assetMatrix = new JsonArray();
                    foreach (var reference in assetReferences)
                    {
                        assetMatrix.Add(reference.CreateGuidValue());
                    }
                    content.Add(new HttpStringContent(assetMatrix.Stringify()), "assets");

                    // サムネールは追加する
                    var thumbnails = uploadPackage.Thumbnails.ToList();
                    // When the list is empty, the "thumbnail_index" field is omitted entirely.
                    if (0 < thumbnails.Count)
                    {
                        var thumbnailIndexes = new JsonArray();
                        for (int i = 0; i < thumbnails.Count; ++i)
                        {
                            var file = thumbnails[i];
                            var bitmapStream = disposables.Add(await file.OpenReadAsync().AsTask(cancelToken));
                            var idPrefix = string.Format(CultureInfo.InvariantCulture, "thumb{0}", i);
                            var thumbnailContent = new HttpStreamContent(bitmapStream);
                            thumbnailContent.Headers.ContentType = new HttpMediaTypeHeaderValue(file.SafeGetContentType());
                            content.Add(thumbnailContent, idPrefix, idPrefix + file.FileType);
                            // Index entries match the thumbN part names added just above, one per
                            // thumbnail, in the same order.
                            thumbnailIndexes.Add(idPrefix.SafeCreateStringValue());
                        }
                        content.Add(new HttpStringContent(thumbnailIndexes.Stringify()), "thumbnail_index");
                    }

                    var capabilities = userToken.GetCapabilities();
                    // Both the capability flag and non-null annotations are required before
                    // annotation parts are added.
                    if (capabilities.IsDocumentAttachmentSupported && (uploadPackage.Annotations != null))
                    {
                        await AddAnnotationPackageToContentPartsAsync(disposables, content, uploadPackage.FrameCount, uploadPackage.Annotations, cancelToken);
                    }

                    return await _httpClient.HookPostAsync(uri, content, cancelToken, progress);
                }
            }, user, cancellationToken))
            {
                // A failed status is handled before the body is read or parsed.
                EnsureSuccessStatusCode(response);
                var responseText = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(responseText);
                var info = default(JsonObject);
                // Returns 0 when the response body cannot be parsed as a JSON object.
                return JsonObject.TryParse(responseText, out info) ? info.SafeGetNamedInt64("document_id") : 0;
            }
        }
    }
}
