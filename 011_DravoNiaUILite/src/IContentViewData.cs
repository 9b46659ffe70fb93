using Windows.Foundation;

// ReSharper disable once CheckNamespace

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// コンテンツ表示データのインターフェースを提供します。
    /// </summary>
    public interface IContentViewData
    {
        /// <summary>
        /// コンテンツのサイズを取得します。
        /// </summary>
        Size ContentSize { get; }
    }
}
