/*
 * Bindable surface of a cancellable wait dialog: progress percentage, message, a settable cancel
 * label, and a cancel command.
 */
using System.Windows.Input;
 
namespace QuataTix.Logic.ViewModels.SelectNote
{
    public interface IWaitingDialogViewModel
    {
        ICommand CancelCommand { get; }
 
        double ProgressPercentage { get; }
 
        string Message { get; }
 
        string CancelLabel { get; set; }
    }
}
