/*
 * Immutable carriers for submitted documents received from the remote side.
 * RecentSubmittedDocument ties a document and its author to a course and a submission number.
 * RemoteSubmittedDocument describes one document's file details, author, optional timestamp and
 * optional direct links. Values are stored exactly as passed, and no member validates them.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using DravoNia.Foundation;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Notes;

namespace QuataTix.Logic.Models.Remote
{
    public sealed class RecentSubmittedDocument
    {
        public long CourseId { get; }
        public long SubmissionNumber { get; }
        public long DocumentId { get; }
        public long AuthorId { get; }

        public RecentSubmittedDocument(long courseId, long submissionNumber, long documentId, long authorId)
        {
            this.CourseId = courseId;
            this.SubmissionNumber = submissionNumber;
            this.DocumentId = documentId;
            this.AuthorId = authorId;
        }
    }

    public sealed class RemoteSubmittedDocument
    {
        public long Id { get; }

        private readonly string _extension;
        /// <summary>
        /// Stored as received and lowercased with the invariant culture on every read, so "PDF"
        /// reads as "pdf"; a null extension stays null because of the null-conditional call.
        /// </summary>
        public string Extension => _extension?.ToLowerInvariant();
        public int FrameCount { get; }
        public long Author { get; }
        /// <summary>
        /// The only settable member, so callers can flag the document as new after construction
        /// without rebuilding it.
        /// </summary>
        public bool IsNewItem { get; set; }
        public DateTimeOffset? Timestamp { get; }
        public string DirectUrl { get; }
        public DocumentThumbnailUrls DirectThumbnailUrls { get; }
        public DocumentThumbnailUrls DirectAnnoThumbnailUrls { get; }

        public RemoteSubmittedDocument(
            long id,
            string extension,
            int frameCount,
            long author,
            DateTimeOffset? timestamp,
            string directUrl = null,
            DocumentThumbnailUrls directThumbnailUrls = null,
            DocumentThumbnailUrls directAnnoThumbnailUrls = null)
        {
            this.Id = id;
            _extension = extension;
            this.FrameCount = frameCount;
            this.Author = author;
            this.Timestamp = timestamp;
            // The three trailing arguments are optional and default to null, so readers of
            // DirectUrl and both thumbnail sets must allow for null.
            this.DirectUrl = directUrl;
            this.DirectThumbnailUrls = directThumbnailUrls;
            this.DirectAnnoThumbnailUrls = directAnnoThumbnailUrls;
        }
    }
}
