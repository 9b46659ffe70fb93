using Windows.Foundation;

// ReSharper disable once CheckNamespace

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// レイアウト ビューのインターフェースを提供します。
    /// </summary>
    public interface ILayoutView
    {
        /// <summary>
        /// 要素テンプレートのサイズを取得します。
        /// </summary>
        Size ItemTemplateSize { get; }

        /// <summary>
        /// 要素の最小サイズを取得します。
        /// </summary>
        Size MinimumItemSize { get; }

        /// <summary>
        /// 利用可能なサイズを取得します。
        /// </summary>
        Size AvailableSize { get; }

        /// <summary>
        /// レイアウトが変更されたことの通知を受けるメソッドです。
        /// </summary>
        void OnNotifyLayoutChanged();
    }
}
