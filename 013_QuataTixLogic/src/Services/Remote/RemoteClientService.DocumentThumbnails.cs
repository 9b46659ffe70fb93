/*
 * Downloads page thumbnails of a document, or of a document snapshot, into a caller-supplied
 * storage file, and uploads a replacement thumbnail for a page. Each call runs its HTTP request
 * inside RunPersonalUserFunctionAsync, which supplies the user's token (server information and
 * auth token) and a cancellation token to the lambda. The download methods then map the response
 * through EnsureSuccessDownloadResponseCode. Only an Ok code hands the response to the caller; the
 * other codes become exceptions. The upload treats a bad-request response as a logged warning
 * rather than a failure.
 */
#region Using Directives


using DravoNia.Foundation;
using DravoNia.Foundation.Abstractions;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Logic.Models.Remote;
using System;
using System.Globalization;
using System.IO.Compression;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.Web.Http;
using Windows.Web.Http.Filters;
using Windows.Web.Http.Headers;


#endregion


namespace QuataTix.Logic.Services.Remote
{
	#region Type RemoteClientService


	/// <summary>
	/// DravoNia サーバー側の WebAPI クライアント処理を提供します。
	/// </summary>
	public sealed partial class RemoteClientService : IRemoteClientService, System.IDisposable
	{
		#region Methods


		/// <summary>
		/// ドキュメントのサムネイルをダウンロードします。
		/// </summary>
		/// <param name="documentId">
		/// サムネイル取得対象のドキュメント ID。
		/// </param>
		/// <param name="index">
		/// サムネイル取得対象のページ番号。
		/// </param>
		/// <param name="thumbnailSize">
		/// サムネイルを取得するサイズ。
		/// </param>
		/// <param name="storageFile">
		/// サムネイルの格納先。
		/// </param>
		/// <param name="progress">
		/// 読み書きの進捗状況会場通知先。
		/// </param>
		/// <param name="user">
		/// サムネイルを取得するユーザー。
		/// </param>
		/// <param name="cancellationToken">
		/// 取り消しの通知を受け取る対象。
		/// </param>
		/// <returns>
		/// アクセス結果。
		/// </returns>
		public async Task<IResponseInformation> DownloadDocumentThumbnailAsync(long documentId, uint index, ThumbnailSize thumbnailSize, IStorageFile storageFile, IProgress<AmountOfDataTransferred> progress, ISignedInUserCore user, CancellationToken cancellationToken)
		{
			var response = await this.RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
			{
				// Format argument {0} is the auth token, placed in the query string; {1} to {3}
				// fill the path with document ID, page index and the size segment from
				// ThumbnailSizeToUriString.
				var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/documents/{1}/thumbnail/{2}/{3}?auth_token={0}", userToken.AuthToken, documentId, index, ThumbnailSizeToUriString(thumbnailSize));

				// The response is written into storageFile while progress is reported; the false
				// flag is the only argument that differs from the snapshot download call.
				return await _httpClient.HookClientDownloadAsync(uri, storageFile, false, cancelToken, progress);
			}, user, cancellationToken);

			// Only the Ok branch detaches the response into the returned result; on the throwing
			// branches it stays attached to the disposer when the using block ends.
			using (var disposer = Detachable.Attach(response))
			{
				switch (EnsureSuccessDownloadResponseCode(disposer.Ref))
				{
					case DownloadResponseCode.Ok:
						// Detach passes ownership of the response to the returned information
						// object, so the caller is responsible for it from here on.
						return new HttpClinetResponseInformation(disposer.Detach());
					case DownloadResponseCode.Processing:
						// The Processing code gets its own exception type, distinct from the
						// UnexpectedException thrown for every other code.
						throw new DownloadWaitingForReadiedException();
					default:
						throw new UnexpectedException();
				}
			}
		}

