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
using System.IO.Compression;
using System.Text;
using DravoNia;
using DravoNiaDX;
using QuataTix.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Windows.Security.Cryptography;
using Windows.Security.Cryptography.Core;
using System.Runtime.Serialization.Json;
using QuataTix.Models.Documents;
using DravoNiaPdf;
using Faye;
using System.Text.RegularExpressions;
using Windows.Foundation;

namespace QuataTix.Services.Remote
{
    // another version of members that the other RemoteClientService pieces hold in the working form; out of the build
    public sealed partial class RemoteClientService
    {

		/// <summary>
		/// Fetches one user through a token-bearing GetUser URI and builds a RemoteUser from the
		/// first object in the reply's "users" array; further entries are ignored and an empty
		/// array raises UnexpectedException.
		/// </summary>
		public async Task<RemoteUser> GetUserAsync(ISignedInUserCore user, long userId, CancellationToken cancellationToken)	// このメソッドのみ認証不要のため、ISignedInUserCore。
		{
			// Read before the request because the school id inside it is passed to
			// CreateUserFromTokenJson once the reply has been parsed.
			var serverInformation = await _serverInformationProvider.GetServerInformationAsync();
			var uri = await _serverInformationProvider.GenerateCurrentApiWithTokenUriAsync(user, ApiWithTokenUris.GetUser, new { userId });
			// The three usings dispose in reverse order: response, then the cancellation
			// registration, then the request; while the registration lives, cancelling calls
			// request.Abort and stops the transfer.
			using (var request = new HttpRequestMessage(HttpMethod.Get, uri))
			using (cancellationToken.Register(request.Abort))
			using (var response = await _httpClient.SendAsync(request).AsTask(cancellationToken))
			{
				// A non-success status throws here, before the body is read or parsed.
				response.EnsureSuccessStatusCode();
				var root = JsonObject.Parse(await response.Content.ReadAsStringAsync().AsTask(cancellationToken));

				var usersJson = root.GetNamedArray("users");
				// GetObject is applied lazily, and FirstOrDefault stops after the first element,
				// so only that element has to be a JSON object.
				var userJson = usersJson.Select(x => x.GetObject()).FirstOrDefault(); if (userJson == null) throw new UnexpectedException();
				return CreateUserFromTokenJson(serverInformation.SchoolData.Id, userJson);
			}
		}

		/// <summary>
		/// Creates a class by posting its name as a URL-encoded form, then copies id, name, code,
		/// teacher_count and students_count from the reply into a RemoteUserGroupEx; the name is
		/// the only field sent.
		/// </summary>
		public async Task<RemoteUserGroupEx> CreateUserGroupAsync(ISignedInUserCore signedInUser, string name, CancellationToken cancellationToken)
		{
			// クラス作成 POST /api/[lang]/[client_type]/v1/user_groups
			// Post fields: name: クラス名, code: [英小文字数字][英小文字数字]

			var uri = await _serverInformationProvider.GenerateCurrentApiWithTokenUriAsync(signedInUser, ApiWithTokenUris.CreateUserGroup);
			// AddDefaultHeaders runs before the cancellation registration and the body; this using
			// disposes the request only after the reply has been parsed.
			using (var request = new HttpRequestMessage(HttpMethod.Post, uri))
			{
				AddDefaultHeaders(request);
				using (cancellationToken.Register(request.Abort))
				{
					// HttpFormUrlEncodedContent percent-encodes the value, so spaces and non-ASCII
					// characters in a class name are encoded in the body.
					request.Content = new HttpFormUrlEncodedContent(new[] { KeyValuePair.Create("name", name) });
					using (var response = await _httpClient.SendAsync(request).AsTask(cancellationToken))
					{
						// Uses the class's own status check on the response rather than the
						// response's EnsureSuccessStatusCode, which GetUserAsync and
						// GetUserGroupCodeAsync call.
						EnsureSuccessStatusCode(response);
						var ret = new RemoteUserGroupEx();

						// The body is read only after the status check has passed.
						var root = JsonObject.Parse(await response.Content.ReadAsStringAsync().AsTask(cancellationToken));
						ret.Id = root.SafeGetNamedInt64("id");
						ret.Name = root.SafeGetNamedString("name");
						ret.Code = root.SafeGetNamedString("code");
						// The teacher key is singular and the student key plural
						// ("students_count"); both are read as 32-bit integers.
						ret.TeacherCount = root.SafeGetNamedInt32("teacher_count");
						ret.StudentCount = root.SafeGetNamedInt32("students_count");

						return ret;
					}
				}
			}
		}

		/// <summary>
		/// Lists every class visible to the signed-in user and returns the "code" of the one whose
		/// "id" equals groupId; the whole list is downloaded even though one entry is used.
		/// </summary>
		public async Task<string> GetUserGroupCodeAsync(ISignedInUserCore signedInUser, long groupId, CancellationToken cancellationToken)
		{
			var uri = await _serverInformationProvider.GenerateCurrentApiWithTokenUriAsync(signedInUser, ApiWithTokenUris.ListUserGroups);
			using (var request = new HttpRequestMessage(HttpMethod.Get, uri))
			using (cancellationToken.Register(request.Abort))
			using (var response = await _httpClient.SendAsync(request).AsTask(cancellationToken))
			{
				response.EnsureSuccessStatusCode();
				var root = JsonObject.Parse(await response.Content.ReadAsStringAsync().AsTask(cancellationToken));
				// A linear scan: the first entry with a matching id wins and entries after it are
				// not examined.
				var userGroupJson = root.SafeGetNamedArray("user_groups").Select(v => v.GetObject()).FirstOrDefault(v => v.SafeGetNamedInt64("id") == groupId);
				var groupCode = userGroupJson.SafeGetNamedString("code");
				return groupCode;
			}
		}

		/// <summary>
		/// Looks a class up by its code, which the URI template receives under the name
		/// userGroupCode; only id and name are read from the reply.
		/// </summary>
		public async Task<RemoteUserGroup> GetUserGroupByCodeAsync(ISignedInUserCore signedInUser, string groupCode, CancellationToken cancellationToken)
		{
			var uri = await _serverInformationProvider.GenerateCurrentApiWithTokenUriAsync(signedInUser, ApiWithTokenUris.GetUserGroup, new { userGroupCode = groupCode });
			using (var request = new HttpRequestMessage(HttpMethod.Get, uri))
			using (cancellationToken.Register(request.Abort))
			using (var response = await _httpClient.SendAsync(request).AsTask(cancellationToken))
			{
				EnsureSuccessStatusCode(response);
				var root = JsonObject.Parse(await response.Content.ReadAsStringAsync().AsTask(cancellationToken));

				return new RemoteUserGroup
				{
					Id = root.SafeGetNamedInt64("id"),
					Name = root.SafeGetNamedString("name"),
				};
			}
		}

		/// <summary>
		/// Joins the user to a class by posting user_group_id together with is_approved set to
		/// "true"; the reply body is not read.
		/// </summary>
		public async Task JoinUserGroupAsync(ISignedInUserCore signedInUser, long groupId, CancellationToken cancellationToken)
		{
			// POST/api/[lang]/[client_type]/v1/user_group_users
			// Post fields: code: クラスコード

			var uri = await _serverInformationProvider.GenerateCurrentApiWithTokenUriAsync(signedInUser, ApiWithTokenUris.CreateSelfUserGroupUser);
			using (var request = new HttpRequestMessage(HttpMethod.Post, uri))
			{
				AddDefaultHeaders(request);
				using (cancellationToken.Register(request.Abort))
				{
					// groupId.ToString() here uses the current culture, while
					// CreateSubjectAndCourseAsync and CreateCourseAsync format their ids with the
					// invariant culture.
					request.Content = new HttpFormUrlEncodedContent(new KeyValuePair<string, string>[] {
						KeyValuePair.Create("user_group_id", groupId.ToString()),
						KeyValuePair.Create("is_approved", "true"),
					});
					using (var response = await _httpClient.SendAsync(request).AsTask(cancellationToken))
					{
						EnsureSuccessStatusCode(response);
						// (結果は使わないので処理しない)
					}
				}
			}
		}

		/// <summary>
		/// Adds the user to a subject by posting its id, then turns the reply into a course
		/// category with ToRemoteCourse.
		/// </summary>
		public async Task<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> JoinSubjectAsync(ISignedInUserCore signedInUser, RemoteSubject subject, CancellationToken cancellationToken)
		{
			// POST /api/[lang]/[client_type]/v1/subject_users
			// Post fields: subject: 科目 ID

			var uri = await _serverInformationProvider.GenerateCurrentApiWithTokenUriAsync(signedInUser, ApiWithTokenUris.CreateSubjectUser);
			using (var request = new HttpRequestMessage(HttpMethod.Post, uri))
			{
				AddDefaultHeaders(request);
				using (cancellationToken.Register(request.Abort))
				{
					// Only subject.Id is sent; the other members of the RemoteSubject are not
					// used.
					request.Content = new HttpFormUrlEncodedContent(new[] { KeyValuePair.Create("subject", subject.Id.ToString()) });
					using (var response = await _httpClient.SendAsync(request).AsTask(cancellationToken))
					{
						EnsureSuccessStatusCode(response);
						return JsonObject.Parse(await response.Content.ReadAsStringAsync().AsTask(cancellationToken)).ToRemoteCourse();
					}
				}
			}
		}

		/// <summary>
		/// Creates a subject by name inside a class in one request; the reply is parsed by
		/// ToRemoteCourse, as in JoinSubjectAsync.
		/// </summary>
		public async Task<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> CreateSubjectAndCourseAsync(ISignedInUserCore signedInUser, string subjectName, RemoteUserGroup userGroup, CancellationToken cancellationToken)
		{
			// POST /api/[lang]/[client_type]/v1/subject_users
			// Post fields: user_group_id: 所属するクラスの id, name: 科目名
			var uri = await _serverInformationProvider.GenerateCurrentApiWithTokenUriAsync(signedInUser, ApiWithTokenUris.CreateSubject);
			using (var request = new HttpRequestMessage(HttpMethod.Post, uri))
			{
				AddDefaultHeaders(request);
				using (cancellationToken.Register(request.Abort))
				{
					// The class id is formatted with the invariant culture, so it goes out as
					// plain digits such as "1234" whatever the device locale.
					request.Content = new HttpFormUrlEncodedContent(new[] {
						KeyValuePair.Create("user_group_id", userGroup.Id.ToString(CultureInfo.InvariantCulture)),
						KeyValuePair.Create("name", subjectName),
					});
					using (var response = await _httpClient.SendAsync(request).AsTask(cancellationToken))
					{
						EnsureSuccessStatusCode(response);
						return JsonObject.Parse(await response.Content.ReadAsStringAsync().AsTask(cancellationToken)).ToRemoteCourse();
					}
				}
			}
		}

		/// <summary>
		/// Links an existing subject to a class; both ids go out as invariant-culture digits under
		/// the keys user_group and subject.
		/// </summary>
		public async Task<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> CreateCourseAsync(ISignedInUserCore signedInUser, RemoteSubject subject, RemoteUserGroup userGroup, CancellationToken cancellationToken)
		{
			// POST /api/[lang]/[client_type]/v1/user_group_subjects
			//Post fields: user_group: 所属するクラスの id, subject: 教科名

			var uri = await _serverInformationProvider.GenerateCurrentApiWithTokenUriAsync(signedInUser, ApiWithTokenUris.CreateCourse);
			using (var request = new HttpRequestMessage(HttpMethod.Post, uri))
			{
				AddDefaultHeaders(request);
				using (cancellationToken.Register(request.Abort))
				{
					request.Content = new HttpFormUrlEncodedContent(new[] {
						KeyValuePair.Create("user_group", userGroup.Id.ToString(CultureInfo.InvariantCulture)),
						KeyValuePair.Create("subject", subject.Id.ToString(CultureInfo.InvariantCulture))
					});
					using (var response = await _httpClient.SendAsync(request).AsTask(cancellationToken))
					{
						EnsureSuccessStatusCode(response);
						return JsonObject.Parse(await response.Content.ReadAsStringAsync().AsTask(cancellationToken)).ToRemoteCourse();
					}
				}
			}
		}

		/// <summary>
		/// Sends DELETE to the subject-user resource, passing subjectId into the template slot
		/// named subjectUserId; no body is sent or read.
		/// </summary>
		public async Task LeaveSubjectAsync(ISignedInUserCore signedInUser, long subjectId, CancellationToken cancellationToken)
		{
			var uri = await _serverInformationProvider.GenerateCurrentApiWithTokenUriAsync(signedInUser, ApiWithTokenUris.GetSubjectUser, new { subjectUserId = subjectId });
			using (var request = new HttpRequestMessage(HttpMethod.Delete, uri))
			using (cancellationToken.Register(request.Abort))
			using (var response = await _httpClient.SendAsync(request).AsTask(cancellationToken))
			{
				EnsureSuccessStatusCode(response);
			}
		}

		/// <summary>
		/// Sends DELETE for the course link with no body; a success reply is not read.
		/// </summary>
		public async Task DeleteCourseAsync(ISignedInUserCore signedInUser, long courseId, CancellationToken cancellationToken)
		{
			var uri = await _serverInformationProvider.GenerateCurrentApiWithTokenUriAsync(signedInUser, ApiWithTokenUris.DeleteUserGroupSubject, new { id = courseId });
			using (var request = new HttpRequestMessage(HttpMethod.Delete, uri))
			using (cancellationToken.Register(request.Abort))
			using (var response = await _httpClient.SendAsync(request).AsTask(cancellationToken))
			{
				EnsureSuccessStatusCode(response);
			}
		}

		/// <summary>
		/// Sends DELETE to the URI built from the GetUserGroup template with userGroupId, without a
		/// request body.
		/// </summary>
		public async Task DeleteUserGroupAsync(ISignedInUserCore signedInUser, long userGroupId, CancellationToken cancellationToken)
		{
			//http://server:80/api/ja/web/v2/user_groups/1/

			var uri = await _serverInformationProvider.GenerateCurrentApiWithTokenUriAsync(signedInUser, ApiWithTokenUris.GetUserGroup, new {userGroupId});
			using (var request = new HttpRequestMessage(HttpMethod.Delete, uri))
			using (cancellationToken.Register(request.Abort))
			using (var response = await _httpClient.SendAsync(request).AsTask(cancellationToken))
			{
				EnsureSuccessStatusCode(response);
			}
		}

		/// <summary>
		/// Returns the "name" of every object in the reply's "subjects" array, in reply order, for
		/// the class given by userGroupId.
		/// </summary>
		public async Task<List<string>> ListSubjectSuggestionNamesAsycn(ISignedInUserCore signedInUser, long userGroupId, CancellationToken cancellationToken)
		{
			var uri = await _serverInformationProvider.GenerateCurrentApiWithTokenUriAsync(signedInUser, ApiWithTokenUris.GetSubject, new { userGroupId });
			using (var request = new HttpRequestMessage(HttpMethod.Get, uri))
			using (cancellationToken.Register(request.Abort))
			using (var response = await _httpClient.SendAsync(request).AsTask(cancellationToken))
			{
				EnsureSuccessStatusCode(response);

				var jsonString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
				var root = JsonObject.Parse(jsonString);

				var subjectsArray = root.SafeGetNamedArray("subjects");
				// ToList runs the projection now, so an element that is not a JSON object throws
				// inside this method rather than later in the caller.
				return subjectsArray.Select(x => x.GetObject().SafeGetNamedString("name")).ToList();
			}
		}

		/// <summary>
		/// Finds subjects that share subjectName and splits them into the one belonging to
		/// targetUserGroupId and all the others.
		/// </summary>
		public async Task<RemoteSameNameSubjects> GetSameNameSubjectsAsync(ISignedInUserCore signedInUser, long targetUserGroupId, string subjectName, CancellationToken cancellationToken)
		{
			//http://server:8080/api/ja/web/v2/subjects/?subject_name=[URL_ENCODE( 科目名 )]

			var uri = await _serverInformationProvider.GenerateCurrentApiWithTokenUriAsync(signedInUser, ApiWithTokenUris.GetSubjectBySubjectName, new { subjectName });
			// subjectName reaches the server through the URI template; the reply's "subjects"
			// array is taken as the full set of same-name subjects.
			using (var request = new HttpRequestMessage(HttpMethod.Get, uri))
			using (cancellationToken.Register(request.Abort))
			using (var response = await _httpClient.SendAsync(request).AsTask(cancellationToken))
			{
				EnsureSuccessStatusCode(response);

				var jsonString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
				var root = JsonObject.Parse(jsonString);

				var subjectsArray = root.SafeGetNamedArray("subjects");

				// ToList copies the parsed subjects into a list so one entry can be removed below.
				var sameNameSubjects = subjectsArray.Select(x => x.GetObject().ToRemoteSubject()).ToList();
				// Example: subjects in classes 5, 7 and 9 with targetUserGroupId 7 give
				// TargetSubject from class 7 and a list holding the class 5 and class 9 subjects;
				// with no class 7 match, TargetSubject is null and all three stay in the list.
				var targetSubject = sameNameSubjects.FirstOrDefault(x => x.UserGroup.Id == targetUserGroupId);
				// Only one entry is removed, so a second subject of the same class stays in the
				// list.
				if (targetSubject != null)
					sameNameSubjects.Remove(targetSubject);

				return new RemoteSameNameSubjects
				{
					SameNameSubjectListExceptTargetSubject = sameNameSubjects,
					TargetSubject = targetSubject,
				};
			}
		}

		/// <summary>
		/// Builds one UserTag per entry in the reply's "users" array, giving each the school id
		/// held in the signed-in user's RemoteServerToken.
		/// </summary>
		public async Task<List<UserTag>> GetTeachersOfSubjectAsync(ISignedInUserCore signedInUser, long subjectId, CancellationToken cancellationToken)
		{
			var uri = await _serverInformationProvider.GenerateCurrentApiWithTokenUriAsync(signedInUser, ApiWithTokenUris.GetTeacherOfSubject, new { subjectId });
			using (var request = new HttpRequestMessage(HttpMethod.Get, uri))
			using (cancellationToken.Register(request.Abort))
			using (var response = await _httpClient.SendAsync(request).AsTask(cancellationToken))
			{
				EnsureSuccessStatusCode(response);

				var jsonString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
				var root = JsonObject.Parse(jsonString);

				return root.SafeGetNamedArray("users").Select(x => x.GetObject().ToUserTag(signedInUser.RemoteServerToken.SchoolId)).ToList();
			}
		}

		/// <summary>
		/// Requests course details on a relative path that sender_ resolves; a non-success status
		/// returns null instead of throwing, while transport errors and cancellation still throw.
		/// </summary>
		public async Task<RemoteCourseDetails> GetCourseDetailsAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
		{
			// The request exists before the token is loaded, so a failing
			// LoadValidSignInTokenAsync still disposes it through this using.
			using( var request = new HttpRequestMessage(HttpMethod.Get, new Uri(string.Format("/courses/{0}/course", courseId), UriKind.Relative)) ) {
				var token = await LoadValidSignInTokenAsync(user, cancellationToken);

				// AddHeaders puts the loaded token on the request; it has to precede SendAsync.
				AddHeaders(request, token);

				// PerseCourseDetailsAsync reads the body while the response is still open inside
				// this using.
				using( var response = await sender_.SendAsync(request).AsTask(cancellationToken) )
					return response.IsSuccessStatusCode ? await PerseCourseDetailsAsync(user, response, cancellationToken) : null;
			}
		}

		/// <summary>
		/// Reports attendance with a plain-text body of key:value lines posted to
		/// /users/status.txt.
		/// </summary>
		public async Task AttendCourseAsync(ISignedInUserCore user, long courseId, int timeoutMinutes, CancellationToken cancellationToken)
		{
			using( var request = new HttpRequestMessage(HttpMethod.Post, new Uri("/users/status.txt", UriKind.Relative)) ) {
				var token = await LoadValidSignInTokenAsync(user, cancellationToken);

				AddHeaders(request, token);

				var message = new StringBuilder();

				// AppendLine ends each line with Environment.NewLine, so courseId 42 and
				// timeoutMinutes 30 produce "attend_course_id:42" and "timeout_minutes:30" on
				// separate lines.
				message.AppendLine(string.Format("attend_course_id:{0}", courseId));
				message.AppendLine(string.Format("timeout_minutes:{0}", timeoutMinutes));

				// The text is encoded as UTF-8 and labelled with the UTF-8 text/plain media type,
				// so the declared charset matches the bytes.
				request.Content = new HttpStringContent(message.ToString(), Windows.Storage.Streams.UnicodeEncoding.Utf8, KnownHttpMediaTypes.TextPlainUtf8);

				using( var response = await sender_.SendAsync(request).AsTask(cancellationToken) )
					response.EnsureSuccessStatusCode();
			}
		}

