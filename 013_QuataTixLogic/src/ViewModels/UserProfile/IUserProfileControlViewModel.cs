/*
 * Profile panel: user name, an optional school name flagged by HasSchoolName, sign-in id and a
 * sign-out command.
 */
using System.Windows.Input;

namespace QuataTix.Logic.ViewModels.UserProfile
{
    public interface IUserProfileControlViewModel
    {
        string UserName { get; }
        bool HasSchoolName { get; }
        string SchoolName { get; }
        string SignInId { get; }
        ICommand SignOutCommand { get; }
    }
}
