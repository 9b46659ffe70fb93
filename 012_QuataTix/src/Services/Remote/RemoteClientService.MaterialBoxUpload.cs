/*
 * Uploads files to the material box as multipart HTTP POSTs. Each request runs through
 * RunPersonalUserFunctionAsync, which hands the signed-in user's token and a cancellation token to
 * a lambda that builds the form parts. Streams opened for the request body are registered with a
 * Disposables scope, so they are released when the lambda returns after the post. Each method
 * checks the response status and logs the body, then either parses a document id from it or
 * returns it as raw text.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.Series;
using QuataTix.Models.Documents;
using QuataTix.Models.Remote;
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
		#region IRemoteClientService members

		/// <summary>
		/// Returns the server's document_id from the JSON response, or 0 when the body does not
		/// parse as a JSON object.
		/// </summary>
		public async Task<long> UploadFileToMaterialBoxAsync(ISignedInUserCore user,
			IMaterialBoxUploadPackage uploadPackage, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
		{
			using (var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
			{
				using (var disposables = new Disposables())
				{
					var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{0}/materials",
						uploadPackage.CourseId);
					var content = new HttpMultipartFormDataContent();
					content.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
					content.Add(new HttpStringContent(uploadPackage.Name), "name");
					content.Add(new HttpStringContent(uploadPackage.FrameCount.ToString(CultureInfo.InvariantCulture)),
						"page_count");

					// The stream goes into disposables rather than its own using block, so it
					// stays readable while HookPostAsync sends the body and is disposed only after
					// that await finishes.
					var stream = disposables.Add(await uploadPackage.Content.OpenReadAsync().AsTask(cancelToken));
					var streamContent = new HttpStreamContent(stream);
					streamContent.Headers.ContentType = new HttpMediaTypeHeaderValue(uploadPackage.Content.SafeGetContentType());
					content.Add(streamContent, "data", "document" + uploadPackage.Content.FileType);

					// ToList materialises the sequence once, so counting and enumerating do not
					// read the source twice; the assets part is left out entirely when the list is
					// empty.
					var assetReference = uploadPackage.AssetReference.ToList();
					if (assetReference.Count > 0)
					{
						var assetJsonArray = new JsonArray();
						foreach (var assetId in assetReference)
						{
							assetJsonArray.Add(assetId.CreateGuidValue());
						}
						content.Add(new HttpStringContent(assetJsonArray.Stringify()), "assets");
					}

					// Each thumbnail's part is named by its index: the third one becomes "thumb2"
					// with filename "thumb2.png" for a .png file, because FileType includes the
					// dot. thumbnail_index then lists these names in the same order.
					var thumbnails = uploadPackage.Thumbnails.ToList();
					if (thumbnails.Count > 0)
					{
						var thumbnailNameArray = new JsonArray();
						for (var i = 0; i < thumbnails.Count; i++)
						{
							var thumb = thumbnails[i];
							var thumbnailStream = disposables.Add(await thumb.OpenReadAsync().AsTask(cancelToken));
							var nameToken = string.Format(CultureInfo.InvariantCulture, "thumb{0}", i);
							var thumbnailContent = new HttpStreamContent(thumbnailStream);
							thumbnailContent.Headers.ContentType = new HttpMediaTypeHeaderValue(thumb.SafeGetContentType());
							content.Add(thumbnailContent, nameToken, nameToken + thumb.FileType);
							thumbnailNameArray.Add(nameToken.SafeCreateStringValue());
						}
						content.Add(new HttpStringContent(thumbnailNameArray.Stringify()), "thumbnail_index");
					}

					var capability = userToken.GetCapabilities();
					// Annotations are attached only when the token's capabilities allow document
					// attachments and the package carries annotations; otherwise the upload goes
					// ahead without them.
					if (capability.IsDocumentAttachmentSupported && uploadPackage.Annotations != null)
					{
						await AddAnnotationPackageToContentPartsAsync(disposables, content, uploadPackage.FrameCount,
							uploadPackage.Annotations, cancelToken);
					}

					var groupId = uploadPackage.GroupId;
					// The group_id part is sent only when the package has a group.
					if (groupId != null)
					{
						content.Add(new HttpStringContent(groupId), "group_id");
					}

					return await _httpClient.HookPostAsync(uri, content, cancelToken, progress);
				}
			}, user, cancellationToken))
			{
				// A failed status is handled before the body is read, so the parsing below only
				// sees successful responses.
				EnsureSuccessStatusCode(response);

				var responseBody = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
				Log.Debug(responseBody);

				JsonObject responseObject;
				if (!JsonObject.TryParse(responseBody, out responseObject)) return 0;
				return responseObject.SafeGetNamedInt64("document_id");
			}
		}

		/// <summary>
		/// Returns the raw response body unparsed; groupId appears both in the URI path and as a
		/// form field.
		/// </summary>
		public async Task<string> UploadUnusableFileToMaterialBoxAsync(ISignedInUserCore user, string groupId,
			IStorageFile file, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
		{
			using (var response = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
			{
				using (var disposables = new Disposables())
				{
					var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/document_groups/{0}/files",
						groupId);
					var content = new HttpMultipartFormDataContent();
					content.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
					content.Add(new HttpStringContent(file.Name), "name");
					content.Add(new HttpStringContent(groupId), "group_id");

					var stream = disposables.Add(await file.OpenReadAsync().AsTask(cancelToken));
					var streamContent = new HttpStreamContent(stream);
					streamContent.Headers.ContentType = new HttpMediaTypeHeaderValue(file.SafeGetContentType());
					// The part's filename is the file's own name, unlike the material upload,
					// which uses "document" plus the file type.
					content.Add(streamContent, "data", file.Name);

					return await _httpClient.HookPostAsync(uri, content, cancelToken, progress);
				}
			}, user, cancellationToken))
			{
				EnsureSuccessStatusCode(response);

				var responseBody = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
				Log.Debug(responseBody);

				return responseBody;
			}
		}

		#endregion

	}
}
