/*
 * Contract for a text prompt dialog: title, message, editable text with its initial value and
 * maximum length, submit and cancel commands, and a progress state.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.Services;
using System;
using System.Windows.Input;
using Windows.UI.Xaml.Navigation;

namespace QuataTix.Logic.ViewModels.Controls
{
    public interface IQueryTextDialogViewModel : IDialogSource
    {
        ICommand SubmitCommand { get; }
        ICommand CancelCommand { get; }

        string Title { get; }
        string Message { get; }
        string Text { get; set; }
        string InitialText { get; }
        Boolean ShouldChanged { get; }
        Boolean ForRemoteFileName { get; }
        Int32 MaxLength { get; }

        IProcessState ShowProgressState { get; }
    }



}
