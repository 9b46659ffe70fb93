/*
 * Read-only display of a group's name, code and user count, plus a close label and a close
 * command.
 */
using System.Windows.Input;

namespace QuataTix.ViewModels.SelectNote
{
    public interface IUserGroupCodeDialogViewModel
    {
        string UserGroupName { get; }
        string UserGroupCode { get; }
        string CloseLabel { get; }

        // ダイアログを閉じる
        ICommand CloseCommand { get; }
        /// <summary>
        /// A string, so the count reaches the view already as text.
        /// </summary>
        string UserCount { get; }
    }
}
