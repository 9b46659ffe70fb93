/*
 * Sends three signed-in server requests: create a course, leave a subject and delete a course.
 * Each request is built inside a delegate passed to RunPersonalUserFunctionAsync. The delegate
 * receives a user token carrying the server information and auth token, plus a cancellation token,
 * and returns the HTTP response. The caller disposes that response after checking its status.
 * Course creation turns the returned JSON into a category holding one course, while deletion maps
 * known bad-request error codes to exceptions or a quiet return before the general status check.
 */
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Exceptions;
using QuataTix.Models;
using QuataTix.Models.Remote;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel.Resources;
using Windows.Data.Json;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Web.Http;
using Windows.Web.Http.Filters;
using Windows.Web.Http.Headers;

namespace QuataTix.Services.Remote
{
	public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
	{
		/// <summary>
		/// Posts the subject and group ids as invariant-culture multipart form fields, then wraps
		/// the course id and timestamp issued by the server into a new category under the given
		/// subject, holding only that course.
		/// </summary>
		public async Task<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> CreateCourseAsync(ISignedInUserCore signedInUser, RemoteSubject subject, RemoteUserGroup userGroup, CancellationToken cancellationToken)
		{
			var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
			{
				var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses");
				var content = new HttpMultipartFormDataContent
				{
					{ new HttpStringContent(userToken.AuthToken), "auth_token" },
					{ new HttpStringContent(subject.SubjectId.ToString(CultureInfo.InvariantCulture)), "subject_id" },
					{ new HttpStringContent(userGroup.GroupId.ToString(CultureInfo.InvariantCulture)), "user_group_id" },
				};
				return await _httpClient.HookPostAsync(uri, content, cancelToken);
			}, signedInUser, cancellationToken);
			// The using block disposes the response even when EnsureSuccessStatusCode or JSON
			// parsing throws.
			using (response)
			{
				EnsureSuccessStatusCode(response);
				var text = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
				Log.Debug(text);
				var json = JsonObject.Parse(text);
				var courseId = json.SafeGetNamedInt64("course_id", 0);
				var courseTimestamp = json.SafeGetNamedDateTimeOffset("course_timestamp");
				return new RemoteCourseCategory<RemoteSubject, RemoteUserGroup>(subject)
				{
					new RemoteCourse<RemoteUserGroup>(courseId, courseTimestamp, userGroup),
				};
			}
		}

		/// <summary>
		/// The subject id goes into the path and the auth token into the form body, and the
		/// response body is only logged.
		/// </summary>
		public async Task LeaveSubjectAsync(ISignedInUserCore signedInUser, long subjectId, CancellationToken cancellationToken)
		{
			var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
			{
				var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/subjects/{0}/leave", subjectId);
				var content = new HttpMultipartFormDataContent
				{
					{ new HttpStringContent(userToken.AuthToken), "auth_token" },
				};
				return await _httpClient.HookPostAsync(uri, content, cancelToken);
			}, signedInUser, cancellationToken);
			using (response)
			{
				EnsureSuccessStatusCode(response);
				var text = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
				Log.Debug(text);
			}
		}

		public async Task DeleteCourseAsync(ISignedInUserCore signedInUser, long courseId, CancellationToken cancellationToken)
		{
			var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
			{
				// A DELETE sends no form body, so the auth token travels in the query string; {0}
				// takes the token and {1} the course id, matching the argument order.
				var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{1}?auth_token={0}", userToken.AuthToken, courseId);
				return await _httpClient.HookDeleteAsync(uri, cancelToken);
			}, signedInUser, cancellationToken);

			using (response)
			{
				// A 400 response is inspected first so that known server error codes become
				// specific exceptions before the general status check runs.
				if (response.StatusCode == HttpStatusCode.BadRequest)
				{
					var text = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
					Log.Debug(text);
					JsonObject root;
					if (JsonObject.TryParse(text, out root))
					{
						var error = root.SafeGetNamedObject("error");
						if (error != null)
						{
							// An unmatched code, a body that isn't JSON or a body without an error
							// object falls through to EnsureSuccessStatusCode below.
							switch (error.SafeGetNamedInt32("code", -1))
							{
								case (int)ErrorCode.CanNotDeleteCourseBecauseUsedByOtherTeachers:
									throw new CourseUsedByOtherTeachersException();

								case (int)ErrorCode.CanNotDeleteCourseBecauseExistSubmission:
									throw new HttpAccessException(HResults.HTTP_E_STATUS_BAD_REQUEST, _resourceLoader.GetString("Code_CanNotDeleteCourseBecauseExistSubmission"));

								case (int)ErrorCode.CanNotDeleteCourseBecauseExistNotes:
									throw new HttpAccessException(HResults.HTTP_E_STATUS_BAD_REQUEST, _resourceLoader.GetString("Code_CanNotDeleteCourseBecauseExistNotes"));

								// This code is treated as the course already being gone, so the
								// delete counts as done and returns without throwing.
								case (int)ErrorCode.NotCourseBelongsTo:
									Log.Warn("The course was already deleted.");
									return;
							}
						}
					}
				}

				// Reached for any status other than 400 and for a 400 whose error code isn't
				// handled above.
				EnsureSuccessStatusCode(response);
				var responseText = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
				Log.Debug(responseText);
			}
		}
	}
}
