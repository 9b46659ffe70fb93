/*
 * Fetches one submission's details from the server as JSON and converts them into model objects: a
 * message, author-hiding flag, answer-reveal setting and the list of submitted documents. The
 * request goes through RunPersonalUserFunctionAsync, which supplies the signed-in user's token.
 * The response must pass the status check before its body is read and parsed. A second helper
 * parses a JSON array of recently submitted files and tags each entry with the course and
 * submission it belongs to.
 */
using Faye;
using DravoNia;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Models.Remote;
using QuataTix.Models.Submissions;
using DravoNiaPdf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Media;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Web.Http;
using Windows.Web.Http.Filters;
using Windows.Web.Http.Headers;

namespace QuataTix.Services.Remote
{
	public sealed partial class RemoteClientService
		: IRemoteClientService, IDisposable
	{

		/// <summary>
		/// Builds the URL from a template in which {0} is the auth token, {1} the course id and {2}
		/// the submission number. The with_teacher=true flag is always sent.
		/// </summary>
		public async Task<RemoteSubmissionDetails> GetSubmissionDetailsAsync(ISignedInUserCore user, long courseId,
			long submissionNumber, CancellationToken cancellationToken)
		{
			using (var response = await RunPersonalUserFunctionAsync(
				(userToken, cancelToken) =>
					_httpClient.HookGetAsync(
						ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
							"/api/courses/{1}/submissions/{2}/detail?auth_token={0}&with_teacher=true",
							userToken.AuthToken, courseId, submissionNumber), cancelToken),
				user, cancellationToken))
			{
				// The status is checked here, so an error response is never parsed as submission
				// JSON.
				EnsureSuccessStatusCode(response);

				var jsonString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
				Log.Debug(jsonString);
				var json = JsonObject.Parse(jsonString);
				var message = json.SafeGetNamedString("message", string.Empty);
				var hideAuthor = json.SafeGetNamedBoolean("hide_author");
				// If reveal_answer is absent or cannot be read, it becomes default(RevealAnswer).
				var revealAnswer = SafeGetNamedNullableRevealAnswer(json, "reveal_answer") ?? default(RevealAnswer);

				var jsonSubmits = json.SafeGetNamedArray("submissions");
				// Entries that are not JSON objects map to null and are dropped by the Where. A
				// missing submissions array leaves submits null, which is replaced by an empty
				// list below.
				var submits = jsonSubmits?.Select(it =>
				{
					var submit = it.SafeGetObject();
					if (submit == null)
					{
						return null;
					}

					var id = submit.SafeGetNamedInt64("id");
					var extension = submit.SafeGetNamedFileExtension("extension");
					var pageCount = submit.SafeGetNamedInt32("page_count");
					var authorId = submit.SafeGetNamedInt64("author_id");
					var timestamp = submit.SafeGetNamedNullableDateTimeOffset("timestamp");
					var jsonReplyStatus = submit.SafeGetNamedObject("reply_status");
					// replyStatus stays null when the submission has no reply_status object.
					ReplyStatus replyStatus = null;
					if (jsonReplyStatus != null)
					{
						bool done = jsonReplyStatus.SafeGetNamedBoolean("done"),
							updatedAnnotationLayer = jsonReplyStatus.SafeGetNamedBoolean("annotation_layer_updated"),
							updatedExtensionLayer = jsonReplyStatus.SafeGetNamedBoolean("extension_layer_updated");
						replyStatus = new ReplyStatus(done, updatedAnnotationLayer, updatedExtensionLayer);
					}

					var documentUrl = submit.SafeGetNamedString("document_url");

					var jsonDocumentThumbnailUrls = submit.SafeGetNamedObject("document_thumbnail");
					// Thumbnail URLs are optional; without a document_thumbnail object this stays
					// null.
					DocumentThumbnailUrls documentThumbnails = null;
					if (jsonDocumentThumbnailUrls != null)
					{
						long generation = jsonDocumentThumbnailUrls.SafeGetNamedInt64("generation");
						var small_ = jsonDocumentThumbnailUrls.SafeGetNamedString("small");
						var medium_ = jsonDocumentThumbnailUrls.SafeGetNamedString("medium");
						documentThumbnails = new DocumentThumbnailUrls(generation, small_, medium_);
					}

					// Annotation thumbnails have the same generation/small/medium shape, so they
					// are parsed into the same DocumentThumbnailUrls type.
					var jsonAnnotationThumbnailUrls = submit.SafeGetNamedObject("annotation_thumbnail");
					DocumentThumbnailUrls annotationThumbnails = null;
					if (jsonAnnotationThumbnailUrls != null)
					{
						long generation = jsonAnnotationThumbnailUrls.SafeGetNamedInt64("generation");
						var small_ = jsonAnnotationThumbnailUrls.SafeGetNamedString("small");
						var medium_ = jsonAnnotationThumbnailUrls.SafeGetNamedString("medium");
						annotationThumbnails = new DocumentThumbnailUrls(generation, small_, medium_);
					}


					return new RemoteSubmittedDocument(id, extension, pageCount, authorId, timestamp, documentUrl,
						documentThumbnails, annotationThumbnails, replyStatus);
				})?.Where(it => it != null)?.ToList();
				if (submits == null)
				{
					submits = new List<RemoteSubmittedDocument>();
				}

				return new RemoteSubmissionDetails(message, hideAuthor, revealAnswer, submits);
			}
		}

		/// <summary>
		/// Expects the body to be a top-level JSON array. Each entry keeps only its id and
		/// author_id, and is combined with the caller's courseId and submissionNumber, since those
		/// values are not read from the entry.
		/// </summary>
		private static async Task<List<RecentSubmittedDocument>> PerseRecentlySubmittedFilesAsync(HttpResponseMessage response,
			long courseId, long submissionNumber, CancellationToken cancellationToken)
		{
			var json = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
			Log.Debug(json);

			return JsonArray.Parse(json)
				.Select(entry =>
				{
					var o = entry.SafeGetObject();
					var id = o.SafeGetNamedInt64("id");
					var authorId = o.SafeGetNamedInt64("author_id");
					return new RecentSubmittedDocument(courseId, submissionNumber, id, authorId);
				})
				.ToList();
		}
	}
}
