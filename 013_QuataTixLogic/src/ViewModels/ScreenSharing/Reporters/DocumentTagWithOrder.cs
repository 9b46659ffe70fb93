using QuataTix.Logic.Models.Documents;

namespace QuataTix.Logic.ViewModels.ScreenSharing.Reporters
{
    /// <summary>
    /// ドキュメントタグを、ソート順番付きで取得します
    /// </summary>
    public sealed class DocumentTagWithOrder
    {
        /// <summary>
        /// ドキュメントのタグを取得します
        /// </summary>
        readonly IDocumentPageTag _documentPageTag;

        /// <summary>
        /// ソート順を取得します
        /// </summary>
        readonly int _order;

        /// <summary>
        /// インスタンスを初期化します
        /// </summary>
        /// <param name="documentPageTag">ドキュメントのタグ</param>
        /// <param name="order">ソート順</param>
        public DocumentTagWithOrder(IDocumentPageTag documentPageTag, int order)
        {
            // The order is a sort key sent with each document so that viewers lay out the
            // comparison in the same sequence.
            _documentPageTag = documentPageTag;
            _order = order;
        }

        /// <summary>
        /// ドキュメントのタグを取得します
        /// </summary>
        public IDocumentPageTag DocumentPageTag
        {
            get { return _documentPageTag; }
        }

        /// <summary>
        /// ソート順を取得します
        /// </summary>
        public int Order
        {
            // Order values come from the entries as given and are not checked for gaps or
            // duplicates here.
            get { return _order; }
        }
    }
}
