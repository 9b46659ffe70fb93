/*
 * An immutable page tag that satisfies IDocumentPageTag through read-only properties. It ties a
 * tag id, a page number, an author id and a DocumentAttachment together.
 */
namespace QuataTix.Models.Documents
{
    public sealed class DocumentPageTag : IDocumentPageTag
    {
        private readonly long _id;
        private readonly int _page;
        private readonly long _author;
        private readonly DocumentAttachment _attachment;

        /// <summary>
        /// Values are stored exactly as passed. There is no range check on page and no null check
        /// on attachment.
        /// </summary>
        public DocumentPageTag(long id, int page, long author, DocumentAttachment attachment)
        {
            _id = id;
            _page = page;
            _author = author;
            _attachment = attachment;
        }

        public long Id => _id;
        public int Page => _page;
        public long Author => _author;
        public DocumentAttachment Attachment => _attachment;
    }
}
