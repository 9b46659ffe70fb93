/*
 * Describes one document attached to a submission: its id, frame count, author id, optional
 * timestamp, optional direct URL, thumbnail URLs and reply status. Everything is fixed at
 * construction except IsNewItem, which starts false and can be set later.
 */
using QuataTix.Models.Submissions;
using System;

namespace QuataTix.Models.Remote
{
    public sealed class RemoteSubmittedDocument
    {
        private readonly string _extension;

        public RemoteSubmittedDocument(long id, string extension, int frameCount, long author, DateTimeOffset? timestamp, string directUrl = null, DocumentThumbnailUrls directThumbnailUrls = null, DocumentThumbnailUrls directAnnoThumbnailUrls = null, ReplyStatus replyStatus = null)
        {
            this.Id = id;
            _extension = extension;
            this.FrameCount = frameCount;
            this.Author = author;
            this.Timestamp = timestamp;
            this.DirectUrl = directUrl;
            this.DirectThumbnailUrls = directThumbnailUrls;
            this.DirectAnnoThumbnailUrls = directAnnoThumbnailUrls;
            this.ReplyStatus = replyStatus;
        }
        public long Id { get; }
        /// <summary>
        /// Lowercases on each read with the invariant culture. A null extension yields null through
        /// the ?. operator rather than throwing.
        /// </summary>
        public string Extension => _extension?.ToLowerInvariant();
        public int FrameCount { get; }
        public long Author { get; }
        public bool IsNewItem { get; set; } = false;
        public DateTimeOffset? Timestamp { get; }
        public string DirectUrl { get; }
        public DocumentThumbnailUrls DirectThumbnailUrls { get; }
        public DocumentThumbnailUrls DirectAnnoThumbnailUrls { get; }
        public ReplyStatus ReplyStatus { get; }
    }
}
