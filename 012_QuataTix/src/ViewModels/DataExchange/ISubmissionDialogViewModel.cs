/*
 * Contract for the submissions dialog. It has a headline collection, a command for a new
 * submission, a hide command and a preview dialog.
 */
using System.Windows.Input;
using DravoNia.UI;
namespace QuataTix.ViewModels.DataExchange
{
    public interface ISubmissionDialogViewModel : IDialogSource
    {
        ICommand HideHeadlineCommand { get; }
        ICommand NewSubmissionCommand { get; }

        ISubmissionHeadlineCollectionViewModel CollectionViewModel { get; }

        ISubmissionPreviewDialogViewModel PreviewDialogViewModel { get; }
    }
}
