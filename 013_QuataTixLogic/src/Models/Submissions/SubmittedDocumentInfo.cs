using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Models.Remote;
using System;

namespace QuataTix.Logic.Models.Submissions
{
    /// <summary>
    /// Represents a document that is submitted in the course.
    /// </summary>
    public sealed class SubmittedDocumentInfo
    {
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="authorId">The author identifier.</param>
        /// <param name="author">The author.</param>
        /// <param name="timestamp">The document timestamp.</param>
        public SubmittedDocumentInfo(Document document, long authorId, RemoteUser author,
                                     DateTimeOffset? timestamp, string directUrl = null,
                                     DocumentThumbnailUrls directThumbnailUrls = null, 
                                     DocumentThumbnailUrls directAnnoThumbnailUrls = null)
        {
            // No argument is checked, so Document, Author and the optional direct urls may all be
            // null; only AuthorId and IsNewItem are always set.
            this.Document = document;
            this.AuthorId = authorId;
            this.Author = author;
            this.Timestamp = timestamp;
            this.DirectUrl = directUrl;
            this.DirectThumbnailUrls = directThumbnailUrls;
            // The three direct values default to null when omitted, so callers must treat null as
            // "no direct link or thumbnails".
            this.DirectAnnoThumbnailUrls = directAnnoThumbnailUrls;
        }

        /// <summary>
        /// Gets the document.
        /// </summary>
        public Document Document { get; }

        /// <summary>
        /// Gets the author identifier.
        /// </summary>
        public long AuthorId { get; }

        /// <summary>
        /// Gets the author.
        /// </summary>
        public RemoteUser Author { get; }

        /// <summary>
        /// Gets the document timestamp.
        /// </summary>
        public DateTimeOffset? Timestamp { get; }

        /// <summary>
        /// Gets the direct url without slides info.
        /// </summary>
        public string DirectUrl { get; }


        /// <summary>
        /// Gets the direct thumbnail urls inc. slides info.
        /// </summary>
        public DocumentThumbnailUrls DirectThumbnailUrls { get; }

        /// <summary>
        /// Gets the direct annotated thumbnail urls inc. slides info.
        /// </summary>
        public DocumentThumbnailUrls DirectAnnoThumbnailUrls { get; }


        /// <summary>
        /// Gets or sets a value whether this is a new item.
        /// </summary>
        public bool IsNewItem { get; set; }
    }
}
