/*
 * Contract for a material box dialog that browses folders and files for the current role. It hosts
 * child dialogs for naming, folder selection, preview and unsupported items. Rename, move, copy
 * and delete each have a begin command and an Is flag for their mode. Move, copy and delete also
 * have a command that acts on the selection, and CancelEditCommand sits alongside them.
 */
namespace QuataTix.ViewModels.DataExchange
{
    using System.Windows.Input;
    using DravoNia.UI;
    using QuataTix.Models.Remote;
    using QuataTix.Services.Sessions;
    using QuataTix.ViewModels.Common;
    using QuataTix.ViewModels.Controls;
    using Windows.UI.Xaml.Controls;
    using Windows.UI.Xaml.Data;

    public interface IMaterialBoxDialogViewModel : IDialogSource
    {
        Role CurrentRole { get; }

        ICommand HideCommand { get; }

        IMaterialBoxViewModel MaterialBoxViewModel { get; }

        IQueryTextDialogViewModel QueryNameDialogViewModel { get; }

        ISelectMaterialBoxFolderDialogViewModel SelectMaterialBoxFolderDialogViewModel { get; }

        IDocumentPreviewDialogViewModel PreviewDialogViewModel { get; }

        IMaterialBoxUnsupportedItemDialogViewModel UnsupportedItemDialogViewModel { get; }

        ICommand CancelEditCommand { get; }

        ICommand AddSubfolderCommand { get; }

        bool IsRenaming { get; }
        ICommand BeginRenameCommand { get; }

        bool IsMoving { get; }
        ICommand BeginMoveCommand { get; }
        ICommand MoveSelectionCommand { get; }

        bool IsCopying { get; }
        ICommand BeginCopyCommand { get; }
        ICommand CopySelectionCommand { get; }

        bool IsDeleting { get; }
        ICommand BeginDeleteCommand { get; }
        ICommand DeleteSelectionCommand { get; }
    }
}
