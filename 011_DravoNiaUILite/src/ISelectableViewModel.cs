// ReSharper disable once CheckNamespace

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// 要素が選択可能な情報を保持することを示します。
    /// </summary>
    public interface ISelectableViewModel
    {
        /// <summary>
        /// 要素の選択状態のビュー モデルを取得します。
        /// </summary>
        IBooleanViewModel IsSelecting { get; }
        
        /// <summary>
        /// 選択可能な状態かどうかを示す値を取得します。
        /// </summary>
        bool CanSelecting { get; }

        /// <summary>
        /// 要素が選択されているかどうかを取得または設定します。
        /// </summary>
        bool IsSelected { get; set; }
    }
}
