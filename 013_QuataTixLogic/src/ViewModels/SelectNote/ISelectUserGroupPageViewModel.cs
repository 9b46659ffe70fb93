/*
 * List page for user groups, with begin-delete, end-edit and delete commands. Flags show delete
 * availability and deletion in progress.
 */
using QuataTix.Logic.ViewModels.Common;
using System.Windows.Input;

namespace QuataTix.Logic.ViewModels.SelectNote
{
    public interface ISelectUserGroupPageViewModel : IListPageContentViewModel
    {
        ICommand BeginDeleteCommand { get; }
        ICommand EndEditCommand { get; }
        ICommand DeleteCommand { get; }
        bool CanDelete { get; }
        bool IsDeleting { get; }
    }
}
