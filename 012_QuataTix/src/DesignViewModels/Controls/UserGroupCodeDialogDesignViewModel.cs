/*
 * Implements IUserGroupCodeDialogViewModel with properties that return constant strings on every
 * read, including a long digit string in UserGroupName; CloseCommand is never set and stays null.
 */
using QuataTix.ViewModels.SelectNote;
using System.Windows.Input;

namespace QuataTix.DesignViewModels.Controls
{
    public sealed class UserGroupCodeDialogDesignViewModel: IUserGroupCodeDialogViewModel
    {
        public string UserGroupName { get { return "1234567890123456789012345678901234567890123456789012345678901234567890123456789012345678901234567890"; } }

        public string UserGroupCode { get { return "Code Here"; } }

        public string CloseLabel { get { return "Close"; } }

        public ICommand CloseCommand { get; private set; }

        public string UserCount { get { return "---"; } }
    }
}
