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
    }
}
