/*
 * Implements IMaterialBoxDialogViewModel with fixed content. The constructor gives it a fresh
 * dialog event and process state, and nests design instances of the material box, name query,
 * folder selection and document preview dialogs, so a bound view finds populated child view
 * models. Nothing else is assigned. Every command is null, IsRenaming, IsDeleting, IsMoving,
 * IsCopying and IsEnabled are false, CurrentRole holds the enum's default, and
 * UnsupportedItemDialogViewModel is null.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.ViewModels.Controls;
using QuataTix.ViewModels.DataExchange;
using System.Windows.Input;
using Windows.UI;
using QuataTix.Models.Materials;
using QuataTix.Models.Remote;
using QuataTix.ViewModels;

namespace QuataTix.DesignViewModels.Controls
{
    public sealed class MaterialBoxDialogDesignViewModel : IMaterialBoxDialogViewModel
    {
        public MaterialBoxDialogDesignViewModel()
        {
            this.DialogEvent = new DialogEvent();
            this.DialogState = new ProcessState();
            // Passes false where SelectMaterialBoxFolderDialogDesignViewModel passes true, so the
            // same design class is built in two configurations.
            MaterialBoxViewModel = new MaterialBoxDesignViewModel(false);
            QueryNameDialogViewModel = new QueryTextDialogDesignViewModel();
            // The nested folder dialog builds its own MaterialBoxDesignViewModel in its
            // constructor, so this constructor creates two material box design instances in all.
            SelectMaterialBoxFolderDialogViewModel = new SelectMaterialBoxFolderDialogDesignViewModel();
            PreviewDialogViewModel = new DocumentPreviewDialogDesignViewModel();
        }

        public ICommand HideCommand { get; private set; }
        public ICommand BeginDeleteCommand { get; private set; }
        public ICommand CancelEditCommand { get; private set; }
        public ICommand BeginMoveCommand { get; private set; }
        public ICommand BeginRenameCommand { get; }
        public ICommand DeleteSelectionCommand { get; private set; }
        public ICommand AddSubfolderCommand { get; private set; }
        public ICommand MoveSelectionCommand { get; private set; }
        public ICommand BeginCopyCommand { get; }
        public ICommand CopySelectionCommand { get; private set; }
        public bool IsRenaming { get; }
        public bool IsDeleting { get; private set; }
        public bool IsMoving { get; private set; }
        public bool IsCopying { get; }
        
        public Role CurrentRole { get; private set; }
        public IQueryTextDialogViewModel QueryNameDialogViewModel { get; }
        public IMaterialBoxViewModel MaterialBoxViewModel { get; }
        public ISelectMaterialBoxFolderDialogViewModel SelectMaterialBoxFolderDialogViewModel { get; }
        public IDocumentPreviewDialogViewModel PreviewDialogViewModel { get; }
        public IMaterialBoxUnsupportedItemDialogViewModel UnsupportedItemDialogViewModel { get; private set; }

        public IDialogEvent DialogEvent { get; }
        public ProcessState DialogState { get; }
        public bool IsEnabled { get; private set; }
    }
}
