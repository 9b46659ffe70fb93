/*
 * Contract for a dialog that asks for a line of text. It has a title, a message, initial text, a
 * maximum length, submit and cancel commands, and a progress state.
 */
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
namespace QuataTix.ViewModels.Controls
{
    public interface IQueryTextDialogViewModel : IDialogSource
    {
        ICommand SubmitCommand { get; }
        ICommand CancelCommand { get; }
        string Title { get; }
        string Message { get; }
        string Text { get; set; }
        string InitialText { get; }
        bool ShouldChanged { get; }
        bool ForRemoteFileName { get; }
        int MaxLength { get; }
        IProcessState ShowProgressState { get; }
    }
}
