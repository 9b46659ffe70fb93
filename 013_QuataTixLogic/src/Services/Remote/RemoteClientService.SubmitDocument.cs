/*
 * Uploads a document with its thumbnails, asset keys and optional annotations to the server as one
 * multipart POST, either as a new course submission or against an existing submission number, and
 * returns the document id the server reports. Each method hands a request-building callback to
 * RunPersonalUserFunctionAsync, which supplies the user token and a cancellation token. The
 * callback opens the file streams, registers them with a Disposables scope, builds the form and
 * awaits the post. The response is then checked, logged and parsed, and it is disposed in a
 * finally block whichever way the method exits.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Web.Http;
using Windows.Web.Http.Headers;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Services.Remote
{
    #region class RemoteClientService

    /// <summary>
    /// サーバーへのリモートアクセスによる QuataTix の各種機能を実行するサービスを提供します。
    /// </summary>
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        #region method SubmitDocumentAsync

#pragma warning disable 1998

        /// <summary>
        /// Returns the "document_id" from the server's reply, or 0 when the body is not a JSON
        /// object or lacks that value.
        /// </summary>
        public async Task<long> SubmitDocumentAsync(ISubmitUploadPackage uploadPackage, IProgress<AmountOfDataTransferred> progress, ISignedInUserCore user, CancellationToken cancellationToken = default(CancellationToken))
        {
            HttpResponseMessage response = null;
            try
            {
                // The callback receives the user's token and its own cancellation token, which
                // every await inside uses in place of the method's cancellationToken.
                response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
                {
                    // The course id is substituted into the path, so course 42 posts to
                    // /api/courses/42/submit on the server named by the token.
                    var submitApiUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{0}/submit", uploadPackage.CourseId);

                    var content = new HttpMultipartFormDataContent();
                    // The auth token is sent as a form field as well as being used to build the
                    // address.
                    content.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
                    // Invariant culture keeps the count as plain digits, so 12 becomes "12"
                    // whatever the device locale.
                    content.Add(new HttpStringContent(uploadPackage.FrameCount.ToString(CultureInfo.InvariantCulture)), "page_count");

                    // The scope stays open until HookPostAsync has been awaited, so the streams it
                    // holds remain readable while the body is sent. They are also closed if
                    // opening a later file or the post throws.
                    using (var disposables = new Disposables())
                    {
                        var attachmentDocumentStream = disposables.Add(await uploadPackage.Content.OpenReadAsync().AsTask(cancelToken));
                        var documentContent = new HttpStreamContent(attachmentDocumentStream);
                        documentContent.Headers.ContentType = new HttpMediaTypeHeaderValue(uploadPackage.Content.SafeGetContentType());
                        // The part's file name keeps the source file's extension, so a .pdf upload
                        // is sent as "document.pdf" under the field "data".
                        content.Add(documentContent, "data", "document" + uploadPackage.Content.FileType);

                        // ToList enumerates the references once, so the count check and the loop
                        // see the same items.
                        var assetKeys = uploadPackage.AssetReference.ToList();
                        // With no asset references, the "assets" field is left out entirely.
                        if (assetKeys.Count > 0)
                        {
                            var unpinnedToAssetKey = new JsonArray();
                            foreach (var assetKey in assetKeys)
                            {
                                // Each key becomes a GUID value in a JSON array, which is sent as
                                // a single string field.
                                unpinnedToAssetKey.Add(assetKey.CreateGuidValue());
                            }

                            content.Add(new HttpStringContent(unpinnedToAssetKey.Stringify()), "assets");
                        }

                        var thumbnails = uploadPackage.Thumbnails.ToList();
                        // Thumbnails are named by position. Three .png files become parts thumb0,
                        // thumb1 and thumb2 with file names thumb0.png, thumb1.png and thumb2.png,
                        // and "thumbnail_index" carries ["thumb0","thumb1","thumb2"] in the same
                        // order.
                        if (thumbnails.Count > 0)
                        {
                            var thumbnailIndex = new JsonArray();
                            for (int thumbIndex = 0; thumbIndex < thumbnails.Count; thumbIndex++)
                            {
                                var thumbnailFile = thumbnails[thumbIndex];

                                // Each thumbnail stream is registered before it is wrapped, so it
                                // is released with the scope even if a later step fails.
                                var thumbnailStream = disposables.Add(await thumbnailFile.OpenReadAsync().AsTask(cancelToken));

                                var tempFileName = string.Format(CultureInfo.InvariantCulture, "thumb{0}", thumbIndex);
                                var thumbnailContent = new HttpStreamContent(thumbnailStream);
                                thumbnailContent.Headers.ContentType = new HttpMediaTypeHeaderValue(thumbnailFile.SafeGetContentType());
                                content.Add(thumbnailContent, tempFileName, tempFileName + thumbnailFile.FileType);

                                thumbnailIndex.Add(tempFileName.SafeCreateStringValue());
                            }
                            content.Add(new HttpStringContent(thumbnailIndex.Stringify()), "thumbnail_index");
                        }

                        var capabilities = userToken.GetCapabilities();
                        // Annotations are added only when the token's capabilities report
                        // attachment support and the package carries annotations; otherwise the
                        // request goes without them.
                        if (capabilities.IsDocumentAttachmentSupported && uploadPackage.Annotations != null)
                        {
                            await AddAnnotationPackageToContentPartsAsync(disposables, content, uploadPackage.FrameCount, uploadPackage.Annotations, cancelToken);
                        }

                        // This response becomes the result of RunPersonalUserFunctionAsync, and
                        // progress is passed along to report the amount of data transferred.
                        return await _httpClient.HookPostAsync(submitApiUri, content, cancelToken, progress);
                    }
                }, user, cancellationToken);

                // The status is checked before the body is read, so parsing only runs on responses
                // that pass this check.
                EnsureSuccessStatusCode(response);

                var returnedValue = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(returnedValue);

                JsonObject respose;
                if (JsonObject.TryParse(returnedValue, out respose))
                {
                    // A missing "document_id" yields the fallback 0, the same as an unparsable
                    // body, so callers cannot tell these cases apart.
                    var submissionNumber = respose.SafeGetNamedInt64("document_id", 0);
                    return submissionNumber;
                }

                return 0;
            }
            finally
            {
                // Disposal sits in finally so the response is released after a return and after
                // exceptions from checking or reading it.
                if (response != null)
                    response.Dispose();
            }
        }

        #endregion

        #region method SubmitDocumentToSelectedAsync

#pragma warning disable 1998

        /// <summary>
        /// Builds the same form as SubmitDocumentAsync but posts it to an existing submission's
        /// address, returning the "document_id" from the reply or 0.
        /// </summary>
        public async Task<long> SubmitDocumentToSelectedAsync(ISubmitUploadPackage uploadPackage, long submissionNumber, IProgress<AmountOfDataTransferred> progress, ISignedInUserCore user, CancellationToken cancellationToken = default(CancellationToken))
        {
            HttpResponseMessage response = null;
            try
            {
                response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
                {// /api/courses/{course_id}/submissions/{documents_id}

                    // Course 42 and submission 7 give /api/courses/42/submissions/7.
                    var submitApiUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{0}/submissions/{1}", uploadPackage.CourseId, submissionNumber);

                    var content = new HttpMultipartFormDataContent();
                    content.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
                    content.Add(new HttpStringContent(uploadPackage.FrameCount.ToString(CultureInfo.InvariantCulture)), "page_count");

                    using (var disposables = new Disposables())
                    {
                        var attachmentDocumentStream = disposables.Add(await uploadPackage.Content.OpenReadAsync().AsTask(cancelToken));
                        var documentContent = new HttpStreamContent(attachmentDocumentStream);
                        documentContent.Headers.ContentType = new HttpMediaTypeHeaderValue(uploadPackage.Content.SafeGetContentType());
                        content.Add(documentContent, "data", "document" + uploadPackage.Content.FileType);


                        var assetKeys = uploadPackage.AssetReference.ToList();
                        // Unlike the new-submission path, "assets" is always sent here; with no
                        // references it carries an empty array "[]".
                        var unpinnedToAssetKey = new JsonArray();
                        foreach (var assetKey in assetKeys)
                        {
                            unpinnedToAssetKey.Add(assetKey.CreateGuidValue());
                        }

                        content.Add(new HttpStringContent(unpinnedToAssetKey.Stringify()), "assets");

                        var thumbnails = uploadPackage.Thumbnails.ToList();
                        if (thumbnails.Count > 0)
                        {
                            var thumbnailIndex = new JsonArray();
                            for (int thumbIndex = 0; thumbIndex < thumbnails.Count; thumbIndex++)
                            {
                                var thumbnailFile = thumbnails[thumbIndex];

                                var thumbnailStream = disposables.Add(await thumbnailFile.OpenReadAsync().AsTask(cancelToken));

                                var tempFileName = string.Format(CultureInfo.InvariantCulture, "thumb{0}", thumbIndex);
                                var thumbnailContent = new HttpStreamContent(thumbnailStream);
                                thumbnailContent.Headers.ContentType = new HttpMediaTypeHeaderValue(thumbnailFile.SafeGetContentType());
                                content.Add(thumbnailContent, tempFileName, tempFileName + thumbnailFile.FileType);

                                thumbnailIndex.Add(tempFileName.SafeCreateStringValue());
                            }
                            content.Add(new HttpStringContent(thumbnailIndex.Stringify()), "thumbnail_index");
                        }

                        var capabilities = userToken.GetCapabilities();
                        // The same capability gate applies as for a new submission, so annotations
                        // are skipped when attachments are not supported.
                        if (capabilities.IsDocumentAttachmentSupported && uploadPackage.Annotations != null)
                        {
                            await AddAnnotationPackageToContentPartsAsync(disposables, content, uploadPackage.FrameCount, uploadPackage.Annotations, cancelToken);
                        }

                        // The scope closes only after this await, keeping the document and
                        // thumbnail streams open for the whole upload.
                        return await _httpClient.HookPostAsync(submitApiUri, content, cancelToken, progress);
                    }
                }, user, cancellationToken);

                EnsureSuccessStatusCode(response);

                var returnedValue = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(returnedValue);

                JsonObject respose;
                if (JsonObject.TryParse(returnedValue, out respose))
                {
                    // The id is read from the reply rather than echoing submissionNumber, so the
                    // caller gets whatever value the server returns.
                    var newSubmissionNumber = respose.SafeGetNamedInt64("document_id", 0);
                    return newSubmissionNumber;
                }

                return 0;
            }
            finally
            {
                // Released here on every exit path, as in SubmitDocumentAsync.
                if (response != null)
                    response.Dispose();
            }
        }

        #endregion
    }

    #endregion
}