		/// <summary>
		/// Posts to the same status endpoint as AttendCourseAsync but with only the timeout line,
		/// so the body carries no course id.
		/// </summary>
		public async Task AttendSelfStudyCourseAsync(ISignedInUserCore user, int timeoutMinutes, CancellationToken cancellationToken)
		{
			using( var request = new HttpRequestMessage(HttpMethod.Post, new Uri("/users/status.txt", UriKind.Relative)) ) {
				var token = await LoadValidSignInTokenAsync(user, cancellationToken);

				AddHeaders(request, token);

				var message = new StringBuilder();

				message.AppendLine(string.Format("timeout_minutes:{0}", timeoutMinutes));

				request.Content = new HttpStringContent(message.ToString(), Windows.Storage.Streams.UnicodeEncoding.Utf8, KnownHttpMediaTypes.TextPlainUtf8);

				using( var response = await sender_.SendAsync(request).AsTask(cancellationToken) )
					response.EnsureSuccessStatusCode();
			}
		}

		/// <summary>
		/// Returns the parsed status list for students of a course, or null on a non-success
		/// status; transport errors and cancellation still throw.
		/// </summary>
		public async Task<List<RemoteUserStatusInfo>> ListStudentStatusAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
		{
			using( var request = new HttpRequestMessage(HttpMethod.Get, new Uri(string.Format("/students/{0}/status.txt", courseId), UriKind.Relative)) ) {
				var token = await LoadValidSignInTokenAsync(user, cancellationToken);

				AddHeaders(request, token);

				using( var response = await sender_.SendAsync(request).AsTask(cancellationToken) )
					return response.IsSuccessStatusCode ? await PerseUserStatusAsync(response, cancellationToken) : null;
			}
		}

		/// <summary>
		/// Same as ListStudentStatusAsync but under /teachers/, parsed by the same
		/// PerseUserStatusAsync.
		/// </summary>
		public async Task<List<RemoteUserStatusInfo>> ListTeacherStatusAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
		{
			using( var request = new HttpRequestMessage(HttpMethod.Get, new Uri(string.Format("/teachers/{0}/status.txt", courseId), UriKind.Relative)) ) {
				var token = await LoadValidSignInTokenAsync(user, cancellationToken);

				AddHeaders(request, token);

				using( var response = await sender_.SendAsync(request).AsTask(cancellationToken) )
					return response.IsSuccessStatusCode ? await PerseUserStatusAsync(response, cancellationToken) : null;
			}
		}

		/// <summary>
		/// Posts the lock field with value "1" to /students/{courseId}/setting/lock.txt;
		/// UnlockScreenAsync posts "0" to the same path.
		/// </summary>
		public async Task LockScreenAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
		{
			using( var request = new HttpRequestMessage(HttpMethod.Post, new Uri(string.Format("/students/{0}/setting/lock.txt", courseId), UriKind.Relative)) ) {
				var token = await LoadValidSignInTokenAsync(user, cancellationToken);

				AddHeaders(request, token);

				// The body is assembled in memory by MultipartFormDataRequestHelper writing
				// through this DataWriter.
				using( var stream = new InMemoryRandomAccessStream() )
				using( var writer = new DataWriter(stream) ) {
					await MultipartFormDataRequestHelper.WriteStringAsync(writer, MultipartFormDataRequestHelper.LockCommandFieldKey, "1");

					// StoreAsync commits the writer's buffered bytes into the stream; without it
					// the stream would stay empty. FlushAsync then flushes the stream itself.
					await writer.StoreAsync().AsTask(cancellationToken);
					await writer.FlushAsync().AsTask(cancellationToken);

					stream.Size = stream.Position; // Windows.Web.Http.Headers.HttpMediaTypeHeaderValue.TryParse で怒られるため、切り詰める。

					// The stream belongs to the enclosing usings, so it stays open until the
					// response below has been received and is only then disposed.
					request.Content = new HttpStreamContent(stream);

					using( var response = await sender_.SendAsync(request).AsTask(cancellationToken) ) {
						response.EnsureSuccessStatusCode();
					}
				}
			}
		}

		/// <summary>
		/// Same request as LockScreenAsync with "0" as the field value.
		/// </summary>
		public async Task UnlockScreenAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
		{
			using( var request = new HttpRequestMessage(HttpMethod.Post, new Uri(string.Format("/students/{0}/setting/lock.txt", courseId), UriKind.Relative)) ) {
				var token = await LoadValidSignInTokenAsync(user, cancellationToken);

				AddHeaders(request, token);

				using( var stream = new InMemoryRandomAccessStream() )
				using( var writer = new DataWriter(stream) ) {
					await MultipartFormDataRequestHelper.WriteStringAsync(writer, MultipartFormDataRequestHelper.LockCommandFieldKey, "0");

					await writer.StoreAsync().AsTask(cancellationToken);
					await writer.FlushAsync().AsTask(cancellationToken);

					stream.Size = stream.Position; // Windows.Web.Http.Headers.HttpMediaTypeHeaderValue.TryParse で怒られるため、切り詰める。

					request.Content = new HttpStreamContent(stream);

					using( var response = await sender_.SendAsync(request).AsTask(cancellationToken) ) {
						response.EnsureSuccessStatusCode();
					}
				}
			}
		}

		/// <summary>
		/// Posts the tunnel field as "1" when isEnabled is true and "0" otherwise to the teacher
		/// setting enable_tunnel.txt of the course.
		/// </summary>
		public async Task SetEnableTunnelAsync(ISignedInUserCore user, long courseId, bool isEnabled, CancellationToken cancellationToken)
		{
			using( var request = new HttpRequestMessage(HttpMethod.Post, new Uri(string.Format("/teachers/{0}/setting/enable_tunnel.txt", courseId), UriKind.Relative)) ) {
				var token = await LoadValidSignInTokenAsync(user, cancellationToken);

				AddHeaders(request, token);

				using( var stream = new InMemoryRandomAccessStream() )
				using( var writer = new DataWriter(stream) ) {
					await MultipartFormDataRequestHelper.WriteStringAsync(writer, MultipartFormDataRequestHelper.EnableTunnelCommandFieldKey, isEnabled ? "1" : "0");

					await writer.StoreAsync().AsTask(cancellationToken);
					await writer.FlushAsync().AsTask(cancellationToken);

					stream.Size = stream.Position; // Windows.Web.Http.Headers.HttpMediaTypeHeaderValue.TryParse で怒られるため、切り詰める。

					request.Content = new HttpStreamContent(stream);

					using( var response = await sender_.SendAsync(request).AsTask(cancellationToken) ) {
						response.EnsureSuccessStatusCode();
					}
				}
			}
		}

		public async Task MoveMaterialBoxFoldersAsync(ISignedInUserCore user, IEnumerable<long> documentGroupIds, string toDocumentGroupToken, CancellationToken cancellationToken)
		{
			using( var request = new HttpRequestMessage(HttpMethod.Post, new Uri(string.Format("/document_groups/{0}/move.txt", toDocumentGroupToken), UriKind.Relative)) ) {
				var token = await LoadValidSignInTokenAsync(user, cancellationToken);

				AddHeaders(request, token);

				using( var stream = new InMemoryRandomAccessStream() )
				using( var writer = new DataWriter(stream) ) {
					// One field is written per id under the same key, so ids {3, 8} give two
					// fields in that order; an empty sequence still posts an empty body.
					foreach( var documentGroupId in documentGroupIds ) {
						await MultipartFormDataRequestHelper.WriteInt64Async(writer, MultipartFormDataRequestHelper.DocumentGroupMovingSourceFieldKey, documentGroupId);
					}

					await writer.StoreAsync().AsTask(cancellationToken);
					await writer.FlushAsync().AsTask(cancellationToken);

					stream.Size = stream.Position; // Windows.Web.Http.Headers.HttpMediaTypeHeaderValue.TryParse で怒られるため、切り詰める。

					request.Content = new HttpStreamContent(stream);

					using( var response = await sender_.SendAsync(request).AsTask(cancellationToken) ) {
						response.EnsureSuccessStatusCode();
					}
				}
			}
		}

		/// <summary>
		/// Same body as the move call, but posted to duplicate.txt with the copying-source key.
		/// </summary>
		public async Task CopyMaterialBoxFoldersAsync(ISignedInUserCore user, IEnumerable<long> documentGroupIds, string toDocumentGroupToken, CancellationToken cancellationToken)
		{
			using( var request = new HttpRequestMessage(HttpMethod.Post, new Uri(string.Format("/document_groups/{0}/duplicate.txt", toDocumentGroupToken), UriKind.Relative)) ) {
				var token = await LoadValidSignInTokenAsync(user, cancellationToken);

				AddHeaders(request, token);

				using( var stream = new InMemoryRandomAccessStream() )
				using( var writer = new DataWriter(stream) ) {
					foreach( var documentGroupId in documentGroupIds ) {
						await MultipartFormDataRequestHelper.WriteInt64Async(writer, MultipartFormDataRequestHelper.DocumentGroupCopyingSourceFieldKey, documentGroupId);
					}

					await writer.StoreAsync().AsTask(cancellationToken);
					await writer.FlushAsync().AsTask(cancellationToken);

					stream.Size = stream.Position; // Windows.Web.Http.Headers.HttpMediaTypeHeaderValue.TryParse で怒られるため、切り詰める。

					request.Content = new HttpStreamContent(stream);

					using( var response = await sender_.SendAsync(request).AsTask(cancellationToken) ) {
						response.EnsureSuccessStatusCode();
					}
				}
			}
		}

		/// <summary>
		/// No target token is needed; only the ids under the deleting-source key go to
		/// /document_groups/delete.txt.
		/// </summary>
		public async Task DeleteMaterialBoxFoldersAsync(ISignedInUserCore user, IEnumerable<long> documentGroupIds, CancellationToken cancellationToken)
		{
			using( var request = new HttpRequestMessage(HttpMethod.Post, new Uri("/document_groups/delete.txt", UriKind.Relative)) ) {
				var token = await LoadValidSignInTokenAsync(user, cancellationToken);

				AddHeaders(request, token);

				using( var stream = new InMemoryRandomAccessStream() )
				using( var writer = new DataWriter(stream) ) {
					foreach( var documentGroupId in documentGroupIds ) {
						await MultipartFormDataRequestHelper.WriteInt64Async(writer, MultipartFormDataRequestHelper.DocumentGroupDeletingSourceFieldKey, documentGroupId);
					}

					await writer.StoreAsync().AsTask(cancellationToken);
					await writer.FlushAsync().AsTask(cancellationToken);

					stream.Size = stream.Position; // Windows.Web.Http.Headers.HttpMediaTypeHeaderValue.TryParse で怒られるため、切り詰める。

					request.Content = new HttpStreamContent(stream);

					using( var response = await sender_.SendAsync(request).AsTask(cancellationToken) ) {
						response.EnsureSuccessStatusCode();
					}
				}
			}
		}

		/// <summary>
		/// Deletes files by document id with the same one-field-per-id body as the folder calls,
		/// posted to /documents/delete.txt.
		/// </summary>
		public async Task DeleteMaterialBoxFilesAsync(ISignedInUserCore user, IEnumerable<long> documentIds, CancellationToken cancellationToken)
		{
			using( var request = new HttpRequestMessage(HttpMethod.Post, new Uri("/documents/delete.txt", UriKind.Relative)) ) {
				var token = await LoadValidSignInTokenAsync(user, cancellationToken);

				AddHeaders(request, token);

				using( var stream = new InMemoryRandomAccessStream() )
				using( var writer = new DataWriter(stream) ) {
					foreach( var documentId in documentIds ) {
						await MultipartFormDataRequestHelper.WriteInt64Async(writer, MultipartFormDataRequestHelper.DocumentDeletingSourceFieldKey, documentId);
					}

					await writer.StoreAsync().AsTask(cancellationToken);
					await writer.FlushAsync().AsTask(cancellationToken);

					stream.Size = stream.Position; // Windows.Web.Http.Headers.HttpMediaTypeHeaderValue.TryParse で怒られるため、切り詰める。

					request.Content = new HttpStreamContent(stream);

					using( var response = await sender_.SendAsync(request).AsTask(cancellationToken) ) {
						response.EnsureSuccessStatusCode();
					}
				}
			}
		}

		/// <summary>
		/// Loads the token before any request exists, then returns the parsed headers, or null on a
		/// non-success status.
		/// </summary>
		public async Task<List<RemoteNoteHeader>> ListNoteHeadersAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
		{
			var token = await LoadValidSignInTokenAsync(user, cancellationToken);

			// UncheckListNoteHeadersAsync hands back the response without a status check; this
			// using owns and disposes it.
			using( var response = await UncheckListNoteHeadersAsync(token, courseId, cancellationToken) )
				return response.IsSuccessStatusCode ? await PerseNoteHeadersAsync(response, cancellationToken) : null;
		}

