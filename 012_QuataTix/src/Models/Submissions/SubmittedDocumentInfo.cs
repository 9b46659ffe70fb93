using System;
using QuataTix.Models.Documents;
using QuataTix.Models.Remote;

namespace QuataTix.Models.Submissions
{
    public sealed class SubmittedDocumentInfo
    {
        /// <summary>
        /// Only the document, author id, author and timestamp are required; the URLs and reply
        /// status default to null.
        /// </summary>
        public SubmittedDocumentInfo(Document document, long authorId, RemoteUser author, DateTimeOffset? timestamp, string directUrl = null, DocumentThumbnailUrls directThumbnailUrls = null, DocumentThumbnailUrls directAnnoThumbnailUrls = null, ReplyStatus replyStatus = null)
        {
            Document = document;
            AuthorId = authorId;
            Author = author;
            Timestamp = timestamp;
            DirectUrl = directUrl;
            DirectThumbnailUrls = directThumbnailUrls;
            DirectAnnoThumbnailUrls = directAnnoThumbnailUrls;
            ReplyStatus = replyStatus;
            // A reply counts as handled when it is done or its annotation layer changed; an
            // extension layer update alone does not count.
            WasHandledByTeacher = (replyStatus != null) && (replyStatus.Done || replyStatus.AnnotationLayerUpdated);
        }

        public Document Document { get; }
        public long AuthorId { get; }
        public RemoteUser Author { get; }
        /// <summary>
        /// Null when no timestamp is known.
        /// </summary>
        public DateTimeOffset? Timestamp { get; }
        public string DirectUrl { get; }
        public DocumentThumbnailUrls DirectThumbnailUrls { get; }
        public DocumentThumbnailUrls DirectAnnoThumbnailUrls { get; }
        public ReplyStatus ReplyStatus { get; }

        /// <summary>
        /// Set true if this submission was never viewed yet.
        /// This flag should be cleared as soon as this item becomes focused.
        /// </summary>
        public bool IsNewItem { get; set; }

        /// <summary>
        /// Set true if this submission was viewed by a student and marked as done,
        /// or an annotation layer was added.
        /// </summary>
        public bool WasHandledByTeacher { get; }
    }
}
