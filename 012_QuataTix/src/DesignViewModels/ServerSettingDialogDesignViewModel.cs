/*
 * Presents the server setting dialog with a sample server address already entered and editing
 * allowed. ServerUri has a public setter for bound input. The three commands, the process state
 * and HighlightError keep their default values because nothing assigns them.
 */
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.ViewModels;

namespace QuataTix.DesignViewModels
{
    public sealed class ServerSettingDialogDesignViewModel : ValidatableBindableBase, IServerSettingDialogViewModel
    {
        public ServerSettingDialogDesignViewModel()
        {
            CanChangeServerUri = true;
            ServerUri = "https://notes.example";
        }

        public ICommand ResetCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public ICommand ApplyCommand { get; private set; }

        public IProcessState ProcessState { get; private set; }

        public bool CanChangeServerUri { get; private set; }

        public string ServerUri { get; set; }

        public bool HighlightError { get; private set; }
    }
}
