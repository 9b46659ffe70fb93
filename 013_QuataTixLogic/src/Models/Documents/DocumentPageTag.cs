/*
 * Immutable record that ties a tag id to a page number, an author id and the DocumentAttachment
 * saying which store the page content comes from. Every value is stored as given, without checks.
 */
namespace QuataTix.Logic.Models.Documents;

public sealed class DocumentPageTag : IDocumentPageTag
{
    private readonly long _id;

    private readonly int _page;

    private readonly long _author;

    private readonly DocumentAttachment _attachment;

    public DocumentPageTag(long id, int page, long author, DocumentAttachment attachment)
    {
        _id = id;

        _page = page;

        _author = author;

        _attachment = attachment;
    }

    public long Id
    {
        get { return _id; }
    }

    public int Page
    {
        get { return _page; }
    }

    public long Author
    {
        get { return _author; }
    }

    public DocumentAttachment Attachment
    {
        get { return _attachment; }
    }
}
