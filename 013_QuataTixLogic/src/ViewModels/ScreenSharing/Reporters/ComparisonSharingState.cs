using System.Collections.Generic;
using DravoNia.UI.Lite;

namespace QuataTix.Logic.ViewModels.ScreenSharing.Reporters
{
    /// <summary>
    /// 比較共有状態
    /// </summary>
    public sealed class ComparisonSharingState
    {
        /// <summary>
        /// グリッドレイアウトを取得します
        /// </summary>
        readonly GridLayout _gridLayout;

        /// <summary>
        /// 共有しているドキュメントとファイルのリストを取得します
        /// </summary>
        readonly List<DocumentTagWithOrder> _tags;

        /// <summary>
        /// インスタンスを初期化します
        /// </summary>
        /// <param name="gridLayout">グリッドレイアウト</param>
        /// <param name="tags">共有しているドキュメントとファイルのリスト</param>
        public ComparisonSharingState(GridLayout gridLayout, List<DocumentTagWithOrder> tags)
        {
            // The list is stored as given and not copied, so later changes by the caller show
            // through Tags.
            _gridLayout = gridLayout;
            // Each entry pairs a document page tag with its sort order, which
            // TryGetComparisonSharingState produces for late joiners.
            _tags = tags;
        }

        /// <summary>
        /// グリッドレイアウトを取得します
        /// </summary>
        public GridLayout GridLayout
        {
            get { return _gridLayout; }
        }

        /// <summary>
        /// 共有しているドキュメントとファイルのリストを取得します
        /// </summary>
        public List<DocumentTagWithOrder> Tags
        {
            // The same list instance is returned, so callers should treat it as read-only.
            get { return _tags; }
        }
    }
}
