/*
 * Contract for navigating the material box as a stack of folders. It has a depth and back
 * navigation, two folder content slots, a view mode, a command to add a subfolder, and whether
 * items in the current folder can be edited.
 */
namespace QuataTix.ViewModels.DataExchange
{
    using System.Windows.Input;
    using DravoNia.Compat;
    using DravoNia.UI;
    using QuataTix.ViewModels.Common;
    using Windows.UI.Xaml.Controls;
    using Windows.UI.Xaml.Data;

    public interface IMaterialBoxViewModel
    {
        ICommand GoToBackCommand { get; }
        bool CanGoToBack { get; }
        int StackDepth { get; }
        IMaterialBoxItemCollection Content1 { get; }
        IMaterialBoxItemCollection Content2 { get; }

        BindableCompatListViewMode ViewMode { get; }
        ICommand AddSubfolderCommand { get; }
        bool CanEditCurrentFolderItems { get; }
    }
}
