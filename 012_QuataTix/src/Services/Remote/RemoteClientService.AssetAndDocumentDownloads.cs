/*
 * Downloads assets, documents and their thumbnails from the server into a caller-supplied storage
 * file, and reads a document thumbnail's generation number through a HEAD request. Every call runs
 * its request as a lambda passed to RunPersonalUserFunctionAsync, which hands it the signed-in
 * user's token and a cancellation token. The lambda builds the URI with the auth token as
 * placeholder {0} and the ids after it. Each download then maps
 * EnsureSuccessDownloadResponseCode's result: Ok returns the response wrapped in
 * HttpClinetResponseInformation, Processing throws DownloadWaitingForReadiedException, and
 * anything else throws UnexpectedException.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Models.Remote;

namespace QuataTix.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <inheritdoc />
        public async Task<IResponseInformation> DownloadAssetAsync(
            ISignedInUserCore user,
            Guid assetId,
            IStorageFile storageFile,
            CancellationToken cancellationToken,
            IProgress<AmountOfDataTransferred> progress)
        {
            // The URI is built inside the lambda from the userToken it receives, so the server
            // address and auth token come from RunPersonalUserFunctionAsync rather than from this
            // method.
            var response = await RunPersonalUserFunctionAsync(
                async (userToken, cancelToken) =>
                {
                    // 404 (Not Found) : Asset 無い状態 / 403 (Forbidden) は無いはず
                    // 指定 asset_id の取得
                    var requestUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/assets/{1}?auth_token={0}", userToken.AuthToken, assetId);
                    // The body is written into storageFile and progress is passed straight
                    // through. The third argument is false here and in the document thumbnail
                    // download, and true in the asset thumbnail and document downloads.
                    return await _httpClient.HookClientDownloadAsync(requestUri, storageFile, false, cancelToken, progress).ConfigureAwait(false);
                },
                user,
                cancellationToken).ConfigureAwait(false);
            // Attaching ties the response to this using block. If an exception leaves the block,
            // the response is disposed with it. The Ok branch detaches it first so it outlives the
            // block inside the returned object.
            using (var responseLifetime = Detachable.Attach(response))
            {
                // Only Ok returns normally; every other code ends in an exception, so callers
                // never receive a response for a file that is not ready.
                switch (EnsureSuccessDownloadResponseCode(responseLifetime.Ref))
                {
                    case DownloadResponseCode.Ok:
                        // Detach must happen before the using block ends; otherwise the returned
                        // wrapper would hold a disposed response.
                        return new HttpClinetResponseInformation(responseLifetime.Detach());

                    case DownloadResponseCode.Processing:
                        // The not-ready state is reported as an exception instead of a result, so
                        // the caller has to handle it separately from other failures.
                        throw new DownloadWaitingForReadiedException();

                    default:
                        throw new UnexpectedException();
                }
            }
        }

        /// <inheritdoc />
        public async Task<IResponseInformation> DownloadAssetThumbnailAsync(
            ISignedInUserCore user,
            Guid assetId,
            ThumbnailSize thumbnailSize,
            uint index,
            IStorageFile storageFile,
            CancellationToken cancellationToken,
            IProgress<AmountOfDataTransferred> progress)
        {
            /*
             * 下記の仕様は未公開のそれです。
             * すべてのユーザー・ライセンスで利用可能な API です。
             * API には異なるサイズのサムネイルが用意されているので、指定されたサイズに応じて最も近いサイズのサムネイルを返却するようにしてください。
             * 
             * Method 	URI 	クエリタイプ 	その他のヘッダー 	戻り値タイプ
             * GET 	<context_path>/api/assets/{asset_id}/thumbnail/{index}/{thumnail_size}?auth_token=<認証トークン>
             *      - index: サムネイルの番号（0 から）
             *      - thumbnail_size: 0 は原寸 / 1 は小さいサイズ / 2は 原寸以上のサイズを指定したいときに利用してください。
             *      application/octet-stream
             */
            var response = await RunPersonalUserFunctionAsync(
                async (userToken, cancelToken) =>
                {
                    // For an asset A, index 0 and a size string S, the path becomes
                    // /api/assets/A/thumbnail/0/S with the token in the query string. Placeholder
                    // {0} is the token even though it appears last in the template.
                    var requestUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/assets/{1}/thumbnail/{2}/{3}?auth_token={0}", userToken.AuthToken, assetId, index, ThumbnailSizeToUriString(thumbnailSize));
                    return await _httpClient.HookClientDownloadAsync(requestUri, storageFile, true, cancelToken, progress).ConfigureAwait(false);
                },
                user,
                cancellationToken).ConfigureAwait(false);
            // Same ownership pattern as the asset download: the response is released on the
            // throwing branches and handed over only on Ok.
            using (var responseLifetime = Detachable.Attach(response))
            {
                switch (EnsureSuccessDownloadResponseCode(responseLifetime.Ref))
                {
                    case DownloadResponseCode.Ok:
                        return new HttpClinetResponseInformation(responseLifetime.Detach());

                    case DownloadResponseCode.Processing:
                        throw new DownloadWaitingForReadiedException();

                    default:
                        throw new UnexpectedException();
                }
            }
        }

        /// <inheritdoc />
        public async Task<IResponseInformation> DownloadDocumentAsync(
            ISignedInUserCore user,
            long documentId,
            IStorageFile storageFile,
            CancellationToken cancellationToken,
            IProgress<AmountOfDataTransferred> progress)
        {
            // Documents are addressed by a long id rather than the Guid used for assets, but the
            // request and response handling are otherwise the same.
            var response = await RunPersonalUserFunctionAsync(
                async (userToken, cancelToken) =>
                {
                    // 404 (Not Found) : Asset 無い状態 / 403 (Forbidden) は無いはず
                    var requestUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/documents/{1}?auth_token={0}", userToken.AuthToken, documentId);
                    return await _httpClient.HookClientDownloadAsync(requestUri, storageFile, true, cancelToken, progress).ConfigureAwait(false);
                },
                user,
                cancellationToken).ConfigureAwait(false);
            using (var responseLifetime = Detachable.Attach(response))
            {
                switch (EnsureSuccessDownloadResponseCode(responseLifetime.Ref))
                {
                    case DownloadResponseCode.Ok:
                        return new HttpClinetResponseInformation(responseLifetime.Detach());

                    case DownloadResponseCode.Processing:
                        throw new DownloadWaitingForReadiedException();

                    default:
                        throw new UnexpectedException();
                }
            }
        }

        /// <inheritdoc />
        public async Task<long> GetDocumentThumbnailGenerationAsync(
            ISignedInUserCore user,
            long documentId,
            ThumbnailSize thumbnailSize,
            uint index,
            CancellationToken cancellationToken)
        {
            try
            {
                // Unlike the downloads, this call fetches no file; only response headers are read,
                // and the response is disposed before returning.
                var response = await RunPersonalUserFunctionAsync(
                    async (userToken, cancelToken) =>
                    {
                        // The capability check runs inside the lambda because the token, and so
                        // the server capabilities, are only available there. The exception it
                        // throws is caught below and turned into 0.
                        if (!SignedInTokenExtension.GetCapabilities(userToken).IsDocumentAttachmentSupported)
                        {
                            throw new Exceptions.NotSupportedServerVersionApiException();
                        }
                        var requestUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/documents/{1}/thumbnail/{2}/{3}?auth_token={0}", userToken.AuthToken, documentId, index, ThumbnailSizeToUriString(thumbnailSize));
                        // A HEAD request asks for the same thumbnail URI as
                        // DownloadDocumentThumbnailAsync, so the generation can be read without
                        // transferring the image.
                        return await _httpClient.HookHeadAsync(requestUri, cancelToken).ConfigureAwait(false);
                    },
                    user,
                    cancellationToken).ConfigureAwait(false);
                using (response)
                {
                    // A failing status is handled by EnsureSuccessStatusCode before the header is
                    // read.
                    EnsureSuccessStatusCode(response);
                    // The generation comes only from the response headers. Its absence is logged
                    // and mapped to 0 rather than thrown.
                    if (RemoteDocumentApiExtension.TryGetDocumentAttachmentGeneration(response.Headers, out long generation) == false)
                    {
                        // 想定外
                        Log.Warn("Generation missing.");
                        // 0 is also returned for servers without document attachment support, so a
                        // caller cannot tell an unsupported server from a missing header by the
                        // value alone.
                        return 0L;
                    }
                    return generation;
                }
            }
            catch (Exceptions.NotSupportedServerVersionApiException)
            {
                // Only this exception type is absorbed; anything else thrown by the request or the
                // status check still propagates to the caller.
                return 0L;
            }
        }

        /// <inheritdoc />
        public async Task<IResponseInformation> DownloadDocumentThumbnailAsync(
            ISignedInUserCore user,
            long documentId,
            ThumbnailSize thumbnailSize,
            uint index,
            IStorageFile storageFile,
            CancellationToken cancellationToken,
            IProgress<AmountOfDataTransferred> progress)
        {
            /*
             * 過去の法人様の検証において、上記の API を呼び出したレスポンスとして VPN 越えの回線速度で 1KB 前後のファイルで 100～200 ms 程度必要とする事がありました。
             * プレビュー描画をするためにシームレスにレスポンスを得て表示ができるようにすると、クライアントではその分を想定したハンドリングが必要になり、複雑になります。
             * 以上を踏まえると、当面はサーバー上にファイルが存在する事を前提とした実装を行う方針が望ましいと判断します。
             * 
             * つまり、下記に記載した API サーバー側で、Document 添付ファイルが無い場合には 598 (Network read timeout error) 500秒の Timeout HTTP response を返却は行わない事とします。
             */
            var response = await RunPersonalUserFunctionAsync(
                async (userToken, cancelToken) =>
                {
                    // 404 (Not Found) : Asset 無い状態 / 403 (Forbidden) は無いはず
                    var requestUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/documents/{1}/thumbnail/{2}/{3}?auth_token={0}", userToken.AuthToken, documentId, index, ThumbnailSizeToUriString(thumbnailSize));
                    // Uses the same URI template as GetDocumentThumbnailGenerationAsync, so a
                    // generation read there refers to the file downloaded here for the same id,
                    // index and size.
                    return await _httpClient.HookClientDownloadAsync(requestUri, storageFile, false, cancelToken, progress).ConfigureAwait(false);
                },
                user,
                cancellationToken).ConfigureAwait(false);
            // As in the other downloads, the response is disposed unless the Ok branch detaches it
            // into the returned object.
            using (var responseLifetime = Detachable.Attach(response))
            {
                switch (EnsureSuccessDownloadResponseCode(responseLifetime.Ref))
                {
                    case DownloadResponseCode.Ok:
                        return new HttpClinetResponseInformation(responseLifetime.Detach());

                    case DownloadResponseCode.Processing:
                        throw new DownloadWaitingForReadiedException();

                    default:
                        // Any code other than Ok or Processing lands here, so a new value of
                        // DownloadResponseCode would need its own case in all four downloads.
                        throw new UnexpectedException();
                }
            }
        }
    }
}
