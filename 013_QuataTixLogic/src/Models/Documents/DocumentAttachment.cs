/*
 * Names where a page's attachment comes from: one of three shared fixed instances, or a snapshot
 * made by SnapshotAt that carries its id. The constructor is private, so these are the only ways
 * to get one.
 */
namespace QuataTix.Logic.Models.Documents;

public sealed class DocumentAttachment
{
    /// <summary>
    /// The fixed kinds carry -1 as their snapshot id. With no Equals override, instances compare by
    /// reference, so two SnapshotAt calls with the same id give unequal objects.
    /// </summary>
    public static readonly DocumentAttachment Nothing = new DocumentAttachment(DocumentAttachmentStore.Nothing, -1);

    public static readonly DocumentAttachment Latest = new DocumentAttachment(DocumentAttachmentStore.Latest, -1);

    public static readonly DocumentAttachment Static = new DocumentAttachment(DocumentAttachmentStore.Static, -1);

    private readonly DocumentAttachmentStore _attachmentStore;

    private readonly long _snapshotId;

    public static DocumentAttachment SnapshotAt(long snapshotId)
    {
        return new DocumentAttachment(DocumentAttachmentStore.Snapshot, snapshotId);
    }

    private DocumentAttachment(DocumentAttachmentStore attachmentStore, long snapshotId)
    {
        _attachmentStore = attachmentStore;

        _snapshotId = snapshotId;
    }

    public DocumentAttachmentStore AttachmentStore
    {
        get { return _attachmentStore; }
    }

    public long SnapshotId
    {
        get { return _snapshotId; }
    }
}
