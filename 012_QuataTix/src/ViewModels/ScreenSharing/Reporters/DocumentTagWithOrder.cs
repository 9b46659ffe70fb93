/*
 * Pairs a document page tag with an order number, both fixed at construction.
 * CreateComparisonCommand hands lists of these to the builder and reads each tag's Id.
 */
using QuataTix.Models.Documents;

namespace QuataTix.ViewModels.ScreenSharing.Reporters
{
    public sealed class DocumentTagWithOrder
    {
        private readonly IDocumentPageTag _documentPageTag;
        private readonly int _order;

        public DocumentTagWithOrder(IDocumentPageTag documentPageTag, int order)
        {
            _documentPageTag = documentPageTag;
            _order = order;
        }

        public IDocumentPageTag DocumentPageTag { get { return _documentPageTag; } }

        public int Order { get { return _order; } }
    }
}
