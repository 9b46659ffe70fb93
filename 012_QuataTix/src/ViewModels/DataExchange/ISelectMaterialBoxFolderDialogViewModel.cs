/*
 * Dialog that reuses the material box browser to choose a folder, with submit and cancel commands
 * and a submit label.
 */
namespace QuataTix.ViewModels.DataExchange
{
    using System.Windows.Input;
    using DravoNia.UI;

    public interface ISelectMaterialBoxFolderDialogViewModel : IDialogSource
    {
        ICommand SubmitCommand { get; }

        ICommand CancelCommand { get; }

        IMaterialBoxViewModel MaterialBoxViewModel { get; }

        string SubmitText { get; }
    }
}