        /// <summary>
        /// Uploads a note as one multipart request: file parts for images, llns, llts, wrms and
        /// optional audio, then a JSON metadata part named NoteInfo. On 200 or 201 the reply text
        /// is kept, on 204 it stays empty, and any other status throws WebException.
        /// </summary>
        public async Task<NoteUploadResult> UploadNoteAsync(ISignedInUserCore user, INoteUploadPackage noteUploadPackage, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            // Both checks run before any file is opened or any token requested.
            if (user == null) { throw new ArgumentNullException("user"); }
            if (noteUploadPackage == null) { throw new ArgumentNullException("noteUploadPackage"); }

            // アップロード用データを取得
            var metaHelper = new RemoteMetaHelper(noteUploadPackage.GetNoteUploadPackageDescriptionFile());
            // These three files may be null; each non-null one contributes only its Name to the
            // metadata, and a null one gives an empty string.
            var notePackage = noteUploadPackage.GetNotePackageStorageFile();
            var thumbnailPackage = noteUploadPackage.GetThumbnailPackageStorageFile();
            var silverlightNoteIndexPackage = noteUploadPackage.GetSilverlightNoteIndexPackageStorageFile();

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await SignInHelpers.RequireTokenAsync(user.Yid, user.AccessKey, cancellationToken);

            // Dictionaryの構築
            // claimable, emailNotify, ekit1Id, id, llnpattern は行わない。
            var metaDictionary = new Dictionary<string, object>()
            {
                { "title", metaHelper.GetValue("title") },
                { "description", metaHelper.GetValue("description") },
                { "memory", metaHelper.GetValue("memory") },
                { "minute", metaHelper.GetValue("minute", 0) },
                { "shareable", metaHelper.GetValueBoolean("shareable") },
                { "pdlAttribute", metaHelper.GetValue("pdlAttribute") },
                { "settingPublic", metaHelper.GetValueBoolean("settingPublic") },
                { "attribute", metaHelper.GetValue("attribute") },
                { "latitude", metaHelper.GetValue("latitude", (double)0.0) },
                { "longitude", metaHelper.GetValue("longitude", (double)0.0) },
                { "note", metaHelper.GetValue("note") },
                { "ink2Version", metaHelper.GetValue("ink2Version") },
                { "created", metaHelper.GetValue("created", DateTime.Now) },
                { "modified", DateTime.Now },
                { "public", metaHelper.GetValueBoolean("public") },
                { "publishDate", metaHelper.GetValueDate("publishDate") },
                { "llnFilePath", notePackage != null ? notePackage.Name : "" },
                { "silverlightNoteIndexPackagePath", silverlightNoteIndexPackage != null ? silverlightNoteIndexPackage.Name : "" },
                { "imageFilePath", thumbnailPackage != null ? thumbnailPackage.Name : "" }                    
            };

            // ノート本体の取得
            var noteHeaderResponseJson = string.Empty;

            // マルチパートデータの準備
            var contentParts = new HttpMultipartFormDataContent();

            // DataContractJsonSerializerに渡すオブジェクトは
            // メタ情報と添付ファイルのリストの構築
            // 添付ファイルの種類は images、 llns、 llts、 silverlightNoteIndexPackageData、wrms の５種類
            // jsonは送信後、 破棄していいよ
            using (var content = new MemoryStream())
            {
                // 必要なサイズ以下のサイズの時にのみ 添付する
                const int contentAvailableSize = 1024*1024*200;

                // images は 画像ファイル、例えば .jpgや.pngの類がここにくる。
                var settings = new DataContractJsonSerializerSettings
                {
                    UseSimpleDictionaryFormat = true
                };

                // 画像ファイル
                var imageFiles = new List<object>();

                {
                    // アップロードサイズの総計を計算する
                    var length = metaHelper.GetImageLength();

                    // The limit of 1024 × 1024 × 200 = 209,715,200 bytes is compared with each
                    // category's own total, so images, llns, llts and wrms may each reach it
                    // separately. When the image total exceeds it, no image is attached and the
                    // "images" key is left out.
                    if (contentAvailableSize >= length)
                    {
                        // Each entry pairs a metadata key with a file name: the key goes into the
                        // "images" list and the file is fetched by its name.
                        foreach (var entry in metaHelper.EnumerateImageFiles())
                        {
                            // A failure on one file is logged and the loop moves on, so a missing
                            // image drops only that image.
                            try
                            {
                                // GetFileAsyncはマルチパートに含める予定のファイルだけ取得可能
                                var image = await noteUploadPackage.GetFileAsync(entry.Value) as StorageFile;

                                // 画像リストに追加
                                imageFiles.Add(entry.Key);

                                // マルチパートフォームデータの作成
                                var data = new HttpStreamContent(await image.OpenReadAsync());
                                // Each part carries the whole file's MD5 in the Content-MD5
                                // header.
                                data.Headers.ContentMD5 = await image.CalculateMd5Async();
                                // Every image uses the same field name "images[]", with the file's
                                // own name as the part's file name.
                                contentParts.Add(data, "images[]", image.Name);
                            }
                            catch (Exception ex)
                            {
                                // 取得に失敗
                                Logger.GetLogger().ExceptError("Can't process images. ", ex);
                            }
                        }
                    }
                }

                // llns 履歴ファイル
                var llnFiles = new List<object>();

                {
                    // 複数文字列への対応
                    var patterns = new[] { "taking", "teachingform" };
                    {
                        // One total covers both history files together.
                        var length = metaHelper.GetLastIdFileLength();

                        if (contentAvailableSize >= length)
                        {
                            // Example: with the metadata value "taking" equal to "t1", the file
                            // "t1.llns" is fetched; the list records the pattern "taking", not the
                            // file name.
                            foreach (var pattern in patterns)
                            {
                                try
                                {
                                    // GetFileAsyncはマルチパートに含める予定のファイルだけ取得可能
                                    var llns = await noteUploadPackage.GetFileAsync(string.Format("{0}.llns", metaHelper.GetValue(pattern))) as StorageFile;
                                    llnFiles.Add(pattern);
                                    {
                                        var data = new HttpStreamContent(await llns.OpenReadAsync());
                                        data.Headers.ContentMD5 = await llns.CalculateMd5Async();
                                        contentParts.Add(data, "llns[]", llns.Name);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // 取得に失敗
                                    Logger.GetLogger().ExceptError(string.Format("Can't process llns : pattern = {0}. ", pattern), ex);
                                }
                            }
                        }
                    }
                }

                // llts タイムスケールファイル
                var lltFiles = new List<object>();

                {
                    // アップロードサイズの計算
                    var length = metaHelper.GetLlntLength();

                    // Only one timescale file is looked for, always taking.llnt, and that name is
                    // what goes into the "llts" list.
                    if (contentAvailableSize >= length)
                    {
                        const string pattern = "taking.llnt";

                        try
                        {
                            // GetFileAsyncはマルチパートに含める予定のファイルだけ取得可能
                            var llts = await noteUploadPackage.GetFileAsync(pattern) as StorageFile;
                            lltFiles.Add(pattern);
                            {
                                var data = new HttpStreamContent(await llts.OpenReadAsync());
                                data.Headers.ContentMD5 = await llts.CalculateMd5Async();
                                contentParts.Add(data, "llts[]", llts.Name);
                            }
                        }
                        catch (Exception ex)
                        {
                            // 取得に失敗
                            Logger.GetLogger().ExceptError(string.Format("Can't process llts. pattern = {0}", pattern), ex);
                        }
                    }
                }

                // wrms カスタム罫線
                var wrmFiles = new List<object>();

                {
                    // アップロードサイズ計算
                    var length = metaHelper.GetWrmLength();


                    // Same pattern as the images: a try per file, keys into wrmFiles, parts under
                    // "wrms[]".
                    if (contentAvailableSize >= length)
                    {
                        foreach (var entry in metaHelper.EnumerateWrmFiles())
                        {
                            try
                            {
                                // GetFileAsyncはマルチパートに含める予定のファイルだけ取得可能
                                var wrm = await noteUploadPackage.GetFileAsync(entry.Value) as StorageFile;

                                // 挿入
                                wrmFiles.Add(entry.Key);

                                // マルチパートに挿入
                                var data = new HttpStreamContent(await wrm.OpenReadAsync());
                                data.Headers.ContentMD5 = await wrm.CalculateMd5Async();
                                contentParts.Add(data, "wrms[]", wrm.Name);
                            }
                            catch (Exception ex)
                            {
                                // 取得に失敗
                                Logger.GetLogger().ExceptError("Can't process wrms. ", ex);
                            }
                        }
                    }
                }

                // liveAudioFiles 音声ファイル

                // アップロードサイズの計算
                // 108MB を超えた場合は音声添付しない
                const int maxLive = 108 * 1024 * 1024;
                // These limits go to IsLiveUploadAvailable together with the 200 MiB total; 108 ×
                // 1024 × 1024 is 113,246,208 bytes.
                const int maxLiveCount = 2;

                // When this is false no audio part is sent and no audio key is added to the
                // metadata.
                var liveUploadAvailable = metaHelper.IsLiveUploadAvailable(contentAvailableSize, maxLive, maxLiveCount);
                if (liveUploadAvailable)
                {
                    // 音声添付可能ならやる

                    // GetFileAsyncはマルチパートに含める予定のファイルだけ取得可能
                    var li1 = await noteUploadPackage.GetFileAsync("li1.pcm") as StorageFile;
                    var li2 = await noteUploadPackage.GetFileAsync("li2.pcm") as StorageFile;

                    {
                        // マルチパートに挿入
                        var data = new HttpStreamContent(await li1.OpenReadAsync());
                        data.Headers.ContentMD5 = await li1.CalculateMd5Async();
                        // The audio parts use the fixed field names li1 and li2 rather than an
                        // array field.
                        contentParts.Add(data, "li1", li1.Name);
                    }

                    {
                        // マルチパートに挿入
                        var data = new HttpStreamContent(await li2.OpenReadAsync());
                        data.Headers.ContentMD5 = await li2.CalculateMd5Async();
                        contentParts.Add(data, "li2", li2.Name);
                    }

                    {
                        // サイズを取りたいだけなので、 Closeした後後、引き直している
                        var itokerList = new StorageFile[] { li1, li2 };
                        // Both sizes are read concurrently; Task.WhenAll keeps the order of the
                        // input array, so index 0 is li1 and index 1 is li2.
                        var fileInfoList = await Task.WhenAll(itokerList.Select(async file =>
                        {
                            var properties = await file.GetBasicPropertiesAsync();
                            return new
                            {
                                file,
                                size = properties.Size
                            };
                        }));

                        // 録音音声添付済みの場合
                        // 録音音声用のフラグが立っているかどうかのチェックと、ファイルサイズのチェックを行います
                        if (fileInfoList.All(fileInfo => fileInfo.size == 0))
                        {
                            // clear
                            await fileInfoList[0].file.DeleteAsync();
                            // Both files are deleted only when every size is zero; one non-empty
                            // file keeps both.
                            await fileInfoList[1].file.DeleteAsync();
                        }
                    }
                }

                // metaDictionaryの追加
                if (imageFiles.Any())
                {
                    // Lists are added only when non-empty, so a note without images sends no
                    // "images" key at all rather than an empty array.
                    metaDictionary["images"] = imageFiles;
                }

                if (llnFiles.Any())
                {
                    metaDictionary["llns"] = llnFiles;
                }

                if (lltFiles.Any())
                {
                    metaDictionary["llts"] = lltFiles;
                }

                if (wrmFiles.Any())
                {
                    metaDictionary["wrms"] = wrmFiles;
                }

                // 固定値の追加
                metaDictionary["noteType"] = "material";
                // These overwrite the latitude and longitude read from the description file, so
                // the server receives 0 for both, as an integer rather than a double.
                metaDictionary["latitude"] = 0;
                metaDictionary["longitude"] = 0;
                metaDictionary["address"] = "";
                metaDictionary["viewCount"] = 0;
                metaDictionary["uKitTitle"] = "";
                metaDictionary["uKitCreator"] = "";
                metaDictionary["uKitVersion"] = "";
                metaDictionary["uKitCreated"] = "";
                metaDictionary["pdfpageTuple"] = "";

                // JSONに変換する
                var serializer = new DataContractJsonSerializer(typeof(Dictionary<string, object>), settings);

                // With UseSimpleDictionaryFormat the dictionary is written as a plain JSON object
                // such as {"title":"…"} instead of an array of Key/Value pairs.
                serializer.WriteObject(content, metaDictionary);
                // Rewinds so the stream part reads the JSON from its first byte.
                content.Position = 0;

                // Dataパートを追加する
                var sc = new HttpStreamContent(content.AsInputStream());

                // application/jsonだが一応いれておく
                sc.Headers.ContentType = new HttpMediaTypeHeaderValue("application/json");
                // form-data with the name NoteInfo and no file name, so this part goes out as a
                // field rather than as a file.
                sc.Headers.ContentDisposition = new HttpContentDispositionHeaderValue("form-data")
                {
                    Name = "NoteInfo"
                };

                // The metadata part is added after every file part.
                contentParts.Add(sc);

                // Execute
                var response = await UploadNoteToServerAsync(token, contentParts, cancellationToken, progress);

                // 返却を待たないように
                server.ResponseOnTaskCompleted(response);

                // The try covers only the status handling; the finally disposes the response on
                // every path, including the throws.
                try
                {
                    // 公開されたノートの取得結果が返ってくる

                    if (response == null)
                    {
                        // A null response means UploadNoteToServerAsync produced nothing; the call
                        // fails with WebException.
                        throw new WebException();
                    }

                    switch (response.StatusCode)
                    {
                        // A 204 leaves noteHeaderResponseJson as string.Empty, and that empty text
                        // is what the result carries.
                        case HttpStatusCode.NoContent:
                            // ほとんど、こないぞ、この応答
                            break;

                        // 200 and 201 both read the reply body as the note header JSON.
                        case HttpStatusCode.Ok:
                        case HttpStatusCode.Created:
                            // 文字列取得
                            noteHeaderResponseJson = await response.Content.ReadAsStringAsync();
                            break;

                        default:
                            // Any other status throws before RemoveCacheAsync, so the package
                            // cache is kept.
                            throw new WebException();
                    }
                }
                finally
                {
                    if (response != null)
                    {
                        response.Dispose();
                    }
                }
            }

            // closed
            await noteUploadPackage.RemoveCacheAsync();

            // Reached only after a successful status, so the package cache has already been
            // removed; the result carries the package, both storage files and the reply JSON.
            return new NoteUploadResult(noteUploadPackage, notePackage, thumbnailPackage, noteHeaderResponseJson);
        }

        #endregion

        #region Assets


        /// <summary>
        /// 部材の共有用のアップロードを行います。
        /// </summary>
        /// <param name="user">ログインしたYID。</param>
        /// <param name="assetUploadPackage">部材のアップロードデータ。</param>
        /// <param name="cancellationToken">キャンセレーショントークン。</param>
        /// <param name="progress">パーセンテージを返すレスポンス。</param>
        /// <returns>結果の文字列。</returns>
        public async Task<Guid> UploadAssetPackageAsync(ISignedInUserCore user, IAssetUploadPackage assetUploadPackage, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            // Both checks run before the description file is opened or a token requested.
            if (user == null) { throw new ArgumentNullException("user"); }
            if (assetUploadPackage == null) { throw new ArgumentNullException("assetUploadPackage"); }

            // アップロード用データを取得
            var metaHelper = new AssetMetaHelper(assetUploadPackage.GetUploadPackageDescriptionFile());

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await SignInHelpers.RequireTokenAsync(user.Yid, user.AccessKey, cancellationToken);

            // Dictionaryの構築 values中のnull対策 (' ⌃⌃)
            var metaDictionary = new Dictionary<string, object>()
            {
                { "settingPublic", metaHelper.GetValueBoolean("settingPublic", true) },
                { "charCode", metaHelper.GetValueInt32("charCode", 11) },
                { "fontSize", metaHelper.GetValueInt32("fontSize", 29) },
                { "memory", metaHelper.GetValueInt32("memory", 1) },
                { "viewCount", metaHelper.GetValueInt32("viewCount", 0) },
                { "fontColor", metaHelper.GetValueInt32("fontColor", 221384) },
                { "name", metaHelper.GetValueString("name", "") },
                { "title", metaHelper.GetValueString("title", "") },
                { "comment", metaHelper.GetValueString("comment", "") },
                { "uKitCreated", metaHelper.GetValueString("uKitCreated", "") },
                { "uKitCreator", metaHelper.GetValueString("uKitCreator", "") },
                { "uKitTitle", metaHelper.GetValueString("uKitTitle", "") },
                { "uKitVersion", metaHelper.GetValueString("uKitVersion", "") },
                { "note", metaHelper.GetValueString("note", "") },
                { "contentId", metaHelper.GetValue("contentId") ?? 0L },
                { "bgColor", metaHelper.GetValueString("bgColor", "") },
                { "charType", metaHelper.GetValueString("charType", "is") }
            };

            // escapes
            {
                // aliasが存在する場合はそれを採用する。
                var alias = metaHelper.GetValueString("alias", null);
                // An alias made only of whitespace counts as absent, so the key is then left out
                // of the metadata.
                if (!string.IsNullOrWhiteSpace(alias))
                {
                    metaDictionary["alias"] = alias;
                }
            }

            // 新規アセットときは claimable は true で
            // 既存のを再利用する際は false にしましょう
            if (assetUploadPackage.CanClaim)
            {
                // When CanClaim is false the key is left out rather than set to false.
                metaDictionary["claimable"] = true;
            }

            // もし公開日時があるならば
            metaDictionary["publishDate"] = metaHelper.GetValueDate("publishDate");

            // thumb: Jsonの文字列配列を表現します
            metaDictionary["thumb"] = new[] { "thumbnail.png" };

            // マルチパートの作成
            var contentParts = new HttpMultipartFormDataContent();

            // thumbnail+.png をマルチパートに添付するか
            // img_1.png, img_2.png の連番ファイルを添付するか
            foreach (var name in new [] { "thumbnail.png", "img_1.png", "img_2.png"})
            {
                // メタデータファイルの登録
                try
                {
                    // The three names are tried in turn; one that cannot be fetched is logged in
                    // the catch and the loop continues, so img_1.png and img_2.png are optional.
                    var file = await assetUploadPackage.GetFileAsync(name) as StorageFile;

                    // HttpMultipartFormDataContentにFileストリームを挿入する
                    {
                        var data = new HttpStreamContent(await file.OpenReadAsync());
                        data.Headers.ContentMD5 = await file.CalculateMd5Async();
                        // All three files go under the same field name "asset", told apart only by
                        // their file names.
                        contentParts.Add(data, "asset", file.Name);
                    }
  
                    // The size is read after the part has been added, so a zero-length file is
                    // still sent and only produces a log entry.
                    var properties = await file.GetBasicPropertiesAsync();

                    // ファイルサイズが0の場合は破損しているとみなす。
                    if (properties.Size == 0)
                    {
                        Logger.GetLogger().ExceptError("Caution ! assigned empty asset file. " + file.Path);
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    // エラッチョ
                    Logger.GetLogger().ExceptError("Can't process thumbnail. ", ex);
                }
            }

            // DataContractJsonSerializerに渡すオブジェクトはこうする。
            using (var content = new MemoryStream())
            {
                // JSONに変換
                var serializer = new DataContractJsonSerializer(typeof(Dictionary<string, object>), new DataContractJsonSerializerSettings() { UseSimpleDictionaryFormat = true });
                // Same simple-dictionary JSON format as the note upload.
                serializer.WriteObject(content, metaDictionary);
                content.Position = 0;
                // Dataパートを追加する
                var sc = new HttpStreamContent(content.AsInputStream());
                // application/jsonだが一応いれておく
                sc.Headers.ContentType = new HttpMediaTypeHeaderValue("application/json");
                // The metadata part is named assetInfo and has no file name.
                sc.Headers.ContentDisposition = new HttpContentDispositionHeaderValue("form-data")
                {
                    Name = "assetInfo"
                };
                // Added last, after the file parts.
                contentParts.Add(sc);

                // 実行
                var response = await this.UploadAssetDataToServerAsync(token, contentParts, cancellationToken, progress);

                // 返却を待たないように
                server.ResponseOnTaskCompleted(response);

                // 公開されたノートの取得結果が返ってくる
                if (response == null)
                {
                    throw new WebException();
                }

                // Only 200 counts as success here; 201 and 204 also throw, unlike the note upload.
                if (response.StatusCode != HttpStatusCode.Ok)
                {
                    throw new WebException();
                }

                // 文字列の取得
                var json = await response.Content.ReadAsStringAsync();

                // JsonObject.Parse throws on text that is not a JSON object, and Guid.Parse on the
                // next line throws FormatException when assetId is not a GUID string.
                var jsonObject = JsonObject.Parse(json);

                // 個別データの取得
                return Guid.Parse(jsonObject["assetId"].GetString());
            }
        }

        /// <summary>
        /// Downloads an asset into storageFile and maps the status: 200 returns its response
        /// information, 403 throws UnauthorizedAccessException, 404 throws FileNotFoundException,
        /// anything else WebException.
        /// </summary>
        public async Task<IResponseInformation> DownloadAssetAsync(ISignedInUserCore user, Guid assetId, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await SignInHelpers.RequireTokenAsync(user.Yid, user.AccessKey, cancellationToken);

            // 接続可３
            await this.TryConnectToService();

            // The Unchecked helper returns the response without judging its status; the checks
            // below do that.
            var response = await this.UncheckDownloadAssetAsync(token, assetId, storageFile, cancellationToken, progress);

            // Called before the null test, so it receives null too when no response came back.
            server.ResponseOnTaskCompleted(response);

            if (response == null)
            {
                throw new WebException();
            }

            // Disposing here covers every branch, including the throws inside the switch.
            using (response)
            {
                switch (response.StatusCode)
                {
                    case HttpStatusCode.Ok:
                        return ResponseInformation.CreateResponseInformation(response);

                    case HttpStatusCode.Forbidden:
                        throw new UnauthorizedAccessException();

                    case HttpStatusCode.NotFound:
                        throw new FileNotFoundException();

                    default:
                        throw new WebException();
                }
            }
        }

        /// <summary>
        /// Same flow and status mapping as DownloadAssetAsync for one thumbnail at thumbnailSize
        /// and index, but without the TryConnectToService step.
        /// </summary>
        public async Task<IResponseInformation> DownloadAssetThumbnailAsync(ISignedInUserCore user, Guid assetId, ThumbnailSize thumbnailSize, uint index, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await SignInHelpers.RequireTokenAsync(user.Yid, user.AccessKey, cancellationToken);

            var response = await this.UncheckDownloadAssetThumbnailAsync(token, assetId, thumbnailSize, index, storageFile, cancellationToken, progress);

            server.ResponseOnTaskCompleted(response);

            if (response == null)
            {
                throw new WebException();
            }

            using (response)
            {
                switch (response.StatusCode)
                {
                    case HttpStatusCode.Ok:
                        return ResponseInformation.CreateResponseInformation(response);

                    case HttpStatusCode.Forbidden:
                        throw new UnauthorizedAccessException();

                    case HttpStatusCode.NotFound:
                        throw new FileNotFoundException();

                    default:
                        throw new WebException();
                }
            }
        }

        #endregion

        #region Document

        /// <summary>
        /// ドキュメントファイルをダウンロードする。
        /// </summary>
        /// <param name="user">ログインしたYID。</param>
        /// <param name="documentId">ドキュメントID。</param>
        /// <param name="storageFile">文書ファイルの保存先ファイルオブジェクト。</param>
        /// <param name="cancellationToken">キャンセレートトークン。</param>
        /// <param name="progress">パーセンテージを受け取るProgress。</param>
        /// <returns>成否を判定する文字列。</returns>
        public async Task<IResponseInformation> DownloadDocumentAsync(ISignedInUserCore user, long documentId, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            // Same status mapping as the asset download: only 200 gives a result, every other
            // status throws.
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await SignInHelpers.RequireTokenAsync(user.Yid, user.AccessKey, cancellationToken);

            // 接続可３
            await this.TryConnectToService();

            // Target file and progress are passed down; this method only decides what the status
            // means.
            var response = await this.UncheckDownloadDocumentAsync(token, documentId, storageFile, cancellationToken, progress);

            server.ResponseOnTaskCompleted(response);

            if (response == null)
            {
                throw new WebException();
            }

            using (response)
            {
                switch (response.StatusCode)
                {
                    case HttpStatusCode.Ok:
                        return ResponseInformation.CreateResponseInformation(response);

                    case HttpStatusCode.Forbidden:
                        throw new UnauthorizedAccessException();

                    case HttpStatusCode.NotFound:
                        throw new FileNotFoundException();

                    default:
                        throw new WebException();
                }
            }
        }

        /// <summary>
        /// Asks for a page thumbnail's generation with a HEAD request, so no image bytes are
        /// transferred; 200 gives the parsed generation.
        /// </summary>
        public async Task<long> GetDocumentThumbnailGenerationAsync(ISignedInUserCore user, long documentId, ThumbnailSize thumbnailSize, uint index, CancellationToken cancellationToken)
        {
            // APIの呼び出しを行う
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await SignInHelpers.RequireTokenAsync(user.Yid, user.AccessKey, cancellationToken);

            // REST API
            var addr = ApiAddresses.Docs((ulong)documentId, thumbnailSize, index);

            // The address uses documentId cast to ulong, so a negative id such as -1 would appear
            // as 18446744073709551615.
            var response = await this.SendHeadRequestAsync(new Uri(addr), token, cancellationToken);

            // 返却を待たないように
            server.ResponseOnTaskCompleted(response);

            if (response == null)
            {
                throw new WebException();
            }

            switch (response.StatusCode)
            {
                case HttpStatusCode.Ok:
                    return RemoteClientService.ParseGeneration(response);

                case HttpStatusCode.NotFound:
                    throw new FileNotFoundException();

                case HttpStatusCode.Forbidden:
                    throw new UnauthorizedAccessException();

                default:
                    throw new WebException();
            }
        }

        /// <summary>
        /// Same flow as DownloadAssetThumbnailAsync, for a document page thumbnail.
        /// </summary>
        public async Task<IResponseInformation> DownloadDocumentThumbnailAsync(ISignedInUserCore user, long documentId, ThumbnailSize thumbnailSize, uint index, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await SignInHelpers.RequireTokenAsync(user.Yid, user.AccessKey, cancellationToken);

            var response = await this.UncheckDownloadDocumentThumbnailAsync(token, documentId, thumbnailSize, index, storageFile, cancellationToken, progress);

            server.ResponseOnTaskCompleted(response);

            if (response == null)
            {
                throw new WebException();
            }

            using (response)
            {
                switch (response.StatusCode)
                {
                    case HttpStatusCode.Ok:
                        return ResponseInformation.CreateResponseInformation(response);

                    case HttpStatusCode.NotFound:
                        throw new FileNotFoundException();

                    case HttpStatusCode.Forbidden:
                        throw new UnauthorizedAccessException();

                    default:
                        throw new WebException();
                }
            }
        }

        /// <summary>
        /// Replaces a page thumbnail by sending the file as a one-part multipart body with PUT;
        /// only 200 succeeds, and 404 has no case of its own, so it ends as WebException.
        /// </summary>
        public async Task UpdateDocumentThumbnailAsync(ISignedInUserCore user, long documentId, int page, long generation, IStorageFile thumbnailFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await SignInHelpers.RequireTokenAsync(user.Yid, user.AccessKey, cancellationToken);

            var file = thumbnailFile as StorageFile;

            // multi-part form が必要 よ
            var contentParts = new HttpMultipartFormDataContent();

            {
                var data = new HttpStreamContent(await file.OpenReadAsync());
                data.Headers.ContentMD5 = await file.CalculateMd5Async();

                // The part is named "thumbnail" and carries no file name.
                contentParts.Add(data, "thumbnail");

                // 送信
                var response = await this.UploadDocumentThumbnailAsync(token, documentId, contentParts, "PUT", page, cancellationToken, progress);
                // Called before the null check, so it receives null as well when nothing came
                // back.
                server.ResponseOnTaskCompleted(response);

                if (response == null)
                {
                    throw new WebException();
                }

                using (response)
                {
                    switch (response.StatusCode)
                    {
                        case HttpStatusCode.Ok:
                            break;

                        case HttpStatusCode.Forbidden:
                            throw new UnauthorizedAccessException();

                        default:
                            throw new WebException();
                    }
                }
            }
        }

        /// <summary>
        /// Ink2スナップショットを取得する。
        /// </summary>
        /// <param name="user">ログインしたYID。</param>
        /// <param name="documentId">ドキュメントID。</param>
        /// <param name="snapshotId">スナップショットID。</param>
        /// <param name="thumbnailSize">サムネイルサイズ。</param>
        /// <param name="index">インデックス</param>
        /// <param name="storageFile">保存先ファイルオブジェクト。</param>
        /// <param name="cancellationToken">キャンセレートトークン。</param>
        /// <param name="progress">パーセンテージを受け取るprogress。</param>
        /// <returns>成否を判定する文字列。</returns>
        public async Task<IResponseInformation> DownloadDocumentThumbnailSnapshotAsync(ISignedInUserCore user, long documentId, long snapshotId,
            ThumbnailSize thumbnailSize, uint index, IStorageFile storageFile, CancellationToken cancellationToken,
            IProgress<AmountOfDataTransferred> progress)
        {
            // Same flow and status mapping as the page thumbnail download, with snapshotId added
            // to the request.
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await SignInHelpers.RequireTokenAsync(user.Yid, user.AccessKey, cancellationToken);

            var response = await this.UncheckDownloadDocumentThumbnailSnapshotAsync(token, documentId, snapshotId, thumbnailSize, index, storageFile, cancellationToken, progress);

            server.ResponseOnTaskCompleted(response);

            if (response == null)
            {
                throw new WebException();
            }

            using (response)
            {
                switch (response.StatusCode)
                {
                    case HttpStatusCode.Ok:
                        return ResponseInformation.CreateResponseInformation(response);

                    case HttpStatusCode.NotFound:
                        throw new FileNotFoundException();

                    case HttpStatusCode.Forbidden:
                        throw new UnauthorizedAccessException();

                    default:
                        throw new WebException();
                }
            }
        }

        /// <summary>
        /// HEAD request for one attachment layer of a page; the address is built from documentId,
        /// "page_files", page and the layer string from CreateDocumentAttachmentLayerPartString.
        /// </summary>
        public async Task<long> GetDocumentAttachmentLayerGenerationAsync(ISignedInUserCore user, long documentId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken)
        {
            // APIの呼び出しを行う
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await SignInHelpers.RequireTokenAsync(user.Yid, user.AccessKey, cancellationToken);

            // メタデータ
            var layerPartString = CreateDocumentAttachmentLayerPartString(layerType);
            var addr = ApiAddresses.Docs(documentId, "page_files", page, layerPartString);

            var response = await this.SendHeadRequestAsync(new Uri(addr), token, cancellationToken);

            server.ResponseOnTaskCompleted(response);

            if (response == null)
            {
                throw new WebException();
            }

            switch (response.StatusCode)
            {
                case HttpStatusCode.Ok:
                    return RemoteClientService.ParseGeneration(response);

                case HttpStatusCode.NotFound:
                    throw new FileNotFoundException();

                case HttpStatusCode.Forbidden:
                    throw new UnauthorizedAccessException();

                default:
                    throw new WebException();
            }
        }

        /// <summary>
        /// Fetches a layer and parses it straight into an IInkObjectDataSet; a null response gives
        /// null instead of an exception.
        /// </summary>
        public async Task<IInkObjectDataSet> TryFastGetDocumentAttachmentLayerAsync(ISignedInUserCore user, long documentId, int page, DocumentAttachmentLayerType layerType, long generation, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            // APIの呼び出しを行う
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await SignInHelpers.RequireTokenAsync(user.Yid, user.AccessKey, cancellationToken);

            var layerPartString = CreateDocumentAttachmentLayerPartString(layerType);
            var addr = ApiAddresses.Docs(documentId, "page_files", page, layerPartString);

            // If-None-Match is the standard HTTP conditional header: a server may answer 304 Not
            // Modified without a body when the entity tag equals this generation.
            var addtionalHeader = new Dictionary<string, string>
            {
                {
                    "if-none-match", generation.ToString()
                }
            };

            // The status is not checked here; ParseDocumentAttachmentLayerAsync receives the
            // response whatever its status is.
            using (var response = await this.SendGetRequestAsync(new Uri(addr), token, cancellationToken, progress, addtionalHeader))
            {
                // レスポンスが大量のJSONかもしれないので、きちんとレスポンスしておく
                server.ResponseOnTaskCompleted(response);

                // 接続不能の場合
                if (response == null)
                {
                    return null;
                }

                return await ParseDocumentAttachmentLayerAsync(response, cancellationToken);
            }
        }

        /// <summary>
        /// Downloads one layer into storageFile and returns whether that file ends up non-empty.
        /// Sign-in is tried rather than required: without a token the method returns false before
        /// any request.
        /// </summary>
        public async Task<bool> TryGetDocumentAttachmentLayerAsync(ISignedInUserCore user, long documentId, int page, DocumentAttachmentLayerType layerType, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            // APIの呼び出しを行う
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await user.TryCheckSignInAsync(cancellationToken);
            if (token == null)
            {
                return false;
            }

            // 接続可３
            await this.TryConnectToService();

            var layerPartString = CreateDocumentAttachmentLayerPartString(layerType);
            var getRequestUriString = ApiAddresses.Docs(documentId, "page_files", page, layerPartString);

            // ダウンロード開始
            using (var response = await this.SendGetRequestAsync(new Uri(getRequestUriString), token, cancellationToken, progress))
            {
                // レスポンスが大量のJSONかもしれないので、きちんとレスポンスしておく
                server.ResponseOnTaskCompleted(response);

                // 接続不能の場合
                if (response == null)
                {
                    return false;
                }

                // 204 and 503 leave storageFile untouched and fall through to the size check, so
                // they return true if a non-empty file is already there.
                switch (response.StatusCode)
                {
                    case HttpStatusCode.NoContent:
                        // コンテンツ無し。何もせずに終了
                        break;

                    // The whole body is buffered in memory before extraction starts.
                    case HttpStatusCode.Ok:
                        {
                            // 一時ファイルにダウンロードを開始。
                            // 一時ファイルはダウンロードが終わるか中断された時点で削除されます。
                            using (var memoryStream = new MemoryStream())
                            using (var outputStream = memoryStream.AsOutputStream())
                            {
                                // 一時ファイルに書き込み
                                await response.Content.WriteToStreamAsync(outputStream);
                                await memoryStream.FlushAsync();
                                // Rewinds so extraction reads the archive from its first byte.
                                memoryStream.Position = 0;

                                // 圧縮データはダウンロードを完了したら、すぐ解凍して保存します。
                                await DravoNia.System.IO.ArchiveExtractor.ExtractToStorageFileAsync(
                                    memoryStream.AsInputStream(),
                                    layerPartString,
                                    storageFile);
                            }
                        }
                        break;

                    case HttpStatusCode.ServiceUnavailable:
                        break;

                    case HttpStatusCode.NotFound:
                        // 表示対象が見つからない時は何も表示しない。
                        return false;

                    // 403 throws while 404 returns false, so only a permission failure reaches the
                    // caller as an exception.
                    case HttpStatusCode.Forbidden:
                        throw new UnauthorizedAccessException();

                    default:
                        throw new WebException();
                }
            }

            // ファイルが存在するかどうか
            var properties = await storageFile.GetBasicPropertiesAsync();
            // A zero-byte file counts as no layer.
            return properties.Size != 0;
        }

        /// <summary>
        /// Serializes a layer data set and uploads it with PUT through the same helper as the
        /// thumbnail update, returning the generation parsed from a 200 reply.
        /// </summary>
        public async Task<long> PushDocumentAttachmentLayerAsync(ISignedInUserCore user, long documentId, int page, DocumentAttachmentLayerType targetLayer, IInkObjectDataSet dataSet, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            // APIの呼び出しを行う
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await SignInHelpers.RequireTokenAsync(user.Yid, user.AccessKey, cancellationToken);

            // メタデータ
            var layerPartString = CreateDocumentAttachmentLayerPartString(targetLayer);

            // multi-part form が必要 よ
            var contentParts = new HttpMultipartFormDataContent();
            {
                // データセットの保存
                // jsonデータの変な改行でサーバとつぶれる対策
                const bool isPrettyPrintJson = false;

                using (var inputStream = new MemoryStream())
                {
                    // The data set is written without pretty-printing into memory, then the stream
                    // is rewound for the part.
                    await dataSet.SaveToStreamAsync(inputStream, isPrettyPrintJson);
                    inputStream.Position = 0;

                    var params1 = new HttpStreamContent(inputStream.AsInputStream());
                    // The hash comes from the data set itself, not from the stream just written.
                    params1.Headers.ContentMD5 = await dataSet.CalculateMd5Async();

                    // マルチパートの作成
                    contentParts.Add(params1, layerPartString, QuataTix.Models.Remote.FileNames.LayersJsonFile);

                    // 送信
                    var response = await this.UploadDocumentThumbnailAsync(token, documentId, contentParts, "PUT", page, cancellationToken, progress);

                    // 返却を待たないように
                    server.ResponseOnTaskCompleted(response);

                    // response: 入出力等
                    if (response == null)
                    {
                        throw new WebException();
                    }

                    using (response)
                    {
                        switch (response.StatusCode)
                        {
                            case HttpStatusCode.Ok:
                                // The new generation is read from the 200 reply before the using
                                // disposes it.
                                return RemoteClientService.ParseGeneration(response);

                            case HttpStatusCode.NotFound:
                                throw new FileNotFoundException();

                            case HttpStatusCode.Forbidden:
                                throw new UnauthorizedAccessException();

                            default:
                                throw new WebException();
                        }
                    }
                }
            }
        }

        #endregion

        #region Document Attachment Annotation icon

        /// <summary>
        /// ドキュメントファイルにアノテーションのアイコンを送信します。
        /// </summary>
        /// <param name="user">ログインしたYID。</param>
        /// <param name="documentId">ドキュメントID。</param>
        /// <param name="page">ページ番号。</param>
        /// <param name="generation">世代番号。</param>
        /// <param name="thumbnailFile">サムネイル保存ファイルオブジェクト。</param>
        /// <param name="cancellationToken">キャンセレートトークン。</param>
        /// <param name="progress">パーセンテージを受け取るProgress。</param>
        /// <returns>なし。</returns>
        public async Task UpdateDocumentAnnotationThumbnailAsync(ISignedInUserCore user, long documentId, int page, long generation, IStorageFile thumbnailFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            // Uploads an annotation icon for a page with the same transport and status handling as
            // UpdateDocumentThumbnailAsync.
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await SignInHelpers.RequireTokenAsync(user.Yid, user.AccessKey, cancellationToken);

            var file = thumbnailFile as StorageFile;

            // multi-part form が必要 よ
            var contentParts = new HttpMultipartFormDataContent();

            {
                var data = new HttpStreamContent(await file.OpenReadAsync());
                data.Headers.ContentMD5 = await file.CalculateMd5Async();

                // The part is named "annotation_icon" instead of "thumbnail" and carries no file
                // name.
                contentParts.Add(data, "annotation_icon");

                // 送信
                var response = await this.UploadDocumentThumbnailAsync(token, documentId, contentParts, "PUT", page, cancellationToken, progress);

                server.ResponseOnTaskCompleted(response);

                if (response == null)
                {
                    throw new WebException();
                }

                using (response)
                {
                    switch (response.StatusCode)
                    {
                        case HttpStatusCode.Ok:
                            break;

                        case HttpStatusCode.Forbidden:
                            throw new UnauthorizedAccessException();

                        default:
                            throw new WebException();
                    }
                }
            }
        }

        /// <summary>
        /// HEAD request for the annotation thumbnail's generation, with the same 200/404/403
        /// mapping as the page thumbnail.
        /// </summary>
        public async Task<long> GetDocumentAnnotationThumbnailGenerationAsync(ISignedInUserCore user, long documentId, ThumbnailSize thumbnailSize, uint index, CancellationToken cancellationToken)
        {
            // APIの呼び出しを行う
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await SignInHelpers.RequireTokenAsync(user.Yid, user.AccessKey, cancellationToken);

            // REST API
            // The annotation thumbnail sits under annotation_layers/thumbnail/{size}/{index}, not at
            // the page thumbnail's address.
            var addr = ApiAddresses.Docs(documentId, "annotation_layers", "thumbnail", RemoteClientService.ThumbnailSizeToUriString(thumbnailSize), index);

            var response = await this.SendHeadRequestAsync(new Uri(addr), token, cancellationToken);

            server.ResponseOnTaskCompleted(response);

            if (response == null)
            {
                throw new WebException();
            }

            // The response is disposed here on every branch.
            using (response)
            {
                switch (response.StatusCode)
                {
                    case HttpStatusCode.Ok:
                        return RemoteClientService.ParseGeneration(response);

                    case HttpStatusCode.NotFound:
                        throw new FileNotFoundException();

                    case HttpStatusCode.Forbidden:
                        throw new UnauthorizedAccessException();

                    default:
                        throw new WebException();
                }
            }
        }

        /// <summary>
        /// Tryable download of an annotation thumbnail: no token, a null response, 204 and 404 all
        /// give null; 403 and any other status still throw.
        /// </summary>
        public async Task<IResponseInformation> TryDownloadDocumentAnnotationThumbnailAsync(ISignedInUserCore user, long documentId, ThumbnailSize thumbnailSize, uint index, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await user.TryCheckSignInAsync(cancellationToken);
            if (token == null)
            {
                return null;
            }

            // 接続可３
            await this.TryConnectToService();

            var response = await this.UncheckDownloadDocumentAnnotationThumbnailAsync(token, documentId, thumbnailSize, index, storageFile, cancellationToken, progress);

            server.ResponseOnTaskCompleted(response);

            if (response == null)
            {
                return null;
            }

            using (response)
            {
                switch (response.StatusCode)
                {
                    case HttpStatusCode.Ok:
                        return ResponseInformation.CreateResponseInformation(response);

                    case HttpStatusCode.NoContent:
                    case HttpStatusCode.NotFound:
                        // 表示が見つからない時は何も表示しない
                        return null;

                    case HttpStatusCode.Forbidden:
                        throw new UnauthorizedAccessException();

                    default:
                        throw new WebException();
                }
            }
        }

        #endregion

        #region Document Attachment Layer with snapshot

        /// <summary>
        /// Asks whether a layer snapshot exists. RemoteApplicationException passes through
        /// unchanged; every other exception, cancellation included, is logged and becomes false.
        /// </summary>
        public async Task<bool> ExistDocumentAttachmentLayerSnapshotAsync(ISignedInUserCore user, long documentId, long snapshotId, int page, DocumentAttachmentLayerType layerType, CancellationToken cancellationToken)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            try
            {
                return await this.UncheckExistDocumentAttachmentLayerSnapshotAsync(user, documentId, snapshotId, page, layerType, cancellationToken);
            }
            catch (RemoteApplicationException)
            {
                // 意味的な例外は終了
                throw;
            }
            catch (Exception exception)
            {
                Logger.GetLogger().ExceptError(exception);

                // エラーだから諦める
                return false;
            }
        }

        /// <summary>
        /// Same flow as TryGetDocumentAttachmentLayerAsync, addressed to one snapshot of the layer.
        /// </summary>
        public async Task<bool> TryGetDocumentAttachmentLayerSnapshotAsync(ISignedInUserCore user, long documentId, long snapshotId, int page, DocumentAttachmentLayerType layerType, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            // APIの呼び出しを行う
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await user.TryCheckSignInAsync(cancellationToken);
            if (token == null)
            {
                return false;
            }

            // 接続可３
            await this.TryConnectToService();

            // long.MaxValue is sent as an empty segment; any other id, such as 17, goes into the
            // address as "17".
            var currentTimeSnapshot = (snapshotId == long.MaxValue) ? "" : snapshotId.ToString();
            var layerPartString = CreateDocumentAttachmentLayerPartString(layerType);
            var getRequestUriString = ApiAddresses.Docs(documentId, "page_files", page, layerPartString, currentTimeSnapshot);

            // ダウンロード開始
            using (var response = await this.SendGetRequestAsync(new Uri(getRequestUriString), token, cancellationToken, progress))
            {
                // レスポンスが大量のJSONかもしれないので、きちんとレスポンスしておく
                server.ResponseOnTaskCompleted(response);

                // response: 入出力等
                if (response == null)
                {
                    return false;
                }

                switch (response.StatusCode)
                {
                    case HttpStatusCode.NoContent:
                        // コンテンツ無し。何もせずに終了
                        break;

                    case HttpStatusCode.Ok:
                        {
                            // 一時ファイルにダウンロードを開始。
                            // 一時ファイルはダウンロードが終わるか中断された時点で削除されます。
                            using (var memoryStream = new MemoryStream())
                            using (var outputStream = memoryStream.AsOutputStream())
                            {
                                // 一時ファイルに書き込み
                                await response.Content.WriteToStreamAsync(outputStream);
                                await memoryStream.FlushAsync();
                                memoryStream.Position = 0;

                                // 圧縮データはダウンロードを完了したら、すぐ解凍して保存します。
                                await DravoNia.System.IO.ArchiveExtractor.ExtractToStorageFileAsync(
                                    memoryStream.AsInputStream(),
                                    layerPartString,
                                    storageFile);
                            }
                        }
                        break;

                    // As in the non-snapshot download, 503 falls through to the size check.
                    case HttpStatusCode.ServiceUnavailable:
                        break;

                    case HttpStatusCode.NotFound:
                        // 表示対象が見つからない時は何も表示しない。
                        return false;

                    case HttpStatusCode.Forbidden:
                        throw new UnauthorizedAccessException();

                    default:
                        throw new WebException();
                }
            }

            // ファイルが存在するかどうか
            var properties = await storageFile.GetBasicPropertiesAsync();
            return (properties.Size != 0);
        }

        /// <summary>
        /// Snapshot form of TryDownloadDocumentAnnotationThumbnailAsync, with the same null results
        /// for a missing token, a null response, 204 and 404.
        /// </summary>
        public async Task<IResponseInformation> TryDownloadDocumentAnnotationThumbnailSnapshotAsync(ISignedInUserCore user, long documentId, long snapshotId, ThumbnailSize thumbnailSize, uint index, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await user.TryCheckSignInAsync(cancellationToken);
            if (token == null)
            {
                return null;
            }

            // 接続可３
            await this.TryConnectToService();

            var response = await this.UncheckDownloadDocumentAnnotationThumbnailSnapshotAsync(token, documentId, snapshotId, thumbnailSize, index, storageFile, cancellationToken, progress);

            server.ResponseOnTaskCompleted(response);

            if (response == null)
            {
                return null;
            }

            using (response)
            {
                switch (response.StatusCode)
                {
                    case HttpStatusCode.Ok:
                        return ResponseInformation.CreateResponseInformation(response);

                    case HttpStatusCode.NoContent:
                    case HttpStatusCode.NotFound:
                        return null;

                    case HttpStatusCode.Forbidden:
                        throw new UnauthorizedAccessException();

                    default:
                        throw new WebException();
                }
            }
        }

        /// <summary>
        /// 提出メッセージの更新を行う。この処理は、Web 側に対して時系列で行われるように、
        /// 必ず直前の処理の結果を受けて、その次に実行されなければならない。
        /// </summary>
        /// <param name="user">サインイン・ユーザー情報。</param>
        /// <param name="courseId">コース ID。</param>
        /// <param name="submissionNumber">提出回数。</param>
        /// <param name="message">提出メッセージ。</param>
        /// <param name="cancellationToken">キャンセルトークン。</param>
        public async Task UpdateSubmissionMessageAsync(ISignedInUserCore user, long courseId, long submissionNumber, string message, CancellationToken cancellationToken)
        {
            // Debug output only; it runs before the try.
            MyDebug.WriteLine("提出メッセージを更新します。");
            try
            {
                // The message is converted by MakeUtf8HexString and placed in the path after
                // user.Sid, courseId and submissionNumber, in that order.
                Uri uri = MakeUri(user, "/api/coursedetail/modifyreserveetc/{0}/{1}/{2}/{3}", user.Sid, courseId, submissionNumber, this.MakeUtf8HexString(message));
                // The empty using block sends the session request and disposes its response unread
                // before the real GET.
                using (await this.PrepareSessionAsync(user.SignedInToken, cancellationToken)) { }
                // Every failure inside the try is caught below, so the caller cannot tell success
                // from failure.
                using (HttpResponseMessage response = await _httpClient.ClientGetAsync(uri, cancellationToken))
                {
                    EnsureSuccessStatusCode(response);
                }
            }
            catch (Exception ex)
            {
                // ex.Catch receives the file, line and member name of this location.
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
                MyDebug.WriteLine("提出メッセージの更新で、通信エラーが発生しました。メッセージの一部又は全体が共有できていない可能性があります。");
            }
        }

        /// <summary>
        /// 提出メッセージの更新を行う。この処理は、Web 側に対して時系列で行われるように、
        /// 必ず直前の処理の結果を受けて、その次に実行されなければならない。
        /// </summary>
        /// <param name="user">サインイン・ユーザー情報。</param>
        /// <param name="courseId">コース ID。</param>
        /// <param name="message">提出メッセージ。</param>
        /// <param name="cancellationToken">キャンセルトークン。</param>
        public async Task LegacyUpdateSubmissionMessageAsync(ISignedInUserCore user, long courseId, string message, CancellationToken cancellationToken)
        {
            MyDebug.WriteLine("提出メッセージを更新します。");
            try
            {
                // Same as UpdateSubmissionMessageAsync but with no submission number in the path.
                Uri uri = MakeUri(user, "/api/coursedetail/modifyreserve/{0}/{1}/{2}", user.Sid, courseId, this.MakeUtf8HexString(message));
                using (await this.PrepareSessionAsync(user.SignedInToken, cancellationToken)) { }
                using (HttpResponseMessage response = await _httpClient.ClientGetAsync(uri, cancellationToken))
                {
                    EnsureSuccessStatusCode(response);
                }
            }
            catch (Exception ex)
            {
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
                MyDebug.WriteLine("提出メッセージの更新で、通信エラーが発生しました。メッセージの一部又は全体が共有できていない可能性があります。");
            }
        }

        /// <summary>
        /// 指定課題チェックリストを提出中止します。
        /// 引数で受け渡している submitId に基づくファイル提出が存在し、
        /// それが current として参照可能状態であれば提出を中止し、新しい提出回を返します。
        /// </summary>
        /// <param name="user">ユーザー情報（認証情報を持つ）。</param>
        /// <param name="courseId">コースID。</param>
        /// <param name="submissionNumber">キャンセル対象の提出回。</param>
        /// <param name="cancellationToken">キャンセル通知。</param>
        /// <returns>中止出来た場合は、新しい提出回。その他の場合は -1 が返ります。</returns>
        public async Task<long> LegacyReOpenSubmissionAsync(ISignedInUserCore user, long courseId, long submissionNumber, CancellationToken cancellationToken)
        {
            // Reopens a submission and returns the server's next submission number, or -1 when the
            // reply lacks it or anything fails.
            try
            {
                Uri uri = MakeUri(user, "api/coursedetail/editstart/{0}/{1}", courseId, submissionNumber);
                using (await this.PrepareSessionAsync(user.SignedInToken, cancellationToken)) { }
                using (HttpResponseMessage response = await _httpClient.ClientGetAsync(uri, cancellationToken))
                {
                    EnsureSuccessStatusCode(response);

                    string json = await response.ReadAsUtf8StringAsync(cancellationToken);
                    // nextSubmitNumber is looked up at run time on the dynamic result; when it is
                    // null, -1 is returned.
                    var dynamicObj = JsonParser.GetInformationFromJson(json);
                    long nextSubmissionNumber = dynamicObj.nextSubmitNumber != null ? (long)dynamicObj.nextSubmitNumber : -1;
                    return nextSubmissionNumber;
                }
            }
            catch (Exception ex)
            {
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
                // Any exception, cancellation included, becomes -1.
                return -1;
            }
        }

        /// <summary>
        /// 指定提出回の添付ファイル情報を列挙します。
        /// </summary>
        /// <param name="user">ユーザー情報（認証情報を持つ）。</param>
        /// <param name="courseId">コースID。</param>
        /// <param name="submissionNumber">指定提出回</param>
        /// <param name="cancellationToken">キャンセル通知。</param>
        /// <returns>添付ファイル情報。</returns>
        public async Task<List<RemoteSubmittedDocument>> ListSubmitDocumentsAsync(ISignedInUserCore user, long courseId, long submissionNumber, CancellationToken cancellationToken)
        {
            // Returns the documents of one submission round, or null on any failure, cancellation
            // included.
            try
            {
                Uri uri = MakeUri(user, "api/coursedetail/submitfiles/{0}/{1}", courseId, submissionNumber);
                using (await this.PrepareSessionAsync(user.SignedInToken, cancellationToken)) { }
                using (HttpResponseMessage response = await _httpClient.ClientGetAsync(uri, cancellationToken))
                {
                    // PerseSubmitsAsync reads the body while the response is still open.
                    return await PerseSubmitsAsync(response, cancellationToken);
                }
            }
            catch (Exception ex)
            {
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
                return null;
            }
        }

        /// <summary>
        /// 指定の提出回のメッセージと、提出可能な最大ファイル数、添付ファイル情報を得ます。
        /// </summary>
        /// <param name="user">ユーザー情報（認証情報を持つ）。</param>
        /// <param name="courseId">コースID。</param>
        /// <param name="submissionNumber">指定の提出回。</param>
        /// <param name="cancellationToken">キャンセル通知。</param>
        /// <returns>提出回の情報。</returns>
        public async Task<RemoteSubmissionDetails> GetSubmissionDetailsAsync(ISignedInUserCore user, long courseId, long submissionNumber, CancellationToken cancellationToken)
        {
            // Combines the documents, the message and the optional maximum file count of one
            // submission round; any failure, including a missing tdmsg pair, gives null.
            try
            {
                // Same URL as ListSubmitDocumentsAsync; this method parses the reply text itself.
                Uri uri = MakeUri(user, "api/coursedetail/submitfiles/{0}/{1}", courseId, submissionNumber);
                using (await this.PrepareSessionAsync(user.SignedInToken, cancellationToken)) { }
                using (HttpResponseMessage response = await _httpClient.ClientGetAsync(uri, cancellationToken))
                {
                    EnsureSuccessStatusCode(response);

                    var text = await response.ReadAsUtf8StringAsync(cancellationToken);
                    // PerseKvPairs splits the text into key/value pairs; the steps below pick from
                    // those pairs.
                    var kwpairs = PerseKvPairs(text).AsReadOnly();
                    // A pair whose value begins with "<a href" counts as a document, and its whole
                    // value goes to MakeRemoteBaseUriString to build the URI.
                    var documents =
                        (from list in kwpairs
                         where list.Value.StartsWith("<a href")
                         select list).Select(kvp => new RemoteSubmittedDocument(new Uri(BaseUriHelper.MakeRemoteBaseUriString(kvp.Value)))).ToList();
                    // First throws when no key starts with "tdmsg", and the catch turns that into
                    // null.
                    var attr = kwpairs.Where(kvp => kvp.Key.StartsWith("tdmsg")).First();
                    // Example: a pair ("hdfMaxFileCnt", "5") gives MaximumDocumentCount 5; without
                    // the pair it stays null; a value that is not a number makes int.Parse throw
                    // and the method return null.
                    var maxattr = kwpairs.Where(kvp => kvp.Key.StartsWith("hdfMaxFileCnt")).FirstOrDefault();

                    var details = new RemoteSubmissionDetails()
                    {
                        SubmissionNumber = submissionNumber,
                        Documents = documents,
                        MaximumDocumentCount = maxattr == null ? null : (int?)int.Parse(maxattr.Value),
                        Message = HttpUtility.HtmlDecode(attr.Value)
                    };
                    return details;
                }
            }
            catch (Exception ex)
            {
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
                return null;
            }
        }

        /// <summary>
        /// 提出室を情報をパースする。
        /// </summary>
        /// <param name="response">通信結果。</param>
        /// <param name="courseId">コース ID。</param>
        /// <param name="submissionNumber">提出回数。</param>
        /// <param name="cancellationToken">キャンセルトークン。</param>
        /// <returns>ドキュメント URL コレクション。</returns>
        private static async Task<List<RecentSubmittedDocument>> PerseRecentlySubmittedFilesAsync(HttpResponseMessage response, long courseId, long submissionNumber, CancellationToken cancellationToken)
        {
            // Keeps only pairs whose value begins with "<a href" and tags each document with the
            // given courseId and submissionNumber; failures return null.
            try
            {
                response.EnsureSuccessStatusCode();

                string text = await response.ReadAsUtf8StringAsync(cancellationToken);
                var rows = from kvp in PerseKvPairs(text)
                           where kvp.Value.StartsWith("<a href")
                           select kvp;
                List<RecentSubmittedDocument> list =
                    rows.Select(kvp => new RecentSubmittedDocument(courseId, submissionNumber, new Uri(BaseUriHelper.MakeRemoteBaseUriString(kvp.Value)))).ToList();
                return list;
            }
            catch (Exception ex)
            {
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
                return null;
            }
        }

        /// <summary>
        /// 指定時間以降の提出を取得します。
        /// </summary>
        /// <param name="user">サインイン・ユーザー情報。</param>
        /// <param name="courseId">コース ID。</param>
        /// <param name="submissionNumber">提出回数。</param>
        /// <param name="since">これ以後。</param>
        /// <param name="cancellationToken">キャンセルトークン。</param>
        /// <returns>ドキュメント URL コレクション。</returns>
        public async Task<List<RecentSubmittedDocument>> TryGetRecentlySubmittedFilesAsync(ISignedInUserCore user, long courseId, long submissionNumber, DateTimeOffset since, CancellationToken cancellationToken)
        {
            try
            {
                // since goes into the path as Unix milliseconds.
                Uri uri = MakeUri(user, "api/coursedetail/submitfilesresult/{0}/{1}/{2}", courseId, submissionNumber, since.ToUnixTimeMillisecondsString());
                using (await this.PrepareSessionAsync(user.SignedInToken, cancellationToken)) { }
                using (HttpResponseMessage response = await _httpClient.ClientGetAsync(uri, cancellationToken))
                {
                    // The parser returns null on its own failures and this catch also returns
                    // null, so null does not tell which step failed.
                    return await PerseRecentlySubmittedFilesAsync(response, courseId, submissionNumber, cancellationToken);
                }
            }
            catch (Exception ex)
            {
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
                return null;
            }
        }

        /// <summary>
        /// 指定時間以降の全提出室情報を取得します。（この時間は Web 側のタイム・スタンプを元にするので注意）
        /// </summary>
        /// <param name="user">サインイン・ユーザー情報。</param>
        /// <param name="courseId">コース ID。</param>
        /// <param name="since">これ以後。</param>
        /// <param name="cancellationToken">キャンセルトークン。</param>
        /// <returns>ドキュメント URL コレクション。</returns>
        public async Task<List<RecentSubmittedDocument>> TryGetAllRecentlySubmittedFilesAsync(ISignedInUserCore user, long courseId, DateTimeOffset since, CancellationToken cancellationToken)
        {
            // Covers every submission round of the course; each document's round is taken from the
            // "sid" query value of its URL rather than passed in.
            try
            {
                Uri uri = MakeUri(user, "api/coursedetail/coursefileinfo/{0}/{1}", courseId, since.ToUnixTimeMillisecondsString());
                using (await this.PrepareSessionAsync(user.SignedInToken, cancellationToken)) { }
                using (HttpResponseMessage response = await _httpClient.ClientGetAsync(uri, cancellationToken))
                {
                    return await PerseAllRecentlySubmittedFilesAsync(response, courseId, cancellationToken);
                }
            }
            catch (Exception ex)
            {
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
                return null;
            }
        }

        /// <summary>
        /// 指定提出回を削除します。
        /// </summary>
        /// <param name="user">サインイン・ユーザー情報。</param>
        /// <param name="courseId">コース ID。</param>
        /// <param name="submissionNumber">削除する提出回。</param>
        /// <param name="cancellationToken">キャンセル通知。</param>
        public async Task DeleteSubmissionAsync(ISignedInUserCore user, long courseId, long submissionNumber, CancellationToken cancellationToken)
        {
            try
            {
                Uri uri = MakeUri(user, "/api/coursedetail/deletecoursesubmit/{0}/{1}", courseId, submissionNumber);
                using (await this.PrepareSessionAsync(user.SignedInToken, cancellationToken)) { }
                // The reply's status is not read; only exceptions thrown while sending reach the
                // catch.
                await _httpClient.ClientGetAsync(uri, cancellationToken);
            }
            catch (Exception ex)
            {
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
            }
        }

        /// <summary>
        /// 指定課題で現在実行されている画面共有（ DravoNia ScreenSharing ）のキーを返す。
        /// 　なおサーバーによっては制御を省いているので、通信に失敗した場合は古いキーが残っている
        /// 可能性がある。検知には状態管理ファイルの最終更新日時を見ること。
        /// </summary>
        /// <param name="user">提出者の認証情報。</param>
        /// <param name="courseId">コース ID。</param>
        /// <param name="cancellationToken">キャンセル通知を受け取るトークン。</param>
        /// <returns>画面共有のキー。なければ null。</returns>
        public async Task<string> TryGetCurrentScreenSharingStateAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
        {
            // Returns a screen-sharing key for the course, or null when the reply is empty, no
            // entry matches, or anything throws.
            try
            {
                Uri uri = MakeUri(user, "api/loiloger/getloilolila/{0}", courseId);
                // SignInAsync is called directly; PrepareSessionAsync, used by the submission
                // calls, only forwards to it, so both send the same request.
                using (await this.SignInAsync(user.SignedInToken, cancellationToken)) { }
                using (HttpResponseMessage response = await _httpClient.ClientGetAsync(uri, cancellationToken))
                {
                    // An empty reply is treated as no current sharing and gives null without
                    // parsing.
                    if (response.IsEmptyResponse())
                        return null;

                    string json = await response.ReadAsUtf8StringAsync(cancellationToken);
                    List<RemoteResponseEntry> entries = RemoteRequestResponseConvertHelper.ConvertEntries(json);
                    return entries.FirstOrDefault(e => e.Id == "")?.Item;
                }
            }
            catch (Exception ex)
            {
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
                return null;
            }
        }

        /// <summary>
        /// 指定課題の画面共有状態を開始状態にし、そのタイム・スタンプの有効期限を更新し読み出します。
        /// </summary>
        /// <param name="user">通信ユーザー情報。</param>
        /// <param name="courseId">コース ID。</param>
        /// <param name="data">状態管理対象データの json 表記文字列。</param>
        /// <param name="cancellationToken">キャンセル通知を受け取るトークン。</param>
        public async Task<string> StartScreenSharingAsync(ISignedInUserCore user, long courseId, string data, CancellationToken cancellationToken)
        {
            try
            {
                // data is converted by MakeUtf8HexString and carried in the path; the reply body
                // is returned as text.
                Uri uri = MakeUri(user, "api/loiloger/putloiloup/{0}/{1}", courseId, this.MakeUtf8HexString(data));
                using (await this.SignInAsync(user.SignedInToken, cancellationToken)) { }
                using (HttpResponseMessage response = await _httpClient.ClientGetAsync(uri, cancellationToken))
                {
                    EnsureSuccessStatusCode(response);
                    return await response.ReadAsUtf8StringAsync(cancellationToken);
                }
            }
            catch (Exception ex)
            {
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
                return null;
            }
        }

        /// <summary>
        /// 指定課題の画面共有に対して、画面共有各種情報を更新します。
        /// </summary>
        /// <param name="user">通信ユーザー情報。</param>
        /// <param name="screenId">スクリーン ID。</param>
        /// <param name="courseId">コース ID。</param>
        /// <param name="data">リモートのローカルで管理しているデータの情報。</param>
        /// <param name="cancellationToken">キャンセル通知。</param>
        public async Task UpdateScreenSharingAsync(ISignedInUserCore user, long courseId, string screenId, string data, CancellationToken cancellationToken)
        {
            // Pushes updated sharing data; the path takes screenId before courseId, the reverse of
            // the parameter order.
            try
            {
                Uri uri = MakeUri(user, "api/loiloger/putloiloupv/{0}/{1}/{2}", screenId, courseId, this.MakeUtf8HexString(data));
                using (await this.SignInAsync(user.SignedInToken, cancellationToken)) { }
                using (HttpResponseMessage response = await _httpClient.ClientGetAsync(uri, cancellationToken))
                {
                    EnsureSuccessStatusCode(response);
                }
            }
            catch (Exception ex)
            {
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
            }
        }

        /// <summary>
        /// 指定課題の指定画面共有に対し、有効期限を更新します。
        /// </summary>
        /// <param name="user">通信ユーザー情報。</param>
        /// <param name="screenId">スクリーン ID。</param>
        /// <param name="courseId">コース ID。</param>
        /// <param name="expiration">有効期限（Unix ミリ秒）。</param>
        /// <param name="cancellationToken">キャンセル通知。</param>
        public async Task KeepAliveScreenSharingAsync(ISignedInUserCore user, long courseId, string screenId, long expiration, CancellationToken cancellationToken)
        {
            try
            {
                // expiration goes into the path as a raw number, while data strings in the other
                // calls are converted first.
                Uri uri = MakeUri(user, "api/loiloger/putloiloupr/{0}/{1}/{2}", screenId, courseId, expiration);
                using (await this.SignInAsync(user.SignedInToken, cancellationToken)) { }
                using (HttpResponseMessage response = await _httpClient.ClientGetAsync(uri, cancellationToken))
                {
                    EnsureSuccessStatusCode(response);
                }
            }
            catch (Exception ex)
            {
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
            }
        }

        /// <summary>
        /// 指定画面共有を終了状態に切り替えます。
        /// </summary>
        /// <param name="screenId">画面共有のキー。</param>
        /// <param name="user">画面共有提供ユーザー情報。</param>
        /// <param name="courseId">コース ID。</param>
        public async Task EndScreenSharingAsync(ISignedInUserCore user, long courseId, string screenId, CancellationToken cancellationToken)
        {
            try
            {
                // Uses the same putloiloup template as StartScreenSharingAsync, filled with
                // courseId, the user's Sid and screenId; the reply is disposed unread.
                Uri uri = MakeUri(user, "api/loiloger/putloiloup/{0}/{1}/{2}", courseId, user.Sid, screenId);
                using (await this.SignInAsync(user.SignedInToken, cancellationToken)) { }
                using (await _httpClient.ClientGetAsync(uri, cancellationToken)) { }
            }
            catch (Exception ex)
            {
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
            }
        }

        /// <summary>
        /// 画面共有対象ドキュメントをアップロードします。
        /// </summary>
        /// <param name="user">通信ユーザー情報。</param>
        /// <param name="uploadPackage">アップロードするパッケージ。</param>
        /// <param name="cancellationToken">キャンセル通知。</param>
        /// <param name="progress">進捗通知。</param>
        /// <returns>正常終了した場合はサーバーが返した値。失敗した場合は -1。</returns>
        public async Task<long> UploadScreenSharingTemporaryDocumentAsync(ISignedInUserCore user, IScreenSharingDocumentUploadPackage uploadPackage, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            try
            {
                // Each of the eight path values is formatted with LongString, in the order of the
                // template's placeholders.
                Uri uri = MakeUri(user,
                    "api/loiloger/uploadloilofile/{0}/{1}/{2}/{3}/{4}/{5}/{6}/{7}",
                    uploadPackage.StorageFile.LongString(),
                    uploadPackage.MediaTypeCode.LongString(),
                    uploadPackage.Page.LongString(),
                    uploadPackage.Pages.LongString(),
                    uploadPackage.Angle.LongString(),
                    uploadPackage.CourseId.LongString(),
                    user.Sid.LongString(),
                    uploadPackage.ScreenId.LongString());
                using (await this.SignInAsync(user.SignedInToken, cancellationToken)) { }
                // The file goes up as multipart field "upfile" under a name built from page, page
                // count and angle, with progress reported during the upload.
                using (var response = await _httpClient.ClientStorageFileUploadAsync(uri, uploadPackage.StorageFile, "upfile", cancellationToken,
                    uploadPackage.StorageFile.MakeArtculatedFileName(uploadPackage.Page, uploadPackage.Pages, uploadPackage.Angle), progress))
                {
                    EnsureSuccessStatusCode(response);
                    var content = await response.ReadAsUtf8StringAsync(cancellationToken);
                    // The reply text is parsed as a long; a parse failure, like any other error,
                    // returns -1.
                    return await content.ParseAsLongAsync(cancellationToken);
                }
            }
            catch (Exception ex)
            {
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
                return -1L;
            }
        }

        /// <summary>
        /// 資料送信準備中の通知処理を行います。
        /// </summary>
        /// <param name="user">通知を行うユーザー情報。</param>
        /// <param name="courseId">コース ID。</param>
        /// <param name="screenId">画面共有スクリーン ID。</param>
        /// <param name="cancellationToken">キャンセル通知。</param>
        public async Task NotifyScreenSharingPreparingAsync(ISignedInUserCore user, long courseId, string screenId, CancellationToken cancellationToken)
        {
            try
            {
                // Only screenId is placed in the path; courseId is not sent.
                Uri uri = MakeUri(user, "api/loiloger/putloiloupu/{0}", screenId);
                using (await this.PrepareSessionAsync(user.SignedInToken, cancellationToken)) { }
                using (HttpResponseMessage response = await _httpClient.ClientGetAsync(uri, cancellationToken))
                {
                    EnsureSuccessStatusCode(response);
                }
            }
            catch (Exception ex)
            {
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
            }
        }

        /// <summary>
        /// 資料送信準備完了の通知処理を行います。
        /// </summary>
        /// <param name="user">通知を行うユーザー情報。</param>
        /// <param name="courseId">コース ID。</param>
        /// <param name="screenId">画面共有スクリーン ID。</param>
        /// <param name="cancellationToken">キャンセル通知。</param>
        public async Task NotifyScreenSharingReadiedAsync(ISignedInUserCore user, long courseId, string screenId, CancellationToken cancellationToken)
        {
            try
            {
                Uri uri = MakeUri(user, "api/loiloger/putuploadfinish/{0}", screenId);
                using (await this.PrepareSessionAsync(user.SignedInToken, cancellationToken)) { }
                using (HttpResponseMessage response = await _httpClient.ClientGetAsync(uri, cancellationToken))
                {
                    EnsureSuccessStatusCode(response);
                }
            }
            catch (Exception ex)
            {
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
            }
        }

        /// <summary>
        /// 資料閲覧の準備ができたユーザーを取得します。
        /// </summary>
        /// <param name="user">取得を行うユーザー情報。</param>
        /// <param name="courseId">コース ID。</param>
        /// <param name="screenId">画面共有スクリーン ID。</param>
        /// <param name="cancellationToken">キャンセル通知。</param>
        public async Task<List<RemoteScreenSharingReadyState>> GetScreenSharingReadiedUsersAsync(ISignedInUserCore user, long courseId, string screenId, CancellationToken cancellationToken)
        {
            try
            {
                // RemoteRequestResponseConvertHelper turns the reply into ready states; null on
                // any failure.
                Uri uri = MakeUri(user, "api/loiloger/getuploadfinish/{0}", screenId);
                using (await this.SignInAsync(user.SignedInToken, cancellationToken)) { }
                using (HttpResponseMessage response = await _httpClient.ClientGetAsync(uri, cancellationToken))
                {
                    EnsureSuccessStatusCode(response);
                    string json = await response.ReadAsUtf8StringAsync(cancellationToken);
                    List<RemoteScreenSharingReadyState> states = RemoteRequestResponseConvertHelper.ConvertReadyStates(json);
                    return states;
                }
            }
            catch (Exception ex)
            {
                ex.Catch(NamingHelper.CurrentCodeFile(), NamingHelper.CurrentLineNumber(), NamingHelper.CurrentMemberName());
                return null;
            }
        }
        // from RemoteClientService.cs
		public async Task CreateTrialSchoolAsync(RemoteTrialSchoolEntry entry, CancellationToken cancellationToken)
		{
			// Posts a trial-school form to the CreateTrialSchool URI taken from _resourceLoader;
			// AddLocaleAcceptLanguage runs before the body is attached.
			using (var request = new HttpRequestMessage(HttpMethod.Post, await _resourceLoader.GetApiUriAsync(ApiUris.CreateTrialSchool)))
			{
				AddLocaleAcceptLanguage(request);

				using (cancellationToken.Register(request.Abort))
				{
					// The order of entries in this list is the order of fields in the encoded
					// body.
					var formList = new List<KeyValuePair<string, string>>
					{
						KeyValuePair.Create("school_id", entry.InitialializeParameters.SchoolId),
						KeyValuePair.Create("school_name", entry.InitialializeParameters.SchoolName),
						KeyValuePair.Create("username", entry.InitialializeParameters.AdminUserName),
						KeyValuePair.Create("password", entry.InitialializeParameters.AdminUserPassword),
						KeyValuePair.Create("first_name", entry.InitialializeParameters.UserFirstName),
						KeyValuePair.Create("last_name", entry.InitialializeParameters.UserLastName),
						KeyValuePair.Create("email", entry.Email),
						KeyValuePair.Create("newsletter", entry.IsAcceptNews ? "1" : "0"),
						KeyValuePair.Create("comany[name]", entry.CompanyName),
						KeyValuePair.Create("comany[url]", entry.CompanyUrl),
						KeyValuePair.Create("comany[address]", entry.CompanyAddress),
						KeyValuePair.Create("comany[dept]", entry.CompanySection),
						KeyValuePair.Create("comany[role]", entry.CompanyOccupation),
						KeyValuePair.Create("used_for", entry.UsedForText),
						KeyValuePair.Create("when_using", entry.WhenUsingText),
						KeyValuePair.Create("purpose", entry.PurposeText),
						KeyValuePair.Create("how_using", entry.HowUsingText),
					};
					// A null or empty phone leaves the field out entirely instead of sending an
					// empty value.
					if (!string.IsNullOrEmpty(entry.Phone))
						formList.Add(KeyValuePair.Create("phone", entry.Phone));

					request.Content = new HttpFormUrlEncodedContent(formList);

					using (var response = await _httpClient.SendAsync(request).AsTask(cancellationToken))
					{
						EnsureSuccessStatusCode(response);
					}
				}
			}
		}

		// from RemoteClientService.CoursesMaterialBoxAndNoteHeaders.cs
		/// <summary>
		/// Returns null when the server answers with a non-success status, so callers must handle
		/// null separately from an empty list. Transport failures and cancellation still throw. The
		/// request is built before the token is loaded, and both are disposed together.
		/// </summary>
		public async Task<List<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>>> ListCoursesForStudentAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken)
		{
			// bool.ToString gives "True" or "False" with a capital letter, so the archive query
			// value is one of those two words.
			using( var request = new HttpRequestMessage(HttpMethod.Get, new Uri("/courses/course_list_for_student.txt" + QueryString(new Dictionary<string, string> { { "archive", archive.ToString() } }), UriKind.Relative)) ) {
				var token = await LoadValidSignInTokenAsync(user, cancellationToken);

				AddHeaders(request, token);

				using( var response = await sender_.SendAsync(request).AsTask(cancellationToken) )
					return response.IsSuccessStatusCode ? await ParseCoursesGetAsync(response, cancellationToken) : null;
			}
		}

