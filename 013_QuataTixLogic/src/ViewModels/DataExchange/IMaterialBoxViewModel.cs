/*
 * Drives folder browsing. A back command, CanGoToBack and an int StackDepth describe a navigation
 * stack, and two item collections, Content1 and Content2, are exposed side by side with shared
 * selection and check-mark flags and an add-subfolder command.
 */
using DravoNia.UI;
using System.Windows.Input;
using QuataTix.Logic.ViewModels.DataExchange;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public interface IMaterialBoxViewModel
    {
        ICommand GoToBackCommand { get; }
        bool CanGoToBack { get; }
        int StackDepth { get; }

        IMaterialBoxItemCollection Content1 { get; }
        IMaterialBoxItemCollection Content2 { get; }

        BooleanViewModel IsSelecting { get; }
        BooleanViewModel IsCheckMarkVisible { get; }

        ICommand AddSubfolderCommand { get; }

        bool CanEditCurrentFolderItems { get; }
    }
}
