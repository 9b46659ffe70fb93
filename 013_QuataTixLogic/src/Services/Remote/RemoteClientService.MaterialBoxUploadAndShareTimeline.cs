/*
 * Sends documents to a course endpoint as multipart POSTs and reads a numeric document id from the
 * JSON reply, and turns a share-timeline JSON response into a RemoteTimeline. Each upload runs
 * inside RunPersonalUserFunctionAsync, which hands the lambda a user token and a cancel token. The
 * lambda builds the form from the package: the file, asset references, thumbnails, optional
 * annotations and an optional group id. Streams opened along the way are added to a Disposables
 * container whose using block ends only after the post has been awaited. The two upload methods
 * differ only in endpoint path and the submission method's extra submit_number field.
 */
namespace QuataTix.Logic.Services.Remote
{
	using System;
	using System.Globalization;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Diagnostics;
	using System.Diagnostics.Contracts;
	using System.Linq.Expressions;
	using System.Runtime.CompilerServices;
	using System.Dynamic;

	using DravoNia.Foundation;
	using DravoNia.Logging;

	using QuataTix.Logic.Models;
	using QuataTix.Logic.Models.Documents;
	using QuataTix.Logic.Models.Materials;
	using QuataTix.Logic.Models.Organization;
	using QuataTix.Logic.Models.Remote;
	using QuataTix.Logic.Models.Themal;

	using Windows.Data.Json;
	using Windows.Web.Http;
	using Windows.Web.Http.Headers;

	public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
	{
		/// <summary>
		/// Posts to the course's submit endpoint and returns the server's document_id, or 0 when
		/// the reply body is not a JSON object.
		/// </summary>
		public async Task<long> SubmitDocumentToSelectedAsync(ISubmitUploadPackage uploadPackage, long submissionNumber, IProgress<AmountOfDataTransferred> progress, ISignedInUserCore user, CancellationToken cancellationToken)
		{
			using (var response = await this.RunPersonalUserFunctionAsync
			(async (userToken, cancelToken) =>
			{
				// Wraps the whole request so every opened file stream stays alive while
				// HookPostAsync reads it; closing the streams earlier would leave the stream parts
				// unreadable during sending.
				using (var disposables = new Disposables())
				{
					var requestUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{0}/submit", uploadPackage.CourseId);

					var content = new HttpMultipartFormDataContent();
					content.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
					content.Add(new HttpStringContent(uploadPackage.Name), "name");
					// Invariant culture keeps the number free of culture-specific formatting, so
					// 1234 is sent as "1234".
					content.Add(new HttpStringContent(submissionNumber.ToString(CultureInfo.InvariantCulture)), "submit_number");
					content.Add(new HttpStringContent(uploadPackage.FrameCount.ToString(CultureInfo.InvariantCulture)), "page_count");

					{
						var storageFile = uploadPackage.Content;

						var randomAccessStream = disposables.Add(await storageFile.OpenReadAsync().AsTask(cancelToken));

						var httpStreamContent = new HttpStreamContent(randomAccessStream);

						httpStreamContent.Headers.ContentType = new HttpMediaTypeHeaderValue(storageFile.SafeGetContentType());

						// The part's file name is "document" followed by the file's FileType, so
						// the server sees the original extension.
						content.Add(httpStreamContent, "data", "document" + storageFile.FileType);
					}

					// The assets field is sent only when there is at least one reference; each key
					// becomes a GUID JSON value, and the array travels as a single stringified
					// text part.
					if (uploadPackage.AssetReference.Any())
					{
						var requestAssetReferenceArray = new JsonArray();
						foreach (var assetReferenceKey in uploadPackage.AssetReference)
						{
							requestAssetReferenceArray.Add(assetReferenceKey.CreateGuidValue());
						}
						content.Add(new HttpStringContent(requestAssetReferenceArray.Stringify()), "assets");
					}

					// Materialised once so the Any check, Count and indexing all see the same
					// sequence without enumerating it again.
					var thumbnailFiles = uploadPackage.Thumbnails.ToList();

					if (thumbnailFiles.Any())
					{
						var thumbnailIndexArray = new JsonArray();

						for (int thumbnailIndex = 0; thumbnailIndex < thumbnailFiles.Count; thumbnailIndex++)
						{
							var storageFile = thumbnailFiles[thumbnailIndex];

							var randomAccessStream = disposables.Add(await storageFile.OpenReadAsync().AsTask(cancelToken));

							// Thumbnails are named thumb0, thumb1 and so on; the same name serves
							// as both form field and file stem, and thumbnail_index lists those
							// names in upload order.
							var fileName = string.Format(CultureInfo.InvariantCulture, "thumb{0}", thumbnailIndex);

							var httpStreamContent = new HttpStreamContent(randomAccessStream);

							httpStreamContent.Headers.ContentType = new HttpMediaTypeHeaderValue(storageFile.SafeGetContentType());

							content.Add(httpStreamContent, fileName, fileName + storageFile.FileType);

							thumbnailIndexArray.Add(fileName.SafeCreateStringValue());
						}

						content.Add(new HttpStringContent(thumbnailIndexArray.Stringify()), "thumbnail_index");
					}

					// Annotations are attached only when the capabilities report document
					// attachment support and the package has annotations; otherwise they are left
					// out without any error.
					var capabilities = userToken.GetCapabilities();

					if (capabilities.IsDocumentAttachmentSupported)
					{
						if (uploadPackage.Annotations != null)
						{
							await AddAnnotationPackageToContentPartsAsync(disposables, content, uploadPackage.FrameCount, uploadPackage.Annotations, cancelToken);
						}
					}

					var groupId = uploadPackage.GroupId;

					// Only a null group id is skipped; an empty string is still sent.
					if (groupId != null)
					{
						content.Add(new HttpStringContent(groupId), "group_id");
					}

					// The progress reporter is passed through to the post, and the resulting
					// response is returned out of the lambda for the outer using to dispose.
					return await this._httpClient.HookPostAsync(requestUri, content, cancelToken, progress);
				}

			}, user, cancellationToken))
			{
				// The status is checked before the body is read, so an error reply is not parsed
				// as a document result.
				this.EnsureSuccessStatusCode(response);

				var responseContentString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);

				Log.Debug(responseContentString);

				JsonObject responseContentObject;

				// TryParse turns a body that is not a JSON object into a result of 0 instead of an
				// exception.
				if (!JsonObject.TryParse(responseContentString, out responseContentObject))
				{
					return 0;
				}

				var submissionDocumentId = responseContentObject.SafeGetNamedInt64("document_id");

				return submissionDocumentId;
			}
		}

