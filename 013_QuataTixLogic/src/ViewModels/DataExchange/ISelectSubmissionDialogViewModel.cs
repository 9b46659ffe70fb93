/*
 * Exposes a submission headline collection and a command to hide it; unlike
 * ISubmissionDialogViewModel, it has no new-submission or preview members.
 */
using DravoNia.UI;
using System.Windows.Input;
using QuataTix.Logic.ViewModels.DataExchange;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public interface ISelectSubmissionDialogViewModel : IDialogSource
    {
        ICommand HideHeadlineCommand { get; }

        ISubmissionHeadlineCollectionViewModel CollectionViewModel { get; }
    }
}
