/*
 * Server address dialog: an editable URI, a flag for whether it may change, reset, cancel and
 * apply commands, a process state and an error highlight.
 */
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;

namespace QuataTix.ViewModels
{
    public interface IServerSettingDialogViewModel
    {
        ICommand ResetCommand { get; }
        ICommand CancelCommand { get; }
        ICommand ApplyCommand { get; }
        IProcessState ProcessState { get; }

        bool CanChangeServerUri { get; }
        string ServerUri { get; set; }

        bool HighlightError { get; }
    }
}
