/*
 * Holds the immutable result of the edit dialog. It is either the shared Default, meaning no copy
 * was requested, or a copy request built by RequestCopyCards that carries the card to copy.
 * Because the constructor is private, these are the only two ways to get an instance.
 */
using System;
using QuataTix.Logic.ViewModels.Cards;

namespace QuataTix.Logic.ViewModels.Edit
{
    /// <summary>編集ダイアログの結果を表現します。</summary>
    public sealed class EditDialogResult
    {
        /// <summary>標準のインスタンスです。</summary>
        public static readonly EditDialogResult Default = new EditDialogResult(false, null);


        /// <summary>カードの複製要求があったか。</summary>
        private readonly bool _isCopyCardsRequested;
        /// <summary>複製の対象になるカード。</summary>
        private readonly CardViewModel _copyCardRoot;

        /// <summary>カードの複製要求メッセージを作成します。</summary>
        /// <param name="copyCardRoot">複製対象カード。</param>
        /// <returns>インスタンス。</returns>
        public static EditDialogResult RequestCopyCards(CardViewModel copyCardRoot)
        {
            // A copy request must name its card, so Default is the only instance whose card is
            // null.
            if (copyCardRoot == null) { throw new ArgumentNullException("copyCardRoot"); }

            return new EditDialogResult(true, copyCardRoot);
        }

        /// <summary>コンストラクター。</summary>
        /// <param name="isCopyCardsRequested">カードの複製要求があったか。</param>
        /// <param name="copyCardRoot">複製の対象になるカード。</param>
        private EditDialogResult(bool isCopyCardsRequested, CardViewModel copyCardRoot)
        {
            _isCopyCardsRequested = isCopyCardsRequested;
            _copyCardRoot = copyCardRoot;
        }


        /// <summary>カードの複製要求があったかどうかを取得します。</summary>
        public bool IsCopyCardsRequested
        {
            get { return _isCopyCardsRequested; }
        }

        /// <summary>複製の対象になるカードを取得します。</summary>
        /// <remarks>IsCopyCardsRequestedがtrueのときのみ有効です。</remarks>
        public CardViewModel CopyCardRoot
        {
            get { return _copyCardRoot; }
        }
    }
}
