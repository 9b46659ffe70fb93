/*
 * Selects the store a page attachment comes from. Nothing, Latest and Static are shared instances
 * with snapshot id -1. SnapshotAt builds the Snapshot case carrying a real id. Because the
 * constructor is private, these four routes are the only way to get an instance.
 */
namespace QuataTix.Models.Documents
{
    public sealed class DocumentAttachment
    {
        public static readonly DocumentAttachment Nothing = new DocumentAttachment(DocumentAttachmentStore.Nothing, -1L);
        public static readonly DocumentAttachment Latest = new DocumentAttachment(DocumentAttachmentStore.Latest, -1L);
        public static readonly DocumentAttachment Static = new DocumentAttachment(DocumentAttachmentStore.Static, -1L);
        private readonly DocumentAttachmentStore _attachmentStore;
        private readonly long _snapshotId;

        /// <summary>
        /// Each call allocates a new object, and the class does not override Equals. Two
        /// SnapshotAt(5) results are therefore different references and compare unequal with ==.
        /// </summary>
        public static DocumentAttachment SnapshotAt(long snapshotId)
        {
            return new DocumentAttachment(DocumentAttachmentStore.Snapshot, snapshotId);
        }


        private DocumentAttachment(DocumentAttachmentStore attachmentStore, long snapshotId)
        {
            _attachmentStore = attachmentStore;
            _snapshotId = snapshotId;
        }

        public DocumentAttachmentStore AttachmentStore => _attachmentStore;
        public long SnapshotId => _snapshotId;
    }
}
