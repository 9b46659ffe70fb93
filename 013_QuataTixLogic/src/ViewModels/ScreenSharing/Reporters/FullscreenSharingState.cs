/*
 * Read-only pairing of a document page tag with the card view model shown fullscreen.
 * ComparisonSharingStateManager builds it in TryGetFullscreenSharingState.
 */
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.ViewModels.Cards;

namespace QuataTix.Logic.ViewModels.ScreenSharing.Reporters
{
    /// <summary>
    /// ドキュメント全体表示共有状態
    /// </summary>
    public sealed class FullscreenSharingState
    {
        /// <summary>
        /// ドキュメントのページのタグを取得します
        /// </summary>
        readonly IDocumentPageTag _pageTag;

        /// <summary>
        /// 表示しているカードのビューモデルを取得します
        /// </summary>
        readonly CardViewModel _displayCard;

        /// <summary>
        /// インスタンスを初期化します
        /// </summary>
        /// <param name="pageTag">ドキュメントのページのタグ</param>
        /// <param name="displayCard">表示しているカードのビューモデル</param>
        public FullscreenSharingState(IDocumentPageTag pageTag, CardViewModel displayCard)
        {
            // Neither argument is checked for null. The manager only constructs this after
            // confirming that a current card exists.
            _pageTag = pageTag;
            _displayCard = displayCard;
        }

        /// <summary>
        /// ドキュメントのページのタグを取得します
        /// </summary>
        public IDocumentPageTag PageTag
        {
            get { return _pageTag; }
        }

        /// <summary>
        /// 表示しているカードのビューモデルを取得します
        /// </summary>
        public CardViewModel DisplayCard
        {
            // The card passed in at construction, not a copy.
            get { return _displayCard; }
        }
    }
}
