/*
 * Document thumbnail and attachment-layer calls against the server API, each running its HTTP work
 * inside a lambda given to RunPersonalUserFunctionAsync, which supplies the user token and cancel
 * token. Upload posts a multipart form and tolerates a bad-request reply. Download writes into a
 * caller file and turns the server's readiness code into a result or an exception. The layer query
 * sends a HEAD request only when the server reports attachment support.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Media.Ocr;
using Windows.Security.Cryptography;
using Windows.Security.Cryptography.Certificates;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Web.Http;
using Windows.Web.Http.Filters;
using Windows.Web.Http.Headers;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Exceptions;
using QuataTix.Models.Documents;
using QuataTix.Models.Remote;

namespace QuataTix.Services.Remote
{
	/// <summary>
	/// Remote access service.
	/// </summary>
	public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
	{

		/// <summary>
		/// Uploads one page thumbnail tagged with a generation number; a bad-request reply or
		/// exception is logged as a warning instead of failing the call.
		/// </summary>
		public async Task UpdateDocumentThumbnailAsync(ISignedInUserCore user, long documentId, int page, long generation, IStorageFile thumbnailFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
		{
			try
			{
				using (var response = await RunPersonalUserFunctionAsync(
					async (userToken, cancelToken) =>
					{
						var url = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
							"/api/documents/{0}/thumbnail/{1}",
							documentId,
							page);

						HttpMultipartFormDataContent multipartFormDataContent;
						// The file stream is registered here so it is disposed only after the post
						// has finished reading it.
						using (var disposables = new Disposables())
						{
							multipartFormDataContent = new HttpMultipartFormDataContent();

							// The auth token travels as a form field here, while the GET and HEAD
							// calls put it in the query string.
							multipartFormDataContent.Add(new HttpStringContent(
								userToken.AuthToken),
								"auth_token");

							multipartFormDataContent.Add(new HttpStringContent(
								generation.ToString(CultureInfo.InvariantCulture)),
								"generation");

							var thumbnailFileStream = disposables.Add(await thumbnailFile.OpenReadAsync().AsTask(cancelToken));

							var content = new HttpStreamContent(thumbnailFileStream);
							// The part's content type comes from the file, and the part name gets
							// the file's own extension, e.g. "thumb.png".
							content.Headers.ContentType = new HttpMediaTypeHeaderValue(thumbnailFile.SafeGetContentType());
							multipartFormDataContent.Add(content,
								"data",
								"thumb" + thumbnailFile.FileType);

							return await _httpClient.HookPostAsync(url,
								multipartFormDataContent,
								cancelToken,
								progress);
						}
					},
					user,
					cancellationToken))
				{
					if (response.StatusCode == HttpStatusCode.BadRequest)
					{
						// 複数回更新など、エラーを起こそうがどうでもいいケース
						var message = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
						Log.Warn(message);
					}
					else
					{
						// Any other non-success status is raised by EnsureSuccessStatusCode; the
						// body is read only when a debugger is attached.
						EnsureSuccessStatusCode(response);

						if (Debugger.IsAttached)
						{
							var message = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
							Log.Debug(message);
						}
					}
				}
			}
			catch (OperationCanceledException)
			{
				// Cancellation is rethrown before the general handler so it is never mistaken for
				// a bad request.
				throw;
			}
			catch (Exception exception)
			{
				// A bad request can also surface as an exception carrying this HResult, so it gets
				// the same tolerance as the status-code check above.
				if (exception.HResult == HResults.HTTP_E_STATUS_BAD_REQUEST)
				{
					// 複数回更新など、エラーを起こそうがどうでもいいケース
					Log.Warn("HTTP_E_STATUS_BAD_REQUEST");
				}
				else
				{
					throw;
				}
			}
		}

		public async Task<IResponseInformation> DownloadDocumentThumbnailSnapshotAsync(ISignedInUserCore user, long documentId, long snapshotId, ThumbnailSize thumbnailSize, uint index, IStorageFile storageFile, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
		{
			// Attach disposes the response on every exit path unless Detach hands it on first.
			using (var response = Detachable.Attach(await RunPersonalUserFunctionAsync(
				async (userToken, cancelToken) =>
				{
					// Placeholder {0} is the auth token; the remaining indices follow the argument
					// order.
					var url = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
						"/api/documents/{1}/snapshots/{2}/thumbnail/{3}/{4}?auth_token={0}",
						userToken.AuthToken,
						documentId,
						snapshotId,
						index,
						ThumbnailSizeToUriString(thumbnailSize));

					return await _httpClient.HookClientDownloadAsync(url,
						storageFile,
						true,
						cancelToken,
						progress);
				},
				user,
				cancellationToken)))
			{
				switch (EnsureSuccessDownloadResponseCode(response.Ref))
				{
					case DownloadResponseCode.Ok:
						// Detaching passes ownership of the response to the returned information
						// object.
						return new HttpClinetResponseInformation(response.Detach());
					case DownloadResponseCode.Processing:
						// The server is still preparing the thumbnail, so the caller gets a
						// distinct exception.
						throw new DownloadWaitingForReadiedException();
				}
				// Reached for any download code other than Ok or Processing.
				throw new UnexpectedException();
			}
		}

		/// <summary>
		/// Returns the HEAD response itself, so the caller owns and must dispose it.
		/// </summary>
		public Task<HttpResponseMessage> GetDocumentAttachmentLayerGenerationAsync(long documentId, int page, DocumentAttachmentLayerType layerType, ISignedInUserCore user, CancellationToken cancellationToken)
		{
			return RunPersonalUserFunctionAsync(
				async (userToken, cancelToken) =>
				{
					// The capability check runs before any request, so an unsupported server fails
					// without network traffic.
					var capa = userToken.GetCapabilities();
					if (!capa.IsDocumentAttachmentSupported)
					{
						throw new NotSupportedServerVersionApiException();
					}

					var layerString = CreateDocumentAttachmentLayerPartString(layerType);
					// {3} precedes {2}, so documentId 5 and page 2 give
					// "/api/documents/5/<layer>/2".
					var url = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
						"/api/documents/{1}/{3}/{2}?auth_token={0}",
						userToken.AuthToken,
						documentId,
						page,
						layerString);

					return await _httpClient.HookHeadAsync(url,
						cancelToken);
				},
				user,
				cancellationToken);
		}
	}
}
