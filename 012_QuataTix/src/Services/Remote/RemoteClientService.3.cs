using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DravoNia;
using DravoNia.Foundation;
using DravoNiaDX;
using QuataTix.Models;
using QuataTix.Models.Remote;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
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
		/// null separately from an empty list. Transport failures and cancellation still throw. The
		/// request is built before the token is loaded, and both are disposed together.
		/// </summary>
		public async Task<List<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>>> ListCoursesForStudentAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken)
		{
			// The archive flag goes into the query as the .NET bool text, "True" or "False", not
			// as 1/0.
			using( var request = new HttpRequestMessage(HttpMethod.Get, new Uri("/courses/course_list_for_student.txt" + QueryString(new Dictionary<string, string> { { "archive", archive.ToString() } }), UriKind.Relative)) ) {
				var token = await LoadValidSignInTokenAsync(user, cancellationToken);

				AddHeaders(request, token);

				using( var response = await sender_.SendAsync(request).AsTask(cancellationToken) )
					return response.IsSuccessStatusCode ? await ParseCoursesGetAsync(response, cancellationToken) : null;
			}
		}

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

				request.Content = new HttpStringContent(message.ToString(), Windows.Storage.Streams.UnicodeEncoding.Utf8, KnownHttpMediaTypes.TextPlainUtf8);

				using( var response = await sender_.SendAsync(request).AsTask(cancellationToken) )
					response.EnsureSuccessStatusCode();
			}
		}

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

				message.AppendLine(string.Format("connecting_status:{0}", user.IsConnect));
				message.AppendLine(string.Format("plugged_status:{0}", Lollipop.Information.IsChargingOrFull));
				// The percentage is multiplied by 100 and truncated, not rounded. For example,
				// 0.857 is sent as 85 and 0.999 as 99.
				message.AppendLine(string.Format("battery_remain:{0}", (int)(Lollipop.Information.RemainBatteryPercent * 100)));
				message.AppendLine(string.Format("apk_version:{0}", Lollipop.System.ApplicationVersion.ToString()));
				// The platform enum is sent as its numeric value, so reordering that enum changes
				// what the server receives.
				message.AppendLine(string.Format("os_type:{0}", (int)SwitchableApplication.Platform));
				message.AppendLine(string.Format("os_version:{0}", Lollipop.Information.SystemVersion.ToString()));
				message.AppendLine(string.Format("device_name:{0}", Lollipop.Information.DeviceFamily));
				message.AppendLine(string.Format("bluetooth_status:{0}", false));
				message.AppendLine(string.Format("free_space_root:{0}", Lollipop.Information.RootFreeDiskSpace));
				message.AppendLine(string.Format("free_space_data:{0}", Lollipop.Information.LocalFreeDiskSpace));
				// Sends 0 as the lesson id whenever the user is not connected, even if
				// AttendCourseId still holds an older course.
				message.AppendLine(string.Format("connecting_lesson_id:{0}", user.IsConnect ? user.AttendCourseId : 0));
				// Prefers IPv4 and falls back to IPv6 only when the IPv4 text is null or empty. If
				// both are missing the line ends right after the colon.
				message.AppendLine(string.Format("ip_address:{0}", !string.IsNullOrEmpty(user.Ipv4Address) ? user.Ipv4Address : user.Ipv6Address));

				request.Content = new HttpStringContent(message.ToString(), Windows.Storage.Streams.UnicodeEncoding.Utf8, KnownHttpMediaTypes.TextPlainUtf8);

				using( var response = await sender_.SendAsync(request).AsTask(cancellationToken) )
					response.EnsureSuccessStatusCode();
			}
		}

		/// <summary>
		/// The caller owns the returned response and must dispose it. Only the request is disposed
		/// here.
		/// </summary>
		private async Task<HttpResponseMessage> UncheckGetMaterialBoxContentsAsync(SignedInToken token, string documentGroupToken, CancellationToken cancellationToken)
		{
			using( var request = new HttpRequestMessage(HttpMethod.Get, new Uri(string.Format("/users/{0}/document_group/{1}", token.UserId, documentGroupToken), UriKind.Relative)) ) {
				AddHeaders(request, token);

				// 通常のListは200 OKがかえってくるが、Libraryでは302 StateChangedになるため、StatusCodeを評価せずに返している。
				return await sender_.SendAsync(request).AsTask(cancellationToken);
			}
		}

		public async Task<long> AddMaterialBoxFolderAsync(ISignedInUserCore user, string toDocumentGroupToken, string name, CancellationToken cancellationToken)
		{
			using( var request = new HttpRequestMessage(HttpMethod.Post, new Uri(string.Format("/document_groups/{0}/download.txt", toDocumentGroupToken), UriKind.Relative)) ) {
				var token = await LoadValidSignInTokenAsync(user, cancellationToken);

				AddHeaders(request, token);

				using( var stream = new InMemoryRandomAccessStream() )
				using( var writer = new DataWriter(stream) ) {
					// A null name leaves the field out and sends an empty body. An empty string is
					// still sent as a field.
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

						// Read dynamically. If document_group or its id is missing, or the id
						// cannot be converted to long, this throws at runtime after the folder may
						// already exist on the server.
						dynamic root = JsonConvert.DeserializeObject(json);
						var id = (long)root.document_group.id;

						return id;
					}
				}
			}
		}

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
					// As with creation, a null name sends no name field at all.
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

		/// <summary>
		/// Returns null on a non-success status. There is no tryable variant for free notes here.
		/// </summary>
		public async Task<List<RemoteNoteHeader>> ListFreeNoteHeadersAsync(ISignedInUserCore user, CancellationToken cancellationToken)
		{
			var token = await LoadValidSignInTokenAsync(user, cancellationToken);

			using( var response = await UncheckListFreeNoteHeadersAsync(token, cancellationToken) )
				return response.IsSuccessStatusCode ? await PerseNoteHeadersAsync(response, cancellationToken) : null;
		}
	}
}
