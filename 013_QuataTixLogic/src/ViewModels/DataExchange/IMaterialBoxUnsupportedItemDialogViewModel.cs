using System.Windows.Input;
using DravoNia.UI;
using QuataTix.Logic.ViewModels.Common;
using QuataTix.Logic.ViewModels.DataExchange;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    /// <summary>
    /// サポート外教材ボックスのマテリアルを詳細表示するダイアログのViewModelのインターフェースです。
    /// </summary>
    public partial interface IMaterialBoxUnsupportedItemDialogViewModel : IDialogSource
    {
        /// <summary>
        /// 一時停止待機表示ダイアログのViewModelを取得します。
        /// </summary>
        IWaitingDialogViewModel ExportProgressDialog { get; }

        /// <summary>
        /// Closes the dialog; shares the dialog's process state with ExtractToFileCommand, so the
        /// two do not run together.
        /// </summary>
        ICommand HideCommand { get; }
        /// <summary>
        /// Lets the user pick a destination, copies the material there with progress, then offers
        /// to open it.
        /// </summary>
        ICommand ExtractToFileCommand { get; }
    }
}