		/// <summary>
		/// ドキュメントのサムネイルを更新します。
		/// </summary>
		/// <param name="documentId">
		/// サムネイル更新対象のドキュメント ID。
		/// </param>
		/// <param name="page">
		/// サムネイルを更新するページ。
		/// </param>
		/// <param name="generation">
		/// 更新対象のサムネイルのバージョン。
		/// </param>
		/// <param name="thumbnailFile">
		/// 更新で使用するサムネイル。
		/// </param>
		/// <param name="progress">
		/// サムネイルのアップロードの進捗状況通知先。
		/// </param>
		/// <param name="user">
		/// サムネイルを更新するユーザー。
		/// </param>
		/// <param name="cancellationToken">
		/// 取り消しの通知を受け取る対象。
		/// </param>
		/// <returns>
		/// 処理の完了を監視するためのタスク。
		/// </returns>
		public async Task UpdateDocumentThumbnailAsync(long documentId, int page, long generation, IStorageFile thumbnailFile, IProgress<AmountOfDataTransferred> progress, ISignedInUserCore user, CancellationToken cancellationToken)
		{
			try
			{
				var response = await this.RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
				{
					// Unlike the downloads, the path carries only document ID and page; the auth
					// token travels as a form field instead of in the query string.
					var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/documents/{0}/thumbnail/{1}", (documentId), (page));

					var form = new HttpMultipartFormDataContent();

					form.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
					// Invariant culture keeps the number free of locale-specific formatting, so a
					// generation of 1234 is sent as the plain text 1234.
					form.Add(new HttpStringContent((generation).ToString(CultureInfo.InvariantCulture)), "generation");

					using (var disposables = new Disposables())
					{
						// The read stream is registered with disposables so it stays open until
						// the post completes. The part file name is "thumb" plus the file's
						// extension, for example thumb.png for a .png file.
						form.Add(new HttpStreamContent(disposables.Add(await thumbnailFile.OpenReadAsync().AsTask(cancelToken))) { Headers = { ContentType = new HttpMediaTypeHeaderValue(thumbnailFile.SafeGetContentType()) } }, "data", "thumb" + thumbnailFile.FileType);

						// Awaiting inside the using block matters: returning the task unawaited
						// would dispose the stream before the upload had read it.
						return await this._httpClient.HookPostAsync(uri, form, cancelToken, progress);
					}
				}, user, cancellationToken);


				using (var disposer = Detachable.Attach(response))
				{
					// A 400 response is logged with its body and the method then completes
					// normally without throwing.
					if (disposer.Ref.StatusCode == HttpStatusCode.BadRequest)
					{
						var json = await disposer.Ref.Content.ReadAsStringAsync().AsTask(cancellationToken);

						Log.Warn(json);
					}
					else
					{
						// Any other non-success status is turned into an exception here, which the
						// catch blocks below either rethrow or log.
						this.EnsureSuccessStatusCode(disposer.Ref);

						// The success body is read and logged only while a debugger is attached,
						// so normal runs skip reading it.
						if (System.Diagnostics.Debugger.IsAttached)
						{
							var json = await disposer.Ref.Content.ReadAsStringAsync().AsTask(cancellationToken);

							Log.Debug(json);
						}
					}
				}
			}
			catch (System.OperationCanceledException)
			{
				// Cancellation is rethrown before the general catch so it is never swallowed by
				// it.
				throw;
			}
			catch (System.Exception ex)
			{
				// A bad request surfacing as an exception HResult is logged and swallowed,
				// matching the status-code path above; any other exception propagates.
				if (ex.HResult == HResults.HTTP_E_STATUS_BAD_REQUEST)
					Log.Warn("HTTP_E_STATUS_BAD_REQUEST");

				else
					throw;
			}
		}


		/// <summary>
		/// ドキュメントのサムネイルをダウンロードします。
		/// </summary>
		/// <param name="documentId">
		/// サムネイル取得対象のドキュメント ID。
		/// </param>
		/// <param name="snapshotId">
		/// サムネイル取得対象のドキュメントスナップショットの ID。
		/// </param>
		/// <param name="index">
		/// サムネイル取得対象のページ番号。
		/// </param>
		/// <param name="thumbnailSize">
		/// サムネイルを取得するサイズ。
		/// </param>
		/// <param name="storageFile">
		/// サムネイルの格納先。
		/// </param>
		/// <param name="progress">
		/// 読み書きの進捗状況会場通知先。
		/// </param>
		/// <param name="user">
		/// サムネイルを取得するユーザー。
		/// </param>
		/// <param name="cancellationToken">
		/// 取り消しの通知を受け取る対象。
		/// </param>
		/// <returns>
		/// アクセス結果。
		/// </returns>
		public async Task<IResponseInformation> DownloadDocumentThumbnailSnapshotAsync(long documentId, long snapshotId, uint index, ThumbnailSize thumbnailSize, IStorageFile storageFile, IProgress<AmountOfDataTransferred> progress, ISignedInUserCore user, CancellationToken cancellationToken)
		{
			var response = await this.RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
			{
				// Placeholders match the page download, with the snapshot ID inserted as {2}
				// between document ID and page index.
				var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/documents/{1}/snapshots/{2}/thumbnail/{3}/{4}?auth_token={0}", userToken.AuthToken, documentId, snapshotId, index, ThumbnailSizeToUriString(thumbnailSize));

				// Passes true for the flag that the page download passes as false; the rest of the
				// call is identical.
				return await _httpClient.HookClientDownloadAsync(uri, storageFile, true, cancelToken, progress);
			}, user, cancellationToken);

			using (var disposer = Detachable.Attach(response))
			{
				// Response-code handling is the same as in DownloadDocumentThumbnailAsync.
				switch (EnsureSuccessDownloadResponseCode(disposer.Ref))
				{
					case DownloadResponseCode.Ok:
						return new HttpClinetResponseInformation(disposer.Detach());
					case DownloadResponseCode.Processing:
						throw new DownloadWaitingForReadiedException();
					default:
						throw new UnexpectedException();
				}
			}
		}
		#endregion
	}


	#endregion
}
