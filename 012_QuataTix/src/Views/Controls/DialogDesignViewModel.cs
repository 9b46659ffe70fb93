using System.Windows.Input;
using QuataTix.ViewModels.Common;

namespace QuataTix.Views.Controls
{
    /// <summary>
    /// XAMLデザイン確認用のDummyの<see cref="IDialogViewModel"/>です。
    /// </summary>
    public sealed class DialogDesignViewModel : IDialogViewModel
    {
        /// <summary>
        /// 閉じる操作を表す<see cref="ICommand"/>を取得します。
        /// </summary>
        public ICommand CloseCommand { get; private set; }
    }
}
