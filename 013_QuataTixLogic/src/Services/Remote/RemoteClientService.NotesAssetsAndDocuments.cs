/*
 * Wraps the server's note, asset and document (papers) endpoints for a signed-in user. Every
 * method follows the same pattern: build an HttpRequester from a path under liveBaseAddress, the
 * HTTP verb, the user's token, a language and the app's agent, product and version strings; send
 * it through httpClient; recheck cancellation; pass the response to
 * liveSessionPolicy.EnsureSuccessAndPromiseAsync; then read the result from response headers
 * through DataPackServerApiHelper. The Try variants return null or false for statuses from 400 to
 * 511 instead of reading headers, and delete any target file first. The private Uncheck helpers
 * send a request and hand the response back, leaving the checks and disposal to their callers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Remote;
using webref = Windows.Web.Http;
using XmlApiType = QuataTix.Logic.Models.XmlApiType;

namespace QuataTix.Logic.Services.Remote
{
	public sealed partial class RemoteClientService
	{
		/// <summary>
		/// Returns the trial-note headers from an XML listing. This is the only request here that
		/// sends the user's own language; every other method sends Language.Japanese. It returns
		/// null on a 400–511 status, and an empty list when the document has no note elements.
		/// </summary>
		public async Task<List<RemoteNoteHeader>> TryListFreeNoteHeadersAsync(ISignedInUserCore user, CancellationToken cancellationToken)
		{
			// The path starts with '/', so Uri resolves it from the host root of liveBaseAddress.
			// The note paths written without a leading slash resolve relative to the base
			// address's own path instead.
			var endpoint = new HttpRequester(
				new Uri(this.liveBaseAddress, "/api/myspace/trial/list.xml"),
				webref.HttpMethod.Get,
				user.SignedInToken,
				user.Language,
				this.appContext.StandardUserAgent,
				this.appContext.SystemProductName,
				this.appContext.SystemFamilyVersion);
			// Disposing the response at the end of the block releases the connection on every exit
			// path, including the early null return.
			using (var response = await this.httpClient.GetAsync(endpoint, cancellationToken))
			{
				// Checked after the await, so a cancellation that lands while the response is
				// arriving still throws before any of the response is used.
				cancellationToken.ThrowIfCancellationRequested();
				await this.liveSessionPolicy.EnsureSuccessAndPromiseAsync(response);
				// BadRequest through NetworkAuthenticationRequired covers 400–511, so any 4xx or
				// 5xx status becomes a null result. Only statuses that the policy call above
				// returns normally can reach this check.
				if (response.StatusCode >= webref.HttpStatusCode.BadRequest &&
					response.StatusCode <= webref.HttpStatusCode.NetworkAuthenticationRequired)
				{
					return null;
				}

				// The body is parsed and then checked as a GetTrialNotes result before any note
				// element is read, so a mismatched document is rejected before the loop runs.
				var xdoc = await response.Content.ReadAsXDocumentAsync(cancellationToken);
				this.ValidateApiResult(xdoc, XmlApiType.GetTrialNotes);
				var list = new List<RemoteNoteHeader>();
				// Descendants finds note elements at any depth in the document, not only those
				// directly under the root.
				foreach (var xnote in xdoc.Descendants("note"))
				{
					var remoteNote = xnote.ToRemoteNoteHeader();
					// Elements that ToRemoteNoteHeader cannot convert are dropped without error.
					// For example, 5 note elements with one unconvertible entry give a list of 4.
					if (remoteNote != null)
					{
						list.Add(remoteNote);
					}
				}
				return list;
			}
		}

		/// <summary>
		/// Sends a HEAD request to the note's URL, so only headers come back. The response is
		/// returned with no cancellation or session check and no disposal. Both public version
		/// methods add those steps themselves and own the response.
		/// </summary>
		private async Task<webref.HttpResponseMessage> UncheckGetNoteVersionAsync(SignedInToken token, long noteId, CancellationToken cancellationToken)
		{
			var endpoint = new HttpRequester(
				new Uri(this.liveBaseAddress, "api/postcard/v5/notes/" + noteId.ToInvariantString() + "/"),
				webref.HttpMethod.Head,
				token,
				Language.Japanese,
				this.appContext.StandardUserAgent,
				this.appContext.SystemProductName,
				this.appContext.SystemFamilyVersion);
			return await this.httpClient.GetAsync(endpoint, cancellationToken);
		}

		/// <summary>
		/// Reads the version from the HEAD response headers. It has no 400–511 branch, so it relies
		/// on the policy call to deal with a failed status.
		/// </summary>
		public async Task<long> GetNoteVersionAsync(ISignedInUserCore user, long noteId, CancellationToken cancellationToken)
		{
			using (var response = await this.UncheckGetNoteVersionAsync(user.SignedInToken, noteId, cancellationToken))
			{
				cancellationToken.ThrowIfCancellationRequested();
				await this.liveSessionPolicy.EnsureSuccessAndPromiseAsync(response);
				return DataPackServerApiHelper.GetNoteUsingVersion(response.Headers);
			}
		}
		/// <summary>
		/// Same as GetNoteVersionAsync, but a 400–511 status gives null instead of a header value.
		/// For example, a 404 returns null and a 200 returns the version parsed from the headers.
		/// </summary>
		public async Task<long?> TryGetNoteVersionAsync(ISignedInUserCore user, long noteId, CancellationToken cancellationToken)
		{
			using (var response = await this.UncheckGetNoteVersionAsync(user.SignedInToken, noteId, cancellationToken))
			{
				cancellationToken.ThrowIfCancellationRequested();
				await this.liveSessionPolicy.EnsureSuccessAndPromiseAsync(response);
				if (response.StatusCode >= webref.HttpStatusCode.BadRequest &&
					response.StatusCode <= webref.HttpStatusCode.NetworkAuthenticationRequired)
				{
					return null;
				}
				return DataPackServerApiHelper.GetNoteUsingVersion(response.Headers);
			}
		}

		/// <summary>
		/// Deletes the note with an HTTP DELETE on its URL. Nothing is returned, so the policy call
		/// is the only place where the outcome is checked.
		/// </summary>
		public async Task DeleteNoteAsync(ISignedInUserCore user, long noteId, CancellationToken cancellationToken)
		{
			var endpoint = new HttpRequester(
				new Uri(this.liveBaseAddress, "api/postcard/v5/notes/" + noteId.ToInvariantString() + "/"),
				webref.HttpMethod.Delete,
				user.SignedInToken,
				Language.Japanese,
				this.appContext.StandardUserAgent,
				this.appContext.SystemProductName,
				this.appContext.SystemFamilyVersion);
			using (var response = await this.httpClient.DeleteAsync(endpoint, cancellationToken))
			{
				cancellationToken.ThrowIfCancellationRequested();
				await this.liveSessionPolicy.EnsureSuccessAndPromiseAsync(response);
			}
		}

		/// <summary>
		/// Streams the note body into storageFile and reports progress while it does. Like the HEAD
		/// helper, it leaves the checks and disposal of the response to its caller.
		/// </summary>
		private async Task<webref.HttpResponseMessage> UncheckDownloadNoteAsync(
			SignedInToken token,
			long noteId,
			Windows.Storage.IStorageFile storageFile,
			CancellationToken cancellationToken,
			IProgress<AmountOfDataTransferred> progress)
		{
			var endpoint = new HttpRequester(
				new Uri(this.liveBaseAddress, "api/postcard/v5/notes/" + noteId.ToInvariantString() + "/"),
				webref.HttpMethod.Get,
				token,
				Language.Japanese,
				this.appContext.StandardUserAgent,
				this.appContext.SystemProductName,
				this.appContext.SystemFamilyVersion);
			return await this.httpClient.GetAndDownloadAsFileAsync(endpoint, storageFile, cancellationToken, progress);
		}

		/// <summary>
		/// After the file is written, two values are read from headers. The uploading version goes
		/// first and the note-using version second in ResponseInformation.
		/// </summary>
		public async Task<IResponseInformation> DownloadNoteAsync(
			ISignedInUserCore user,
			long noteId,
			Windows.Storage.IStorageFile storageFile,
			CancellationToken cancellationToken,
			IProgress<AmountOfDataTransferred> progress)
		{
			using (var response = await this.UncheckDownloadNoteAsync(user.SignedInToken, noteId, storageFile, cancellationToken, progress))
			{
				cancellationToken.ThrowIfCancellationRequested();
				await this.liveSessionPolicy.EnsureSuccessAndPromiseAsync(response);
				return new ResponseInformation(
					DataPackServerApiHelper.GetUploadingVersion(response.Headers),
					DataPackServerApiHelper.GetNoteUsingVersion(response.Headers)
				);
			}
		}

		/// <summary>
		/// The download runs before the status is known, so the target file is already involved
		/// when an error status arrives.
		/// </summary>
		public async Task<IResponseInformation> TryDownloadNoteAsync(
			ISignedInUserCore user,
			long noteId,
			Windows.Storage.IStorageFile storageFile,
			CancellationToken cancellationToken,
			IProgress<AmountOfDataTransferred> progress)
		{
			using (var response = await this.UncheckDownloadNoteAsync(user.SignedInToken, noteId, storageFile, cancellationToken, progress))
			{
				cancellationToken.ThrowIfCancellationRequested();
				await this.liveSessionPolicy.EnsureSuccessAndPromiseAsync(response);
				if (response.StatusCode >= webref.HttpStatusCode.BadRequest &&
					response.StatusCode <= webref.HttpStatusCode.NetworkAuthenticationRequired)
				{
					// On a 400–511 status the file is deleted before returning null, so the caller
					// is not left with a file from a failed request.
					await storageFile.TrySafeDeleteAsync();
					return null;
				}
				return new ResponseInformation(
					DataPackServerApiHelper.GetUploadingVersion(response.Headers),
					DataPackServerApiHelper.GetNoteUsingVersion(response.Headers)
				);
			}
		}

		/// <summary>
		/// Posts the package to the notes collection and reports progress. The three values come
		/// from the response headers. Note the order: the note-using version comes before the
		/// uploading version here, which is the reverse of ResponseInformation.
		/// </summary>
		public async Task<NoteUploadResult> UploadNoteAsync(
			ISignedInUserCore user,
			INoteUploadPackage noteUploadPackage,
			CancellationToken cancellationToken,
			IProgress<AmountOfDataTransferred> progress)
		{
			var endpoint = new HttpRequester(
				new Uri(this.liveBaseAddress, "api/postcard/v5/notes/"),
				webref.HttpMethod.Post,
				user.SignedInToken,
				Language.Japanese,
				this.appContext.StandardUserAgent,
				this.appContext.SystemProductName,
				this.appContext.SystemFamilyVersion);
			using (var response = await this.httpClient.UploadPackageAsync(endpoint, noteUploadPackage, cancellationToken, progress))
			{
				cancellationToken.ThrowIfCancellationRequested();
				await this.liveSessionPolicy.EnsureSuccessAndPromiseAsync(response);
				return new NoteUploadResult(
					DataPackServerApiHelper.GetNoteUsingVersion(response.Headers),
					DataPackServerApiHelper.GetUploadingVersion(response.Headers),
					DataPackServerApiHelper.GetNoteId(response.Headers)
				);
			}
		}

		/// <summary>
		/// Uses the same notes collection path as UploadNoteAsync, but with a JSON body built from
		/// the note IDs, the target course and the suffix instead of an upload package. No result
		/// is returned.
		/// </summary>
		public async Task CopyNotesAsync(ISignedInUserCore user, IEnumerable<long> noteIds, long courseId, string suffix, CancellationToken cancellationToken)
		{
			var jsonText = DataPackServerApiHelper.GenerateNoteCourseRequestData(noteIds, courseId, suffix);
			var endpoint = new HttpRequester(
				new Uri(this.liveBaseAddress, "/api/postcard/v5/notes/"),
				webref.HttpMethod.Post,
				user.SignedInToken,
				Language.Japanese,
				this.appContext.StandardUserAgent,
				this.appContext.SystemProductName,
				this.appContext.SystemFamilyVersion);
			var request = new HttpRequest(endpoint);
			// The body is sent as UTF-8 text with the application/json content type. The inner
			// using block disposes the response before the outer one disposes this content.
			using (var requestContent = new webref.HttpStringContent(
				jsonText,
				Windows.Storage.Streams.UnicodeEncoding.Utf8,
				"application/json"))
			{
				// The content must be attached before PostAsync, because the request object
				// carries it to the client.
				request.Content = requestContent;
				using (var response = await this.httpClient.PostAsync(request, cancellationToken))
				{
					cancellationToken.ThrowIfCancellationRequested();
					await this.liveSessionPolicy.EnsureSuccessAndPromiseAsync(response);
				}
			}
		}

		/// <summary>
		/// Uploads an asset package and returns the asset's Guid, which is read from the response
		/// headers rather than from a body.
		/// </summary>
		public async Task<Guid> UploadAssetPackageAsync(
			ISignedInUserCore user,
			IAssetUploadPackage assetUploadPackage,
			CancellationToken cancellationToken,
			IProgress<AmountOfDataTransferred> progress)
		{
			var endpoint = new HttpRequester(
				new Uri(this.liveBaseAddress, "/api/postcard/v5/assets/"),
				webref.HttpMethod.Post,
				user.SignedInToken,
				Language.Japanese,
				this.appContext.StandardUserAgent,
				this.appContext.SystemProductName,
				this.appContext.SystemFamilyVersion);
			using (var response = await this.httpClient.UploadPackageAsync(endpoint, assetUploadPackage, cancellationToken, progress))
			{
				cancellationToken.ThrowIfCancellationRequested();
				await this.liveSessionPolicy.EnsureSuccessAndPromiseAsync(response);
				return DataPackServerApiHelper.GetAssetId(response.Headers);
			}
		}

		/// <summary>
		/// The URL embeds assetId.ToString(), the default hyphenated Guid form. The second
		/// ResponseInformation value is 0 (default(long)) because no generation header is read for
		/// assets.
		/// </summary>
		public async Task<IResponseInformation> DownloadAssetAsync(
			ISignedInUserCore user,
			Guid assetId,
			Windows.Storage.IStorageFile storageFile,
			CancellationToken cancellationToken,
			IProgress<AmountOfDataTransferred> progress)
		{
			var endpoint = new HttpRequester(
				new Uri(this.liveBaseAddress, "/api/postcard/v5/assets/" + assetId.ToString() + "/"),
				webref.HttpMethod.Get,
				user.SignedInToken,
				Language.Japanese,
				this.appContext.StandardUserAgent,
				this.appContext.SystemProductName,
				this.appContext.SystemFamilyVersion);
			using (var response = await this.httpClient.GetAndDownloadAsFileAsync(endpoint, storageFile, cancellationToken, progress))
			{
				cancellationToken.ThrowIfCancellationRequested();
				await this.liveSessionPolicy.EnsureSuccessAndPromiseAsync(response);
				return new ResponseInformation(
					DataPackServerApiHelper.GetUploadingVersion(response.Headers),
					default(long)
				);
			}
		}

		/// <summary>
		/// Downloads the asset thumbnail from the asset's thumb path into storageFile. As with the
		/// asset itself, the second value is 0.
		/// </summary>
		public async Task<IResponseInformation> DownloadAssetThumbnailAsync(
			ISignedInUserCore user,
			Guid assetId,
			DravoNia.UI.ThumbnailSize thumbnailSize,
			uint index,
			Windows.Storage.IStorageFile storageFile,
			CancellationToken cancellationToken,
			IProgress<AmountOfDataTransferred> progress)
		{
			var endpoint = new HttpRequester(
				new Uri(this.liveBaseAddress, "/api/postcard/v5/assets/" + assetId.ToString() + "/thumb"),
				webref.HttpMethod.Get,
				user.SignedInToken,
				Language.Japanese,
				this.appContext.StandardUserAgent,
				this.appContext.SystemProductName,
				this.appContext.SystemFamilyVersion);
			using (var response = await this.httpClient.GetAndDownloadAsFileAsync(endpoint, storageFile, cancellationToken, progress))
			{
				cancellationToken.ThrowIfCancellationRequested();
				await this.liveSessionPolicy.EnsureSuccessAndPromiseAsync(response);
				return new ResponseInformation(
					DataPackServerApiHelper.GetUploadingVersion(response.Headers),
					default(long)
				);
			}
		}

		/// <summary>
		/// Documents live under the papers path. The download goes to storageFile and only the
		/// uploading version is read back, with 0 in the second slot.
		/// </summary>
		public async Task<IResponseInformation> DownloadDocumentAsync(
			ISignedInUserCore user,
			long documentId,
			Windows.Storage.IStorageFile storageFile,
			CancellationToken cancellationToken,
			IProgress<AmountOfDataTransferred> progress)
		{
			var endpoint = new HttpRequester(
				new Uri(this.liveBaseAddress, "/api/postcard/v5/papers/" + documentId.ToInvariantString() + "/"),
				webref.HttpMethod.Get,
				user.SignedInToken,
				Language.Japanese,
				this.appContext.StandardUserAgent,
				this.appContext.SystemProductName,
				this.appContext.SystemFamilyVersion);
			using (var response = await this.httpClient.GetAndDownloadAsFileAsync(endpoint, storageFile, cancellationToken, progress))
			{
				cancellationToken.ThrowIfCancellationRequested();
				await this.liveSessionPolicy.EnsureSuccessAndPromiseAsync(response);
				return new ResponseInformation(
					DataPackServerApiHelper.GetUploadingVersion(response.Headers),
					default(long)
				);
			}
		}

		/// <summary>
		/// Sends a GET to the document thumbnail path without saving the body. Only the thumbnail
		/// generation header is used, which lets a caller compare generations before running a full
		/// download.
		/// </summary>
		public async Task<long> GetDocumentThumbnailGenerationAsync(
			ISignedInUserCore user,
			long documentId,
			DravoNia.UI.ThumbnailSize thumbnailSize,
			uint index,
			CancellationToken cancellationToken)
		{
			var endpoint = new HttpRequester(
				new Uri(this.liveBaseAddress, "/api/postcard/v5/papers/" + documentId.ToInvariantString() + "/thumb/"),
				webref.HttpMethod.Get,
				user.SignedInToken,
				Language.Japanese,
				this.appContext.StandardUserAgent,
				this.appContext.SystemProductName,
				this.appContext.SystemFamilyVersion);
			using (var response = await this.httpClient.GetAsync(endpoint, cancellationToken))
			{
				cancellationToken.ThrowIfCancellationRequested();
				await this.liveSessionPolicy.EnsureSuccessAndPromiseAsync(response);
				return DataPackServerApiHelper.GetDocumentThumbnailGeneration(response.Headers);
			}
		}

		/// <summary>
		/// Same path as the generation request, but the body is saved to storageFile. The uploading
		/// version is paired with the thumbnail generation from the same response.
		/// </summary>
		public async Task<IResponseInformation> DownloadDocumentThumbnailAsync(
			ISignedInUserCore user,
			long documentId,
			DravoNia.UI.ThumbnailSize thumbnailSize,
			uint index,
			Windows.Storage.IStorageFile storageFile,
			CancellationToken cancellationToken,
			IProgress<AmountOfDataTransferred> progress)
		{
			var endpoint = new HttpRequester(
				new Uri(this.liveBaseAddress, "/api/postcard/v5/papers/" + documentId.ToInvariantString() + "/thumb/"),
				webref.HttpMethod.Get,
				user.SignedInToken,
				Language.Japanese,
				this.appContext.StandardUserAgent,
				this.appContext.SystemProductName,
				this.appContext.SystemFamilyVersion);
			using (var response = await this.httpClient.GetAndDownloadAsFileAsync(endpoint, storageFile, cancellationToken, progress))
			{
				cancellationToken.ThrowIfCancellationRequested();
				await this.liveSessionPolicy.EnsureSuccessAndPromiseAsync(response);
				return new ResponseInformation(
					DataPackServerApiHelper.GetUploadingVersion(response.Headers),
					DataPackServerApiHelper.GetDocumentThumbnailGeneration(response.Headers)
				);
			}
		}

		/// <summary>
		/// Uploads one page thumbnail as a multipart form with three parts: the image as
		/// thumbnail_picture (filename thumbnail.png), the page as thumbnail_page, and the
		/// generation.
		/// </summary>
		public async Task UpdateDocumentThumbnailAsync(
			ISignedInUserCore user,
			long documentId,
			int page,
			long generation,
			Windows.Storage.IStorageFile thumbnailFile,
			CancellationToken cancellationToken,
			IProgress<AmountOfDataTransferred> progress)
		{
			var endpoint = new HttpRequester(
				new Uri(this.liveBaseAddress, "/api/postcard/v5/papers/" + documentId.ToInvariantString() + "/pages/"),
				webref.HttpMethod.Post,
				user.SignedInToken,
				Language.Japanese,
				this.appContext.StandardUserAgent,
				this.appContext.SystemProductName,
				this.appContext.SystemFamilyVersion);
			var request = new HttpRequest(endpoint);
			// The multipart content is disposed when this block ends, after the inner using has
			// finished with the response.
			using (var requestContent = new webref.HttpMultipartFormDataContent())
			{
				request.Content = requestContent;
				// The thumbnail file is opened for sequential reading and streamed as the image
				// part rather than loaded into memory first.
				var dataContent = new webref.HttpStreamContent(await thumbnailFile.OpenSequentialReadAsync());
				requestContent.Add(dataContent, "thumbnail_picture", "thumbnail.png");
				// Numbers are written with invariant formatting, so they go out as plain digits
				// whatever the device locale is. For example, page 3 and generation 12 are sent as
				// "3" and "12".
				requestContent.Add(new webref.HttpStringContent(DravoNia.DiagnosticsHelper.ToInvariantString(page)), "thumbnail_page");
				requestContent.Add(new webref.HttpStringContent(DravoNia.DiagnosticsHelper.ToInvariantString(generation)), "generation");
				using (var response = await this.httpClient.PostAsync(request, cancellationToken))
				{
					cancellationToken.ThrowIfCancellationRequested();
					await this.liveSessionPolicy.EnsureSuccessAndPromiseAsync(response);
				}
			}
		}

		/// <summary>
		/// Downloads the thumbnail of one document snapshot. Both IDs go into the path in invariant
		/// form, and the uploading version is paired with the thumbnail generation header.
		/// </summary>
		public async Task<IResponseInformation> DownloadDocumentThumbnailSnapshotAsync(
			ISignedInUserCore user,
			long documentId,
			long snapshotId,
			DravoNia.UI.ThumbnailSize thumbnailSize,
			uint index,
			Windows.Storage.IStorageFile storageFile,
			CancellationToken cancellationToken,
			IProgress<AmountOfDataTransferred> progress)
		{
			var endpoint = new HttpRequester(
				new Uri(this.liveBaseAddress, "/api/postcard/v5/papers/" + documentId.ToInvariantString() + "/thumb_snapshot/" + snapshotId.ToInvariantString() + "/"),
				webref.HttpMethod.Get,
				user.SignedInToken,
				Language.Japanese,
				this.appContext.StandardUserAgent,
				this.appContext.SystemProductName,
				this.appContext.SystemFamilyVersion);
			using (var response = await this.httpClient.GetAndDownloadAsFileAsync(endpoint, storageFile, cancellationToken, progress))
			{
				cancellationToken.ThrowIfCancellationRequested();
				await this.liveSessionPolicy.EnsureSuccessAndPromiseAsync(response);
				return new ResponseInformation(
					DataPackServerApiHelper.GetUploadingVersion(response.Headers),
					DataPackServerApiHelper.GetDocumentThumbnailGeneration(response.Headers)
				);
			}
		}

		/// <summary>
		/// Maps a layer type to its URL segment. Any value other than the two handled types throws,
		/// so an unsupported layer fails before any request is sent by the methods that build their
		/// URL with this helper.
		/// </summary>
		private static string CreateDocumentAttachmentLayerPartString(DocumentAttachmentLayerType layerType)
		{
			switch (layerType)
			{
				case DocumentAttachmentLayerType.ExtensionLayer:
					return "extension_layers";
				case DocumentAttachmentLayerType.AnnotationLayer:
					return "annotation_layers";
				default:
					throw new ArgumentOutOfRangeException("layerType");
			}
		}

		/// <summary>
		/// Reads the layer generation for one page. The page is sent as a position value, and
		/// layerType is not part of the URL; it only chooses which header DataPackServerApiHelper
		/// reads.
		/// </summary>
		public async Task<long> GetDocumentAttachmentLayerGenerationAsync(
			ISignedInUserCore user,
			long documentId,
			int page,
			DocumentAttachmentLayerType layerType,
			CancellationToken cancellationToken)
		{
			var endpoint = new HttpRequester(
				new Uri(this.liveBaseAddress, "/api/postcard/v5/papers/" + documentId.ToInvariantString() + "/pages?position=" + DataPackServerApiHelper.GetPagePositionValue(page) + "&base64=1"),
				webref.HttpMethod.Get,
				user.SignedInToken,
				Language.Japanese,
				this.appContext.StandardUserAgent,
				this.appContext.SystemProductName,
				this.appContext.SystemFamilyVersion);
			using (var response = await this.httpClient.GetAsync(endpoint, cancellationToken))
			{
				cancellationToken.ThrowIfCancellationRequested();
				await this.liveSessionPolicy.EnsureSuccessAndPromiseAsync(response);
				return DataPackServerApiHelper.GetDocumentAttachmentLayerGeneration(response.Headers, layerType);
			}
		}

		/// <summary>
		/// Reads the body through the Base64DataContentStream keyword and copies the result into an
		/// in-memory stream. FromSoundStream then builds the ink data set from that copy.
		/// </summary>
		private static async Task<DravoNiaDX.IInkObjectDataSet> ParseDocumentAttachmentLayerAsync(webref.HttpResponseMessage response, CancellationToken cancellationToken)
		{
			using (var responseStream = await response.Content.ReadAsAsync<Base64DataContentStream>(Base64DataContentStream.Keyword, cancellationToken))
			using (var memoryStream = new Windows.Storage.Streams.InMemoryRandomAccessStream())
			{
				var writeStream = memoryStream.AsStreamForWrite();
				await responseStream.CopyToAsync(writeStream);
				// Both the stream wrapper and the underlying memory stream are flushed, so every
				// copied byte is in memoryStream before it is read.
				await writeStream.FlushAsync();
				await memoryStream.FlushAsync();
				// Rewinds to the start. Without this, reading would begin at the end of the copied
				// data and find nothing.
				memoryStream.Seek(0);
				// FromSoundStream is called synchronously inside both using blocks, so the streams
				// are still open while it reads.
				return DravoNiaDX.InkObjectDataSet.FromSoundStream(memoryStream);
			}
		}

		/// <summary>
		/// Fetches a layer by page number (not position) and generation, with time=1, and parses
		/// the body straight into an ink data set without writing it to a file. It has no 400–511
		/// branch; whatever body gets past the policy call is parsed.
		/// </summary>
		public async Task<DravoNiaDX.IInkObjectDataSet> TryFastGetDocumentAttachmentLayerAsync(
			ISignedInUserCore user,
			long documentId,
			int page,
			DocumentAttachmentLayerType layerType,
			long generation,
			CancellationToken cancellationToken,
			IProgress<AmountOfDataTransferred> progress)
		{
			var endpoint = new HttpRequester(
				new Uri(this.liveBaseAddress, "/api/postcard/v5/papers/" + documentId.ToInvariantString() + "/pages/" + CreateDocumentAttachmentLayerPartString(layerType) + "/?page=" + DataPackServerApiHelper.GetPageNumberValue(page) + "&generation=" + generation.ToInvariantString() + "&time=1"),
				webref.HttpMethod.Get,
				user.SignedInToken,
				Language.Japanese,
				this.appContext.StandardUserAgent,
				this.appContext.SystemProductName,
				this.appContext.SystemFamilyVersion);
			using (var response = await this.httpClient.GetAsync(endpoint, cancellationToken, progress))
			{
				cancellationToken.ThrowIfCancellationRequested();
				await this.liveSessionPolicy.EnsureSuccessAndPromiseAsync(response);
				return await ParseDocumentAttachmentLayerAsync(response, cancellationToken);
			}
		}

		/// <summary>
		/// Saves a layer for the page position to storageFile as base64 content. It returns true
		/// when the status is outside 400–511. Otherwise it deletes the file and returns false.
		/// </summary>
		public async Task<bool> TryGetDocumentAttachmentLayerAsync(
			ISignedInUserCore user,
			long documentId,
			int page,
			DocumentAttachmentLayerType layerType,
			Windows.Storage.IStorageFile storageFile,
			CancellationToken cancellationToken,
			IProgress<AmountOfDataTransferred> progress)
		{
			var endpoint = new HttpRequester(
				new Uri(this.liveBaseAddress, "/api/postcard/v5/papers/" + documentId.ToInvariantString() + "/" + CreateDocumentAttachmentLayerPartString(layerType) + "/?position=" + DataPackServerApiHelper.GetPagePositionValue(page) + "&base64=1"),
				webref.HttpMethod.Get,
				user.SignedInToken,
				Language.Japanese,
				this.appContext.StandardUserAgent,
				this.appContext.SystemProductName,
				this.appContext.SystemFamilyVersion);
			using (var response = await this.httpClient.GetAndDownloadAsFileAsync(endpoint, storageFile, cancellationToken, progress))
			{
				cancellationToken.ThrowIfCancellationRequested();
				await this.liveSessionPolicy.EnsureSuccessAndPromiseAsync(response);
				if (response.StatusCode >= webref.HttpStatusCode.BadRequest &&
					response.StatusCode <= webref.HttpStatusCode.NetworkAuthenticationRequired)
				{
					await storageFile.TrySafeDeleteAsync();
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Overload for a data set held in memory. It returns whatever the stream overload returns
		/// for the same user, document, page and layer.
		/// </summary>
		public async Task<long> PushDocumentAttachmentLayerAsync(
			ISignedInUserCore user,
			long documentId,
			int page,
			DocumentAttachmentLayerType targetLayer,
			DravoNiaDX.IInkObjectDataSet dataSet,
			CancellationToken cancellationToken,
			IProgress<AmountOfDataTransferred> progress)
		{
			// The ink data is first written into a scratch stream so the stream overload can
			// upload it. A failed write throws to the caller, and nothing is pushed.
			using (var inkObjectDataSetStream = await DravoNia.Foundation.StorageHelper.GetExtracedFileAsync())
			{
				await dataSet.WriteToSoundStreamAsync(inkObjectDataSetStream);
				return await this.PushDocumentAttachmentLayerAsync(user, documentId, page, targetLayer, inkObjectDataSetStream, cancellationToken, progress);
			}
		}

		/// <summary>
		/// Same form fields as UpdateDocumentThumbnailAsync (the image, thumbnail_page and
		/// generation), but posted to the document's annotation_layers path.
		/// </summary>
		public async Task UpdateDocumentAnnotationThumbnailAsync(
			ISignedInUserCore user,
			long documentId,
			int page,
			long generation,
			Windows.Storage.IStorageFile thumbnailFile,
			CancellationToken cancellationToken,
			IProgress<AmountOfDataTransferred> progress)
		{
			var endpoint = new HttpRequester(
				new Uri(this.liveBaseAddress, "/api/postcard/v5/papers/" + documentId.ToInvariantString() + "/annotation_layers/"),
				webref.HttpMethod.Post,
				user.SignedInToken,
				Language.Japanese,
				this.appContext.StandardUserAgent,
				this.appContext.SystemProductName,
				this.appContext.SystemFamilyVersion);
			var request = new HttpRequest(endpoint);
			using (var requestContent = new webref.HttpMultipartFormDataContent())
			{
				request.Content = requestContent;
				var dataContent = new webref.HttpStreamContent(await thumbnailFile.OpenSequentialReadAsync());
				requestContent.Add(dataContent, "thumbnail_picture", "thumbnail.png");
				requestContent.Add(new webref.HttpStringContent(DravoNia.DiagnosticsHelper.ToInvariantString(page)), "thumbnail_page");
				requestContent.Add(new webref.HttpStringContent(DravoNia.DiagnosticsHelper.ToInvariantString(generation)), "generation");
				using (var response = await this.httpClient.PostAsync(request, cancellationToken))
				{
					cancellationToken.ThrowIfCancellationRequested();
					await this.liveSessionPolicy.EnsureSuccessAndPromiseAsync(response);
				}
			}
		}

		/// <summary>
		/// Sends a GET to the annotation thumbnail path and returns only its generation header. The
		/// body is not saved.
		/// </summary>
		public async Task<long> GetDocumentAnnotationThumbnailGenerationAsync(
			ISignedInUserCore user,
			long documentId,
			DravoNia.UI.ThumbnailSize thumbnailSize,
			uint index,
			CancellationToken cancellationToken)
		{
			var endpoint = new HttpRequester(
				new Uri(this.liveBaseAddress, "/api/postcard/v5/papers/" + documentId.ToInvariantString() + "/annotation_thumb/"),
				webref.HttpMethod.Get,
				user.SignedInToken,
				Language.Japanese,
				this.appContext.StandardUserAgent,
				this.appContext.SystemProductName,
				this.appContext.SystemFamilyVersion);
			using (var response = await this.httpClient.GetAsync(endpoint, cancellationToken))
			{
				cancellationToken.ThrowIfCancellationRequested();
				await this.liveSessionPolicy.EnsureSuccessAndPromiseAsync(response);
				return DataPackServerApiHelper.GetDocumentAnnotationThumbnailGeneration(response.Headers);
			}
		}

		/// <summary>
		/// Saves the annotation thumbnail to storageFile. On a 400–511 status the file is deleted
		/// and null is returned; otherwise the uploading version is paired with the annotation
		/// thumbnail generation.
		/// </summary>
		public async Task<IResponseInformation> TryDownloadDocumentAnnotationThumbnailAsync(
			ISignedInUserCore user,
			long documentId,
			DravoNia.UI.ThumbnailSize thumbnailSize,
			uint index,
			Windows.Storage.IStorageFile storageFile,
			CancellationToken cancellationToken,
			IProgress<AmountOfDataTransferred> progress)
		{
			var endpoint = new HttpRequester(
				new Uri(this.liveBaseAddress, "/api/postcard/v5/papers/" + documentId.ToInvariantString() + "/annotation_thumb/"),
				webref.HttpMethod.Get,
				user.SignedInToken,
				Language.Japanese,
				this.appContext.StandardUserAgent,
				this.appContext.SystemProductName,
				this.appContext.SystemFamilyVersion);
			using (var response = await this.httpClient.GetAndDownloadAsFileAsync(endpoint, storageFile, cancellationToken, progress))
			{
				cancellationToken.ThrowIfCancellationRequested();
				await this.liveSessionPolicy.EnsureSuccessAndPromiseAsync(response);
				if (response.StatusCode >= webref.HttpStatusCode.BadRequest &&
					response.StatusCode <= webref.HttpStatusCode.NetworkAuthenticationRequired)
				{
					await storageFile.TrySafeDeleteAsync();
					return null;
				}
				return new ResponseInformation(
					DataPackServerApiHelper.GetUploadingVersion(response.Headers),
					DataPackServerApiHelper.GetDocumentAnnotationThumbnailGeneration(response.Headers)
				);
			}
		}

		/// <summary>
		/// Checks a snapshot page at the given position. The answer comes from the response headers
		/// through IsMessageHealthy, not from the status code.
		/// </summary>
		public async Task<bool> ExistDocumentAttachmentLayerSnapshotAsync(
			ISignedInUserCore user,
			long documentId,
			long snapshotId,
			int page,
			DocumentAttachmentLayerType layerType,
			CancellationToken cancellationToken)
		{
			var endpoint = new HttpRequester(
				new Uri(this.liveBaseAddress, "/api/postcard/v5/papers/" + documentId.ToInvariantString() + "/snapshots/" + snapshotId.ToInvariantString() + "/pages/?position=" + DataPackServerApiHelper.GetPagePositionValue(page)),
				webref.HttpMethod.Get,
				user.SignedInToken,
				Language.Japanese,
				this.appContext.StandardUserAgent,
				this.appContext.SystemProductName,
				this.appContext.SystemFamilyVersion);
			using (var response = await this.httpClient.GetAsync(endpoint, cancellationToken))
			{
				cancellationToken.ThrowIfCancellationRequested();
				await this.liveSessionPolicy.EnsureSuccessAndPromiseAsync(response);
				return response.Headers.IsMessageHealthy();
			}
		}

		/// <summary>
		/// Saves a snapshot's layer for the page position to storageFile as base64 content. It
		/// follows the same rules as TryGetDocumentAttachmentLayerAsync: false and a deleted file
		/// on a 400–511 status, true otherwise.
		/// </summary>
		public async Task<bool> TryGetDocumentAttachmentLayerSnapshotAsync(
			ISignedInUserCore user,
			long documentId,
			long snapshotId,
			int page,
			DocumentAttachmentLayerType layerType,
			Windows.Storage.IStorageFile storageFile,
			CancellationToken cancellationToken,
			IProgress<AmountOfDataTransferred> progress)
		{
			var endpoint = new HttpRequester(
				new Uri(this.liveBaseAddress, "/api/postcard/v5/papers/" + documentId.ToInvariantString() + "/snapshots/" + snapshotId.ToInvariantString() + "/" + CreateDocumentAttachmentLayerPartString(layerType) + "/?position=" + DataPackServerApiHelper.GetPagePositionValue(page) + "&base64=1"),
				webref.HttpMethod.Get,
				user.SignedInToken,
				Language.Japanese,
				this.appContext.StandardUserAgent,
				this.appContext.SystemProductName,
				this.appContext.SystemFamilyVersion);
			using (var response = await this.httpClient.GetAndDownloadAsFileAsync(endpoint, storageFile, cancellationToken, progress))
			{
				cancellationToken.ThrowIfCancellationRequested();
				await this.liveSessionPolicy.EnsureSuccessAndPromiseAsync(response);
				if (response.StatusCode >= webref.HttpStatusCode.BadRequest &&
					response.StatusCode <= webref.HttpStatusCode.NetworkAuthenticationRequired)
				{
					await storageFile.TrySafeDeleteAsync();
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Saves the annotation thumbnail of one snapshot to storageFile. On a 400–511 status it
		/// returns null and deletes the file, the same way
		/// TryDownloadDocumentAnnotationThumbnailAsync does.
		/// </summary>
		public async Task<IResponseInformation> TryDownloadDocumentAnnotationThumbnailSnapshotAsync(
			ISignedInUserCore user,
			long documentId,
			long snapshotId,
			DravoNia.UI.ThumbnailSize thumbnailSize,
			uint index,
			Windows.Storage.IStorageFile storageFile,
			CancellationToken cancellationToken,
			IProgress<AmountOfDataTransferred> progress)
		{
			var endpoint = new HttpRequester(
				new Uri(this.liveBaseAddress, "/api/postcard/v5/papers/" + documentId.ToInvariantString() + "/annotation_thumb_snapshot/" + snapshotId.ToInvariantString() + "/"),
				webref.HttpMethod.Get,
				user.SignedInToken,
				Language.Japanese,
				this.appContext.StandardUserAgent,
				this.appContext.SystemProductName,
				this.appContext.SystemFamilyVersion);
			using (var response = await this.httpClient.GetAndDownloadAsFileAsync(endpoint, storageFile, cancellationToken, progress))
			{
				cancellationToken.ThrowIfCancellationRequested();
				await this.liveSessionPolicy.EnsureSuccessAndPromiseAsync(response);
				if (response.StatusCode >= webref.HttpStatusCode.BadRequest &&
					response.StatusCode <= webref.HttpStatusCode.NetworkAuthenticationRequired)
				{
					await storageFile.TrySafeDeleteAsync();
					return null;
				}
				return new ResponseInformation(
					DataPackServerApiHelper.GetUploadingVersion(response.Headers),
					DataPackServerApiHelper.GetDocumentAnnotationThumbnailGeneration(response.Headers)
				);
			}
		}

		/// <summary>
		/// Adds one annotation package to a multipart form: the ink data, then frameCount
		/// thumbnails, then the page and generation fields. The data is sent from a temporary copy,
		/// and that copy belongs to the caller's Disposables.
		/// </summary>
		private static async Task AddAnnotationPackageToContentPartsAsync(Disposables disposables, webref.HttpMultipartFormDataContent contentParts, int frameCount, IAnnotationLayerUploadPackage annotationPackage, CancellationToken cancellationToken)
		{
			var annotationDataFile = await StorageHelper.GetTemporaryFileAsync();
			// Registering the temporary file right after it is created ties its cleanup to the
			// caller's Disposables, even if a later step in this method throws.
			disposables.Add(annotationDataFile);

			using (var stream = await StorageHelper.OpenAsync(annotationPackage.InkObjectFile))
			{
				// The ink object file is copied into the temporary file, and the upload part is
				// opened from that copy rather than from the package's own file.
				await annotationPackage.InkObjectFile.CopyToAsync(annotationDataFile);
			}
			var dataContent = new webref.HttpStreamContent(await annotationDataFile.OpenSequentialReadAsync());
			// The part is named annotation_layer_data but keeps the original ink file's name as
			// its filename.
			contentParts.Add(dataContent, "annotation_layer_data", annotationPackage.InkObjectFile.Name);
			// Only the first frameCount entries of ThumbnailFiles are sent, so frameCount is
			// expected not to exceed the number of thumbnails the package holds.
			for (int I = 0; I < frameCount; I++)
			{
				var thumbnailFile = annotationPackage.ThumbnailFiles[I];
				var thumbnailContent = new webref.HttpStreamContent(await thumbnailFile.OpenSequentialReadAsync());
				// Each thumbnail gets an indexed part name, thumbnail_pictures[...], with the
				// index formatted by ToInvariantString('0', 1), and keeps its own file name.
				contentParts.Add(thumbnailContent, "thumbnail_pictures[" + I.ToInvariantString('0', 1) + "]", thumbnailFile.Name);
			}
			// Uses the same thumbnail_page and generation field names as the single-thumbnail
			// uploads, taken from the package and formatted in invariant form.
			contentParts.Add(new webref.HttpStringContent(annotationPackage.PageNumber.ToInvariantString()), "thumbnail_page");
			contentParts.Add(new webref.HttpStringContent(annotationPackage.GenerationNumber.ToInvariantString()), "generation");
		}
	}
}
