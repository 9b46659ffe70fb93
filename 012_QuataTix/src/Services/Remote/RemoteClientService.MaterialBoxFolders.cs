/*
 * Sends move, copy and delete requests for resource box folders to the server. Each method hands
 * RunPersonalUserFunctionAsync a lambda; the wrapper supplies a user token and its own cancel
 * token, and the lambda builds the request. The lambda builds the signed-in API URI and posts a
 * multipart form containing the auth token, the group IDs as a JSON array string and, for move and
 * copy, the destination token. Back in the method, the response goes through
 * EnsureSuccessStatusCode, and then its body is read and written to the debug log. Nothing from
 * the body is parsed or returned to the caller.
 */
using System;
using System.Collections.Generic;
using Windows.Data.Json;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Models.Remote;
using Windows.Storage;
using Windows.Web.Http;
using Windows.Storage.Streams;

namespace QuataTix.Services.Remote
{
    /// <summary>
    /// リモートサーバー上の資料箱にアクセスが可能なクラスです。
    /// </summary>
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        #region Move/Copy/Delete MaterialBoxes

        /// <summary>
        /// 資料箱フォルダを移動します。
        /// </summary>
        /// <param name="documentGroupIds">移動させる資料箱IDの列挙子</param>
        /// <param name="toDocumentGroupToken">移動先資料箱フォルダに関する情報を持つトークン</param>
        /// <param name="user">移動を行うユーザー</param>
        /// <param name="cancellationToken">中止トークン</param>
        public async Task MoveMaterialBoxFoldersAsync(ISignedInUserCore user, IEnumerable<long> documentGroupIds, string toDocumentGroupToken, CancellationToken cancellationToken)
        {
            //---指定されたユーザーが個人会員でなければ、処理待ちする
            HttpResponseMessage response = await RunPersonalUserFunctionAsync((userToken, cancelToken) =>
            {
                //---リクエストURIを組み立てる
                Uri requestUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/document_groups/move");

                // The IDs are sent as a single form field holding a JSON array. For IDs 5 and 12,
                // Stringify gives "[5,12]". An empty sequence gives "[]", and the request is still
                // posted. JsonValue.CreateNumberValue takes a double, so each long is converted to
                // double before it is serialized.
                JsonArray array = new JsonArray();
                // documentGroupIds is enumerated inside the lambda, so enumeration happens
                // whenever the wrapper invokes the lambda, not when MoveMaterialBoxFoldersAsync is
                // called.
                foreach (long groupId in documentGroupIds)
                    array.Add(JsonValue.CreateNumberValue(groupId));

                //---フォーム情報を作る
                var postdata = new HttpMultipartFormDataContent
                {
                    { new HttpStringContent(userToken.AuthToken), "auth_token" },
                    { new HttpStringContent(toDocumentGroupToken), "destination" },
                    { new HttpStringContent(array.Stringify()), "document_group_ids" }
                };

                // The request is bound to cancelToken, the token handed over by the wrapper, not
                // directly to the caller's token.
                return _httpClient.HookPostAsync(requestUri, postdata, cancelToken);
            }, user, cancellationToken);

            //---リクエスト結果チェック
            EnsureSuccessStatusCode(response);

            // The body is read with the caller's cancellationToken, not the wrapper's token, and
            // only after the status check. It is used for logging only.
            string content = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
            //---ログを出力
            Log.Debug(content);
        }

        /// <summary>
        /// 資料箱フォルダをコピーします。
        /// </summary>
        /// <param name="documentGroupIds">コピーさせる資料箱IDの列挙子</param>
        /// <param name="toDocumentGroupToken">コピー先資料箱フォルダに関する情報を持つトークン</param>
        /// <param name="user">コピーを行うユーザー</param>
        /// <param name="cancellationToken">中止トークン</param>
        public async Task CopyMaterialBoxFoldersAsync(ISignedInUserCore user, IEnumerable<long> documentGroupIds, string toDocumentGroupToken, CancellationToken cancellationToken)
        {
            //---指定されたユーザーが個人会員でなければ、処理待ちする
            HttpResponseMessage response = await RunPersonalUserFunctionAsync((userToken, cancelToken) =>
            {
                //---リクエストURIを組み立てる
                Uri requestUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/document_groups/copy");

                // The IDs are serialized the same way as in the move request. For example, IDs 7
                // and 9 become the field value "[7,9]".
                JsonArray array = new JsonArray();
                // As with move, the sequence is enumerated only when the wrapper runs this lambda.
                foreach (long groupId in documentGroupIds)
                    array.Add(JsonValue.CreateNumberValue(groupId));

                //--フォームを組み立てる
                var postdata = new HttpMultipartFormDataContent
                {
                    { new HttpStringContent(userToken.AuthToken), "auth_token" },
                    { new HttpStringContent(toDocumentGroupToken), "destination" },
                    { new HttpStringContent(array.Stringify()), "document_group_ids" }
                };

                // The copy form has the same three fields as the move form; the two requests
                // differ only in the endpoint path. The request is bound to the wrapper's
                // cancelToken.
                return _httpClient.HookPostAsync(requestUri, postdata, cancelToken);
            }, user, cancellationToken);

            //---リクエスト結果チェック
            EnsureSuccessStatusCode(response);

            // The response body is read with the caller's cancellationToken and is only logged.
            string content = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
            //---ログを出力
            Log.Debug(content);
        }

        /// <summary>
        /// 資料箱フォルダを削除します。
        /// </summary>
        /// <param name="documentGroupIds">削除させる資料箱IDの列挙子</param>
        /// <param name="user">削除を行うユーザー</param>
        /// <param name="cancellationToken">中止トークン</param>
        public async Task DeleteMaterialBoxFoldersAsync(ISignedInUserCore user, IEnumerable<long> documentGroupIds, CancellationToken cancellationToken)
        {
            //---指定されたユーザーが個人会員でなければ、処理待ちする
            HttpResponseMessage response = await RunPersonalUserFunctionAsync((userToken, cancelToken) =>
            {
                //---リクエストURIを組み立てる
                Uri requestUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/document_groups/delete");

                // The ID array is built the same way as for move and copy. A single ID 3 yields
                // "[3]".
                JsonArray array = new JsonArray();
                // The sequence is enumerated when the wrapper invokes this lambda.
                foreach (long groupId in documentGroupIds)
                    array.Add(JsonValue.CreateNumberValue(groupId));

                //---フォームを組み立てる
                var postdata = new HttpMultipartFormDataContent
                {
                    { new HttpStringContent(userToken.AuthToken), "auth_token" },
                    { new HttpStringContent(array.Stringify()), "document_group_ids" }
                };

                // The delete form has no destination field, only auth_token and
                // document_group_ids. It is posted with the wrapper's cancelToken.
                return _httpClient.HookPostAsync(requestUri, postdata, cancelToken);
            }, user, cancellationToken);

            //---リクエスト結果チェック
            EnsureSuccessStatusCode(response);

            // This read happens after EnsureSuccessStatusCode, and the logged body is the only use
            // of the server's reply.
            string content = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
            //---ログを出力
            Log.Debug(content);
        }
        #endregion
    }
}
