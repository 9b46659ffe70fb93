/*
 * Uploads per-page document data for a signed-in user to a remote server.
 * PushDocumentAttachmentLayerAsync turns an ink data set into JSON (canvas size, ignore_base flag,
 * serialized contents and garbage GUIDs), sends it with PATCH to a layer-specific URI, and returns
 * the "generation" read from the response. UpdateDocumentAnnotationThumbnailAsync posts a
 * thumbnail file as multipart form data with the auth token and a generation. It treats a 400
 * answer as success, whether it arrives as a status code or as an exception carrying the
 * bad-request HResult. Both methods build their request inside RunPersonalUserFunctionAsync, which
 * supplies the user token, and then dispose and check the response after that call returns.
 */
using Faye;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using DravoNiaDX;
using QuataTix.Exceptions;
using QuataTix.Models.Documents;
using QuataTix.Models.Remote;
using QuataTix.Serializing;
using Prism.Windows.AppModel;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Media.Imaging;
using Windows.Web.Http;
using Windows.Web.Http.Headers;

namespace QuataTix.Services.Remote
{
    /// <summary>
    /// リモートサーバのクライアントサービスを提供します。
    /// 1つのリモートサーバごとにそれぞれインスタンスが生成される想定で作られています。
    /// </summary>
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// Returns the generation number the server reports after applying the layer. Throws
        /// NotSupportedServerVersionApiException when the signed-in server lacks document
        /// attachment support.
        /// </summary>
        public async Task<long> PushDocumentAttachmentLayerAsync(
            ISignedInUserCore user,
            long documentId, int page,
            DocumentAttachmentLayerType targetLayer,
            IInkObjectDataSet dataSet,
            CancellationToken cancellationToken,
            IProgress<AmountOfDataTransferred> progress)
        {
            HttpResponseMessage response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var capabilities = userToken.GetCapabilities();

                // The capability check comes first, so no request is ever sent to a server without
                // attachment support.
                if (!capabilities.IsDocumentAttachmentSupported)
                {
                    throw new NotSupportedServerVersionApiException();
                }

                string layerString = CreateDocumentAttachmentLayerPartString(targetLayer);

                // Placeholders are {0} token, {1} document, {2} page and {3} layer, so the path
                // order is document, layer, page: document 5, page 2 gives
                // /api/documents/5/<layer>/2?auth_token=….
                var uri = userToken.ServerInformation.GetSignedInServerApiUri("/api/documents/{1}/{3}/{2}?auth_token={0}", userToken.AuthToken, documentId, page, layerString);

                JsonArray contents = new JsonArray();

                foreach (var content in dataSet.Contents)
                {
                    var item = InkObjectSerializer.InkObjectToJson(content);
                    contents.Add(item);
                }

                // Garbage entries are sent only as GUID values, not as serialized objects.
                JsonArray garbage = new JsonArray();

                foreach (var content in dataSet.Garbage)
                {
                    garbage.Add(content.CreateGuidValue());
                }

                var json = new JsonObject
                {
                    {"version", "1.1.0.0".SafeCreateStringValue()},
                    {"canvas", dataSet.Size.CreateSizeValue()},
                    {"ignore_base", JsonValue.CreateBooleanValue(dataSet.IgnoreBase)},
                    {"contents", contents},
                    {"garbage", garbage},
                };

                var jsonContent = new MutableHttpJsonContent(json);

                // Progress reports pass through to the hooked PATCH so the caller can track upload
                // size.
                return await _httpClient.HookPatchAsync(uri, jsonContent, cancellationToken, progress);
            }, user, cancellationToken);

            // Disposing here covers every path, including when EnsureSuccessStatusCode throws.
            using (response)
            {
                EnsureSuccessStatusCode(response);

                string responseString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(responseString);

                var json = JsonObject.Parse(responseString);
                // The value is taken from the response's top-level "generation" member.
                long generation = json.SafeGetNamedInt64("generation");

                return generation;
            }
        }



        /// <summary>
        /// ドキュメントページのサムネイルを、ドキュメントの添付画像『thumbnail』でアップロードします。
        /// </summary>
        /// <param name="generation">
        /// 送信するgenerationです。必ず、正しい値を送信してください。
        /// 送信するのは『送信したいサムネイルファイル』のgenerationではなく
        /// 『アップロード対象のドキュメントページの最新generation』です。
        /// </param>
        /// <remarks>
        /// 400 Bad Requestが返されても成功扱いです。
        /// </remarks>
        public async Task UpdateDocumentAnnotationThumbnailAsync(ISignedInUserCore user,
             long documentId, int page, long generation,
             IStorageFile thumbnailFile,
             CancellationToken cancellationToken,
             IProgress<AmountOfDataTransferred> progress)
        {
            try
            {
                HttpResponseMessage response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
                {
                    // The disposables scope keeps the opened file stream alive until the POST
                    // finishes, then releases it when the lambda exits.
                    using (var disposables = new Disposables())
                    {
                        var uri = userToken.ServerInformation.GetSignedInServerApiUri("/api/documents/{0}/annotation_layers/thumbnail/{1}", documentId, page);

                        var content = new HttpMultipartFormDataContent();
                        content.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
                        // Invariant culture keeps the number free of locale-specific formatting.
                        content.Add(new HttpStringContent(generation.ToString(CultureInfo.InvariantCulture)), "generation");

                        var stream = disposables.Add(await thumbnailFile.OpenReadAsync().AsTask(cancelToken));

                        var subContent = new HttpStreamContent(stream);
                        subContent.Headers.ContentType = new HttpMediaTypeHeaderValue(thumbnailFile.SafeGetContentType());
                        // The part name becomes "thumb" plus the file's extension, so a ".png"
                        // file is sent as "thumb.png".
                        content.Add(subContent, "data", "thumb" + thumbnailFile.FileType);

                        return await _httpClient.HookPostAsync(uri, content, cancelToken, progress);
                    }
                },
                    user, cancellationToken);

                using (response)
                {
                    // BadRequestが返った場合は成功扱いとする
                    if (response.StatusCode == Windows.Web.Http.HttpStatusCode.BadRequest)
                    {
                        string responseString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                        Log.Debug(responseString);

                        return;
                    }

                    EnsureSuccessStatusCode(response);

                    // The success body is read only while a debugger is attached, purely for
                    // logging.
                    if (Debugger.IsAttached)
                    {
                        string responseString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                        Log.Debug(responseString);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception exception)
            {
                // A bad request that surfaces as an exception gets the same success treatment as
                // the status check above: a warning is logged and the method returns. Any other
                // exception is rethrown.
                if (exception.HResult == HResults.HTTP_E_STATUS_BAD_REQUEST)
                {
                    Log.Warn("HTTP_E_STATUS_BAD_REQUEST");

                    return;
                }
                throw;
            }
        }
    }
}
