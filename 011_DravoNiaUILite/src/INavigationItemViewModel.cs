// ReSharper disable once CheckNamespace

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// 要素がナビゲーション機能が存在する情報を保持することを示します。
    /// </summary>
    public interface INavigationItemViewModel
    {
        /// <summary>
        /// 次のナビゲーション機能が存在するかどうかを示す状態を取得します。
        /// </summary>
        bool HasNext { get; }
    }
}
