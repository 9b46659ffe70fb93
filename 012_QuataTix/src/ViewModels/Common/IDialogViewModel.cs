/*
 * Minimal contract for a dialog view model: one command that closes it.
 */
namespace QuataTix.ViewModels.Common
{
    using System.Windows.Input;
    using DravoNia.UI;

    public interface IDialogViewModel
    {
        ICommand CloseCommand { get; }
    }
}
