/*
 * Navigation dialog for adding a course. It holds nested dialogs for entering a group name and
 * showing the group code, plus its own ProcessState for progress display.
 */
using Windows.UI.Xaml.Data;
using QuataTix.ViewModels.Common;
using QuataTix.ViewModels.Controls;
using DravoNia.Foundation;

namespace QuataTix.ViewModels.SelectNote
{
    public interface IAddCourseDialogViewModel : IListPageNavigationDialogViewModel
    {
        // グループ名入力
        IQueryTextDialogViewModel GroupNameDialogViewModel { get; }

        // グループコードの表示
        IUserGroupCodeDialogViewModel GroupCodeDialogViewModel { get; }

        ProcessState ShowProgressState { get; }
    }
}
