/*
 * Dialog that offers sending to all or to some recipients. ShowSelectSendModeDialogAsync awaits
 * the choice as a DialogResult of bool.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.UI;
namespace QuataTix.ViewModels.DataExchange
{
    public interface ISelectSendModeDialogViewModel : IDialogSource
    {
        ICommand CancelDialogCommand { get; }
        ICommand SelectSendToAllModeCommand { get; }
        ICommand SelectSendToSomeModeCommand { get; }

        Task<DialogResult<bool>> ShowSelectSendModeDialogAsync();
    }
}
