using System.Windows.Input;

// ReSharper disable once CheckNamespace

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// 要素がクリック可能な情報を保持することを示します。
    /// </summary>
    public interface IClickableViewModel
    {
        /// <summary>
        /// クリックイベントを提供するコマンドを取得します。
        /// </summary>
        ICommand ClickCommand { get; }
    }
}
