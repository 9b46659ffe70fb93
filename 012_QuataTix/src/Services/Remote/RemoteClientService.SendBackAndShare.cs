/*
 * Uploads a document to the server and returns the document id from the JSON reply. It can send
 * the document back through another overload, or share it to a course as a multipart form. Sharing
 * builds the form inside a callback passed to RunPersonalUserFunctionAsync, which supplies the
 * user token for the address, the auth field and the capability check. Streams opened for the form
 * go into a Disposables list that stays alive until the awaited post returns.
 */
#pragma warning disable 1591

using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Storage;
using Windows.Web.Http;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Models.Remote;
using DravoNiaPdf;

namespace QuataTix.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// Uploads the document sent back, with its assets, thumbnails and annotations, and returns
        /// the new document id, or 0 when the reply is not a JSON object or has no "document_id".
        /// </summary>
        public async Task<long> SendBackDocumentAsync(ISignedInUserCore user, ISendBackUploadPackage uploadPackage,
            CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            // The response is disposed when the using block ends, so its body has to be read
            // inside the block.
            using (var response = await SendBackDocumentAsync(uploadPackage, cancellationToken, progress, null, user))
            {
                EnsureSuccessStatusCode(response);
                var responseAsString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(responseAsString);
                JsonObject json;
                // Text that does not parse as a JSON object yields 0 instead of an exception, so
                // callers must read 0 as "no id".
                if (!JsonObject.TryParse(responseAsString, out json))
                {
                    return 0;
                }
                var documentId = json.SafeGetNamedInt64("document_id", 0);
                return documentId;
            }
        }
        
        /// <summary>
        /// Shares the package to the course given by uploadPackage.CourseId. Returns the id from
        /// the reply in the same way as SendBackDocumentAsync.
        /// </summary>
        public async Task<long> ShareDocumentAsync(ISignedInUserCore user, IShareUploadPackage uploadPackage,
            CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            using (var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                // Disposing this list closes every stream added below it. The post is awaited
                // inside the block, so those streams stay readable until the upload finishes.
                using (var disposeList = new Disposables())
                {
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
                        "/api/courses/{0}/share", uploadPackage.CourseId);
                    // page_count is formatted with the invariant culture, so the digits do not
                    // depend on the user's locale.
                    var multipart = new HttpMultipartFormDataContent
                    {
                        { new HttpStringContent(userToken.AuthToken), "auth_token" },
                        { new HttpStringContent(uploadPackage.SendTo), "send_to" },
                        { new HttpStringContent(uploadPackage.FrameCount.ToString(CultureInfo.InvariantCulture)), "page_count" },
                    };

                    var uploadStream =
                        disposeList.Add(await uploadPackage.Content.OpenReadAsync().AsTask(cancellationToken));
                    var uploadContent = new HttpStreamContent(uploadStream);
                    uploadContent.Headers.ContentType =
                        new Windows.Web.Http.Headers.HttpMediaTypeHeaderValue(
                            uploadPackage.Content.SafeGetContentType());
                    // The file name is "document" plus the file's extension, for example
                    // document.pdf when FileType is .pdf.
                    multipart.Add(uploadContent, "data", "document" + uploadPackage.Content.FileType);

                    // The assets part is sent only when there is at least one reference. It goes
                    // as a JSON array of guid values.
                    var assetGuidList = uploadPackage.AssetReference.ToList();
                    if (assetGuidList.Count > 0)
                    {
                        var assetGuids = new JsonArray();
                        foreach (var guid in assetGuidList)
                        {
                            assetGuids.Add(guid.CreateGuidValue());
                        }
                        multipart.Add(new HttpStringContent(assetGuids.Stringify()), "assets");
                    }

                    var thumbnails = uploadPackage.Thumbnails.ToList();
                    if (thumbnails.Count > 0)
                    {
                        var filenameArray = new JsonArray();
                        for (int i = 0; i < thumbnails.Count; i++)
                        {
                            var imageFile = thumbnails[i];
                            var thumbnailStream =
                                disposeList.Add(await imageFile.OpenReadAsync().AsTask(cancellationToken));
                            // Part names come from each thumbnail's position, and the same names
                            // without extensions are listed in thumbnail_index. Three thumbnails
                            // give ["thumb0","thumb1","thumb2"].
                            var filename = string.Format(CultureInfo.InvariantCulture, "thumb{0}", i);
                            var thumbnailContent = new HttpStreamContent(thumbnailStream);
                            thumbnailContent.Headers.ContentType =
                                new Windows.Web.Http.Headers.HttpMediaTypeHeaderValue(
                                    imageFile.SafeGetContentType());
                            multipart.Add(thumbnailContent, filename, filename + imageFile.FileType);
                            filenameArray.Add(filename.SafeCreateStringValue());
                        }
                        var thumbnailIndex = new HttpStringContent(filenameArray.Stringify());
                        multipart.Add(thumbnailIndex, "thumbnail_index");
                    }

                    var capabilities = userToken.GetCapabilities();
                    // Annotations are added only when this token's capabilities allow document
                    // attachments and the package has annotations. Otherwise they are left out
                    // without any error.
                    if (capabilities.IsDocumentAttachmentSupported &&
                        uploadPackage.Annotations != null)
                    {
                        await
                            AddAnnotationPackageToContentPartsAsync(disposeList, multipart, uploadPackage.FrameCount,
                                uploadPackage.Annotations, cancellationToken);
                    }

                    // Progress reports go to the caller's reporter while the form is posted.
                    return await _httpClient.HookPostAsync(uri, multipart, cancellationToken, progress);
                }
            }, user, cancellationToken))
            {
                // The body is logged at debug level and then parsed for document_id.
                EnsureSuccessStatusCode(response);
                var responseAsString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(responseAsString);
                JsonObject json;
                if (!JsonObject.TryParse(responseAsString, out json))
                {
                    return 0;
                }
                var documentId = json.SafeGetNamedInt64("document_id", 0);
                return documentId;
            }
        }
    }
}

#pragma warning restore 1591
