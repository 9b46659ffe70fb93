// ReSharper disable once CheckNamespace

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// 要素がチェック状態を提供する情報を保持することを示します。
    /// </summary>
    public interface ICheckableItemViewModel
    {
        /// <summary>
        /// 要素がチェックされているかどうかを示す状態を取得します。
        /// </summary>
        bool IsItemChecked { get; }
    }
}
