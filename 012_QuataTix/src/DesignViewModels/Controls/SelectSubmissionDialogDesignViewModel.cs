/*
 * Implements the submission selection dialog without assigning anything: the dialog event, the
 * command, the collection view model and DialogState are null, and IsEnabled is false.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using System.Windows.Input;
using QuataTix.ViewModels.DataExchange;

namespace QuataTix.DesignViewModels.Controls
{
    public class SelectSubmissionDialogDesignViewModel : ISelectSubmissionDialogViewModel
    {
        public IDialogEvent DialogEvent { get; }
        public ProcessState DialogState { get; }
        public bool IsEnabled { get; }
        public ICommand HideHeadlineCommand { get; }
        public ISubmissionHeadlineCollectionViewModel CollectionViewModel { get; }
    }
}
