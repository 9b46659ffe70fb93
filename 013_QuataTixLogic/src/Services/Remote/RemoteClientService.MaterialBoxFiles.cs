/*
 * Provides rename, move, copy and delete operations for server-side documents. Each method hands
 * RunPersonalUserFunctionAsync a lambda that receives a user token (server information plus auth
 * token) and a cancel token, builds the signed-in API URI and sends one HTTP request. The response
 * that comes back is disposed by a using block and checked with EnsureSuccessStatusCode. For
 * rename, move and copy, the body is then read and written to the debug log.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Storage.Streams;
using Windows.Web.Http;
using DravoNia.Logging;
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// Renames one document: documentId fills the {0} placeholder in the path, and the auth
        /// token and new name travel as multipart form fields.
        /// </summary>
        public async Task RenameMaterialBoxFileAsync(long documentId, string name, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            var httpResponseMessage = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var serverApiUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
                    "/api/documents/{0}/rename", documentId);
                var formContent = new HttpMultipartFormDataContent();
                formContent.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
                formContent.Add(new HttpStringContent(name), "name");
                return await _httpClient.HookPostAsync(serverApiUri, formContent, cancelToken);
            },
                    user,
                    cancellationToken);

            // The using block disposes the response even when the status check throws or reading
            // the body is cancelled.
            using (httpResponseMessage)
            {
                EnsureSuccessStatusCode(httpResponseMessage);

                // The body is read only to log it, and nothing is returned to the caller; this
                // read uses the caller's cancellationToken rather than the lambda's cancelToken.
                var result = await httpResponseMessage.Content.ReadAsStringAsync().AsTask(cancellationToken);

                Log.Debug(result);
            }
        }

        public async Task MoveMaterialBoxFilesAsync(IEnumerable<long> documentIds, string toDocumentGroupToken, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            var httpResponseMessage = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var serverApiUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
                    "/api/documents/move");
                // The ids go into one form field as a JSON number array, so ids 5 and 12 become
                // "[5,12]", and an empty sequence sends "[]".
                var jsonArray = new JsonArray();
                // documentIds is enumerated here inside the lambda, when the request is built, not
                // when MoveMaterialBoxFilesAsync is called.
                foreach (var documentId in documentIds)
                {
                    jsonArray.Add(JsonValue.CreateNumberValue(documentId));
                }

                var formContent = new HttpMultipartFormDataContent();
                formContent.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
                formContent.Add(new HttpStringContent(toDocumentGroupToken), "destination");
                formContent.Add(new HttpStringContent(jsonArray.Stringify()), "document_ids");

                return await _httpClient.HookPostAsync(serverApiUri, formContent, cancelToken);
            },
                    user,
                cancellationToken);

            using (httpResponseMessage)
            {
                EnsureSuccessStatusCode(httpResponseMessage);

                var result = await httpResponseMessage.Content.ReadAsStringAsync().AsTask(cancellationToken);

                Log.Debug(result);
            }
        }

        /// <summary>
        /// Copies documents to a destination group; the form is built exactly as for a move, and
        /// only the API path differs.
        /// </summary>
        public async Task CopyMaterialBoxFilesAsync(IEnumerable<long> documentIds, string toDocumentGroupToken, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            var httpResponseMessage = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var serverApiUri = ServerApiUriBuilder.GetSignedInServerApiUri(
                    userToken.ServerInformation,
                    "/api/documents/copy");
                // The same JSON-array encoding as in the move request, one number value per id.
                var jsonArray = new JsonArray();
                foreach (var documentId in documentIds)
                {
                    jsonArray.Add(JsonValue.CreateNumberValue(documentId));
                }

                var formContent = new HttpMultipartFormDataContent();
                formContent.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
                formContent.Add(new HttpStringContent(toDocumentGroupToken), "destination");
                formContent.Add(new HttpStringContent(jsonArray.Stringify()), "document_ids");

                return await _httpClient.HookPostAsync(serverApiUri, formContent, cancelToken);
            },
                    user,
                cancellationToken);

            using (httpResponseMessage)
            {
                EnsureSuccessStatusCode(httpResponseMessage);

                var result = await httpResponseMessage.Content.ReadAsStringAsync().AsTask(cancellationToken);

                Log.Debug(result);
            }
        }

        /// <summary>
        /// Deletes one document with an HTTP DELETE that has no form body, so the auth token goes
        /// into the query string through the {1} placeholder.
        /// </summary>
        public async Task DeleteMaterialBoxFileAsync(long documentId, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            var httpResponseMessage = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var serverApiUri = ServerApiUriBuilder.GetSignedInServerApiUri(
                    userToken.ServerInformation,
                    "/api/documents/{0}?auth_token={1}",
                    documentId,
                    userToken.AuthToken);
                return await _httpClient.HookDeleteAsync(serverApiUri, cancelToken);
            },
                    user,
                cancellationToken);

            using (httpResponseMessage)
            {
                // Only the status code is checked here; the response body is neither read nor
                // logged.
                EnsureSuccessStatusCode(httpResponseMessage);
            }
        }
    }
}
