/*
 * Lists a signed-in user's courses from the server: teacher courses grouped by subject, and
 * student courses grouped by user group. Each public method passes a request delegate to
 * RunPersonalUserFunctionAsync, which supplies the user's token to that delegate. The method then
 * checks the status of the returned response and parses its JSON body while the using block still
 * holds the response. The student request chooses between the archive endpoint and the
 * current-course endpoint. Its parser turns each user-group object into a category holding that
 * group's courses.
 */
using System;
using System.Collections.Generic;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Storages;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Helpers;
using QuataTix.Logic.Models.Remote.Requests;
using QuataTix.Logic.Models.Remote.Responses;
using QuataTix.Logic.Models.Storages.Requests;
using QuataTix.Logic.Repositories;
using QuataTix.Logic.Services.Storages;
using DravoNiaPdf.Logic.Models.Courses.Notes;
using Windows.Data.Json;
using Windows.UI.Notifications;
using Windows.Web.Http;
using Windows.Web.Http.Filters;
using Windows.Web.Http.Headers;

namespace QuataTix.Logic.Services.Remote
{
	/// <summary>
	/// 文字列からJSONへパースする等、ネットワーク関係以外の一部処理はIRemoteServiceで行なうようにして、
	/// IRemoteClientServiceは独立性を維持するように作ることを目標とする。
	/// また、ネットワーク接続が不安定なストアのアプリ環境のため、
	/// 戻り値はすべてWeb.Http.HttpResponseMessageとし、アプリ側で成功確認、リトライを制御することを推奨する。
	/// でなければ、ifconfigで疎通が取れても初回は確実に接続できないという問題が発生し、
	/// 呼び出し側でこの回避を行なう必要が発生してしまう。
	/// </summary>
	public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
	{
		public async Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> ListCoursesForTeacherAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken)
		{
			using (var response = await RunPersonalUserFunctionAsync((userToken, cancelToken) => UncheckListCoursesForTeacherAsync(userToken, archive, cancelToken), user, cancellationToken))
			{
				// The status is checked before the body is parsed, unlike
				// TryListCoursesForTeacherAsync, which returns null on a non-success status
				// instead.
				EnsureSuccessStatusCode(response);
				return await PerseCoursesGroupBySubjectAsync(response, cancellationToken);
			}
		}

		/// <summary>
		/// Returns null on a non-success status or on any failure other than cancellation or
		/// sign-out, logging those failures as warnings.
		/// </summary>
		public async Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> TryListCoursesForTeacherAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken)
		{
			try
			{
				using (var response = await RunPersonalUserFunctionAsync((userToken, cancelToken) => UncheckListCoursesForTeacherAsync(userToken, archive, cancelToken), user, cancellationToken))
				{
					if (!IsSuccessStatusCode(response))
					{
						return null;
					}
					return await PerseCoursesGroupBySubjectAsync(response, cancellationToken);
				}
			}
			catch (OperationCanceledException)
			{
				// Cancellation is passed on to the caller rather than turned into a null result.
				throw;
			}
			catch (SignedOutException)
			{
				// Sign-out is rethrown so the caller can react to it instead of seeing only a
				// missing list.
				throw;
			}
			catch (Exception ex)
			{
				Log.Warn(ex);
				return null;
			}
		}

		/// <summary>
		/// Expects a top-level JSON array of group objects, each with a "courses" array.
		/// </summary>
		private static async Task<List<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>>> PerseCoursesGroupByUserGroupAsync(HttpResponseMessage response, CancellationToken cancellationToken)
		{
			var json = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
			Log.Debug(json);
			var jsonArray = JsonArray.Parse(json);
			var categories = new List<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>>();
			foreach (var value in jsonArray)
			{
				// Checked once per group and once per course, so a long array stops promptly after
				// cancellation.
				cancellationToken.ThrowIfCancellationRequested();
				var groupObject = value.SafeGetObject(null);
				if (groupObject == null)
				{
					continue;
				}
				var userGroupId = groupObject.SafeGetNamedInt64("user_group_id", 0L);
				// A missing or zero user_group_id falls back to 0, and the whole group is skipped.
				// For example, {"user_group_name":"A"} yields no category.
				if (userGroupId == 0L)
				{
					continue;
				}
				var userGroupName = groupObject.SafeGetNamedString("user_group_name", null);
				var category = new RemoteCourseCategory<RemoteUserGroup, RemoteSubject>(new RemoteUserGroup(userGroupId, userGroupName));
				foreach (var courseValue in groupObject.SafeGetNamedArray("courses", null))
				{
					cancellationToken.ThrowIfCancellationRequested();
					var courseObject = courseValue.SafeGetObject(null);
					if (courseObject == null)
					{
						continue;
					}
					var courseId = courseObject.SafeGetNamedInt64("course_id", 0L);
					var subjectId = courseObject.SafeGetNamedInt64("subject_id", 0L);
					// A course is kept only when both its course_id and subject_id are non-zero;
					// any other course is dropped silently.
					if (courseId != 0L && subjectId != 0L)
					{
						var subjectName = courseObject.SafeGetNamedString("subject_name", null);
						var timestamp = courseObject.SafeGetNamedDateTimeOffset("timestamp");
						category.Add(new RemoteCourse<RemoteSubject>(courseId, timestamp, new RemoteSubject(subjectId, subjectName)));
					}
				}
				// The group is added even if none of its courses passed, so a category can be
				// empty.
				categories.Add(category);
			}
			return categories;
		}

		private async Task<HttpResponseMessage> UncheckListCoursesForStudentAsync(SignedInToken token, bool archive, CancellationToken cancellationToken)
		{
			// The auth token is formatted into the auth_token query parameter of whichever path
			// the archive flag selects.
			var uri = archive
				? ServerApiUriBuilder.GetSignedInServerApiUri(token.ServerInformation, "/api/courses/archive/student?auth_token={0}", token.AuthToken)
				: ServerApiUriBuilder.GetSignedInServerApiUri(token.ServerInformation, "/api/courses/student?auth_token={0}", token.AuthToken);
			return await _httpClient.HookGetAsync(uri, cancellationToken);
		}

		public async Task<List<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>>> ListCoursesForStudentAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken)
		{
			using (var response = await RunPersonalUserFunctionAsync((userToken, cancelToken) => UncheckListCoursesForStudentAsync(userToken, archive, cancelToken), user, cancellationToken))
			{
				EnsureSuccessStatusCode(response);
				return await PerseCoursesGroupByUserGroupAsync(response, cancellationToken);
			}
		}
	}
}
