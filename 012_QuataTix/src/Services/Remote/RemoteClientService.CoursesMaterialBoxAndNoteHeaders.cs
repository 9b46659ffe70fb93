/*
 * Calls the server to list a student's courses, report background or ping state, create or rename
 * material box folders and files, and list note headers. Each public method hands a request
 * function and the user to RunPersonalUserFunctionAsync, which calls it with a signed-in token and
 * a cancel token, and then disposes the returned response in a using block. The list methods
 * return null on a non-success status, while the others pass the response to
 * EnsureSuccessStatusCode before reading it. URIs come from ServerApiUriBuilder using the token's
 * server information. GET requests put auth_token in the query string, and POST requests send it
 * as a multipart form field.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DravoNia;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNiaDX;
using QuataTix.Models;
using QuataTix.Models.Remote;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Windows.Data.Json;
using Windows.Security.Cryptography;
using Windows.Security.Cryptography.Core;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Web.Http;

namespace QuataTix.Services.Remote
{
	public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
	{
		/// <summary>
		/// Returns null when the server answers with a non-success status, so callers must handle
		/// null separately from an empty list. Transport failures and cancellation still throw.
		/// </summary>
		public async Task<List<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>>> ListCoursesForStudentAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken)
		{
			// The lambda captures archive so the request fits the two-argument shape
			// RunPersonalUserFunctionAsync calls. Parsing runs inside the using block, so the
			// response is still open while it is read.
			using (var response = await RunPersonalUserFunctionAsync((userToken, cancelToken) => UncheckListCoursesForStudentAsync(userToken, archive, cancelToken), user, cancellationToken))
				return IsSuccessStatusCode(response) ? await PerseCoursesGroupByUserGroupAsync(response, cancellationToken) : null;
		}

		public async Task EnterBackgroundAsync(ISignedInUserCore user, CancellationToken cancellationToken)
		{
			// Only the status matters here, and the body is never read.
			using (var response = await RunPersonalUserFunctionAsync(EnterBackgroundAsync, user, cancellationToken))
				EnsureSuccessStatusCode(response);
		}

		public async Task PingAsync(ISignedInUserCore user, CancellationToken cancellationToken)
		{
			using (var response = await RunPersonalUserFunctionAsync(PingAsync, user, cancellationToken))
				EnsureSuccessStatusCode(response);
		}

		/// <summary>
		/// The caller owns the returned response and must dispose it. The status is not checked here.
		/// </summary>
		private async Task<HttpResponseMessage> UncheckGetMaterialBoxContentsAsync(SignedInToken token, string documentGroupToken, CancellationToken cancellationToken)
		{
			// {0} takes the auth token into the query and {1} takes the group token into the path,
			// so the argument order must match the placeholders.
			var apiUri = ServerApiUriBuilder.GetSignedInServerApiUri(token.ServerInformation, "/api/document_groups/{1}/contents?auth_token={0}", token.AuthToken, documentGroupToken);
			return await _httpClient.HookGetAsync(apiUri, cancellationToken);
		}

		public async Task<long> AddMaterialBoxFolderAsync(ISignedInUserCore user, string toDocumentGroupToken, string name, CancellationToken cancellationToken)
		{
			using (var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
			{
				// The new folder's parent is chosen by a string group token, while renaming uses a
				// numeric id.
				var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/document_groups/{0}/new_subfolder", toDocumentGroupToken);
				var content = new HttpMultipartFormDataContent();
				// The auth token travels as a form field next to name rather than in the query
				// string.
				content.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
				content.Add(new HttpStringContent(name), "name");
				return await _httpClient.HookPostAsync(uri, content, cancelToken);
			}, user, cancellationToken))
			{
				EnsureSuccessStatusCode(response);
				// The body is read with the caller's cancellationToken, not the cancelToken passed
				// to the request lambda.
				var responseText = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
				Log.Debug(responseText);
				// The body is parsed as a JSON object and its "id" field is returned as the new
				// folder id. JsonObject.Parse throws if the text is not a JSON object.
				return JsonObject.Parse(responseText).SafeGetNamedInt64("id");
			}
		}

		public async Task RenameMaterialBoxFolderAsync(ISignedInUserCore user, long documentGroupId, string name, CancellationToken cancellationToken)
		{
			using (var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
			{
				var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/document_groups/{0}/rename", documentGroupId);
				var content = new HttpMultipartFormDataContent();
				content.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
				content.Add(new HttpStringContent(name), "name");
				return await _httpClient.HookPostAsync(uri, content, cancelToken);
			}, user, cancellationToken))
			{
				EnsureSuccessStatusCode(response);
				// The response body is only logged and not otherwise used.
				Log.Debug(await response.Content.ReadAsStringAsync().AsTask(cancellationToken));
			}
		}

		public async Task RenameMaterialBoxFileAsync(ISignedInUserCore user, long documentId, string name, CancellationToken cancellationToken)
		{
			using (var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
			{
				// Files are renamed under the documents path, and folders under document_groups.
				var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/documents/{0}/rename", documentId);
				var content = new HttpMultipartFormDataContent();
				content.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
				content.Add(new HttpStringContent(name), "name");
				return await _httpClient.HookPostAsync(uri, content, cancelToken);
			}, user, cancellationToken))
			{
				EnsureSuccessStatusCode(response);
				Log.Debug(await response.Content.ReadAsStringAsync().AsTask(cancellationToken));
			}
		}

		private async Task<HttpResponseMessage> UncheckListNoteHeadersAsync(SignedInToken token, long courseId, CancellationToken cancellationToken)
		{
			// The numeric course id fills {1} in the path, and the auth token fills {0}.
			var uri = ServerApiUriBuilder.GetSignedInServerApiUri(token.ServerInformation, "/api/courses/{1}/notes?auth_token={0}", token.AuthToken, courseId);
			return await _httpClient.HookGetAsync(uri, cancellationToken);
		}

		private async Task<HttpResponseMessage> UncheckListFreeNoteHeadersAsync(SignedInToken token, CancellationToken cancellationToken)
		{
			// Free notes have no course, so only the auth token is substituted.
			var uri = ServerApiUriBuilder.GetSignedInServerApiUri(token.ServerInformation, "/api/notes/free?auth_token={0}", token.AuthToken);
			return await _httpClient.HookGetAsync(uri, cancellationToken);
		}

		public async Task<List<RemoteNoteHeader>> ListFreeNoteHeadersAsync(ISignedInUserCore user, CancellationToken cancellationToken)
		{
			// As with courses, a non-success status gives null rather than an empty list.
			using (var response = await RunPersonalUserFunctionAsync(UncheckListFreeNoteHeadersAsync, user, cancellationToken))
				return IsSuccessStatusCode(response) ? await PerseNoteHeadersAsync(response, cancellationToken) : null;
		}
	}
}
