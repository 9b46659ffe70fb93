/*
 * Implements IUserProfileControlViewModel with four profile values set once in the constructor,
 * HasSchoolName among them as true. SignOutCommand and LaunchSupportPageCommand are never assigned
 * and stay null.
 */
using QuataTix.ViewModels.UserProfile;
using System.Windows.Input;

namespace QuataTix.DesignViewModels.Controls
{
    public sealed class UserProfileControlDesignViewModel: IUserProfileControlViewModel
    {
        public UserProfileControlDesignViewModel()
        {
            UserName = "UserName Here";
            HasSchoolName = true;
            SchoolName = "SchoolName Here(SchoolCode Here)";
            SignInId = "SignInId Here";
        }

        #region IUserProfileControlViewModel メンバ
        public string UserName { get; private set; }

        public bool HasSchoolName { get; private set; }

        public string SchoolName { get; private set; }

        public string SignInId { get; private set; }

        public ICommand SignOutCommand { get; private set; }

        public ICommand LaunchSupportPageCommand { get; }

		#endregion
    }
}
