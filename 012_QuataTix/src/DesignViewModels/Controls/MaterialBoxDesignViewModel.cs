/*
 * Shows a material box browser with two sample item collections at stack depth 2. The
 * constructor's folderOnly flag reaches both collections. Commands are null, going back is
 * reported as possible, and editing the current folder is reported as not allowed.
 */
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.DataExchange;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.UI;
using System.Windows.Input;


namespace QuataTix.DesignViewModels.Controls
{
    public sealed class MaterialBoxDesignViewModel : IMaterialBoxViewModel
    {
        /// <summary>
        /// The parameterless form delegates with folderOnly false, so both collections are built in
        /// their unrestricted mode.
        /// </summary>
        public MaterialBoxDesignViewModel()
            : this(false)
        {
        }

        public BindableCompatListViewMode ViewMode { get; } = new BindableCompatListViewMode();
        /// <summary>
        /// Created fresh per instance and left at the BooleanViewModel default.
        /// </summary>
        public BooleanViewModel IsRenaming { get; } = new BooleanViewModel();

        public MaterialBoxDesignViewModel(bool folderOnly)
        {
            // The same folderOnly value goes to both collections, so the two panes always agree on
            // that mode.
            this.Content1 = new MaterialBoxItemDesignCollection(folderOnly);
            this.Content2 = new MaterialBoxItemDesignCollection(folderOnly);
            // Depth 2 goes with CanGoToBack true, although GoToBackCommand returns null.
            this.StackDepth = 2;
            this.CanGoToBack = true;
        }

        public ICommand GoToBackCommand { get { return null; } }
        public int StackDepth { get; }
        public IMaterialBoxItemCollection Content1 { get; }
        public IMaterialBoxItemCollection Content2 { get; }
        public bool CanGoToBack { get; }
        public ICommand AddSubfolderCommand { get { return null; } }
        /// <summary>
        /// Constant false, so views bound to it offer no editing of the current folder.
        /// </summary>
        public bool CanEditCurrentFolderItems { get { return false; } }
    }
}
