/*
 * Deletes remote documents, either one id or a list of ids, and fetches the note headers of a
 * course, all through authenticated server API calls. Each public method hands a lambda to
 * RunPersonalUserFunctionAsync, which calls it with the user's token and a cancellation token and
 * returns the HTTP response it produced. The caller then disposes that response, checks its status
 * with EnsureSuccessStatusCode and reads the body. Deletion bodies are only logged. Note-header
 * bodies are parsed into a sorted list of headers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Storage.Streams;
using UnicodeEncoding = Windows.Storage.Streams.UnicodeEncoding;
using Windows.Web.Http;
using Windows.Web.Http.Headers;
using Windows.Web.Http.Filters;

using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Models.Remote;

namespace QuataTix.Services.Remote
{
	public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
	{
        /// <summary>
        /// The single id goes into the URL path, and the auth token is sent as the multipart form
        /// field "auth_token". The body is logged, not returned, so callers learn of failure only
        /// through an exception.
        /// </summary>
        public async Task DeleteMaterialBoxFileAsync(
            long documentId, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            // The server address and the auth token come from the userToken that
            // RunPersonalUserFunctionAsync passes to the lambda, not from user directly.
            var response = await this.RunPersonalUserFunctionAsync(
                async (userToken, cancelToken) =>
                {
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                        userToken.ServerInformation, "/api/documents/delete/{0}", documentId);

                    var content = new HttpMultipartFormDataContent();
                    content.Add(
                        new HttpStringContent(
                            userToken.AuthToken, UnicodeEncoding.Utf8), "auth_token");

                    return await this._httpClient.HookPostAsync(uri, content, cancelToken);
                }, user, cancellationToken);

            // The using block disposes the response even when EnsureSuccessStatusCode throws.
            using (response)
            {
                this.EnsureSuccessStatusCode(response);

                var responseBody = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(responseBody);
            }
        }

        /// <summary>
        /// 指定された ID のドキュメントを削除する。
        /// </summary>
        /// <param name="documentIds">ドキュメント ID のリスト。</param>
        public async Task DeleteMaterialBoxFilesAsync(
            ISignedInUserCore user, IEnumerable<long> documentIds, CancellationToken cancellationToken)
        {
            var response = await this.RunPersonalUserFunctionAsync(
                async (userToken, cancelToken) =>
                {
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                        userToken.ServerInformation, "/api/documents/delete");

                    // documentIds is enumerated only when the lambda runs, and once on each run,
                    // so a lazy sequence is evaluated at that point.
                    var idArray = new JsonArray();

                    foreach (var documentId in documentIds)
                    {
                        idArray.Add(JsonValue.CreateNumberValue(documentId));
                    }

                    var content = new HttpMultipartFormDataContent();
                    content.Add(
                        new HttpStringContent(
                            userToken.AuthToken, UnicodeEncoding.Utf8), "auth_token");
                    // The ids are sent as JSON array text; for example ids 5 and 9 give "[5,9]",
                    // and an empty sequence gives "[]".
                    content.Add(
                        new HttpStringContent(
                            idArray.Stringify(), UnicodeEncoding.Utf8), "document_ids");

                    return await this._httpClient.HookPostAsync(uri, content, cancelToken);
                }, user, cancellationToken);

            using (response)
            {
                this.EnsureSuccessStatusCode(response);

                var responseBody = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(responseBody);
            }
        }

        /// <summary>
        /// The body must be a JSON array of objects; JsonArray.Parse throws on text that is not
        /// one. Each kept entry must have "id", "name" and "version".
        /// </summary>
        static async Task<List<RemoteNoteHeader>> PerseNoteHeadersAsync(
            HttpResponseMessage response,
            CancellationToken cancellationToken)
        {
            var body = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
            Log.Debug(body);

            var array = JsonArray.Parse(body);

            var headers = new List<RemoteNoteHeader>();

            foreach (var noteValue in array)
            {
                // 途中キャンセル
                cancellationToken.ThrowIfCancellationRequested();

                var note = noteValue.GetObject();

                // 消去マーク付きは除外
                if (note.ContainsKey("is_deleted") && note["is_deleted"].GetBoolean()) continue;

                // ノート ID
                var noteId = (long)note["id"].GetNumber();
                // 名前
                var name = note["name"].SafeGetString();
                // バージョン
                var lastModified = (long)note["version"].GetNumber();

                // The "version" number is passed in the constructor slot named lastModified.
                headers.Add(new RemoteNoteHeader(noteId, name, lastModified));
            }

            // The list is sorted by ascending note id; for example ids 7, 3 and 5 come back as 3,
            // 5, 7.
            headers.Sort((x, y) => x.NoteId.CompareTo(y.NoteId));

            return headers;
        }

        public async Task<List<RemoteNoteHeader>> ListNoteHeadersAsync(
            ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
        {
            // The request for the given course is built by UncheckListNoteHeadersAsync.
            var response = await this.RunPersonalUserFunctionAsync(
                (userToken, cancelToken) =>
                    this.UncheckListNoteHeadersAsync(userToken, courseId, cancelToken),
                user, cancellationToken);

            using (response)
            {
                this.EnsureSuccessStatusCode(response);

                // Parsing runs inside the using block, so the content is read before the response
                // is disposed.
                return await PerseNoteHeadersAsync(response, cancellationToken);
            }
        }
    }
}