		// from RemoteClientService.CoursesMaterialBoxAndNoteHeaders.cs
		/// <summary>
		/// Posts an empty body to the same status endpoint, so what separates this call from the
		/// attend calls is only that both keys are missing.
		/// </summary>
		public async Task EnterBackgroundAsync(ISignedInUserCore user, CancellationToken cancellationToken)
		{
			using( var request = new HttpRequestMessage(HttpMethod.Post, new Uri("/users/status.txt", UriKind.Relative)) ) {
				var token = await LoadValidSignInTokenAsync(user, cancellationToken);

				AddHeaders(request, token);

				var message = new StringBuilder();

				// The empty builder gives an empty text/plain body.
				request.Content = new HttpStringContent(message.ToString(), Windows.Storage.Streams.UnicodeEncoding.Utf8, KnownHttpMediaTypes.TextPlainUtf8);

				using( var response = await sender_.SendAsync(request).AsTask(cancellationToken) )
					response.EnsureSuccessStatusCode();
			}
		}

		// from RemoteClientService.CoursesMaterialBoxAndNoteHeaders.cs
		/// <summary>
		/// Each ping sends the full device report. Every value is formatted with string.Format, so
		/// bools arrive as "True"/"False".
		/// </summary>
		public async Task PingAsync(ISignedInUserCore user, CancellationToken cancellationToken)
		{
			using( var request = new HttpRequestMessage(HttpMethod.Post, new Uri("/ping.txt", UriKind.Relative)) ) {
				var token = await LoadValidSignInTokenAsync(user, cancellationToken);

				AddHeaders(request, token);

				var message = new StringBuilder();

				// user.IsConnect formats as "True" or "False"; together with connecting_lesson_id
				// below, a disconnected user reports lesson 0.
				message.AppendLine(string.Format("connecting_status:{0}", user.IsConnect));
				message.AppendLine(string.Format("plugged_status:{0}", Lollipop.Information.IsChargingOrFull));
				// The value is multiplied by 100 and truncated toward zero: 0.876 gives 87, not
				// 88.
				message.AppendLine(string.Format("battery_remain:{0}", (int)(Lollipop.Information.RemainBatteryPercent * 100)));
				message.AppendLine(string.Format("apk_version:{0}", Lollipop.System.ApplicationVersion.ToString()));
				// The platform enum is sent as its integer value.
				message.AppendLine(string.Format("os_type:{0}", (int)SwitchableApplication.Platform));
				message.AppendLine(string.Format("os_version:{0}", Lollipop.Information.SystemVersion.ToString()));
				message.AppendLine(string.Format("device_name:{0}", Lollipop.Information.DeviceFamily));
				// Always reported as False.
				message.AppendLine(string.Format("bluetooth_status:{0}", false));
				message.AppendLine(string.Format("free_space_root:{0}", Lollipop.Information.RootFreeDiskSpace));
				message.AppendLine(string.Format("free_space_data:{0}", Lollipop.Information.LocalFreeDiskSpace));
				message.AppendLine(string.Format("connecting_lesson_id:{0}", user.IsConnect ? user.AttendCourseId : 0));
				// The IPv4 address is used when non-empty; otherwise the IPv6 address is sent,
				// even if that is empty too.
				message.AppendLine(string.Format("ip_address:{0}", !string.IsNullOrEmpty(user.Ipv4Address) ? user.Ipv4Address : user.Ipv6Address));

				request.Content = new HttpStringContent(message.ToString(), Windows.Storage.Streams.UnicodeEncoding.Utf8, KnownHttpMediaTypes.TextPlainUtf8);

				using( var response = await sender_.SendAsync(request).AsTask(cancellationToken) )
					response.EnsureSuccessStatusCode();
			}
		}

