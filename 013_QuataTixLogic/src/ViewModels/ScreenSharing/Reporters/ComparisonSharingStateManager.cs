/*
 * Keeps the last known sharing state for each document id, so that it can be rebuilt as a
 * ComparisonSharingState or a FullscreenSharingState. UpdateComparisonState stores the layout and
 * reconciles the dictionaries against a full tag list: it marks every document missing, refreshes
 * the listed ones and drops the rest. It also clears the fullscreen card. UpdateCurrentPage
 * changes one document's page and, when the document is fullscreen, records its card. Clear resets
 * everything, and TryGetComparisonSharingState then fails until the next UpdateComparisonState.
 */
using DravoNia.Foundation;
using DravoNia.UI.Lite;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.ViewModels.Cards;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;

namespace QuataTix.Logic.ViewModels.ScreenSharing.Reporters
{
    /// <summary>
    /// 比較共有の状態を管理するようのクラス
    /// </summary>
    public sealed class ComparisonSharingStateManager
    {
        /// <summary>
        /// ドキュメントのディクショナリを取得します
        /// </summary>
        readonly Dictionary<long, DocumentState> _documentStateDictionary;

        /// <summary>
        /// ドキュメントの順序を管理するディクショナリ
        /// </summary>
        readonly Dictionary<long, int> _documentOrder;

        /// <summary>
        /// グリッドレイアウトを取得または設定します
        /// </summary>
        GridLayout _layout;

        /// <summary>
        /// 現在のアイテムを取得または設定します
        /// </summary>
        CardViewModel _currentItem;

        /// <summary>
        /// インスタンスを初期化します
        /// </summary>
        public ComparisonSharingStateManager()
        {
            // Order entries are written only by UpdateComparisonState, so a document added only
            // through UpdateCurrentPage has a state but no order.
            _documentOrder = new Dictionary<long, int>();
            _documentStateDictionary = new Dictionary<long, DocumentState>();
        }

        /// <summary>
        /// 比較の状態を更新
        /// </summary>
        /// <param name="layout">グリッドレイアウト</param>
        /// <param name="tags">共有しているドキュメントとファイルのリスト</param>
        public void UpdateComparisonState(GridLayout layout, List<DocumentTagWithOrder> tags)
        {
            // 情報を記録
            _layout = layout;

            // 存在をいったん無しにする
            foreach (var entry in _documentStateDictionary)
            {
                // Mark and sweep: every document starts as missing, and any document that is not
                // re-marked by a tag below is removed afterwards.
                entry.Value.IsMissing = true;
            }

            // リストを復元
            foreach (var tag in tags)
            {
                // ディクショナリから状態を検索
                DocumentState state;
                // Tags are keyed by document id, so duplicate ids update one state and the last
                // tag sets the page and order.
                if (_documentStateDictionary.TryGetValue(tag.DocumentPageTag.Id, out state) == false)
                {
                    // 新規作成
                    state = new DocumentState(tag.DocumentPageTag.Author);
                    // The author is captured only when the state is created; a later tag with the
                    // same id keeps the first author.
                    _documentStateDictionary.Add(tag.DocumentPageTag.Id, state);
                }

                // ページ番号を反映
                state.CurrentPage = tag.DocumentPageTag.Page;

                // 存在フラグを立てる
                state.IsMissing = false;

                // ソート番号を記録
                if (_documentOrder.ContainsKey(tag.DocumentPageTag.Id))
                {
                    // The order is overwritten on every update, so reordering on the sharing side
                    // is mirrored here.
                    _documentOrder[tag.DocumentPageTag.Id] = tag.Order;
                }
                else
                {
                    _documentOrder.Add(tag.DocumentPageTag.Id, tag.Order);
                }
            }

            // 存在フラグが無くなっているドキュメントを削除
            foreach (var key in
                _documentStateDictionary
                    .Where(entry => entry.Value.IsMissing)
                    .Select(entry => entry.Key)
                    .ToList())
            {
                // The keys were copied with ToList first, because removing entries while
                // enumerating a Dictionary throws InvalidOperationException.
                _documentStateDictionary.Remove(key);
                // The order entry is removed as well, so both dictionaries hold the same ids after
                // the sweep.
                _documentOrder.Remove(key);
            }

            // 全体表示されているアイテムなし
            _currentItem = null;
        }

