/*
 * Sends the remote client's submission and screen-sharing requests to the server and turns the
 * replies into results. Every public method opens the signed-in user's token in a using block and
 * builds a service URI with BuildServerServiceRequestUri. It then issues a GET or a POST through
 * the shared _httpClient and, in most methods, checks the status with EnsureSuccessStatusCode.
 * Results are nothing, the raw reply text, or values parsed by JSON serializers, with private
 * helpers doing the list parsing. A separate helper reads the server clock from the health check's
 * Date header, and the upload path posts a multipart body guarded by a callback that reports
 * upload_fail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Web.Http;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Services.Remote
{
	public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
	{
		#region IRemoteClaientService メンバ

		/// <summary>指定の課題に送信済みのメッセージを更新します。</summary>
		/// <param name="user">ユーザ。</param>
		/// <param name="courseId">講座の識別子。</param>
		/// <param name="submissionNumber">課題の識別子。</param>
		/// <param name="message">メッセージ。</param>
		/// <param name="cancellationToken">キャンセルトークン。</param>
		public async Task UpdateSubmissionMessageAsync(ISignedInUserCore user, long courseId, long submissionNumber, string message, CancellationToken cancellationToken)
		{
			// The user token is held in a using block for the whole request and disposed when the
			// call finishes or throws; every public method below follows the same pattern.
			using (var token = user.UserToken)
			{
				// Posts course_id, submission_number and message as form fields; numbers go
				// through long.ToString, so a submissionNumber of 12 is sent as "12". The only
				// outcome is completion or an exception.
				using (var response = await this._httpClient.HookPostAsync(user.BuildServerServiceRequestUri("v2/submission/submit_message"), new HttpFormUrlEncodedContent(new KeyValuePair<string, string>[] { new KeyValuePair<string, string>("course_id", courseId.ToString()), new KeyValuePair<string, string>("submission_number", submissionNumber.ToString()), new KeyValuePair<string, string>("message", message) }), cancellationToken))
				{
					// Throws on a non-success status so the caller learns the message was not
					// stored; the reply body is never read.
					this.EnsureSuccessStatusCode(response);
				}
			}
		}
		/// <summary>指定の課題に送信済みのメッセージを更新します。</summary>
		/// <param name="user">ユーザ。</param>
		/// <param name="courseId">講座の識別子。</param>
		/// <param name="message">メッセージ。</param>
		/// <param name="cancellationToken">キャンセルトークン。</param>
		public async Task LegacyUpdateSubmissionMessageAsync(ISignedInUserCore user, long courseId, string message, CancellationToken cancellationToken)
		{
			using (var token = user.UserToken)
			{
				// Uses the same submit_message endpoint as UpdateSubmissionMessageAsync, but
				// always sends submission_number as the string "0" instead of a caller-supplied
				// number.
				using (var response = await this._httpClient.HookPostAsync(user.BuildServerServiceRequestUri("v2/submission/submit_message"), new HttpFormUrlEncodedContent(new KeyValuePair<string, string>[] { new KeyValuePair<string, string>("course_id", courseId.ToString()), new KeyValuePair<string, string>("submission_number", "0"), new KeyValuePair<string, string>("message", message) }), cancellationToken))
				{
					this.EnsureSuccessStatusCode(response);
				}
			}
		}
		/// <summary>指定の課題を再開します。</summary>
		/// <param name="user">ユーザ。</param>
		/// <param name="courseId">講座の識別子。</param>
		/// <param name="submissionNumber">課題の識別子。</param>
		/// <param name="cancellationToken">キャンセルトークン。</param>
		public async Task<long> LegacyReOpenSubmissionAsync(ISignedInUserCore user, long courseId, long submissionNumber, CancellationToken cancellationToken)
		{
			using (var token = user.UserToken)
			{
				// Posts course_id and submission_number to the legacy_reopen endpoint.
				using (var response = await this._httpClient.HookPostAsync(user.BuildServerServiceRequestUri("v2/submission/legacy_reopen"), new HttpFormUrlEncodedContent(new KeyValuePair<string, string>[] { new KeyValuePair<string, string>("course_id", courseId.ToString()), new KeyValuePair<string, string>("submission_number", submissionNumber.ToString()) }), cancellationToken))
				{
					this.EnsureSuccessStatusCode(response);
					// The body is read only after the status check, so a failed request never
					// reaches the JSON parser.
					var responseString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken).ConfigureAwait(false);
					// Returns the SubmissionNumber parsed from the reply rather than echoing the
					// number that was sent.
					return RemoteSubmitedDocumentJsonSerializer.FromJson(responseString).SubmissionNumber;
				}
			}
		}
		/// <summary>指定した情報を元に提出された課題の情報を解析します。</summary>
		/// <param name="response">提出一覧の情報。</param>
		/// <param name="cancellationToken">キャンセルトークン。</param>
		private async Task<List<RemoteSubmittedDocument>> PerseSubmitsAsync(HttpResponseMessage response, CancellationToken cancellationToken)
		{
			// Reads the whole body as a string; the caller has already checked the status, so this
			// helper only parses.
			var respString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken).ConfigureAwait(false);
			var list = RemoteSubmittedDocumentCollectionJsonSerializer.FromJson(respString);
			// Checked after parsing, so a cancellation requested while the body was read or parsed
			// ends in OperationCanceledException instead of a returned list.
			cancellationToken.ThrowIfCancellationRequested();
			return list;
		}
		/// <summary>サーバから過去に提出した課題の情報を取得する</summary>
		/// <param name="user">ユーザー</param>
		/// <param name="courseId">講座のID</param>
		/// <param name="cancellationToken">キャンセルを受けるキャンセルトークン。</param>
		public async Task<List<RemoteSubmittedDocument>> ListSubmitDocumentsAsync(ISignedInUserCore user, long courseId, long submissionNumber, CancellationToken cancellationToken)
		{
			using (var userToken = user.UserToken)
			{
				// The query is filled from a format string, so courseId 5 and submissionNumber 3
				// give course_id=5&number=3; the query key is number, not submission_number as in
				// the POST bodies.
				using (var response = await this._httpClient.HookGetAsync(user.BuildServerServiceRequestUri("v2/submission/list_submitted_documents?course_id={0}&number={1}", courseId, submissionNumber), cancellationToken).ConfigureAwait(false))
				{
					this.EnsureSuccessStatusCode(response);
					var list = await this.PerseSubmitsAsync(response, cancellationToken).ConfigureAwait(false);
					// Repeats the cancellation check after the helper returns, so a cancellation
					// arriving between parse and return is still reported.
					cancellationToken.ThrowIfCancellationRequested();
					return list;
				}
			}
		}
		/// <summary>課題の詳細を取得します。</summary>
		/// <param name="user">ユーザー。サインイン中たること。</param>
		/// <param name="courseId">講座の識別子。</param>
		/// <param name="submissionNumber">課題の識別子。</param>
		/// <param name="cancellationToken">キャンセルを受けるキャンセルトークン。</param>
		public async Task<RemoteSubmissionDetails> GetSubmissionDetailsAsync(ISignedInUserCore user, long courseId, long submissionNumber, CancellationToken cancellationToken)
		{
			using (var userToken = user.UserToken)
			{
				// Same query shape as the document list, sent to the details endpoint.
				using (var response = await this._httpClient.HookGetAsync(user.BuildServerServiceRequestUri("v2/submission/details?course_id={0}&number={1}", courseId, submissionNumber), cancellationToken).ConfigureAwait(false))
				{
					this.EnsureSuccessStatusCode(response);
					var respString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken).ConfigureAwait(false);
					// Parsed into RemoteSubmissionDetails; the following cancellation check keeps
					// a cancelled call from returning details.
					var submissionDetails = RemoteSubmissionDetailsJsonSerializer.FromJson(respString);
					cancellationToken.ThrowIfCancellationRequested();
					return submissionDetails;
				}
			}
		}
		/// <summary>指定した情報を元に最後に提出された課題の情報を解析します。</summary>
		/// <param name="response">最後の提出情報。</param>
		/// <param name="courseId">講座の識別子。</param>
		/// <param name="submissionNumber">課題の識別子。</param>
		/// <param name="cancellationToken">キャンセルトークン。</param>
		private static async Task<List<RecentSubmittedDocument>> PerseRecentlySubmittedFilesAsync(HttpResponseMessage response, long courseId, long submissionNumber, CancellationToken cancellationToken)
		{
			var respString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken).ConfigureAwait(false);
			// Each parsed entry is wrapped in a RecentSubmittedDocument together with the courseId
			// and submissionNumber the request was made for, so every result carries them; ToList
			// runs the projection at once.
			var list = RecentSubmittedDocumentCollectionJsonSerializer.FromJson(respString).Select(f => new RecentSubmittedDocument(courseId, submissionNumber, f)).ToList();
			cancellationToken.ThrowIfCancellationRequested();
			return list;
		}
		/// <summary>サーバから最近（指定日時以降）提出された生徒ファイルの一覧を取得する</summary>
		/// <param name="user">ユーザー</param>
		/// <param name="courseId">講座のID</param>
		/// <param name="submissionNumber">課題の識別子。</param>
		/// <param name="cancellationToken">キャンセルを受けるキャンセルトークン。</param>
		public async Task<List<RecentSubmittedDocument>> TryGetRecentlySubmittedFilesAsync(ISignedInUserCore user, long courseId, long submissionNumber, DateTimeOffset since, CancellationToken cancellationToken)
		{
			using (var userToken = user.UserToken)
			{
				// since is passed as the third format argument next to the course and submission
				// number.
				using (var response = await this._httpClient.HookGetAsync(user.BuildServerServiceRequestUri("v2/submission/list_recent_submitted_documents?course_id={0}&number={1}&since={2}", courseId, submissionNumber, since), cancellationToken).ConfigureAwait(false))
				{
					this.EnsureSuccessStatusCode(response);
					var list = await RemoteClientService.PerseRecentlySubmittedFilesAsync(response, courseId, submissionNumber, cancellationToken).ConfigureAwait(false);
					cancellationToken.ThrowIfCancellationRequested();
					return list;
				}
			}
		}
		/// <summary>指定した情報を元に最後に提出された課題の情報を解析します。</summary>
		/// <param name="response">最後の提出情報。</param>
		/// <param name="courseId">講座の識別子。</param>
		/// <param name="cancellationToken">キャンセルトークン。</param>
		private static async Task<List<RecentSubmittedDocument>> PerseAllRecentlySubmittedFilesAsync(HttpResponseMessage response, long courseId, CancellationToken cancellationToken)
		{
			var respString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken).ConfigureAwait(false);
			// Unlike the per-submission helper, entries are built with only the courseId, because
			// the request names no submission.
			var list = RecentSubmittedDocumentCollectionJsonSerializer.FromJson(respString).Select(f => new RecentSubmittedDocument(courseId, f)).ToList();
			cancellationToken.ThrowIfCancellationRequested();
			return list;
		}
		/// <summary>サーバから最近（指定日時以降）提出された生徒ファイルの一覧を取得する</summary>
		/// <param name="user">ユーザー</param>
		/// <param name="courseId">講座の識別子。</param>
		/// <param name="cancellationToken">キャンセルを受けるキャンセルトークン。</param>
		public async Task<List<RecentSubmittedDocument>> TryGetAllRecentlySubmittedFilesAsync(ISignedInUserCore user, long courseId, DateTimeOffset since, CancellationToken cancellationToken)
		{
			using (var userToken = user.UserToken)
			{
				// Omits the number parameter, asking for recent documents across the whole course
				// since the given time.
				using (var response = await this._httpClient.HookGetAsync(user.BuildServerServiceRequestUri("v2/submission/list_all_recent_submitted_documents?course_id={0}&since={1}", courseId, since), cancellationToken).ConfigureAwait(false))
				{
					this.EnsureSuccessStatusCode(response);
					var list = await RemoteClientService.PerseAllRecentlySubmittedFilesAsync(response, courseId, cancellationToken).ConfigureAwait(false);
					cancellationToken.ThrowIfCancellationRequested();
					return list;
				}
			}
		}
		/// <summary>指定の課題を削除します。</summary>
		/// <param name="user">ユーザー対象。</param>
		/// <param name="courseId">講座の識別子。</param>
		/// <param name="submissionNumber">課題の識別子。</param>
		/// <param name="cancellationToken">キャンセルトークン。</param>
		public async Task DeleteSubmissionAsync(ISignedInUserCore user, long courseId, long submissionNumber, CancellationToken cancellationToken)
		{
			using (var userToken = user.UserToken)
			{
				// Posts to the withdraw endpoint and disposes the response straight away without a
				// status check, so only an exception thrown by HookPostAsync itself reaches the
				// caller.
				using (await this._httpClient.HookPostAsync(user.BuildServerServiceRequestUri("v2/submission/withdraw"), new HttpFormUrlEncodedContent(new KeyValuePair<string, string>[] { new KeyValuePair<string, string>("course_id", courseId.ToString()), new KeyValuePair<string, string>("submission_number", submissionNumber.ToString()) }), cancellationToken).ConfigureAwait(false))
				{
					// NOTE: 成功以外は知らん
				}
				return;
			}
		}
		/// <summary>指定の講座の教師端末の画面共有を閲覧中の生徒端末の一覧を取得する</summary>
		/// <param name="user">ユーザー</param>
		/// <param name="courseId">講座のID</param>
		/// <param name="cancellationToken">キャンセルを受けるキャンセルトークン。</param>
		public async Task<string> TryGetCurrentScreenSharingStateAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
		{
			using (var userToken = user.UserToken)
			{
				// Returns the reply body as an unparsed string after the status and cancellation
				// checks; interpreting it is left to the caller.
				using (var response = await this._httpClient.HookGetAsync(user.BuildServerServiceRequestUri("v2/screen_sharing/current_state?course_id={0}", courseId), cancellationToken).ConfigureAwait(false))
				{
					this.EnsureSuccessStatusCode(response);
					var respString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken).ConfigureAwait(false);
					cancellationToken.ThrowIfCancellationRequested();
					return respString;
				}
			}
		}
		/// <summary>
		/// Posts course_id and the caller's data string as-is to the start endpoint and returns the
		/// reply body unparsed, after a status check.
		/// </summary>
		public async Task<string> StartScreenSharingAsync(ISignedInUserCore user, long courseId, string data, CancellationToken cancellationToken)
		{
			using (var userToken = user.UserToken)
			{
				using (var response = await this._httpClient.HookPostAsync(user.BuildServerServiceRequestUri("v2/screen_sharing/start"), new HttpFormUrlEncodedContent(new KeyValuePair<string, string>[] { new KeyValuePair<string, string>("course_id", courseId.ToString()), new KeyValuePair<string, string>("data", data) }), cancellationToken).ConfigureAwait(false))
				{
					this.EnsureSuccessStatusCode(response);
					var respString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken).ConfigureAwait(false);
					cancellationToken.ThrowIfCancellationRequested();
					return respString;
				}
			}
		}
		/// <summary>指定の画面共有を更新する</summary>
		public async Task UpdateScreenSharingAsync(ISignedInUserCore user, long courseId, string screenId, string data, CancellationToken cancellationToken)
		{
			using (var userToken = user.UserToken)
			{
				// Sends a replacement data string for the existing screen share identified by
				// screenId.
				using (var response = await this._httpClient.HookPostAsync(user.BuildServerServiceRequestUri("v2/screen_sharing/update"), new HttpFormUrlEncodedContent(new KeyValuePair<string, string>[] { new KeyValuePair<string, string>("course_id", courseId.ToString()), new KeyValuePair<string, string>("screen_id", screenId), new KeyValuePair<string, string>("data", data) }), cancellationToken).ConfigureAwait(false))
				{
					this.EnsureSuccessStatusCode(response);
				}
				return;
			}
		}
		/// <summary>
		/// Posts the expiration as the expire field via long.ToString; unlike the neighbouring
		/// calls the status is not checked, so a non-success reply completes without an exception.
		/// </summary>
		public async Task KeepAliveScreenSharingAsync(ISignedInUserCore user, long courseId, string screenId, long expiration, CancellationToken cancellationToken)
		{
			using (var userToken = user.UserToken)
			{
				using (var response = await this._httpClient.HookPostAsync(user.BuildServerServiceRequestUri("v2/screen_sharing/keep_alive"), new HttpFormUrlEncodedContent(new KeyValuePair<string, string>[] { new KeyValuePair<string, string>("course_id", courseId.ToString()), new KeyValuePair<string, string>("screen_id", screenId), new KeyValuePair<string, string>("expire", expiration.ToString()) }), cancellationToken).ConfigureAwait(false))
				{
				}
				return;
			}
		}
		/// <summary>指定の画面共有を終了する（終わったこと）を通知する</summary>
		public async Task EndScreenSharingAsync(ISignedInUserCore user, long courseId, string screenId, CancellationToken cancellationToken)
		{
			using (var userToken = user.UserToken)
			{
				// Tells the server the share identified by screenId has ended; a non-success
				// status throws.
				using (var response = await this._httpClient.HookPostAsync(user.BuildServerServiceRequestUri("v2/screen_sharing/end"), new HttpFormUrlEncodedContent(new KeyValuePair<string, string>[] { new KeyValuePair<string, string>("course_id", courseId.ToString()), new KeyValuePair<string, string>("screen_id", screenId) }), cancellationToken).ConfigureAwait(false))
				{
					this.EnsureSuccessStatusCode(response);
				}
				return;
			}
		}
		/// <summary>指定の画面共有の情報をロードインしたことを通知する</summary>
		public async Task NotifyScreenSharingPreparingAsync(ISignedInUserCore user, long courseId, string screenId, CancellationToken cancellationToken)
		{
			using (var userToken = user.UserToken)
			{
				// Reports that this device has started loading the shared screen;
				// NotifyScreenSharingReadiedAsync reports that loading finished.
				using (var response = await this._httpClient.HookPostAsync(user.BuildServerServiceRequestUri("v2/screen_sharing/watch_preparing"), new HttpFormUrlEncodedContent(new KeyValuePair<string, string>[] { new KeyValuePair<string, string>("course_id", courseId.ToString()), new KeyValuePair<string, string>("screen_id", screenId) }), cancellationToken).ConfigureAwait(false))
				{
					this.EnsureSuccessStatusCode(response);
				}
				return;
			}
		}
		/// <summary>指定の画面共有の情報の情報を読み込んだことを通知する</summary>
		public async Task NotifyScreenSharingReadiedAsync(ISignedInUserCore user, long courseId, string screenId, CancellationToken cancellationToken)
		{
			using (var userToken = user.UserToken)
			{
				// Posts to watch_readied with the same two fields as the watch_preparing
				// notification.
				using (var response = await this._httpClient.HookPostAsync(user.BuildServerServiceRequestUri("v2/screen_sharing/watch_readied"), new HttpFormUrlEncodedContent(new KeyValuePair<string, string>[] { new KeyValuePair<string, string>("course_id", courseId.ToString()), new KeyValuePair<string, string>("screen_id", screenId) }), cancellationToken).ConfigureAwait(false))
				{
					this.EnsureSuccessStatusCode(response);
				}
				return;
			}
		}
		/// <summary>指定の画面共有の準備を完了した生徒のIDを取得する</summary>
		public async Task<List<RemoteScreenSharingReadyState>> GetScreenSharingReadiedUsersAsync(ISignedInUserCore user, long courseId, string screenId, CancellationToken cancellationToken)
		{
			using (var userToken = user.UserToken)
			{
				// screenId is placed in the query as a format argument next to courseId; parsing
				// the ready states is left to PerseScreenSharingReadyStatesAsync.
				using (var response = await this._httpClient.HookGetAsync(user.BuildServerServiceRequestUri("v2/screen_sharing/watch_readied_info?course_id={0}&screen_id={1}", courseId, screenId), cancellationToken).ConfigureAwait(false))
				{
					this.EnsureSuccessStatusCode(response);
					var list = await this.PerseScreenSharingReadyStatesAsync(response, cancellationToken).ConfigureAwait(false);
					cancellationToken.ThrowIfCancellationRequested();
					return list;
				}
			}
		}

		#endregion
		#region サーバ時間の取得
		/// <summary>
		/// Returns the server's clock taken from the health check reply's Date header, or null when
		/// it cannot be obtained.
		/// </summary>
		private async Task<DateTimeOffset?> QueryServerDateAsync(CancellationToken cancellationToken)
		{
			try
			{
				// The health check URI comes from the current server information instead of
				// BuildServerServiceRequestUri, so no user token is opened here.
				var serverInformation = this._serverInformationProvider.GetServerInformation();
				var healthUri = serverInformation.HealthCheckUri;
				using (var respone = await this._httpClient.HookGetAsync(healthUri, cancellationToken).ConfigureAwait(false))
				{
					// A non-success status yields null instead of throwing, unlike the
					// EnsureSuccessStatusCode calls elsewhere.
					if (this.IsSuccessStatusCode(respone) == false)
					{
						return default(DateTimeOffset?);
					}
					// Headers.Date is itself nullable, so a reply without a Date header also
					// returns null.
					var serverDate = respone.Headers.Date;
					return serverDate;
				}
			}
			catch (OperationCanceledException)
			{
				// Cancellation is rethrown so the caller's token still stops the query; this catch
				// must precede the general one, which would otherwise swallow it.
				throw;
			}
			catch (Exception e)
			{
				// Any other failure is logged as a warning and mapped to null, so callers see an
				// unreachable server the same way as a missing header.
				Log.Warn(e);
				return default(DateTimeOffset?);
			}
		}
		#endregion
		/// <summary>指定の URI のファイルをダウンロードします。</summary>
		/// <param name="directUrl">ダウンロード対象の URI。</param>
		/// <param name="storageFile">ダウンロード先のファイル。</param>
		/// <param name="progress">進捗を報告する先。</param>
		/// <param name="cancellationToken">キャンセル トークン。</param>
		private async Task<IResponseInformation> DirectDownloadAsync(string directUrl, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
		{
			// The download is passed to _networkStatusMonitor.RunWithAutoRetryAsync as a lambda
			// with 3 as its last argument; the response is wrapped by Detachable.Attach so the
			// using block holds it while the status is checked.
			using (var respone = Detachable.Attach(await this._networkStatusMonitor.RunWithAutoRetryAsync(() => this._httpClient.HookClientDownloadAsync(new Uri(directUrl), storageFile, false, cancellationToken, progress), cancellationToken, 3).ConfigureAwait(false)))
			{
				this.EnsureSuccessStatusCode(respone.Ref);
				// Detach passes the response on to the returned HttpClinetResponseInformation
				// after the status check has succeeded.
				return new HttpClinetResponseInformation(respone.Detach());
			}
		}
		/// <summary>リクエストを作成します。</summary>
		/// <param name="userToken">ユーザー トークン。</param>
		/// <param name="cancelToken">キャンセル トークン。</param>
		private async Task<HttpResponseMessage> PostMultipartContentAsync(SignedInToken userToken, CancellationToken cancelToken)
		{
			// Posts an empty multipart body to the AddStreamStartUri taken from the current server
			// information.
			var uploadUri = new Uri(this._serverInformationProvider.GetServerInformation().AddStreamStartUri);
			return await this._httpClient.HookPostAsync(uploadUri, new HttpMultipartFormDataContent(), cancelToken).ConfigureAwait(false);
		}
		/// <summary>画面共有の一時ドキュメントをアップロードします。</summary>
		public async Task<long> UploadScreenSharingTemporaryDocumentAsync(ISignedInUserCore user, IScreenSharingDocumentUploadPackage uploadPackage, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
		{
			using (var userToken = user.UserToken)
			{
				// Starting value of the transfer counter handed to the progress-reporting read of
				// the reply.
				AmountOfDataTransferred stateInfo = 0L;
				// The callback given to CallbackLastSessionState sends a GET to upload_fail with
				// the package's course and submission number, using CancellationToken.None so the
				// caller's cancellation cannot cut it short.
				using (var lastState = new CallbackLastSessionState(async () =>
				{
					try
					{
						using (await this._httpClient.HookGetAsync(user.BuildServerServiceRequestUri("upload_fail?courseId={0}&number={1}", uploadPackage.CourseId, uploadPackage.SubmissionNumber), CancellationToken.None).ConfigureAwait(false))
						{
							// NOTE: 問答無用なんで知らん！
						}
					}
					catch (OperationCanceledException)
					{
					}
					catch (Exception e)
					{
						// Cancellation inside the callback is ignored and any other error is only
						// logged, so the callback itself never throws.
						Log.Error(e);
					}
				}))
				{
					var content = new HttpMultipartFormDataContent();
					// The first multipart part is a form-encoded block carrying course_id,
					// submission_number and message from the package.
					content.Add(new HttpFormUrlEncodedContent(new KeyValuePair<string, string>[] { new KeyValuePair<string, string>("course_id", uploadPackage.CourseId.ToString()), new KeyValuePair<string, string>("submission_number", uploadPackage.SubmissionNumber.ToString()), new KeyValuePair<string, string>("message", uploadPackage.Message) }));
					// The second part streams the package contents, using FileName both as the
					// part name and as the file name.
					content.Add(new HttpStreamContent(uploadPackage.ToStream()), uploadPackage.FileName, uploadPackage.FileName);
					using (var response = await this._httpClient.HookPostAsync(user.BuildServerServiceRequestUri("v2/submission/upload"), content, cancellationToken).ConfigureAwait(false))
					{
						this.EnsureSuccessStatusCode(response);
						// Reading the reply reports progress to the caller: each count n passes
						// through the two identity selectors and becomes an
						// AmountOfDataTransferred built from the current count, -1L and the stage,
						// starting from stateInfo.
						var responseString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken, progress, (_, n) => n, (_, n) => n, stateInfo, (current, stage) => new AmountOfDataTransferred(current, -1L, stage)).ConfigureAwait(false);
						var remoteSubmitedDocument = RemoteSubmitedDocumentJsonSerializer.FromJson(responseString);
						// Returns the SubmissionNumber from the parsed reply, as
						// LegacyReOpenSubmissionAsync does.
						return remoteSubmitedDocument.SubmissionNumber;
					}
				}
			}
		}
		/// <summary>リクエストを作成します。</summary>
		/// <param name="userToken">ユーザー トークン。</param>
		/// <param name="cancelToken">キャンセル トークン。</param>
		private async Task<HttpResponseMessage> PostScreenSharingStartAsync(SignedInToken userToken, CancellationToken cancelToken)
		{
			// NOTE: 画面共有開始処理にアクセス
			var uploadUri = new Uri(this._serverInformationProvider.GetServerInformation().AddStreamStartUri);
			// Sends the same request as PostMultipartContentAsync: an empty multipart POST to
			// AddStreamStartUri.
			return await this._httpClient.HookPostAsync(uploadUri, new HttpMultipartFormDataContent(), cancelToken).ConfigureAwait(false);
		}
	}
}
