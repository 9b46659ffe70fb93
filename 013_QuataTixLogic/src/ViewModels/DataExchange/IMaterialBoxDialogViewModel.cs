/*
 * Defines the material box dialog. It exposes the browsing view model, the current role, and
 * sub-dialogs for naming, folder selection, preview and unsupported items, and it pairs each edit
 * mode with a flag and a Begin command. Move, copy and delete each add a Selection command, while
 * rename has no matching action command in this interface.
 */
using DravoNia.UI;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.ViewModels.Controls;
using System.Windows.Input;
using QuataTix.Logic.Services;
using QuataTix.Logic.ViewModels.DataExchange;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public interface IMaterialBoxDialogViewModel : IDialogSource
    {
        Role CurrentRole { get; }

        IMaterialBoxViewModel MaterialBoxViewModel { get; }

        IQueryTextDialogViewModel QueryNameDialogViewModel { get; }

        ISelectMaterialBoxFolderDialogViewModel SelectMaterialBoxFolderDialogViewModel { get; }

        IDocumentPreviewDialogViewModel PreviewDialogViewModel { get; }

        IMaterialBoxUnsupportedItemDialogViewModel UnsupportedItemDialogViewModel { get; }

        ICommand HideCommand { get; }

        ICommand CancelEditCommand { get; }

        ICommand AddSubfolderCommand { get; }

        /// <summary>
        /// One of four separate mode flags; the interface itself does not make the modes mutually
        /// exclusive.
        /// </summary>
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
