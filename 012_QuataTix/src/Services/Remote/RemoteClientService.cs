/*
 * Sets up one shared HTTP client and the Windows HTTP filter under it, with an app-and-device user
 * agent, and downloads files to storage through a network monitor that retries the request. Every
 * response check also reports its status code to a shared server-status object, so that object
 * sees the result of each request. The rest turns server JSON into app models: note upload
 * results, signed-in tokens and remote users. It also maps thumbnail sizes to URI words and clears
 * the frontend's cookies.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Models.Cards;
using QuataTix.Models.Cards.Metadata;
using QuataTix.Models.Remote;
using QuataTix.Repositories;
using Prism.Events;
using Prism.Windows.AppModel;
using Windows.ApplicationModel;
using Windows.Data.Json;
using Windows.Security.ExchangeActiveSyncProvisioning;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Media.Imaging;
using Windows.Web.Http;
using Windows.Web.Http.Filters;
using Windows.Web.Http.Headers;

namespace QuataTix.Services.Remote
{
	public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
	{
		#region 通信系フィールド

		readonly HttpBaseProtocolFilter _baseFilter;

		readonly HttpClient _httpClient;

		readonly INetworkStatusMonitor _networkStatusMonitor;

		readonly IResourceLoader _resourceLoader;

		readonly IServerInformationProvider _serverInformationProvider;

		readonly RemoteServerStatus _serverStatus;

		readonly SemaphoreSlim _tokenSemaphore;

		#endregion

		public RemoteClientService(IResourceLoader resourceLoader, IEventAggregator eventAggregator, INetworkStatusMonitor networkStatusMonitor, IServerInformationProvider serverInformationProvider)
		{
			_resourceLoader = resourceLoader;
			_networkStatusMonitor = networkStatusMonitor;
			_serverInformationProvider = serverInformationProvider;

			_baseFilter = new HttpBaseProtocolFilter();
			// MostRecent makes reads check the server for the newest copy, and NoCache keeps
			// responses out of the local HTTP cache, so data is never served stale from disk.
			_baseFilter.CacheControl.ReadBehavior = HttpCacheReadBehavior.MostRecent;
			_baseFilter.CacheControl.WriteBehavior = HttpCacheWriteBehavior.NoCache;

			_httpClient = new HttpClient(_baseFilter);

			// ユーザー エージェントに QuataTix 自身の名称とバージョンを追加。
			var version = Windows.ApplicationModel.Package.Current.Id.Version;
			// Device manufacturer, product name and OS are read here for the user agent, e.g.
			// "QuataTixSchool/1.2.3(4) (Maker Model; Windows)".
			var ci = new EasClientDeviceInformation();
			var userAgent = string.Format(
				"QuataTixSchool/{0}.{1}.{2}({3}) ({4} {5}; {6})",
				version.Major, version.Minor, version.Build, version.Revision,
				ci.SystemManufacturer, ci.SystemProductName, ci.OperatingSystem
			);
			// TryParseAdd returns false instead of throwing if the string is not a valid user
			// agent; the header is then just left off.
			_httpClient.DefaultRequestHeaders.UserAgent.TryParseAdd(userAgent);

			// いわゆるバイナリセマフォ的な使い方をするのでカウンタは 1 で良い。
			_tokenSemaphore = new SemaphoreSlim(1, 1);

			// This object receives every status code passed to the check helpers below, and
			// Dispose releases it.
			_serverStatus = new RemoteServerStatus(eventAggregator);
		}

		public void Dispose()
		{
			// The client goes before the filter it wraps, and only then the semaphore and the
			// status object.
			_httpClient.Dispose();
			_baseFilter.Dispose();
			_tokenSemaphore.Dispose();
			_serverStatus.Dispose();
		}

		/// <summary>
		/// Streams a file from a direct URL into storageFile through the download hook, with retries.
		/// The returned information owns the response and must be disposed.
		/// </summary>
		public async Task<IResponseInformation> DirectDownloadAsync(string directUrl, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
		{
			// The using statement disposes the response if the status check throws. Detach hands
			// ownership to the returned information, so a successful response stays open for the
			// caller.
			using (var response = Detachable.Attach(await _networkStatusMonitor.RunWithAutoRetryAsync(() => _httpClient.HookClientDownloadAsync(new Uri(directUrl), storageFile, false, cancellationToken, progress), cancellationToken, 3)))
			{
				EnsureSuccessStatusCode(response.Ref);
				return new HttpClinetResponseInformation(response.Detach());
			}
		}

		#region リソース GET 系

		/// <summary>
		/// All three checks log any error with the caller's file, line and member, then notify the
		/// server status. This one returns a bool, the next throws, and the third returns a
		/// download response code.
		/// </summary>
		private bool IsSuccessStatusCode(HttpResponseMessage response, [CallerFilePath]string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string member = "")
		{
			response.DumpResponseError(file, line, member);
			_serverStatus.NotifyStatusCode(response.StatusCode);
			return response.IsSuccessStatusCode;
		}

		private void EnsureSuccessStatusCode(HttpResponseMessage response, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string member = "")
		{
			response.DumpResponseError(file, line, member);
			_serverStatus.NotifyStatusCode(response.StatusCode);
			response.WrapEnsureSuccessStatusCode();
		}

		private DownloadResponseCode EnsureSuccessDownloadResponseCode(HttpResponseMessage response, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string member = "")
		{
			response.DumpResponseError(file, line, member);
			_serverStatus.NotifyStatusCode(response.StatusCode);
			return response.StatusCode.EnsureSuccessDownloadResponseCode();
		}

		#endregion

		#region ノート同期

		/// <summary>
		/// A 400 whose error is "version_error" is a version conflict and still carries a usable
		/// body. For example, {"error":"version_error","id":5} gives id 5 with the conflict flag
		/// set. Any other 400 goes to the status check, with UnexpectedException as the fallback.
		/// Other status codes are not checked here.
		/// </summary>
		private static NoteUploadResult ParseNoteUploadResult(HttpStatusCode statusCode, string result)
		{
			var root = JsonObject.Parse(result);

			var isConflicted = false;

			if (statusCode == HttpStatusCode.BadRequest)
			{
				// アップロードのバージョンエラーかどうか？
				if (root.SafeGetNamedString("error") != "version_error")
				{
					statusCode.EnsureSuccessStatusCode();
					throw new UnexpectedException();
				}

				isConflicted = true;
			}

			// 新規に登録された場合も、更新された場合も返される、クラウド上のノート ID。
			// これでクラウド上のノートの紐付けが行われる。
			var noteId = root.SafeGetNamedInt64("id");
			// A zero id would leave the local note with no cloud link, so it is rejected.
			if (noteId == 0)
			{
				throw new UnexpectedException("Remote note id is 0.");
			}

			// アップロード処理で見つかった足りない資料の一覧。
			// 空の場合は資料のアップロードはしない。
			var missedAssets = root.SafeGetNamedArray("missing_assets");
			var missedAssetsList = new List<Guid>();
			if (missedAssets != null)
			{
				foreach (var item in missedAssets)
				{
					var guid = item.SafeGetGuid();
					// Entries that yield Guid.Empty are skipped, so the list holds only real asset
					// ids.
					if (guid != Guid.Empty)
						missedAssetsList.Add(guid);
				}
			}

			return new NoteUploadResult(noteId, isConflicted, missedAssetsList);
		}

		#endregion

		#region リソース URI 取得

		private static string ThumbnailSizeToUriString(ThumbnailSize thumbnailSize)
		{
			// Only Small and Medium have URI words; any other value throws.
			switch (thumbnailSize)
			{
			case ThumbnailSize.Small: return "small";
			case ThumbnailSize.Medium: return "medium";
			default:
				throw new ArgumentOutOfRangeException("thumbnailSize");
			}
		}

		#endregion

		private void ClearCookie(ServerInformation serverInformation)
		{
			try
			{
				// Deletes every cookie stored for the frontend URI. Failures are only logged at
				// debug level, so clearing is best effort and never throws.
				foreach (var cookie in _baseFilter.CookieManager.GetCookies(serverInformation.FrontendUri))
					_baseFilter.CookieManager.DeleteCookie(cookie);
			}
			catch (Exception e)
			{
				Log.Debug(e);
			}
		}

		private static SignedInToken CreateSignedInTokenFromTokenJson(ServerInformation serverInformation, JsonObject tokenJson)
		{
			// The token and API version are read from the same token JSON that
			// CreateUserFromTokenJson uses.
			var tokenString = tokenJson.SafeGetNamedString("token");
			var apiVersion = tokenJson.SafeGetNamedInt64("api_version");
			return new SignedInToken(serverInformation, tokenString, apiVersion);
		}

		private static RemoteUser CreateUserFromTokenJson(string schoolId, JsonObject tokenJson)
		{
			var userId = tokenJson.SafeGetNamedString("username");
			var firstName = tokenJson.SafeGetNamedString("first_name");
			var lastName = tokenJson.SafeGetNamedString("last_name");
			var remoteUserId = tokenJson.SafeGetNamedInt64("user_id");
			var lang = tokenJson.SafeGetNamedString("lang");
			var isTeacher = tokenJson.SafeGetNamedBoolean("is_teacher");
			// is_teacher true gives Teacher; false or anything else gives Student.
			var role = isTeacher ? Role.Teacher : Role.Student;

			// The sign-in id pairs the username with the school id the caller passes in, not one
			// from the JSON. The last argument is always null here.
			return new RemoteUser(new SignInId(userId, schoolId), remoteUserId, firstName, lastName, lang, role, null);
		}
	}
}