		// from RemoteClientService.CoursesMaterialBoxAndNoteHeaders.cs
		/// <summary>
		/// The caller owns the returned response and must dispose it. Only the request is disposed
		/// here.
		/// </summary>
		private async Task<HttpResponseMessage> UncheckGetMaterialBoxContentsAsync(SignedInToken token, string documentGroupToken, CancellationToken cancellationToken)
		{
			// The path is built from token.UserId and the group token; the caller must already
			// hold a valid token.
			using( var request = new HttpRequestMessage(HttpMethod.Get, new Uri(string.Format("/users/{0}/document_group/{1}", token.UserId, documentGroupToken), UriKind.Relative)) ) {
				AddHeaders(request, token);

				// 通常のListは200 OKがかえってくるが、Libraryでは302 StateChangedになるため、StatusCodeを評価せずに返している。
				return await sender_.SendAsync(request).AsTask(cancellationToken);
			}
		}

		// from RemoteClientService.CoursesMaterialBoxAndNoteHeaders.cs
		public async Task<long> AddMaterialBoxFolderAsync(ISignedInUserCore user, string toDocumentGroupToken, string name, CancellationToken cancellationToken)
		{
			// Posts the optional name to download.txt under the target group and returns the id
			// found at document_group.id in the reply.
			using( var request = new HttpRequestMessage(HttpMethod.Post, new Uri(string.Format("/document_groups/{0}/download.txt", toDocumentGroupToken), UriKind.Relative)) ) {
				var token = await LoadValidSignInTokenAsync(user, cancellationToken);

				AddHeaders(request, token);

				using( var stream = new InMemoryRandomAccessStream() )
				using( var writer = new DataWriter(stream) ) {
					// A null name writes nothing, so the body is empty.
					if( null != name ) {
						await MultipartFormDataRequestHelper.WriteStringAsync(writer, MultipartFormDataRequestHelper.NameFieldKey, name);
					}

					await writer.StoreAsync().AsTask(cancellationToken);
					await writer.FlushAsync().AsTask(cancellationToken);

					stream.Size = stream.Position; // Windows.Web.Http.Headers.HttpMediaTypeHeaderValue.TryParse で怒られるため、切り詰める。

					request.Content = new HttpStreamContent(stream);

					using( var response = await sender_.SendAsync(request).AsTask(cancellationToken) ) {
						response.EnsureSuccessStatusCode();

						var json = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);

						// Json.NET's untyped DeserializeObject returns a JToken, so
						// document_group.id is resolved at run time through dynamic binding.
						dynamic root = JsonConvert.DeserializeObject(json);
						// The explicit cast converts that JSON value to a long.
						var id = (long)root.document_group.id;

						return id;
					}
				}
			}
		}

