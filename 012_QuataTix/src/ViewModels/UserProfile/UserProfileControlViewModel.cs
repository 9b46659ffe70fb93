/*
 * Gives a user-profile control the signed-in user's display name, school name and sign-in id,
 * along with commands supplied by the caller. Each text property reads from ISignedInUser on every
 * access; if that read throws, it logs the exception as a warning and returns an empty string, so
 * the control always gets text. IsUsingDefaultServer compares the host of the user's frontend URI
 * with a fixed host.
 */
using System;
using System.Windows.Input;

using DravoNia.Logging;
using QuataTix.Models.Remote;
using QuataTix.Formatting;

namespace QuataTix.ViewModels.UserProfile
{
    public sealed class UserProfileControlViewModel : IUserProfileControlViewModel
    {
        private readonly ISignedInUser _signedInUser;

        public UserProfileControlViewModel(ISignedInUser signedInUser, ICommand signOutCommand, ICommand launchSupportPageCommand, ICommand launchServiceStatusPageCommand)
        {
            _signedInUser = signedInUser;

            SignOutCommand = signOutCommand;
            LaunchSupportPageCommand = launchSupportPageCommand;
            LaunchServiceStatusPageCommand = launchServiceStatusPageCommand;
        }

        public string UserName
        {
            get
            {
                try
                {
                    return UserNameFormatter.Format(_signedInUser.PersonalUser);
                }
                catch(Exception e)
                {
                    Log.Warn(e);
                    return string.Empty;
                }
            }
        }

        public bool HasSchoolName
        {
            // Reads SchoolName each time it is asked, so a school lookup that throws also makes
            // this false.
            get { return !string.IsNullOrEmpty(SchoolName); }
        }

        public string SchoolName
        {
            get
            {
                try
                {
                    return _signedInUser.SchoolName;
                }
                catch (Exception e)
                {
                    Log.Warn(e);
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
                    // Here, ToString on a null PersonalUser or SignInId lands in the catch and
                    // yields an empty string.
                    return _signedInUser.PersonalUser.SignInId.ToString();
                }
                catch (Exception e)
                {
                    Log.Warn(e);
                    return string.Empty;
                }
            }
        }

        public ICommand SignOutCommand { get; private set; }

        public ICommand LaunchSupportPageCommand { get; }

        /// <summary>
        /// Only the hosts are compared, so the scheme, port and path of FrontendUri do not matter.
        /// This line does not catch exceptions, unlike the text properties.
        /// </summary>
        public bool IsUsingDefaultServer => _signedInUser.ServerInformation.FrontendUri.Host ==
                                    new Uri("https://notes.service.example/").Host;

        public ICommand LaunchServiceStatusPageCommand { get; }
    }
}
