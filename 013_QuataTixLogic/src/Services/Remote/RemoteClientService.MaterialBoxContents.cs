/*
 * Fetches the contents of a material box from the remote server API, and creates or renames
 * folders in it. Each public method hands RunPersonalUserFunctionAsync a lambda that takes the
 * user token and a cancel token and sends the request. The HTTP response comes back and is
 * disposed by a using block. Both content getters share UncheckGetMaterialBoxContentsAsync and
 * ParseMaterialBoxContentsAsync and differ only in how they treat failure. The folder methods post
 * a multipart form carrying auth_token and name.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Graphics.Imaging;
using Windows.Networking.BackgroundTransfer;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Web.Http;
using Windows.Web.Http.Filters;
using Windows.Web.Http.Headers;
using DravoNia;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using DravoNia.UI.Collections;
using DravoNia.UI.Extensions;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Material;
using QuataTix.Logic.Models.Page;
using QuataTix.Logic.Models.Remote;
using Microsoft.Practices.Prism.StoreApps;

namespace QuataTix.Logic.Services.Remote
{
	/// <summary>
	/// リモートサーバ API を扱うクライアント サービス
	/// </summary>
	public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
	{
		/// <summary>
		/// 教材箱内のコンテンツ一覧を取得する
		/// </summary>
		/// <param name="documentGroupToken"></param>
		/// <param name="user"></param>
		/// <param name="cancellationToken"></param>
		/// <returns>コンテンツ一覧の参照</returns>
		public
		async Task<RemoteMaterialBoxContents> GetMaterialBoxContentsAsync(string documentGroupToken, ISignedInUserCore user, CancellationToken cancellationToken)
		{
			// The caller's documentGroupToken is captured by the lambda, while the user token and
			// cancel token come from RunPersonalUserFunctionAsync.
			using (var response =
				await RunPersonalUserFunctionAsync(
					(userToken, cancelToken) =>
					UncheckGetMaterialBoxContentsAsync(userToken, documentGroupToken, cancelToken),
					user, cancellationToken))
			{
				// The status is checked before parsing, so a failed response body is never read as
				// contents.
				EnsureSuccessStatusCode(response);

				// Awaited inside the using block, because parsing reads the response before it is
				// disposed.
				return await ParseMaterialBoxContentsAsync(response, cancellationToken);
			}
		}

		/// <summary>
		/// 教材箱内のコンテンツ一覧を取得する
		/// </summary>
		/// <remarks>
		/// 失敗したらnullを返す
		/// </remarks>
		/// <param name="documentGroupToken"></param>
		/// <param name="user"></param>
		/// <param name="cancellationToken"></param>
		/// <returns>コンテンツ一覧の参照</returns>
		public
		async Task<RemoteMaterialBoxContents> TryGetMaterialBoxContentsAsync(string documentGroupToken, ISignedInUserCore user, CancellationToken cancellationToken)
		{
			// Cancellation and SignedOutException are rethrown so callers still see them; any
			// other exception is logged and turned into null.
			try
			{
				using (var response =
					await RunPersonalUserFunctionAsync(
						(userToken, cancelToken) =>
						UncheckGetMaterialBoxContentsAsync(userToken, documentGroupToken, cancelToken),
						user, cancellationToken))
				{
					// A non-success status returns null without parsing or logging.
					if (!IsSuccessStatusCode(response)) { return null; }

					return await ParseMaterialBoxContentsAsync(response, cancellationToken);
				}
			}
			catch (OperationCanceledException) { throw; }
			catch (SignedOutException) { throw; }
			catch (Exception ex)
			{
				Log.Warn(ex);
				return null;
			}
		}

		/// <summary>
		/// 教材箱内にフォルダを作成する
		/// </summary>
		/// <param name="toDocumentGroupToken"></param>
		/// <param name="name"></param>
		/// <param name="user"></param>
		/// <param name="cancellationToken"></param>
		/// <returns>作成されたフォルダIDを返します</returns>
		public
		async Task<long> AddMaterialBoxFolderAsync(string toDocumentGroupToken, string name, ISignedInUserCore user, CancellationToken cancellationToken)
		{
			using (var response =
				await RunPersonalUserFunctionAsync(
					async (userToken, cancelToken) =>
					{
						// The target group token fills the {0} slot of the new_subfolder path.
						var uri =
							ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/document_groups/{0}/new_subfolder",
								toDocumentGroupToken);

						var content = new HttpMultipartFormDataContent();

						// The auth token goes in the form body as well as being used to build the
						// signed-in URI.
						content.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
						content.Add(new HttpStringContent(name), "name");

						return await _httpClient.HookPostAsync(uri, content, cancelToken);
					},
					user, cancellationToken))
			{
				EnsureSuccessStatusCode(response);
				// The read uses the caller's cancellationToken, not the cancel token passed to the
				// lambda.
				var responseText = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);

				Log.Debug(responseText);

				// The new folder's ID is taken from the "id" field of the JSON body that was just
				// logged.
				return JsonObject.Parse(responseText).SafeGetNamedInt64("id");
			}
		}

		/// <summary>
		/// 教材箱内のフォルダの名前を変更する
		/// </summary>
		public
		async Task RenameMaterialBoxFolderAsync(long documentGroupId, string name, ISignedInUserCore user, CancellationToken cancellationToken)
		{
			using (var response =
				await RunPersonalUserFunctionAsync(
					async (userToken, cancelToken) =>
					{
						// Rename addresses the folder by its numeric group ID, not by a group
						// token as the other calls do.
						var uri =
							ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/document_groups/{0}/rename", documentGroupId);

						var content = new HttpMultipartFormDataContent();

						content.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
						content.Add(new HttpStringContent(name), "name");

						return await _httpClient.HookPostAsync(uri, content, cancelToken);
					},
					user, cancellationToken))
			{
				EnsureSuccessStatusCode(response);

				// Only the body is logged; the method returns nothing once the status check
				// passes.
				Log.Debug(await response.Content.ReadAsStringAsync().AsTask(cancellationToken));
			}
		}
	}
}
