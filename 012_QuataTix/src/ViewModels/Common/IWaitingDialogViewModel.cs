/*
 * Contract for a waiting dialog that shows a message and an optional progress percentage, with a
 * cancel command whose label can be set.
 */
namespace QuataTix.ViewModels.Common
{
    using System.Windows.Input;

    public interface IWaitingDialogViewModel
    {
        ICommand CancelCommand { get; }

        double ProgressPercentage { get; }
        string Message { get; }
        string CancelLabel { get; set; }
        bool CanCancel { get; }
        bool HasProgressPercentage { get; }
    }
}
