using DravoNia.UI;
using System.Threading.Tasks;
using System.Windows.Input;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    /// <summary>「送信先を選択するダイアログ」プレゼンテーションモデルのインターフェース</summary>
    public interface ISelectSendModeDialogViewModel : IDialogSource
    {
        /// <summary>ダイアログを閉じるコマンド</summary>
        ICommand CancelDialogCommand { get; }

        /// <summary>【コマンド】全員に送信するを選んだとき</summary>
        ICommand SelectSendToAllModeCommand { get; }

        /// <summary>【コマンド】個別に送信するを選んだとき</summary>
        ICommand SelectSendToSomeModeCommand { get; }

        /// <summary>送信先を選択するダイアログを表示する。結果はbool型を返却します。</summary>
        /// <returns>送信先を選択するダイアログでOKを押したとき、結果を返却します。</returns>
        Task<DialogResult<bool>> ShowSelectSendModeDialogAsync();
    }
}
