// Members of another version of IMaterialBoxUnsupportedItemDialogViewModel, moved here unchanged
// from IMaterialBoxUnsupportedItemDialogViewModel.cs and kept out of the build (all of 013 is). The
// interface's .ExtractToFile.cs piece declares the same HideCommand, ExtractToFileCommand and
// ExportProgressDialog, together with the other members that MaterialBoxUnsupportedItemDialogViewModel
// implements, and keeps them.
using System.Windows.Input;
using QuataTix.Logic.ViewModels.Common;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public partial interface IMaterialBoxUnsupportedItemDialogViewModel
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
