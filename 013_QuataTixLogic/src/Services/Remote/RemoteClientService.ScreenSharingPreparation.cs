/*
 * Builds and sends screen-sharing requests for a course to the signed-in server, each wrapped in
 * RunPersonalUserFunctionAsync. That helper hands a user token and cancellation token to a lambda,
 * and the lambda returns the HTTP response. The upload method assembles a multipart form from the
 * document, its asset references, its thumbnails and, when the server supports attachments, its
 * annotations, then reads the new document id from the JSON reply. The two notify methods post to
 * the same ready endpoint and differ only in the state number they send (0 or 1). Each response is
 * disposed after its status code has been checked.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Security.Credentials;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.Web.Http;
using Windows.Web.Http.Headers;
using Windows.Web.Http.Filters;
using Faye;
using Faye.Threading;
using PdfViewModule;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Series;
using DravoNia.Win.Mvvm;
using DravoNia.UI;
using DravoNiaDX;
using DravoNia.UI.DX.Desktop;
using QuataTix.Logic.Controllers;
using QuataTix.Logic.Events;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Keychains;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Partial;
using QuataTix.Logic.UiModels;

#endregion

namespace QuataTix.Logic.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        #region Common Internal Methods

        /// <summary>
        /// Returns the id the server assigns to the uploaded document, or 0 when the reply has no
        /// "id" member; progress covers the transfer of the whole multipart body.
        /// </summary>
        public async Task<long> UploadScreenSharingTemporaryDocumentAsync(IScreenSharingDocumentUploadPackage uploadPackage, IProgress<AmountOfDataTransferred> progress, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            using (var http = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                // Here {0} is filled with the course id.
                var postUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{0}/screen_sharing/documents", uploadPackage.CourseId);
                var content = new HttpMultipartFormDataContent
                {
                    { new HttpStringContent(userToken.AuthToken), "auth_token" },
                    { new HttpStringContent(uploadPackage.FrameCount.ToString(CultureInfo.InvariantCulture)), "page_count" }
                };

                // Every stream opened below is registered in data, so all of them stay open until
                // HookPostAsync has been awaited and are disposed together when the block ends,
                // including when a read or the post throws.
                using (var data = new Disposables())
                {
                    var stream = data.Add(await uploadPackage.Content.OpenReadAsync().AsTask(cancelToken));
                    var dataContent = new HttpStreamContent(stream);
                    dataContent.Headers.ContentType = new HttpMediaTypeHeaderValue(uploadPackage.Content.SafeGetContentType());
                    // The part's file name joins "document" with the content's FileType, so a type
                    // of ".pdf" gives "document.pdf".
                    content.Add(dataContent, "data", "document" + uploadPackage.Content.FileType);

                    // Materialized once so the count check and the loop see the same items; an
                    // empty sequence sends no "assets" part at all.
                    var references = uploadPackage.AssetReference.ToList();
                    if (references.Count > 0)
                    {
                        // Add asset reference.
                        var assetReferenceArray = new JsonArray();
                        foreach (var reference in references)
                            assetReferenceArray.Add(reference.CreateGuidValue());
                        content.Add(new HttpStringContent(assetReferenceArray.Stringify()), "assets");
                    }

                    var thumbnails = uploadPackage.Thumbnails.ToList();
                    if (thumbnails.Count > 0) // Add thumbnails
                    {
                        var thumbnailArray = new JsonArray();
                        // Each thumbnail becomes its own part named thumbN after its position;
                        // with two PNG files the parts are thumb0.png and thumb1.png, and
                        // "thumbnail_index" carries ["thumb0","thumb1"] to give their order.
                        for (var thumbnailIndex = 0; thumbnailIndex < thumbnails.Count; thumbnailIndex++)
                        {
                            var thumbnail = thumbnails[thumbnailIndex];
                            
                            var thumbnailStream = data.Add(await thumbnail.OpenReadAsync().AsTask(cancelToken));
                            var thumbnailName = string.Format(CultureInfo.InvariantCulture, "thumb{0}", thumbnailIndex);
                            var thumbnailContent = new HttpStreamContent(thumbnailStream);
                            thumbnailContent.Headers.ContentType = new HttpMediaTypeHeaderValue(thumbnail.SafeGetContentType());
                            content.Add(thumbnailContent, thumbnailName, thumbnailName + thumbnail.FileType);
                            thumbnailArray.Add(thumbnailName.SafeCreateStringValue());
                        }
                        content.Add(new HttpStringContent(thumbnailArray.Stringify()), "thumbnail_index");
                    }

                    var capabilities = userToken.GetCapabilities();
                    // Annotations are sent only when the token's capabilities allow attachments;
                    // otherwise they are left out and the upload still proceeds.
                    if (capabilities.IsDocumentAttachmentSupported && uploadPackage.Annotations != null)
                    {
                        // Add Contents
                        await AddAnnotationPackageToContentPartsAsync(data, content, uploadPackage.FrameCount, uploadPackage.Annotations, cancelToken);
                    }

                    return await _httpClient.HookPostAsync(postUri, content, cancelToken, progress: progress);
                }
            }, user, cancellationToken))
            {
                EnsureSuccessStatusCode(http);

                // Reading the body uses the caller's cancellationToken, because the lambda's
                // cancelToken is not in scope here.
                var responseText = await http.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(responseText);

                // JsonObject.Parse throws if the reply is not a JSON object.
                var jsonObject = JsonObject.Parse(responseText); // プレーンな文字列を返却するAPIなので、SafeGetAsObjectAsync() は使えないはず

                return jsonObject.SafeGetNamedInt64("id", 0);
            }
        }

        /// <summary>
        /// Posts state 0 to the ready endpoint for the given screen.
        /// </summary>
        public async Task NotifyScreenSharingPreparingAsync(long courseId, string screenId, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            using (var http = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var capabilities = userToken.GetCapabilities();
                // The capability check throws before this request is built or sent.
                if (!capabilities.IsScreenSharingSupported)
                    throw new NotSupportedServerVersionApiException();

                // The placeholders are numbered out of argument order: {0} takes the auth token in
                // the query string, {1} the course id and {2} the screen id.
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{1}/screen_sharing/{2}/ready?auth_token={0}", userToken.AuthToken, courseId, screenId);

                var arguments = new JsonObject();
                arguments.Add("state", JsonValue.CreateNumberValue(0));
                var content = new HttpJsonContent(arguments);

                return await _httpClient.HookPostAsync(uri, content, cancelToken);
            }, user, cancellationToken))
            {
                EnsureSuccessStatusCode(http);
            }
        }

        /// <summary>
        /// Same request as NotifyScreenSharingPreparingAsync, except that the state sent is 1.
        /// </summary>
        public async Task NotifyScreenSharingReadiedAsync(long courseId, string screenId, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            using (var http = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var capabilities = userToken.GetCapabilities();
                if (!capabilities.IsScreenSharingSupported)
                    throw new NotSupportedServerVersionApiException();

                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{1}/screen_sharing/{2}/ready?auth_token={0}", userToken.AuthToken, courseId, screenId);

                var arguments = new JsonObject();
                arguments.Add("state", JsonValue.CreateNumberValue(1));
                var content = new HttpJsonContent(arguments);

                return await _httpClient.HookPostAsync(uri, content, cancelToken);
            }, user, cancellationToken))
            {
                EnsureSuccessStatusCode(http);
            }
        }
        #endregion
    }
}
