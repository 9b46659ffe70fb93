using System;

// ReSharper disable once CheckNamespace

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// グリッド レイアウト ビュー向け順序解決子 (リゾルバー) のインターフェースを提供します。
    /// </summary>
    public interface IGridLayoutViewOrderResolver
    {
        /// <summary>
        /// 順序通知イベントが発生したことを示します。
        /// </summary>
        event EventHandler OrderChanged;

        /// <summary>
        /// 指定された要素の順序を取得します。
        /// </summary>
        /// <param name="item">要素。</param>
        /// <returns>要素に該当する順序を返します。</returns>
        int GetItemOrder(object item);

        /// <summary>
        /// 指定された順序の要素を取得します。
        /// </summary>
        /// <param name="order">順序。</param>
        /// <returns>順序に該当する要素を返します。</returns>
        object GetItemAt(int order);
    }
}
