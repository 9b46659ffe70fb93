/*
 * Sends notes to the server, fetches them into a local file and deletes them. Each public method
 * builds its request inside a lambda that RunPersonalUserFunctionAsync calls with the signed-in
 * token and a cancellation token, then checks the returned response itself. Both download methods
 * share UncheckDownloadNoteAsync and sort the result by download response code: Ok gives the
 * wrapped response and Processing throws DownloadWaitingForReadiedException. TryDownloadNoteAsync
 * differs only in turning other failures into a logged null.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Models.Remote;
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Web.Http;
using Windows.Web.Http.Headers;

namespace QuataTix.Logic.Services.Remote
{
    /// <summary>
    /// Web ClientServiceです。
    /// </summary>
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// ノートをアップロードします。
        /// </summary>
        /// <param name="user">対象とするユーザのリモート操作を行うためのオブジェクト。</param>
        /// <param name="noteUploadPackage">ノートアップロードパッケージ。</param>
        /// <param name="progress">進捗を通知するオブジェクト。</param>
        /// <param name="cancellationToken">キャンセル要求を通知するオブジェクト。</param>
        /// <returns>ノートアップロード結果。</returns>
        public async Task<NoteUploadResult> UploadNoteAsync(ISignedInUserCore user,
            INoteUploadPackage noteUploadPackage,
            IProgress<AmountOfDataTransferred> progress,
            CancellationToken cancellationToken)
        {
            // The request uses the userToken and cancelToken passed into the lambda rather than
            // the caller's arguments, and the lambda's return value comes back here as response.
            var response = await this.RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                // Unlike download and delete, this call puts the auth token in a form field rather
                // than in the query string.
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
                    "/api/notes/upload");

                // The await on the post sits inside this using, so the read stream stays open
                // until the upload has finished.
                using (var upFile = await noteUploadPackage.Content.OpenReadAsync().AsTask(cancelToken))
                {
                    // Numeric fields are formatted with the invariant culture, so the text sent
                    // does not depend on the device's regional settings.
                    var formContent = new HttpMultipartFormDataContent();
                    formContent.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
                    // The id field is sent only when NoteId has a value, and course_id only when
                    // CourseId has one.
                    if (noteUploadPackage.NoteId.HasValue)
                        formContent.Add(new HttpStringContent(
                            noteUploadPackage.NoteId.Value.ToString(CultureInfo.InvariantCulture)), "id");
                    if (noteUploadPackage.CourseId.HasValue)
                        formContent.Add(new HttpStringContent(
                            noteUploadPackage.CourseId.Value.ToString(CultureInfo.InvariantCulture)), "course_id");
                    // The version field is sent on every upload, unlike the optional fields around
                    // it.
                    formContent.Add(new HttpStringContent(
                        noteUploadPackage.Version.ToString(CultureInfo.InvariantCulture)), "version");
                    // The name field is left out when NoteName is null or empty.
                    if (!string.IsNullOrEmpty(noteUploadPackage.NoteName))
                        formContent.Add(new HttpStringContent(noteUploadPackage.NoteName), "name");

                    // The file part is named data and its file name is note plus the file type, so
                    // a file of type .pdf is sent as note.pdf.
                    var theStreamContent = new HttpStreamContent(upFile);
                    theStreamContent.Headers.ContentType = new HttpMediaTypeHeaderValue(
                        noteUploadPackage.Content.SafeGetContentType());
                    formContent.Add(theStreamContent, "data", "note" + noteUploadPackage.Content.FileType);

                    // ToList enumerates AssetReference once, so the count check and the loop see
                    // the same items.
                    var gids = noteUploadPackage.AssetReference.ToList();
                    if (gids.Count > 0)
                    {
                        // The assets field is added only when there is at least one reference, as
                        // a JSON array string built from each reference's CreateGuidValue.
                        var assetsArray = new JsonArray();
                        foreach (var gid in gids)
                            assetsArray.Add(gid.CreateGuidValue());
                        formContent.Add(new HttpStringContent(assetsArray.Stringify()), "assets");
                    }

                    // The progress object goes to HookPostAsync, so progress reports follow the
                    // upload of the form body.
                    return await this._httpClient.HookPostAsync(uri, formContent, cancelToken, progress);
                }
            },
            user,
            cancellationToken);

            // The status is checked before the body is read, so a failed upload never reaches the
            // JSON parsing below.
            this.EnsureSuccessStatusCode(response);
            
            // MEMO: 201以外は今のところないのでNullチェックいらない。

            var noteJson = await response.Content.ReadAsStringAsync();
            // The body must be a JSON array of objects, because GetObject throws on any other
            // element. Each object becomes one note information entry, and an empty array gives a
            // result with no entries.
            var ja = JsonArray.Parse(noteJson);
            var result = new NoteUploadResult(
               from gv in ja
               select gv.GetObject().CreateNoteInformationFromV1Json());
            return result;
        }

        /// <summary>
        /// ダウンロード準備が完了するまで繰り返し、ノートをダウンロードします。
        /// </summary>
        /// <param name="user">対象とするユーザのリモート操作を行うためのオブジェクト。</param>
        /// <param name="noteId">ノートID。</param>
        /// <param name="storageFile">対象とする書き込み可能なファイルオブジェクト。</param>
        /// <param name="progress">進捗を通知するオブジェクト。</param>
        /// <param name="cancellationToken">キャンセル要求を通知するオブジェクト。</param>
        /// <returns>要求されたノートが存在するレスポンス情報。</returns>
        public async Task<IResponseInformation> DownloadNoteAsync(ISignedInUserCore user,
            long noteId,
            IStorageFile storageFile,
            IProgress<AmountOfDataTransferred> progress,
            CancellationToken cancellationToken)
        {
            // The note body is written to storageFile by UncheckDownloadNoteAsync, which does no
            // status check of its own. The check is made here.
            var response = await this.RunPersonalUserFunctionAsync(
                (userToken, cancelToken) => this.UncheckDownloadNoteAsync(userToken, noteId, storageFile, cancelToken, progress),
                user,
                cancellationToken);

            // On Ok the response is passed on through Detach before the using block ends. The
            // throwing branches leave it attached when the block is exited.
            using (var attachedResponse = response.Attach())
                switch (this.EnsureSuccessDownloadResponseCode(attachedResponse.Ref))
                {
                    case DownloadResponseCode.Ok:
                        return new HttpClinetResponseInformation(attachedResponse.Detach());
                    // Processing is signalled with its own exception, so callers can tell a note
                    // that is not ready yet apart from other failures. This method does not retry.
                    case DownloadResponseCode.Processing:
                        throw new DownloadWaitingForReadiedException();
                    // Any other download response code is treated as unexpected.
                    default:
                        throw new UnexpectedException();
                }
        }

        /// <summary>
        /// ノートをダウンロード試行します。
        /// 通信上の問題がある場合、例外ではなくnullを返却します。
        /// </summary>
        /// <param name="user">対象とするユーザのリモート操作を行うためのオブジェクト。</param>
        /// <param name="noteId">ノートID。</param>
        /// <param name="storageFile">対象とする書き込み可能なファイルオブジェクト。</param>
        /// <param name="progress">進捗を通知するオブジェクト。</param>
        /// <param name="cancellationToken">キャンセル要求を通知するオブジェクト。</param>
        /// <returns>要求されたノートが存在するレスポンス情報。</returns>
        public async Task<IResponseInformation> TryDownloadNoteAsync(ISignedInUserCore user,
            long noteId,
            IStorageFile storageFile,
            IProgress<AmountOfDataTransferred> progress,
            CancellationToken cancellationToken)
        {
            // The body matches DownloadNoteAsync; only the handling of exceptions differs.
            try
            {
                var response = await this.RunPersonalUserFunctionAsync(
                    (userToken, cancelToken) => this.UncheckDownloadNoteAsync(userToken, noteId, storageFile, cancelToken, progress),
                    user,
                    cancellationToken);

                using (var attachedResponse = response.Attach())
                    switch (this.EnsureSuccessDownloadResponseCode(attachedResponse.Ref))
                    {
                        case DownloadResponseCode.Ok:
                            return new HttpClinetResponseInformation(attachedResponse.Detach());
                        case DownloadResponseCode.Processing:
                            throw new DownloadWaitingForReadiedException();
                        default:
                            throw new UnexpectedException();
                    }
            }
            catch (DownloadWaitingForReadiedException ex)
            {
                // ダウンロード要求は受理されているので、ここでは処理しない。
                throw;
            }
            catch (OperationCanceledException ex)
            {
                // キャンセルはキャンセルしなければならない。
                throw;
            }
            catch (SignedOutException ex)
            {
                // ユーザ側の行動要求があったので、そっちに通知する。
                throw;
            }
            catch (Exception ex)
            {
                // Every other exception is logged and turned into null, including the
                // UnexpectedException thrown above and any failure inside
                // RunPersonalUserFunctionAsync, so callers must handle a null result.
                Log.Warn(ex);

                // ほか、ネットワークが切れたり、タイムアウトしたとき。
                return null;
            }
        }

        /// <summary>
        /// <see cref="HttpAccessExtension.HookClientDownloadAsync(HttpClient, Uri, IStorageFile, bool, CancellationToken, IProgress{AmountOfDataTransferred})" />
        ///  を使いノートをダウンロードします。
        /// </summary>
        /// <param name="token">対象とするユーザのリモート操作を行うためのオブジェクト。</param>
        /// <param name="noteId">ノートID。</param>
        /// <param name="storageFile">対象とする書き込み可能なファイルオブジェクト。</param>
        /// <param name="progress">進捗を通知するオブジェクト。</param>
        /// <param name="cancellationToken">キャンセル要求を通知するオブジェクト。</param>
        /// <returns>要求されたノートが存在するレスポンス情報。</returns>
        public async Task<HttpResponseMessage> UncheckDownloadNoteAsync(
            SignedInToken token,
            long noteId,
            IStorageFile storageFile,
            CancellationToken cancellationToken,
            IProgress<AmountOfDataTransferred> progress)
        {
            // The arguments fill {0} and {1}, so the note id goes into the path and the auth token
            // into the query. For noteId 42 the path is /api/notes/42 followed by the token.
            var uri = ServerApiUriBuilder.GetSignedInServerApiUri(token.ServerInformation,
                "/api/notes/{1}?auth_token={0}", token.AuthToken, noteId);
            // The response is returned without a status check. DownloadNoteAsync and
            // TryDownloadNoteAsync classify it afterwards.
            var response = await this._httpClient.HookClientDownloadAsync(uri,
                storageFile,
                false,
                cancellationToken,
                progress);

            return response;
        }

        /// <summary>
        /// ノートを削除します。
        /// </summary>
        /// <param name="user">対象とするユーザのリモート操作を行うためのオブジェクト。</param>
        /// <param name="noteId">ノートID。</param>
        /// <param name="cancellationToken">キャンセル要求を通知するオブジェクト。</param>
        /// <returns>タスク。</returns>
        public async Task DeleteNoteAsync(ISignedInUserCore user,
            long noteId,
            CancellationToken cancellationToken)
        {
            // The same URI form as the download addresses the note, sent with the DELETE method.
            // The response is disposed as soon as its status has been checked.
            using (var response = await this.RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
            {
                var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
                    "/api/notes/{1}?auth_token={0}", userToken.AuthToken, noteId);
                return await this._httpClient.HookDeleteAsync(uri, cancelToken);
            },
            user,
            cancellationToken))
            {
                // Only the status is checked here. Nothing is read from the response body.
                this.EnsureSuccessStatusCode(response);
            }
        }
    }
}
