using QuataTix.Logic.Models.Documents;

namespace QuataTix.Logic.Models.Remote
{
    /// <summary>
    /// Represents a student reply notification.
    /// </summary>
    public sealed class ReplyNotification : IDocumentNotification, IRemoteCourseNotification
    {
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="publisher">The publisher user identifier.</param>
        /// <param name="file">The document identifier.</param>
        /// <param name="extension">The document extension.</param>
        /// <param name="frameCount">The page count of the document.</param>
        /// <param name="snapshotId">The snapshot identifier of the submission.</param>
        /// <param name="to">The destination user identifier.</param>
        public ReplyNotification(long publisher, long file, string extension, int frameCount, long snapshotId, long to)
        {
            // All identifiers are stored as given; nothing checks that the publisher differs from
            // the destination or that the page count is positive.
            this.Publisher = publisher;
            this.File = file;
            this.Extension = extension;
            this.FrameCount = frameCount;
            this.SnapshotId = snapshotId;
            this.To = to;
        }

        /// <summary>
        /// Gets the publisher user identifier.
        /// </summary>
		public long Publisher { get; }

        /// <summary>
        /// Gets the page count of the document.
        /// </summary>
        public int FrameCount { get; }

        /// <summary>
        /// Gets the snapshot identifier of the submission.
        /// </summary>
        public long SnapshotId { get; }

        /// <summary>
        /// Gets the destination user identifier.
        /// </summary>
        public long To { get; }

        /// <summary>
        /// Gets the notification action.
        /// </summary>
        public RemoteCourseNotificationAction Action
        {
            // Fixed for every instance, so consumers can use Action to tell reply notices apart
            // from other course notifications without a type check.
            get
            {
                return RemoteCourseNotificationAction.Reply;
            }
        }

        /// <summary>
        /// Document identifier and extension; together with FrameCount they describe the reply
        /// document for the document notification side.
        /// </summary>
        public long File { get; }

        public string Extension { get; }
    }
}
