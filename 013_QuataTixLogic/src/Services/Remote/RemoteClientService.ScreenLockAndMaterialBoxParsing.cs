/*
 * Sends course commands (lock screen, unlock screen, switch the tunnel) and fetches and decodes a
 * material box listing. Each command method hands RunPersonalUserFunctionAsync a lambda. That call
 * supplies the lambda with a signed-in token and a cancellation token. The lambda posts a
 * multipart form carrying the auth token through the hooked HTTP client. The caller then checks
 * the status and disposes the response. For material boxes, UncheckGetMaterialBoxContentsAsync
 * returns the raw GET response without checking it, and ParseMaterialBoxContentsAsync turns a
 * response body into file and folder lists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Models.Remote;
using Windows.Data.Json;
using Windows.Storage.Streams;
using Windows.Web.Http;

namespace QuataTix.Logic.Services.Remote
{
	public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
	{
		/// <summary>
		/// 画面ロックを行います。
		/// </summary>
		async Task LockScreenAsync(long courseId, ISignedInUserCore user, CancellationToken cancellationToken)
		{
			// The token comes in as a lambda parameter, so RunPersonalUserFunctionAsync, not this
			// method, chooses the token the request is built from.
			var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
			{
				// The course ID fills the {0} placeholder, so course 42 gives
				// /api/courses/42/lock_screen.
				var apiUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{0}/lock_screen", courseId);
				var postContent = new HttpMultipartFormDataContent();
				// The auth token goes in the POST body as the form field auth_token, not in the
				// URL.
				postContent.Add(new HttpStringContent(userToken.AuthToken, UnicodeEncoding.Utf8), "auth_token");
				return await this._httpClient.HookPostAsync(apiUri, postContent, cancelToken);
			}, user, cancellationToken);

			// The using block disposes the response even when EnsureSuccessStatusCode throws; no
			// body is read, so only the status code matters.
			using (response)
			{ EnsureSuccessStatusCode(response); }
		}

		/// <summary>
		/// 画面ロックの取り消しを行います。
		/// </summary>
		async Task UnlockScreenAsync(long courseId, ISignedInUserCore user, CancellationToken cancellationToken)
		{
			var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
			{
				var apiUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{0}/unlock_screen", courseId);
				var postContent = new HttpMultipartFormDataContent();
				postContent.Add(new HttpStringContent(userToken.AuthToken, UnicodeEncoding.Utf8), "auth_token");
				return await this._httpClient.HookPostAsync(apiUri, postContent, cancelToken);
			}, user, cancellationToken);

			using (response)
			{ EnsureSuccessStatusCode(response); }
		}

		/// <summary>
		/// トンネル接続の切断／再接続を行います。
		/// </summary>
		/// <param name="courseId">接続を切り替えたいクラス ID。</param>
		/// <param name="isEnabled">接続を有効にするなら true、切断するなら false。</param>
		async Task SetEnableTunnelAsync(long courseId, bool isEnabled, ISignedInUserCore user, CancellationToken cancellationToken)
		{
			var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
			{
				var apiUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{0}/tunnel_enabled", courseId);
				var postContent = new HttpMultipartFormDataContent();
				postContent.Add(new HttpStringContent(userToken.AuthToken, UnicodeEncoding.Utf8), "auth_token");
				// Writes the lowercase literals "true" or "false"; bool.ToString would produce
				// "True" or "False".
				postContent.Add(new HttpStringContent(isEnabled ? "true" : "false", UnicodeEncoding.Utf8), "enabled");
				return await this._httpClient.HookPostAsync(apiUri, postContent, cancelToken);
			}, user, cancellationToken);

			using (response)
			{ EnsureSuccessStatusCode(response); }
		}

		/// <summary>
		/// マテリアルボックスの情報を取得します。
		/// </summary>
		/// <param name="response">Http レスポンス。</param>
		/// <returns>デコードしたマテリアルボックスの情報。</returns>
		async Task<RemoteMaterialBoxContents> ParseMaterialBoxContentsAsync(HttpResponseMessage response, CancellationToken cancellationToken)
		{
			// The whole body is read into memory, and cancellation reaches the read through
			// AsTask; the next line logs the full body.
			var contentString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
			Log.Debug(contentString);
			// Parse throws if the body is not a JSON object.
			var root = JsonObject.Parse(contentString);

			// ファイル
			var documents = root.SafeGetNamedArray("documents", new JsonArray());
			// A missing "documents" key falls back to an empty array, giving an empty file list
			// rather than an error.
			var files = new List<RemoteMaterialBoxFile>();
			foreach (var documentValue in documents)
			{
				var item = documentValue.SafeGetObject();
				// Entries that are not JSON objects are skipped without notice.
				if (item != null)
				{
					// A missing id or author_id becomes 0.
					var id = item.SafeGetNamedInt64("id", 0);
					var name = item.SafeGetNamedString("name");
					var extension = item.SafeGetNamedFileExtension("extension");
					var authorId = item.SafeGetNamedInt64("author_id", 0);
					var date = item.SafeGetNamedDateTimeOffset("timestamp");
					var assetProxyId = item.SafeGetNamedGuid("asset_proxy");
					var file = new RemoteMaterialBoxFile(id, name, extension, authorId, date, assetProxyId);
					files.Add(file);
				}
			}

			// フォルダ
			var subfolders = root.SafeGetNamedArray("subfolders", new JsonArray());
			// Subfolders follow the same pattern as documents, but only id and name are read.
			var folders = new List<RemoteMaterialBoxFolder>();
			foreach (var subfolderValue in subfolders)
			{
				var item = subfolderValue.SafeGetObject();
				if (item != null)
				{
					var id = item.SafeGetNamedInt64("id", 0);
					var name = item.SafeGetNamedString("name");
					var folder = new RemoteMaterialBoxFolder(id, name);
					folders.Add(folder);
				}
			}

			// Files and folders keep the order of their JSON arrays.
			return new RemoteMaterialBoxContents(files, folders);
		}

		/// <summary>
		/// マテリアルボックスの内容を取得します。
		/// </summary>
		/// <param name="documentGroupToken">取得するグループの ID。</param>
		/// <returns>Http レスポンス。</returns>
		async Task<HttpResponseMessage> UncheckGetMaterialBoxContentsAsync(SignedInToken token, string documentGroupToken, CancellationToken cancellationToken)
		{
			// The auth token fills {0} in the query string and the group token fills {1}; token
			// abc and group g1 give /api/document_groups/g1/contents?auth_token=abc.
			var apiUri = ServerApiUriBuilder.GetSignedInServerApiUri(token.ServerInformation, "/api/document_groups/{1}/contents?auth_token={0}", token.AuthToken, documentGroupToken);
			var response = await this._httpClient.HookGetAsync(apiUri, cancellationToken);
			// The status is not checked here, so the caller must check it and dispose the
			// response.
			return response;
		}
	}
}
