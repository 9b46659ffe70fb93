/*
 * Read-only profile display: user name, a school name guarded by HasSchoolName, a sign-in id and a
 * sign-out command.
 */
namespace QuataTix.ViewModels.UserProfile
{
    public interface IUserProfileControlViewModel
    {
        string UserName { get; }

        bool HasSchoolName { get; }

        string SchoolName { get; }

        string SignInId { get; }

        System.Windows.Input.ICommand SignOutCommand { get; }
    }
}
