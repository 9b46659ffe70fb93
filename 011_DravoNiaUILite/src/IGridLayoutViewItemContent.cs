using Windows.Foundation;

// ReSharper disable once CheckNamespace

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// グリッド レイアウト ビュー要素の内容のインターフェースを提供します。
    /// </summary>
    public interface IGridLayoutViewItemContent
    {
        /// <summary>
        /// レイアウトが確定した後の通知を受けるメソッドです。
        /// </summary>
        /// <param name="isVisible">内容が表示されているかどうかを示す状態。</param>
        /// <param name="viewSize">ビューのサイズ (logical)。</param>
        void OnLayoutFixed(bool isVisible, Size viewSize);
    }
}
