/*
 * A notification that carries a reply status event for a document file and reports itself as the
 * Reply action, so course notification handlers can route it. Unlike the document model classes,
 * Extension is stored exactly as given and is not lowercased.
 */
namespace QuataTix.Models.Remote
{
    /// <summary>
    /// 返信ステータスが通知されたときのクラス。
    /// </summary>
    public sealed class ReplyNotification : IDocumentNotification, IRemoteCourseNotification
    {
        public ReplyNotification(long publisher, long file, string extension, int frameCount, long snapshotId, long to)
        {
            this.Publisher = publisher;
            this.File = file;
            this.Extension = extension;
            this.FrameCount = frameCount;
            this.SnapshotId = snapshotId;
            this.To = to;
        }

        public long Publisher { get; }
        public int FrameCount { get; }
        public long SnapshotId { get; }
        public RemoteCourseNotificationAction Action => RemoteCourseNotificationAction.Reply;
        public long To { get; }
        public long File { get; }
        public string Extension { get; }
    }
}
