using Windows.Foundation;

// ReSharper disable once CheckNamespace

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// レイアウト ビュー要素のインターフェースを提供します。
    /// </summary>
    public interface ILayoutViewItem
    {
        /// <summary>
        /// 要素の順序を取得または設定します。
        /// </summary>
        int Order { get; set; }


        /// <summary>
        /// 要素のサイズと位置が確定した後の通知を受けるメソッドです。
        /// </summary>
        /// <param name="finalBounds">要素のサイズと位置の境界矩形。</param>
        void SetArrangeBounds(Rect finalBounds);
    }
}
