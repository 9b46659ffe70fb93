/*
 * Sets up the folder selection dialog with a fresh dialog event and state, a material box design
 * view model and a fixed submit button text; the submit and cancel commands stay null and
 * IsEnabled stays false.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.ViewModels.Controls;
using QuataTix.ViewModels.DataExchange;
using System.Windows.Input;
using Windows.UI;
using QuataTix.ViewModels;
using QuataTix.Models.Remote;

namespace QuataTix.DesignViewModels.Controls
{
    public sealed class SelectMaterialBoxFolderDialogDesignViewModel : ISelectMaterialBoxFolderDialogViewModel
    {
        public SelectMaterialBoxFolderDialogDesignViewModel()
        {
            DialogEvent = new DialogEvent();
            DialogState = new ProcessState();
            // Built with true, the opposite of the flag MaterialBoxDialogDesignViewModel passes
            // for its own material box.
            MaterialBoxViewModel = new MaterialBoxDesignViewModel(true);
            this.SubmitText = "コピー";
        }

        public ICommand SubmitCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public IMaterialBoxViewModel MaterialBoxViewModel { get; private set; }
        public string SubmitText { get; private set; }

        public IDialogEvent DialogEvent { get; private set; }
        public ProcessState DialogState { get; private set; }
        public bool IsEnabled { get; private set; }
    }
}
