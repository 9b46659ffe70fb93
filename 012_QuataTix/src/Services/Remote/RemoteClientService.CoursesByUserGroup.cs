/*
 * Fetches a signed-in user's course list from the server, as teacher or as student, and turns the
 * JSON reply into course categories. Each public Try method hands a request delegate to
 * RunPersonalUserFunctionAsync, which supplies the user's token, then checks the status and parses
 * the body. A non-success status, or any failure other than cancellation or sign-out, yields null,
 * so callers must treat null as "not available" rather than as an empty list.
 */
using System;
using System.Collections.Generic;
using Windows.Data.Json;
using System.Threading;
using System.Threading.Tasks;
using Windows.Web.Http;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Exceptions;
using QuataTix.Models.Remote;

namespace QuataTix.Services.Remote
{
	/// <summary>
	/// Provides service to access data on the server.
	/// </summary>
	public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
	{
		/// <summary>
		/// Gets a list of courses(teacher).
		/// </summary>
		/// <param name="user">A representing a user.</param>
		/// <param name="archive">A value indicates including archived course.</param>
		/// <param name="cancellationToken">The cancellation token.</param>
		/// <returns>The task object result returns A list of courses. The task object can raise some exceptions.</returns>
		public async Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> TryListCoursesForTeacherAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken)
		{
			try
			{
				// The lambda captures archive, and RunPersonalUserFunctionAsync passes in the
				// token for this user.
				var response = await RunPersonalUserFunctionAsync((userToken, cancelToken) =>
					UncheckListCoursesForTeacherAsync(userToken, archive, cancelToken), user, cancellationToken);
				using (response)
				{
					if (!IsSuccessStatusCode(response))
						return null;
					return await PerseCoursesGroupBySubjectAsync(response, cancellationToken);
				}
			}
			catch (OperationCanceledException) { throw; }
			catch (SignedOutException) { throw; }
			catch (Exception ex)
			{
				// Cancellation and sign-out are rethrown above so callers can react to them;
				// anything else, such as a JsonArray.Parse failure on malformed text, is logged
				// and turned into null.
				Log.Warn(ex);
				return null;
			}
		}

		/// <summary>
		/// Builds the student endpoint with the auth token in the query string and sends a GET; the
		/// status code is checked by the caller, not here.
		/// </summary>
		async Task<HttpResponseMessage> UncheckListCoursesForStudentAsync(
			SignedInToken userToken, bool archive, CancellationToken cancelToken)
		{
			Uri endpoint;
			// Archived and current courses come from separate endpoints, chosen by this flag.
			if (archive)
			{
				endpoint = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
					"/api/courses/archive/student?auth_token={0}", userToken.AuthToken);
			}
			else
			{
				endpoint = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
					"/api/courses/student?auth_token={0}", userToken.AuthToken);
			}
			return await _httpClient.HookGetAsync(endpoint, cancelToken);
		}

		/// <summary>
		/// 受講生のコースの一覧を非同期に実行します。
		/// </summary>
		/// <param name="user">ユーザを表します。</param>
		/// <param name="archive">アーカイブされたコースの扱いを設定します。</param>
		/// <param name="cancellationToken">タスクをキャンセルするためのキャンセルトークン。</param>
		/// <returns>方針を返すタスクオブジェクト。タスクオブジェクトは例外をスローします。</returns>
		public async Task<List<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>>>
		TryListCoursesForStudentAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken)
		{
			try
			{
				var response = await RunPersonalUserFunctionAsync((userToken, cancelToken) =>
					UncheckListCoursesForStudentAsync(userToken, archive, cancelToken), user, cancellationToken);
				// Disposing here releases the response on the early null return as well as after
				// parsing.
				using (response)
				{
					if (!IsSuccessStatusCode(response))
						return null;
					return await PerseCoursesGroupByUserGroupAsync(response, cancellationToken);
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
		/// Expects a top-level JSON array of user groups, each with a courses array, and builds one
		/// category per group holding its courses.
		/// </summary>
		static async Task<List<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>>>
			PerseCoursesGroupByUserGroupAsync(
				HttpResponseMessage response, CancellationToken cancellationToken)
		{
			// The cancellation token is honoured while reading the body as well as inside both
			// loops.
			var responseContent = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
			Log.Debug(responseContent);

			var array = JsonArray.Parse(responseContent);
			var result = new List<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>>();
			foreach (var item in array)
			{
				cancellationToken.ThrowIfCancellationRequested();

				var groupObject = item.SafeGetObject();
				if (groupObject == null) continue;
				var groupId = groupObject.SafeGetNamedInt64("user_group_id");
				// A zero group id makes the whole entry be skipped, so a group with user_group_id
				// 0 and three courses contributes nothing.
				if (groupId == 0) continue;
				var groupName = groupObject.SafeGetNamedString("user_group_name");
				var group = new RemoteCourseCategory<RemoteUserGroup, RemoteSubject>(
					new RemoteUserGroup(groupId, groupName));

				foreach (var course in groupObject.SafeGetNamedArray("courses"))
				{
					cancellationToken.ThrowIfCancellationRequested();

					var courseObject = course.SafeGetObject();
					if (courseObject == null) continue;
					var courseId = courseObject.SafeGetNamedInt64("course_id");
					var subjectId = courseObject.SafeGetNamedInt64("subject_id");
					// Both ids must be nonzero; subject name and timestamp are taken as read.
					if (courseId == 0 || subjectId == 0) continue;
					var subjectName = courseObject.SafeGetNamedString("subject_name");
					var timestamp = courseObject.SafeGetNamedDateTimeOffset("timestamp");
					group.Add(new RemoteCourse<RemoteSubject>(
						courseId, timestamp, new RemoteSubject(subjectId, subjectName)));
				}

				// A group is still added when every course in it was skipped, leaving an empty
				// category.
				result.Add(group);
			}
			return result;
		}
	}
}
