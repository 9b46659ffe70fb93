/*
 * Wraps four course-scoped server calls for a signed-in user: listing files submitted since a
 * given time, deleting a submission, reading the current screen sharing state, and starting screen
 * sharing. Each call passes a lambda to RunPersonalUserFunctionAsync, which hands it a user token
 * used to build the URI with the auth token as the first format argument. The returned response is
 * then inspected inside a using block so it is disposed. The Try methods turn some failures into
 * null while letting cancellation through; delete and start throw on a non-success status.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Logic.Models.Remote;
using Windows.Data.Json;
using Windows.Networking;
using Windows.Storage;
using Windows.Web.Http;
using Windows.Web.Http.Headers;
using DravoNia.Foundation;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Helpers;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Remote.Forms;
using QuataTix.Logic.Parsers;
using System;
using QuataTix.Logic.Models.Audios.Recorders;
using QuataTix.Logic.Services.Storages;
using QuataTix.Foundation.Json;
using QuataTix.Logic.Services.I18n;
using QuataTix.Logic.Foundation;
using DravoNia.Logging;
using Windows.Web.Http.Filters;
using QuataTix.Logic.Constants;
using DravoNiaPdf.StockedContents;

namespace QuataTix.Logic.Services.Remote
{
	public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
	{
		/// <summary>
		/// get all data of recently submitted documents
		/// </summary>
		public async Task<List<RecentSubmittedDocument>> TryGetAllRecentlySubmittedFilesAsync(long courseId, DateTimeOffset since, ISignedInUserCore user, CancellationToken cancellationToken)
		{
			try
			{
				using (var response = await this.RunPersonalUserFunctionAsync(userToken =>
				{
					// Placeholders map as {0} auth token, {1} course id and {2} the since time
					// formatted by DateTimeToQueryString; for course 42 the path becomes
					// /api/courses/42/submissions/recent_files.
					var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{1}/submissions/recent_files?auth_token={0}&since={2}", userToken.AuthToken, courseId, DateTimeToQueryString(since));
					return this._httpClient.HookGetAsync(uri, cancellationToken);
				}, user, cancellationToken))
				{
					// A non-success status yields null instead of an exception, so callers must
					// treat null as the data being unavailable.
					if (!this.IsSuccessStatusCode(response))
					{
						return null;
					}
					return await PerseAllRecentlySubmittedFilesAsync(response, courseId, cancellationToken);
				}
			}
			catch (OperationCanceledException)
			{
				// Cancellation and sign-out are rethrown so callers can react to them; every other
				// exception is logged as a warning and turned into null.
				throw;
			}
			catch (SignedOutException)
			{
				throw;
			}
			catch (Exception ex)
			{
				Log.Warn(ex);
				return null;
			}
		}

		/// <summary>
		/// delete submission
		/// </summary>
		public async Task DeleteSubmissionAsync(long submissionNumber, long courseId, ISignedInUserCore user, CancellationToken cancellationToken)
		{
			using (var response = await this.RunPersonalUserFunctionAsync(userToken =>
			{
				// {2} is the submission number, so the course id and submission number together
				// identify the record to delete.
				var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{1}/submissions/{2}?auth_token={0}", userToken.AuthToken, courseId, submissionNumber);
				return this._httpClient.HookDeleteAsync(uri, cancellationToken);
			}, user, cancellationToken))
			{
				// Throws on a non-success status; otherwise the method completes with no result.
				this.EnsureSuccessStatusCode(response);
			}
		}

		/// <summary>
		/// Try to get current screen sharing state data.
		/// </summary>
		/// <returns>data (string) or null</returns>
		public async Task<string> TryGetCurrentScreenSharingStateAsync(long courseId, ISignedInUserCore user, CancellationToken cancellationToken)
		{
			try
			{
				using (var response = await this.RunPersonalUserFunctionAsync(userToken =>
				{
					var capabilities = userToken.GetCapabilities();
					// The check runs inside the lambda, so the capability comes from the token of
					// the user the call runs for, and an unsupported server fails before any
					// request is sent.
					if (!capabilities.IsScreenSharingSupported)
					{
						throw new NotSupportedServerVersionApiException();
					}
					var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{1}/screen_sharing?auth_token={0}", userToken.AuthToken, courseId);
					return this._httpClient.HookGetAsync(uri, cancellationToken);
				}, user, cancellationToken))
				{
					// A 404 means the course has no screen sharing state, reported as null rather
					// than an error.
					if (response.StatusCode == HttpStatusCode.NotFound)
					{
						return null;
					}

					this.EnsureSuccessStatusCode(response);
					var data = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
					return data;
				}
			}
			catch (OperationCanceledException)
			{
				throw;
			}
			catch (Exception ex)
			{
				// A not-found status that surfaces as an exception HResult also maps to null;
				// anything else, including the unsupported-server exception, propagates.
				if (ex.HResult == HResults.HTTP_E_STATUS_NOT_FOUND)
				{
					return null;
				}
				throw;
			}
		}

		public async Task<string> StartScreenSharingAsync(long courseId, string data, ISignedInUserCore user, CancellationToken cancellationToken)
		{
			using (var response = await this.RunPersonalUserFunctionAsync(userToken =>
			{
				var capabilities = userToken.GetCapabilities();
				if (!capabilities.IsScreenSharingSupported)
				{
					throw new NotSupportedServerVersionApiException();
				}
				var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{1}/screen_sharing?auth_token={0}", userToken.AuthToken, courseId);
				// The caller's data string is sent as the JSON body, and the response body is
				// returned as a string after the success check.
				var content = new HttpJsonContent(data);
				return this._httpClient.HookPostAsync(uri, content, cancellationToken);
			}, user, cancellationToken))
			{
				this.EnsureSuccessStatusCode(response);
				return await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
			}
		}
	}
}
