// ReSharper disable once CheckNamespace

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// レイアウト要素ソースのインターフェースを提供します。
    /// </summary>
    public interface ILayoutItemSource
    {
        /// <summary>
        /// レイアウト要素の順序を取得または設定します。
        /// </summary>
        int Order { get; set; }
    }
}
