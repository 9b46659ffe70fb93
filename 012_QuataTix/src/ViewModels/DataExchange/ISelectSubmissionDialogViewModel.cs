/*
 * Dialog that shows a collection of submission headlines, with a command to hide it.
 */
using System.Windows.Input;
using DravoNia.UI;
namespace QuataTix.ViewModels.DataExchange
{
    public interface ISelectSubmissionDialogViewModel : IDialogSource
    {
        ICommand HideHeadlineCommand { get; }
        ISubmissionHeadlineCollectionViewModel CollectionViewModel { get; }
    }
}
