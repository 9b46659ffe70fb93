/*
 * Pushes a page's ink attachment layer to the server as a JSON PATCH and returns the generation
 * number the server reports; it also uploads a page's annotation thumbnail as a multipart POST.
 * Each method builds its request inside a lambda that receives a signed-in token. It hands that
 * lambda, with the user, to RunPersonalUserFunctionAsync and then checks the response that comes
 * back. The thumbnail upload carries a generation value, matching the kind of number the layer
 * push returns.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Web.Http;
using Windows.Web.Http.Headers;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using DravoNiaDX;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Serializing;


namespace QuataTix.Logic.Services.Remote
{
    /// <summary>
    /// サーバーと通信を行うのに必要な機能を提供するサービスクラス。
    /// </summary>
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// ドキュメント付属データレイヤーを同期します。
        /// </summary>
        /// <param name="targetLayer">同期するデータレイヤーのタイプ。</param>
        /// <param name="documentId">同期対象のドキュメントID。</param>
        /// <param name="page">同期対象のページ。</param>
        /// <param name="dataSet">同期するドキュメント付属データレイヤング情報。</param>
        /// <param name="cancellationToken">キャンセル要求通知を受け付けるキャンセルトークン。</param>
        /// <param name="progress">転送状況を通知する進行状況ハンドラ。</param>
        /// <param name="user">対象サーバーのユーザー情報。</param>
        /// <returns>
        /// 世代番号を引数に指定する非同期操作。
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public async Task<long> PushDocumentAttachmentLayerAsync(DocumentAttachmentLayerType targetLayer, long documentId,
            int page, IInkObjectDataSet dataSet, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress, ISignedInUserCore user)
        {
            // The request is built from the token passed into the lambda, so the server address
            // and auth token come from whatever token RunPersonalUserFunctionAsync supplies.
            Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> func = async(userToken, cancelToken) =>
            {
                var capabilities = userToken.GetCapabilities();
                // Servers whose capabilities lack attachment support are rejected before any URI
                // or payload is built, and the caller sees NotSupportedServerVersionApiException.
                if (!capabilities.IsDocumentAttachmentSupported)
                {
                    throw new NotSupportedServerVersionApiException();
                }

                var layerPath = CreateDocumentAttachmentLayerPartString(targetLayer);
                // Placeholder indexes follow argument order (0 token, 1 documentId, 2 page, 3
                // layerPath), so the path reads documents/documentId/layerPath/page. With
                // documentId 42 and page 3 it becomes /api/documents/42/<layerPath>/3, with the
                // token in the query string.
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
                                                                      "/api/documents/{1}/{3}/{2}?auth_token={0}",
                                                                      userToken.AuthToken, documentId, page, layerPath);

                // Every ink object is serialized in the data set's enumeration order; an empty set
                // still sends an empty contents array.
                var contents = new JsonArray();
                foreach (var elem in dataSet.Contents)
                {
                    var json = InkObjectSerializer.InkObjectToJson(elem);
                    contents.Add(json);
                }

                // Garbage entries are sent only as GUID values, not as serialized objects.
                var garbage = new JsonArray();

                foreach (var elem in dataSet.Garbage)
                {
                    garbage.Add(elem.CreateGuidValue());
                }

                // The payload version string is fixed, while the canvas size and ignore_base flag
                // come straight from the data set.
                var content = new JsonObject
                {
                    { "version", "1.1.0.0".SafeCreateStringValue() },
                    { "canvas", dataSet.Size.CreateSizeValue() },
                    { "ignore_base", JsonValue.CreateBooleanValue(dataSet.IgnoreBase) },
                    { "contents", contents },
                    { "garbage", garbage },
                };

                var httpContent = new HttpJsonContent(content);
                
                var asyncAction = _httpClient.HookPatchAsync(uri, httpContent, cancellationToken, progress);
                return await asyncAction;
            };

            // The response is disposed once the generation is read; EnsureSuccessStatusCode runs
            // before the body is read or parsed.
            using (var response = await RunPersonalUserFunctionAsync(func, user, cancellationToken))
            {
                EnsureSuccessStatusCode(response);

                var str = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(str);
                // JsonObject.Parse throws if the logged body is not a JSON object.
                var obj = JsonObject.Parse(str);

                // A response without a generation member yields the fallback 0 passed here.
                var generation = obj.SafeGetNamedInt64("generation", 0);
                return generation;
            }
        }

        /// <summary>
        /// ドキュメント付属のアノテーション サムネイルを更新します。
        /// </summary>
        /// <param name="documentId">更新対象のドキュメントID。</param>
        /// <param name="page">更新対象のページ。</param>
        /// <param name="generation">サムネイルに対応するドキュメント付属注釈リソースの世代番号。</param>
        /// <param name="thumbnailFile">更新するサムネイルのファイル。</param>
        /// <param name="progress">転送状況通知ハンドラ。</param>
        /// <param name="user">対象サーバーのユーザー情報。</param>
        /// <param name="cancellationToken">キャンセル要求通知を受け付けるキャンセルトークン。</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public async Task UpdateDocumentAnnotationThumbnailAsync(long documentId, int page,
                                                                 long generation, IStorageFile thumbnailFile,
                                                                 IProgress<AmountOfDataTransferred> progress,
                                                                 ISignedInUserCore user,
                                                                 CancellationToken cancellationToken)
        {
            Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> func = async(userToken, cancelToken) =>
            {
                // The opened thumbnail stream is registered with Disposables, so it stays open
                // while the POST awaited inside this block runs and is released when the lambda
                // finishes.
                using (var disposables = new Disposables())
                {
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
                                                                          "/api/documents/{0}/annotation_layers/thumbnail/{1}",
                                                                          documentId, page);

                    var content = new HttpMultipartFormDataContent();
                    // Unlike the layer push, the auth token travels as a multipart form field
                    // rather than in the query string.
                    content.Add(new HttpStringContent(userToken.AuthToken, UnicodeEncoding.Utf8), "auth_token");
                    content.Add(new HttpStringContent(generation.ToString(CultureInfo.InvariantCulture), UnicodeEncoding.Utf8), "generation");

                    var inputStream = disposables.Add(await thumbnailFile.OpenReadAsync().AsTask(cancelToken));
                    var streamContent = new HttpStreamContent(inputStream);
                    streamContent.Headers.ContentType = new HttpMediaTypeHeaderValue(thumbnailFile.SafeGetContentType());
                    // The part's file name is "thumb" plus the file's extension; a .png file, for
                    // example, is sent as thumb.png, with the file's content type set on the part.
                    content.Add(streamContent, "data", "thumb" + thumbnailFile.FileType);
                    
                    var asyncAction = _httpClient.HookPostAsync(uri, content, cancelToken, progress);
                    return await asyncAction;
                }
            };

            try
            {
                using (var response = await RunPersonalUserFunctionAsync(func, user, cancellationToken))
                {
                    switch (response.StatusCode)
                    {
                        // A 400 response is not treated as a failure: its body is logged and the
                        // method returns normally.
                        case HttpStatusCode.BadRequest:
                            var errorText = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                            Log.Debug(errorText);
                            break;

                        default:
                            EnsureSuccessStatusCode(response);

                            // The success body is read and logged only while a debugger is
                            // attached; otherwise it is left unread.
                            if (System.Diagnostics.Debugger.IsAttached)
                            {
                                var content = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                                Log.Debug(content);
                            }
                            break;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown before the general handler, so the handler below never
                // inspects it.
                throw;
            }
            catch (Exception ex)
            {
                // A bad request that arrives as an exception instead of a status code is likewise
                // logged and swallowed; every other error propagates.
                if (ex.HResult == HResults.HTTP_E_STATUS_BAD_REQUEST)
                {
                    Log.Warn("HTTP_E_STATUS_BAD_REQUEST");
                    return;
                }

                throw;
            }
        }
    }
}
