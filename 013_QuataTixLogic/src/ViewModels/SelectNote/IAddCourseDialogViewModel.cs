/*
 * Dialog for adding a course. It nests a group-name text query dialog and a group-code dialog, and
 * reports progress through ShowProgressState.
 */
using DravoNia.Foundation;
using QuataTix.Logic.ViewModels.Common;
using QuataTix.Logic.ViewModels.Controls;

namespace QuataTix.Logic.ViewModels.SelectNote
{
    public interface IAddCourseDialogViewModel : IListPageNavigationDialogViewModel
    {
        IQueryTextDialogViewModel GroupNameDialogViewModel { get; }
        IUserGroupCodeDialogViewModel GroupCodeDialogViewModel { get; }
        ProcessState ShowProgressState { get; }
    }
}
