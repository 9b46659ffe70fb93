/*
 * Sends requests to the remote server that delete material files and fetch a course's note
 * headers. Each request is routed through RunPersonalUserFunctionAsync, which receives a callback
 * taking the signed-in token and a cancellation token and returning the HTTP response. The
 * deletions post multipart forms carrying the auth token, then check the status and only log the
 * response body. Listing notes issues a GET whose body PerseNoteHeadersAsync turns into headers,
 * dropping deleted entries and sorting by note id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuataTix.Logic.Models;
using Windows.Networking;
using DravoNia.Foundation;
using Faye;
using Foundation = DravoNia.Foundation;
using QuataTix.Logic.Behaviors.Interfaces;
using Windows.Networking.Connectivity;
using Windows.Storage;
using Windows.Web.Http;
using QuataTix.Logic.Models.Payloads;
using Windows.Data.Json;
using System.Threading;
using System.Collections;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Helpers;
using DravoNia.Logging;
using Windows.Graphics.Imaging;
using QuataTix.Logic.Models.Payloads.Remote;
using Windows.Storage.Streams;
using QuataTix.Logic.Models.NoteChanges;
using Windows.Security.Cryptography.Certificates;

namespace QuataTix.Logic.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        public async Task DeleteMaterialBoxFileAsync(ISignedInUserCore user, long documentId, CancellationToken cancellationToken)
        {
            var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/materials/delete",
                            userToken.AuthToken,
                            documentId);
                // The form carries the auth token and the id as decimal text, so an id of 42 is
                // sent as "42".
                var form = new HttpMultipartFormDataContent();
                form.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
                form.Add(new HttpStringContent(documentId.ToString()), "material_document_id");
                return await _httpClient.HookPostAsync(uri, form);
            }, user, cancellationToken);
            // The using block disposes the response after the status check and body read, even
            // when the check throws.
            using (response)
            {
                EnsureSuccessStatusCode(response);
                // The body is read only to be written to the debug log, and nothing is returned to
                // the caller.
                var result = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(result);
            }
        }

        public async Task DeleteMaterialBoxFilesAsync(ISignedInUserCore user, IEnumerable<long> documentIds, CancellationToken cancellationToken)
        {
            var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/documents/delete");
                // All ids go into one JSON array string, so 3 and 9 are sent as [3,9], and an
                // empty sequence still sends [].
                var array = new JsonArray();
                // documentIds is enumerated inside the callback, so it is read again each time the
                // callback runs.
                foreach (var id in documentIds)
                {
                    array.Add(JsonValue.CreateNumberValue(id));
                }
                var form = new HttpMultipartFormDataContent();
                form.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
                form.Add(new HttpStringContent(array.Stringify()), "document_ids");
                return await _httpClient.HookPostAsync(uri, form, cancelToken);
            }, user, cancellationToken);
            using (response)
            {
                EnsureSuccessStatusCode(response);
                var result = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(result);
            }
        }

        async Task<HttpResponseMessage> UncheckListNoteHeadersAsync(SignedInToken token, long courseId, CancellationToken cancellationToken)
        {
            // Placeholder {0} puts the auth token in the query string and {1} puts the course id
            // in the path.
            var uri = ServerApiUriBuilder.GetSignedInServerApiUri(token.ServerInformation,
                "/api/courses/{1}/notes?auth_token={0}",
                token.AuthToken, courseId);
            return await _httpClient.HookGetAsync(uri, cancellationToken);
        }

        /// <summary>
        /// コースに登録された既存ノートのヘッダ情報一覧を取得します。
        /// </summary>
        public async Task<List<RemoteNoteHeader>> ListNoteHeadersAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
        {
            var response = await RunPersonalUserFunctionAsync((userToken, cancelToken) => UncheckListNoteHeadersAsync(userToken, courseId, cancelToken), user, cancellationToken);
            using (response)
            {
                EnsureSuccessStatusCode(response);
                // Jsonをパース。配列が来るので、各要素で以下の処理。
                // - is_deletedがtrueのものは除外、falseに設定されているもの、またはis_deletedが存在しないなら有効なノートとみなす。
                // - ノートIDはint64で送られてくる
                return await PerseNoteHeadersAsync(response, cancellationToken);
            }
        }

        private static async Task<List<RemoteNoteHeader>> PerseNoteHeadersAsync(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            var s = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
            Log.Debug(s);
            // JsonArray.Parse throws unless the body is a JSON array, and GetObject below throws
            // for any element that is not an object.
            var r = JsonArray.Parse(s);
            var list = new List<RemoteNoteHeader>();
            foreach (var item in r)
            {
                // Cancellation is checked once per element, so a long array can be abandoned
                // midway, and no partial list is returned.
                cancellationToken.ThrowIfCancellationRequested();

                var j = item.GetObject();
                // GetBoolean throws if is_deleted is present but is not a boolean, for example
                // when it is null.
                if (j.ContainsKey("is_deleted") && j["is_deleted"].GetBoolean())
                    continue;

                // JSON numbers arrive as double and are cast to long, so 17.0 becomes 17, and ids
                // above 2^53 may lose precision.
                var id = (long)j["id"].GetNumber();
                var name = j["name"].SafeGetString(null);
                var version = (long)j["version"].GetNumber();
                list.Add(new RemoteNoteHeader(id, name, version));
            }
            // Sorting ascending by note id gives a fixed order that does not depend on the
            // server's, so ids 7, 2, 5 come back as 2, 5, 7.
            list.Sort((x, y) => x.NoteId.CompareTo(y.NoteId));
            return list;
        }
    }
}
