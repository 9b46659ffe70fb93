/*
 * Sends the signed-in user's document move, copy and delete requests for material box files to the
 * QuataTix server. Each method hands RunPersonalUserFunctionAsync a delegate that receives a user
 * token and a cancellation token, builds the API URI from the token's server information and sends
 * the request through _httpClient. The response that comes back is disposed by the using block
 * after EnsureSuccessStatusCode checks it. Move and copy post the same multipart form and differ
 * only in path; delete sends the document ID in the path.
 */
using DravoNia.Logging;
using QuataTix.Models.Remote;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Web.Http;

namespace QuataTix.Services.Remote
{
    /// <summary>
    /// QuataTix クラウド サーバーとの接続機能を管理するクラスです。
    /// </summary>
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {

        /// <summary>
        /// 教材箱ファイルを移動します。
        /// </summary>
        /// <param name="user">ログイン状態のユーザー。</param>
        /// <param name="documentIds">ドキュメント ID 一覧。</param>
        /// <param name="toDocumentGroupToken">移動先のドキュメント グループのトークン。</param>
        /// <param name="cancellationToken">タスクをキャンセルするための <see cref="CancellationToken"/>。</param>
        /// <returns>タスクの完了を通知する <see cref="Task"/>。</returns>
        public async Task MoveMaterialBoxFilesAsync
            (ISignedInUserCore user, IEnumerable<long> documentIds, string toDocumentGroupToken, CancellationToken cancellationToken)
        {
            // The delegate's HTTP response becomes the result of RunPersonalUserFunctionAsync, so
            // the using block here owns and disposes it.
            using (var response = await this.RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/documents/move");
                // The IDs are serialized as one JSON array string rather than as repeated form
                // fields; for IDs 12 and 34 the field carries "[12,34]", and an empty sequence
                // still sends "[]".
                var jsonDocumentNumbers = new JsonArray();
                foreach (var documentId in documentIds)
                {
                    // CreateNumberValue takes a double, so each long ID is converted to a double
                    // for the JSON number.
                    jsonDocumentNumbers.Add(JsonValue.CreateNumberValue(documentId));
                }
                // Three named parts go in one multipart body: the token from userToken (not the
                // caller), the destination group token, and the ID array.
                var formContent = new HttpMultipartFormDataContent();
                formContent.Add(new HttpStringContent((userToken.AuthToken)), "auth_token");
                formContent.Add(new HttpStringContent((toDocumentGroupToken)), "destination");
                formContent.Add(new HttpStringContent((jsonDocumentNumbers).Stringify()), "document_ids");
                // The cancelToken passed in by RunPersonalUserFunctionAsync is used here, not the
                // outer cancellationToken.
                return await _httpClient.HookPostAsync(uri, formContent, cancelToken);
            }, user, cancellationToken))
            {
                // The status is checked before the body is read, so a failed request never reaches
                // the debug log.
                this.EnsureSuccessStatusCode(response);
                // The body is read only to be logged; nothing is parsed or returned to the caller.
                var text = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(text);
            }
        }

        /// <summary>
        /// 教材箱ファイルをコピーします。
        /// </summary>
        /// <param name="user">ログイン状態のユーザー。</param>
        /// <param name="documentIds">ドキュメント ID 一覧。</param>
        /// <param name="toDocumentGroupToken">コピー先のドキュメント グループのトークン。</param>
        /// <param name="cancellationToken">タスクをキャンセルするための <see cref="CancellationToken"/>。</param>
        /// <returns>タスクの完了を通知する <see cref="Task"/>。</returns>
        public async Task CopyMaterialBoxFilesAsync
            (ISignedInUserCore user, IEnumerable<long> documentIds, string toDocumentGroupToken, CancellationToken cancellationToken)
        {
            // Same flow as the move request, only the API path differs.
            using (var response = await this.RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/documents/copy");
                var jsonDocumentNumbers = new JsonArray();
                foreach (var documentId in documentIds)
                {
                    jsonDocumentNumbers.Add(JsonValue.CreateNumberValue(documentId));
                }
                var formContent = new HttpMultipartFormDataContent();
                formContent.Add(new HttpStringContent((userToken.AuthToken)), "auth_token");
                formContent.Add(new HttpStringContent((toDocumentGroupToken)), "destination");
                // The array built above is sent under the same field name the move request uses.
                formContent.Add(new HttpStringContent((jsonDocumentNumbers).Stringify()), "document_ids");
                return await _httpClient.HookPostAsync(uri, formContent, cancelToken);
            }, user, cancellationToken))
            {
                this.EnsureSuccessStatusCode(response);
                var text = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(text);
            }
        }

        /// <summary>
        /// 教材箱ファイルを削除します。
        /// </summary>
        /// <param name="user">ログイン状態のユーザー。</param>
        /// <param name="documentId">ドキュメント ID。</param>
        /// <param name="cancellationToken">タスクをキャンセルするための <see cref="CancellationToken"/>。</param>
        /// <returns>タスクの完了を通知する <see cref="Task"/>。</returns>
        public async Task DeleteMaterialBoxFileAsync
            (ISignedInUserCore user, long documentId, CancellationToken cancellationToken)
        {
            using (var response = await this.RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                // The ID and the auth token are placed into the path format, so the token travels
                // in the query string because no request body is sent.
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri
                    (userToken.ServerInformation, "/api/documents/{0}?auth_token={1}", documentId, userToken.AuthToken);
                return await _httpClient.HookDeleteAsync(uri, cancelToken);
            }, user, cancellationToken))
            {
                // No body is read for delete; a successful status is the whole result.
                this.EnsureSuccessStatusCode(response);
            }
        }
    }
}
