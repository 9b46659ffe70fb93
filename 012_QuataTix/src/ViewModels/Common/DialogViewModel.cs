/*
 * Wraps the inherited dialog behaviour of DialogSource as a dialog view model: ShowAsync waits on
 * the inherited ShowDialogAsync, and CloseCommand routes the view's close action to the inherited
 * Cancel.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;

namespace QuataTix.ViewModels.Common
{
    /// <summary>
    /// ダイアログのビューモデルです。
    /// </summary>
    public sealed class DialogViewModel : DialogSource, IDialogViewModel
    {
        #region 初期化

        /// <summary>
        /// 同期処理用のコマンドを生成するファクトリにより <see cref="DialogViewModel"/> を初期化します。
        /// </summary>
        /// <param name="safeCommandFactory">同期処理用のコマンドを生成するファクトリ</param>
        public DialogViewModel(ISafeCommandFactory safeCommandFactory)
        {
            // Each dialog gets its own ProcessState here, so the close command's running state is
            // not shared with any other command.
            CloseCommand = safeCommandFactory.FromSyncHandler(new ProcessState(), Cancel);
        }

        #endregion

        #region IDialogViewModel

        /// <summary>
        /// ダイアログを表示してユーザーの操作を待機します。
        /// </summary>
        public async Task ShowAsync()
        {
            await ShowDialogAsync();
        }

        /// <summary>
        /// 閉じるコマンドを取得します。
        /// </summary>
        public ICommand CloseCommand { get; private set; }

        #endregion
    }
}
