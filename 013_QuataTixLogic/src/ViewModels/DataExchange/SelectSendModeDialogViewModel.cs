/*
 * Backs a two-choice dialog whose result is true when the user picks sending to all and false for
 * sending to some, with a separate cancel command.
 */
using DravoNia.UI;
using System;
using System.Threading.Tasks;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public class SelectSendModeDialogViewModel : DialogSource<Boolean>, ISelectSendModeDialogViewModel
    {
        public SelectSendModeDialogViewModel(ISafeCommandFactory safeCommandFactory)
        {
            // One ProcessState is passed to all three commands, tying them to a single process
            // state rather than one each.
            var sharedProcessState = new DravoNia.Foundation.ProcessState();

            CancelDialogCommand = safeCommandFactory.FromSyncHandler(sharedProcessState, base.Cancel);
            SelectSendToAllModeCommand = safeCommandFactory.FromSyncHandler(sharedProcessState, () => base.Submit(true));
            SelectSendToSomeModeCommand = safeCommandFactory.FromSyncHandler(sharedProcessState, () => base.Submit(false));
        }

        public Task<DialogResult<Boolean>> ShowSelectSendModeDialogAsync()
        {
            return base.ShowDialogAsync();
        }
        
        public System.Windows.Input.ICommand CancelDialogCommand { get; }
        public System.Windows.Input.ICommand SelectSendToAllModeCommand { get; }
        public System.Windows.Input.ICommand SelectSendToSomeModeCommand { get; }
    }
}
