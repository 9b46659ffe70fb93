/*
 * Sends note uploads, bulk note copies, asset uploads and asset document replacements to the
 * signed-in server as multipart form POSTs. Each method passes a lambda to
 * RunPersonalUserFunctionAsync, which supplies the user token and a cancellation token. The lambda
 * builds the form, with the auth token as an ordinary form field, and posts it through
 * _httpClient.HookPostAsync. The response the lambda returns is checked with
 * EnsureSuccessStatusCode and disposed by the caller's using block. Only the note upload and the
 * asset upload read a result from the response body.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Storage;
using Windows.Web.Http;
using Windows.Web.Http.Filters;
using Windows.Web.Http.Headers;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// Builds one multipart form from the package and returns the parsed upload result.
        /// Optional parts (uuid, page_original_aspect, thumbnail, audio_file, zero, hq,
        /// modified_at) are added only when the package has that value or flag set, so an absent
        /// value leaves the part out rather than sending it empty. Progress is reported through
        /// HookPostAsync while the body is sent.
        /// </summary>
        private async Task<NoteUploadResult> UploadNoteAsync(INoteUploadPackage noteUploadPackage, IProgress<AmountOfDataTransferred> progress, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            // The form is built inside the lambda so it always uses the token and cancellation
            // token that RunPersonalUserFunctionAsync hands in.
            using (var response = await this.RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, @"/api/notes/upload");
                var postContent = new HttpMultipartFormDataContent();
                postContent.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
                // A re-upload target id is sent as uuid; without one the request carries no uuid
                // part at all.
                if (noteUploadPackage.ReUploadTargetId != null)
                {
                    postContent.Add(new HttpStringContent(noteUploadPackage.ReUploadTargetId.ToString()), "uuid");
                }
                postContent.Add(new HttpStringContent("2"), "version");
                postContent.Add(new HttpStringContent(noteUploadPackage.NoteContainer.Metadata.Serialize().Stringify()), "json");
                postContent.Add(new HttpStringContent(noteUploadPackage.NoteContainer.Note.Serialize().Stringify()), "document");
                postContent.Add(new HttpStringContent(JsonExtension.SafeCreateArrayValueOrNull(noteUploadPackage.NoteContainer.GroupIndexes).Stringify()), "group_index");
                // Each image asset setting is serialized on its own and collected into one JSON
                // array, sent as a single string part.
                var imageAssetSettingsJson = new JsonArray();
                foreach (var imageAsset in noteUploadPackage.ImageAssetSettings)
                {
                    imageAssetSettingsJson.Add(imageAsset.Serialize());
                }
                postContent.Add(new HttpStringContent(imageAssetSettingsJson.Stringify()), "image_assets");
                postContent.Add(new HttpStringContent(JsonExtension.SafeCreateArrayValueOrNull(noteUploadPackage.NoteContainer.ImageSizes).Stringify()), "image_sizes");
                if (noteUploadPackage.NoteContainer.PageOriginalAspectRatio != null)
                {
                    // Invariant culture keeps a dot as the decimal separator, so a ratio of 1.5 is
                    // sent as "1.5" even where the current culture would write "1,5".
                    postContent.Add(new HttpStringContent(((double)noteUploadPackage.NoteContainer.PageOriginalAspectRatio).ToString(CultureInfo.InvariantCulture)), "page_original_aspect");
                }
                postContent.Add(new HttpStringContent(JsonExtension.SafeCreateArrayValueOrNull(noteUploadPackage.NoteContainer.AudioList).Stringify()), "playlist");
                if (noteUploadPackage.NoteContainer.ThumbnailAsset != null)
                {
                    // The thumbnail and audio streams come from the package and are not added to a
                    // Disposables scope here, unlike the streams the asset methods below open
                    // themselves.
                    var thumbnailStream = noteUploadPackage.NoteContainer.ThumbnailAsset.AsImageAsset().Content;
                    var httpFileContent = new HttpStreamContent(thumbnailStream);
                    httpFileContent.Headers.ContentType = new HttpMediaTypeHeaderValue("image/jpeg");
                    postContent.Add(httpFileContent, "thumbnail", "thumbnail.jpg");
                }
                if (noteUploadPackage.AudioPackage != null)
                {
                    var audioStream = noteUploadPackage.AudioPackage.Content;
                    var httpFileContent = new HttpStreamContent(audioStream);
                    httpFileContent.Headers.ContentType = new HttpMediaTypeHeaderValue("audio/m4a");
                    postContent.Add(httpFileContent, "audio_file", "audio.m4a");
                }
                // Each flag is sent as "1" only when it is true; a false flag leaves the part out.
                if (noteUploadPackage.IsRoughCopyEveryImageAsset)
                {
                    postContent.Add(new HttpStringContent("1"), "zero");
                }
                if (noteUploadPackage.IsHighQualityEveryImageAsset)
                {
                    postContent.Add(new HttpStringContent("1"), "hq");
                }
                if (noteUploadPackage.ModifiedAt != null)
                {
                    // The nullable date is cast after the null check and formatted with the shared
                    // server format and invariant culture, so the text does not change with the
                    // user's locale.
                    postContent.Add(new HttpStringContent(((DateTime)noteUploadPackage.ModifiedAt).ToString(QuataTixServerConstants.DateTimeFormatForHttpParameter, CultureInfo.InvariantCulture)), "modified_at");
                }
                return await _httpClient.HookPostAsync(uri, postContent, cancelToken, progress);
            }, user, cancellationToken))
            {
                EnsureSuccessStatusCode(response);
                // The upload result is parsed from the body only after the status check above has
                // passed.
                var noteUploadResult = await this.EnsureSuccessStatusCodeAndParseNoteUploadResult(response, cancellationToken);
                return noteUploadResult;
            }
        }

        /// <summary>
        /// Copies the given notes into the destination course in one request; nothing is read from
        /// the response beyond its status.
        /// </summary>
        private async Task CopyNotesAsync(IEnumerable<long> noteIds, long courseId, string suffix, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            using (var response = await this.RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, @"/api/notes/multi_copy");
                var noteIdsJson = new JsonArray();
                // Ids are collected as JSON numbers, so ids 12 and 34 become the note_ids string
                // "[12,34]".
                foreach (var noteId in noteIds)
                {
                    noteIdsJson.Add(JsonValue.CreateNumberValue(noteId));
                }
                var postContent = new HttpMultipartFormDataContent();
                postContent.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
                postContent.Add(new HttpStringContent(noteIdsJson.Stringify()), "note_ids");
                postContent.Add(new HttpStringContent(courseId.ToString(CultureInfo.InvariantCulture)), "destination_course_id");
                // A null or empty suffix omits name_suffix entirely instead of sending an empty
                // field.
                if (!string.IsNullOrEmpty(suffix))
                {
                    postContent.Add(new HttpStringContent(suffix), "name_suffix");
                }
                return await _httpClient.HookPostAsync(uri, postContent, cancelToken);
            }, user, cancellationToken))
            {
                EnsureSuccessStatusCode(response);
            }
        }
        
        /// <summary>
        /// Uploads the asset file with any thumbnails and returns the Guid read from the "result"
        /// field of the JSON response.
        /// </summary>
        private async Task<Guid> UploadAssetPackageAsync(IAssetUploadPackage assetUploadPackage, IProgress<AmountOfDataTransferred> progress, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            using (var response = await this.RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                // Streams opened below are registered here, and this using wraps the awaited post,
                // so they are disposed only after HookPostAsync has finished sending the body.
                using (var disposables = new Disposables())
                {
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, @"/api/assets/upload");
                    var postContent = new HttpMultipartFormDataContent();
                    postContent.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
                    // Materialized once so the count check and the indexed loop work on the same
                    // sequence.
                    var thumbnails = assetUploadPackage.Thumbnails.ToList();
                    if (thumbnails.Count > 0)
                    {
                        var thumbIndexes = new JsonArray();
                        for (var i = 0; i < thumbnails.Count; i++)
                        {
                            var thumbnail = thumbnails[i];
                            // Part names run thumb0, thumb1 and so on; the file name appends the
                            // file's type, giving for example "thumb0.jpg" when FileType is
                            // ".jpg".
                            var partName = string.Format(CultureInfo.InvariantCulture, "thumb{0}", i);
                            var thumbnailStream = disposables.Add(await thumbnail.OpenReadAsync().AsTask(cancelToken));
                            var httpFileContent = new HttpStreamContent(thumbnailStream);
                            httpFileContent.Headers.ContentType = new HttpMediaTypeHeaderValue(thumbnail.SafeGetContentType());
                            postContent.Add(httpFileContent, partName, partName + thumbnail.FileType);
                            thumbIndexes.Add(partName.SafeCreateStringValue());
                        }
                        // thumbnail_index lists the part names in order, such as
                        // ["thumb0","thumb1"], and is sent only when at least one thumbnail
                        // exists.
                        postContent.Add(new HttpStringContent(thumbIndexes.Stringify()), "thumbnail_index");
                    }
                    // The asset file is opened and registered last, after all thumbnails, and sent
                    // as the "file" part named "asset" plus its file type.
                    var assetStream = disposables.Add(await assetUploadPackage.Content.OpenReadAsync().AsTask(cancelToken));
                    var assetContent = new HttpStreamContent(assetStream);
                    assetContent.Headers.ContentType = new HttpMediaTypeHeaderValue(assetUploadPackage.Content.SafeGetContentType());
                    postContent.Add(assetContent, "file", "asset" + assetUploadPackage.Content.FileType);
                    if (assetUploadPackage.ReUploadTargetId != null)
                    {
                        postContent.Add(new HttpStringContent(assetUploadPackage.ReUploadTargetId.ToString()), "uuid");
                    }
                    return await _httpClient.HookPostAsync(uri, postContent, cancelToken, progress);
                }
            }, user, cancellationToken))
            {
                EnsureSuccessStatusCode(response);
                // The body is read after the lambda has returned, so the caller's
                // cancellationToken is used here rather than the lambda's token.
                var jsonString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(jsonString);
                // The response body must be a JSON object; the Guid is taken from its "result"
                // field.
                var uuidString = JsonObject.Parse(jsonString).SafeGetNamedGuid("result");
                return uuidString;
            }
        }
        
        /// <summary>
        /// Posts a replacement document for an existing asset. The response status is checked, so a
        /// failed request surfaces from this method.
        /// </summary>
        private async Task UpdateAssetOwnerStatus(Guid assetId, Windows.Storage.IStorageFile storageFile, IProgress<AmountOfDataTransferred> progress, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            using (var response = await this.RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                using (var disposables = new Disposables())
                {
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, @"/api/assets/update_docs");
                    var postContent = new HttpMultipartFormDataContent();
                    postContent.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
                    postContent.Add(new HttpStringContent(assetId.ToString()), "asset_id");
                    // The opened file stream is registered with disposables so it is closed once
                    // the post completes or throws.
                    var fileStream = disposables.Add(await storageFile.OpenReadAsync().AsTask(cancelToken));
                    var httpFileContent = new HttpStreamContent(fileStream);
                    httpFileContent.Headers.ContentType = new HttpMediaTypeHeaderValue(storageFile.SafeGetContentType());
                    // The part is named "file" plus the storage file's type, for example
                    // "file.pdf" when FileType is ".pdf".
                    postContent.Add(httpFileContent, "file", "file" + storageFile.FileType);
                    return await _httpClient.HookPostAsync(uri, postContent, cancelToken, progress);
                }
            }, user, cancellationToken))
            {
                EnsureSuccessStatusCode(response);
            }
        }
    }
}
