/*
 * Wraps the QuataTix server's HTTP API in async calls that sign users in and out, query server
 * capabilities and date, manage schools, groups and courses, and download files. Every request
 * goes through one HttpClient built on one protocol filter, so cookies and cache settings are
 * shared by all calls. Public methods build a URI, usually from the signed-in user's token or the
 * provider's client server information, send the request, then pass the response to one of the
 * private status helpers before parsing JSON into model objects. Each helper logs errors with the
 * caller's file, line and member and reports the status code to the shared server-status object.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Cards.Metadata;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Repositories;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using Microsoft.Practices.Prism.PubSubEvents;
using Windows.Data.Json;
using Windows.Storage;
using Windows.Web.Http;
using Windows.Web.Http.Filters;
using Windows.Web.Http.Headers;
using DravoNia.Series;
using Faye;
using Windows.Foundation;
using Windows.Security.Cryptography;
using Windows.Storage.Streams;

namespace QuataTix.Logic.Services.Remote
{
	public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
	{
		/// <summary>
		/// Shared by the HttpClient and by ClearCookie, so cookies deleted here are gone for every
		/// later request.
		/// </summary>
		private readonly HttpBaseProtocolFilter _baseFilter;
		private readonly HttpClient _httpClient;
		private readonly INetworkStatusMonitor _networkStatusMonitor;
		private readonly IResourceLoader _resourceLoader;
		private readonly IServerInformationProvider _serverInformationProvider;
		/// <summary>
		/// Receives the status code of every response checked by the helper methods below.
		/// </summary>
		private readonly RemoteServerStatus _serverStatus;
		private readonly SemaphoreSlim _tokenSemaphore;

		public RemoteClientService(IResourceLoader resourceLoader, IEventAggregator eventAggregator,
			INetworkStatusMonitor networkStatusMonitor, IServerInformationProvider serverInformationProvider)
		{
			_resourceLoader = resourceLoader;
			_networkStatusMonitor = networkStatusMonitor;
			_serverInformationProvider = serverInformationProvider;
			_baseFilter = new HttpBaseProtocolFilter();
			// MostRecent makes the filter revalidate with the server instead of answering from the
			// local cache, and NoCache stops responses from being stored, so metadata and dates
			// reflect the server's state.
			_baseFilter.CacheControl.ReadBehavior = HttpCacheReadBehavior.MostRecent;
			_baseFilter.CacheControl.WriteBehavior = HttpCacheWriteBehavior.NoCache;
			_httpClient = new HttpClient(_baseFilter);
			_tokenSemaphore = new SemaphoreSlim(1, 1);
			_serverStatus = new RemoteServerStatus(eventAggregator);
		}

		#region IDisposable

		/// <summary>
		/// The client is disposed before the filter it was built on.
		/// </summary>
		public void Dispose()
		{
			_httpClient.Dispose();
			_baseFilter.Dispose();
			_tokenSemaphore.Dispose();
			_serverStatus.Dispose();
		}

		#endregion

		#region IRemoteClientService

		/// <summary>
		/// Streams the body of an absolute URL into the given file, reporting progress and honoring
		/// cancellation during the copy.
		/// </summary>
		public async Task<IResponseInformation> DirectDownloadAsync(string directUrl,
			IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
		{
			// The request is started before the URL is logged, so logging overlaps the network
			// wait.
			var responseTask = _httpClient.GetAsyncWithDumpLog(new Uri(directUrl), cancellationToken);

			Log.Debug(directUrl);

			var response = await responseTask;
			// The status is checked before any body is read, so a failed download leaves the
			// target file untouched.
			EnsureSuccessDownloadResponseCode(response);

			using (var responseStream = await response.Content.ReadAsInputStreamAsync())
			using (var outputStream = await storageFile.OpenAsync(FileAccessMode.ReadWrite))
			{
				// CopyAndCloseAsync closes both streams when done; the using blocks still dispose
				// them if the copy throws or is cancelled.
				await RandomAccessStream.CopyAndCloseAsync(responseStream, outputStream).AsTask(
					cancellationToken, progress);
			}

			return new RemoteResponseInformation(directUrl, null, response.Headers.AllKeys(), response.Content.Headers);
		}

		/// <summary>
		/// Returns null instead of throwing when the capabilities query fails with a
		/// RemoteServerException; exceptions of other types propagate.
		/// </summary>
		public async Task<DateTimeOffset?> QueryServerDateAsync(CancellationToken cancellationToken)
		{
			try
			{
				ServerCapabilities capabilities = await QueryServerCapabilitiesAsync(cancellationToken);

				// Yields null when the capabilities carry no metadata.
				return capabilities.MetaData.IfNotNull(metaData => metaData.DateTimeOffset);
			}
			catch (RemoteServerException)
			{
				return default(DateTimeOffset?);
			}
		}

		/// <summary>
		/// Throws if the network is not open; otherwise a failed HTTP status does not throw but
		/// yields fallback capabilities.
		/// </summary>
		public async Task<ServerCapabilities> QueryServerCapabilitiesAsync(CancellationToken cancellationToken)
		{
			if (!_networkStatusMonitor.IsNetworkOpened)
				throw new RemoteNetworkIsNotConnectedException();

			ServerInformation information = _serverInformationProvider.ClientServerInformation;
			var responseTask = _httpClient.GetAsyncWithDumpLog(new Uri(information.ControllerUri, "./services/resource/metadata/"), cancellationToken);
			HttpResponseMessage response = await responseTask;

			// On a non-success status the server date falls back to the Expires content header, or
			// to the local clock when that header is absent.
			if (!IsSuccessStatusCode(response))
				return new ServerCapabilities("The service for QuataTix. Please access our web site.",
					new ResponseBasedServerMetaData(response.Content.Headers.Expires ?? DateTimeOffset.Now, RemoteTimeZone));

			Log.Debug("Response HTTP Header:");
			KeyValuePair<string, string>[] headers = response.Headers.ToArray();
			foreach (KeyValuePair<string, string> tuple in headers)
			{
				Log.Debug(string.Format("  {0}: {1}", tuple.Key, tuple.Value));
			}

			string content = await response.Content.ReadAsStringAsync();

			Log.Debug("Response Body:");
			Log.Debug(content);

			JsonObject json = JsonObject.Parse(content);

			string serviceContent = json.SafeGetNamedString("content", null);
			string license = json.SafeGetNamedString("license", null);
			string contact = json.SafeGetNamedString("contact", null);
			// An absent max key yields long.MaxValue, the largest possible limit.
			long cardCountMax = json.SafeGetNamedInt64("max_results", long.MaxValue);
			long noteCountMax = json.SafeGetNamedInt64("max_playlists", long.MaxValue);
			long subjectCountMax = json.SafeGetNamedInt64("max_subjects", long.MaxValue);
			// The server date and time zone are taken from the response headers, not the JSON
			// body.
			HttpServerMetaData metaData = response.Headers.CreateServerMetaData(RemoteTimeZone);
			return new ServerCapabilities(serviceContent, license, contact, cardCountMax, noteCountMax, subjectCountMax, metaData);
		}

		/// <summary>
		/// Returns true when the id is free, i.e. the server reports it does not exist.
		/// </summary>
		public async Task<bool> IsAvailableSchoolIdAsync(string id, CancellationToken cancellationToken)
		{
			ServerInformation information = _serverInformationProvider.ClientServerInformation;
			// The id is URL-encoded so characters such as slashes cannot change the path.
			var responseTask = _httpClient.GetAsyncWithDumpLog(new Uri(Path.Combine(information.ServiceUri.AbsoluteUri, string.Format("session/quatatix/schoolid_exists/{0}/", System.Net.WebUtility.UrlEncode(id)))), cancellationToken);
			HttpResponseMessage response = await responseTask;
			EnsureSuccessStatusCode(response);
			string responseBodyAsText = await response.Content.ReadAsStringAsync();
			JsonObject json = JsonObject.Parse(responseBodyAsText);
			// A missing "exists" key defaults to false, so such a response is read as the id being
			// available.
			return !json.SafeGetNamedBoolean("exists", false);
		}

		/// <summary>
		/// Posts a JSON trial request; the language field is always the fixed value shown, whatever
		/// the entry holds.
		/// </summary>
		public async Task CreateTrialSchoolAsync(RemoteTrialSchoolEntry entry, CancellationToken cancellationToken)
		{
			ServerInformation information = _serverInformationProvider.ClientServerInformation;
			var requestBodyJsonObject = new JsonObject();
			requestBodyJsonObject.SafeSetNamedValue("name", entry.Name);
			requestBodyJsonObject.SafeSetNamedValue("school_id", entry.Id);
			requestBodyJsonObject.SafeSetNamedValue("email", entry.Email);
			requestBodyJsonObject.SafeSetNamedValue("phone", entry.Phone);
			requestBodyJsonObject.SafeSetNamedValue("lang", "ja");
			string requestBody = requestBodyJsonObject.ToString();
			Uri uri = new Uri(Path.Combine(information.ControllerUri.AbsoluteUri, "trial_requests/"));
			var httpContent = new HttpStringContent(requestBody);
			HttpContentHeaderCollection headers = httpContent.Headers;
			headers.ContentType = new HttpMediaTypeHeaderValue("application/json");
			// The declared length counts UTF-8 bytes, not characters, so non-ASCII names give a
			// length larger than the string's Length.
			headers.ContentLength = (ulong)Encoding.UTF8.GetByteCount(requestBody);
			HttpResponseMessage response = await _httpClient.PostAsync(uri, httpContent).AsTask(cancellationToken);
			EnsureSuccessStatusCode(response);
		}

		/// <summary>
		/// Fetches a user by numeric id using the caller's token for authorization.
		/// </summary>
		public async Task<RemoteUser> GetUserAsync(ISignedInUserCore user, long userId, CancellationToken cancellationToken)
		{
			var uri = this.DefaultClientServerUri(user, string.Format("users/{0}/", userId));
			HttpResponseMessage response = await _httpClient.GetAsyncWithSignedInToken(uri, user.SignedInToken, cancellationToken);
			this.EnsureSuccessStatusCode(response);

			string text = await response.Content.ReadAsStringAsync();
			JsonObject json = JsonObject.Parse(text);
			// GetNamedObject throws if the response has no "user" object, unlike the Safe getters
			// used for its fields.
			JsonObject jObj = json.GetNamedObject("user");
			string username = jObj.SafeGetNamedString("username", null);
			string firstName = jObj.SafeGetNamedString("first_name", null);
			string lastName = jObj.SafeGetNamedString("last_name", null);
			string lang = jObj.SafeGetNamedString("lang", null);
			bool isTeacher = jObj.SafeGetNamedBoolean("is_teacher", false);
			// The school id comes from the caller's token server, not from the response, so the
			// returned user is assumed to belong to the same school.
			return new RemoteUser(new SignInId(username, user.SignedInToken.Server.SchoolId), userId, firstName, lastName, lang,
				isTeacher ? Role.Teacher : Role.Student);
		}

		public async Task<RemoteUserGroupEx> CreateUserGroupAsync(ISignedInUserCore signedInUser, string name, CancellationToken cancellationToken)
		{
			var uri = this.DefaultClientServerUri(signedInUser, "groups/");
			string postString = DefaultPostDataCreate("name", name);
			HttpResponseMessage response = await _httpClient.PostAsyncWiwthSignedInToken(uri, postString, signedInUser.SignedInToken, cancellationToken);
			this.EnsureSuccessStatusCode(response);

			string text = await response.Content.ReadAsStringAsync();
			JsonObject json = JsonObject.Parse(text);

			// The raw "group" JSON text is handed to RemoteUserGroupEx for its own parsing.
			return new RemoteUserGroupEx(json.GetNamedValue("group").Stringify(), DefaultCountDateTimeOffset);
		}

		public async Task<string> GetUserGroupCodeAsync(ISignedInUserCore signedInUser, long groupId, CancellationToken cancellationToken)
		{
			var uri = this.DefaultClientServerUri(signedInUser, string.Format("groups/{0}/group_code/", groupId));
			HttpResponseMessage response = await _httpClient.GetAsyncWithSignedInToken(uri, signedInUser.SignedInToken, cancellationToken);
			this.EnsureSuccessStatusCode(response);

			string text = await response.Content.ReadAsStringAsync();
			JsonObject json = JsonObject.Parse(text);
			string groupCode = json.SafeGetNamedString("group_code", null);
			return groupCode;
		}

		/// <summary>
		/// Looks a group up by its code through a query parameter rather than a path segment.
		/// </summary>
		public async Task<RemoteUserGroup> GetUserGroupByCodeAsync(ISignedInUserCore signedInUser, string groupCode, CancellationToken cancellationToken)
		{
			var queryParameter = new Dictionary<string, string>();
			queryParameter["group_code"] = groupCode;
			var uri = this.DefaultClientServerUri(signedInUser, "groups/search/", new ReadOnlyDictionary<string, string>(queryParameter));

			HttpResponseMessage response = await _httpClient.GetAsyncWithSignedInToken(uri, signedInUser.SignedInToken, cancellationToken);
			this.EnsureSuccessStatusCode(response);

			string text = await response.Content.ReadAsStringAsync();
			JsonObject json = JsonObject.Parse(text);

			string groupName = json.GetNamedValue("group").GetObject().SafeGetNamedString("name", null);
			// A missing id is returned as 0.
			long groupId = json.GetNamedValue("group").GetObject().SafeGetNamedInt64("id", 0);
			return new RemoteUserGroup(groupId, groupCode, groupName);
		}

		public async Task JoinUserGroupAsync(ISignedInUserCore signedInUser, long groupId, CancellationToken cancellationToken)
		{
			var uri = this.DefaultClientServerUri(signedInUser, string.Format("groups/{0}/members/", groupId));
			// The caller's own sign-in id is posted, so this always joins the signed-in user,
			// never someone else.
			string postString = DefaultPostDataCreate("username", signedInUser.SignInId.Sid);
			HttpResponseMessage response = await _httpClient.PostAsyncWiwthSignedInToken(uri, postString, signedInUser.SignedInToken, cancellationToken);
			this.EnsureSuccessStatusCode(response);
		}

		/// <summary>
		/// Joins a course by its course code and returns the joined subject together with the group
		/// it belongs to.
		/// </summary>
		public async Task<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> JoinSubjectAsync(ISignedInUserCore signedInUser, RemoteSubject subject, CancellationToken cancellationToken)
		{
			var uri = this.DefaultClientServerUri(signedInUser, "courses_join/");
			string postString = DefaultPostDataCreate("course_code", subject.CourseCode);
			HttpResponseMessage response = await _httpClient.PostAsyncWiwthSignedInToken(uri, postString, signedInUser.SignedInToken, cancellationToken);
			this.EnsureSuccessStatusCode(response);

			string text = await response.Content.ReadAsStringAsync();
			JsonObject json = JsonObject.Parse(text);
			RemoteSubject remoteSubject;

			// Both the subject and its group are read from the same "course" object in the
			// response.
			remoteSubject = new RemoteSubject(json.GetNamedObject("course"));

			RemoteUserGroup userGroup = new RemoteUserGroup(json.GetNamedObject("course").SafeGetNamedInt64("group_id", 0),
				json.GetNamedObject("course").SafeGetNamedString("group_description", null),
				json.GetNamedObject("course").SafeGetNamedString("group_name", null));

			return new RemoteCourseCategory<RemoteSubject, RemoteUserGroup>(remoteSubject, userGroup);
		}

		/// <summary>
		/// Builds a RemoteSubject from the name alone, with -1 and nulls for the other fields, and
		/// delegates to CreateCourseAsync.
		/// </summary>
		public async Task<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> CreateSubjectAndCourseAsync(ISignedInUserCore signedInUser, string subjectName, RemoteUserGroup userGroup, CancellationToken cancellationToken)
		{
			return await CreateCourseAsync(signedInUser, new RemoteSubject(subjectName, -1, null, null, null, null), userGroup, cancellationToken);
		}

		/// <summary>
		/// Creates a course, reusing the given group when it has a non-zero id or asking for a new
		/// group otherwise.
		/// </summary>
		public async Task<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> CreateCourseAsync(ISignedInUserCore signedInUser, RemoteSubject subject, RemoteUserGroup userGroup, CancellationToken cancellationToken)
		{
			var uri = this.DefaultClientServerUri(signedInUser, "courses/");
			JsonObject jObj = new JsonObject();
			// A GroupId of 0 is sent as JSON null; e.g. GroupId 42 sends "group_id":42 while 0
			// sends "group_id":null, and the group name and description travel in both cases.
			if (userGroup.GroupId != 0)
				jObj.SetNamedValue("group_id", JsonValue.CreateNumberValue(userGroup.GroupId));
			else
				jObj.SetNamedValue("group_id", JsonValue.CreateNullValue());
			jObj.SetNamedValue("course_name", JsonValue.CreateStringValue(subject.Name));
			jObj.SetNamedValue("course_description", JsonValue.CreateStringValue(subject.Description));
			jObj.SetNamedValue("group_name", JsonValue.CreateStringValue(userGroup.Name));
			jObj.SetNamedValue("group_description", JsonValue.CreateStringValue(userGroup.Description));
			var data = jObj.Stringify();
			HttpResponseMessage response = await _httpClient.PostAsyncWiwthSignedInToken(uri, data, signedInUser.SignedInToken, cancellationToken);
			this.EnsureSuccessStatusCode(response);

			string text = await response.Content.ReadAsStringAsync();
			JsonObject json = JsonObject.Parse(text);

			// This response wraps the result in a "subject" object, unlike JoinSubjectAsync, which
			// reads "course".
			var group = new RemoteUserGroup(json.GetNamedObject("subject").SafeGetNamedInt64("group_id", 0),
				json.GetNamedObject("subject").SafeGetNamedString("group_description", null),
				json.GetNamedObject("subject").SafeGetNamedString("group_name", null));
			var _subject = new RemoteSubject(json.GetNamedObject("subject"));
			var remoteCourseCategory = new RemoteCourseCategory<RemoteSubject, RemoteUserGroup>(_subject, group);
			return remoteCourseCategory;
		}

		/// <summary>
		/// Leaves a course for the signed-in user; the course id in the path identifies the target.
		/// </summary>
		public async Task LeaveSubjectAsync(ISignedInUserCore signedInUser, long subjectId, CancellationToken cancellationToken)
		{
			var uri = this.DefaultClientServerUri(signedInUser, string.Format("courses/{0}/quit/", subjectId));
			var data = "";
			HttpResponseMessage response = await _httpClient.PostAsyncWiwthSignedInToken(uri, data, signedInUser.SignedInToken, cancellationToken);
			this.EnsureSuccessStatusCode(response);
		}

		public async Task DeleteCourseAsync(ISignedInUserCore signedInUser, long courseId, CancellationToken cancellationToken)
		{
			var uri = this.DefaultClientServerUri(signedInUser, string.Format("courses/{0}/", courseId));
			var data = "";
			// Removes the course addressed by its id in the path; the caller's token authorizes
			// the call.
			HttpResponseMessage response = await _httpClient.DeleteAsyncWiwthSignedInToken(uri, data, signedInUser.SignedInToken, cancellationToken);
			this.EnsureSuccessStatusCode(response);
		}

		public async Task DeleteUserGroupAsync(ISignedInUserCore signedInUser, long userGroupId, CancellationToken cancellationToken)
		{
			var uri = this.DefaultClientServerUri(signedInUser, string.Format("groups/{0}/", userGroupId));
			var data = "";
			// Removes the group addressed by its id in the path.
			HttpResponseMessage response = await _httpClient.DeleteAsyncWiwthSignedInToken(uri, data, signedInUser.SignedInToken, cancellationToken);
			this.EnsureSuccessStatusCode(response);
		}

		public async Task<List<string>> ListSubjectSuggestionNamesAsycn(ISignedInUserCore signedInUser, long userGroupId, CancellationToken cancellationToken)
		{
			// The group id is written straight into the relative path's query string.
			var uri = this.DefaultClientServerUri(signedInUser, string.Format("suggestions/courses/?group_id={0}", userGroupId));
			HttpResponseMessage response = await _httpClient.GetAsyncWithSignedInToken(uri, signedInUser.SignedInToken, cancellationToken);
			this.EnsureSuccessStatusCode(response);

			string content = await response.Content.ReadAsStringAsync();
			JsonArray ja;

			// The response must be a top-level JSON array; GetArray and GetString throw if the
			// body or any element has another type.
			ja = JsonValue.Parse(content).GetArray();

			return (from jsonValue in ja select jsonValue.GetString()).ToList();
		}

		/// <summary>
		/// Finds courses with the given name relevant to a target group, pairing each with its
		/// group.
		/// </summary>
		public async Task<RemoteSameNameSubjects> GetSameNameSubjectsAsync(ISignedInUserCore signedInUser, long targetUserGroupId, string subjectName, CancellationToken cancellationToken)
		{
			// Only the name needs URL-encoding; the group id is numeric.
			var uri = this.DefaultClientServerUri(signedInUser, string.Format("courses/?course_name={0}&target_group_id={1}", System.Net.WebUtility.UrlEncode(subjectName), targetUserGroupId));
			HttpResponseMessage response = await _httpClient.GetAsyncWithSignedInToken(uri, signedInUser.SignedInToken, cancellationToken);
			this.EnsureSuccessStatusCode(response);

			var text = await response.Content.ReadAsStringAsync();
			JsonObject json = JsonObject.Parse(text);
			// Each element of "subject_results" becomes one subject/group pair, with an empty
			// teacher list and ids defaulting to 0 when absent; the query is passed to
			// RemoteSameNameSubjects unevaluated.
			return new RemoteSameNameSubjects(
				from jsonValue in json.GetNamedArray("subject_results")
					   let jsonObject = jsonValue.GetObject()
					   let @group = new RemoteUserGroup(jsonObject.SafeGetNamedInt64("group_id", 0),
					   jsonObject.SafeGetNamedString("group_description", null),
					   jsonObject.SafeGetNamedString("group_name", null))
					   let teachers = new List<UserTag>()
					   select new RemoteCourseCategory<RemoteSubject, RemoteUserGroup>(
						   new RemoteSubject(jsonObject.SafeGetNamedInt64("course_id", 0), jsonObject.SafeGetNamedString("course_name", null), teachers,
						   jsonObject.SafeGetNamedString("course_description", null)),
					   @group));
		}

		/// <summary>
		/// Returns teacher display names as "last first"; entries with neither name are skipped.
		/// </summary>
		public async Task<List<UserTag>> GetTeachersOfSubjectAsync(ISignedInUserCore signedInUser, long subjectId, CancellationToken cancellationToken)
		{
			var uri = this.DefaultClientServerUri(signedInUser, string.Format("courses/{0}/teachers", subjectId));
			HttpResponseMessage response = await _httpClient.GetAsyncWithSignedInToken(uri, signedInUser.SignedInToken, cancellationToken);
			this.EnsureSuccessStatusCode(response);
			var text = await response.Content.ReadAsStringAsync();
			JsonObject json = JsonObject.Parse(text);

			return (from jsonValue in json.GetNamedArray("results")
					let jsonObject = jsonValue.GetObject()
					let lastName = jsonObject.SafeGetNamedString("last_name", null)
					let firstName = jsonObject.SafeGetNamedString("first_name", null)
					where firstName != null || lastName != null
					select new UserTag(string.Format("{0} {1}", lastName, firstName))).ToList();
		}

		#region Helper Methods for Request/Response

		/// <summary>
		/// Reports the status and returns whether it succeeded, without throwing; the caller
		/// attributes make logs name the calling method.
		/// </summary>
		private bool IsSuccessStatusCode(HttpResponseMessage response, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string member = "")
		{
			response.DumpResponseError(file, line, member);
			_serverStatus.NotifyStatusCode(response.StatusCode);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Same logging and status reporting as IsSuccessStatusCode, then
		/// WrapEnsureSuccessStatusCode handles a failed status.
		/// </summary>
		private void EnsureSuccessStatusCode(HttpResponseMessage response, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string member = "")
		{
			response.DumpResponseError(file, line, member);
			_serverStatus.NotifyStatusCode(response.StatusCode);
			response.WrapEnsureSuccessStatusCode();
		}

		/// <summary>
		/// Sign-in variant whose failure handling is async and uses the resource loader for
		/// messages.
		/// </summary>
		private async Task EnsureSignInSuccessStatusCodeAsync(HttpResponseMessage response, CancellationToken cancellationToken, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string member = "")
		{
			response.DumpResponseError(file, line, member);
			_serverStatus.NotifyStatusCode(response.StatusCode);

			// Make HttpResponseMessage cache with IBuffer, and don't dispose it before
			// Brush Creation.
			response.Content.ReadAsBufferAsync();

			// Only failed responses go to the wrapper; success returns straight away.
			if (!response.IsSuccessStatusCode)
				await response.WrapEnsureSuccessStatusCodeAsync(cancellationToken, _resourceLoader);
		}

		/// <summary>
		/// Download variant that maps the status code to a DownloadResponseCode through the
		/// status-code extension.
		/// </summary>
		private DownloadResponseCode EnsureSuccessDownloadResponseCode(HttpResponseMessage response, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string member = "")
		{
			response.DumpResponseError(file, line, member);
			_serverStatus.NotifyStatusCode(response.StatusCode);
			return response.StatusCode.EnsureSuccessDownloadResponseCode();
		}

		/// <summary>
		/// Parses an upload response body into the remote note id, a flag for the older version,
		/// and the ids of assets the server lacks.
		/// </summary>
		private static NoteUploadResult ParseNoteUploadResult(HttpStatusCode statusCode, string result)
		{
			JsonObject json = JsonObject.Parse(result);

			bool useOlderVersion = false;
			// A 400 whose error is "version_error" is treated as success with useOlderVersion set;
			// any other 400 goes through the status check, and UnexpectedException is thrown if
			// that check returns.
			if (HttpStatusCode.BadRequest == statusCode)
			{
				var errorString = json.SafeGetNamedString("error");
				if (errorString != "version_error")
				{
					statusCode.EnsureSuccessStatusCode();
					throw new UnexpectedException();
				}
				useOlderVersion = true;
			}

			long remoteNoteId = json.SafeGetNamedInt64("id");
			// An absent or zero id is rejected, so a returned result always carries a non-zero id.
			if (remoteNoteId == 0)
			{
				throw new UnexpectedException("Remote note id is 0.");
			}

			JsonArray missingAssetsArray = json.SafeGetNamedArray("missing_assets");
			var missingAssets = new List<Guid>();
			// A missing array yields an empty list; entries that parse to Guid.Empty are dropped,
			// e.g. two entries with one unreadable give one id.
			if (null != missingAssetsArray)
			{
				foreach (IJsonValue missingAsset in missingAssetsArray)
				{
					var assetId = missingAsset.SafeGetGuid();
					if (Guid.Empty != assetId)
					{
						missingAssets.Add(assetId);
					}
				}
			}
			return new NoteUploadResult(remoteNoteId, useOlderVersion, missingAssets);
		}

		/// <summary>
		/// Reads and parses the body only for success statuses; on failure the wrapper handles the
		/// error, and UnexpectedException is thrown if it returns.
		/// </summary>
		private async Task<NoteUploadResult> EnsureSuccessStatusCodeAndParseNoteUploadResult(
			HttpResponseMessage response,
			CancellationToken cancellationToken,
			[CallerFilePath] string file = "",
			[CallerLineNumber] int line = 0,
			[CallerMemberName] string member = "")
		{
			response.DumpResponseError(file, line, member);
			_serverStatus.NotifyStatusCode(response.StatusCode);

			if (response.IsSuccessStatusCode)
			{
				string content = await response.Content.ReadAsStringAsync();
				return ParseNoteUploadResult(response.StatusCode, content);
			}
			else
			{
				await response.WrapEnsureSuccessStatusCodeAsync(cancellationToken, _resourceLoader);
				throw new UnexpectedException();
			}
		}

		/// <summary>
		/// Maps the two supported sizes to their URI segments; any other value throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		private static string ThumbnailSizeToUriString(ThumbnailSize thumbnailSize)
		{
			switch (thumbnailSize)
			{
				case ThumbnailSize.Small:
					{
						return "small";
					}
				case ThumbnailSize.Medium:
					{
						return "medium";
					}
				default:
					{
						throw new ArgumentOutOfRangeException("thumbnailSize");
					}
			}
		}

		// KNOWN: Not clear cookies
		// (https://support.microsoft.com/ja-jp/kb/260971)
		private void ClearCookie(ServerInformation serverInformation)
		{
			// Cookies for the frontend URI are deleted from the shared filter, and failures are
			// only logged so sign-in can go on.
			try
			{
				foreach (var cookie in _baseFilter.CookieManager.GetCookies(serverInformation.FrontendUri))
				{
					_baseFilter.CookieManager.DeleteCookie(cookie);
				}
			}
			catch (Exception e)
			{
				Log.Debug(e);
			}
		}

		/// <summary>
		/// Clears cookies, then posts the credentials form-encoded and returns the raw response
		/// without checking its status, so the caller must check it.
		/// </summary>
		private async Task<HttpResponseMessage> UncheckSignInAsync(ServerInformation serverInformation, Credential credential, CancellationToken cancellationToken)
		{
			ClearCookie(serverInformation);

			var queryString = new Dictionary<string, string>
			{
				{"username", credential.SignInId.Sid},
				{"password", credential.Password},
			};
			var formContent = new HttpFormUrlEncodedContent(queryString);

			return
				await
					_httpClient.PostAsyncWithDumpLog(
						new Uri(serverInformation.ServiceUri.AbsoluteUri + "session/sign-in/token/"), formContent,
						cancellationToken);
		}

		/// <summary>
		/// Builds the token from the "token" and "api_version" fields, bound to the server it was
		/// issued by.
		/// </summary>
		private static SignedInToken CreateSignedInTokenFromTokenJson(ServerInformation serverInformation,
			JsonObject tokenJson)
		{
			var token = tokenJson.SafeGetNamedString("token");
			var apiVersion = tokenJson.SafeGetNamedInt64("api_version");

			return new SignedInToken(serverInformation, token, apiVersion);
		}

		/// <summary>
		/// Builds the signed-in user from the same token object; the school id is supplied by the
		/// caller, not read from JSON.
		/// </summary>
		private static RemoteUser CreateUserFromTokenJson(string schoolId, JsonObject tokenJson)
		{
			var userId = tokenJson.SafeGetNamedString("username");
			var firstName = tokenJson.SafeGetNamedString("first_name");
			var lastName = tokenJson.SafeGetNamedString("last_name");
			var remoteUserId = tokenJson.SafeGetNamedInt64("user_id");
			var lang = tokenJson.SafeGetNamedString("lang");
			bool isTeacher = tokenJson.SafeGetNamedBoolean("is_teacher");

			return new RemoteUser(new SignInId(userId, schoolId),
				remoteUserId, firstName, lastName, lang,
				isTeacher ? Role.Teacher : Role.Student);
		}

		#endregion

		/// <summary>
		/// Signs in with a JSON body and returns a user holding the new token; fails without a
		/// request if the network is not open.
		/// </summary>
		public async Task<ISignedInUserCore> SignInAsync(Credential credential, CancellationToken cancellationToken)
		{
			SignInId signInId = credential.SignInId;

			if (!_networkStatusMonitor.IsNetworkOpened)
				throw new RemoteNetworkIsNotConnectedException();

			ServerInformation serverInformation = _serverInformationProvider.ClientServerInformation;
			var requestUri = new Uri(serverInformation.ServiceUri.AbsoluteUri + "session/quatatix/sign-in/token/");
			var jsonObject = new JsonObject();
			// The server username joins partner code, school id and sign-in id with underscores,
			// e.g. "p", "s1", "u" give "p_s1_u".
			jsonObject.SafeSetNamedValue("username", (string.Format("{0}_{1}_{2}", serverInformation.PartnerCode, serverInformation.SchoolId, signInId.Sid)));
			jsonObject.SafeSetNamedValue("password", credential.Password);
			jsonObject.SafeSetNamedValue("hmac", "");
			HttpStringContent httpContent = new HttpStringContent(jsonObject.Stringify());
			Task<HttpResponseMessage> responseTask;

			responseTask = _httpClient.PostAsyncWithDumpLog(requestUri, httpContent, cancellationToken);

			HttpResponseMessage response = await responseTask;

			if (response.IsSuccessStatusCode)
			{
				var responseBodyAsText = await response.Content.ReadAsStringAsync();
				var json = JsonObject.Parse(responseBodyAsText);

				// Both the token and the user profile are read from the single "token" object.
				JsonObject tokenJson = json.SafeGetNamedObject("token");
				SignedInToken signedInToken = CreateSignedInTokenFromTokenJson(serverInformation, tokenJson);
				var me = CreateUserFromTokenJson(serverInformation.SchoolId, tokenJson);
				return new SignedInUser(signedInToken, me);
			}
			else
			{
				// The failed response is disposed after the wrapper has handled it.
				using (response)
					await response.WrapEnsureSuccessStatusCodeAsync(cancellationToken, _resourceLoader);
			}

			// Reached only when the wrapper returns without throwing for a failed response.
			throw new RemoteUserUnauthorizedException();
		}

		/// <summary>
		/// Signs out against the server recorded in the user's token rather than the provider's
		/// current client server.
		/// </summary>
		public async Task GenericSignOutAsync(ISignedInUserCore user, CancellationToken cancellationToken)
		{
			var uri = user.SignedInToken.Server.AbsoluteUriBuilder.GetServerOptionalQueryUri(ServiceHost.API, "session/signout/token/");
			HttpResponseMessage response = await _httpClient.GetAsyncWithSignedInToken(uri, user.SignedInToken, cancellationToken);
			EnsureSuccessStatusCode(response);
		}

		#endregion
	}
}
