/*
 * Sends three authenticated POST commands for a course (lock screen, unlock screen, and setting a
 * tunnel flag), and turns a material-box JSON response into lists of files and subfolders. Each
 * command hands a lambda to RunPersonalUserFunctionAsync, which supplies a user token and a
 * cancellation token. The lambda builds the signed-in URI from the token's server information and
 * posts a multipart form that carries the auth token. The resulting response is passed to
 * EnsureSuccessStatusCode and disposed by the using block. Parsing tolerates missing arrays and
 * non-object entries, and fills default values for absent fields.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Models.Remote;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Web.Http;
using Windows.Web.Http.Headers;

namespace QuataTix.Services.Remote
{
    /// <summary>
    /// リモート通信に関するクライアントサービスの実装です。
    /// </summary>
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        #region -- Public Methods --

        /// <summary>
        /// 授業画面をロックする。
        /// </summary>
        /// <param name="courseId">コースID</param>
        /// <param name="user">OAuth署名済みユーザー情報</param>
        /// <param name="cancellationToken">キャンセル トークン</param>
        public async Task LockScreenAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
        {
            // 認証トークンを使用して、パーソナルユーザーとしてPOSTリクエストを送信する。
            // ダイアログ表示などでログイン操作を促す作りにはしない。
            using (var response = await RunPersonalUserFunctionAsync(
                async (userToken, cancelToken) =>
                {
                    // サーバーAPIのURI
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                        userToken.ServerInformation,
                        "/api/courses/{0}/lock_screen", courseId);

                    // リクエスト情報
                    var content = new HttpMultipartFormDataContent();
                    // The token is sent as the form field auth_token, and lock takes no other
                    // fields.
                    content.Add(new HttpStringContent(userToken.AuthToken), "auth_token");

                    // The lambda's cancelToken is passed here rather than the outer
                    // cancellationToken, so cancellation follows whatever token
                    // RunPersonalUserFunctionAsync hands in.
                    return await _httpClient.HookPostAsync(uri, content, cancelToken);
                }, user, cancellationToken))
            {
                // Because this runs inside the using block, the response is disposed after the
                // status check, whether or not the check succeeds.
                EnsureSuccessStatusCode(response);
            }
        }

        /// <summary>
        /// 授業画面をアンロックする。
        /// </summary>
        /// <param name="courseId">コースID</param>
        /// <param name="user">OAuth署名済みユーザー情報</param>
        /// <param name="cancellationToken">キャンセル トークン</param>
        public async Task UnlockScreenAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
        {
            // 認証トークンを使用して、パーソナルユーザーとしてPOSTリクエストを送信する。
            // ダイアログ表示などでログイン操作を促す作りにはしない。
            using (var response = await RunPersonalUserFunctionAsync(
                async (userToken, cancelToken) =>
                {
                    // サーバーAPIのURI
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                        userToken.ServerInformation,
                        "/api/courses/{0}/unlock_screen", courseId);

                    // リクエスト情報
                    var content = new HttpMultipartFormDataContent();
                    // Unlock posts the same single field as lock, and only the API path differs.
                    content.Add(new HttpStringContent(userToken.AuthToken), "auth_token");

                    return await _httpClient.HookPostAsync(uri, content, cancelToken);
                }, user, cancellationToken))
            {
                EnsureSuccessStatusCode(response);
            }
        }

        /// <summary>
        /// IFRAME通信機能の有効／無効を変更する。
        /// </summary>
        /// <param name="courseId">コースID</param>
        /// <param name="user">OAuth署名済みユーザー情報</param>
        /// <param name="isEnabled">有効状態ならtrue、無効状態ならfalse</param>
        /// <param name="cancellationToken">キャンセル トークン</param>
        public async Task SetEnableTunnelAsync(ISignedInUserCore user, long courseId, bool isEnabled, CancellationToken cancellationToken)
        {
            // 認証トークンを使用して、パーソナルユーザーとしてPOSTリクエストを送信する。
            // ダイアログ表示などでログイン操作を促す作りにはしない。
            using (var response = await RunPersonalUserFunctionAsync(
                async (userToken, cancelToken) =>
                {
                    // サーバーAPIのURI
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                        userToken.ServerInformation,
                        "/api/courses/{0}/tunnel_enabled", courseId);

                    // リクエスト情報
                    var content = new HttpMultipartFormDataContent();
                    content.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
                    // The flag is written as lowercase text under enabled, so true becomes "true",
                    // whereas bool.ToString() would give "True".
                    content.Add(new HttpStringContent(isEnabled ? "true" : "false"), "enabled");

                    return await _httpClient.HookPostAsync(uri, content, cancelToken);
                }, user, cancellationToken))
            {
                EnsureSuccessStatusCode(response);
            }
        }

        /// <summary>
        /// 資料箱の内容を解析する。
        /// </summary>
        /// <param name="response">GETした資料箱内容のHTTPレスポンス情報</param>
        /// <param name="cancellationToken">キャンセル トークン</param>
        /// <returns>資料箱の内容</returns>
        public async Task<RemoteMaterialBoxContents> ParseMaterialBoxContentsAsync(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            // AsTask(cancellationToken) wraps the WinRT read operation in a Task, which lets the
            // caller's token cancel the body read.
            var content = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);

            // The whole response body is logged at debug level before parsing.
            Log.Debug(content);

            // No fallback is applied here, so a body that is not a JSON object makes Parse throw
            // before any lists are built.
            var jsonRoot = Windows.Data.Json.JsonObject.Parse(content);
            // A missing "documents" key yields an empty array, so the loop below runs zero times;
            // "subfolders" on the next line behaves the same way.
            var jsonDocuments = jsonRoot.SafeGetNamedArray("documents", new Windows.Data.Json.JsonArray());
            var jsonSubfolders = jsonRoot.SafeGetNamedArray("subfolders", new Windows.Data.Json.JsonArray());

            var documents = new List<RemoteMaterialBoxFile>();
            foreach (var jsonValue in jsonDocuments)
            {
                // Entries that are not JSON objects come back as null and are skipped, so [{...},
                // 5, {...}] produces two files.
                var jsonDocument = jsonValue.SafeGetObject(null);
                if (jsonDocument == null)
                    continue;

                // Absent fields fall back to defaults without validation: a missing id gives 0 and
                // a missing name gives null, and the file is still added.
                var id = jsonDocument.SafeGetNamedInt64("id", 0);
                var name = jsonDocument.SafeGetNamedString("name", null);
                var extension = jsonDocument.SafeGetNamedFileExtension("extension");
                var authorId = jsonDocument.SafeGetNamedInt64("author_id", 0);
                var timestamp = jsonDocument.SafeGetNamedDateTimeOffset("timestamp");
                // The asset_proxy value is read as a Guid and passed in the constructor's last
                // position.
                var thumnailUri = jsonDocument.SafeGetNamedGuid("asset_proxy");

                var rmbFile = new RemoteMaterialBoxFile(id, name, extension, authorId, timestamp, thumnailUri);
                documents.Add(rmbFile);
            }

            var subFolders = new List<RemoteMaterialBoxFolder>();
            foreach (var jsonValue in jsonSubfolders)
            {
                // Non-object entries are skipped here, just as they are for documents.
                var jsonSubFolder = jsonValue.SafeGetObject(null);
                if (jsonSubFolder == null)
                    continue;

                // Folders read only id and name, and any other properties of the object are
                // ignored.
                var id = jsonSubFolder.SafeGetNamedInt64("id", 0);
                var name = jsonSubFolder.SafeGetNamedString("name", null);

                var rmbFolder = new RemoteMaterialBoxFolder(id, name);
                subFolders.Add(rmbFolder);
            }

            // Both lists keep the order of their JSON arrays, and either list may be empty.
            return new RemoteMaterialBoxContents(documents, subFolders);
        }
        #endregion
        #region -- Internal Method --

        #endregion
    }
}