		/// <summary>
		/// Same form as SubmitDocumentToSelectedAsync, but posted to the course's materials
		/// endpoint and without submit_number; returns document_id, or 0 for a non-object reply.
		/// </summary>
		public async Task<long> UploadFileToMaterialBoxAsync(IMaterialBoxUploadPackage uploadPackage, IProgress<AmountOfDataTransferred> progress, ISignedInUserCore user, CancellationToken cancellationToken)
		{
			using (var response = await this.RunPersonalUserFunctionAsync
			(async (userToken, cancelToken) =>
			{
				using (var disposables = new Disposables())
				{
					// The endpoint path here is the only routing difference from the submission
					// upload.
					var requestUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{0}/materials", uploadPackage.CourseId);

					var content = new HttpMultipartFormDataContent();
					content.Add(new HttpStringContent(userToken.AuthToken), "auth_token");
					content.Add(new HttpStringContent(uploadPackage.Name), "name");
					content.Add(new HttpStringContent(uploadPackage.FrameCount.ToString(CultureInfo.InvariantCulture)), "page_count");

					{
						var storageFile = uploadPackage.Content;

						var randomAccessStream = disposables.Add(await storageFile.OpenReadAsync().AsTask(cancelToken));

						var httpStreamContent = new HttpStreamContent(randomAccessStream);

						httpStreamContent.Headers.ContentType = new HttpMediaTypeHeaderValue(storageFile.SafeGetContentType());

						content.Add(httpStreamContent, "data", "document" + storageFile.FileType);
					}

					if (uploadPackage.AssetReference.Any())
					{
						var requestAssetReferenceArray = new JsonArray();
						foreach (var assetReferenceKey in uploadPackage.AssetReference)
						{
							requestAssetReferenceArray.Add(assetReferenceKey.CreateGuidValue());
						}
						content.Add(new HttpStringContent(requestAssetReferenceArray.Stringify()), "assets");
					}

					var thumbnailFiles = uploadPackage.Thumbnails.ToList();

					if (thumbnailFiles.Any())
					{
						var thumbnailIndexArray = new JsonArray();

						for (int thumbnailIndex = 0; thumbnailIndex < thumbnailFiles.Count; thumbnailIndex++)
						{
							var storageFile = thumbnailFiles[thumbnailIndex];

							var randomAccessStream = disposables.Add(await storageFile.OpenReadAsync().AsTask(cancelToken));

							var fileName = string.Format(CultureInfo.InvariantCulture, "thumb{0}", thumbnailIndex);

							var httpStreamContent = new HttpStreamContent(randomAccessStream);

							httpStreamContent.Headers.ContentType = new HttpMediaTypeHeaderValue(storageFile.SafeGetContentType());

							content.Add(httpStreamContent, fileName, fileName + storageFile.FileType);

							thumbnailIndexArray.Add(fileName.SafeCreateStringValue());
						}

						content.Add(new HttpStringContent(thumbnailIndexArray.Stringify()), "thumbnail_index");
					}

					var capabilities = userToken.GetCapabilities();

					if (capabilities.IsDocumentAttachmentSupported)
					{
						if (uploadPackage.Annotations != null)
						{
							await AddAnnotationPackageToContentPartsAsync(disposables, content, uploadPackage.FrameCount, uploadPackage.Annotations, cancelToken);
						}
					}

					var groupId = uploadPackage.GroupId;

					if (groupId != null)
					{
						content.Add(new HttpStringContent(groupId), "group_id");
					}

					return await this._httpClient.HookPostAsync(requestUri, content, cancelToken, progress);
				}

			}, user, cancellationToken))
			{
				this.EnsureSuccessStatusCode(response);
				
				var responseContentString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);

				Log.Debug(responseContentString);

				JsonObject responseContentObject;

				if (!JsonObject.TryParse(responseContentString, out responseContentObject))
				{
					return 0;
				}

				var submissionDocumentId = responseContentObject.SafeGetNamedInt64("document_id");

				return submissionDocumentId;
			}
		}

		/// <summary>
		/// Reads a response the caller still owns; it neither checks the status code nor disposes
		/// the response. Unlike the upload methods, it uses JsonObject.Parse, which throws on a
		/// body that is not a JSON object.
		/// </summary>
		public async Task<RemoteTimeline> PerseShareTimelineAsync(HttpResponseMessage response, ISignedInUserCore user, CancellationToken cancellationToken)
		{
			var responseContentString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);

			Log.Debug(responseContentString);

			var responseContentObject = JsonObject.Parse(responseContentString);

			var responseOldest = responseContentObject.SafeGetNamedBoolean("oldest");

			// A missing documents array falls back to an empty one, giving a timeline with no
			// activities. The Select is deferred, so entries are parsed and user is read only when
			// the sequence is enumerated.
			var responseDocuments = responseContentObject.SafeGetNamedArray("documents", new JsonArray()).Select
			(entry =>
			{
				var responseDocument = entry.SafeGetObject();

				var responseDocumentDocumentId = responseDocument.SafeGetNamedInt64("id");

				var responseDocumentExtension = responseDocument.SafeGetNamedFileExtension("extension");

				var responseDocumentAuthorId = responseDocument.SafeGetNamedInt64("author_id");

				var responseDocumentTimestamp = responseDocument.SafeGetNamedDateTimeOffset("timestamp");

				var responseDocumentSharedWithIdArray = responseDocument.SafeGetNamedArray("shared_with");

				var responseDocumentIsRead = responseDocument.SafeGetNamedBoolean("is_read");

				var responseDocumentPageCount = responseDocument.SafeGetNamedInt32("page_count");

				var signedInSerial = user.PersonalUser.Id;
				
				// Sorting on a boolean key in descending order puts true first, so the signed-in
				// user's id moves to the front while the other ids keep their order, because
				// OrderBy is stable. For example, [5, 9, 7] with user 9 becomes [9, 5, 7].
				var responseDocumentSharedWithIdCollection = responseDocumentSharedWithIdArray.Select(value => value.SafeGetInt64()).OrderByDescending(value => value == signedInSerial);
				
				// The attachment kind is fixed to DocumentAttachment.Static for every timeline
				// entry.
				return new RemoteDocumentActivity(responseDocumentTimestamp, responseDocumentDocumentId, responseDocumentExtension, responseDocumentPageCount, responseDocumentAuthorId, responseDocumentSharedWithIdCollection, DocumentAttachment.Static, responseDocumentIsRead);
			});

			// The oldest flag from the response is passed through unchanged alongside the lazily
			// built activities.
			return new RemoteTimeline(responseOldest, responseDocuments);
		}

	}
}
