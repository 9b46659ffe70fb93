/*
 * Supplies the unsupported-item dialog with a fresh dialog event, a new dialog state and a fixed
 * material name; all other members keep their defaults.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.DataExchange;
using System.Windows.Input;

namespace QuataTix.DesignViewModels.Controls
{
    public sealed class MaterialBoxUnsupportedItemDialogDesignViewModel : IMaterialBoxUnsupportedItemDialogViewModel
    {
        public MaterialBoxUnsupportedItemDialogDesignViewModel()
        {
            DialogEvent = new DialogEvent();
            DialogState = new ProcessState();
            MaterialName = "資料";
        }

        public string MaterialName { get; }
        /// <summary>
        /// Separate from DialogState and never assigned, so it stays null while DialogState holds
        /// an instance.
        /// </summary>
        public ProcessState ProcessState { get; private set; }
        public IWaitingDialogViewModel ExportProgressDialog { get; private set; }

        public ICommand HideCommand { get; private set; }
        public ICommand ExtractToFileCommand { get; private set; }


        public IMaterialBoxUnsupportedItemViewModel ItemViewModel { get; set; }

        public IDialogEvent DialogEvent { get; }
        public ProcessState DialogState { get; }
        public bool IsEnabled { get; private set; }
        /// <summary>
        /// Getter-only and never set, so it is null even though MaterialName has a value.
        /// </summary>
        public string MaterialNameWithExtension { get; }
    }
}
