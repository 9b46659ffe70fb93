/*
 * Sends a document reply to the server as a multipart POST and reads a course's submission
 * timeline from JSON into activity objects. Both network calls build their request inside a lambda
 * that receives a SignedInToken, then pass that lambda to RunPersonalUserFunctionAsync and check
 * the status with EnsureSuccessStatusCode. ListSubmissionTimelineAsync fetches the timeline and
 * hands the still-open response to PerseSubmissionTimelineAsync. That method picks a parsing
 * scheme from the user's IsDocumentAttachmentSupported capability, since the two schemes tell
 * entry kinds apart in different ways.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Web.Http;
using Windows.Web.Http.Headers;
using DravoNiaDX;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Exceptions;
using QuataTix.Models.Remote;
using QuataTix.Models.Documents;
using System.Diagnostics;

namespace QuataTix.Services.Remote
{
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// Uploads a reply for package.DocumentId, with optional document and annotation thumbnails
        /// as file parts; progress is passed through to the POST so upload progress can be
        /// reported.
        /// </summary>
        public async Task ReplyDocumentAsync(ISignedInUserCore user, ReplyDocumentPackage package, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            // The request is built inside this lambda because the auth token and server address
            // only become available from the SignedInToken that RunPersonalUserFunctionAsync
            // supplies.
            Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> execute = async (userToken, cancelToken) =>
            {
                // Checked before any stream is opened, so an unsupported server fails without
                // touching the thumbnail files.
                if (!userToken.GetCapabilities().IsQuickSendbackSupported)
                    throw new NotSupportedServerVersionApiException("Required server api version 12.");

                // Thumbnail streams are registered with disp, and this block ends only after the
                // POST has been awaited, so the streams stay open while the form body is sent.
                using (var disp = new Disposables())
                {
                    var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/documents/{0}/reply", package.DocumentId);

                    // For this POST the auth token travels as a form field; the GET in
                    // ListSubmissionTimelineAsync puts it in the query string instead.
                    var form = new HttpMultipartFormDataContent
                    {
                        { new HttpStringContent(userToken.AuthToken), "auth_token" },
                    };

                    // A null or empty list sends neither file parts nor a thumbnail_index field.
                    if (package.DocumentThumbnails != null && package.DocumentThumbnails.Count > 0)
                    {
                        var jsonArray = new JsonArray();

                        // The index array keeps one slot per list position, so the server can
                        // match parts to positions. For example, [a, null, c] gives parts thumb0
                        // and thumb2 and thumbnail_index ["thumb0",null,"thumb2"].
                        for (int i = 0; i < package.DocumentThumbnails.Count; i++)
                        {
                            var thumb = package.DocumentThumbnails[i];
                            if (thumb != null)
                            {
                                var thumbnailStream = disp.Add(await thumb.OpenReadAsync().AsTask(cancellationToken));
                                // InvariantCulture keeps the numeric suffix free of
                                // culture-specific digits, so part names stay exactly "thumb0",
                                // "thumb1", and so on.
                                var thumbnailName = string.Format(CultureInfo.InvariantCulture, "thumb{0}", i);

                                var c = new HttpStreamContent(thumbnailStream);
                                c.Headers.ContentType = new HttpMediaTypeHeaderValue(thumb.SafeGetContentType());
                                // The part name has no extension, while the file name appends
                                // thumb.FileType to it.
                                form.Add(c, thumbnailName, thumbnailName + thumb.FileType);

                                jsonArray.Add(JsonExtension.SafeCreateStringValue(thumbnailName));
                            }
                            else
                            {
                                // A null entry still takes a JSON null slot, so later indices are
                                // not shifted.
                                jsonArray.Add(JsonExtension.CreateNullValue());
                            }
                        }

                        var s = new HttpStringContent(jsonArray.Stringify());
                        form.Add(s, "thumbnail_index");
                    }

                    // Same scheme as the document thumbnails, but with the "annot_thumb" prefix
                    // and the annotation_thumbnail_index field, so both sets can share one form
                    // without name clashes.
                    if (package.AnnotationThumbnails != null && package.AnnotationThumbnails.Count > 0)
                    {
                        var jsonArray = new JsonArray();

                        for (int i = 0; i < package.AnnotationThumbnails.Count; i++)
                        {
                            var thumb = package.AnnotationThumbnails[i];
                            if (thumb != null)
                            {
                                var thumbnailStream = disp.Add(await thumb.OpenReadAsync().AsTask(cancellationToken));
                                var thumbnailName = string.Format(CultureInfo.InvariantCulture, "annot_thumb{0}", i);

                                var c = new HttpStreamContent(thumbnailStream);
                                c.Headers.ContentType = new HttpMediaTypeHeaderValue(thumb.SafeGetContentType());
                                form.Add(c, thumbnailName, thumbnailName + thumb.FileType);

                                jsonArray.Add(JsonExtension.SafeCreateStringValue(thumbnailName));
                            }
                            else
                            {
                                jsonArray.Add(JsonExtension.CreateNullValue());
                            }
                        }

                        var s = new HttpStringContent(jsonArray.Stringify());
                        form.Add(s, "annotation_thumbnail_index");
                    }

                    // The response is attached so the using block owns it while the status is
                    // checked; Detach on the success path hands it to the caller, which disposes
                    // it.
                    using (var response = Detachable.Attach(await _httpClient.HookPostAsync(uri, form, cancellationToken, progress)))
                    {
                        // A 500 status becomes ReplyDocumentThumbnailNotReadiedException with two
                        // empty index lists. Other statuses are returned as they are and judged by
                        // EnsureSuccessStatusCode at 111.
                        if (response.Ref.StatusCode == HttpStatusCode.InternalServerError)
                        {
                            throw new ReplyDocumentThumbnailNotReadiedException(new List<int>(), new List<int>());
                        }
                        return response.Detach();
                    }
                }
            };

            using (var response = await RunPersonalUserFunctionAsync(execute, user, cancellationToken))
            {
                EnsureSuccessStatusCode(response);
            }
        }

        /// <summary>
        /// Reads the whole response body, logs it at debug level and maps each "timeline" element
        /// to an IRemoteActivity. A missing "oldest" defaults to false and a missing "timeline" to
        /// an empty array.
        /// </summary>
        public async Task<RemoteTimeline> PerseSubmissionTimelineAsync(HttpResponseMessage response, ISignedInUserCore user, long currentSubmissionNumber, CancellationToken cancellationToken)
        {
            string text = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
            Log.Debug(text);
            JsonObject jsonObject = JsonObject.Parse(text);
            bool oldest = jsonObject.SafeGetNamedBoolean("oldest", false);
            JsonArray timelineArray = jsonObject.SafeGetNamedArray("timeline", new JsonArray());

            // The capability is read once, outside the lambda, so every entry is parsed under the
            // same scheme.
            bool isDocumentAttachmentSupported = user.GetCapabilities().IsDocumentAttachmentSupported;
            // The query is deferred: entries are converted only when the sequence is enumerated,
            // and again on each enumeration. It reads only the parsed timelineArray, so it does
            // not depend on the response after this method returns.
            IEnumerable<IRemoteActivity> timeline = from entry in timelineArray.Select(delegate(IJsonValue entry)
            {
                var source = entry.SafeGetObject(null);
                DateTimeOffset timestamp = source.SafeGetNamedDateTimeOffset("timestamp");
                IRemoteActivity result;
                // With attachment support, an explicit "type" field chooses the activity kind.
                // Without it, the kind is inferred from which fields are null, starting at 189.
                if (isDocumentAttachmentSupported)
                {
                    string type = source.SafeGetNamedString("type", null);
                    switch (type)
                    {
                        case "submission":
                            {
                                long documentId = source.SafeGetNamedInt64("document_id", 0L);
                                string extension = source.SafeGetNamedFileExtension("extension");
                                long authorId = source.SafeGetNamedInt64("submission_author_id", 0L);
                                int pageCount = source.SafeGetNamedInt32("page_count", 0);
                                bool isRead = source.SafeGetNamedBoolean("is_read", false);
                                // For submissions the snapshot is optional: an absent or null
                                // value gives DocumentAttachment.Static, and a number gives a
                                // snapshot at that value.
                                long? snapshot = source.SafeGetNamedNullableInt64("attachment_snapshot");
                                DocumentAttachment attachment;
                                if (!snapshot.HasValue)
                                {
                                    attachment = DocumentAttachment.Static;
                                }
                                else
                                {
                                    attachment = DocumentAttachment.SnapshotAt(snapshot.Value);
                                }
                                result = new RemoteDocumentActivity(timestamp, documentId, extension, pageCount, authorId, null, attachment, isRead);
                            }
                            break;
                        case "message":
                        // Both type spellings are parsed the same way into a message activity.
                        case "messsage":
                            {
                                string message = source.SafeGetNamedString("submission_message", null);
                                long submissionNumber = source.SafeGetNamedInt64("submission_number", 0L);
                                long authorId = source.SafeGetNamedInt64("submission_author_id", 0L);
                                // The last argument marks whether this entry is the caller's
                                // current submission. For example, currentSubmissionNumber 3 and
                                // submission_number 3 give true.
                                result = new RemoteSubmisionActivity(timestamp, message, submissionNumber, authorId, currentSubmissionNumber == submissionNumber, false);
                            }
                            break;
                        case "distribution":
                            {
                                long documentId = source.SafeGetNamedInt64("document_id", 0L);
                                string extension = source.SafeGetNamedFileExtension("extension");
                                // Distributions take their author from document_author_id, while
                                // submissions and comments use submission_author_id.
                                long authorId = source.SafeGetNamedInt64("document_author_id", 0L);
                                int pageCount = source.SafeGetNamedInt32("page_count", 0);
                                bool isRead = source.SafeGetNamedBoolean("is_read", false);
                                result = new RemoteDocumentActivity(timestamp, documentId, extension, pageCount, authorId, null, DocumentAttachment.Static, isRead);
                            }
                            break;
                        case "comment":
                            {
                                long documentId = source.SafeGetNamedInt64("document_id", 0L);
                                string extension = source.SafeGetNamedFileExtension("extension");
                                int pageCount = source.SafeGetNamedInt32("page_count", 0);
                                bool isRead = source.SafeGetNamedBoolean("is_read", false);
                                long authorId = source.SafeGetNamedInt64("submission_author_id", 0L);
                                // Comments always get a snapshot attachment, and a missing
                                // attachment_snapshot becomes SnapshotAt(0).
                                DocumentAttachment attachment = DocumentAttachment.SnapshotAt(source.SafeGetNamedInt64("attachment_snapshot", 0L));
                                result = new RemoteDocumentActivity(timestamp, documentId, extension, pageCount, authorId, null, attachment, isRead);
                            }
                            break;
                        default:
                            // Unknown or missing types yield null, which the where clause drops,
                            // so they never reach RemoteTimeline.
                            return null;
                    }
                    return result;
                }
                // Older scheme: a null submission_number marks a distributed document, with its
                // author in document_author_id and a Static attachment.
                if (source.IsNamedNull("submission_number"))
                {
                    long documentId = source.SafeGetNamedInt64("document_id", 0L);
                    string extension = source.SafeGetNamedFileExtension("extension");
                    long authorId = source.SafeGetNamedInt64("document_author_id", 0L);
                    int pageCount = source.SafeGetNamedInt32("page_count", 0);
                    bool isRead = source.SafeGetNamedBoolean("is_read", false);
                    result = new RemoteDocumentActivity(timestamp, documentId, extension, pageCount, authorId, null, DocumentAttachment.Static, isRead);
                }
                else
                {
                    // When submission_number is present, a non-null document_id marks a submitted
                    // document; otherwise the entry is a text message.
                    if (!source.IsNamedNull("document_id"))
                    {
                        long documentId = source.SafeGetNamedInt64("document_id", 0L);
                        string extension = source.SafeGetNamedFileExtension("extension");
                        long authorId = source.SafeGetNamedInt64("submission_author_id", 0L);
                        int pageCount = source.SafeGetNamedInt32("page_count", 0);
                        bool isRead = source.SafeGetNamedBoolean("is_read", false);
                        result = new RemoteDocumentActivity(timestamp, documentId, extension, pageCount, authorId, null, DocumentAttachment.Static, isRead);
                    }
                    else
                    {
                        string submission_message = source.SafeGetNamedString("submission_message", null);
                        long submissionNumber = source.SafeGetNamedInt64("submission_number", 0L);
                        long submission_author_id = source.SafeGetNamedInt64("submission_author_id", 0L);
                        result = new RemoteSubmisionActivity(timestamp, submission_message, submissionNumber, submission_author_id, currentSubmissionNumber == submissionNumber, false);
                    }
                }
                return result;
            }) where entry != null
                          select entry;

            return new RemoteTimeline(oldest, timeline);
        }

        /// <summary>
        /// Fetches a course timeline, optionally only the entries before beforeTimestamp, and
        /// returns it parsed together with the server's "oldest" flag.
        /// </summary>
        public async Task<RemoteTimeline> ListSubmissionTimelineAsync(ISignedInUserCore user, long courseId, DateTimeOffset? beforeTimestamp, long currentSubmissionNumber, CancellationToken cancellationToken)
        {
            Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> func = async delegate(SignedInToken userToken, CancellationToken cancelToken)
            {
				Uri uri;
				if (!beforeTimestamp.HasValue)
				{
					// In the URI template, {0} is the auth token, {1} the course id and {2} the
					// formatted before timestamp.
					uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{1}/timeline?auth_token={0}", new object[]
					{
						userToken.AuthToken,
						courseId
					});
				}
				else
				{
					// The before parameter is added only when a timestamp is given, and
					// DateTimeToQueryString formats it for the query string.
					uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/courses/{1}/timeline?auth_token={0}&before={2}", new object[]
					{
						userToken.AuthToken,
						courseId,
						RemoteClientService.DateTimeToQueryString(beforeTimestamp.Value)
					});
				}
				return await this._httpClient.HookGetAsync(uri, cancelToken);
			};

            using (var response = await RunPersonalUserFunctionAsync(func, user, cancellationToken))
            {
                EnsureSuccessStatusCode(response);
                // Parsing runs inside the using block because the body is read from
                // response.Content, which must still be open.
                return await PerseSubmissionTimelineAsync(response, user, currentSubmissionNumber, cancellationToken);
            }
        }
    }
}
