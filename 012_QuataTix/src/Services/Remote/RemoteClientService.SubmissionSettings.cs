/*
 * Changes single settings on one course submission: hiding the author, revealing answers and the
 * expiry date. Each method runs a callback through RunPersonalUserFunctionAsync, which supplies
 * the signed-in user's token. The callback builds the submission URI from that token's server
 * information and sends a multipart PATCH carrying the auth token plus one setting field. The
 * response is passed to EnsureSuccessStatusCode and its body is logged at debug level.
 */
using System;
using System.Net;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Logging;
using DravoNia.Series;
using QuataTix.Exceptions;
using QuataTix.Models;
using QuataTix.Models.Remote;
using Windows.Storage.Streams;
using Windows.UI.Popups;
using Windows.Web.Http;
using Windows.Web.Http.Headers;

namespace QuataTix.Services.Remote
{
	public sealed partial class RemoteClientService
		: IRemoteClientService, IDisposable
	{
		
		public async Task SetSubmissionSuppressNameStateAsync(ISignedInUserCore user,
			long courseId,
			long submissionNumber,
			bool hideAuthor,
			CancellationToken cancellationToken)
		{
			// This catch wraps the whole call, so when the server lacks author hiding the
			// exception is only logged and the caller sees no error.
			try
			{
				using (var response = await this.RunPersonalUserFunctionAsync(
					async (userToken, cancelToken) =>
					{
						var capabilities = userToken.GetCapabilities();
						// The capability is checked before any request is built, so no PATCH goes
						// to a server that does not report support for this field.
						if (!capabilities.IsSubmissionHideAuthorSupported)
						{
							throw new NotSupportedServerVersionApiException();
						}

						Uri uri = ServerApiUriBuilder.GetSignedInServerApiUri(
							userToken.ServerInformation,
							"/api/courses/{0}/submissions/{1}",
							courseId,
							submissionNumber);

						var content = new HttpMultipartFormDataContent();
						// The auth token travels as a form field in the body, not as a request
						// header.
						content.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
						// The literal strings "true" and "false" are written here because
						// bool.ToString would give "True" and "False".
						content.Add(new HttpStringContent(hideAuthor ? "true" : "false"), "hide_author");

						return await this._httpClient.HookPatchAsync(uri, content, cancelToken);
					},
					user,
					cancellationToken))
				{
					EnsureSuccessStatusCode(response);
					// The body is read only so it can be logged; it is not parsed or returned.
					var debugText = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
					Log.Debug(debugText);
				}
			}
			catch (NotSupportedServerVersionApiException ex)
			{
				Log.Debug(ex);
			}
		}
		
		public async Task UpdateRevealAnswerInSubmissionAsync(
			ISignedInUserCore user,
			long courseId,
			long submissionNumber,
			RevealAnswer revealAnswer,
			CancellationToken cancellationToken)
		{
			using (var response = await this.RunPersonalUserFunctionAsync(
				async (userToken, cancelToken) =>
				{
					Uri uri = ServerApiUriBuilder.GetSignedInServerApiUri(
						userToken.ServerInformation,
						"/api/courses/{0}/submissions/{1}",
						courseId,
						submissionNumber);

					var content = new HttpMultipartFormDataContent();
					content.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
					// The server receives the string from RevealAnswerToCode, not the enum
					// member's name.
					content.Add(new HttpStringContent(RevealAnswerToCode(revealAnswer)), "reveal_answer");

					return await this._httpClient.HookPatchAsync(uri, content, cancelToken);
				},
				user,
				cancellationToken))
			{
				EnsureSuccessStatusCode(response);
				var debugText = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
				Log.Debug(debugText);
			}
		}
		
		public async Task UpdateExpiryDateInSubmissionAsync(
			ISignedInUserCore user,
			long courseId,
			long submissionNumber,
			DateTimeOffset expiryDate,
			CancellationToken cancellationToken)
		{
			using (var response = await this.RunPersonalUserFunctionAsync(
				async (userToken, cancelToken) =>
				{
					Uri uri = ServerApiUriBuilder.GetSignedInServerApiUri(
						userToken.ServerInformation,
						"/api/courses/{0}/submissions/{1}",
						courseId,
						submissionNumber);

					var content = new HttpMultipartFormDataContent();
					content.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
					// The expiry uses DateTimeToQueryString, the same formatter the name suggests
					// is used for query strings.
					content.Add(new HttpStringContent(DateTimeToQueryString(expiryDate)), "expiry");

					return await this._httpClient.HookPatchAsync(uri, content, cancelToken);
				},
				user,
				cancellationToken))
			{
				// The body below is read only after this status check.
				EnsureSuccessStatusCode(response);
				var debugText = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
				Log.Debug(debugText);
			}
		}
	}
}
