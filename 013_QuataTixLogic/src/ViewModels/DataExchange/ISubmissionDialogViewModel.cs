/*
 * A submission dialog that adds a new-submission command and a submission preview sub-dialog to
 * the headline collection and hide command that ISelectSubmissionDialogViewModel also has.
 */
using DravoNia.UI;
using System.Windows.Input;
using QuataTix.Logic.ViewModels.DataExchange;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public interface ISubmissionDialogViewModel : IDialogSource
    {
        ICommand HideHeadlineCommand { get; }

        ICommand NewSubmissionCommand { get; }

        ISubmissionHeadlineCollectionViewModel CollectionViewModel { get; }

        ISubmissionPreviewDialogViewModel PreviewDialogViewModel { get; }
    }
}
