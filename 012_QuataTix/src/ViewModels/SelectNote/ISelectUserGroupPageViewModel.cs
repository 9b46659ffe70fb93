/*
 * List page for user groups with an IsEditing flag and delete and end-edit commands, the same
 * shape as the own course list but without the add flag.
 */
using QuataTix.ViewModels.Common;
using System.Windows.Input;

namespace QuataTix.ViewModels.SelectNote
{
    public interface ISelectUserGroupPageViewModel : IListPageContentViewModel
    {
        bool IsEditing { get; }

        // コース削除を開始する。
        ICommand BeginDeleteCommand { get; }

        // コース削除を終了する。
        ICommand EndEditCommand { get; }
    }
}