		// from RemoteClientService.CoursesMaterialBoxAndNoteHeaders.cs
		/// <summary>
		/// The folder is addressed by its numeric id here, while the create, move and copy calls
		/// address the target group by its token.
		/// </summary>
		public async Task RenameMaterialBoxFolderAsync(ISignedInUserCore user, long documentGroupId, string name, CancellationToken cancellationToken)
		{
			using( var request = new HttpRequestMessage(HttpMethod.Post, new Uri(string.Format("document_groups/{0}/rename.txt", documentGroupId), UriKind.Relative)) ) {
				var token = await LoadValidSignInTokenAsync(user, cancellationToken);

				AddHeaders(request, token);

				using( var stream = new InMemoryRandomAccessStream() )
				using( var writer = new DataWriter(stream) ) {
					// A null name posts an empty body.
					if( null != name ) {
						await MultipartFormDataRequestHelper.WriteStringAsync(writer, MultipartFormDataRequestHelper.NameFieldKey, name);
					}

					await writer.StoreAsync().AsTask(cancellationToken);
					await writer.FlushAsync().AsTask(cancellationToken);

					stream.Size = stream.Position; // Windows.Web.Http.Headers.HttpMediaTypeHeaderValue.TryParse で怒られるため、切り詰める。

					request.Content = new HttpStreamContent(stream);

					using( var response = await sender_.SendAsync(request).AsTask(cancellationToken) ) {
						response.EnsureSuccessStatusCode();
					}
				}
			}
		}

		// from RemoteClientService.CoursesMaterialBoxAndNoteHeaders.cs
		/// <summary>
		/// Files are renamed by document id. A null name omits the field, as in the folder rename.
		/// </summary>
		public async Task RenameMaterialBoxFileAsync(ISignedInUserCore user, long documentId, string name, CancellationToken cancellationToken)
		{
			using( var request = new HttpRequestMessage(HttpMethod.Post, new Uri(string.Format("documents/{0}/rename.txt", documentId), UriKind.Relative)) ) {
				var token = await LoadValidSignInTokenAsync(user, cancellationToken);

				AddHeaders(request, token);

				using( var stream = new InMemoryRandomAccessStream() )
				using( var writer = new DataWriter(stream) ) {
					if( null != name ) {
						await MultipartFormDataRequestHelper.WriteStringAsync(writer, MultipartFormDataRequestHelper.NameFieldKey, name);
					}

					await writer.StoreAsync().AsTask(cancellationToken);
					await writer.FlushAsync().AsTask(cancellationToken);

					stream.Size = stream.Position; // Windows.Web.Http.Headers.HttpMediaTypeHeaderValue.TryParse で怒られるため、切り詰める。

					request.Content = new HttpStreamContent(stream);

					using( var response = await sender_.SendAsync(request).AsTask(cancellationToken) ) {
						response.EnsureSuccessStatusCode();
					}
				}
			}
		}

		// from RemoteClientService.CoursesMaterialBoxAndNoteHeaders.cs
		/// <summary>
		/// The caller owns and must dispose the returned response.
		/// </summary>
		private async Task<HttpResponseMessage> UncheckListNoteHeadersAsync(SignedInToken token, long courseId, CancellationToken cancellationToken)
		{
			using( var request = new HttpRequestMessage(HttpMethod.Get, new Uri(string.Format("/communication/{0}/note/", courseId), UriKind.Relative)) ) {
				AddHeaders(request, token);

				// 通常のListは200 OKがかえってくるが、Libraryでは302 StateChangedになるため、StatusCodeを評価せずに返している。
				return await sender_.SendAsync(request).AsTask(cancellationToken);
			}
		}

		// from RemoteClientService.CoursesMaterialBoxAndNoteHeaders.cs
		/// <summary>
		/// Free notes are not tied to a course, so the path has no course id. The response still
		/// goes through the same note-header parser.
		/// </summary>
		private async Task<HttpResponseMessage> UncheckListFreeNoteHeadersAsync(SignedInToken token, CancellationToken cancellationToken)
		{
			using( var request = new HttpRequestMessage(HttpMethod.Get, new Uri("/communication/free/note/", UriKind.Relative)) ) {
				AddHeaders(request, token);

				// 通常のListは200 OKがかえってくるが、Libraryでは302 StateChangedになるため、StatusCodeを評価せずに返している。
				return await sender_.SendAsync(request).AsTask(cancellationToken);
			}
		}

		// from RemoteClientService.CoursesMaterialBoxAndNoteHeaders.cs
		/// <summary>
		/// Returns null on a non-success status. There is no tryable variant for free notes here.
		/// </summary>
		public async Task<List<RemoteNoteHeader>> ListFreeNoteHeadersAsync(ISignedInUserCore user, CancellationToken cancellationToken)
		{
			// The token is loaded before the request is built; a non-success status gives null.
			var token = await LoadValidSignInTokenAsync(user, cancellationToken);

			using( var response = await UncheckListFreeNoteHeadersAsync(token, cancellationToken) )
				return response.IsSuccessStatusCode ? await PerseNoteHeadersAsync(response, cancellationToken) : null;
		}

