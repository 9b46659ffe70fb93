/*
 * Reads per-page attachment layers of a remote document over HTTP. A HEAD request reads a layer's
 * generation from the response headers, a GET fetches ink layer JSON (optionally only after a
 * given generation) and parses it, and a download writes a binary layer into a storage file. Each
 * public method runs its request in a lambda given to RunPersonalUserFunctionAsync, which supplies
 * a user token and a cancel token; the lambda checks server capabilities, builds the address from
 * CreateDocumentAttachmentLayerPartString, and returns the response for the caller to dispose. A
 * missing layer becomes 0, null or false, and cancellation is rethrown in each method.
 */
using Windows.Web.Http;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNiaDX;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Serializing;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;

namespace QuataTix.Logic.Services.Remote
{
    /// <summary>
    /// 遠隔ドキュメントへのアクセスに関するサービスです。
    /// </summary>
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// 指定したドキュメント添付の添付層のバージョン番号を取得します。
        /// サポートされないサーバーやレイヤーの場合、常に 0 を返します。
        /// </summary>
        /// <param name="layerType">添付層の種別を指定します。</param>
        /// <param name="documentId">対象となるドキュメントのIDを指定します。</param>
        /// <param name="page">対象となるドキュメントの正の整数ページ番号を指定します。</param>
        /// <param name="user">付加情報を含めるユーザーを指定します。</param>
        /// <param name="cancellationToken">キャンセル操作を通知する場合は CancellationToken を指定します。通常は CancellationToken.None を指定します。</param>
        /// <returns>バージョン番号を返します。</returns>
        public async Task<Int64> GetDocumentAttachmentLayerGenerationAsync(DocumentAttachmentLayerType layerType, Int64 documentId, Int32 page, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            // The try covers both the request and the response handling, so capability failures
            // and not-found errors raised anywhere inside are turned into a 0 result.
            try
            {
                using (var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
                    {
                        // The capability check runs before any request, so servers without
                        // attachment support get no HTTP call; the throw is caught below and
                        // becomes 0.
                        var capabilities = userToken.GetCapabilities();
                        if (!capabilities.IsDocumentAttachmentSupported)
                        {
                            throw new NotSupportedServerVersionApiException();
                        }

                        var layerPart = CreateDocumentAttachmentLayerPartString(layerType);
                        // The placeholders match the trailing arguments: {0} token, {1} document
                        // ID, {2} page, {3} layer part. For document 42 and page 3 this gives
                        // "/api/documents/42/<layer part>/3?auth_token=<token>".
                        var address = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/documents/{1}/{3}/{2}?auth_token={0}", userToken.AuthToken, documentId, page, layerPart);
                        // A HEAD request is enough because the generation is read from the
                        // headers, so no body is transferred.
                        return await _httpClient.HookHeadAsync(address, cancelToken).ConfigureAwait(false);
                    }, user, cancellationToken).ConfigureAwait(false))
                {
                    // A 404 gives generation 0, the same value as an unsupported server, so
                    // callers cannot tell these cases apart.
                    if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        return 0;
                    }
                    // Any other non-success status goes through EnsureSuccessStatusCode, and
                    // exceptions raised there reach the general catch below.
                    this.EnsureSuccessStatusCode(response);
                    Int64 result;
                    // A success response without the generation header is logged as a warning and
                    // treated like a missing layer, giving 0.
                    if (!response.Headers.TryGetDocumentAttachmentGeneration(out result))
                    {
                        Log.Warn("Generation missing.");
                        return 0;
                    }
                    return result;
                }
            }
            catch (NotSupportedServerVersionApiException)
            {
                // ルーム添付レイヤーの未サポートは想定通りのサーバーであるため、これを見つけた場合は Generation = 0 と判定
                return 0;
            }
            catch (OperationCanceledException)
            {
                // This catch must come before the catch for Exception, which would otherwise also
                // match cancellation and could swallow it.
                throw;
            }
            catch (Exception ex)
            {
                // A not-found failure can surface as an exception carrying the HTTP not-found
                // HResult instead of as a 404 response; both paths give 0.
                if (ex.HResult == HResults.HTTP_E_STATUS_NOT_FOUND)
                {
                    return 0;
                }
                throw;
            }

        }

        /// <summary>
        /// 指定したドキュメント添付の添付層の速度優先のインクデータを取得を試みます。
        /// サーバーが対応していない場合や、その他の理由で取得に失敗した場合は null を返します。
        /// 指定したバージョンと一致する場合は可能な限り高速に応答するため、大量のデータを扱う現場ではこの関数の使用を検討してください。
        /// </summary>
        /// <param name="layerType">添付層の種別を指定します。</param>
        /// <param name="generation">取得する添付層データのバージョン番号を指定します。</param>
        /// <param name="documentId">対象となるドキュメントのIDを指定します。</param>
        /// <param name="page">対象となるドキュメントの正の整数ページ番号を指定します。</param>
        /// <param name="progress">ダウンロードの進行状況を通知します。</param>
        /// <param name="user">付加情報を含めるユーザーを指定します。</param>
        /// <param name="cancellationToken">キャンセル操作を通知する場合は CancellationToken を指定します。通常は CancellationToken.None を指定します。</param>
        /// <returns>インク情報の IInkObjectDataSet を返します。Page が 1 以上の 0 ページ目 の DataSet を取得してください。</returns>
        public async Task<IInkObjectDataSet> TryFastGetDocumentAttachmentLayerAsync(DocumentAttachmentLayerType layerType, Int64 generation, Int64 documentId, Int32 page, IProgress<AmountOfDataTransferred> progress, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            // Uses the same error mapping as the generation lookup, but returns null where that
            // method returns 0.
            try
            {
                using (var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
                    {
                        var capabilities = userToken.GetCapabilities();
                        // Servers without document attachment support throw here; the outer catch
                        // turns this into the documented null result.
                        if (!capabilities.IsDocumentAttachmentSupported)
                        {
                            throw new NotSupportedServerVersionApiException();
                        }

                        var layerPart = CreateDocumentAttachmentLayerPartString(layerType);
                        // A positive generation adds after_generation. For example, generation 7,
                        // document 42 and page 3 give "/api/documents/42/<layer
                        // part>/3?after_generation=7&auth_token=<token>". A generation of 0 or
                        // less requests the whole layer.
                        var address = generation > 0 ? ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/documents/{1}/{3}/{2}?after_generation={4}&auth_token={0}", userToken.AuthToken, documentId, page, layerPart, generation) : ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/documents/{1}/{3}/{2}?auth_token={0}", userToken.AuthToken, documentId, page, layerPart);
                        // The progress reporter is passed through so callers can track the body
                        // transfer.
                        return await _httpClient.HookGetAsync(address, cancelToken, progress).ConfigureAwait(false);
                    }, user, cancellationToken).ConfigureAwait(false))
                {
                    if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        // A missing layer gives null rather than an exception.
                        return null;
                    }
                    this.EnsureSuccessStatusCode(response);
                    // Parsing happens inside the using block, so the body is read before the
                    // response is disposed. It uses the outer cancellationToken, not the token
                    // given to the lambda.
                    var dataSet = await this.ParseDocumentAttachmentLayerAsync(response, cancellationToken).ConfigureAwait(false);
                    return dataSet;
                }
            }
            catch (NotSupportedServerVersionApiException)
            {
                // An unsupported server gives the same null result as a missing layer.
                return null;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // An exception with the not-found HResult is handled like the 404 response above.
                if (ex.HResult == HResults.HTTP_E_STATUS_NOT_FOUND)
                {
                    return null;
                }
                throw;
            }

        }

        /// <summary>
        /// 指定したドキュメント添付の添付層の速度優先のインクデータを取得を試みます。
        /// </summary>
        /// <param name="response">取得したレスポンスを指定します。</param>
        /// <param name="cancellationToken">キャンセル操作を通知する場合は CancellationToken を指定します。通常は CancellationToken.None を指定します。</param>
        /// <returns>インク情報の IInkObjectDataSet を返します。Page が 1 以上の 0 ページ目 の DataSet を取得してください。</returns>
        private async Task<IInkObjectDataSet> ParseDocumentAttachmentLayerAsync(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            // The whole body is read into one string before deserializing.
            // AsTask(cancellationToken) lets the read itself be cancelled.
            var jsonString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken).ConfigureAwait(false);
            // The deserializer's result is returned unchanged to the caller.
            var dataSet = await InkObjectDeserializer.TryJsonToInkObjectDataSetAsync(jsonString, cancellationToken).ConfigureAwait(false);
            return dataSet;
        }

        /// <summary>
        /// 指定したドキュメント添付の確定済の添付層のデータをストレージファイルに取得します。
        /// ここで可能な添付層は音声や動画などのバイナリ添付層であり、ドキュメント本体の添付層は取得できません。
        /// 取得したバイナリデータは audio/mp4 や video/mp4 のコンテントタイプで保存されているため、
        /// 保存先となる StorageFile の拡張子はこれらに対応した .mp4 / .m4a / .aac などを使用してください。
        /// </summary>
        /// <param name="layerType">添付層の種別を指定します。</param>
        /// <param name="documentId">対象となるドキュメントのIDを指定します。</param>
        /// <param name="page">対象となるドキュメントの正の整数ページ番号を指定します。</param>
        /// <param name="storageFile">取得するバイナリデータを保存する StorageFile を指定します。</param>
        /// <param name="progress">ダウンロードの進行状況を通知します。</param>
        /// <param name="user">付加情報を含めるユーザーを指定します。</param>
        /// <param name="cancellationToken">キャンセル操作を通知する場合は CancellationToken を指定します。通常は CancellationToken.None を指定します。</param>
        /// <returns>ダウンロードに成功したら true 、ドキュメント添付が存在しないため処理をスキップした場合は false を返します。</returns>
        public async Task<bool> TryGetDocumentAttachmentLayerAsync(DocumentAttachmentLayerType layerType, Int64 documentId, Int32 page, IStorageFile storageFile, IProgress<AmountOfDataTransferred> progress, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            // Unlike the two methods above, there is no separate catch for
            // NotSupportedServerVersionApiException. That exception reaches the general handler
            // and propagates unless its HResult equals the not-found code.
            try
            {
                using (var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
                    {
                        var capabilities = userToken.GetCapabilities();
                        if (!capabilities.IsDocumentAttachmentSupported)
                        {
                            throw new NotSupportedServerVersionApiException();
                        }

                        var layerPart = CreateDocumentAttachmentLayerPartString(layerType);
                        var address = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/documents/{1}/{3}/{2}?auth_token={0}", userToken.AuthToken, documentId, page, layerPart);
                        // The layer is written directly into storageFile with overwrite set to
                        // false, and progress reports the transfer.
                        return await _httpClient.HookClientDownloadAsync(address, storageFile, overwrite: false, cancelToken: cancelToken, progress: progress).ConfigureAwait(false);
                    }, user, cancellationToken).ConfigureAwait(false))
                {
                    if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        // A 404 gives false, the documented "no attachment, skipped" result.
                        return false;
                    }
                    // EnsureSuccessDownloadResponseCode maps the response to a
                    // DownloadResponseCode. Only Ok returns true. Processing raises
                    // DownloadWaitingForReadiedException instead of returning, which keeps false
                    // reserved for a missing layer. Any other code raises UnexpectedException.
                    switch (this.EnsureSuccessDownloadResponseCode(response))
                    {
                        case DownloadResponseCode.Ok:
                            return true;
                        case DownloadResponseCode.Processing:
                            throw new DownloadWaitingForReadiedException();
                        default:
                            throw new UnexpectedException();
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown before the general catch can inspect it.
                throw;
            }
            catch (Exception ex)
            {
                // Exceptions with the not-found HResult give false; all others, including the two
                // raised in the switch above, propagate.
                if (ex.HResult == HResults.HTTP_E_STATUS_NOT_FOUND)
                {
                    return false;
                }
                throw;
            }

        }
    }
}
