/*
 * Confirmation dialog with a title, a message, and submit and cancel commands.
 */
using System.Windows.Input;

namespace QuataTix.ViewModels
{
    public interface IQuickLoginConfirmDialogViewModel
    {
        ICommand SubmitCommand { get; }
        ICommand CancelCommand { get; }

        string Message { get; }
        string Title { get; }
    }
}
