/*
 * A folder-picking dialog that reuses IMaterialBoxViewModel for browsing and adds submit and
 * cancel commands plus a SubmitText string.
 */
using DravoNia.UI;
using System.Windows.Input;
using QuataTix.Logic.ViewModels.DataExchange;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public interface ISelectMaterialBoxFolderDialogViewModel : IDialogSource
    {
        ICommand SubmitCommand { get; }
        ICommand CancelCommand { get; }

        IMaterialBoxViewModel MaterialBoxViewModel { get; }

        string SubmitText { get; }
    }
}
