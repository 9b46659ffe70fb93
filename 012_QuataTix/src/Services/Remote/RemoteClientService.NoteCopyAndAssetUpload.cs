/*
 * Implements two remote calls: copying notes into a course, and uploading an asset package. Each
 * call passes a lambda to RunPersonalUserFunctionAsync, which supplies the signed-in user's token
 * and a cancellation token. The lambda builds a multipart form that starts with auth_token and
 * posts it through _httpClient.HookPostAsync. The outer using block disposes the returned response
 * after EnsureSuccessStatusCode has checked it. The upload also parses the response body as JSON
 * and returns the GUID found under "result".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Models.Remote;
using Windows.Data.Json;
using Windows.Storage;
using Windows.Web.Http;
using Windows.Web.Http.Headers;

namespace QuataTix.Services.Remote
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// ノートをこのコースにコピーする
        /// </summary>
        /// <param name="user">ノートの取得対象ユーザ</param>
        /// <param name="noteIds">複製する対象のID</param>
        /// <param name="courseId">複製するコースID</param>
        /// <param name="suffix">複製によって生成する名前の接尾辞</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>実行結果</returns>
        public async Task CopyNotesAsync(ISignedInUserCore user, IEnumerable<long> noteIds, long courseId, string suffix, CancellationToken cancellationToken)
        {
            // noteIds is enumerated inside the lambda, so it is enumerated again each time
            // RunPersonalUserFunctionAsync runs the lambda.
            using (var responseMessage = await this
                .RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
                {
                    var serverUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/notes/multi_copy");
                    // All IDs go into one form field as a JSON array string; for example, IDs 5
                    // and 9 are sent as "[5,9]".
                    var idArray = new JsonArray();
                    foreach (var noteId in noteIds)
                        idArray.Add(JsonValue.CreateNumberValue(noteId));

                    var formData = new HttpMultipartFormDataContent
                    {
                        {new HttpStringContent(userToken.AuthToken), "auth_token"},
                        {new HttpStringContent(idArray.Stringify()), "note_ids"},
                        {new HttpStringContent(courseId.ToString(CultureInfo.InvariantCulture)), "destination_course_id"},
                    };
                    // For a null or empty suffix, the name_suffix field is left out entirely
                    // rather than sent empty.
                    if (!string.IsNullOrEmpty(suffix))
                        formData.Add(new HttpStringContent(suffix), "name_suffix");

                    return await _httpClient.HookPostAsync(serverUri, formData, cancelToken);
                }, user, cancellationToken))
            {
                // No response body is read, so a success status code is the only result of the
                // copy.
                EnsureSuccessStatusCode(responseMessage);
            }
        }

        public async Task<Guid> UploadAssetPackageAsync(ISignedInUserCore user, IAssetUploadPackage assetUploadPackage, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            // アップロードタスク生成
            using (var responseMessage = await this
                .RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
                {
                    // Disposables holds every opened stream so that the streams stay readable
                    // until HookPostAsync finishes; they are released when the lambda returns or
                    // throws.
                    using (var disposables = new Disposables())
                    {
                        // ポスト先
                        Uri serverUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/assets/upload");

                        var formData = new HttpMultipartFormDataContent
                                       {
                                           { new HttpStringContent(userToken.AuthToken), "auth_token" },
                                       };

                        // サムネイル
                        var thumbnails = assetUploadPackage.Thumbnails.ToList();
                        // With no thumbnails, neither thumbnail parts nor thumbnail_index are
                        // added.
                        if (thumbnails.Count > 0)
                        {
                            var thumbIndex = new JsonArray();
                            for (var i = 0; i < thumbnails.Count; i++)
                            {
                                var thumbnail = thumbnails[i];
                                // Parts are named by position: the second thumbnail with FileType
                                // ".png" becomes part "thumb1" with file name "thumb1.png".
                                var name = string.Format(CultureInfo.InvariantCulture, "thumb{0}", i);

                                var stream = disposables.Add(
                                    await thumbnail.OpenReadAsync().AsTask(cancelToken));
                                var content = new HttpStreamContent(stream);
                                content.Headers.ContentType = new HttpMediaTypeHeaderValue(thumbnail.SafeGetContentType());
                                formData.Add(content, name, name + thumbnail.FileType);
                                // thumbnail_index lists the part names in the same order they were
                                // added, so each entry can be matched to its part.
                                thumbIndex.Add(name.SafeCreateStringValue());
                            }
                            formData.Add(new HttpStringContent(thumbIndex.Stringify()), "thumbnail_index");
                        }

                        // コンテンツ
                        var contentStream = disposables.Add(
                            await assetUploadPackage.Content.OpenReadAsync().AsTask(cancelToken));
                        var fileContent = new HttpStreamContent(contentStream);
                        fileContent.Headers.ContentType = new HttpMediaTypeHeaderValue(assetUploadPackage.Content.SafeGetContentType());
                        // The main content always uses part name "file" and file name "asset" plus
                        // its extension, such as "asset.mp4".
                        formData.Add(fileContent, "file", "asset" + assetUploadPackage.Content.FileType);

                        // A uuid field is sent only when ReUploadTargetId has a value; it carries
                        // that Guid's string form.
                        if (assetUploadPackage.ReUploadTargetId.HasValue)
                            formData.Add(new HttpStringContent(assetUploadPackage.ReUploadTargetId.ToString()), "uuid");

                        // progress is passed only to this POST, so it reports the transfer of the
                        // whole multipart body.
                        return await _httpClient.HookPostAsync(serverUri, formData, cancelToken, progress);
                    }
                }, user, cancellationToken))
            {
                EnsureSuccessStatusCode(responseMessage);
                // The body is read with the outer cancellationToken, because the lambda's token is
                // out of scope here.
                var responseString = await responseMessage.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(responseString);
                var responseJson = JsonObject.Parse(responseString);
                return responseJson.SafeGetNamedGuid("result");
            }
        }
    }
}
