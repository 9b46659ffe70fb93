/*
 * Exposes the signed-in user's name, school and sign-in id to a profile control, along with
 * sign-out and support-page commands supplied by the caller. Each text getter reads the user on
 * every call. If a read throws, the getter logs a warning and returns an empty string, so the
 * binding gets "" instead of an exception.
 */
using QuataTix.Logic.Formatting;
using QuataTix.Logic.Models.Remote;
using System;
using System.Windows.Input;
using DravoNia.Logging;

namespace QuataTix.Logic.ViewModels.UserProfile
{
    public sealed class UserProfileControlViewModel : IUserProfileControlViewModel
    {
        private readonly ISignedInUser _signedInUser;

        public UserProfileControlViewModel(ISignedInUser signedInUser, ICommand signOutCommand, ICommand launchSupportPageCommand)
        {
            _signedInUser = signedInUser;
            SignOutCommand = signOutCommand;
            LaunchSupportPageCommand = launchSupportPageCommand;
        }

        public string UserName
        {
            get
            {
                try
                {
                    return UserNameFormatter.Format(_signedInUser.PersonalUser);
                }
                catch (Exception ex)
                {
                    Log.Warn(ex);
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// SchoolName turns a failed lookup into "", so a failure also makes this false. Each call
        /// re-runs the SchoolName getter.
        /// </summary>
        public bool HasSchoolName { get { return !string.IsNullOrEmpty(SchoolName); } }

        public string SchoolName
        {
            get
            {
                try
                {
                    return _signedInUser.SchoolName;
                }
                catch (Exception ex)
                {
                    Log.Warn(ex);
                    return string.Empty;
                }
            }
        }

        public string SignInId
        {
            get
            {
                try
                {
                    // A missing PersonalUser or any failure in ToString is caught below and yields
                    // "".
                    return _signedInUser.PersonalUser.SignInId.ToString();
                }
                catch (Exception ex)
                {
                    Log.Warn(ex);
                    return string.Empty;
                }
            }
        }

        public ICommand SignOutCommand { get; private set; }

        public ICommand LaunchSupportPageCommand { get; }
    }
}