		// from RemoteClientService.cs
		/// <summary>
		/// Streams a file from a direct URL into storageFile. Progress is reported through a
		/// DownloadOperation, which is also cancelled when the token fires.
		/// </summary>
		public async Task<IResponseInformation> DirectDownloadAsync(string directUrl, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
		{
			// The DownloadOperation is disposed last, after the cancellation registration and the
			// response.
			using (var downloadOperation = DownloadOperation.Create())
			{
				// Cancelling calls downloadOperation.Cancel, and the same token also cancels the
				// AsTask wrapper around the GET.
				using (cancellationToken.Register(() => downloadOperation.Cancel()))
				using (var httpResponseMessage = await _httpClient.GetAsync(new Uri(directUrl)).AsTask(cancellationToken, downloadOperation.CreateProgress(progress)))
				{
					// This is the class's helper that takes the response, not the response's own
					// property.
					if (!IsSuccessStatusCode(httpResponseMessage))
					{
						// The target file is deleted first, then an OperationCanceledException
						// carrying the response information is thrown, so handlers for
						// cancellation also receive HTTP failures.
						await storageFile.TryDeleteAsync();
						var exception = new OperationCanceledException();
						exception.SetResponseInformation(httpResponseMessage);
						throw exception;
					}
					using (var stream = await httpResponseMessage.Content.ReadAsInputStreamAsync().AsTask(cancellationToken))
					{
						// Copies the body stream into storageFile; the token can stop the copy
						// partway.
						await stream.AsTask(cancellationToken).CopyAsync(storageFile, cancellationToken);
					}
					return httpResponseMessage.GetResponseInformation();
				}
			}
		}

		// from RemoteClientService.cs
		/// <summary>
		/// Two-step form sign-in: a "secured" request first, then the login post. The caller owns
		/// and must dispose the returned response.
		/// </summary>
		private async Task<HttpResponseMessage> UncheckSignInAsync(ServerInformation serverInformation, Credential credential, CancellationToken cancellationToken)
		{
			// Two response variables are kept because the first is disposed before the second is
			// returned.
			HttpResponseMessage securedResponse, loginResultResponse;

			using (var requestSecured = new HttpRequestMessage(HttpMethod.Post, await serverInformation.GenerateSignInUriAsync(Models.Remote.Action.Secured)))
			using (cancellationToken.Register(requestSecured.Abort))
			{
				// The secured request has no body; its response is used only for its Location
				// header.
				securedResponse = await _httpClient.SendAsync(requestSecured).AsTask(cancellationToken);
			}

			using (securedResponse)
			{
				using (var request = new HttpRequestMessage(HttpMethod.Post, await serverInformation.GenerateSignInUriAsync(Models.Remote.Action.Login)))
				{
					// Get all(secured=on) cookies: http://stackoverflow.com/questions/5228302/how-to-obtain-all-existing-cookies
					IEnumerable<HttpCookie> cookies;
					// Cookies for the redirect location are written back with true as the second
					// SetCookie argument; a failure while doing so is logged at debug level and
					// the login still goes ahead.
					if (securedResponse.Headers.Location != null &&
						(cookies = _baseFilter.CookieManager.GetCookies(securedResponse.Headers.Location)) != null)
					{
						Exception ex = null;
						try
						{
							foreach (var kvp in cookies)
							{
								_baseFilter.CookieManager.SetCookie(kvp, true);
							}
						}
						catch (Exception e)
						{
							ex = e;
						}
						if (ex != null)
							Log.Debug(ex);
					}

					// The user name is prefixed with the school id and a slash: school 12 and user
					// "user1" send "12/user1". keeplogin is always "1".
					request.Content = new HttpFormUrlEncodedContent(new KeyValuePair<string, string>[] {
						KeyValuePair.Create("username", "" + serverInformation.SchoolData.Id + "/" + credential.UserName),
						KeyValuePair.Create("password", credential.Password),
						KeyValuePair.Create("keeplogin", "1"),
						KeyValuePair.Create("invalidator", HttpAccessExtension.GetInvalidator()),
					});
					using (cancellationToken.Register(request.Abort))
					{
						loginResultResponse = await _httpClient.SendAsync(request).AsTask(cancellationToken);
					}
				}
			}

			return loginResultResponse;
		}

		// from RemoteClientService.cs
		public async Task<ISignedInUserCore> SignInAsync(Credential credential, CancellationToken cancellationToken)
		{
			// Only the last four characters of the user name go into the timing label:
			// "student0042" gives "0042", and a name of four characters or fewer is used whole.
			var nameTail = credential.UserName.Length > 4 ? credential.UserName.Substring(credential.UserName.Length - 4) : credential.UserName;

			using (new TimeTracker(string.Format("signin ...{0}", nameTail), true))
			{
				var serverInformation = await _serverInformationProvider.GetServerInformationAsync();

				HttpResponseMessage loginResultResponse;

				{
					// Cookies are cleared when the remote-access session differs or IsSession is
					// true, before any sign-in request is made.
					var remoteAccessClearSession =
						RemoteAccessAuthenticityHelper.DifferentRemoteAccessSession(serverInformation) ||
						(
							RemoteAccessAuthenticityHelper.IsSession(serverInformation)
						);

					if (remoteAccessClearSession)
						ClearCookie(serverInformation);
				}

				// _tokenSemaphore keeps this sign-in from overlapping a token renewal or another
				// sign-in.
				using (await _tokenSemaphore.LockAsync(cancellationToken))
				{
					// 署名付き /api/%s/client/v1/token?action=check s=[user-id][pass]
					// Retrieve remote access token.
					var isRemoteAccessSecure = RemoteAccessAuthenticityHelper.IsSecure(serverInformation);
					// The two-step form login runs only for secure remote access and its status is
					// checked; otherwise loginResultResponse is null.
					if (isRemoteAccessSecure)
					{
						// /api/[lang]/[client_type]/v1/auth/login
						loginResultResponse = await UncheckSignInAsync(serverInformation, credential, cancellationToken);
						await EnsureSignInSuccessStatusCodeAsync(loginResultResponse, cancellationToken);
					}
					else
						loginResultResponse = null;

					// Retrieve remote access token.
					var useSignInHttpRequestMessage = NuanceSignInDevice.UseSignInHttpRequestMessage(serverInformation);
					// Only this branch returns a user; when it is skipped the method ends in
					// UnexpectedException.
					if (useSignInHttpRequestMessage)
					{
						using (var request = new HttpRequestMessage(HttpMethod.Post, await serverInformation.GenerateSignInUriAsync(Models.Remote.Action.Token)))
						{
							AddDefaultHeaders(request);
							if (isRemoteAccessSecure)
							{
								var token = RemoteAccessAuthenticityHelper.SecureToken;
								// The secure token is sent as the sesstoken cookie only when the
								// secure login above ran.
								request.Headers.SetCookie("sesstoken=" + token);	// sessid は event.js ほか jQuery cookie plugin で document.cookie 経由で値を得ているので httponly フラグ要注意。
							}
							// Same school-id/user-name form as the login post, plus the clientId
							// value.
							request.Content = new HttpFormUrlEncodedContent(new KeyValuePair<string, string>[] {
								KeyValuePair.Create("username", "" + serverInformation.SchoolData.Id + "/" + credential.UserName),
								KeyValuePair.Create("password", credential.Password),
								KeyValuePair.Create("clientId", NuanceSignInDevice.Value),
							});
							using (cancellationToken.Register(request.Abort))
							{
								using (var response = await _httpClient.SendAsync(request).AsTask(cancellationToken))
								{
									await EnsureSignInSuccessStatusCodeAsync(response, cancellationToken);
									var root = JsonObject.Parse(await response.Content.ReadAsStringAsync().AsTask(cancellationToken));

									// is_teacher picks RemoteTeacher or RemoteStudent; both wrap
									// the same parsed user.
									var isTeacher = root.SafeGetNamedBoolean("is_teacher");

									var currentSignInToken = CreateSignedInTokenFromTokenJson(serverInformation, root);
									var currentUser = CreateUserFromTokenJson(serverInformation.SchoolData.Id, root);

									var user = isTeacher ? new RemoteTeacher(currentUser) : (IRemoteUser)new RemoteStudent(currentUser);
									// "Basic" is passed to SignedInUserCore as a literal string
									// together with the parsed token.
									return new SignedInUserCore(user, "Basic", currentSignInToken);
								}
							}
						}
					}

					throw new UnexpectedException();
				}
			}
		}

		// from RemoteClientService.GenericAndPersonalUsers.cs
        /// <summary>
        /// 一般ユーザでユーザグループに所属しているユーザを取得する
        /// </summary>
        /// <param name="user">ユーザ</param>
        /// <param name="userGroupId">ユーザグループID</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>ユーザグループのユーザ</returns>
        public async Task<List<UserTag>> GenericUserListUsersInGroupAsync(ISignedInUserCore user, long userGroupId, CancellationToken cancellationToken)
        {
            // The request runs through UnsafeRunGenericUserFunctionAsync, which picks the token;
            // the lambda only builds the URI and sends.
            var response = await this.UnsafeRunGenericUserFunctionAsync((t, c) =>
            {
                var urlHelper = new BingSchoolUrlHelper(user.SchoolCode);
                // The URI carries the token's GenericUserSecKey and SchoolKey together with
                // userGroupId.
                var uri = urlHelper.UrlInfoUserGroup(t.GenericUserSecKey, t.SchoolKey, userGroupId)
                                   .CreateUri();
                return this.CreateHttpClientOfRequestHeader(t).GetAsync(uri).AsTask(c);

            }, user, cancellationToken);

            // The body is deserialized into RemoteUser_userGroupResultDto; each user then becomes
            // a UserTag from nickname, name, federation id and id, in that order.
            var jsonText = await response.Content.ReadAsStringAsync();
            var resultDto = JsonConvert.DeserializeObject<RemoteUser_userGroupResultDto>(jsonText);

            return resultDto.userGroup.users.Select(x => new UserTag(x.userNickname, x.userName, x.federationUserId, x.userId)).ToList();
        }

		// from RemoteClientService.GenericAndPersonalUsers.cs
        /// <summary>
        /// <paramref name="func"/>をGenericUserで実行してHttpResponseMessageを返す
        /// </summary>
        /// <param name="func">HttpClientが実行するメソッド</param>
        /// <param name="user">ユーザ</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>HttpResponseMessage</returns>
        private async Task<HttpResponseMessage> UnsafeRunGenericUserFunctionAsync(System.Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> func, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            // Up to three tokens are tried in order: one from user (or a new SignedInUser when
            // user is null), one from User.Current, and one combining both; when User.Current is
            // null only the first remains.
            var originalToken = new SignedInToken(user ?? new SignedInUser());
            var sideToken = User.Current == null ? null : new SignedInToken(User.Current);
            var signedInToken = User.Current == null ? null : new SignedInToken(user ?? new SignedInUser(), User.Current);

            var tokens = new List<SignedInToken>() { originalToken, sideToken, signedInToken };

            tokens.RemoveAll(t => t == null);

            foreach (var token in tokens)
            {
                HttpResponseMessage response = await func(token, cancellationToken);

                // ValidateStatusCode runs on each reply before its user name is checked.
                HttpResponseMessageParser.ValidateStatusCode(response);

                var responseUserName = await HttpResponseMessageParser.SilentUserNameAsync(response);
                // A reply whose user name contains the AccessTokenOrFederationUserTokenRenewed
                // text marks this token as not working, so the next token is tried.
                var isAccessTokenOrFederationUserTokenRenewed = 0 <= responseUserName.IndexOf(TextResources.AccessTokenOrFederationUserTokenRenewed);

                //このトークンでは無理だった
                if (isAccessTokenOrFederationUserTokenRenewed == true)
                {
                    continue;
                }

                //正しいトークン
                return response;
            }

            // Reached only when every token's reply carried that text; the auto-renewal runner
            // then makes the last attempt.
            return await this.UnsafeRunWithAutoRenewalGenericTokenAsync(func, user, cancellationToken);
        }

		// from RemoteClientService.GenericAndPersonalUsers.cs
        /// <summary>
        /// 特定の学校で用いられている全学年のリモートの先生ユーザを取得する
        /// </summary>
        /// <param name="user">ユーザ</param>
        /// <param name="courseId">コースID</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>特定の学校で用いられている全学年のリモートの先生ユーザ</returns>
        public async Task<List<RemoteUser>> GetTemporaryTeachersInCourseAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken)
        {
            //授業リストのレスポンス
            var response = await this.UnsafeRunGenericUserFunctionAsync((t, c) =>
            {
                var urlHelper = new BingSchoolUrlHelper(user.SchoolCode);
                var uri = urlHelper.UrlGetCourseTemporaryTeacherUsers(courseId)
                                   .CreateUri();

                return this.CreateHttpClientOfRequestHeader(t).GetAsync(uri).AsTask(c);

            }, user, cancellationToken);

            // The status is validated again here on the reply the runner returned.
            HttpResponseMessageParser.ValidateStatusCode(response);

            var jsonText = await response.Content.ReadAsStringAsync();
            var resultDto = JsonConvert.DeserializeObject<CourseTemporaryTeacherUsersResultDto>(jsonText);

            // Each entry becomes a RemoteUser from userInfo's sei, mei, federationUserId and
            // userId, in that order.
            return resultDto.temporaryTeacher.Select(dto => new RemoteUser(dto.userInfo.sei, dto.userInfo.mei, dto.userInfo.federationUserId, dto.userInfo.userId)).ToList();
        }

		// from RemoteClientService.NotesAndAttachmentLayers.cs
        public async Task<long> GetNoteVersionAsync(ISignedInUserCore user, long noteId, CancellationToken cancellationToken)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await SignInHelpers.RequireTokenAsync(user.Yid, user.AccessKey, cancellationToken);
            var response = await this.UncheckGetNoteVersionAsync(token, noteId, cancellationToken);

            // レスポンスが大量のJSONかもしれないので、きちんとレスポンスしておく
            server.ResponseOnTaskCompleted(response);

            if (response == null)
            {
                throw new WebException();
            }

