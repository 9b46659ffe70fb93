/*
 * Describes a dialog that shows one material box item through a settable ItemViewModel. It exposes
 * the item's name, a process state, hide and extract-to-file commands, and a progress dialog view
 * model for the export.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Logic.ViewModels.Common;
using System.Windows.Input;
using Windows.Storage;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.ViewModels.DataExchange;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public partial interface IMaterialBoxUnsupportedItemDialogViewModel : IDialogSource
    {
        ProcessState ProcessState { get; }

        ICommand HideCommand { get; }

        /// <summary>
        /// Get-only here, unlike the settable MaterialName on the item view model.
        /// </summary>
        string MaterialName { get; }

        IMaterialBoxUnsupportedItemViewModel ItemViewModel { get; set; }

        ICommand ExtractToFileCommand { get; }

        IWaitingDialogViewModel ExportProgressDialog { get; }
    }
}
