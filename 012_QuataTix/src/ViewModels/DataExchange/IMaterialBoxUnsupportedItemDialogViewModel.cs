/*
 * Contract for a dialog about a material box item of an unsupported kind. It offers extraction to
 * a file with an export progress dialog, and its settable ItemViewModel supplies the item.
 */
using System.Windows.Input;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.ViewModels.Common;
namespace QuataTix.ViewModels.DataExchange
{
    public interface IMaterialBoxUnsupportedItemDialogViewModel : IDialogSource
    {
        ProcessState ProcessState { get; }
        ICommand HideCommand { get; }
        string MaterialName { get; }
        string MaterialNameWithExtension { get; }
        IMaterialBoxUnsupportedItemViewModel ItemViewModel { get; set; }
        ICommand ExtractToFileCommand { get; }
        IWaitingDialogViewModel ExportProgressDialog { get; }
    }
}