            // The finally disposes the response after any branch, including the throws.
            try
            {
                switch (response.StatusCode)
                {
                    case HttpStatusCode.Ok:
                        {
                            var json = await response.Content.ReadAsStringAsync();
                            var jsonObject = JsonObject.Parse(json);
                            // GetNumber returns a double, so versions above 2^53
                            // (9,007,199,254,740,992) may not come back exactly; the cast to long
                            // drops any fraction.
                            return (long)jsonObject["data"].GetNumber();
                        }

                    case HttpStatusCode.NotFound:
                        throw new FileNotFoundException();

                    case HttpStatusCode.Forbidden:
                        throw new UnauthorizedAccessException();

                    case HttpStatusCode.PreconditionFailed: // Too Many Versions
                        throw new InvalidOperationException();

                    default:
                        throw new WebException();
                }
            }
            finally
            {
                response.Dispose();
            }
        }

		// from RemoteClientService.NotesAndAttachmentLayers.cs
        /// <summary>
        /// This is the required-sign-in variant. Every status except 200 becomes an exception.
        /// </summary>
        public async Task<IResponseInformation> DownloadNoteAsync(ISignedInUserCore user, long noteId, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // トークンの取得
            // ※ 取得には時間がかかるため、CancellationTokenが設定されます
            var token = await SignInHelpers.RequireTokenAsync(user.Yid, user.AccessKey, cancellationToken);

            var response = await this.UncheckDownloadNoteAsync(token, noteId, storageFile, cancellationToken, progress);

            // 返却を待たないように
            server.ResponseOnTaskCompleted(response);

            if (response == null)
            {
                throw new WebException();
            }

            using (response)
            {
                switch (response.StatusCode)
                {
                    case HttpStatusCode.Ok:
                        return ResponseInformation.CreateResponseInformation(response);

                    case HttpStatusCode.NotFound:
                        // not found.
                        throw new FileNotFoundException();

                    case HttpStatusCode.Forbidden:
                        // access denied.
                        throw new UnauthorizedAccessException();

                    case HttpStatusCode.PreconditionFailed: // Too Many Versions
                        throw new InvalidOperationException();

                    default:
                        throw new WebException();
                }
            }
        }

		// from RemoteClientService.AllRecentlySubmittedFiles.cs
        /// <summary>
        /// 提出室を情報をパースする。（以下の仕様適用済み）
        /// ＊　Web 側のタイム・スタンプをローカルのものと同期しているため、リクエスト時（リゾース URL に）時刻を渡すことで無駄なファイルを取得しないようにする。
        /// </summary>
        /// <param name="response">通信結果。</param>
        /// <param name="courseId">コース ID。</param>
        /// <param name="cancellationToken">キャンセルトークン。</param>
        /// <returns>ドキュメント URL コレクション。</returns>
        private static async Task<List<RecentSubmittedDocument>> PerseAllRecentlySubmittedFilesAsync(HttpResponseMessage response, long courseId, CancellationToken cancellationToken)
        {
            // The status check throws before the body is read; there is no catch in this parser,
            // so failures reach the caller's try.
            response.EnsureSuccessStatusCode();

            string text = await response.ReadAsUtf8StringAsync(cancellationToken);
            var rows = from kvp in PerseKvPairs(text)
                       where kvp.Value.StartsWith("<a href")
                       select kvp;
            List<RecentSubmittedDocument> list = rows.Select(kvp =>
            {
                // The lookbehind needs "<a", whitespace, "href=" and an optional quote; the lazy
                // group then runs up to the next quote. Example: <a href="/f?sid=3&amp;n=1">
                // captures /f?sid=3&amp;n=1.
                var match = Regex.Match(kvp.Value, "(?<=<a\\s+href=['\"]?)(.*?)(?=['\"])");
                if (!match.Success)
                    throw new InvalidOperationException("提出ｹｸﾄﾑｼｯｽｰに記存しているドキュメント URL が不正です。");
                // The captured value is HTML-encoded inside the page, so entities such as "&amp;"
                // must be decoded before the query string can be read.
                var rawurlstring = HttpUtility.HtmlDecode(match.Value);
                // Continuing the example, the decoded /f?sid=3&n=1 is made absolute by
                // MakeRemoteBaseUriString before its query is read.
                var uri = new Uri(BaseUriHelper.MakeRemoteBaseUriString(rawurlstring));
                // sid "3" becomes submission number 3; a URL without sid passes null to
                // long.Parse, which throws ArgumentNullException and ends the whole list.
                var submissionNumber = HttpUtility.ParseQueryString(uri.Query)?["sid"];
                return new RecentSubmittedDocument(courseId, long.Parse(submissionNumber), uri);
            }).ToList();
            return list;
        }

		// from RemoteClientService.AllRecentlySubmittedFiles.cs
        /// <summary>
        /// 汎用通信処理です。
        /// </summary>
        /// <param name="userToken">ユーザー認可トークン。</param>
        /// <param name="cancelToken">キャンセル通知。</param>
        /// <returns>通信結果。</returns>
        private async Task<HttpResponseMessage> PrepareSessionAsync(SignedInToken userToken, CancellationToken cancelToken)
        {
            // Forwards to SignInAsync, so preparing a session and signing in send the same
            // request.
            return await this.SignInAsync(userToken, cancelToken);
        }

		// from RemoteClientService.AllRecentlySubmittedFiles.cs
        /// <summary>
        /// 汎用通信処理です。
        /// </summary>
        /// <param name="userToken">ユーザー認可トークン。</param>
        /// <param name="cancelToken">キャンセル通知。</param>
        /// <returns>通信結果。</returns>
        private async Task<HttpResponseMessage> SignInAsync(SignedInToken userToken, CancellationToken cancelToken)
        {
            // The client, its user agent and its Basic Authorization header are set up only while
            // _httpClient is null; later calls reuse that client and header whatever token they
            // pass.
            if (_httpClient == null)
            {
                var filter = new HttpBaseProtocolFilter();

                _httpClient = new LoggingHttpClient(filter);
                _httpClient.DefaultRequestHeaders.UserAgent.Add(new HttpProductInfoHeaderValue("quatatix"));
                // The header value is built from the token's UserId and SessionKey.
                _httpClient.DefaultRequestHeaders.Authorization = new HttpCredentialsHeaderValue("Basic", WebAccessHelper.MakeBasicAuthenticationHeaderToken(userToken.UserId, userToken.SessionKey));
                await ApplyBasicAuthenticationToHttpClientAsync(_httpClient, userToken, cancelToken);
            }
            // Each call sends a GET to _baseUri and returns the response; the callers dispose it,
            // most of them at once.
            return await _httpClient.ClientGetAsync(new Uri(_baseUri), cancelToken);
        }

		// from RemoteClientService.SubmissionSettings.cs
		/// <summary>
		/// Loads one page of a course's submission timeline. A null beforeTimestamp requests the
		/// newest page; otherwise only entries earlier than that time are requested, so paging
		/// passes the oldest time already loaded.
		/// </summary>
		public async Task<RemoteTimeline> ListSubmissionTimelineAsync(
			ISignedInUserCore user,
			DateTimeOffset? beforeTimestamp,
			long courseId,
			long currentSubmissionNumber,
			CancellationToken cancellationToken)
		{
			// The lambda receives the token chosen by RunPersonalUserFunctionAsync and builds the
			// URI and Authorization header from it.
			using (var response = await this.RunPersonalUserFunctionAsync(
				(userToken, cancelToken) =>
				{
					// before is given in Unix seconds here, while the submission-file calls send
					// Unix milliseconds.
					var uri = beforeTimestamp == null
						? ServerApiUriBuilder.GetSignedInServerApiUri(
							userToken.ServerInformation,
							"/api/courses/{0}/submissions",
							courseId)
						: ServerApiUriBuilder.GetSignedInServerApiUri(
							userToken.ServerInformation,
							"/api/courses/{0}/submissions?before={1}",
							courseId,
							beforeTimestamp.Value.ToUnixTimeSeconds());

					var request = new HttpRequestMessage(HttpMethod.Get, uri);
					// The token goes in the Authorization header with the "Token" scheme rather
					// than in the query string.
					request.Headers.Authorization = new HttpCredentialsHeaderValue("Token", userToken.AuthToken);

					// ResponseHeadersRead lets SendAsync complete once the headers arrive; the
					// parser reads the body afterwards.
					return this._httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead).AsTask(cancelToken);
				},
				user,
				cancellationToken))
			{
				this.EnsureSuccessStatusCode(response);
				return await PerseSubmissionTimelineAsync(user, response, currentSubmissionNumber, cancellationToken);
			}
		}

		// from RemoteClientService.UserFunctionRunners.cs
        /// <summary>
        /// Builds categories, each with its subjects and each subject with its user groups; a
        /// missing "subjects" or "user_groups" key leaves that level built with the shorter
        /// constructor.
        /// </summary>
        private static async Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> CreateCoursesAsync(HttpResponseMessage response, CancellationToken cancellationToken)
        {
            // The reply must be a JSON array at the top level; JsonArray.Parse throws otherwise.
            string responseText = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
            JsonArray categoryArray = JsonArray.Parse(responseText);

            var list = new List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>();
            foreach (var item in categoryArray)
            {
                var jsonObject = item.GetObject();

                // A missing id becomes 0 through the default argument.
                long id = jsonObject.SafeGetNamedInt64("id", 0);

                string name = jsonObject.SafeGetNamedString("name", null);
                var courseCategory = new RemoteCourseCategory<RemoteSubject, RemoteUserGroup>(
                    new RemoteId(id), name);

                // Without a "subjects" key the category keeps the two-argument constructor and has
                // no subject list.
                if (jsonObject.ContainsKey("subjects"))
                {
                    var subjectArray = jsonObject.GetNamedArray("subjects", null);
                    var subjects = new List<RemoteSubject>();

                    foreach (var subjectValue in subjectArray)
                    {
                        var subjectObject = subjectValue.GetObject();

                        long subjectId = subjectObject.SafeGetNamedInt64("id", 0);
                        
                        string subjectName = subjectObject.SafeGetNamedString("name", null);
                        var subject = new RemoteSubject(new RemoteId(subjectId), subjectName);

                        if (subjectObject.ContainsKey("user_groups"))
                        {
                            var groupArray = subjectObject.GetNamedArray("user_groups", null);
                            var groups = new List<RemoteUserGroup>();

                            foreach (var groupValue in groupArray)
                            {
                                var groupObject = groupValue.GetObject();

                                // Groups whose id is missing or 0 are skipped: ids [0, 12] give
                                // one group, 12.
                                var groupIdNumber = groupObject.SafeGetNamedNumber("id", 0);
                                if (groupIdNumber == 0) continue;
                                var groupId = new RemoteId((long)groupIdNumber);

                                var groupName = groupObject.SafeGetNamedString("name", null);
                                groups.Add(new RemoteUserGroup(groupId, groupName));
                            }

                            // A new RemoteSubject replaces the one built above so that it carries
                            // the groups.
                            subject = new RemoteSubject(subject.Id, subject.Name, groups);
                        }

                        subjects.Add(subject);
                    }

                    // The category is rebuilt with the same id and name plus the collected
                    // subjects.
                    courseCategory = new RemoteCourseCategory<RemoteSubject, RemoteUserGroup>(
                        courseCategory.Id, courseCategory.Name, subjects);
                }

                list.Add(courseCategory);
            }

            return list;
        }

		// from RemoteClientService.MaterialBoxUpload.cs
		private static async Task<RemoteTimeline> ReadTimelineAsync(ISignedInUserCore user, HttpResponseMessage response,
			CancellationToken cancellationToken)
		{
			var responseBody = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
			// The whole body is logged at debug level.
			Log.Debug(responseBody);

			JsonObject root;
			// Text that is not a JSON object gives default(RemoteTimeline) instead of an
			// exception.
			if (!JsonObject.TryParse(responseBody, out root)) return default(RemoteTimeline);
			var array = root.SafeGetNamedArray("feeds");

			Func<IJsonValue, RemoteDocumentActivity> entityActivityFromJsonValue = entry =>
			{
				JsonObject map = entry.SafeGetObject(default(JsonObject));
				long id = map.SafeGetNamedInt64("id");
				string extension = map.SafeGetNamedFileExtension("extension");
				long authorId = map.SafeGetNamedInt64("author_id");
				DateTimeOffset timestamp = map.SafeGetNamedDateTimeOffset("timestamp");
				JsonArray sharedWith = map.SafeGetNamedArray("shared_with", default(JsonArray));
				bool isRead = map.SafeGetNamedBoolean("is_read");
				int pageCount = map.SafeGetNamedInt32("page_count");
				// The signed-in user's personal id is captured for ordering the shared-with list.
				long signedInSerial = user.PersonalUser.Id;

				// OrderByDescending on a bool puts true first and keeps the rest in order: [4, 9,
				// 2] with signed-in id 9 becomes [9, 4, 2]. The ordering runs only when the
				// sequence is enumerated.
				var sortedPrivateAttendants = sharedWith
					.Select(value => value.SafeGetInt64())
					.OrderByDescending(value => value == signedInSerial);
				// Every activity is created with DocumentAttachment.Static.
				return new RemoteDocumentActivity(
					timestamp,
					id, extension, pageCount,
					authorId, sortedPrivateAttendants,
					DocumentAttachment.Static, isRead);
			};

			// array.Select is passed unevaluated, so each activity is built when the timeline
			// enumerates it.
			return new RemoteTimeline(array.Select(entityActivityFromJsonValue));
		}

		// from RemoteClientService.AnnotationSnapshotAndPackages.cs
        /// <summary>
        /// The public entry delegates to the Try variant and returns its id.
        /// </summary>
        public Task<long> SendBackDocumentAsync(ISendBackUploadPackage uploadPackage, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress, ISignedInUserCore user)
        {
            // This overload takes the user last; the overload taking the user first builds its
            // request itself.
            return TrySendBackDocumentAsync(uploadPackage, cancellationToken, progress, user);
        }

        /// <summary>
        /// Renews the signed-in user's token and saves the user. It returns a new user object only
        /// when the server reports a different user type; every other path returns null, with user
        /// updated in place or left as it was.
        /// </summary>
        public async Task<ISignedInUserCore> RefreshSignedInUserIfPossibleAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            if (user.IsGenericUser)
            {
                if (!user.IsPersonalized)
                {
                    // A generic user that is not personalized gets no request at all.
                    return null;
                }

                // The semaphore keeps this renewal from running alongside a sign-in or another
                // renewal.
                using (await ConcurrentRestrictor.WaitAsync(this._tokenSemaphore, cancellationToken))
                {
                    Log.Info("Start");

                    HttpResponseMessage response = null;
                    try
                    {
                        response = await this.UnsafeRunWithAutoRenewalGenericTokenAsync
                            (
                                (SignedInToken userToken, CancellationToken canceltoken) =>
                                {
                                    // The user-groups-by-token URI carries the auth token.
                                    Uri apiUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, Constants.Resource.Api.UserGroupsByTokenFormat, userToken.AuthToken);

                                    return this._httpClient.HookGetAsync(apiUri, cancellationToken);
                                },
                                user,
                                cancellationToken
                            );
               
                        // A non-success status returns null without changing user.
                        if (!this.IsSuccessStatusCode(response))
                        {
                            return null;
                        }

                        Log.Info("Succeeded");

                        string json = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);

                        JsonObject tokenJsonObject = JsonObject.Parse(json);

                        SignedInToken token = CreateSignedInTokenFromTokenJson(user.ServerInformation, tokenJsonObject);
                    
                        RemoteUser remoteUser = CreateUserFromTokenJson(user.GenericUser.SignInId.Domain, tokenJsonObject);

                        string schoolName = tokenJsonObject.SafeGetNamedString("school_name");

                        bool isMaster = tokenJsonObject.SafeGetNamedBoolean("is_master", false);
                        // The reply describes a master account, which this path rejects, so
                        // nothing is renewed or saved.
                        if (isMaster)
                        {
                            Log.Warn("Personal user expected.");

                            return null;
                        }

                        long documentGroupId = tokenJsonObject.SafeGetNamedInt64("school_document_group_id");
                        long favoriteDocumentGroupId = tokenJsonObject.SafeGetNamedInt64("teacher_document_group_id");

                        // Only the personal token of the generic user is renewed, then the whole
                        // user is saved.
                        user.RenewalPersonalToken(schoolName, token, remoteUser, documentGroupId, favoriteDocumentGroupId);
                        
                        await this._serverInformationProvider.SaveSignedInUserAsync(user);

                        return null;
                    }
                    finally
                    {
                        response?.Dispose();
                    }
                }
            }
            else
            {
                using (await ConcurrentRestrictor.WaitAsync(this._tokenSemaphore, cancellationToken))
                {
                    Log.Info("Start");

                    HttpResponseMessage response = null;
                    ISignedInUserCore renewedUser = null;
                    try
                    {
                        SignedInToken token = user.GetPersonalToken();
                        string serverInformation = token.ServerInformation;
                        SignedInUserCredential credential = user.SignInCredential;

                        // The POST runs inside _networkStatusMonitor.RunWithAutoRetryAsync, with a
                        // body built by CreatePasswordOperator from the normalized id name and the
                        // password.
                        response = await this._networkStatusMonitor.RunWithAutoRetryAsync
                        (
                            () => this._httpClient.HookPostAsync
                            (
                                ServerApiUriBuilder.GetServerApiUri(serverInformation, Constants.Resource.Api.TokenFormat),
                                OAuthTokenRequestOperator.CreatePasswordOperator
                                (
                                    credential.Id.NormalizedIdName,
                                    credential.Password
                                ),
                                cancellationToken
                            ),
                            cancellationToken
                        );
                        if (!this.IsSuccessStatusCode(response))
                        {
                            return null;
                        }

                        Log.Info("Succeeded");

                        string json = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);

                        JsonObject tokenJsonObject = JsonObject.Parse(json);

                        // The token variable is replaced by the one parsed from the reply.
                        token = CreateSignedInTokenFromTokenJson(serverInformation, tokenJsonObject);

                        RemoteUser remoteUser = CreateUserFromTokenJson(credential.Id.Domain, tokenJsonObject);

                        string schoolName = tokenJsonObject.SafeGetNamedString("school_name");

                        bool isMaster = tokenJsonObject.SafeGetNamedBoolean("is_master", false);
                        long documentGroupId = tokenJsonObject.SafeGetNamedInt64("school_document_group_id");
                        long favoriteDocumentGroupId = tokenJsonObject.SafeGetNamedInt64("teacher_document_group_id");

                        // is_master differing from IsGenericUser means the account type changed: a
                        // new user is built and saved, the old one invalidated, and the new one
                        // returned.
                        if (isMaster != user.IsGenericUser)
                        {
                            renewedUser = SignedInUser.Create(token, schoolName, remoteUser, credential.Password, isMaster, documentGroupId, favoriteDocumentGroupId);

                            await this._serverInformationProvider.SaveSignedInUserAsync(renewedUser);

                            user.Invalidate();

                            return renewedUser;
                        }
                        else
                        {
                            // Same type as before: the matching token kind is renewed on the same
                            // object, which is then saved.
                            if (isMaster)
                            {
                                user.RenewalGenericToken(schoolName, token, remoteUser, documentGroupId, favoriteDocumentGroupId);

                                await this._serverInformationProvider.SaveSignedInUserAsync(user);

                                return null;
                            }
                            else
                            {
                                user.RenewalPersonalToken(schoolName, token, remoteUser, documentGroupId, favoriteDocumentGroupId);

                                await this._serverInformationProvider.SaveSignedInUserAsync(user);

                                return null;
                            }
                        }
                    }
                    finally
                    {
                        response?.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Returns a usable personal token, renewing it when expired. Generic users renew through
        /// the Login URI with their auth token; personal users sign in again with their stored
        /// credential.
        /// </summary>
        private async Task<SignedInToken> RenewalPersonalTokenAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            if (user.IsGenericUser)
            {
                using (await ConcurrentRestrictor.WaitAsync(_tokenSemaphore, cancellationToken))
                {
                    // Expiry is checked again inside the semaphore, so callers that waited behind
                    // a renewal get the fresh token without another request.
                    SignedInToken token0 = user.GetPersonalToken();
                    if (!token0.IsExpired)
                    {
                        return token0;
                    }

                    Log.Info("Start");

                    using (HttpResponseMessage response = await UnsafeRunWithAutoRenewalGenericTokenAsync(
                        async (token, ct) =>
                        {
                            Log.InfoFormat("UnsafeRunWithAutoRenewalGenericTokenAsync().func: requestUri={0}", token.ServerInformation.Login);

                            // A new client with read and write caching turned off is created for
                            // this request instead of the shared _httpClient.
                            HttpClient httpClient = _httpClientFactory.Create(new HttpBaseProtocolFilter()
                            {
                                CacheControl =
                                {
                                    ReadBehavior = HttpCacheReadBehavior.NoCache,
                                    WriteBehavior = HttpCacheWriteBehavior.NoCache,
                                },
                            });
                            // The form sends the current culture name, such as "ja-JP", as lang,
                            // together with the auth token.
                            var requestMessage = new HttpRequestMessage()
                            {
                                RequestUri = token.ServerInformation.Login,
                                Method = HttpMethod.Post,
                                Content = new HttpFormUrlEncodedContent(new Dictionary<string, string>()
                                {
                                    { "lang", CultureInfo.CurrentCulture.Name },
                                    { "token", token.AuthToken },
                                }),
                            };

                            // ConfigureAwait(false) lets the continuation run on any thread.
                            return await httpClient.UncheckedSendRequestAsync(requestMessage, HttpCompletionOption.ResponseHeadersRead, ct).ConfigureAwait(false);
                        },
                        user,
                        cancellationToken))
                    {
                        // A failing status throws before the token is parsed.
                        this.EnsureSuccessStatusCode(response);

                        Log.Info("Succeeded");
                        string responseStrings = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                        // A fixed text is logged in place of the reply, which holds the token.
                        Log.Debug("(token response omitted)");

                        var o = JsonObject.Parse(responseStrings);
                        SignedInToken token = CreateSignedInTokenFromTokenJson(user.ServerInformation, o);
                        RemoteUser remoteUser = CreateUserFromTokenJson(user.GenericUser.SignInId.Domain, o);

                        string schoolName = o.SafeGetNamedString("school_name", null);
                        // A master account throws InvalidUserTypeException here, before anything
                        // is renewed or saved.
                        if (o.SafeGetNamedBoolean("is_master", false) == true)
                        {
                            throw new InvalidUserTypeException("Not personal user.");
                        }

                        long schoolDocumentGroupId = o.SafeGetNamedInt64("school_document_group_id", 0);
                        long teacherDocumentGroupId = o.SafeGetNamedInt64("teacher_document_group_id", 0);
                        user.RenewalPersonalToken(schoolName, token, remoteUser, schoolDocumentGroupId, teacherDocumentGroupId);
                        await _serverInformationProvider.SaveSignedInUserAsync(user); // 他にサインアップ中の情報を保存するのでS(R)IUが保存する
                        // The token is read back from user after renewal rather than taken from
                        // the parsed value.
                        return user.GetPersonalToken();
                    }
                }
            }

            // パーソナルなら、ログインを行うことで情報を復帰させる
            using (await ConcurrentRestrictor.WaitAsync(_tokenSemaphore, cancellationToken))
            {
                SignedInToken token0 = user.GetPersonalToken();
                // Same check as the generic branch: an unexpired token is returned without a
                // request.
                if (token0.IsExpired)
                {
                    Log.Info("Start");

                    ServerInformation serverInformation = token0.ServerInformation;
                    Credential credential = user.SignInCredential;

                    try
                    {
                        // The two-step form sign-in is reused; this using disposes its response.
                        using (HttpResponseMessage response = await UncheckSignInAsync(serverInformation, credential, cancellationToken))
                        {
                            this.EnsureSuccessStatusCode(response);

                            Log.Info("Succeeded");
                            string responseStrings = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                            Log.Debug("(token response omitted)");
                            var o = JsonObject.Parse(responseStrings);
                            SignedInToken token = CreateSignedInTokenFromTokenJson(serverInformation, o);
                            RemoteUser user0 = CreateUserFromTokenJson(credential.Id.Domain, o);

                            string schoolName = o.SafeGetNamedString("school_name", null);
                            if (o.SafeGetNamedBoolean("is_master", false) == true)
                            {
                                throw new InvalidUserTypeException("Not personal user.");
                            }

                            long schoolDocumentGroupId = o.SafeGetNamedInt64("school_document_group_id", 0);
                            long teacherDocumentGroupId = o.SafeGetNamedInt64("teacher_document_group_id", 0);
                            user.RenewalPersonalToken(schoolName, token, user0, schoolDocumentGroupId, teacherDocumentGroupId);
                            await _serverInformationProvider.SaveSignedInUserAsync(user); // 他にサインアップ中の情報を保存するのでS(R)IUが保存する
                            return user.GetPersonalToken();
                        }
                    }
                    catch (Exception ex) when (ex.HResult == HResults.HTTP_E_STATUS_DENIED)
                    {
                        // HTTP_E_STATUS_DENIED becomes a SignedOutException with persistence
                        // false; other exceptions pass through unchanged.
                        throw new SignedOutException(persistence: false, message: "Failed to renewal token.", innerException: ex);
                    }
                }
                else
                {
                    return token0;
                }
            }
        }

        /// <summary>
        /// Copies a document into a course by posting multipart data and returns the reply's
        /// document_id, or 0 when the reply is not JSON or lacks the key.
        /// </summary>
        public async Task<long> SendBackDocumentAsync(ISignedInUserCore user, ISendBackUploadPackage uploadPackage,
            CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            using (var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
                {
                    // The capability check throws before any request when the server lacks the
                    // minimum upload path.
                    var compatibilityResult = userToken.EnsureCapability(
                        ServerCompatibilityRequirement.DocumentSendbackMinimUploadPath);
                    compatibilityResult.EnsureOk();

                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
                        "/api/courses/{0}/copy_document", uploadPackage.CourseId);
                    // The auth token travels as a form field here, and page_count is written with
                    // invariant digits.
                    var multipart = new HttpMultipartFormDataContent
                    {
                        { new HttpStringContent(userToken.AuthToken), "auth_token" },
                        { new HttpStringContent(uploadPackage.FrameCount.ToString(CultureInfo.InvariantCulture)), "page_count" }
                    };

                    if (uploadPackage.PageHasAnnotations.IsNotEmpty())
                    {
                        var obj = new JsonObject();
                        var array = uploadPackage.PageHasAnnotations.ToList();
                        for (var currentPage = 0; currentPage < array.Count; currentPage++)
                        {
                            // Keys are Page0, Page1 and so on: [true, false] gives
                            // {"Page0":true,"Page1":false}.
                            obj["Page" + currentPage] = JsonValue.CreateBooleanValue(array[currentPage]);
                        }
                        multipart.Add(new HttpStringContent(obj.ToString()), "lecture_contents_meta");
                    }

                    // Progress is reported through HookPostAsync during the upload.
                    return await _httpClient.HookPostAsync(uri, multipart, cancelToken, progress);
                },
                user, cancellationToken))
            {
                EnsureSuccessStatusCode(response);
                var responseAsString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(responseAsString);
                JsonObject json;
                if (!JsonObject.TryParse(responseAsString, out json))
                {
                    return 0;
                }
                var documentId = json.SafeGetNamedInt64("document_id", 0);
                return documentId;
            }
        }

        /// <summary>
        /// Reads "oldest" (false when missing) and turns each entry of "documents" (empty when
        /// missing) into an activity through RemoteDocumentActivity.Perse.
        /// </summary>
        static async Task<RemoteTimeline> PerseShareTimelineAsync(ISignedInUserCore user, HttpResponseMessage response, CancellationToken cancellationToken)
        {
            var s = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
            Log.Debug(s);
            var json = JsonObject.Parse(s);
            var oldest = json.SafeGetNamedBoolean("oldest", false);
            IEnumerable<RemoteDocumentActivity> acts =
                json.SafeGetNamedArray("documents", new JsonArray())
                    .Select(v => RemoteDocumentActivity.Perse(v, user));

            var result = new RemoteTimeline(oldest, acts);
            return result;
        }

        /// <summary>
        ///     <para>タイムラインエントリを指定したIDの前後で返します。</para>
        ///     <para>Gets timeline entries before or after the entry with the given ID if it has.</para>
        /// </summary>
        /// <param name="courseId">リストを取得するコースのID。 Gets entries of the course with this ID.</param>
        /// <param name="queryId">エントリのID。nullの場合は最新を取得。 The ID of the entry. if null, gets latest entries.</param>
        /// <param name="queryAfter">trueの場合はIDより新しいエントリを取得。 If true, gets the entries newer than the ID.</param>
        /// <param name="user">取得処理の実行者。 The user of this method.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>タイムラインエントリの情報群。 Timeline information.</returns>
        /// <exception cref="NotSupportedServerVersionApiException">サーバAPIバージョン12が必要です。Required server api version 12.</exception>
        public async Task<Timeline2> ListTimelineEntriesAsync(ISignedInUserCore user, long courseId, long? queryId, bool? queryAfter, CancellationToken cancellationToken)
        {
            using (var response = await RunPersonalUserFunctionAsync(
                async (userToken, cancelToken) =>
                {
                    // The check runs inside the lambda, so an unsupported server throws before any
                    // request is sent.
                    var capabilities = userToken.GetCapabilities();
                    if (!capabilities.IsQuickSendbackSupported)
                    {
                        throw new NotSupportedServerVersionApiException("Required server api version 12.");
                    }
                    // The auth token is placed in the query string for this call.
                    var path = new StringBuilder(string.Format("/api/courses/{0}/timeline_entries?auth_token={1}", courseId, userToken.AuthToken));
                    if (queryId.HasValue)
                    {
                        // A null queryAfter counts as false: queryId 120 with queryAfter null or
                        // false adds "&before=120", with true "&after=120"; a null queryId adds
                        // nothing and fetches the newest entries.
                        if (queryAfter ?? false)
                        {
                            path.Append(string.Format("&after={0}", queryId.Value));
                        }
                        else
                        {
                            path.Append(string.Format("&before={0}", queryId.Value));
                        }
                    }
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, path.ToString());
                    return await HttpAccessExtension.HookGetAsync(_httpClient, uri, cancelToken);
                }, user, cancellationToken))
            {
                this.EnsureSuccessStatusCode(response);
                // The server clock is taken from the response before the body is read.
                var serverClock = ServerClock.CreateFromHttpResponceMessage(response);
                var s = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                Log.Debug(s);
                var json = JsonObject.Parse(s);
                var timelineResult = ApiV2TimelineEntriesResult2.Perse(json, user);
                // HasNext is false in every result of this method.
                return new Timeline2
                {
                    HasNext = false,
                    Source = timelineResult.TimelineEntries.Select(v => (ITimelinEntry2)new ApiV1TimelineEntry2(v)),
                    ServerClock = serverClock,
                };
            }
        }

		// from RemoteClientService.cs
		/// <summary>
		/// Reads server time from the Date header of a HEAD request. A non-success status or an
		/// unparsable date gives null rather than an exception.
		/// </summary>
		public async Task<DateTimeOffset?> QueryServerDateAsync(CancellationToken cancellationToken)
		{
			// Sends a HEAD request to the DevStatus service URI, so no body is transferred.
			using (var request = new HttpRequestMessage(HttpMethod.Head, _resourceLoader.GetServiceUri(ServiceUris.DevStatus)))
			{
				using (cancellationToken.Register(request.Abort))
				using (var response = await _httpClient.SendAsync(request).AsTask(cancellationToken))
				{
					// The status is reported before the success check, so failures are recorded
					// too.
					_serverStatus.NotifyStatusCode(response.StatusCode);

					if (!response.IsSuccessStatusCode)
						return null;

					var dateString = response.Headers["Date"];
					DateTime utcDate;
					// "r" is the RFC 1123 pattern; AssumeUniversal with AdjustToUniversal gives a
					// UTC DateTime, which then becomes an offset of zero.
					if (!DateTime.TryParseExact(dateString, "r", NumberFormatInfo.InvariantInfo, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out utcDate))
						return null;

					return new DateTimeOffset(utcDate, TimeSpan.Zero);
				}
			}
		}
        /// <summary>
        /// Reports screen-sharing preparation through the personal-user runner, posting {"state":1}
        /// as the JSON body.
        /// </summary>
        public async Task NotifyScreenSharingPreparingAsync(long courseId, string screenId,
            ISignedInUserCore user, CancellationToken cancellationToken)
        {
            Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> taskFunc =
                (userToken, cancelToken) =>
                {
                    // Placeholder {0} is the auth token and goes in the query, while {1} and {2}
                    // put the course and screen ids in the path.
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(
                        userToken.ServerInformation, "/api/courses/{1}/screen_sharing/{2}/preparing?auth_token={0}",
                        userToken.AuthToken, courseId, screenId);
                                        
                    // The URI is built before the capability check, but no request goes out when
                    // the server lacks screen sharing.
                    var capabilities = userToken.GetCapabilities();
                    if (capabilities.IsScreenSharingSupported == false)
                    {
                        throw new NotSupportedServerVersionApiException();
                    }

                    var content = new JsonObject
                    {
                        {"state", JsonValue.CreateNumberValue(1)}
                    };
                    // MutableHttpJsonContent wraps the JsonObject as the request body.
                    return _httpClient.HookPostAsync(uri, new MutableHttpJsonContent(content), cancelToken);
                };

            // With ConfigureAwait(false) the status check may run off the caller's context; the
            // using disposes the response after it.
            using (var response = await RunPersonalUserFunctionAsync(taskFunc, user,
                 cancellationToken).ConfigureAwait(false))
                this.EnsureSuccessStatusCode(response);
        }
    }
}
