/*
 * Deletes, uploads and downloads notes on the remote server as one part of the remote client
 * service. Each public method passes a lambda to RunPersonalUserFunctionAsync, which calls it with
 * a signed-in token (server information and auth token) and a cancellation token, and then checks
 * the HTTP response it returns. Uploads send a multipart form with the note file and optional
 * metadata. Downloads write into a given storage file and return response information, or null
 * after logging an unexpected failure.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Web.Http;
using Windows.Web.Http.Headers;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Exceptions;
using QuataTix.Models;
using QuataTix.Models.Remote;

namespace QuataTix.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// 指定したノートを削除
        /// </summary>
        /// <param name="user">削除するユーザー</param>
        /// <param name="noteId">削除するノートのID</param>
        /// <param name="cancellationToken">キャンセル用トークン</param>
        public async Task DeleteNoteAsync(ISignedInUserCore user, long noteId, CancellationToken cancellationToken)
        {
            // In the URI template, {0} takes the auth token and {1} takes noteId, following the
            // order of the arguments after the template.
            using (var response = await this.RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
                await this._httpClient.HookDeleteAsync(
                    ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/notes/{1}?auth_token={0}",
                        userToken.AuthToken, noteId), cancelToken), user, cancellationToken))
            {
                // The status check runs while the response is still inside the using block; the
                // method returns nothing, so a failed check is the only sign of an error.
                this.EnsureSuccessStatusCode(response);
            }
        }

        /// <summary>
        /// The status code is not checked here. TryDownloadNoteAsync checks it and owns the
        /// returned response.
        /// </summary>
        private async Task<HttpResponseMessage> UncheckDownloadNoteAsync(SignedInToken token, long noteId, IStorageFile storageFile,
            CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            var uri = ServerApiUriBuilder.GetSignedInServerApiUri(token.ServerInformation, "/api/notes/{1}?auth_token={0}",
                token.AuthToken, noteId);
            return await this._httpClient.HookClientDownloadAsync(uri, storageFile, false, cancellationToken, progress, false);
        }

        public async Task<NoteUploadResult> UploadNoteAsync(
            ISignedInUserCore user,
            INoteUploadPackage noteUploadPackage,
            CancellationToken cancellationToken,
            IProgress<AmountOfDataTransferred> progress)
        {
            using (var response = await this.RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/notes/upload");

                // Form Data作成
                var fd = new HttpMultipartFormDataContent();
                // For uploads the auth token goes in the form body instead of the query string.
                fd.Add(new HttpStringContent(userToken.AuthToken), "auth_token");

                // Optional ids are left out of the form when null, and InvariantCulture keeps the
                // numbers free of culture-specific formatting.
                if (noteUploadPackage.NoteId != null)
                    fd.Add(new HttpStringContent(noteUploadPackage.NoteId.Value.ToString(CultureInfo.InvariantCulture)), "id");
                if (noteUploadPackage.CourseId != null)
                    fd.Add(new HttpStringContent(noteUploadPackage.CourseId.Value.ToString(CultureInfo.InvariantCulture)), "course_id");
                fd.Add(new HttpStringContent(noteUploadPackage.Version.ToString(CultureInfo.InvariantCulture)), "version");
                // The name field is only sent when it is neither null nor empty.
                if (!string.IsNullOrEmpty(noteUploadPackage.NoteName))
                    fd.Add(new HttpStringContent(noteUploadPackage.NoteName), "name");

                // The POST is awaited inside this using block so the stream stays open while the
                // body is sent; awaiting it after the block would send a disposed stream.
                using (var stream = await noteUploadPackage.Content.OpenReadAsync().AsTask(cancelToken))
                {
                    var hsc = new HttpStreamContent(stream);
                    hsc.Headers.ContentType = new HttpMediaTypeHeaderValue(noteUploadPackage.Content.SafeGetContentType());
                    // The part's file name is "note" plus the file's extension, so a FileType of
                    // ".pdf" gives "note.pdf".
                    fd.Add(hsc, "data", "note" + noteUploadPackage.Content.FileType);

                    // アセットを送信
                    var assets = noteUploadPackage.AssetReference.ToList();
                    // The assets field is sent only when there are assets, as one JSON array
                    // string of their GUID values; with no assets the field is left out.
                    if (assets.Count > 0)
                    {
                        var assetsArray = new JsonArray();
                        foreach (var asset in assets)
                            assetsArray.Add(asset.CreateGuidValue());
                        fd.Add(new HttpStringContent(assetsArray.Stringify()), "assets");
                    }

                    return await this._httpClient.HookPostAsync(uri, fd, cancelToken, progress);
                }
            }, user, cancellationToken))
            {
                return await this.EnsureSuccessStatusCodeAndParseNoteUploadResult(response, cancellationToken);
            }
        }

        // ダウンロード中に何かしらの例外が発生したら、ログに記録して、nullを返す
        public async Task<IResponseInformation> TryDownloadNoteAsync(ISignedInUserCore user, long noteId, IStorageFile storageFile,
            CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            try
            {
                // Only the Ok branch calls Detach and hands the response to the returned object;
                // on the other branches it stays in the wrapper that the using block disposes.
                using (var dr = Detachable.Attach(await this.RunPersonalUserFunctionAsync(
                         (userToken, cancelToken) =>
                             this.UncheckDownloadNoteAsync(userToken, noteId, storageFile, cancelToken, progress),
                         user, cancellationToken))
                     )
                {
                    switch (this.EnsureSuccessDownloadResponseCode(dr.Ref))
                    {
                        case DownloadResponseCode.Ok:
                            return new HttpClinetResponseInformation(dr.Detach());

                        case DownloadResponseCode.Processing:
                            // A note that is still being processed raises this exception, which
                            // the first catch rethrows to the caller.
                            throw new DownloadWaitingForReadiedException();

                        default:
                            // バグの可能性について
                            throw new UnexpectedException();
                    }
                }
            }
            catch (DownloadWaitingForReadiedException)
            {
                // These specific catches must come before the general one; otherwise waiting,
                // cancellation and sign-out would be logged and turned into null.
                throw;
            }
            catch (OperationCanceledException)
            {
                // キャンセルは、上に渡す
                throw;
            }
            catch (SignedOutException)
            {
                // ログアウトは、上に渡す
                throw;
            }
            catch (Exception ex)
            {
                // Every other exception ends here, including the UnexpectedException from the
                // default branch, and the caller gets null instead of an exception.
                Log.Warn(ex);
                return null;
            }
        }
    }
}
