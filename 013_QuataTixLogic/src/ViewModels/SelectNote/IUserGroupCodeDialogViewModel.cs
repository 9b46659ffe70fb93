/*
 * Dialog showing a user group's name and code, with a close command. The user count is exposed as
 * a string.
 */
using System.Windows.Input;

namespace QuataTix.Logic.ViewModels.SelectNote
{
    public interface IUserGroupCodeDialogViewModel
    {
        string UserGroupName { get; }
        string UserGroupCode { get; }
        string CloseLabel { get; }
        ICommand CloseCommand { get; }
        string UserCount { get; }
    }
}
