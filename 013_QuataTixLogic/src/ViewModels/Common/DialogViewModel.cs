/*
 * Dialog view model whose CloseCommand runs the inherited Cancel handler and whose ShowAsync
 * completes only when the inherited ShowDialogAsync finishes.
 */
using DravoNia.UI;
using System.Threading.Tasks;
using System.Windows.Input;

namespace QuataTix.Logic.ViewModels.Common
{
    public sealed class DialogViewModel : DialogSource, IDialogViewModel
    {
        public DialogViewModel(ISafeCommandFactory safeCommandFactory)
        {
            CloseCommand = safeCommandFactory.FromSyncHandler(new DravoNia.Foundation.ProcessState(), Cancel);
        }

        public ICommand CloseCommand { get; private set; }

        public async Task ShowAsync()
        {
            await ShowDialogAsync();
        }
    }
}
