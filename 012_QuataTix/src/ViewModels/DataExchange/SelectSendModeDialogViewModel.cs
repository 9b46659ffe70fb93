/*
 * Asks the user to choose between sending to all and sending to some, returning a bool dialog
 * result. True means all, false means some, and there is also a cancel result. All three commands
 * share one ProcessState instance.
 */
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;

namespace QuataTix.ViewModels.DataExchange
{
	public class SelectSendModeDialogViewModel : DialogSource<bool>, ISelectSendModeDialogViewModel
	{
		public SelectSendModeDialogViewModel(ISafeCommandFactory safeCommandFactory)
		{
			var processState = new ProcessState();

			CancelDialogCommand = safeCommandFactory.FromSyncHandler(processState, Cancel);
			SelectSendToAllModeCommand = safeCommandFactory.FromSyncHandler(processState, () => Submit(true));
			SelectSendToSomeModeCommand = safeCommandFactory.FromSyncHandler(processState, () => Submit(false));
		}

		public Task<DialogResult<bool>> ShowSelectSendModeDialogAsync()
		{
			return ShowDialogAsync();
		}


		public ICommand CancelDialogCommand { get; }

		public ICommand SelectSendToAllModeCommand { get; }

		public ICommand SelectSendToSomeModeCommand { get; }
	}
}