        /// <summary>
        /// 表示中のドキュメントを記録する
        /// </summary>
        /// <param name="documentPageTag">ドキュメントタグ</param>
        /// <param name="cardViewModel">カードのビューモデル</param>     
        /// <param name="isFullscreenDocument">全画面表示かどうか</param>
        public void UpdateCurrentPage(IDocumentPageTag documentPageTag, CardViewModel cardViewModel,
            bool isFullscreenDocument)
        {
            // ディクショナリから状態を検索
            DocumentState state;
            // This method never removes entries and never writes an order. A document first seen
            // here therefore stays out of the comparison state until a comparison update lists it.
            if (_documentStateDictionary.TryGetValue(documentPageTag.Id, out state) == false)
            {
                // 新規作成
                state = new DocumentState(documentPageTag.Author);
                _documentStateDictionary.Add(documentPageTag.Id, state);
            }

            // ページ番号を反映
            state.CurrentPage = documentPageTag.Page;

            // When the document is not fullscreen, the previously recorded card is kept.
            if (isFullscreenDocument == true)
            {
                // 表示中のアイテム
                _currentItem = cardViewModel;
            }
        }

        /// <summary>
        /// 消去
        /// </summary>
        public void Clear()
        {
            // A null layout is the "not sharing" marker that TryGetComparisonSharingState checks.
            _layout = null;
            _documentOrder.Clear();
            _documentStateDictionary.Clear();
            _currentItem = null;
        }

        /// <summary>
        /// 比較共有の状態を取得する
        /// </summary>
        /// <param name="state">比較共有の状態</param>
        /// <returns>成功</returns>
        public bool TryGetComparisonSharingState(out ComparisonSharingState state)
        {
            // レイアウトが記録されていなければ、共有停止中
            if (_layout == null)
            {
                state = null;
                return false;
            }

            // 共有しているドキュメントのリストを作成
            var tags = new List<DocumentTagWithOrder>();
            // Only states that have an order entry are included; for example, an id known only
            // through UpdateCurrentPage is skipped. The list follows the dictionary's enumeration
            // order, not Order.
            foreach (var entry in _documentStateDictionary)
            {
                if (_documentOrder.ContainsKey(entry.Key))
                {
                    var order = _documentOrder[entry.Key];
                    // The attachment is always reported as Latest, because DocumentState does not
                    // store the attachment that came with the tag.
                    var documentPageTag = new DocumentPageTag(entry.Key, entry.Value.CurrentPage,
                        entry.Value.Author, DocumentAttachment.Latest);
                    tags.Add(new DocumentTagWithOrder(documentPageTag, order));
                }
            }

            // 返す
            state = new ComparisonSharingState(_layout, tags);
            return true;
        }

        /// <summary>
        /// 全体表示の共有の状態を取得する
        /// </summary>
        /// <param name="documentId">確認するドキュメントのID</param>
        /// <param name="state">全体表示共有の状態</param>
        /// <returns>成功</returns>
        public bool TryGetFullscreenSharingState(long documentId, out FullscreenSharingState state)
        {
            // ディクショナリから状態を検索
            DocumentState documentState;
            if (_documentStateDictionary.TryGetValue(documentId, out documentState) == false)
            {
                // そのドキュメントなし
                state = null;
                return false;
            }

            // 現在表示しているアイテムが無い場合
            if (_currentItem == null)
            {
                state = null;
                return false;
            }

            // ノンモーダルでサイズが取れないときは何もしない
            // 可能性として、開いた直後と閉じる直前がある
            // シェアリングのクリアは閉じる時なので、ここでは明に除外する
            var size = _currentItem.ScreenSize;
            // Each dimension is checked with a tolerance of 0.0000000001; if either one fails the
            // check, no state is returned.
            if (Math2D.IsNaNOrInfinityOrZero(size.Width, 0.0000000001) ||
                Math2D.IsNaNOrInfinityOrZero(size.Height, 0.0000000001))
            {
                state = null;
                return false;
            }

            // 全体表示のドキュメントの情報を報告
            state = new FullscreenSharingState(
                new DocumentPageTag(documentId,
                    documentState.CurrentPage,
                    documentState.Author,
                    DocumentAttachment.Latest
                    ),
                _currentItem);

            // The card is whichever one UpdateCurrentPage recorded last, because _currentItem is
            // not tied to documentId.
            return true;
        }
    }
}
