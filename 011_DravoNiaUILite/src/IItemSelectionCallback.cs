// ReSharper disable once CheckNamespace

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// 要素選択の通知のインターフェースを提供します。
    /// </summary>
    public interface IItemSelectionCallback
    {
        /// <summary>
        /// 指定した要素が選択されたことの通知を受けるメソッドです。
        /// </summary>
        /// <param name="item">対象とする要素。</param>
        void OnItemSelected(object item);

        /// <summary>
        /// 指定した要素が選択解除されたことの通知を受けるメソッドです。
        /// </summary>
        /// <param name="item">対象とする要素。</param>
        void OnItemDeselected(object item);
    }
}
